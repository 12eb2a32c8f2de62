/*
 * Records a party's member limit, lock flag and stage, and gives each new party the next number
 * from a process-wide counter.
 */
namespace AlsaVik
{
    public class xParty : xEntity
    {
        public const ushort MAX_PARTY = 1024;
        public const uint MAX_PARTY_ID = 0xffffffff;
        public const byte MAX_PARTY_USER = 3;

        private static uint sPartyID;

        public static uint UniquePartyID
        {
            get
            {
                uint PartyID;

                lock (sLock)
                {
                    // Incrementing inside lock (sLock) keeps two threads from getting the same ID.
                    // The counter starts at 0, so the first party gets 1.
                    PartyID = ++sPartyID;
                }

                return PartyID;
            }
        }

        /// <summary>
        /// 파티 ID
        /// </summary>
        public uint PartyID { get; set; }

        /// <summary>
        /// 최대 파티원
        /// </summary>
        public byte MaxUser { get; set; }

        /// <summary>
        /// 파티 잠금
        /// </summary>
        public bool InLock { get; set; }

        /// <summary>
        /// 스테이지 ID
        /// </summary>
        public uint StageID { get; private set; }

        public xParty(byte MaxUser, uint StageID)
        {
            this.MaxUser = MaxUser;
            this.StageID = StageID;

            this.PartyID = UniquePartyID;
            this.InLock = false;
        }
    }
}
