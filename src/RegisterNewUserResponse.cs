/*
 * Reads the nickname and user data object from the registration reply without checking the error
 * code, so failures are parsed the same way.
 */
using Sfs2X.Entities.Data;
using RALNEREX.SFS2X.Network;

public class RegisterNewUserResponse : SGSFBaseResponse
{
public string nickname;
public ISFSObject userdata;

public RegisterNewUserResponse(int type, string id, int errorCode) : base(type, id, errorCode)
{
}

public override void Read (ISFSArray body)
{
nickname = body.GetUtfString (0);
userdata = body.GetSFSObject (1);
}

public override string ToString()
{
return string.Format ("[RegisterNewUserResponse: error={0}]", ErrorCode);
}
}
