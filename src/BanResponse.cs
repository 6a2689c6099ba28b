using Sfs2X.Entities.Data;
using RALNEREX.SFS2X.Network;


public class BanResponse : SGSFBaseResponse {

    public int timeLeft;

	public BanResponse(int type, string id, int errorCode) : base(type, id, errorCode)
	{
	}

    /// <summary>
    /// On success the reply holds the seconds left before a gift code may be entered again.
    /// </summary>
    public override void Read (ISFSArray body)
	{
        if (ErrorCode == SGSFErrorCode.SUCCESS)
        {
            timeLeft = body.GetInt(0);
        }
	}
}
