/*
 * Monster data that pairs a monster id and an info id with the drop item pack given to the
 * constructor. The MAX constants are named as limits for the ids, but the setters do not check
 * them.
 */
namespace AlsaVik
{
	public class xMonster : xObject
	{

		public const ushort MAX_MONSTER_ID = 9999;
		public const uint MAX_MONSTER_INFO_ID = 99999;
		public ushort MonsterID
		{
            get;
            set;
		}
		public uint InfoID
		{
		    get;
		    set;
		}
		public xDropItemPack ItemPack
		{
		    get;
		    set;
		}
		public xMonster(ushort MonsterID, uint InfoID, xDropItemPack ItemPack)
		{
		    this.MonsterID = MonsterID;
		    this.InfoID = InfoID;
		    this.ItemPack = ItemPack;
		}
	}
}
