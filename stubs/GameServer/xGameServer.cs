/*
 * Stand-in for the game server, which is not here (a game's server is not rebuilt). A console
 * program on the library's own xNetwork, xBitStream and xCryptogram that speaks xClient's wire
 * format: each packet is its length (2 bytes), then its xBitStream bytes, encrypted under
 * xNetwork's default key and IV with --crypt.
 *
 *   GameServer [port] [--crypt]      (port 12345 by default, on localhost)
 *
 * It accepts one client at a time, gives it the next client id and sends SERVER_IN, SUCCESS, id.
 * Each line on standard input becomes one packet to the connected client (lines wait for one):
 *   ORDER RESULT Kind:value ...      e.g. CLIENT_CHAT SUCCESS ClientId:7 String:alice String:hi
 * where Kind names the xNetwork.WriteKind method (StagePos:x,y,z and ItemInfoIds:a,b,c take
 * lists). Every packet that the client sends is printed as "RECV ORDER RESULT". At the end of
 * the input it waits a little for the client to leave, then stops.
 */
using System;
using System.Globalization;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Threading;
using AlsaVik;

namespace GameServer
{
    public class xGameServer
    {
        private static bool sCrypt;
        private static Socket sClient;
        private static uint sClientID = 0;
        private static readonly ManualResetEvent sConnected = new ManualResetEvent(false);
        private static readonly xNetwork sNetwork = new xNetwork();

        public static int Main(string[] args)
        {
            int port = 12345;
            foreach (string arg in args)
            {
                if (arg == "--crypt")
                    sCrypt = true;
                else
                    port = int.Parse(arg);
            }

            TcpListener listener = new TcpListener(IPAddress.Loopback, port);
            listener.Start();
            Console.WriteLine("GameServer listening on localhost:" + port + (sCrypt ? " (crypt)" : ""));

            Thread accept = new Thread(() => AcceptLoop(listener));
            accept.IsBackground = true;
            accept.Start();

            string line;
            while ((line = Console.ReadLine()) != null)
            {
                line = line.Trim();
                if (line.Length == 0 || line.StartsWith("#"))
                    continue;

                xBitStream bits;
                try
                {
                    bits = ParseLine(line);
                }
                catch (Exception e)
                {
                    Console.Error.WriteLine("bad line '" + line + "': " + e.Message);
                    continue;
                }

                sConnected.WaitOne();
                Send(bits);
                Console.WriteLine("SEND " + line);
            }

            // 입력이 끝나면 클라이언트가 나갈 때까지 잠시 기다린다.
            for (int i = 0; i < 40 && sConnected.WaitOne(0); ++i)
                Thread.Sleep(50);

            listener.Stop();
            Console.WriteLine("GameServer stopped");
            return 0;
        }

        // ORDER RESULT Kind:value ...
        private static xBitStream ParseLine(string line)
        {
            string[] tokens = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
            xBitStream bits = new xBitStream();
            xNetwork.WriteOrder(bits, Enum.Parse<xNetwork.eOrder>(tokens[0]));
            xNetwork.WriteResult(bits, Enum.Parse<xNetwork.eResult>(tokens[1]));

            for (int i = 2; i < tokens.Length; ++i)
            {
                int colon = tokens[i].IndexOf(':');
                string kind = tokens[i].Substring(0, colon);
                string text = tokens[i].Substring(colon + 1);

                MethodInfo write = typeof(xNetwork).GetMethod("Write" + kind, BindingFlags.Public | BindingFlags.Static);
                if (write == null)
                    throw new ArgumentException("no xNetwork.Write" + kind);

                Type type = write.GetParameters()[1].ParameterType;
                object value;
                if (type == typeof(string))
                    value = text;
                else if (type == typeof(xVector3))
                {
                    float[] v = Array.ConvertAll(text.Split(','), s => float.Parse(s, CultureInfo.InvariantCulture));
                    value = new xVector3(v[0], v[1], v[2]);
                }
                else if (type == typeof(uint[]))
                    value = Array.ConvertAll(text.Split(','), s => uint.Parse(s));
                else
                    value = Convert.ChangeType(text, type, CultureInfo.InvariantCulture);

                write.Invoke(null, new object[] { bits, value });
            }

            return bits;
        }

        private static void AcceptLoop(TcpListener listener)
        {
            while (true)
            {
                Socket client = listener.AcceptSocket();
                uint id = ++sClientID;
                Console.WriteLine("client " + id + " connected");

                xBitStream bits = new xBitStream();
                xNetwork.WriteOrder(bits, xNetwork.eOrder.SERVER_IN);
                xNetwork.WriteResult(bits, xNetwork.eResult.SUCCESS);
                xNetwork.WriteClientId(bits, id);

                sClient = client;
                Send(bits);
                sConnected.Set();

                RecvLoop(client);

                sConnected.Reset();
                sClient = null;
                client.Close();
                Console.WriteLine("client " + id + " closed");
            }
        }

        private static void RecvLoop(Socket client)
        {
            try
            {
                byte[] header = new byte[2];
                while (ReadFull(client, header))
                {
                    byte[] data = new byte[BitConverter.ToUInt16(header, 0)];
                    if (ReadFull(client, data) == false)
                        break;
                    if (sCrypt)
                        data = xCryptogram.Decrypt(data, sNetwork.DataIV, sNetwork.DataKey);

                    xBitStream bits = new xBitStream();
                    bits.Write(data, 0, data.Length);
                    bits.Position = 0;
                    Console.WriteLine("RECV " + xNetwork.ReadOrder(bits) + " " + xNetwork.ReadResult(bits));
                }
            }
            catch (Exception e)
            {
                Console.Error.WriteLine("recv: " + e.Message);
            }
        }

        private static bool ReadFull(Socket client, byte[] buffer)
        {
            for (int offset = 0; offset < buffer.Length;)
            {
                int size = client.Receive(buffer, offset, buffer.Length - offset, SocketFlags.None);
                if (size <= 0)
                    return false;
                offset += size;
            }

            return true;
        }

        private static void Send(xBitStream bits)
        {
            byte[] data = bits.ToArray();
            if (sCrypt)
                data = xCryptogram.Encrypt(data, sNetwork.DataIV, sNetwork.DataKey);

            byte[] packet = new byte[2 + data.Length];
            BitConverter.GetBytes((ushort)data.Length).CopyTo(packet, 0);
            data.CopyTo(packet, 2);

            try
            {
                sClient.Send(packet);
            }
            catch (Exception e)
            {
                Console.Error.WriteLine("send: " + e.Message);
            }
        }
    }
}
