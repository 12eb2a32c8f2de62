/*
 * Per-user buff record holding a type byte and the DateTime it ends.
 */
using System;

namespace AlsaVik
{
	public class xUserBuff : xObject
	{
		public byte Type
		{
		    get;
		    set;
		}
		public DateTime EndTime
		{
		    get;
		    set;
		}
		public xUserBuff()
			: base()
		{
		}
	}
}
