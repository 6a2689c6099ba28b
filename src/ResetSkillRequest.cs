/*
 * Builds the skill reset request, whose body holds only the table id.
 */
using Sfs2X.Entities.Data;
using RALNEREX.SFS2X.Network;

public class ResetSkillRequest : SGSFBaseRequest
{
private int tableId;

public ResetSkillRequest(int _tableId) : base(SGSFRequestType.RESET_SKILL)
{
tableId = _tableId;
}

public override void Write (ISFSArray body)
{
body.AddInt (this.tableId);
}
}
