/*
 * Builds a skill page purchase request carrying the table ID as its single int body value.
 */
using RALNEREX.SFS2X.Network;
using Sfs2X.Entities.Data;


public class BuySkillPageRequest : SGSFBaseRequest {

	private int tableId;

	public BuySkillPageRequest(int _tableId) : base (SGSFRequestType.BUY_SKILL_PAGE)
	{
		tableId = _tableId;
	}
	
	public override void Write(ISFSArray body)
	{
		body.AddInt(tableId);
	}
	
}
