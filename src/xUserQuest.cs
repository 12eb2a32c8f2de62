/*
 * User quest record: a reference id, a state byte and three end counters, all settable properties
 * with no checks.
 */
namespace AlsaVik
{
	public class xUserQuest : xObject
	{
		public uint RefID
		{
		    get;
		    set;
		}
		public byte State
		{
		    get;
		    set;
		}
		public int EndCount1
		{
		    get;
		    set;
		}
		public int EndCount2
		{
		    get;
		    set;
		}
		public int EndCount3
		{
		    get;
		    set;
		}

		public xUserQuest()
			: base()
		{
		}
	}
}
