/*
 * Binds every command, RPC and synced-list message that PlayerControllerNetwork can receive to the
 * static method that handles it. The static constructor runs once, before the class is first used.
 * So by the time any player object sends or receives, each id field holds its fixed number and
 * that number is registered against its handler. Registration is per type, not per instance, so
 * every player object shares one table. It ends by recording the class name with NetworkCRC, which
 * the networking library uses to check that both ends have matching behaviours.
 */
using UnityEngine.Networking;

public partial class PlayerControllerNetwork : BaseControllerNetwork
{
    #region Automatic-Generation

    // Ids of the commands, RPCs and the synced list: a message carries the id, and the receiving side runs the
    // handler registered with it below. Both sides run this same code, so the ids always match.
    private static int kCmdCmdUseSpecialSkill;
    /// <summary>
    /// Command ids: a client sends these and the server runs the matching handler on its copy of
    /// this player object.
    /// </summary>
    private static int kCmdCmdFireWeaponItem;
    private static int kCmdCmdSendDamage;
    private static int kCmdCmdUpdateTargetId;
    private static int kCmdCmdUpdateHP;
    private static int kCmdCmdHealHP;
    private static int kCmdCmdUpdateGuard;
    private static int kCmdCmdTakeForceImpact;
    private static int kCmdCmdAddItemToList;
    private static int kCmdCmdAddGunWeaponItem;
    private static int kCmdCmdGetSupportItem;
    private static int kCmdCmdDestroyItem;
    private static int kCmdCmdUseActiveSkill;
    private static int kCmdCmdRespawnPlayer;
    private static int kCmdCmdUpdateHeartBeat;
    private static int kCmdCmdShowEmoticon;
    private static int kCmdCmdSendNotification;
    private static int kCmdCmdUpdateSyncData;
    /// <summary>
    /// RPC ids: the server sends these and every client runs the matching handler on its copy of
    /// this player object.
    /// </summary>
    private static int kRpcRpcUseSpecialSkill;
    private static int kRpcRpcFireWeaponItem;
    private static int kRpcRpcSendDamage;
    private static int kRpcRpcSendDamageIdle;
    private static int kRpcRpcUpdateHP;
    private static int kRpcRpcUpdateGuard;
    private static int kRpcRpcTakeForceImpact;
    private static int kRpcRpcAddGunWeaponItem;
    private static int kRpcRpcGetSupportItem;
    private static int kRpcRpcUseActiveSkill;
    private static int kRpcRpcOnDie;
    private static int kRpcRpcShowEmoticon;
    private static int kRpcRpcSendNotification;
    private static int kRpcRpcWinPlayer;
    /// <summary>
    /// Id for changes to the synced weapon list. Its handler applies a received change to the list
    /// on the receiving side.
    /// </summary>
    private static int kListsyncWeaponsItem;

    /// <summary>
    /// The fields are static and set only here, so they stay zero until the class is first touched.
    /// The registration calls below read them, so each assignment must come before its own
    /// registration call.
    /// </summary>
    static PlayerControllerNetwork()
    {
        // Every id is a fixed number, not one computed at run time. Changing a number here changes
        // what goes on the wire, so builds that disagree on it would fail to find each other's
        // handlers.
        kCmdCmdUseSpecialSkill = -814156231;
        // Pairs this type and id with the method that reads the message's arguments and calls the
        // command. The handler is found by id alone, so each id must be distinct within the class.
        RegisterCommandDelegate(typeof(PlayerControllerNetwork), kCmdCmdUseSpecialSkill, new NetworkBehaviour.CmdDelegate(InvokeCmdCmdUseSpecialSkill));
        kCmdCmdFireWeaponItem = -634365717;
        RegisterCommandDelegate(typeof(PlayerControllerNetwork), kCmdCmdFireWeaponItem, new NetworkBehaviour.CmdDelegate(InvokeCmdCmdFireWeaponItem));
        kCmdCmdSendDamage = -23731491;
        RegisterCommandDelegate(typeof(PlayerControllerNetwork), kCmdCmdSendDamage, new NetworkBehaviour.CmdDelegate(InvokeCmdCmdSendDamage));
        kCmdCmdUpdateTargetId = 765996347;
        RegisterCommandDelegate(typeof(PlayerControllerNetwork), kCmdCmdUpdateTargetId, new NetworkBehaviour.CmdDelegate(InvokeCmdCmdUpdateTargetId));
        kCmdCmdUpdateHP = 1849904855;
        RegisterCommandDelegate(typeof(PlayerControllerNetwork), kCmdCmdUpdateHP, new NetworkBehaviour.CmdDelegate(InvokeCmdCmdUpdateHP));
        kCmdCmdHealHP = 1608331702;
        RegisterCommandDelegate(typeof(PlayerControllerNetwork), kCmdCmdHealHP, new NetworkBehaviour.CmdDelegate(InvokeCmdCmdHealHP));
        kCmdCmdUpdateGuard = 1790435926;
        RegisterCommandDelegate(typeof(PlayerControllerNetwork), kCmdCmdUpdateGuard, new NetworkBehaviour.CmdDelegate(InvokeCmdCmdUpdateGuard));
        kCmdCmdTakeForceImpact = -1392932092;
        RegisterCommandDelegate(typeof(PlayerControllerNetwork), kCmdCmdTakeForceImpact, new NetworkBehaviour.CmdDelegate(InvokeCmdCmdTakeForceImpact));
        kCmdCmdAddItemToList = 1499908775;
        RegisterCommandDelegate(typeof(PlayerControllerNetwork), kCmdCmdAddItemToList, new NetworkBehaviour.CmdDelegate(InvokeCmdCmdAddItemToList));
        kCmdCmdAddGunWeaponItem = -841016620;
        RegisterCommandDelegate(typeof(PlayerControllerNetwork), kCmdCmdAddGunWeaponItem, new NetworkBehaviour.CmdDelegate(InvokeCmdCmdAddGunWeaponItem));
        kCmdCmdGetSupportItem = 2140882194;
        RegisterCommandDelegate(typeof(PlayerControllerNetwork), kCmdCmdGetSupportItem, new NetworkBehaviour.CmdDelegate(InvokeCmdCmdGetSupportItem));
        kCmdCmdDestroyItem = 403298599;
        RegisterCommandDelegate(typeof(PlayerControllerNetwork), kCmdCmdDestroyItem, new NetworkBehaviour.CmdDelegate(InvokeCmdCmdDestroyItem));
        kCmdCmdUseActiveSkill = -1601972822;
        RegisterCommandDelegate(typeof(PlayerControllerNetwork), kCmdCmdUseActiveSkill, new NetworkBehaviour.CmdDelegate(InvokeCmdCmdUseActiveSkill));
        kCmdCmdRespawnPlayer = -1558849885;
        RegisterCommandDelegate(typeof(PlayerControllerNetwork), kCmdCmdRespawnPlayer, new NetworkBehaviour.CmdDelegate(InvokeCmdCmdRespawnPlayer));
        kCmdCmdUpdateHeartBeat = -1008375731;
        RegisterCommandDelegate(typeof(PlayerControllerNetwork), kCmdCmdUpdateHeartBeat, new NetworkBehaviour.CmdDelegate(InvokeCmdCmdUpdateHeartBeat));
        kCmdCmdShowEmoticon = 1272363241;
        RegisterCommandDelegate(typeof(PlayerControllerNetwork), kCmdCmdShowEmoticon, new NetworkBehaviour.CmdDelegate(InvokeCmdCmdShowEmoticon));
        kCmdCmdSendNotification = -1045293607;
        RegisterCommandDelegate(typeof(PlayerControllerNetwork), kCmdCmdSendNotification, new NetworkBehaviour.CmdDelegate(InvokeCmdCmdSendNotification));
        kCmdCmdUpdateSyncData = -1270772844;
        RegisterCommandDelegate(typeof(PlayerControllerNetwork), kCmdCmdUpdateSyncData, new NetworkBehaviour.CmdDelegate(InvokeCmdCmdUpdateSyncData));
        // RPCs use the same delegate type as commands. They are told apart only by being
        // registered through RegisterRpcDelegate rather than RegisterCommandDelegate.
        kRpcRpcUseSpecialSkill = 1685123630;
        RegisterRpcDelegate(typeof(PlayerControllerNetwork), kRpcRpcUseSpecialSkill, new NetworkBehaviour.CmdDelegate(InvokeRpcRpcUseSpecialSkill));
        kRpcRpcFireWeaponItem = -553743786;
        RegisterRpcDelegate(typeof(PlayerControllerNetwork), kRpcRpcFireWeaponItem, new NetworkBehaviour.CmdDelegate(InvokeRpcRpcFireWeaponItem));
        kRpcRpcSendDamage = 2054390216;
        RegisterRpcDelegate(typeof(PlayerControllerNetwork), kRpcRpcSendDamage, new NetworkBehaviour.CmdDelegate(InvokeRpcRpcSendDamage));
        kRpcRpcSendDamageIdle = 770707900;
        RegisterRpcDelegate(typeof(PlayerControllerNetwork), kRpcRpcSendDamageIdle, new NetworkBehaviour.CmdDelegate(InvokeRpcRpcSendDamageIdle));
        kRpcRpcUpdateHP = 1883352194;
        RegisterRpcDelegate(typeof(PlayerControllerNetwork), kRpcRpcUpdateHP, new NetworkBehaviour.CmdDelegate(InvokeRpcRpcUpdateHP));
        kRpcRpcUpdateGuard = 1787699403;
        RegisterRpcDelegate(typeof(PlayerControllerNetwork), kRpcRpcUpdateGuard, new NetworkBehaviour.CmdDelegate(InvokeRpcRpcUpdateGuard));
        kRpcRpcTakeForceImpact = 1106347769;
        RegisterRpcDelegate(typeof(PlayerControllerNetwork), kRpcRpcTakeForceImpact, new NetworkBehaviour.CmdDelegate(InvokeRpcRpcTakeForceImpact));
        kRpcRpcAddGunWeaponItem = -672752257;
        RegisterRpcDelegate(typeof(PlayerControllerNetwork), kRpcRpcAddGunWeaponItem, new NetworkBehaviour.CmdDelegate(InvokeRpcRpcAddGunWeaponItem));
        kRpcRpcGetSupportItem = -2073463171;
        RegisterRpcDelegate(typeof(PlayerControllerNetwork), kRpcRpcGetSupportItem, new NetworkBehaviour.CmdDelegate(InvokeRpcRpcGetSupportItem));
        kRpcRpcUseActiveSkill = -1521350891;
        RegisterRpcDelegate(typeof(PlayerControllerNetwork), kRpcRpcUseActiveSkill, new NetworkBehaviour.CmdDelegate(InvokeRpcRpcUseActiveSkill));
        kRpcRpcOnDie = -398863664;
        RegisterRpcDelegate(typeof(PlayerControllerNetwork), kRpcRpcOnDie, new NetworkBehaviour.CmdDelegate(InvokeRpcRpcOnDie));
        kRpcRpcShowEmoticon = 1187531028;
        RegisterRpcDelegate(typeof(PlayerControllerNetwork), kRpcRpcShowEmoticon, new NetworkBehaviour.CmdDelegate(InvokeRpcRpcShowEmoticon));
        kRpcRpcSendNotification = -877029244;
        RegisterRpcDelegate(typeof(PlayerControllerNetwork), kRpcRpcSendNotification, new NetworkBehaviour.CmdDelegate(InvokeRpcRpcSendNotification));
        kRpcRpcWinPlayer = -589389044;
        RegisterRpcDelegate(typeof(PlayerControllerNetwork), kRpcRpcWinPlayer, new NetworkBehaviour.CmdDelegate(InvokeRpcRpcWinPlayer));
        // The synced list is registered through its own call, so its updates go to
        // InvokeSyncListsyncWeaponsItem rather than to a command or RPC handler.
        kListsyncWeaponsItem = 913743355;
        RegisterSyncListDelegate(typeof(PlayerControllerNetwork), kListsyncWeaponsItem, new NetworkBehaviour.CmdDelegate(InvokeSyncListsyncWeaponsItem));
        // Done last, after every handler is bound. It records the behaviour under its class name;
        // 0 is passed as the second argument.
        NetworkCRC.RegisterBehaviour("PlayerControllerNetwork", 0);
    }

    #endregion
}
