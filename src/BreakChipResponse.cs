/*
 * Parses the reply to a break-chip request and applies it to the local player. On success, Read
 * takes the scrap total, the scrap reward and the chip ID from positions 0 to 2. It then stores
 * the new scrap total on the player and removes the chip from the chip inventory. Finally it logs
 * an analytics event named after the chip's config record.
 */
using Sfs2X.Entities.Data;
using RALNEREX.SFS2X.Network;
using UnityEngine;


public class BreakChipResponse : SGSFBaseResponse {

    public int userScrap;
    public int scrapReward;
    public int chipID;

    public BreakChipResponse(int type, string id, int errorCode) : base(type, id, errorCode)
	{
	}

    public override void Read (ISFSArray body) 
	{
        if (ErrorCode == (int)SGResponseError.CODE_ERROR.SUCCESS)
        {
            userScrap = body.GetInt(0);
            scrapReward = body.GetInt(1);
            chipID = body.GetInt(2);
            // Each level is guarded, so a missing manager, player or inventory skips the local
            // update but still reaches the analytics event below.
            if(Singleton<SGPlayersManager>.Instance != null)
                if (Singleton<SGPlayersManager>.Instance.PlayerMe != null)
                {
                    Singleton<SGPlayersManager>.Instance.PlayerMe.Property.Scrap = userScrap;
                    if (Singleton<SGPlayersManager>.Instance.PlayerMe.InventoryChip != null)
                    {
                        // A chip missing from the inventory is only logged, and the scrap total
                        // set above stays applied.
                        if (Singleton<SGPlayersManager>.Instance.PlayerMe.InventoryChip.listChips.ContainsKey(chipID))
                        {
                            Singleton<SGPlayersManager>.Instance.PlayerMe.InventoryChip.listChips.Remove(chipID);
                        }
                        else
                        {
                            Debug.LogErrorFormat("Not exists chip {0} in inventory", chipID);
                        }
                    }
                }
            // The event is sent only when a config record exists for the chip ID.
            ConfigChipRecord record = new ConfigChipRecord().GetChipRecordByID(chipID);
            if (record != null)
            {
                OverloadAnalytics.AddCustomEvent(OverloadAnalytics.Event.BREAK_CHIP.ToString(), OverloadAnalytics.Param.BreakChip.CHIP_ID.ToString(), record.name);
            }
        }
	}

	public override string ToString ()
	{
		return string.Format ("[BreakChipResponse: error={0}]",ErrorCode);
	}
	
}
