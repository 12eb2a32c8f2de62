/*
 * Does Unity's part for xNetConnector, and no more: creates the component, calls Reset, Awake and
 * Start by name as Unity does, connects, calls FixedUpdate every 0.02 s while connected, and
 * calls OnApplicationQuit at the end.
 *
 *   Example [address] [port] [--no-update-thread] [--crypt]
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

        public static int Main(string[] args)
        {
            var positional = Array.FindAll(args, a => a.StartsWith("--") == false);
            xGameConnector.Crypt = Array.IndexOf(args, "--crypt") >= 0;

            xGameConnector connector = new xGameConnector();
            SendMessage(connector, "Reset");
            SendMessage(connector, "Awake");
            SendMessage(connector, "Start");

            if (positional.Length > 0)
                connector.ServerAddress = positional[0];
            if (positional.Length > 1)
                connector.GamePort = ushort.Parse(positional[1]);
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
