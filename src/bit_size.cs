using System;

namespace AlsaVik
{
	// 속성의 네트워크 비트 크기 (소수점 자리수)
	[AttributeUsage(AttributeTargets.Property)]
	public class bit_sizeAttribute : Attribute
	{
		protected uint m_bit_size;
		protected byte m_point;

		public uint BitSize
		{
			get
			{
				return m_bit_size;
			}
		}

		public byte Point
		{
			get
			{
				return m_point;
			}
		}

		public bit_sizeAttribute(uint bit_size)
			: this(bit_size, 0)
		{
		}

		public bit_sizeAttribute(uint bit_size, byte point)
		{
			m_bit_size = bit_size;
			m_point = point;
		}
	}
}
