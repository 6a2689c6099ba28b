/*
 * On success, reads the table id and clears that table's skill in the local player's skill map.
 */
using Sfs2X.Entities.Data;
using RALNEREX.SFS2X.Network;

public class ResetSkillResponse : SGSFBaseResponse
{
public int tableId;

public ResetSkillResponse(int type, string id, int errorCode) : base(type, id, errorCode)
{
}

public override void Read (ISFSArray body)
{
if (this.ErrorCode == SGSFErrorCode.SUCCESS)
{
tableId = body.GetInt (0);
// The entry is set to an empty string rather than removed. A table id not in the map stays absent.
if (Singleton<SGPlayersManager>.Instance.PlayerMe.ListPlayerSkills.ContainsKey (tableId)) {
Singleton<SGPlayersManager>.Instance.PlayerMe.ListPlayerSkills [tableId] = string.Empty;
}
}
}

public override string ToString()
{
return string.Format ("[ResetSkillResponse: error={0}]", ErrorCode);
}
}
