/*
 * User skill record holding a reference id; its constants are named as limits for skill ids and
 * targets.
 */
namespace AlsaVik
{
	public class xUserSkill : xObject
	{
		public const ushort MAX_SKILL_ID = 9999;
		public const byte MAX_TARGET = 10;
		public uint RefID
		{
		    get;
		    set;
		}

		public xUserSkill()
			: base()
		{
		} 
	}
}
