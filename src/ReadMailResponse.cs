/*
 * On success, reads the mail id and the access type and updates the local player's mail boxes to
 * match.
 */
using Sfs2X.Entities.Data;
using RALNEREX.SFS2X.Network;

public class ReadMailResponse : SGSFBaseResponse
{
public int mailID;
public int typeAccess;// private (0) or global (1)

public ReadMailResponse (int type, string id, int errorCode) : base (type, id, errorCode)
{
}

public override void Read (ISFSArray body)
{
if(this.ErrorCode == SGSFErrorCode.SUCCESS){
mailID = body.GetInt (0);
typeAccess = body.GetInt (1);

if (Singleton<SGPlayersManager>.Instance.PlayerMe != null) {
// Private mail is removed from the local box once read. Global mail stays and is only flagged as
// read. An id missing from the matching box, or a type other than 0 or 1, changes nothing.
if (typeAccess == 0 && Singleton<SGPlayersManager>.Instance.PlayerMe.MailSystem.dictPrivateMailBox.ContainsKey (mailID)) {
// removed private mail that user was read
Singleton<SGPlayersManager>.Instance.PlayerMe.MailSystem.dictPrivateMailBox.Remove (mailID);
}
if (typeAccess == 1 && Singleton<SGPlayersManager>.Instance.PlayerMe.MailSystem.dictGlobalMailBox.ContainsKey (mailID)) {
// update global mail
Singleton<SGPlayersManager>.Instance.PlayerMe.MailSystem.dictGlobalMailBox [mailID].unread = false;
}
}
}
}

public override string ToString ()
{
return string.Format ("[DeleteMailResponse: error={0}]", ErrorCode);
}
}
