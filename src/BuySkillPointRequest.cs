/*
 * Builds a skill point purchase request. Write sends the skillPoint value, the buy-times count and
 * the current skill point value as three ints, in the order the constructor takes them.
 */
using RALNEREX.SFS2X.Network;
using Sfs2X.Entities.Data;


public class BuySkillPointRequest : SGSFBaseRequest {

    private int skillPoint;
    private int buyTimes;
    private int curSkillPoint;

	public BuySkillPointRequest(int _skillPoint, int _buyTimes, int _curSkillPoint) : base (SGSFRequestType.BUY_SKILL_POINT)
	{
        skillPoint = _skillPoint;
        buyTimes = _buyTimes;
        curSkillPoint = _curSkillPoint;
	}
	
	public override void Write(ISFSArray body)
	{
        body.AddInt(skillPoint);
        body.AddInt(buyTimes);
        body.AddInt(curSkillPoint);
    }

}
