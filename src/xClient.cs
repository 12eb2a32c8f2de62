using System;
using System.Net.Sockets;
using System.Threading;

namespace AlsaVik
{
    // 게임서버 연결 (클라이언트)
    // 패킷 : 길이 (2byte), xBitStream 바이트 (UseCryptogram 이면 암호화)
    public class xClient : xNetwork
    {
        #region 정의
        // 패킷 길이 (2byte)
        public const int PACKET_HEADER_SIZE = 2;

        // 핑 평균 갱신 주기 (초)
        public const double PING_UPDATE_FREQ = 1.0;

        private bool m_server;
        private bool m_blocking;
        private Socket m_socket;
        private xNetworkRecv m_recv;
        private xNetworkClose m_close;

        // 수신 버퍼
        private byte[] m_recv_buffer = new byte[MAX_RECV_SOCKET_BUFFER];
        private int m_recv_size = 0;
        #endregion

        #region 속성
        public uint ClientID { get; set; }
        public ulong AccountID { get; set; }
        public byte ChannelID { get; set; }
        public xChannel Channel { get; set; }
        public uint PartyID { get; set; }
        public uint Stage { get; set; }

        public xStopWatch NetworkPing { get; private set; }
        public xStopWatch ServerPing { get; private set; }
        public xStopWatch ClientPing { get; private set; }
        public xStopWatch TotalPing { get; private set; }

        // 연결 여부
        public bool Connected
        {
            get
            {
                Socket socket = m_socket;
                return socket != null && socket.Connected;
            }
        }
        #endregion

        #region 생성자
        public xClient(bool Server, bool Blocking, object Owner, bool UseCryptogram, xNetworkRecv Recv, xNetworkClose Close)
        {
            m_server = Server;
            m_blocking = Blocking;
            Parent = Owner;
            this.UseCryptogram = UseCryptogram;
            m_recv = Recv;
            m_close = Close;

            NetworkPing = new xStopWatch(PING_UPDATE_FREQ);
            ServerPing = new xStopWatch(PING_UPDATE_FREQ);
            ClientPing = new xStopWatch(PING_UPDATE_FREQ);
            TotalPing = new xStopWatch(PING_UPDATE_FREQ);
        }
        #endregion

        #region 연결
        public bool Connect(string Address, int Port)
        {
            Socket socket = new Socket(SocketType.Stream, ProtocolType.Tcp);
            try
            {
                socket.Connect(Address, Port);
                SetSocketOption(socket, m_server, m_blocking);
            }
            catch (Exception e)
            {
                socket.Close();
                Error(new xNetworkConnectException(Address + ":" + Port, e).ToString());
                return false;
            }

            m_recv_size = 0;
            m_socket = socket;
            return true;
        }

        // 소켓을 닫고 종료 콜백을 한번 호출한다.
        public void OnDisconnect()
        {
            Socket socket = Interlocked.Exchange(ref m_socket, null);
            if (socket == null)
                return;

            try
            {
                socket.Shutdown(SocketShutdown.Both);
            }
            catch (SocketException)
            {
            }
            socket.Close();

            if (m_close != null)
                m_close(this);
        }
        #endregion

        #region 수신
        // 도착한 데이터를 기다리지 않고 읽어 패킷마다 수신 콜백을 호출한다.
        // 연결이 끊기면 false
        public bool Update(double Now)
        {
            Socket socket = m_socket;
            if (socket == null)
                return false;

            try
            {
                if (socket.Poll(0, SelectMode.SelectRead) == false)
                    return true;

                int size = socket.Receive(m_recv_buffer, m_recv_size, m_recv_buffer.Length - m_recv_size, SocketFlags.None);
                if (size <= 0)
                    throw new xNetworkCloseException();

                m_recv_size += size;
                s_recv_bytes += (ulong)size;

                int offset = 0;
                while (m_recv_size - offset >= PACKET_HEADER_SIZE)
                {
                    int length = BitConverter.ToUInt16(m_recv_buffer, offset);
                    if (PACKET_HEADER_SIZE + length > m_recv_buffer.Length)
                        throw new xNetworkOverPacketException("Length=" + length);
                    if (m_recv_size - offset - PACKET_HEADER_SIZE < length)
                        break;

                    byte[] data = new byte[length];
                    Array.Copy(m_recv_buffer, offset + PACKET_HEADER_SIZE, data, 0, length);
                    offset += PACKET_HEADER_SIZE + length;

                    m_recv(this, data, length);
                }

                Array.Copy(m_recv_buffer, offset, m_recv_buffer, 0, m_recv_size - offset);
                m_recv_size -= offset;

                return true;
            }
            catch (SocketException e) when (e.SocketErrorCode == SocketError.WouldBlock)
            {
                return true;
            }
            catch (xNetworkCloseException)
            {
                return false;
            }
            catch (Exception e)
            {
                Error(e);
                return false;
            }
        }
        #endregion

        #region 송신
        private void Send(xBitStream Bits)
        {
            byte[] data = Bits.ToArray();
            if (UseCryptogram == true)
                data = xCryptogram.Encrypt(data, DataIV, DataKey);

            byte[] packet = new byte[PACKET_HEADER_SIZE + data.Length];
            BitConverter.GetBytes((ushort)data.Length).CopyTo(packet, 0);
            data.CopyTo(packet, PACKET_HEADER_SIZE);

            m_socket.Send(packet);
            s_send_bytes += (ulong)packet.Length;
        }

        public void SendAlive()
        {
            xBitStream bits = new xBitStream();
            WriteOrder(bits, eOrder.ALIVE);
            WriteResult(bits, eResult.SUCCESS);
            Send(bits);
        }
        #endregion
    }
}
