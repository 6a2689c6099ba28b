using RALNEREX.SFS2X.Network;
using Sfs2X.Entities.Data;


/// <summary>
/// Asks the server to lock gift-code entry for this player after too many wrong codes. The body is empty.
/// </summary>
public class BanRequest : SGSFBaseRequest {
	public BanRequest() : base (SGSFRequestType.BAN_GIFT_CODE)
	{
	}

	public override void Write(ISFSArray body)
	{
	}
}
