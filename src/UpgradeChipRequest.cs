/*
 * Sends a chip id to upgrade. On success, the reply's scrap and coin totals and the chip's new
 * level are applied to the local player, and an analytics upgrade event is logged with the chip's
 * configured name.
 */
using UnityEngine;
using RALNEREX.SFS2X.Network;

public class UpgradeChipRequest : SGSFBaseRequest
{
	public int chipID;
	public UpgradeChipRequest(int _chipID) : base (SGSFRequestType.UPGRADE_CHIP)
	{
		this.chipID = _chipID;
	}

	public override void Write(Sfs2X.Entities.Data.ISFSArray body)
	{
		body.AddInt(this.chipID);
	}
}


public class UpgradeChipResponse : SGSFBaseResponse
{
	public int userScrap;
	public int userCoin;
	public int chipID;
	public int chipLevel;
	public UpgradeChipResponse(int type, string id, int errorCode) : base(type, id, errorCode)
	{
	}

	public override void Read(Sfs2X.Entities.Data.ISFSArray body)
	{
		if (this.ErrorCode == 0)
		{
			this.userScrap = body.GetInt (0);
			this.userCoin = body.GetInt (1);
			this.chipID = body.GetInt (2);
			this.chipLevel = body.GetInt (3);

			//Update ChipInventory
			if(SGPlayersManager.Instance != null && SGPlayersManager.Instance.PlayerMe != null)
			{
				SGPlayersManager.Instance.PlayerMe.Property.Coin = this.userCoin;
				SGPlayersManager.Instance.PlayerMe.Property.Scrap = this.userScrap;
				
				if(SGPlayersManager.Instance.PlayerMe.InventoryChip != null)
				{
					// Only chips already in the inventory are updated. An unknown id is logged as
					// an error and never added.
					if(SGPlayersManager.Instance.PlayerMe.InventoryChip.listChips.ContainsKey(chipID))
					{
						SGPlayersManager.Instance.PlayerMe.InventoryChip.listChips [this.chipID] = this.chipLevel;
					}	
					else
					{
						Debug.LogErrorFormat ("Not exists chip {0} in inventory", this.chipID);
					}
				}
			}

			//OverloadAnalytic
			ConfigChipRecord configChipRecord = new ConfigChipRecord().GetChipRecordByID(chipID);
			if(configChipRecord != null)
			{
				OverloadAnalytics.AddCustomEvent(OverloadAnalytics.Event.UPGRADE.ToString(),
					OverloadAnalytics.Param.Upgrade.CHIP_ID.ToString(), configChipRecord.name);
			}
		}
	}

	public override string ToString()
	{
		return string.Format("[UpgradeChipResponse: error={0}]", this.ErrorCode);
	}
}
