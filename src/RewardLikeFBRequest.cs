/*
 * Sends a like-page reward request with an empty body, then stores the returned gem total and
 * marks the player as having liked the page.
 */
using UnityEngine;
using RALNEREX.SFS2X.Network;

public class RewardLikeFBRequest : SGSFBaseRequest {
	public RewardLikeFBRequest() : base (SGSFRequestType.LIKE_FACEBOOK)
	{
	}

	public override void Write(Sfs2X.Entities.Data.ISFSArray body)
	{
	}
}


public class RewardLikeFBResponse : SGSFBaseResponse
{
	public int userGem;

	public RewardLikeFBResponse(int type, string id, int errorCode) : base(type, id, errorCode)
	{
	}

	public override void Read(Sfs2X.Entities.Data.ISFSArray body)
	{
		// ErrorCode is not checked, so position 0 is read on every response.
		userGem = body.GetInt (0);
		if (SGPlayersManager.Instance.PlayerMe != null) {
			SGPlayersManager.Instance.PlayerMe.Property.Gem = userGem;
			SGPlayersManager.Instance.PlayerMe.Property.IsLikedFB = true;
		}
	}

}
