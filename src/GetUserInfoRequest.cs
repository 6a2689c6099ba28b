/*
 * Builds a request for the info of the user with the given uid, sent as one UTF string.
 */
using RALNEREX.SFS2X.Network;
using Sfs2X.Entities.Data;


public class GetUserInfoRequest : SGSFBaseRequest {

    private string uid;

    public GetUserInfoRequest (string _uid) : base(SGSFRequestType.GET_USER_INFO)
	{
        uid = _uid;
    }

	public override void Write(ISFSArray body)
	{
        body.AddUtfString(uid);
    }

	
}
