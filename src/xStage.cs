/*
 * Stage entity identified by StageId; its parties are held in the inherited Children.
 */
namespace AlsaVik
{
	public class xStage : xEntity
	{
		public const uint MAX_STAGE_ID = 999999;
		public const ushort MAX_STAGE = 999;
		public const float MAX_STAGE_POS = 99999;
		public const byte MAX_STAGE_POS_POINT = 2;
		public uint StageId
		{
		    get;
		    set;
		}

		public xStage(uint stage_id)
			:base()
		{
		    this.StageId = stage_id;
		}	

		/// <summary>
		/// Stores the party under its PartyID; the return value compares the value of the
		/// assignment with party.
		/// </summary>
		public bool AddParty(xParty party)   
		{
		    return (Children[party.PartyID] = party) == party;
        }
	}
}
