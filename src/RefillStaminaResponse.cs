/*
 * On success, reads the gem balance from slot 0 and stores it on the local player when one exists.
 * Other error codes leave everything untouched.
 */
using Sfs2X.Entities.Data;
using RALNEREX.SFS2X.Network;

public class RefillStaminaResponse : SGSFBaseResponse
{
public int userGem;
public RefillStaminaResponse (int type, string id, int errorCode) : base (type, id, errorCode)
{
}
public override void Read (ISFSArray body)
{
if(this.ErrorCode == SGSFErrorCode.SUCCESS){
userGem = body.GetInt (0);
if (Singleton<SGPlayersManager>.Instance.PlayerMe != null) {
Singleton<SGPlayersManager>.Instance.PlayerMe.Property.Gem = userGem;
}
}
}

public override string ToString ()
{
return string.Format ("[RefillStaminaResponse: error={0}]", ErrorCode);
}
}
