/*
 * Requests a video-watch reward with an empty body. The reply supplies the new gem total and the
 * video limit, which are copied onto the local player when one exists.
 */
using UnityEngine;
using RALNEREX.SFS2X.Network;

public class RewardVideoRequest : SGSFBaseRequest {
	public RewardVideoRequest() : base (SGSFRequestType.VIDEO_REWARD)
	{
	}

	public override void Write(Sfs2X.Entities.Data.ISFSArray body)
	{
	}
}

public class RewardVideoResponse : SGSFBaseResponse
{
	public int userGem;
	public int userLimitVideo;
	public RewardVideoResponse(int type, string id, int errorCode) : base(type, id, errorCode)
	{
	}

	public override void Read(Sfs2X.Entities.Data.ISFSArray body)
	{
		// Position 0 holds gems and position 1 holds the limit. No error code is checked first.
		userGem = body.GetInt (0);
		userLimitVideo = body.GetInt (1);
		if (SGPlayersManager.Instance.PlayerMe != null) {
			SGPlayersManager.Instance.PlayerMe.Property.Gem = userGem;
			SGPlayersManager.Instance.PlayerMe.Property.LimitVideo = userLimitVideo;
		}
	}

}
