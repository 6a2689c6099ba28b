/*
 * Builds a break-chip request whose body carries one int: the chip ID given to the constructor.
 */
using RALNEREX.SFS2X.Network;
using Sfs2X.Entities.Data;


public class BreakChipRequest : SGSFBaseRequest
{
	public int chipID;
	public BreakChipRequest(int _chipID) : base (SGSFRequestType.BREAK_CHIP)
	{
		chipID = _chipID;
	}
	
	public override void Write(ISFSArray body)
	{
		body.AddInt (chipID);
	}
	
}
