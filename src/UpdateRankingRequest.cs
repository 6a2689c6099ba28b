/*
 * Requests ranking data with an empty body. On success, it stores the two returned ranking arrays
 * in static fields of RankingSystemComp, along with the player's own rank when one is sent.
 */
using UnityEngine;
using RALNEREX.SFS2X.Network;

public class UpdateRankingRequest : SGSFBaseRequest {
	public UpdateRankingRequest() : base (SGSFRequestType.UPDATE_RANKING)
	{
	}
	public override void Write(Sfs2X.Entities.Data.ISFSArray body)
	{
	}
}


public class UpdateRankingResponse : SGSFBaseResponse
{
	public UpdateRankingResponse(int type, string id, int errorCode) : base(type, id, errorCode)
	{
	}

	public override void Read(Sfs2X.Entities.Data.ISFSArray body)
	{
		if (ErrorCode == 0)
		{
			RankingSystemComp.arrTopRanking = body.GetSFSArray(0);
			RankingSystemComp.arrTopRankingMCP = body.GetSFSArray(1);

			// The rank is optional: it is read only when the body holds at least three elements.
			if(body.Count >= 3)
				SGPlayersManager.Instance.PlayerMe.Statistics.Rank = body.GetInt (2);
		}
	}

	public override string ToString()
	{
		return string.Format("[UpdateRankingResponse: error={0}]", ErrorCode);
	}
}
