/*
 * Builds a request for the player's full data; it sends no body values.
 */
using RALNEREX.SFS2X.Network;
using Sfs2X.Entities.Data;


public class GetUserDataRequest : SGSFBaseRequest {

	public GetUserDataRequest() : base (SGSFRequestType.GET_USER_DATA)
	{
        
	}

	public override void Write(ISFSArray body)
	{
		
	}

}
