/*
 * Plain data object carrying an item's ItemID, ItemInfoID, Count, Slot and Upgrade as settable
 * properties, with no behavior.
 */
namespace AlsaVik
{
    public class xUserItem : xObject
    {
        public const ulong MAX_ITEM_ID = ulong.MaxValue;

        public ulong ItemID { get; set; }
        public uint ItemInfoID { get; set; }
        public uint Count { get; set; }
        public ushort Slot { get; set; }
        public byte Upgrade { get; set; }

        public xUserItem()
        {
        }
    }
}
