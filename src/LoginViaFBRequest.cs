/*
 * Builds the Facebook login request, writing the Facebook id and then the language as two UTF
 * strings.
 */
using Sfs2X.Entities.Data;
using RALNEREX.SFS2X.Network;

public class LoginViaFBRequest : SGSFBaseRequest
{
private string fbid;
private string language;

public LoginViaFBRequest (string _fbid, string _language) : base (SGSFRequestType.LOGIN_VIA_FB){
fbid = _fbid;
language = _language;
}

public override void Write (ISFSArray body)
{
body.AddUtfString (fbid);
body.AddUtfString (language);
}
}
