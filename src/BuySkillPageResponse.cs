using Sfs2X.Entities.Data;
using RALNEREX.SFS2X.Network;


public class BuySkillPageResponse : SGSFBaseResponse {

	public int tableID;
    public int newGem;

	public BuySkillPageResponse(int type, string id, int errorCode) : base(type, id, errorCode)
	{
		
	}

	/// <summary>
	/// The reply is parsed as table ID and gem only when ErrorCode reports success.
	/// </summary>
	public override void Read (ISFSArray body) 
	{
        if (ErrorCode != SGSFErrorCode.SUCCESS)
        {
            return;
        }
        tableID = body.GetInt(0);
        newGem = body.GetInt(1);
        if (Singleton<SGPlayersManager>.Instance.PlayerMe != null)
        {
            Singleton<SGPlayersManager>.Instance.PlayerMe.Property.Gem = newGem;
        }
	}

	public override string ToString ()
	{
		return string.Format ("[BuySkillPageResponse: error={0}]",ErrorCode);
	}
	
}
