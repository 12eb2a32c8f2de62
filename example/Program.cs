/*
 * Does Unity's part for xNetConnector, and no more: creates the component, calls Reset, Awake and
 * Start by name as Unity does, connects, calls FixedUpdate every 0.02 s while connected, and
 * calls OnApplicationQuit at the end.
 *
 *   Example [address] [port] [--no-update-thread] [--crypt]
 *   Example --master http://localhost:8080 EMAIL PASSWORD [--no-update-thread] [--crypt]
 *
 * With --master it first logs in to the master web server through xMasterClient (Login,
 * GetAccount, GetGameServers, GetCharacters), then connects to the first game server listed.
 *
 * xGameConnector is the game's own component: its Reset turns UseCryptogram on with --crypt, and
 * its OnClose prints that the connection closed.
 */
using System;
using System.Reflection;
using System.Threading;
using AlsaVik;

namespace Example
{
    public class xGameConnector : xNetConnector
    {
        public static bool Crypt;

        protected override void Reset()
        {
            base.Reset();
            UseCryptogram = Crypt;
        }

        protected override void OnClose(xClient client)
        {
            Print("OnClose ClientID:" + client.ClientID);
        }
    }

    public class Program
    {
        // Unity 가 이름으로 호출하는 메시지
        private static void SendMessage(object component, string name)
        {
            component.GetType().GetMethod(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).Invoke(component, null);
        }

        // 마스터 서버 로그인, 첫번째 게임서버
        private static xSysGameServer Login(string address, string email, string password)
        {
            xMasterClient master = new xMasterClient();
            if (xHttpClient.URLDivide(address, out master.Host, out master.Port, out master.Uri) == false)
                return null;

            if (master.Login(email, password) == false || master.GetAccount() == false || master.GetGameServers() == false || master.GetCharacters() == false)
                return null;

            Console.WriteLine("account " + master.UserAccount.AccountID + " cash " + master.UserAccount.Cash);
            foreach (xUserCharacter character in master.UserAccount.Characters.Values)
                Console.WriteLine("character " + character.CharID + " " + character.CharName + " Lv." + character.Level);

            xSysGameServer server = master.GameServers.Values.OrderBy(s => s.ServerID).FirstOrDefault();
            if (server == null)
                Console.Error.WriteLine("no game server");
            else
                Console.WriteLine("game server " + server.ServerID + " " + server.ServerName + " " + server.Address + ":" + server.Port);
            return server;
        }

        public static int Main(string[] args)
        {
            var positional = Array.FindAll(args, a => a.StartsWith("--") == false);
            int master = Array.IndexOf(args, "--master");
            xSysGameServer server = null;
            if (master >= 0)
            {
                server = Login(args[master + 1], positional[1], positional[2]);
                if (server == null)
                    return 1;
            }
            xGameConnector.Crypt = Array.IndexOf(args, "--crypt") >= 0;

            xGameConnector connector = new xGameConnector();
            SendMessage(connector, "Reset");
            SendMessage(connector, "Awake");
            SendMessage(connector, "Start");

            if (server != null)
            {
                connector.ServerAddress = server.Address;
                connector.GamePort = server.Port;
            }
            else
            {
                if (positional.Length > 0)
                    connector.ServerAddress = positional[0];
                if (positional.Length > 1)
                    connector.GamePort = ushort.Parse(positional[1]);
            }
            if (Array.IndexOf(args, "--no-update-thread") >= 0)
                connector.UseUpdateThread = false;

            if (connector.Connect(connector.ServerAddress, connector.GamePort) == false)
            {
                Console.Error.WriteLine("cannot connect to " + connector.ServerAddress + ":" + connector.GamePort);
                return 1;
            }

            while (connector.GameClient.Connected)
            {
                SendMessage(connector, "FixedUpdate");
                Thread.Sleep(20);
            }

            SendMessage(connector, "OnApplicationQuit");
            return 0;
        }
    }
}
