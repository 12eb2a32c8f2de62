using System.Net;
using System.Net.Sockets;
using System.Reflection;
using AlsaVik;
using Xunit;

namespace AlsaVik.Tests
{
    // xNetConnector 와 실제 xClient, 루프백 위의 시험용 서버
    public class xNetConnectorTests : IDisposable
    {
        // 게임이 만드는 컴포넌트 (Reset 에서 UseCryptogram 설정, OnClose 기록)
        private class xTestConnector : xNetConnector
        {
            public bool Crypt;
            public int CloseCount;

            protected override void Reset()
            {
                base.Reset();
                UseCryptogram = Crypt;
            }

            protected override void OnClose(xClient client)
            {
                CloseCount++;
            }
        }

        private readonly TcpListener m_listener = new TcpListener(IPAddress.Loopback, 0);
        private Socket m_server;
        private xTestConnector m_connector;

        public void Dispose()
        {
            m_connector?.OnApplicationQuit();
            m_server?.Close();
            m_listener.Stop();
        }

        // Unity 처럼 Reset, Awake, Start 를 이름으로 호출하고 접속한다.
        private void Connect(bool thread, bool crypt = false)
        {
            m_connector = new xTestConnector { Crypt = crypt };
            foreach (string name in new[] { "Reset", "Awake", "Start" })
                typeof(xTestConnector).GetMethod(name, BindingFlags.Instance | BindingFlags.NonPublic).Invoke(m_connector, null);
            m_connector.UseUpdateThread = thread;

            m_listener.Start();
            Assert.True(m_connector.Connect("localhost", (ushort)((IPEndPoint)m_listener.LocalEndpoint).Port));
            m_server = m_listener.AcceptSocket();
        }

        private static xBitStream Packet(xNetwork.eOrder order, xNetwork.eResult result = xNetwork.eResult.SUCCESS)
        {
            xBitStream bits = new xBitStream();
            xNetwork.WriteOrder(bits, order);
            xNetwork.WriteResult(bits, result);
            return bits;
        }

        private byte[] Frame(xBitStream bits)
        {
            byte[] data = bits.ToArray();
            if (m_connector.GameClient.UseCryptogram)
                data = xCryptogram.Encrypt(data, m_connector.GameClient.DataIV, m_connector.GameClient.DataKey);
            return BitConverter.GetBytes((ushort)data.Length).Concat(data).ToArray();
        }

        private void Send(params xBitStream[] packets)
        {
            foreach (xBitStream bits in packets)
                m_server.Send(Frame(bits));
        }

        // FixedUpdate 를 0.01초마다 호출 (최대 5초)
        private void Pump(Func<bool> done)
        {
            for (int i = 0; i < 500 && done() == false; ++i)
            {
                m_connector.FixedUpdate();
                Thread.Sleep(10);
            }
            Assert.True(done());
        }

        [Theory]
        [InlineData(true)]
        [InlineData(false)]
        public void ConnectsAndServerInSetsClientID(bool thread)
        {
            Connect(thread);
            xBitStream bits = Packet(xNetwork.eOrder.SERVER_IN);
            xNetwork.WriteClientId(bits, 42);
            Send(bits);

            Pump(() => m_connector.GameClient.ClientID == 42);
            Assert.True(m_connector.GameClient.Connected);
        }

        [Fact]
        public void HandlersSetTheClientState()
        {
            Connect(false);
            xBitStream serverIn = Packet(xNetwork.eOrder.SERVER_IN);
            xNetwork.WriteClientId(serverIn, 7);
            xBitStream failed = Packet(xNetwork.eOrder.SERVER_LOGIN, xNetwork.eResult.FAIL_ACCOUNT_FIND_FAIL);
            xNetwork.WriteAccountId(failed, 1);
            Send(serverIn, failed);
            Pump(() => m_connector.GameClient.ClientID == 7);
            Assert.Equal(0ul, m_connector.GameClient.AccountID);

            xBitStream login = Packet(xNetwork.eOrder.SERVER_LOGIN);
            xNetwork.WriteAccountId(login, 1001);
            xBitStream list = Packet(xNetwork.eOrder.CHANNEL_LIST);
            xNetwork.WriteChannelCount(list, 2);
            xNetwork.WriteChannelId(list, 3);
            xNetwork.WriteChannelId(list, 5);
            xBitStream channelIn = Packet(xNetwork.eOrder.CHANNEL_IN);
            xNetwork.WriteChannelId(channelIn, 5);
            xNetwork.WriteChannelUserCount(channelIn, 1);
            xNetwork.WriteClientId(channelIn, 7);
            xNetwork.WriteString(channelIn, "알사");
            xNetwork.WriteCharClass(channelIn, 1);
            xNetwork.WriteCharLevel(channelIn, 9);
            xNetwork.WriteFlag(channelIn, false);
            xNetwork.WriteStageId(channelIn, 101);
            xNetwork.WritePort(channelIn, 23456);
            xBitStream request = Packet(xNetwork.eOrder.STAGE_IN_REQUEST);
            xNetwork.WritePartyId(request, 77);
            xNetwork.WriteClientId(request, 7);
            xNetwork.WritePartyUserCount(request, 1);
            xBitStream accept = Packet(xNetwork.eOrder.STAGE_IN_ACCEPT);
            xNetwork.WriteStageId(accept, 101);
            xNetwork.WriteClientId(accept, 7);
            xNetwork.WritePartyUserCount(accept, 1);
            xNetwork.WriteClientId(accept, 7);
            xNetwork.WriteString(accept, "알사");
            xNetwork.WriteCharClass(accept, 1);
            Send(login, list, channelIn, request, accept);

            Pump(() => m_connector.GameClient.Stage == 101);
            Assert.Equal(1001ul, m_connector.GameClient.AccountID);
            Assert.Equal(new byte[] { 3, 5 }, m_connector.Channels.Keys.OrderBy(k => k));
            Assert.Equal(5, m_connector.GameClient.ChannelID);
            Assert.Equal(23456, m_connector.ChatPort);
            Assert.Equal(77u, m_connector.GameClient.PartyID);

            xBitStream channelOut = Packet(xNetwork.eOrder.CHANNEL_OUT);
            xNetwork.WriteClientId(channelOut, 7);
            Send(channelOut);
            Pump(() => m_connector.GameClient.ChannelID == 0);
            Assert.True(m_connector.GameClient.Connected);
        }

        [Fact]
        public void AliveIsAnswered()
        {
            Connect(true);
            Send(Packet(xNetwork.eOrder.ALIVE));

            byte[] header = new byte[2];
            m_server.ReceiveTimeout = 5000;
            Assert.Equal(2, m_server.Receive(header));
            byte[] data = new byte[BitConverter.ToUInt16(header, 0)];
            Assert.Equal(data.Length, m_server.Receive(data));

            xBitStream bits = new xBitStream();
            bits.Write(data, 0, data.Length);
            bits.Position = 0;
            Assert.Equal(xNetwork.eOrder.ALIVE, xNetwork.ReadOrder(bits));
            Assert.Equal(xNetwork.eResult.SUCCESS, xNetwork.ReadResult(bits));
        }

        [Fact]
        public void UnhandledOrderDisconnects()
        {
            Connect(false);
            Send(Packet(xNetwork.eOrder.CHANNEL_ADD));

            Pump(() => m_connector.GameClient.Connected == false);
            Assert.Equal(1, m_connector.CloseCount);
        }

        [Fact]
        public void ServerClosingIsSeen()
        {
            Connect(true);
            m_server.Close();

            Pump(() => m_connector.CloseCount == 1);
            Assert.False(m_connector.GameClient.Connected);
        }

        [Fact]
        public void PacketsAreCutFromTheStream()
        {
            Connect(false);
            xBitStream first = Packet(xNetwork.eOrder.SERVER_IN);
            xNetwork.WriteClientId(first, 1);
            xBitStream second = Packet(xNetwork.eOrder.SERVER_LOGIN);
            xNetwork.WriteAccountId(second, 2);
            m_server.Send(Frame(first).Concat(Frame(second)).ToArray());
            Pump(() => m_connector.GameClient.AccountID == 2);
            Assert.Equal(1u, m_connector.GameClient.ClientID);

            xBitStream split = Packet(xNetwork.eOrder.STAGE_IN_ACCEPT);
            xNetwork.WriteStageId(split, 999999);
            xNetwork.WriteClientId(split, 1);
            xNetwork.WritePartyUserCount(split, 0);
            byte[] frame = Frame(split);
            m_server.Send(frame.Take(3).ToArray());
            for (int i = 0; i < 5; ++i)
                m_connector.FixedUpdate();
            Assert.Equal(0u, m_connector.GameClient.Stage);
            m_server.Send(frame.Skip(3).ToArray());
            Pump(() => m_connector.GameClient.Stage == 999999);
        }

        [Fact]
        public void EncryptedPacketIsRead()
        {
            Connect(false, true);
            Assert.True(m_connector.GameClient.UseCryptogram);
            xBitStream bits = Packet(xNetwork.eOrder.SERVER_LOGIN);
            xNetwork.WriteAccountId(bits, ulong.MaxValue);
            Send(bits);

            Pump(() => m_connector.GameClient.AccountID == ulong.MaxValue);
        }

        [Fact]
        public void PingsEndTheirStopwatches()
        {
            Connect(false);
            xClient client = m_connector.GameClient;
            Send(Packet(xNetwork.eOrder.NETWORK_PING), Packet(xNetwork.eOrder.SERVER_PING), Packet(xNetwork.eOrder.CLIENT_PING), Packet(xNetwork.eOrder.TOTAL_PING));

            Pump(() => client.NetworkPing.Last > 0 && client.ServerPing.Last > 0 && client.ClientPing.Last > 0 && client.TotalPing.Last > 0);
            Assert.True(client.Connected);
        }

        [Fact]
        public void TablesAddGetAndRemove()
        {
            m_connector = new xTestConnector();
            typeof(xTestConnector).GetMethod("Awake", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(m_connector, null);
            xClient other = new xClient(false, false, m_connector, false, null, null);
            xClient found;

            Assert.True(m_connector.AddClient(9, other));
            Assert.True(m_connector.GetClient(9, out found));
            Assert.Same(other, found);
            m_connector.RemoveClient(9);
            Assert.False(m_connector.GetClient(9, out found));
            m_connector.AddClient(1, other);
            m_connector.AddClient(2, other);
            m_connector.RemoveAllClient();
            Assert.Empty(m_connector.Clients);

            xChannel channel = new xChannel(4);
            xChannel foundChannel;
            Assert.True(m_connector.AddChannel(4, channel));
            Assert.True(m_connector.GetChannel(4, out foundChannel));
            Assert.Same(channel, foundChannel);
            Assert.True(m_connector.RemoveChannel(4));
            Assert.False(m_connector.GetChannel(4, out foundChannel));
            m_connector.AddChannel(5, channel);
            Assert.True(m_connector.RemoveAllChannel());
            Assert.Empty(m_connector.Channels);

            m_connector.SetStageInfo(101, 3, true);
            m_connector.SetStageInfo(101, 4, false);
            Assert.Equal(4, m_connector.StageInfo[101].PartyCount);
            Assert.False(m_connector.StageInfo[101].IsOpenParty);
            m_connector.RemoveAllStageInfo();
            Assert.Empty(m_connector.StageInfo);
        }
    }
}
