/*
 * Builds the Google login request, writing the Google id and then the language as two UTF strings,
 * in that order.
 */
using Sfs2X.Entities.Data;
using RALNEREX.SFS2X.Network;

public class LoginViaGoogleRequest : SGSFBaseRequest
{
private string googleId;
private string language;

public LoginViaGoogleRequest (string _googleId, string _language) : base (SGSFRequestType.LOGIN_VIA_GOOGLE){
googleId = _googleId;
language = _language;
}

public override void Write (ISFSArray body)
{
body.AddUtfString (googleId);
body.AddUtfString (language);
}
}
