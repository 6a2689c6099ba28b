using RALNEREX.SFS2X.Network;
using Sfs2X.Entities.Data;


/// <summary>
/// Sent by the battle server when a match ends. The ten arrays are parallel columns, one entry
/// per player in the same order: user ids (utf), kills, deaths, best kill streak, assists and
/// minutes played (short), the match result (byte: 0 win, 1 draw, 2 lose), car ids, damage dealt
/// and cars destroyed (int).
/// </summary>
public class MessageRequestRewardMatch : SGSFBaseMessageToServer {
	private bool isEnoughPlayers;
	private bool isCustomMode;
	private ISFSArray[] columns;

	public MessageRequestRewardMatch(bool _isEnoughPlayers, bool _isCustomMode, ISFSArray _listUserId,
		ISFSArray _listNumKilled, ISFSArray _listNumDead, ISFSArray _listMaxKillStreak, ISFSArray _listNumAssist,
		ISFSArray _listTimeInMatch, ISFSArray _listMatchResult, ISFSArray _listCarId,
		ISFSArray _listTotalDamage, ISFSArray _listNumDestroyCar) : base (SGSFMessageToServerType.REWARD_MATCH)
	{
		isEnoughPlayers = _isEnoughPlayers;
		isCustomMode = _isCustomMode;
		columns = new ISFSArray[] { _listUserId, _listNumKilled, _listNumDead, _listMaxKillStreak, _listNumAssist,
			_listTimeInMatch, _listMatchResult, _listCarId, _listTotalDamage, _listNumDestroyCar };
	}

	public override void Write(ISFSArray body)
	{
		body.AddBool(isEnoughPlayers);
		body.AddBool(isCustomMode);
		foreach (ISFSArray column in columns)
		{
			body.AddSFSArray(column);
		}
	}
}
