/*
 * Builds the mail-read request, writing the mail id and then the mail type as ints.
 */
using Sfs2X.Entities.Data;
using RALNEREX.SFS2X.Network;

public class ReadMailRequest : SGSFBaseRequest
{
private int mailID;
private int typeMail;

public ReadMailRequest(int _mailID, int _typeMail) : base(SGSFRequestType.READ_MAIL)
{
this.mailID = _mailID;
this.typeMail = _typeMail;
}

public override void Write (ISFSArray body)
{
body.AddInt (this.mailID);
body.AddInt (this.typeMail);
}
}
