/*
 * Carries skill effects between the players of a battle in two hops. A CallCmd method on the
 * owning client writes its arguments and sends them to the server, where the matching InvokeCmd
 * reads them back and runs the Cmd method. Each Cmd then calls its CallRpc, and every client's
 * InvokeRpc reads the arguments and runs the Rpc method on its copy of this object. On a host the
 * CallCmd step skips the network and calls the Cmd directly. The ids registered in the static
 * constructor tie each message to its Invoke method, and each Invoke reads the fields in the order
 * its sender wrote them.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.Networking;

/// <summary>
/// The skills whose effect every player must see. The owning client asks the server with a
/// command, and the server passes it on with an RPC to every client's copy of the car, which plays
/// it there (the caster's own client too, which does not play it before). Projectiles are found
/// on each client by their names, which carry the owner's unetId and the projectile's index.
/// </summary>
public class PlayerSkillCommands : NetworkBehaviour
{
    /// <summary>
    /// The network controller of the car this component sits on, cached in Awake. RpcFireLaserBeam
    /// and the repair coroutine act on this car, while the other handlers look cars up by id.
    /// </summary>
    private PlayerControllerNetwork pNet;

    /// <summary>
    /// Caches pNet, which RpcFireLaserBeam and the repair coroutine read and need set before they
    /// run.
    /// </summary>
    void Awake()
    {
        pNet = GetComponent<PlayerControllerNetwork>();
    }

    /// <summary>
    /// Maps a UNET id to the car's PlayerControllerNetwork through SGPlayersManager's unetPlayers.
    /// An id not in the table gives null, and each caller here checks for null before use.
    /// </summary>
    private static PlayerControllerNetwork GetPlayer(uint unetId)
    {
        if (Singleton<SGPlayersManager>.Instance.unetPlayers.ContainsKey(unetId))
        {
            return Singleton<SGPlayersManager>.Instance.unetPlayers[unetId].pNet;
        }
        return null;
    }

    /// <summary>
    /// Finds a projectile by its scene name and returns its T component. No object of that name, or
    /// one without a T, gives null. GameObject.Find looks only at active objects, so a deactivated
    /// projectile is not found.
    /// </summary>
    private static T FindProjectile<T>(string projectileName) where T : Component
    {
        GameObject projectile = GameObject.Find(projectileName);
        return projectile != null ? projectile.GetComponent<T>() : null;
    }

    #region Special skills
    /// <summary>
    /// Runs on the server for the client that owns this car. It does nothing but pass the beam's
    /// position and rotation on to every client.
    /// </summary>
    [Command]
    public void CmdFireLaserBeam(Vector3 pos, Vector3 rot)
    {
        CallRpcFireLaserBeam(pos, rot);
    }

    [ClientRpc]
    public void RpcFireLaserBeam(Vector3 pos, Vector3 rot)
    {
        // The beam is played by this car's own gunner skill, so nothing happens if the car's
        // special skill is not a MotorSpecialSkill.
        MotorSpecialSkill motor = pNet.carProps.gunner.specialSkill as MotorSpecialSkill;
        if (motor != null)
        {
            motor.ActiveLaserBeam(pos, rot);
        }
    }

    [Command]
    public void CmdFireSpiderMine(string nameSpiderMine, uint unetId, Vector3 pos, CompressedRotation rot)
    {
        CallRpcFireSpiderMine(nameSpiderMine, unetId, pos, rot);
    }

    /// <summary>
    /// nameSpiderMine holds the ids of the burst's three mines, e.g. "10_11_12"; mine i becomes
    /// "SpiderMine_owner_id" on every client.
    /// </summary>
    [ClientRpc]
    public void RpcFireSpiderMine(string nameSpiderMine, uint unetId, Vector3 pos, CompressedRotation rot)
    {
        // The owner is looked up by unetId rather than taken from pNet. An owner not known on this
        // client, or one whose special skill is not a HummerSpecialSkill, fires nothing.
        PlayerControllerNetwork owner = GetPlayer(unetId);
        if (owner == null) return;
        HummerSpecialSkill hummer = owner.carProps.gunner.specialSkill as HummerSpecialSkill;
        if (hummer == null) return;

        // One mine is fired per part of the string, so the number of ids sets the burst size. An
        // empty string still splits into one empty part and fires one mine.
        string[] ids = nameSpiderMine.Split('_');
        // The rotation arrives compressed and is expanded once, to Euler angles, for all mines of
        // the burst.
        Vector3 euler = DataCompression.ReadCompressedRotation(rot).eulerAngles;
        for (int i = 0; i < ids.Length; i++)
        {
            // Each name holds the owner, the id and the loop index. For unetId 7 and "10_11_12"
            // the mines are SpiderMine_7_10_0, SpiderMine_7_11_1 and SpiderMine_7_12_2, built
            // alike on every client from the same RPC arguments.
            hummer.FireTriGrenade(pos, euler, "SpiderMine_" + unetId + "_" + ids[i] + "_" + i);
        }
    }

    [Command]
    public void CmdMineTarget(int idx, uint ownerId, uint targetUnetId)
    {
        CallRpcMineTarget(idx, ownerId, targetUnetId);
    }

    [ClientRpc]
    public void RpcMineTarget(int idx, uint ownerId, uint targetUnetId)
    {
        // The mine is looked up by the name SpiderMine_ownerId_idx, e.g. SpiderMine_7_10 for owner
        // 7 and idx 10.
        SpiderMine mine = FindProjectile<SpiderMine>("SpiderMine_" + ownerId + "_" + idx);
        PlayerControllerNetwork target = GetPlayer(targetUnetId);
        // A mine already destroyed, or a target not present on this client, is left as it is.
        // Otherwise the mine takes the target's carProps.com as its Target and is marked locked.
        if (mine != null && target != null && !mine.isDestroyed)
        {
            mine.Target = target.carProps.com;
            mine.isLockTarget = true;
        }
    }

    [Command]
    public void CmdDestroySpiderMine(int idx, uint ownerId)
    {
        CallRpcDestroySpiderMine(idx, ownerId);
    }

    [ClientRpc]
    public void RpcDestroySpiderMine(int idx, uint ownerId)
    {
        SpiderMine mine = FindProjectile<SpiderMine>("SpiderMine_" + ownerId + "_" + idx);
        // The isDestroyed check keeps a second destroy message for the same mine from bursting it
        // twice.
        if (mine != null && !mine.isDestroyed)
        {
            mine.BurstSpiderMine();
        }
    }

    [Command]
    public void CmdDestroyProximine(byte idx, uint ownerId)
    {
        CallRpcDestroyProximine(idx, ownerId);
    }

    [ClientRpc]
    public void RpcDestroyProximine(byte idx, uint ownerId)
    {
        // Proximines are found by the name Proximine_ownerId_idx. Unlike spider mines there is no
        // destroyed check, so BurstMine runs on any match found.
        Mine mine = FindProjectile<Mine>("Proximine_" + ownerId + "_" + idx);
        if (mine != null)
        {
            mine.BurstMine();
        }
    }

    [Command]
    public void CmdDestroyNapalmBomb(byte idx, uint ownerId, uint targetUnetId)
    {
        CallRpcDestroyNapalmBomb(idx, ownerId, targetUnetId);
    }

    [ClientRpc]
    public void RpcDestroyNapalmBomb(byte idx, uint ownerId, uint targetUnetId)
    {
        NapalmBombProjectile bomb = FindProjectile<NapalmBombProjectile>("NapalmBomb_" + ownerId + "_" + idx);
        // The target may be missing on this client. The bomb still bursts, with a null target
        // object.
        PlayerControllerNetwork target = GetPlayer(targetUnetId);
        if (bomb != null)
        {
            bomb.BurstMine(target != null ? target.gameObject : null);
        }
    }
    #endregion

    #region Status effects
    [Command]
    public void CmdFreeze(uint unetId, float duration)
    {
        // Freeze, ActiveFrost and Stun all take one path: the server forwards the target id and
        // duration, and each client adds the effect through AddEffect.
        CallRpcFreeze(unetId, duration);
    }

    [ClientRpc]
    public void RpcFreeze(uint unetId, float duration)
    {
        AddEffect(unetId, "Ability/StatusEffect/Freeze", duration);
    }

    /// <summary>
    /// Frost that has added up to its trigger freezes the car, as a freeze does.
    /// </summary>
    [Command]
    public void CmdActiveFrost(uint unetId, float duration)
    {
        CallRpcActiveFrost(unetId, duration);
    }

    [ClientRpc]
    public void RpcActiveFrost(uint unetId, float duration)
    {
        // Uses the same Freeze effect asset as RpcFreeze, so a triggered frost acts on a car as a
        // freeze of the same duration does.
        AddEffect(unetId, "Ability/StatusEffect/Freeze", duration);
    }

    [Command]
    public void CmdStun(uint unetId, float duration)
    {
        CallRpcStun(unetId, duration);
    }

    [ClientRpc]
    public void RpcStun(uint unetId, float duration)
    {
        // Stun loads the StunTesla effect asset instead of Freeze; the rest of the path is the
        // same.
        AddEffect(unetId, "Ability/StatusEffect/StunTesla", duration);
    }

    /// <summary>
    /// Adds a fresh copy of the effect asset at effectPath, lasting duration seconds, to this
    /// client's copy of the car with unetId.
    /// </summary>
    private void AddEffect(uint unetId, string effectPath, float duration)
    {
        PlayerControllerNetwork target = GetPlayer(unetId);
        // A car unknown here or already dead gets no effect, so a status that arrives after death
        // is dropped.
        if (target == null || target.carProps.IsDie) return;

        // Each call instantiates its own copy, so setting duration below changes only this effect.
        // If the loaded asset is not a StatusEffect, the cast gives null and nothing is added.
        StatusEffect effect = Instantiate(Resources.Load(effectPath)) as StatusEffect;
        if (effect != null)
        {
            // duration is set before the effect is handed to the car's statusEffectManager, so it
            // already carries the server's value when added.
            effect.duration = duration;
            target.carProps.statusEffectManager.AddEffect(effect, target.gameObject);
        }
    }
    #endregion

    #region Support skills
    /// <summary>
    /// The server heals the caster by restoreHP every interval for duration, as offline, and
    /// stops early if the car dies.
    /// </summary>
    [Command]
    public void CmdRepairSkill(float duration, float interval, short restoreHP)
    {
        // The coroutine runs on the server's copy of the caster's car, which is this object. The
        // HP it sets reaches clients through RpcUpdateHP.
        StartCoroutine(Repair_Coroutine(duration, interval, restoreHP));
    }

    private IEnumerator Repair_Coroutine(float duration, float interval, short restoreHP)
    {
        // One WaitForSeconds is reused for every tick, since the interval stays the same during a
        // repair.
        WaitForSeconds delay = new WaitForSeconds(interval);
        float curTime = 0;
        // Heals first and waits after, so the number of heals is duration / interval rounded up.
        // Duration 3 with interval 1 heals at 0, 1 and 2 seconds, three times. The IsDie check
        // before each tick stops healing once the car dies.
        while (curTime < duration && !pNet.carProps.IsDie)
        {
            // The new HP is clamped to 0..maxHP and then cast back to short. At 480 of 500 with
            // restoreHP 50 it becomes 500, not 530.
            pNet.NetworkcurrentHP = (short)Mathf.Clamp(pNet.currentHP + restoreHP, 0, pNet.maxHP);
            // Passes the clamped value to every client through pNet's RPC right after it is set.
            pNet.CallRpcUpdateHP(pNet.currentHP);
            yield return delay;
            curTime += interval;
        }
    }
    #endregion

    #region Automatic-Generation

    /// <summary>
    /// Message ids, one per command and RPC, set in the static constructor. Each CallCmd or CallRpc
    /// writes its id, and the receiver uses it to pick the Invoke method registered for it.
    /// </summary>
    private static int kCmdCmdFireLaserBeam;
    private static int kCmdCmdFireSpiderMine;
    private static int kCmdCmdMineTarget;
    private static int kCmdCmdDestroySpiderMine;
    private static int kCmdCmdDestroyProximine;
    private static int kCmdCmdDestroyNapalmBomb;
    private static int kCmdCmdFreeze;
    private static int kCmdCmdActiveFrost;
    private static int kCmdCmdStun;
    private static int kCmdCmdRepairSkill;
    private static int kRpcRpcFireLaserBeam;
    private static int kRpcRpcFireSpiderMine;
    private static int kRpcRpcMineTarget;
    private static int kRpcRpcDestroySpiderMine;
    private static int kRpcRpcDestroyProximine;
    private static int kRpcRpcDestroyNapalmBomb;
    private static int kRpcRpcFreeze;
    private static int kRpcRpcActiveFrost;
    private static int kRpcRpcStun;

    /// <summary>
    /// Registers each id with its Invoke method for this type before any object of it is used, so a
    /// message arriving for a PlayerSkillCommands finds its handler. An id changed here must match
    /// on both the sender and the receiver.
    /// </summary>
    static PlayerSkillCommands()
    {
        kCmdCmdFireLaserBeam = -117380649;
        RegisterCommandDelegate(typeof(PlayerSkillCommands), kCmdCmdFireLaserBeam, new NetworkBehaviour.CmdDelegate(InvokeCmdCmdFireLaserBeam));
        kCmdCmdFireSpiderMine = 769231803;
        RegisterCommandDelegate(typeof(PlayerSkillCommands), kCmdCmdFireSpiderMine, new NetworkBehaviour.CmdDelegate(InvokeCmdCmdFireSpiderMine));
        kCmdCmdMineTarget = -1947937199;
        RegisterCommandDelegate(typeof(PlayerSkillCommands), kCmdCmdMineTarget, new NetworkBehaviour.CmdDelegate(InvokeCmdCmdMineTarget));
        kCmdCmdDestroySpiderMine = 1727174981;
        RegisterCommandDelegate(typeof(PlayerSkillCommands), kCmdCmdDestroySpiderMine, new NetworkBehaviour.CmdDelegate(InvokeCmdCmdDestroySpiderMine));
        kCmdCmdDestroyProximine = -929519196;
        RegisterCommandDelegate(typeof(PlayerSkillCommands), kCmdCmdDestroyProximine, new NetworkBehaviour.CmdDelegate(InvokeCmdCmdDestroyProximine));
        kCmdCmdDestroyNapalmBomb = 899479572;
        RegisterCommandDelegate(typeof(PlayerSkillCommands), kCmdCmdDestroyNapalmBomb, new NetworkBehaviour.CmdDelegate(InvokeCmdCmdDestroyNapalmBomb));
        kCmdCmdFreeze = 996124580;
        RegisterCommandDelegate(typeof(PlayerSkillCommands), kCmdCmdFreeze, new NetworkBehaviour.CmdDelegate(InvokeCmdCmdFreeze));
        kCmdCmdActiveFrost = 1617204849;
        RegisterCommandDelegate(typeof(PlayerSkillCommands), kCmdCmdActiveFrost, new NetworkBehaviour.CmdDelegate(InvokeCmdCmdActiveFrost));
        kCmdCmdStun = -785165049;
        RegisterCommandDelegate(typeof(PlayerSkillCommands), kCmdCmdStun, new NetworkBehaviour.CmdDelegate(InvokeCmdCmdStun));
        kCmdCmdRepairSkill = 54402519;
        RegisterCommandDelegate(typeof(PlayerSkillCommands), kCmdCmdRepairSkill, new NetworkBehaviour.CmdDelegate(InvokeCmdCmdRepairSkill));
        kRpcRpcFireLaserBeam = 1547788044;
        RegisterRpcDelegate(typeof(PlayerSkillCommands), kRpcRpcFireLaserBeam, new NetworkBehaviour.CmdDelegate(InvokeRpcRpcFireLaserBeam));
        kRpcRpcFireSpiderMine = 849853734;
        RegisterRpcDelegate(typeof(PlayerSkillCommands), kRpcRpcFireSpiderMine, new NetworkBehaviour.CmdDelegate(InvokeRpcRpcFireSpiderMine));
        kRpcRpcMineTarget = 130184508;
        RegisterRpcDelegate(typeof(PlayerSkillCommands), kRpcRpcMineTarget, new NetworkBehaviour.CmdDelegate(InvokeRpcRpcMineTarget));
        kRpcRpcDestroySpiderMine = -1646564358;
        RegisterRpcDelegate(typeof(PlayerSkillCommands), kRpcRpcDestroySpiderMine, new NetworkBehaviour.CmdDelegate(InvokeRpcRpcDestroySpiderMine));
        kRpcRpcDestroyProximine = -761254833;
        RegisterRpcDelegate(typeof(PlayerSkillCommands), kRpcRpcDestroyProximine, new NetworkBehaviour.CmdDelegate(InvokeRpcRpcDestroyProximine));
        kRpcRpcDestroyNapalmBomb = 1820707529;
        RegisterRpcDelegate(typeof(PlayerSkillCommands), kRpcRpcDestroyNapalmBomb, new NetworkBehaviour.CmdDelegate(InvokeRpcRpcDestroyNapalmBomb));
        kRpcRpcFreeze = -299928561;
        RegisterRpcDelegate(typeof(PlayerSkillCommands), kRpcRpcFreeze, new NetworkBehaviour.CmdDelegate(InvokeRpcRpcFreeze));
        kRpcRpcActiveFrost = 1614468326;
        RegisterRpcDelegate(typeof(PlayerSkillCommands), kRpcRpcActiveFrost, new NetworkBehaviour.CmdDelegate(InvokeRpcRpcActiveFrost));
        kRpcRpcStun = -272547790;
        RegisterRpcDelegate(typeof(PlayerSkillCommands), kRpcRpcStun, new NetworkBehaviour.CmdDelegate(InvokeRpcRpcStun));
        // Registers this behaviour's name with NetworkCRC, with 0 as its value.
        NetworkCRC.RegisterBehaviour("PlayerSkillCommands", 0);
    }

    /// <summary>
    /// Sends CmdFireLaserBeam to the server from the owning client. The other CallCmd methods below
    /// follow the same steps with their own id and arguments.
    /// </summary>
    public void CallCmdFireLaserBeam(Vector3 pos, Vector3 rot)
    {
        // Without an active client there is nothing to send from, so it logs and stops.
        if (!NetworkClient.active)
        {
            Debug.LogError("Command function CmdFireLaserBeam called on server.");
            return;
        }
        // On a host the server is local, so the Cmd runs at once and no message is written.
        if (isServer)
        {
            CmdFireLaserBeam(pos, rot);
            return;
        }
        // The message holds two header shorts, the command id, this object's netId (which names
        // the object on the server) and then the arguments, in the order InvokeCmdCmdFireLaserBeam
        // reads them.
        NetworkWriter writer = new NetworkWriter();
        writer.Write((short)0);
        writer.Write((short)5);
        writer.WritePackedUInt32((uint)kCmdCmdFireLaserBeam);
        writer.Write(GetComponent<NetworkIdentity>().netId);
        writer.Write(pos);
        writer.Write(rot);
        // Sent on channel 0 under the command's name.
        SendCommandInternal(writer, 0, "CmdFireLaserBeam");
    }

    public void CallCmdFireSpiderMine(string nameSpiderMine, uint unetId, Vector3 pos, CompressedRotation rot)
    {
        if (!NetworkClient.active)
        {
            Debug.LogError("Command function CmdFireSpiderMine called on server.");
            return;
        }
        if (isServer)
        {
            CmdFireSpiderMine(nameSpiderMine, unetId, pos, rot);
            return;
        }
        NetworkWriter writer = new NetworkWriter();
        writer.Write((short)0);
        writer.Write((short)5);
        writer.WritePackedUInt32((uint)kCmdCmdFireSpiderMine);
        writer.Write(GetComponent<NetworkIdentity>().netId);
        writer.Write(nameSpiderMine);
        writer.WritePackedUInt32(unetId);
        writer.Write(pos);
        // The compressed rotation is written by the shared writer in GeneratedNetworkCode and read
        // back by its matching reader in both Invoke methods for the spider mine.
        Unity.GeneratedNetworkCode._WriteCompressedRotation_None(writer, rot);
        SendCommandInternal(writer, 0, "CmdFireSpiderMine");
    }

    public void CallCmdMineTarget(int idx, uint ownerId, uint targetUnetId)
    {
        if (!NetworkClient.active)
        {
            Debug.LogError("Command function CmdMineTarget called on server.");
            return;
        }
        if (isServer)
        {
            CmdMineTarget(idx, ownerId, targetUnetId);
            return;
        }
        NetworkWriter writer = new NetworkWriter();
        writer.Write((short)0);
        writer.Write((short)5);
        writer.WritePackedUInt32((uint)kCmdCmdMineTarget);
        writer.Write(GetComponent<NetworkIdentity>().netId);
        // idx is sent as a packed unsigned value. A negative int wraps to a large uint here, and
        // the (int) cast in the reader turns it back: -1 goes out as 4294967295 and returns as -1.
        writer.WritePackedUInt32((uint)idx);
        writer.WritePackedUInt32(ownerId);
        writer.WritePackedUInt32(targetUnetId);
        SendCommandInternal(writer, 0, "CmdMineTarget");
    }

    public void CallCmdDestroySpiderMine(int idx, uint ownerId)
    {
        if (!NetworkClient.active)
        {
            Debug.LogError("Command function CmdDestroySpiderMine called on server.");
            return;
        }
        if (isServer)
        {
            CmdDestroySpiderMine(idx, ownerId);
            return;
        }
        NetworkWriter writer = new NetworkWriter();
        writer.Write((short)0);
        writer.Write((short)5);
        writer.WritePackedUInt32((uint)kCmdCmdDestroySpiderMine);
        writer.Write(GetComponent<NetworkIdentity>().netId);
        writer.WritePackedUInt32((uint)idx);
        writer.WritePackedUInt32(ownerId);
        SendCommandInternal(writer, 0, "CmdDestroySpiderMine");
    }

    public void CallCmdDestroyProximine(byte idx, uint ownerId)
    {
        if (!NetworkClient.active)
        {
            Debug.LogError("Command function CmdDestroyProximine called on server.");
            return;
        }
        if (isServer)
        {
            CmdDestroyProximine(idx, ownerId);
            return;
        }
        NetworkWriter writer = new NetworkWriter();
        writer.Write((short)0);
        writer.Write((short)5);
        writer.WritePackedUInt32((uint)kCmdCmdDestroyProximine);
        writer.Write(GetComponent<NetworkIdentity>().netId);
        // The byte idx travels as a packed uint and is cast back to byte by the reader, so
        // proximine indexes range over 0..255.
        writer.WritePackedUInt32((uint)idx);
        writer.WritePackedUInt32(ownerId);
        SendCommandInternal(writer, 0, "CmdDestroyProximine");
    }

    public void CallCmdDestroyNapalmBomb(byte idx, uint ownerId, uint targetUnetId)
    {
        if (!NetworkClient.active)
        {
            Debug.LogError("Command function CmdDestroyNapalmBomb called on server.");
            return;
        }
        if (isServer)
        {
            CmdDestroyNapalmBomb(idx, ownerId, targetUnetId);
            return;
        }
        NetworkWriter writer = new NetworkWriter();
        writer.Write((short)0);
        writer.Write((short)5);
        writer.WritePackedUInt32((uint)kCmdCmdDestroyNapalmBomb);
        writer.Write(GetComponent<NetworkIdentity>().netId);
        writer.WritePackedUInt32((uint)idx);
        writer.WritePackedUInt32(ownerId);
        writer.WritePackedUInt32(targetUnetId);
        SendCommandInternal(writer, 0, "CmdDestroyNapalmBomb");
    }

    public void CallCmdFreeze(uint unetId, float duration)
    {
        if (!NetworkClient.active)
        {
            Debug.LogError("Command function CmdFreeze called on server.");
            return;
        }
        if (isServer)
        {
            CmdFreeze(unetId, duration);
            return;
        }
        NetworkWriter writer = new NetworkWriter();
        writer.Write((short)0);
        writer.Write((short)5);
        writer.WritePackedUInt32((uint)kCmdCmdFreeze);
        writer.Write(GetComponent<NetworkIdentity>().netId);
        writer.WritePackedUInt32(unetId);
        // duration goes as a full float and is read back with ReadSingle.
        writer.Write(duration);
        SendCommandInternal(writer, 0, "CmdFreeze");
    }

    public void CallCmdActiveFrost(uint unetId, float duration)
    {
        if (!NetworkClient.active)
        {
            Debug.LogError("Command function CmdActiveFrost called on server.");
            return;
        }
        if (isServer)
        {
            CmdActiveFrost(unetId, duration);
            return;
        }
        NetworkWriter writer = new NetworkWriter();
        writer.Write((short)0);
        writer.Write((short)5);
        writer.WritePackedUInt32((uint)kCmdCmdActiveFrost);
        writer.Write(GetComponent<NetworkIdentity>().netId);
        writer.WritePackedUInt32(unetId);
        writer.Write(duration);
        SendCommandInternal(writer, 0, "CmdActiveFrost");
    }

    public void CallCmdStun(uint unetId, float duration)
    {
        if (!NetworkClient.active)
        {
            Debug.LogError("Command function CmdStun called on server.");
            return;
        }
        if (isServer)
        {
            CmdStun(unetId, duration);
            return;
        }
        NetworkWriter writer = new NetworkWriter();
        writer.Write((short)0);
        writer.Write((short)5);
        writer.WritePackedUInt32((uint)kCmdCmdStun);
        writer.Write(GetComponent<NetworkIdentity>().netId);
        writer.WritePackedUInt32(unetId);
        writer.Write(duration);
        SendCommandInternal(writer, 0, "CmdStun");
    }

    public void CallCmdRepairSkill(float duration, float interval, short restoreHP)
    {
        if (!NetworkClient.active)
        {
            Debug.LogError("Command function CmdRepairSkill called on server.");
            return;
        }
        if (isServer)
        {
            CmdRepairSkill(duration, interval, restoreHP);
            return;
        }
        NetworkWriter writer = new NetworkWriter();
        writer.Write((short)0);
        writer.Write((short)5);
        writer.WritePackedUInt32((uint)kCmdCmdRepairSkill);
        writer.Write(GetComponent<NetworkIdentity>().netId);
        writer.Write(duration);
        writer.Write(interval);
        // restoreHP is a short sent through the uint path. -20 goes out as 4294967276, and the
        // (short) cast on the server gives -20 back.
        writer.WritePackedUInt32((uint)restoreHP);
        SendCommandInternal(writer, 0, "CmdRepairSkill");
    }

    /// <summary>
    /// Sends RpcFireLaserBeam to the clients. Like every CallRpc method it runs only where a server
    /// is active, and its message is laid out like the command's, with the RPC's id.
    /// </summary>
    public void CallRpcFireLaserBeam(Vector3 pos, Vector3 rot)
    {
        // On a client with no server running, it logs and sends nothing.
        if (!NetworkServer.active)
        {
            Debug.LogError("RPC Function RpcFireLaserBeam called on client.");
            return;
        }
        // The second header short is 2 here, against 5 for commands. The id that follows selects
        // RpcFireLaserBeam on each receiving client.
        NetworkWriter writer = new NetworkWriter();
        writer.Write((short)0);
        writer.Write((short)2);
        writer.WritePackedUInt32((uint)kRpcRpcFireLaserBeam);
        writer.Write(GetComponent<NetworkIdentity>().netId);
        writer.Write(pos);
        writer.Write(rot);
        // Sent on channel 0 under the RPC's name.
        SendRPCInternal(writer, 0, "RpcFireLaserBeam");
    }

    public void CallRpcFireSpiderMine(string nameSpiderMine, uint unetId, Vector3 pos, CompressedRotation rot)
    {
        if (!NetworkServer.active)
        {
            Debug.LogError("RPC Function RpcFireSpiderMine called on client.");
            return;
        }
        NetworkWriter writer = new NetworkWriter();
        writer.Write((short)0);
        writer.Write((short)2);
        writer.WritePackedUInt32((uint)kRpcRpcFireSpiderMine);
        writer.Write(GetComponent<NetworkIdentity>().netId);
        writer.Write(nameSpiderMine);
        writer.WritePackedUInt32(unetId);
        writer.Write(pos);
        Unity.GeneratedNetworkCode._WriteCompressedRotation_None(writer, rot);
        SendRPCInternal(writer, 0, "RpcFireSpiderMine");
    }

    public void CallRpcMineTarget(int idx, uint ownerId, uint targetUnetId)
    {
        if (!NetworkServer.active)
        {
            Debug.LogError("RPC Function RpcMineTarget called on client.");
            return;
        }
        NetworkWriter writer = new NetworkWriter();
        writer.Write((short)0);
        writer.Write((short)2);
        writer.WritePackedUInt32((uint)kRpcRpcMineTarget);
        writer.Write(GetComponent<NetworkIdentity>().netId);
        writer.WritePackedUInt32((uint)idx);
        writer.WritePackedUInt32(ownerId);
        writer.WritePackedUInt32(targetUnetId);
        SendRPCInternal(writer, 0, "RpcMineTarget");
    }

    public void CallRpcDestroySpiderMine(int idx, uint ownerId)
    {
        if (!NetworkServer.active)
        {
            Debug.LogError("RPC Function RpcDestroySpiderMine called on client.");
            return;
        }
        NetworkWriter writer = new NetworkWriter();
        writer.Write((short)0);
        writer.Write((short)2);
        writer.WritePackedUInt32((uint)kRpcRpcDestroySpiderMine);
        writer.Write(GetComponent<NetworkIdentity>().netId);
        writer.WritePackedUInt32((uint)idx);
        writer.WritePackedUInt32(ownerId);
        SendRPCInternal(writer, 0, "RpcDestroySpiderMine");
    }

    public void CallRpcDestroyProximine(byte idx, uint ownerId)
    {
        if (!NetworkServer.active)
        {
            Debug.LogError("RPC Function RpcDestroyProximine called on client.");
            return;
        }
        NetworkWriter writer = new NetworkWriter();
        writer.Write((short)0);
        writer.Write((short)2);
        writer.WritePackedUInt32((uint)kRpcRpcDestroyProximine);
        writer.Write(GetComponent<NetworkIdentity>().netId);
        writer.WritePackedUInt32((uint)idx);
        writer.WritePackedUInt32(ownerId);
        SendRPCInternal(writer, 0, "RpcDestroyProximine");
    }

    public void CallRpcDestroyNapalmBomb(byte idx, uint ownerId, uint targetUnetId)
    {
        if (!NetworkServer.active)
        {
            Debug.LogError("RPC Function RpcDestroyNapalmBomb called on client.");
            return;
        }
        NetworkWriter writer = new NetworkWriter();
        writer.Write((short)0);
        writer.Write((short)2);
        writer.WritePackedUInt32((uint)kRpcRpcDestroyNapalmBomb);
        writer.Write(GetComponent<NetworkIdentity>().netId);
        writer.WritePackedUInt32((uint)idx);
        writer.WritePackedUInt32(ownerId);
        writer.WritePackedUInt32(targetUnetId);
        SendRPCInternal(writer, 0, "RpcDestroyNapalmBomb");
    }

    public void CallRpcFreeze(uint unetId, float duration)
    {
        if (!NetworkServer.active)
        {
            Debug.LogError("RPC Function RpcFreeze called on client.");
            return;
        }
        NetworkWriter writer = new NetworkWriter();
        writer.Write((short)0);
        writer.Write((short)2);
        writer.WritePackedUInt32((uint)kRpcRpcFreeze);
        writer.Write(GetComponent<NetworkIdentity>().netId);
        writer.WritePackedUInt32(unetId);
        writer.Write(duration);
        SendRPCInternal(writer, 0, "RpcFreeze");
    }

    public void CallRpcActiveFrost(uint unetId, float duration)
    {
        if (!NetworkServer.active)
        {
            Debug.LogError("RPC Function RpcActiveFrost called on client.");
            return;
        }
        NetworkWriter writer = new NetworkWriter();
        writer.Write((short)0);
        writer.Write((short)2);
        writer.WritePackedUInt32((uint)kRpcRpcActiveFrost);
        writer.Write(GetComponent<NetworkIdentity>().netId);
        writer.WritePackedUInt32(unetId);
        writer.Write(duration);
        SendRPCInternal(writer, 0, "RpcActiveFrost");
    }

    public void CallRpcStun(uint unetId, float duration)
    {
        if (!NetworkServer.active)
        {
            Debug.LogError("RPC Function RpcStun called on client.");
            return;
        }
        NetworkWriter writer = new NetworkWriter();
        writer.Write((short)0);
        writer.Write((short)2);
        writer.WritePackedUInt32((uint)kRpcRpcStun);
        writer.Write(GetComponent<NetworkIdentity>().netId);
        writer.WritePackedUInt32(unetId);
        writer.Write(duration);
        SendRPCInternal(writer, 0, "RpcStun");
    }

    /// <summary>
    /// Server-side entry for CmdFireLaserBeam. obj is the object whose netId was in the message,
    /// cast to this type, and the two Vector3s are read in the order they were written.
    /// </summary>
    protected static void InvokeCmdCmdFireLaserBeam(NetworkBehaviour obj, NetworkReader reader)
    {
        // Each InvokeCmd method refuses to run where no server is active, so a command never
        // executes on a pure client.
        if (!NetworkServer.active)
        {
            Debug.LogError("Command CmdFireLaserBeam called on client.");
            return;
        }
        ((PlayerSkillCommands)obj).CmdFireLaserBeam(reader.ReadVector3(), reader.ReadVector3());
    }

    /// <summary>
    /// Reads the string, the packed owner id, the position and the compressed rotation in the order
    /// CallCmdFireSpiderMine wrote them.
    /// </summary>
    protected static void InvokeCmdCmdFireSpiderMine(NetworkBehaviour obj, NetworkReader reader)
    {
        if (!NetworkServer.active)
        {
            Debug.LogError("Command CmdFireSpiderMine called on client.");
            return;
        }
        ((PlayerSkillCommands)obj).CmdFireSpiderMine(reader.ReadString(), reader.ReadPackedUInt32(), reader.ReadVector3(), Unity.GeneratedNetworkCode._ReadCompressedRotation_None(reader));
    }

    protected static void InvokeCmdCmdMineTarget(NetworkBehaviour obj, NetworkReader reader)
    {
        if (!NetworkServer.active)
        {
            Debug.LogError("Command CmdMineTarget called on client.");
            return;
        }
        ((PlayerSkillCommands)obj).CmdMineTarget((int)reader.ReadPackedUInt32(), reader.ReadPackedUInt32(), reader.ReadPackedUInt32());
    }

    protected static void InvokeCmdCmdDestroySpiderMine(NetworkBehaviour obj, NetworkReader reader)
    {
        if (!NetworkServer.active)
        {
            Debug.LogError("Command CmdDestroySpiderMine called on client.");
            return;
        }
        ((PlayerSkillCommands)obj).CmdDestroySpiderMine((int)reader.ReadPackedUInt32(), reader.ReadPackedUInt32());
    }

    protected static void InvokeCmdCmdDestroyProximine(NetworkBehaviour obj, NetworkReader reader)
    {
        if (!NetworkServer.active)
        {
            Debug.LogError("Command CmdDestroyProximine called on client.");
            return;
        }
        ((PlayerSkillCommands)obj).CmdDestroyProximine((byte)reader.ReadPackedUInt32(), reader.ReadPackedUInt32());
    }

    protected static void InvokeCmdCmdDestroyNapalmBomb(NetworkBehaviour obj, NetworkReader reader)
    {
        if (!NetworkServer.active)
        {
            Debug.LogError("Command CmdDestroyNapalmBomb called on client.");
            return;
        }
        ((PlayerSkillCommands)obj).CmdDestroyNapalmBomb((byte)reader.ReadPackedUInt32(), reader.ReadPackedUInt32(), reader.ReadPackedUInt32());
    }

    protected static void InvokeCmdCmdFreeze(NetworkBehaviour obj, NetworkReader reader)
    {
        if (!NetworkServer.active)
        {
            Debug.LogError("Command CmdFreeze called on client.");
            return;
        }
        ((PlayerSkillCommands)obj).CmdFreeze(reader.ReadPackedUInt32(), reader.ReadSingle());
    }

    protected static void InvokeCmdCmdActiveFrost(NetworkBehaviour obj, NetworkReader reader)
    {
        if (!NetworkServer.active)
        {
            Debug.LogError("Command CmdActiveFrost called on client.");
            return;
        }
        ((PlayerSkillCommands)obj).CmdActiveFrost(reader.ReadPackedUInt32(), reader.ReadSingle());
    }

    protected static void InvokeCmdCmdStun(NetworkBehaviour obj, NetworkReader reader)
    {
        if (!NetworkServer.active)
        {
            Debug.LogError("Command CmdStun called on client.");
            return;
        }
        ((PlayerSkillCommands)obj).CmdStun(reader.ReadPackedUInt32(), reader.ReadSingle());
    }

    /// <summary>
    /// Reads duration and interval as floats and restoreHP back from its packed form, then starts
    /// the repair on the server.
    /// </summary>
    protected static void InvokeCmdCmdRepairSkill(NetworkBehaviour obj, NetworkReader reader)
    {
        if (!NetworkServer.active)
        {
            Debug.LogError("Command CmdRepairSkill called on client.");
            return;
        }
        ((PlayerSkillCommands)obj).CmdRepairSkill(reader.ReadSingle(), reader.ReadSingle(), (short)reader.ReadPackedUInt32());
    }

    /// <summary>
    /// Client-side entry for each RPC. The InvokeRpc methods check for an active client, read the
    /// arguments in the order the matching CallRpc wrote them, and call the Rpc method on the
    /// object the message names.
    /// </summary>
    protected static void InvokeRpcRpcFireLaserBeam(NetworkBehaviour obj, NetworkReader reader)
    {
        if (!NetworkClient.active)
        {
            Debug.LogError("RPC RpcFireLaserBeam called on server.");
            return;
        }
        ((PlayerSkillCommands)obj).RpcFireLaserBeam(reader.ReadVector3(), reader.ReadVector3());
    }

    protected static void InvokeRpcRpcFireSpiderMine(NetworkBehaviour obj, NetworkReader reader)
    {
        if (!NetworkClient.active)
        {
            Debug.LogError("RPC RpcFireSpiderMine called on server.");
            return;
        }
        ((PlayerSkillCommands)obj).RpcFireSpiderMine(reader.ReadString(), reader.ReadPackedUInt32(), reader.ReadVector3(), Unity.GeneratedNetworkCode._ReadCompressedRotation_None(reader));
    }

    protected static void InvokeRpcRpcMineTarget(NetworkBehaviour obj, NetworkReader reader)
    {
        if (!NetworkClient.active)
        {
            Debug.LogError("RPC RpcMineTarget called on server.");
            return;
        }
        ((PlayerSkillCommands)obj).RpcMineTarget((int)reader.ReadPackedUInt32(), reader.ReadPackedUInt32(), reader.ReadPackedUInt32());
    }

    protected static void InvokeRpcRpcDestroySpiderMine(NetworkBehaviour obj, NetworkReader reader)
    {
        if (!NetworkClient.active)
        {
            Debug.LogError("RPC RpcDestroySpiderMine called on server.");
            return;
        }
        ((PlayerSkillCommands)obj).RpcDestroySpiderMine((int)reader.ReadPackedUInt32(), reader.ReadPackedUInt32());
    }

    protected static void InvokeRpcRpcDestroyProximine(NetworkBehaviour obj, NetworkReader reader)
    {
        if (!NetworkClient.active)
        {
            Debug.LogError("RPC RpcDestroyProximine called on server.");
            return;
        }
        ((PlayerSkillCommands)obj).RpcDestroyProximine((byte)reader.ReadPackedUInt32(), reader.ReadPackedUInt32());
    }

    /// <summary>
    /// The byte idx and both ids are read back as packed uints, as CallRpcDestroyNapalmBomb wrote
    /// them.
    /// </summary>
    protected static void InvokeRpcRpcDestroyNapalmBomb(NetworkBehaviour obj, NetworkReader reader)
    {
        if (!NetworkClient.active)
        {
            Debug.LogError("RPC RpcDestroyNapalmBomb called on server.");
            return;
        }
        ((PlayerSkillCommands)obj).RpcDestroyNapalmBomb((byte)reader.ReadPackedUInt32(), reader.ReadPackedUInt32(), reader.ReadPackedUInt32());
    }

    protected static void InvokeRpcRpcFreeze(NetworkBehaviour obj, NetworkReader reader)
    {
        if (!NetworkClient.active)
        {
            Debug.LogError("RPC RpcFreeze called on server.");
            return;
        }
        ((PlayerSkillCommands)obj).RpcFreeze(reader.ReadPackedUInt32(), reader.ReadSingle());
    }

    protected static void InvokeRpcRpcActiveFrost(NetworkBehaviour obj, NetworkReader reader)
    {
        if (!NetworkClient.active)
        {
            Debug.LogError("RPC RpcActiveFrost called on server.");
            return;
        }
        ((PlayerSkillCommands)obj).RpcActiveFrost(reader.ReadPackedUInt32(), reader.ReadSingle());
    }

    protected static void InvokeRpcRpcStun(NetworkBehaviour obj, NetworkReader reader)
    {
        if (!NetworkClient.active)
        {
            Debug.LogError("RPC RpcStun called on server.");
            return;
        }
        ((PlayerSkillCommands)obj).RpcStun(reader.ReadPackedUInt32(), reader.ReadSingle());
    }

    #endregion
}
