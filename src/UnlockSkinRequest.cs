/*
 * Asks the server to unlock a car skin within a group, sending the group, an optional nested list
 * of skin ids, and the skin, cost type and cost amount. On success, the reply's gem and skin-shard
 * totals replace the local player's values.
 */
using System.Collections.Generic;
using UnityEngine;
using RALNEREX.SFS2X.Network;

public class UnlockSkinRequest : SGSFBaseRequest {
	private int groupID;
	private int skinID;
	private int valueType;
	private int valueAmount;
	private List<int> listCarSkinID;

	public UnlockSkinRequest(int _groupID, List<int> _listCarSkinID, int _skinID, int _valueType, int _valueAmount) : base (SGSFRequestType.UNLOCK_SKIN)
	{
		this.groupID = _groupID;
		this.listCarSkinID = _listCarSkinID;
		this.skinID = _skinID;
		this.valueType = _valueType;
		this.valueAmount = _valueAmount;
	}

	public override void Write(Sfs2X.Entities.Data.ISFSArray body)
	{
		body.AddInt(this.groupID);

		// The nested array is added only when the list is non-null, so the later ints shift
		// position. With [3,7] the body is group, [3,7], skin, type, amount. With null, the skin
		// moves to position 1.
		if (this.listCarSkinID != null) {
			Sfs2X.Entities.Data.ISFSArray arrCarSkinID = new Sfs2X.Entities.Data.SFSArray ();
			int i;
			for (i = 0; i < this.listCarSkinID.Count; i++) {
				arrCarSkinID.AddInt (this.listCarSkinID [i]);
			}

			body.AddSFSArray (arrCarSkinID);
		}


		body.AddInt (this.skinID);
		body.AddInt (this.valueType);
		body.AddInt (this.valueAmount);
	}
}

public class UnlockSKinReponse : SGSFBaseResponse
{
	public int groupID;
	public int userGem;
	public int userCraftSkin;
	public List<int> listCarSKinID;
	public string strSkinID;
	public UnlockSKinReponse(int type, string id, int errorCode) : base(type, id, errorCode)
	{
	}

	public override void Read(Sfs2X.Entities.Data.ISFSArray body)
	{
		if (ErrorCode == 0)
		{
			// Group, gems, shards and the skin string are read from positions 0 to 3.
			this.groupID = body.GetInt (0);
			this.userGem = body.GetInt (1);
			this.userCraftSkin = body.GetInt (2);
			this.strSkinID = body.GetUtfString (3);

			if (SGPlayersManager.Instance != null && SGPlayersManager.Instance.PlayerMe != null) {
				SGPlayersManager.Instance.PlayerMe.Property.Gem = this.userGem;
				SGPlayersManager.Instance.PlayerMe.Property.CraftSkin = this.userCraftSkin;
			}
		}
	}

	private void AddCarSkinToList(Sfs2X.Entities.Data.ISFSArray srcData){
		// A fresh list replaces any earlier one, and an empty source array yields an empty list.
		listCarSKinID = new List<int>();
		for (int i = 0; i < srcData.Size(); i++) {
			listCarSKinID.Add (srcData.GetInt(i));
		}
	}
}
