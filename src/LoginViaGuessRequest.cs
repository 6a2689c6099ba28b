/*
 * Builds the LOGIN_VIA_GUESS request, whose body holds only the language string.
 */
using Sfs2X.Entities.Data;
using RALNEREX.SFS2X.Network;

public class LoginViaGuessRequest : SGSFBaseRequest
{
private string language;

public LoginViaGuessRequest (string _language) : base (SGSFRequestType.LOGIN_VIA_GUESS){
language = _language;
}

public override void Write (ISFSArray body)
{
body.AddUtfString (language);
}
}
