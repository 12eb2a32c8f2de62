/*
 * Class attribute that limits how often something runs: IsSync returns true at most once per Freq
 * interval, which defaults to 0.2.
 */
using System;

namespace AlsaVik
{
	[AttributeUsage(AttributeTargets.Class)]
	public class NETCLASSAttribute : Attribute
	{
		protected float m_freq;
		protected float m_last_sync_time;

		public float Freq
		{
			get
			{
				return m_freq;
			}
		}

		public NETCLASSAttribute()
			: this(0.2f)
		{
		}

		public NETCLASSAttribute(float freq)
		{
			m_freq = freq;
		}

		/// <summary>
		/// With Freq 0.5 and a last sync at 1, a call with 1.25 returns false and a call with 1.5
		/// returns true and stores 1.5.
		/// </summary>
		public bool IsSync(float time)
		{
			if (time < m_last_sync_time + m_freq)
				return false;

			m_last_sync_time = time;
			return true;
 
		}

	}
}
