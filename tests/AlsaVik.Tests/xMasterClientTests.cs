using System.Collections.Specialized;
using System.Net;
using System.Net.Sockets;
using System.Text;
using AlsaVik;
using MasterServer;
using Xunit;
using R = AlsaVik.xWebClient.eResultCode;

namespace AlsaVik.Tests
{
    // xMasterClient 와 마스터 서버 대역, xHttpClient, xWebClient
    public class xMasterClientTests
    {
        private static ushort FreePort()
        {
            TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            ushort port = (ushort)((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }

        // 대역 서버를 시작하고 그 서버를 가리키는 xMasterClient
        private static xMasterClient StartMaster()
        {
            ushort port = FreePort();
            new Thread(() => xMasterServer.Main(new[] { port.ToString() })) { IsBackground = true }.Start();
            for (int i = 0; i < 100; ++i)
            {
                try
                {
                    new TcpClient("localhost", port).Close();
                    break;
                }
                catch (SocketException)
                {
                    Thread.Sleep(20);
                }
            }

            return new xMasterClient { Host = "localhost", Port = port, Uri = "/alsa", AdminPassword = xMasterServer.ADMIN_PASS, GameServerID = "1" };
        }

        private static xMasterClient LoggedIn()
        {
            xMasterClient master = StartMaster();
            Assert.True(master.Login("alice@alsavik.test", "secret"));
            Assert.True(master.GetCharacters());
            master.UserAccount.ActiveCharID = 5001;
            Assert.True(master.GetCharacter());
            return master;
        }

        [Fact]
        public void PlayerFlow()
        {
            xMasterClient master = StartMaster();
            Assert.True(master.Login("alice@alsavik.test", "secret"));
            Assert.Equal(1001ul, master.UserAccount.AccountID);
            Assert.Equal(32, master.UserAccount.Signature.Length);
            Assert.Equal("localhost", master.Host);

            Assert.True(master.GetAccount());
            Assert.Equal(500ul, master.UserAccount.Cash);
            Assert.Equal(0.8m, master.UserAccount.Music);

            Assert.True(master.GetGameServers());
            Assert.Equal(12345, master.GameServers[1].Port);
            Assert.Equal("localhost", master.GameServers[1].Address);

            Assert.True(master.GetCharacters());
            Assert.Equal(new ulong[] { 5001, 5002 }, master.UserAccount.Characters.Keys.OrderBy(k => k));
            Assert.Equal("알사", master.UserAccount.Characters[5001].CharName);
            Assert.Equal(2, master.UserAccount.Characters[5001].Level);
            Assert.InRange(master.DistanceTime, -5, 5);

            master.UserAccount.ActiveCharID = 5001;
            Assert.True(master.GetCharacter());
            xUserCharacter alsa = master.UserAccount.ActiveChar;
            Assert.Equal(1200ul, alsa.Coin);
            Assert.Equal(120.5f, alsa.MaxHP);
            Assert.Equal(20001u, alsa.Inven[0].ItemInfoID);
            Assert.Equal(2, alsa.Inven[0].Upgrade);
            Assert.Equal(new uint[] { 101, 102 }, alsa.Skill.Keys.OrderBy(k => k));
            Assert.Equal(3, alsa.Quest[1].EndCount1);
            Assert.Equal(2, alsa.Stage.Count);
            Assert.Single(alsa.Buff);
        }

        [Fact]
        public void LobbyAndStage()
        {
            xMasterClient master = LoggedIn();
            Assert.True(master.InLobby(1));
            Assert.True(master.InStage(42, false));
            Assert.True(master.GetCharacter());
            Assert.Equal(42, master.UserAccount.ActiveChar.StageID);
            Assert.True(master.OutStage());
            Assert.True(master.OutLobby());
            Assert.False(master.InStage(43, false));
        }

        [Fact]
        public void MonsterAndItems()
        {
            xMasterClient master = LoggedIn();
            xUserCharacter alsa = master.UserAccount.ActiveChar;
            master.Monsters[5] = new xMonster(5, 2001, null);

            Assert.True(master.CreateMonster(5, 2001, false));
            ulong pack = master.Monsters[5].ItemPack.PackID;
            Assert.True(master.DropItemPacks.ContainsKey(pack));

            Assert.True(master.DeathMonster(2001, true, false));
            Assert.Equal(2100ul, alsa.Exp);

            Assert.True(master.PickupItem(pack));
            Assert.Equal(1250ul, alsa.Coin);
            Assert.False(master.DropItemPacks.ContainsKey(pack));
            Assert.False(master.PickupItem(pack));

            Assert.True(master.SellItem(1, 2));
            Assert.Equal(1270ul, alsa.Coin);
            Assert.Equal(3u, alsa.Inven[1].Count);
            Assert.True(master.SellItem(1, 3));
            Assert.Equal(1300ul, alsa.Coin);
            Assert.False(alsa.Inven.ContainsKey(1));
            Assert.False(master.SellItem(1, 5));
        }

        [Fact]
        public void AdminCalls()
        {
            xMasterClient master = LoggedIn();
            Assert.True(master.GetGameServerInfo());
            Assert.Equal(0, master.GameServerActive);
            Assert.True(master.GetActiveGameServers());
            Assert.Empty(master.GetActiveGameServerArray());

            Assert.True(master.SetGameServerStartTime());
            Assert.True(master.SetGameServerCurrentUser(7));
            Assert.True(master.GetGameServerInfo());
            Assert.Equal(1, master.GameServerActive);
            Assert.Equal(12345, master.GameServerPort);
            Assert.True(master.GetGameServers());
            Assert.Equal(7, master.GameServers[1].CurrUser);
            Assert.True(master.GetActiveGameServers());
            Assert.Equal(12345, Assert.Single(master.GetActiveGameServerArray()).Port);

            string msg, time;
            Assert.True(master.GetNotice("", out msg, out time));
            Assert.Equal("서버 점검 안내", msg);
            Assert.True(master.GetNotice(time, out msg, out time));
            Assert.Equal("", msg);
            Assert.True(master.LogGameServer("started"));

            Assert.True(master.Logouts("1001"));
            Assert.False(master.GetAccount());
            Assert.Equal(R.Logout, master.Result);

            master.AdminPassword = "wrong";
            Assert.False(master.GetGameServerInfo());
            Assert.Equal(R.LowAccess, master.Result);
        }

        [Fact]
        public void FailuresReturnFalse()
        {
            xMasterClient master = StartMaster();
            Assert.False(master.GetAccount());
            Assert.False(master.Login("alice@alsavik.test", "wrong"));
            Assert.Equal(R.Failed, master.Result);

            master.Port = FreePort();
            Assert.False(master.Login("alice@alsavik.test", "secret"));
        }

        #region HTTP
        // 한번 응답하는 시험용 HTTP 서버, 받은 요청을 돌려준다.
        private static Task<string> Serve(TcpListener listener, string body, bool chunked = false)
        {
            return Task.Run(() =>
            {
                using (Socket client = listener.AcceptSocket())
                {
                    byte[] buffer = new byte[8192];
                    string request = "";
                    while (request.Contains("\r\n\r\n") == false || request.Length - request.IndexOf("\r\n\r\n") - 4 < ContentLength(request))
                        request += Encoding.UTF8.GetString(buffer, 0, client.Receive(buffer));

                    string half = body.Substring(0, body.Length / 2), rest = body.Substring(body.Length / 2);
                    string reply = chunked
                        ? "HTTP/1.1 200 OK\r\nTransfer-Encoding: chunked\r\n\r\n" + Encoding.UTF8.GetByteCount(half).ToString("x") + "\r\n" + half + "\r\n"
                            + Encoding.UTF8.GetByteCount(rest).ToString("x") + "\r\n" + rest + "\r\n0\r\n\r\n"
                        : "HTTP/1.1 200 OK\r\nContent-Length: " + Encoding.UTF8.GetByteCount(body) + "\r\n\r\n" + body;
                    client.Send(Encoding.UTF8.GetBytes(reply));
                    return request;
                }
            });
        }

        private static int ContentLength(string request)
        {
            string line = request.Split("\r\n").FirstOrDefault(l => l.StartsWith("Content-Length: "));
            return line == null ? 0 : int.Parse(line.Substring(16));
        }

        private static TcpListener Listen()
        {
            TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            return listener;
        }

        private static string Address(TcpListener listener)
        {
            return "http://localhost:" + ((IPEndPoint)listener.LocalEndpoint).Port + "/web/page.php";
        }

        [Fact]
        public void RequestByGetAndPost()
        {
            TcpListener listener = Listen();
            NameValueCollection values = new NameValueCollection { { "a", "한 글" }, { "b", "1&2" } };
            xHttpClient.RequestSpeed = new xHttpClient.xRequestSpeed();

            Task<string> request = Serve(listener, "1;get");
            Assert.Equal("1;get", xHttpClient.Request(Address(listener), "GET", values));
            Assert.StartsWith("GET /web/page.php?a=%ED%95%9C+%EA%B8%80&b=1%262 HTTP/1.1", request.Result);
            double first = xHttpClient.RequestSpeed.Last;
            Assert.Equal(first, xHttpClient.RequestSpeed.Avg);

            request = Serve(listener, "1;알사", true);
            Assert.Equal("1;알사", xHttpClient.Request(Address(listener), "POST", values));
            Assert.EndsWith("\r\n\r\na=%ED%95%9C+%EA%B8%80&b=1%262", request.Result);

            Assert.Equal(2, xHttpClient.RequestSpeed.Count);
            Assert.Equal((first + xHttpClient.RequestSpeed.Last) / 2, xHttpClient.RequestSpeed.Avg, 9);

            // 버퍼보다 긴 본문, 빈 줄이 든 본문
            string big = "1;" + new string('x', xHttpClient.MAX_PACKET_SIZE * 2);
            request = Serve(listener, big);
            Assert.Equal(big, xHttpClient.Request(Address(listener), "GET", values));
            request = Serve(listener, "1;a\r\n\r\nb", true);
            Assert.Equal("1;a\r\n\r\nb", xHttpClient.Request(Address(listener), "GET", values));
            listener.Stop();
        }

        [Fact]
        public void RequestAsyncAndCoroutine()
        {
            TcpListener listener = Listen();
            string received = null;
            ManualResetEvent done = new ManualResetEvent(false);
            string body = "1;async\r\n\r\n" + new string('x', xHttpClient.MAX_PACKET_SIZE * 2);
            Task<string> request = Serve(listener, body);
            Assert.True(new xHttpClient().RequestAsync(Address(listener), "POST", new NameValueCollection { { "a", "1" } }, data => { received = data; done.Set(); }));
            Assert.True(done.WaitOne(5000));
            Assert.Equal(body, received);

            request = Serve(listener, "1;unity");
            System.Collections.IEnumerator coroutine = new xHttpClient().RequestUnity3D(Address(listener), "GET", "x=1");
            int frames = 0;
            while (coroutine.MoveNext() && frames++ < 500)
                Thread.Sleep(10);
            Assert.True(frames < 500);
            Assert.StartsWith("GET /web/page.php?x=1 HTTP/1.1", request.Result);

            // 응답 없이 닫히면 코루틴도 끝난다.
            Task.Run(() => listener.AcceptSocket().Close());
            coroutine = new xHttpClient().RequestUnity3D(Address(listener), "GET", "x=1");
            for (frames = 0; coroutine.MoveNext() && frames < 500; ++frames)
                Thread.Sleep(10);
            Assert.True(frames < 500);
            listener.Stop();
        }

        [Fact]
        public void UrlMessageAndHtmlHelpers()
        {
            string host, uri;
            ushort port;
            Assert.True(xHttpClient.URLDivide("http://master.local:8080/alsa/server/GameServer.php", out host, out port, out uri));
            Assert.Equal(("master.local", 8080, "/alsa/server/GameServer.php"), (host, port, uri));
            Assert.True(xHttpClient.URLDivide("http://master.local", out host, out port, out uri));
            Assert.Equal(("master.local", 80, ""), (host, port, uri));
            Assert.False(xHttpClient.URLDivide("master.local", out host, out port, out uri));

            Assert.Equal("POST /p HTTP/1.1\r\nHost: h:81\r\nAccept: */*\r\nContent-type: application/x-www-form-urlencoded\r\nContent-Length: 3\r\nConnection: close\r\n\r\na=b",
                xHttpClient.MakeSendMessage("h", 81, "POST", "/p", "a=b"));
            Assert.Equal("GET /p?a=b HTTP/1.1\r\nHost: h\r\nAccept: */*\r\nConnection: close\r\n\r\n", xHttpClient.MakeSendMessage("h", 80, "GET", "/p", "a=b"));
            Assert.Null(xHttpClient.MakeSendMessage("h", 80, "PUT", "/p", "a=b"));

            Assert.Equal("공지 bold", xHttpClient.HtmlToText("<p>공지 <b>bold</b></p>"));
        }

        private class xTestWebClient : xWebClient
        {
            public string[] Post(string address, NameValueCollection values)
            {
                return GetPostRequest(address, values);
            }
        }

        [Fact]
        public void WebClientPost()
        {
            xMasterClient master = StartMaster();
            xTestWebClient web = new xTestWebClient();
            string[] data = web.Post("http://localhost:" + master.Port + "/server/GameServer.php", new NameValueCollection { { "a", "AD" }, { "e", "alice@alsavik.test" }, { "f", "secret" } });
            Assert.Equal(R.Success, web.Result);
            Assert.Equal("1001", data[1]);

            web.Post("http://localhost:" + master.Port + "/server/GameServer.php", new NameValueCollection { { "a", "AD" }, { "e", "x" }, { "f", "y" } });
            Assert.Equal(R.Failed, web.Result);
        }
        #endregion
    }
}
