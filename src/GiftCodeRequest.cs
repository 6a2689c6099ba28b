/*
 * Builds a gift code redemption request whose body is the entered code as one UTF string.
 */
using RALNEREX.SFS2X.Network;
using Sfs2X.Entities.Data;


public class GiftCodeRequest : SGSFBaseRequest {

    private string giftCode;

	public GiftCodeRequest(string _giftCode) : base(SGSFRequestType.GIFT_CODE)
	{
        giftCode = _giftCode;
	}
	
	public override void Write(ISFSArray body)
	{
        body.AddUtfString(giftCode);
    }

	
}
