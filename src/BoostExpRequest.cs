using RALNEREX.SFS2X.Network;
using Sfs2X.Entities.Data;


/// <summary>
/// Raises the exp reward of the match just played; boostType is an InstantBoost (Boost pays gems,
/// Advertise follows a watched ad).
/// </summary>
public class BoostExpRequest : SGSFBaseRequest {
	private int boostType;

	public BoostExpRequest(int _boostType) : base (SGSFRequestType.INSTANT_BOOST_EXP)
	{
		boostType = _boostType;
	}

	public override void Write(ISFSArray body)
	{
		body.AddInt(boostType);
	}
}
