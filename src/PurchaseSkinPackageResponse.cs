/*
 * On success, reads the skin array and the special-purchase id, and records the id on the local
 * player when one exists.
 */
using Sfs2X.Entities.Data;
using RALNEREX.SFS2X.Network;

public class PurchaseSkinPackageResponse : SGSFBaseResponse
{
public ISFSArray arrSkin;
public string idSpecialPurchase;
public PurchaseSkinPackageResponse(int type, string id, int errorCode) : base(type, id, errorCode)
{
}
public override void Read (ISFSArray body)
{
if (this.ErrorCode == SGSFErrorCode.SUCCESS)
{
// The skin array stays on this object. Only the id is written to the player.
this.arrSkin = body.GetSFSArray(0);
this.idSpecialPurchase = body.GetUtfString(1);
//update vào player
if(Singleton<SGPlayersManager>.Instance.PlayerMe != null){
Singleton<SGPlayersManager>.Instance.PlayerMe.Property.IDSpecialPurchaseWasBought = this.idSpecialPurchase;
}
}
}
}
