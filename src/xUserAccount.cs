/*
 * Holds one player's account record: identifiers, access and cash values, audio and graphics
 * settings, and a dictionary of characters keyed by character id. The constructor calls Reset, so
 * Characters exists before AddCharacter or ActiveChar use it. ActiveChar then looks up
 * ActiveCharID in that dictionary.
 */
using System;
using System.Collections.Generic;

namespace AlsaVik
{
    public class xUserAccount : xObject
    {
        public const UInt64 MAX_ACCOUNT_ID = UInt64.MaxValue;
        public const UInt64 NULL_ACCOUNT_ID = 0;

        public String Signature { get; set; }

        public UInt64 AccountID { get; set; }

        [bit_size(1)]
        public byte Access { get; set; }

        [bit_size(32)]
        public UInt64 Cash { get; set; }

        [bit_size(1)]
        public byte MaxChar { get; set; }

        [bit_size(8, 2)]
        public Decimal Music { get; set; }
        [bit_size(8, 2)]
        public Decimal Sound { get; set; }
        [bit_size(8, 2)]
        public Decimal Graphic { get; set; }

        [bit_size(64)]
        public UInt64 ActiveCharID { get; set; }

        [bit_size(8)]
        public byte Age { get; set; }

        /// <summary>
        /// Returns null rather than throwing in two cases: when ActiveCharID has no entry, because
        /// TryGetValue leaves UserChar null, and when Characters has been set to null, because the
        /// lookup throws and the exception is caught.
        /// </summary>
        public xUserCharacter ActiveChar
        {
            get
            {
                try
                {
                    xUserCharacter UserChar = null;
                    Characters.TryGetValue(ActiveCharID, out UserChar);
                    return UserChar;
                }
                catch (Exception)
                {
                    return null;
                }
            }
        }

        public Dictionary<UInt64, xUserCharacter> Characters { get; set; }

        /// <summary>
        /// Clears the existing dictionary instead of replacing it, so other holders of the same
        /// dictionary also see it empty. Both ids go back to 0.
        /// </summary>
        public void Reset()
        {
            if (Characters == null) Characters = new Dictionary<UInt64, xUserCharacter>();
            Characters.Clear();
            ActiveCharID = xUserAccount.NULL_ACCOUNT_ID;
            AccountID = xUserAccount.NULL_ACCOUNT_ID;
            Signature = "";
        }

        public xUserAccount()
        {
            Reset();
        }

        public void AddCharacter(UInt64 CharID, String CharName, byte CharLevel, byte CharClass)
        {
            // An existing entry with the same id is replaced by a fresh character, so none of its
            // earlier data is kept.
            if (Characters.ContainsKey(CharID)) Characters.Remove(CharID);
            xUserCharacter UserChar = new xUserCharacter(CharID, CharName);
            UserChar.Level = CharLevel;
            UserChar.Class = CharClass;
            Characters[CharID] = UserChar;
        }
    }
}
