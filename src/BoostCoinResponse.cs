using Sfs2X.Entities.Data;
using RALNEREX.SFS2X.Network;


public class BoostCoinResponse : SGSFBaseResponse {

    public int userGem;

	public BoostCoinResponse(int type, string id, int errorCode) : base(type, id, errorCode)
	{
	}

    /// <summary>
    /// On success the reply holds the player's gem total after the boost.
    /// </summary>
    public override void Read (ISFSArray body)
	{
        if (ErrorCode == SGSFErrorCode.SUCCESS)
        {
            userGem = body.GetInt(0);
            if (Singleton<SGPlayersManager>.Instance.PlayerMe != null)
            {
                Singleton<SGPlayersManager>.Instance.PlayerMe.Property.Gem = userGem;
            }
        }
	}
}
