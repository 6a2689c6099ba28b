/*
 * Builds a nickname change request whose body is the new nickname as one UTF string.
 */
using RALNEREX.SFS2X.Network;
using Sfs2X.Entities.Data;


public class ChangeNameRequest : SGSFBaseRequest {

    private string newNickName;

	public ChangeNameRequest (string _newNickName) : base(SGSFRequestType.CHANGE_NAME)
	{
        newNickName = _newNickName;
	}
	
	public override void Write(ISFSArray body)
	{
        body.AddUtfString(newNickName);
    }

	
}
