/*
 * Represents one game character: its identity, class, experience, currency and timers, fixed-size
 * equipment and hot-slot arrays, and collections for inventory, skills, quests, stages and buffs.
 * Level is not stored. It is computed from Exp against a shared, static, ascending experience
 * table, and setting it writes the matching threshold back into Exp. Reset fills that table on
 * first use and creates any missing collections, and every constructor runs Reset before Level or
 * the collections are touched.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;

namespace AlsaVik
{
    public class xUserCharacter : xObject
    {
        public const UInt64 MAX_CHARACTER_ID = UInt64.MaxValue;
        public const UInt16 MAX_INVEN_SLOT = 3000;
        public const UInt64 MAX_CHARACTER_LEVEL = 255;
        public const byte MAX_EQUIP_SLOT = 16;
        public const byte MAX_HOT_SLOT = 6;

        /// <summary>
        /// MAX_CLASS follows the last real class, so it equals the number of values including
        /// Unknown, which is 4.
        /// </summary>
        public enum eClass : int
        {
            Unknown = 0,

            Human = 1,
            Vampire = 2,
            Werewolf = 3,

            MAX_CLASS
        }

        /// <summary>
        /// Shared by all characters and filled once by the first Reset. Its entries ascend, and
        /// entry i is the least Exp for level i + 1.
        /// </summary>
        static UInt64[] ExpList;

        public UInt64 AccountID { get; set; }
        public UInt64 CharID { get; set; }

        [StringLength(RangeSetting.MAX_NICKNAME_LEN)]
        public string CharName { get; set; }

        [bit_size(2)]
        public byte Class { get; set; }

        [bit_size(16)]
        public Int32 ItemInfoID { get; set; }

        [bit_size(64)]    
        public UInt64 Exp { get; set; }

        [bit_size(64)]    
        public UInt64 Coin { get; set; }

        [bit_size(16)]
        public Int32 StageID { get; set; }

        [bit_size(16)]
        public Int16 InvenSize { get; set; }

        [bit_size(32, 2)]
        public float MaxHP { get; set; }

        [bit_size(32, 2)]
        public float MaxMP { get; set; }

        [bit_size(4)]
        public Int32 Hair { get; set; }

        [bit_size(4)]
        public Int32 Face { get; set; }

        [bit_size(16)]
        public Int32 SkillPoint { get; set; }

        [bit_size(16)]
        public Int32 TrainSkill { get; set; }

        [bit_size(32*8)]
        public DateTime TrainEndTime { get; set; }

        [bit_size(8)]
        public Int32 MakeItem { get; set; }

        [bit_size(32*8)]
        public DateTime MakeEndTime { get; set; }

        [bit_size(32*8)]
        public DateTime DCoinSec { get; set; }

        [bit_size(16)]
        public Int32 DungeonCoin { get; set; }

        /// <summary>
        /// The getter counts table entries that are not above Exp and stops at the first larger
        /// one. With Exp 2000, entries 0 and 1144 pass and 2264 stops the loop, giving level 2. Exp
        /// 0 gives level 1 because the first entry is 0. For values 1 to 59 the setter writes
        /// ExpList[value - 1] into Exp: value 2 writes 1144, which the getter maps back to 2.
        /// Value 0 writes 0, the lowest level.
        /// </summary>
        public byte Level
        {
            get
            {
                byte CurLv = 0;
                foreach (UInt64 exp in ExpList)
                {
                    if (Exp < exp) break;
                    CurLv++;
                }
                return CurLv;
            }
            set
            {
                if (value < ExpList.Length) Exp = ExpList[Math.Max(value - 1, 0)];
                else Exp = ExpList[ExpList.Length - 1];
            }
        }

        /// <summary>
        /// Equip and HotSlot are plain fields, sized by MAX_EQUIP_SLOT and MAX_HOT_SLOT in Reset.
        /// </summary>
        public Int16[] Equip;
        public Int32[] HotSlot;

        public Dictionary<UInt16, xUserItem> Inven { get; set; }
        public Dictionary<UInt32, xUserSkill> Skill { get; set; }
        public Dictionary<UInt32, xUserQuest> Quest { get; set; }
        public Dictionary<UInt32, xUserStage> Stage { get; set; }
        public List<xUserBuff> Buff { get; set; }

        public void Reset()
        {
            // The null check means only the first Reset builds the table. The table holds 60
            // entries, so the Level getter never returns more than 60.
            if (ExpList == null)
            {
                ExpList = new UInt64[]
                {
	                0
                    , 1144
                    , 2264
                    , 5144
                    , 10904
                    , 20904
                    , 36744
                    , 60264
                    , 93544
                    , 138904
                    , 198904
                    , 276344
                    , 374264
                    , 495944
                    , 644904
                    , 824904
                    , 1039944
                    , 1294264
                    , 1592344
                    , 1938904
                    , 2338904
                    , 2797544
                    , 3320264
                    , 3912744
                    , 4580904
                    , 5330904
                    , 6169144
                    , 7102264
                    , 8137144
                    , 9280904
                    , 10540904
                    , 11924744
                    , 13440264
                    , 15095544
                    , 16898904
                    , 18858904
                    , 20984344
                    , 23284264
                    , 25767944
                    , 28444904
                    , 31324904
                    , 34417944
                    , 37734264
                    , 41284344
                    , 45078904
                    , 49128904
                    , 53445544
                    , 58040264
                    , 62924744
                    , 68110904
                    , 73610904
                    , 79437144
                    , 85602264
                    , 92119144
                    , 99000904
                    , 106260904
                    , 113912744
                    , 121970264
                    , 130447544
                    , 139358904
                };
            }

            // Existing arrays and collections are kept as they are, not emptied; only missing ones
            // are created.
            if (Equip == null) Equip = new Int16[MAX_EQUIP_SLOT];
            if (HotSlot == null) HotSlot = new Int32[MAX_HOT_SLOT];

            if (Inven == null) Inven = new Dictionary<ushort, xUserItem>();
            if (Skill == null) Skill = new Dictionary<uint, xUserSkill>();
            if (Stage == null) Stage = new Dictionary<uint, xUserStage>();
            if (Quest == null) Quest = new Dictionary<uint, xUserQuest>();
            if (Buff == null) Buff = new List<xUserBuff>();

            // Identity goes back to id 0, name Unknown and class Unknown. Exp, Coin and the other
            // scalar values are left untouched.
            CharID = 0;
            CharName = "Unknown";
            Class = (byte)eClass.Unknown;
        }

        public xUserCharacter()
            : this(0, "Unknown")
        {
        }

        public xUserCharacter(UInt64 char_id, string name)
        {
            // Reset runs first so the table and collections exist, and then its default id and
            // name are overwritten with the arguments.
            Reset();
            CharID = char_id;
            CharName = name;
            Class = (byte)eClass.Unknown;
        }
    }
}
