/*
 * Builds the respawn request, which writes nothing into its body.
 */
using Sfs2X.Entities.Data;
using RALNEREX.SFS2X.Network;

public class RespawnRequest : SGSFBaseRequest
{
public RespawnRequest() : base(SGSFRequestType.RESPAWN)
{
}

public override void Write (ISFSArray body)
{
}
}
