/*
 * Reads the reply to a skill point purchase. Read takes the buy-times count, the skill point total
 * and the gem total from positions 0 to 2. It writes all three to the local player's properties
 * when a player is loaded; otherwise they stay only on this object.
 */
using Sfs2X.Entities.Data;
using RALNEREX.SFS2X.Network;


public class BuySkillPointResponse : SGSFBaseResponse {

    public int buyTimes;
    public int userSkillPoint;
    public int userGem;

	public BuySkillPointResponse(int type, string id, int errorCode) : base(type, id, errorCode)
	{

	}

	/// <summary>
	/// The fields are read and applied only when the ErrorCode reports success.
	/// </summary>
	public override void Read (ISFSArray body) 
	{
        if (ErrorCode != SGSFErrorCode.SUCCESS)
        {
            return;
        }
        buyTimes = body.GetInt(0);
        userSkillPoint = body.GetInt(1);
        userGem = body.GetInt(2);
        if (Singleton<SGPlayersManager>.Instance.PlayerMe != null)
        {
            Singleton<SGPlayersManager>.Instance.PlayerMe.Property.BuySkillPointTimes = buyTimes;
            Singleton<SGPlayersManager>.Instance.PlayerMe.Property.CurSkillPoint = userSkillPoint;
            Singleton<SGPlayersManager>.Instance.PlayerMe.Property.Gem = userGem;
        }
	}
}
