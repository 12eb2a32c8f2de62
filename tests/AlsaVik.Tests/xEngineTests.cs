using System.Security.Cryptography;
using System.Text;
using AlsaVik;
using Xunit;

namespace AlsaVik.Tests
{
    // 전역 상태 (Console 출력, UseTraceDeadLock, xSlowMonitor.Enable) 를 바꾸는 시험은 하나씩 실행한다.
    [CollectionDefinition("serial", DisableParallelization = true)]
    public class SerialCollection
    {
    }

    public class xBitTests
    {
        [Fact]
        public void BitCountForEachWidth()
        {
            Assert.Equal(8, xBit.BitCount((sbyte)-1));
            Assert.Equal(2, xBit.BitCount((byte)12));
            Assert.Equal(1, xBit.BitCount(short.MinValue));
            Assert.Equal(16, xBit.BitCount(ushort.MaxValue));
            Assert.Equal(1, xBit.BitCount(int.MinValue));
            Assert.Equal(32, xBit.BitCount(uint.MaxValue));
            Assert.Equal(64, xBit.BitCount(-1L));
            Assert.Equal(0, xBit.BitCount(0ul));
        }

        [Fact]
        public void BitSizeForEachWidthZeroAndMinimum()
        {
            Assert.Equal(3, xBit.BitSize((sbyte)-5));
            Assert.Equal(8, xBit.BitSize(sbyte.MinValue));
            Assert.Equal(1, xBit.BitSize((byte)0));
            Assert.Equal(16, xBit.BitSize(short.MinValue));
            Assert.Equal(16, xBit.BitSize(ushort.MaxValue));
            Assert.Equal(32, xBit.BitSize(int.MinValue));
            Assert.Equal(3, xBit.BitSize(-5));
            Assert.Equal(32, xBit.BitSize(uint.MaxValue));
            Assert.Equal(64, xBit.BitSize(long.MinValue));
            Assert.Equal(1, xBit.BitSize(0L));
            Assert.Equal(64, xBit.BitSize(ulong.MaxValue));
        }

        [Fact]
        public void BitSizeOfScaledFloatAndDouble()
        {
            Assert.Equal(7, xBit.BitSize(1.25f, 2));
            Assert.Equal(7, xBit.BitSize(-1.259f, 2));
            Assert.Equal(1, xBit.BitSize(0.001f, 2));
            Assert.Equal(24, xBit.BitSize(99999d, 2));
        }
    }

    public class xCryptogramTests
    {
        private const string IV = "0123456789ABCDEF";
        private const string KEY = "0123456789ABCDEF0123456789ABCDEF";

        [Fact]
        public void StringsAndBytesRoundTrip()
        {
            string encrypted = xCryptogram.EncryptString("hello", IV, KEY);
            Assert.Equal(24, encrypted.Length);
            Assert.Equal("hello", xCryptogram.DecryptString(encrypted, IV, KEY));
            Assert.Equal("알사빅 한글", xCryptogram.DecryptString(xCryptogram.EncryptString("알사빅 한글", IV, KEY), IV, KEY));

            byte[] data = Enumerable.Range(0, 16).Select(i => (byte)i).ToArray();
            byte[] cipher = xCryptogram.Encrypt(data, IV, KEY);
            Assert.Equal(32, cipher.Length);
            Assert.Equal(data, xCryptogram.Decrypt(cipher, Encoding.ASCII.GetBytes(IV), Encoding.ASCII.GetBytes(KEY)));
        }

        [Fact]
        public void BadArgumentsThrowAndAWrongKeyDoesNotDecrypt()
        {
            Assert.Equal("data", Assert.Throws<ArgumentNullException>(() => xCryptogram.Encrypt(new byte[0], IV, KEY)).ParamName);
            Assert.Equal("iv", Assert.Throws<ArgumentNullException>(() => xCryptogram.Encrypt(new byte[1], "short", KEY)).ParamName);
            Assert.Equal("key", Assert.Throws<ArgumentNullException>(() => xCryptogram.Decrypt(new byte[16], IV, IV)).ParamName);

            byte[] cipher = xCryptogram.Encrypt(Encoding.UTF8.GetBytes("secret message"), IV, KEY);
            string wrong = KEY.Replace('0', 'X');
            try
            {
                Assert.NotEqual("secret message", xCryptogram.DecryptString(cipher, IV, wrong));
            }
            catch (CryptographicException)
            {
            }
        }
    }

    public class xInputHangeulTests
    {
        private static xInputHangeul Type(string keys, xInputHangeul input = null)
        {
            input = input ?? new xInputHangeul();
            foreach (char key in keys)
                input.Input(key);
            return input;
        }

        [Fact]
        public void ComposesSyllables()
        {
            Assert.Equal("한글", Type("ㅎㅏㄴㄱㅡㄹ").InputStream);
            Assert.Equal("과", Type("ㄱㅗㅏ").InputStream);
            Assert.Equal("닭", Type("ㄷㅏㄹㄱ").InputStream);
            Assert.Equal("달가", Type("ㄷㅏㄹㄱㅏ").InputStream);
            Assert.Equal("가나", Type("ㄱㅏㄴㅏ").InputStream);
            Assert.Equal("괜찮", Type("ㄱㅗㅐㄴㅊㅏㄴㅎ").InputStream);
            Assert.Equal("A가", Type("Aㄱㅏ").InputStream);

            // 끝난 글자 뒤의 받침이 될 수 없는 글자, 공백
            Assert.Equal("한Aㄱ", Type("ㅎㅏㄴAㄱ").InputStream);
            Assert.Equal("관따", Type("ㄱㅗㅏㄴㄸㅏ").InputStream);
            Assert.Equal("가 ㄴ", Type("ㄱㅏ ㄴ").InputStream);
        }

        [Fact]
        public void EditsAroundTheCursor()
        {
            xInputHangeul input = Type("ㅎㅏㄴ");
            input.Input_Backspace();
            Assert.Equal("하", input.InputStream);

            Type("ㄴㄱㅡㄹ", input);
            input.Input_End();
            input.Input_Backspace();
            Assert.Equal("한", input.InputStream);

            Type("ㄱㅡㄹ", input);
            input.MovePosition(1);
            Type("ㄱㅏ", input);
            Assert.Equal("한가글", input.InputStream);

            input.MovePosition(0);
            input.Input_Delete();
            Assert.Equal("가글", input.InputStream);
            input.Input_End();
            Type("ㅇㅣ", input);
            Assert.Equal("가글이", input.InputStream);
        }

        [Fact]
        public void DividesAndMixes()
        {
            xInputHangeul input = new xInputHangeul();
            Assert.Equal("ㄷㅏㄹㄱ", input.DivHangeul('닭'));
            Assert.Equal("ㄱㅏ  ", input.DivHangeul('가'));
            Assert.Equal("A", input.DivHangeul('A'));
            Assert.Equal("한글", new xInputHangeul().MixHangeul("ㅎㅏㄴㄱㅡㄹ"));
        }
    }

    public class xCollectionTests
    {
        [Fact]
        public void DictionaryAddGetRemoveClear()
        {
            xDictionary<string, string> dict = new xDictionary<string, string>();
            Assert.True(dict.Add("a", "1"));
            dict["a"] = "2";
            dict["b"] = "3";
            Assert.Equal("2", dict["a"]);
            Assert.Equal(2, dict.Count);
            Assert.Null(dict.Get("missing"));
            Assert.Null(dict.Get(null));
            Assert.False(dict.Remove(null));

            string[] values = dict.Values;
            Assert.Same(values, dict.Values);
            Assert.True(dict.Remove("a"));
            Assert.False(dict.Remove("a"));
            Assert.NotSame(values, dict.Values);
            Assert.Equal(new[] { "3" }, dict.Values);

            dict.Clear();
            Assert.Equal(0, dict.Count);
            Assert.False(dict.ContainsKey("b"));
        }

        [Fact]
        public void QueueKeepsOrder()
        {
            xQueue<string> queue = new xQueue<string>();
            queue.Enqueue("a");
            queue.Enqueue("b");
            queue.Enqueue("c");
            Assert.Equal("b", queue[1]);
            string[] values = queue.Values;
            Assert.Same(values, queue.Values);

            Assert.Equal("a", queue.Dequeue());
            Assert.Equal(new[] { "b", "c" }, queue.Values);
            Assert.Equal(2, queue.Count);
            queue.Clear();
            Assert.Null(queue.Dequeue());
            Assert.Equal(0, queue.Count);
        }
    }

    public class xUtilityTests
    {
        [Fact]
        public void StringJoinsValues()
        {
            Assert.Equal("ab", xString.ToString("a", "b"));
            Assert.Equal("1NULLx2.5", xString.ToString(1, null, 'x', 2.5));
            xString s = new xString("a", 1, (xString)"b");
            s.Append(7u);
            Assert.Equal("a1b7", (string)s);
            s.Clear();
            Assert.Equal("", (string)s);
        }

        [Fact]
        public void TimeToAndFromString()
        {
            DateTime time = new DateTime(2012, 4, 20, 13, 8, 12);
            Assert.Equal("2012-04-20 13:08:12", xTime.TimeToString(time));
            Assert.Equal(time, xTime.TimeFromString("2012-04-20 13:08:12"));
            Assert.Equal(new DateTime(), xTime.TimeFromString("not a time"));
            Assert.InRange(xTime.GmtNow() - xTime.UnixNow(), -1, 1);
        }

        [Fact]
        public void StopWatchEndAndCheck()
        {
            xStopWatch watch = new xStopWatch(1.0);
            double start = xTime.Now();
            watch.Start(start);
            Assert.False(watch.End(start + 0.2));
            Assert.False(watch.End(start + 0.3));
            Assert.True(watch.End(start + 1.5));
            Assert.Equal((0.2 + 0.3 + 1.5) / 3, watch.Avg, 5);
            Assert.Equal(1.5, watch.Peak, 5);
            Assert.Equal(0.2, watch.Min, 5);
            Assert.Equal(0, watch.CheckCount);

            watch.Start(start + 2);
            Assert.False(watch.Check(start + 2.1));
            Assert.True(watch.Check(start + 2.5));
            Assert.Equal((0.1 + 0.5) / 2, watch.Avg, 5);
            Assert.Equal(2, watch.CheckCount);
        }

        [Fact]
        public void NetClassSyncsEachFreq()
        {
            NETCLASSAttribute net = new NETCLASSAttribute();
            Assert.False(net.IsSync(0.1f));
            Assert.True(net.IsSync(0.2f));
            Assert.False(net.IsSync(0.3f));
            Assert.True(net.IsSync(0.45f));
        }
    }

    [Collection("serial")]
    public class xSlowMonitorTests
    {
        [Fact]
        public void RecordsPerIdOnlyWhileEnabled()
        {
            using (new xSlowMonitor(1, "off", "slow-test"))
            {
            }
            Assert.Null(xSlowMonitor.DB["slow-test"]);

            xSlowMonitor.Enable = true;
            try
            {
                using (new xSlowMonitor(1, "on", "slow-test"))
                    Thread.Sleep(10);
                using (new xSlowMonitor(1, "on", "slow-test"))
                {
                }
                using (new xSlowMonitor(1))
                {
                }
            }
            finally
            {
                xSlowMonitor.Enable = false;
            }

            xSlowMonitor.PlayData data = xSlowMonitor.DB["slow-test"];
            Assert.Equal(2, data.PlayCount);
            Assert.InRange(data.PeakTime, 0.005, data.PlayTime);
        }
    }

    public class xModelTests
    {
        [Fact]
        public void CharacterLevelFromExpAndBack()
        {
            xUserCharacter character = new xUserCharacter(7, "알사");
            Assert.Equal(1, character.Level);
            character.Exp = 2000;
            Assert.Equal(2, character.Level);
            character.Level = 2;
            Assert.Equal(1144ul, character.Exp);
            character.Level = 59;
            Assert.Equal(59, character.Level);
            character.Level = 0;
            Assert.Equal(1, character.Level);

            character.Class = 2;
            character.Inven[0] = new xUserItem();
            character.Reset();
            Assert.Equal((0ul, "Unknown", (byte)0), (character.CharID, character.CharName, character.Class));
            Assert.Equal(1, character.Level);
            Assert.Single(character.Inven);
        }

        [Fact]
        public void AccountCharactersAndActiveChar()
        {
            xUserAccount account = new xUserAccount();
            account.AddCharacter(1, "a", 3, 2);
            account.Characters[1].Coin = 5;
            account.AddCharacter(1, "b", 4, 1);
            Assert.Equal((4, "b", (byte)1, 0ul), (account.Characters[1].Level, account.Characters[1].CharName, account.Characters[1].Class, account.Characters[1].Coin));

            Assert.Null(account.ActiveChar);
            account.ActiveCharID = 1;
            Assert.Same(account.Characters[1], account.ActiveChar);

            account.Reset();
            Assert.Empty(account.Characters);
            Assert.Equal(0ul, account.ActiveCharID);
            account.Characters = null;
            Assert.Null(account.ActiveChar);
        }

        [Fact]
        public void ChannelClients()
        {
            xChannel channel = new xChannel(3);
            xClient client = new xClient(false, false, null, false, null, null) { ClientID = 9 };
            Assert.True(channel.AddClient(client));
            Assert.Same(channel, client.Channel);
            Assert.Equal(3, client.ChannelID);
            Assert.Same(client, channel.GetClient(9));

            Assert.True(channel.RemoveClient(client));
            Assert.Null(client.Channel);
            Assert.Equal(0, client.ChannelID);
            Assert.Null(channel.GetClient(9));
            Assert.False(channel.RemoveClient(client));
        }

        [Fact]
        public void StagePartiesAndPartyIds()
        {
            xParty first = new xParty(3, 101);
            xParty second = new xParty(2, 101);
            Assert.True(second.PartyID > first.PartyID);
            Assert.Equal((byte)3, first.MaxUser);
            Assert.Equal(101u, first.StageID);

            xStage stage = new xStage(101);
            Assert.True(stage.AddParty(first));
            Assert.True(stage.AddParty(second));
            Assert.Same(second, stage.Children[second.PartyID]);
            Assert.Equal(2, stage.Children.Count);
        }
    }

    [Collection("serial")]
    public class xSystemTests
    {
        private static string Capture(Action action)
        {
            TextWriter old = Console.Out;
            StringWriter writer = new StringWriter();
            Console.SetOut(writer);
            try
            {
                action();
            }
            finally
            {
                Console.SetOut(old);
            }
            return writer.ToString();
        }

        [Fact]
        public void EntityLockAndUnlock()
        {
            object target = new object();
            foreach (bool trace in new[] { false, true })
            {
                xEntity.UseTraceDeadLock = trace;
                try
                {
                    string output = Capture(() =>
                    {
                        Assert.True(xEntity.Lock(target));
                        Assert.True(xEntity.Lock(target));
                        Assert.True(Monitor.IsEntered(target));
                        xEntity.Unlock(target);
                        xEntity.Unlock(target);
                    });
                    Assert.False(Monitor.IsEntered(target));
                    Assert.Equal("", output);
                    Assert.True(Task.Run(() => { bool locked = xEntity.Lock(target); xEntity.Unlock(target); return locked; }).Wait(2000));
                }
                finally
                {
                    xEntity.UseTraceDeadLock = false;
                }
            }

            Assert.Contains("ERROR : error : Unlock=", Capture(() => xEntity.Unlock(target)));
        }

        private static void Traced()
        {
            using (new xTrace())
            {
            }
        }

        [Fact]
        public void TraceDumpsToConsoleAndFile()
        {
            xTrace.Clear();
            Assert.Equal("", Capture(Traced));
            string dump = Capture(xTrace.DumpConsole);
            Assert.Contains(">xSystemTests::Traced", dump);
            Assert.Contains("<xSystemTests::Traced=>", dump);
            Assert.Equal("", Capture(xTrace.DumpConsole));

            File.Delete("trace.log");
            xTrace.Enqueue("traced line");
            xTrace.DumpFile("title");
            string file = File.ReadAllText("trace.log");
            Assert.Contains("title", file);
            Assert.Contains("traced line", file);
        }

        [Fact]
        public void MutexWaitsForRelease()
        {
            xMutex mutex = new xMutex(false);
            Assert.True(Task.Run(() => mutex.WaitOne()).Wait(2000));
            Task<bool> waiting = Task.Run(() => mutex.WaitOne());
            Assert.False(waiting.Wait(100));
            mutex.ReleaseMutex();
            Assert.True(waiting.Wait(2000));

            xMutex owned = new xMutex(true);
            waiting = Task.Run(() => owned.WaitOne());
            Assert.False(waiting.Wait(100));
            owned.ReleaseMutex();
            Assert.True(waiting.Wait(2000));

            // 여러 스레드가 함께 기다려도 한번에 하나만 들어간다.
            int inside = 0;
            bool overlap = false;
            Thread[] threads = Enumerable.Range(0, 8).Select(_ => new Thread(() =>
            {
                for (int i = 0; i < 20000; ++i)
                {
                    mutex.WaitOne();
                    if (Interlocked.Increment(ref inside) > 1)
                        overlap = true;
                    Thread.SpinWait(10);
                    Interlocked.Decrement(ref inside);
                    mutex.ReleaseMutex();
                }
            })).ToArray();
            mutex.ReleaseMutex();
            Array.ForEach(threads, t => t.Start());
            Array.ForEach(threads, t => t.Join());
            Assert.False(overlap);
        }

        [Fact]
        public void ProcessFigures()
        {
            Assert.True(xProcess.GetMemory() > 0);
            Assert.True(xProcess.StartTime() <= DateTime.Now);
            Assert.True(xProcess.TotalTime() > TimeSpan.Zero);
            int threads = xProcess.ThreadCount();
            ManualResetEvent stop = new ManualResetEvent(false);
            for (int i = 0; i < 8; ++i)
                new Thread(() => stop.WaitOne()) { IsBackground = true }.Start();
            Assert.True(xProcess.ThreadCount() >= threads + 4);
            stop.Set();
        }

        [Fact]
        public void ObjectAndConsoleOutput()
        {
            xVector3 v = new xVector3(1, 2.5f, -3);
            string output = Capture(() =>
            {
                v.Print("a", 1);
                v.Warning("w");
                v.Error("e");
                xConsole.WriteColor("green", ConsoleColor.Green);
                xConsole.WriteColor("yellow", ConsoleColor.Yellow);
            });
            string[] lines = output.Split(Environment.NewLine);
            Assert.Matches(@"^\d{4}-\d\d-\d\d \d\d:\d\d:\d\d > a\|1$", lines[0]);
            Assert.Matches(@"^WARNING : .* > w$", lines[1]);
            Assert.Matches(@"^ERROR : .*\|.*::<ObjectAndConsoleOutput>.* > e$", lines[2]);
            Assert.Equal("green", lines[3]);
            Assert.Equal("WARNING : yellow", lines[4]);

            Assert.Equal("xVector3{x=1,y=2.5,z=-3}", v.ToString());
            Assert.Equal("1|a||x", xObject.ValueToString(1, "a", null, 'x'));
            Assert.Equal("xSystemTests::ObjectAndConsoleOutput", xDebug.CallFunctionPos(1));

            File.Delete(xDebug.LOG_FILE_NAME);
            v.Log("logged");
            Assert.Matches(@"> logged\r?\n$", File.ReadAllText(xDebug.LOG_FILE_NAME));
        }
    }
}
