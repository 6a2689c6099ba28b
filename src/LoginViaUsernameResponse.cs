/*
 * Reads the uid string from slot 0 of the username login reply. The error code is not checked
 * before reading.
 */
using Sfs2X.Entities.Data;
using RALNEREX.SFS2X.Network;

public class LoginViaUsernameResponse : SGSFBaseResponse
{
public string uid;

public LoginViaUsernameResponse (int type, string id, int errorCode) : base (type, id, errorCode)
{
}

public override void Read (ISFSArray body)
{
uid = body.GetUtfString (0);
}

public override string ToString()
{
return string.Format ("[LoginViaNicknameResponse: error={0}]", ErrorCode);
}
}
