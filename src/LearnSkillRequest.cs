/*
 * Builds a skill learning request: Write sends the table ID as an int, then the given skill array
 * as one nested SFS array value.
 */
using RALNEREX.SFS2X.Network;
using Sfs2X.Entities.Data;

public class LearnSkillRequest : SGSFBaseRequest {

	private int tableId;
	private ISFSArray arrSkill;

	public LearnSkillRequest(int _tableId, ISFSArray _arrSkill) : base (SGSFRequestType.LEARN_SKILL)
	{
		tableId = _tableId;
		arrSkill = _arrSkill;
	}
	
	public override void Write(ISFSArray body)
	{
		body.AddInt(tableId);
        body.AddSFSArray(arrSkill);
	}
	
}
