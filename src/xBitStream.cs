using System;
using System.Text;

namespace AlsaVik
{
    // 비트 단위 패킷 본문
    // 최대값이 정해진 값은 xBit.BitSize(최대값) 비트만 사용한다.
    public class xBitStream
    {
        #region 정의
        private byte[] m_buffer = new byte[64];

        // 기록된 비트 수
        private int m_length = 0;
        #endregion

        #region 속성
        // 읽기/쓰기 위치 (비트)
        public int Position { get; set; }
        #endregion

        #region 비트 입출력
        private void WriteBits(ulong value, int count)
        {
            for (int i = 0; i < count; ++i, ++Position)
            {
                if ((Position >> 3) >= m_buffer.Length)
                    Array.Resize(ref m_buffer, m_buffer.Length * 2);

                if (((value >> i) & 1) != 0)
                    m_buffer[Position >> 3] |= (byte)(1 << (Position & 7));
                else
                    m_buffer[Position >> 3] &= (byte)~(1 << (Position & 7));
            }

            m_length = Math.Max(m_length, Position);
        }

        private ulong ReadBits(int count)
        {
            if (Position + count > m_length)
                throw new xNetworkOverPacketException(string.Format("Read({0}) > Length({1})", Position + count, m_length));

            ulong value = 0;
            for (int i = 0; i < count; ++i, ++Position)
            {
                if ((m_buffer[Position >> 3] & (1 << (Position & 7))) != 0)
                    value |= 1ul << i;
            }

            return value;
        }

        // 기록된 바이트
        public byte[] ToArray()
        {
            byte[] data = new byte[(m_length + 7) >> 3];
            Array.Copy(m_buffer, data, data.Length);

            return data;
        }
        #endregion

        #region Write
        public void Write(byte[] data, int offset, int size)
        {
            for (int i = 0; i < size; ++i)
                WriteBits(data[offset + i], 8);
        }

        public void Write(ushort value, ushort max)
        {
            WriteBits(value, xBit.BitSize(max));
        }

        public void Write(byte value, byte max)
        {
            WriteBits(value, xBit.BitSize(max));
        }

        public void Write(uint value, uint max)
        {
            WriteBits(value, xBit.BitSize(max));
        }

        public void Write(ulong value, ulong max)
        {
            WriteBits(value, xBit.BitSize(max));
        }

        public void Write(uint[] values, uint max)
        {
            foreach (uint value in values)
                Write(value, max);
        }

        // 부호 1비트, 소수점 point 자리까지의 크기
        public void Write(float value, float max, byte point)
        {
            WriteBits(value < 0 ? 1ul : 0ul, 1);
            WriteBits((ulong)Math.Round(Math.Abs((double)value) * Math.Pow(10, point)), xBit.BitSize(max, point));
        }

        public void Write(bool value)
        {
            WriteBits(value ? 1ul : 0ul, 1);
        }

        // 길이 (2byte), UTF-8 바이트
        public void Write(string value)
        {
            byte[] data = Encoding.UTF8.GetBytes(value ?? "");
            Write((ushort)data.Length, ushort.MaxValue);
            Write(data, 0, data.Length);
        }
        #endregion

        #region Read
        public void Read(out ushort value, ushort max)
        {
            value = (ushort)ReadBits(xBit.BitSize(max));
        }

        public void Read(out byte value, byte max)
        {
            value = (byte)ReadBits(xBit.BitSize(max));
        }

        public void Read(out uint value, uint max)
        {
            value = (uint)ReadBits(xBit.BitSize(max));
        }

        public void Read(out ulong value, ulong max)
        {
            value = ReadBits(xBit.BitSize(max));
        }

        public void Read(uint[] values, uint max)
        {
            for (int i = 0; i < values.Length; ++i)
                Read(out values[i], max);
        }

        public void Read(out float value, float max, byte point)
        {
            bool negative = ReadBits(1) != 0;
            double number = ReadBits(xBit.BitSize(max, point)) / Math.Pow(10, point);
            value = (float)(negative ? -number : number);
        }

        public void Read(out bool value)
        {
            value = ReadBits(1) != 0;
        }

        public void Read(out string value)
        {
            ushort size;
            Read(out size, ushort.MaxValue);

            byte[] data = new byte[size];
            for (int i = 0; i < size; ++i)
                data[i] = (byte)ReadBits(8);

            value = Encoding.UTF8.GetString(data);
        }
        #endregion
    }
}
