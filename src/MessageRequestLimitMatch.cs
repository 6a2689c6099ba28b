using RALNEREX.SFS2X.Network;
using Sfs2X.Entities.Data;


/// <summary>
/// Counts one match against a player's daily limit. The body is the user id, followed by the
/// player's match count when the sender gives it.
/// </summary>
public class MessageRequestLimitMatch : SGSFBaseMessageToServer {
	private string userId;
	private int? maxMatch;

	public MessageRequestLimitMatch(string _userId) : base (SGSFMessageToServerType.LIMIT_MATCH)
	{
		userId = _userId;
	}

	public MessageRequestLimitMatch(string _userId, int _maxMatch) : this (_userId)
	{
		maxMatch = _maxMatch;
	}

	public override void Write(ISFSArray body)
	{
		body.AddUtfString(userId);
		if (maxMatch.HasValue)
		{
			body.AddInt(maxMatch.Value);
		}
	}
}
