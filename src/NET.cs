/*
 * Field attributes that carry a size limit and a point count, read back through MaxSize and
 * MaxPoint. HOSTAttribute and GUESTAttribute behave the same as the base class and differ from it
 * only in their default size.
 */
using System;

namespace AlsaVik
{
	[AttributeUsage(AttributeTargets.Field)]
	public class NETAttribute : Attribute
	{ 
		protected ulong m_max_size;
		protected byte m_max_point;

		public ulong MaxSize
		{
			get
			{
				return m_max_size; 
			}
		}

		public byte MaxPoint
		{
			get
			{
				return m_max_point; 
			}
		}

		/// <summary>
		/// Through the constructor chain this gives MaxSize 0 and MaxPoint 4.
		/// </summary>
		public NETAttribute()
			: this(0)
		{
		}

		public NETAttribute(uint max_size)
			: this(max_size, 4)
		{
		}

		public NETAttribute(uint max_size, byte max_point)
		{
			m_max_size = max_size;
			m_max_point = max_point;
		}
	}

	[AttributeUsage(AttributeTargets.Field)]
	public class HOSTAttribute : NETAttribute
	{ 
		/// <summary>
		/// Through the constructor chain this gives MaxSize 10000 and MaxPoint 4, the same defaults
		/// as GUESTAttribute.
		/// </summary>
		public HOSTAttribute()
			: this(10000)
		{
		}

		public HOSTAttribute(uint max_size)
			: this(max_size, 4)
		{
		}

		public HOSTAttribute(uint max_size, byte max_point)
			: base(max_size, max_point)
		{
		}
	}

	[AttributeUsage(AttributeTargets.Field)]
	public class GUESTAttribute : NETAttribute
	{ 
		public GUESTAttribute()
			: this(10000)
		{
		}

		public GUESTAttribute(uint max_size)
			: this(max_size, 4)
		{
		}

		public GUESTAttribute(uint max_size, byte max_point)
			: base(max_size, max_point)
		{
		}
	}
}
