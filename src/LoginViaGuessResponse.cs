/*
 * Reads the nickname and user data object from the guess-login reply without checking the error
 * code, so a failed reply is parsed the same way as a success.
 */
using Sfs2X.Entities.Data;
using RALNEREX.SFS2X.Network;

public class LoginViaGuessResponse : SGSFBaseResponse
{
public string nickname;
public ISFSObject userdata;

public LoginViaGuessResponse (int type, string id, int errorCode) : base (type, id, errorCode)
{
}

public override void Read (ISFSArray body)
{
nickname = body.GetUtfString (0);
userdata = body.GetSFSObject (1);
}

public override string ToString()
{
return string.Format ("[LoginViaGuessResponse: error={0}]", ErrorCode);
}
}
