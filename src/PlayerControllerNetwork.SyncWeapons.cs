/*
 * Defines a nested UNet list type for replicating weapon entries.
 */
using UnityEngine.Networking;

public partial class PlayerControllerNetwork : BaseControllerNetwork
{
    /// <summary>
    /// Empty body; all list behavior is inherited from SyncListStruct.
    /// </summary>
    public class SyncWeapons : SyncListStruct<UnetDefineData.SyncListWeaponsItem> { };
}
