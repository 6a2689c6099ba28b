/*
 * Parses the Google login reply, where the meaning of the body depends on the error code.
 */
using Sfs2X.Entities.Data;
using RALNEREX.SFS2X.Network;

public class LoginViaGoogleResponse : SGSFBaseResponse
{
public string uid;
public string nickname;
public ISFSObject userdata;

public LoginViaGoogleResponse(int type, string id, int errorCode) : base(type, id, errorCode)
{
}

public override void Read (ISFSArray body)
{
// A CHANGE_UID reply carries only the uid. Every other code, success or not, is read as a nickname
// in slot 0 and a user data object in slot 1.
if (ErrorCode == SGSFErrorCode.CHANGE_UID){
uid = body.GetUtfString (0);
}
else{
nickname = body.GetUtfString (0);
userdata = body.GetSFSObject (1);
}
}

public override string ToString()
{
return string.Format ("[LoginViaFBResponse: error={0}]", ErrorCode);
}
}
