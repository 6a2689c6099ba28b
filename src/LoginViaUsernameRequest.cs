/*
 * Builds the username login request, whose body holds only the username string.
 */
using Sfs2X.Entities.Data;
using RALNEREX.SFS2X.Network;

public class LoginViaUsernameRequest : SGSFBaseRequest
{
private string username;

public LoginViaUsernameRequest (string _username) : base (SGSFRequestType.LOGIN_VIA_USERNAME){
username = _username;
}

public override void Write (ISFSArray body)
{
body.AddUtfString (username);
}
}
