/*
 * Builds the new-user registration request from a nickname, Facebook id, Google id, platform and
 * language.
 */
using Sfs2X.Entities.Data;
using RALNEREX.SFS2X.Network;

public class RegisterNewUserRequest : SGSFBaseRequest
{
private string nicknameReg;
private string fbid;
private string googleId;
private string platform;
private string language;

public RegisterNewUserRequest(string _nicknameReg, string _fbid, string _googleId, string _platform, string _language) : base(SGSFRequestType.REGISTER_NEW_USER)
{
nicknameReg = _nicknameReg;
fbid = _fbid;
googleId = _googleId;
platform = _platform;
language = _language;
}

public override void Write (ISFSArray body)
{
// All five values are written as UTF strings in constructor order.
body.AddUtfString (nicknameReg);
body.AddUtfString (fbid);
body.AddUtfString (googleId);
body.AddUtfString (platform);
body.AddUtfString (language);
}
}
