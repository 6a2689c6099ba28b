using RALNEREX.SFS2X.Network;
using Sfs2X.Entities.Data;


/// <summary>
/// Sent by the battle server when a player's car enters a match: the SmartFox user id and the car id.
/// </summary>
public class MessageRequestConsumeStamina : SGSFBaseMessageToServer {
	private int sfsUserId;
	private int carId;

	public MessageRequestConsumeStamina(int _sfsUserId, int _carId) : base (SGSFMessageToServerType.CONSUME_STAMINA)
	{
		sfsUserId = _sfsUserId;
		carId = _carId;
	}

	public override void Write(ISFSArray body)
	{
		body.AddInt(sfsUserId);
		body.AddInt(carId);
	}
}
