/*
 * Data object that holds a trigger name; MAX_TRIGGER_ID is not checked here.
 */
namespace AlsaVik
{
	public class xTrigger : xObject
	{
		public const ushort MAX_TRIGGER_ID = 999;

		public string TriggerName
		{
		    get;
		    set;
		}

		public xTrigger()
			: base()
		{
		}
	}
}
