/*
 * Declares a request of the multi-chip break type, with a public list field for chip IDs.
 */
using System.Collections.Generic;
using RALNEREX.SFS2X.Network;
using Sfs2X.Entities.Data;

public class BreakMultiChipRequest : SGSFBaseRequest
{
    public List<int> listChipID;
    public BreakMultiChipRequest(List<int> _listChipID) : base(SGSFRequestType.BREAK_MULTI_CHIP)
    {   
    }

    public override void Write(ISFSArray body)
    {
        
    }

}
