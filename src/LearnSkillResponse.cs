/*
 * Parses the reply to a skill-learn call and, on success, stores the returned skill string under
 * its table in the local player's skill map. It may also send an analytics event when the string
 * contains one of three patterns.
 */
using Sfs2X.Entities.Data;
using RALNEREX.SFS2X.Network;

public class LearnSkillResponse : SGSFBaseResponse
{
public int tableID;
public string learnedSkill;

public LearnSkillResponse(int type, string id, int errorCode) : base(type, id, errorCode)
{
}

public override void Read (ISFSArray body)
{
tableID = body.GetInt (0);
learnedSkill = body.GetUtfString (1);



if (this.ErrorCode == SGSFErrorCode.SUCCESS) {
// An existing table entry is overwritten and a new one is added, so each table id maps to one
// skill string.
if (Singleton<SGPlayersManager>.Instance.PlayerMe.ListPlayerSkills.ContainsKey (tableID)) {
Singleton<SGPlayersManager>.Instance.PlayerMe.ListPlayerSkills [tableID] = this.learnedSkill;
} else {
Singleton<SGPlayersManager>.Instance.PlayerMe.ListPlayerSkills.Add (tableID, learnedSkill);
}
}

string buildType = string.Empty;
// The substring checks run top to bottom and the first match sets the label. A string that matches
// none leaves buildType empty, and then no event is sent.
if (learnedSkill.Contains ("5:1")) {
buildType = "Offense Skill";
} else if (learnedSkill.Contains ("10:1")) {
buildType = "Defense Skill";
} else if (learnedSkill.Contains ("15:1")) {
buildType = "Ability Skill";
}

if (buildType != string.Empty) {
OverloadAnalytics.AddCustomEvent (
OverloadAnalytics.Event.PLAYER_SKILL.ToString (), 
OverloadAnalytics.Param.PlayerSkill.MASTER_SKILL.ToString (), 
buildType);
}
}

public override string ToString()
{
return string.Format ("[LearnSkillResponse: error={0}]", ErrorCode);
}
}
