using System;
using System.Collections.Generic;

namespace AlsaVik
{
    public class xDropItemPack : xObject
    {
        public const ulong MAX_DROP_ITEM_PACK_ID = ulong.MaxValue;

        public class DropItem
        {
            public int InfoID;
            public int Count;
        }

        public ulong PackID { get; set; }
        public DateTime CreateTime { get; set; }
        public List<DropItem> DropItems { get; set; }
        public byte MaxGrade { get; set; }
    }
}
