/*
 * User stage record that holds only a reference id.
 */
namespace AlsaVik
{
	public class xUserStage : xObject
	{
		public uint RefID
		{
		    get;
		    set;
		}

		public xUserStage()
			: base()
		{
		}
	}
}
