/*
 * Builds a coin purchase request whose body is the one int ID passed to the constructor.
 */
using RALNEREX.SFS2X.Network;
using Sfs2X.Entities.Data;


public class BuyCoinRequest : SGSFBaseRequest {
	private int id;
	public BuyCoinRequest(int _id) : base (SGSFRequestType.BUY_COIN)
	{
		id = _id;
	}
	
	public override void Write(ISFSArray body)
	{
		body.AddInt(id);
	}
	
}
