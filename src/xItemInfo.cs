namespace AlsaVik
{
    public class xItemInfo : xObject
    {
        #region Define
        public const uint MAX_ITEMINFO_ID = 99999;
        public enum eActorType
        {
            Character = 1, Creature, NPC,
        };

        public enum eType
        {
            Actor = 1,
            Wear, Weapon, House,

            Ammo,
            Money, Material,
            Package, MoonstonePack,
        };
        #endregion

        public uint InfoID { get; set; }
        public byte Type { get; set; }
        public byte SubType { get; set; }

        #region 생성자
        public xItemInfo(uint InfoID, byte Type, byte SubType)
        {
            this.InfoID = InfoID;
            this.Type = Type;
            this.SubType = SubType;
        }
        #endregion
    }
}
