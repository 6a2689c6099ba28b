/*
 * Serializes player actions for the network: the CallCmd methods carry client requests to the
 * server, the CallRpc methods carry server results to clients, and the static InvokeRpc methods
 * unpack received RPC payloads and call the matching Rpc method on this player. Each sender builds
 * the same layout: two short header values, the packed hash constant naming the call, this
 * object's netId, then the arguments in a fixed order. The payload carries no field names or
 * types, so a receiver must read the fields back in exactly that order with matching casts.
 * Command senders need an active client and call the command directly when this instance is also
 * the server. RPC senders need an active server and always build a message.
 */
using UnityEngine;
using UnityEngine.Networking;

public partial class PlayerControllerNetwork : BaseControllerNetwork
{
    /// <summary>
    /// Sends unetId and _hp to CmdHealHP on the server; on a host the command runs in place and no
    /// packet is built.
    /// </summary>
    public void CallCmdHealHP(uint unetId, short _hp)
    {
        // Without an active client there is no connection to send on, so the call logs an error
        // and is dropped rather than queued.
        if (!NetworkClient.active)
        {
            Debug.LogError("Command function CmdHealHP called on server.");
            return;
        }

        // When isServer is true (a host), CmdHealHP runs directly and serialization is skipped, so
        // any server logic runs synchronously inside this call.
        if (base.isServer)
        {
            this.CmdHealHP(unetId, _hp);
            return;
        }
        // The two short values form a fixed header shared by every command sender here; the RPC
        // senders write 2 where these write 5, so that second value is what tells the two layouts
        // apart.
        NetworkWriter networkWriter = new NetworkWriter();
        networkWriter.Write((short)0);
        networkWriter.Write((short)5);
        // The hash constant is the first payload field and selects the handler on the receiving
        // side, so it must match the command it names.
        networkWriter.WritePackedUInt32((uint)kCmdCmdHealHP);
        // netId identifies the networked object the command belongs to; it is looked up from the
        // NetworkIdentity component on every send.
        networkWriter.Write(GetComponent<NetworkIdentity>().netId);
        networkWriter.WritePackedUInt32(unetId);
        // _hp is widened to uint before packing, so a negative short sign-extends: -5 becomes
        // 4294967291 and takes the packed encoding's longest form, and only a cast back to short
        // on the reader recovers -5.
        networkWriter.WritePackedUInt32((uint)_hp);
        // The finished buffer is handed over on channel 0 together with the command's name.
        SendCommandInternal(networkWriter, 0, "CmdHealHP");
    }

    /// <summary>
    /// Sends the guard flag to CmdUpdateGuard, with the same client check and host shortcut as
    /// CallCmdHealHP.
    /// </summary>
    public void CallCmdUpdateGuard(bool activeGuard)
    {
        if (!NetworkClient.active)
        {
            Debug.LogError("Command function CmdUpdateGuard called on server.");
            return;
        }

        if (base.isServer)
        {
            this.CmdUpdateGuard(activeGuard);
            return;
        }
        NetworkWriter networkWriter = new NetworkWriter();
        networkWriter.Write((short)0);
        networkWriter.Write((short)5);
        networkWriter.WritePackedUInt32((uint)kCmdCmdUpdateGuard);
        networkWriter.Write(GetComponent<NetworkIdentity>().netId);
        // A bool is written with plain Write, not packed, so the receiver must read this field
        // with ReadBoolean.
        networkWriter.Write(activeGuard);
        SendCommandInternal(networkWriter, 0, "CmdUpdateGuard");
    }

    /// <summary>
    /// Forwards an explosion hit to CmdTakeForceImpact: damage, blast centre, power, radius and
    /// owner id, in that order.
    /// </summary>
    public void CallCmdTakeForceImpact(short damage, Vector3 posExplosion, float powerImpact, float radiusImpact, uint ownerId)
	{
        if (!NetworkClient.active)
        {
            Debug.LogError("Command function CmdTakeForceImpact called on server.");
            return;
        }

        if (base.isServer)
        {
            this.CmdTakeForceImpact(damage, posExplosion, powerImpact, radiusImpact, ownerId);
            return;
        }
        NetworkWriter networkWriter = new NetworkWriter();
        networkWriter.Write((short)0);
        networkWriter.Write((short)5);
        networkWriter.WritePackedUInt32((uint)kCmdCmdTakeForceImpact);
        networkWriter.Write(GetComponent<NetworkIdentity>().netId);
        // damage is a short widened to uint like _hp in CallCmdHealHP, so negative damage
        // round-trips only through a short cast on the reader.
        networkWriter.WritePackedUInt32((uint)damage);
        networkWriter.Write(posExplosion);
        // powerImpact and radiusImpact are both raw floats next to each other; nothing on the wire
        // tells them apart, so swapping these two writes would swap the values on receipt without
        // any error.
        networkWriter.Write(powerImpact);
        networkWriter.Write(radiusImpact);
        networkWriter.WritePackedUInt32(ownerId);
        SendCommandInternal(networkWriter, 0, "CmdTakeForceImpact");
    }

    /// <summary>
    /// Sends a weapon slot index, its ammo count and the weapon name to CmdAddItemToList.
    /// </summary>
    public void CallCmdAddItemToList(int idxWeapon, int currentAmmo, string weaponName)
	{
        if (!NetworkClient.active)
        {
            Debug.LogError("Command function CmdAddItemToList called on server.");
            return;
        }

        if (base.isServer)
        {
            this.CmdAddItemToList(idxWeapon, currentAmmo, weaponName);
            return;
        }
        NetworkWriter networkWriter = new NetworkWriter();
        networkWriter.Write((short)0);
        networkWriter.Write((short)5);
        networkWriter.WritePackedUInt32((uint)kCmdCmdAddItemToList);
        networkWriter.Write(GetComponent<NetworkIdentity>().netId);
        // Both ints are cast to uint, so -1 is sent as 4294967295 and returns to -1 only if the
        // reader casts back to int.
        networkWriter.WritePackedUInt32((uint)idxWeapon);
        networkWriter.WritePackedUInt32((uint)currentAmmo);
        // The name follows the two packed ints as a string field.
        networkWriter.Write(weaponName);
        SendCommandInternal(networkWriter, 0, "CmdAddItemToList");
    }

    /// <summary>
    /// Sends a config item id and the picked item's net id to CmdAddGunWeaponItem.
    /// </summary>
    public void CallCmdAddGunWeaponItem(short configItemID, uint itemNetId)
    {
        if (!NetworkClient.active)
        {
            Debug.LogError("Command function CmdAddGunWeaponItem called on server.");
            return;
        }

        if (base.isServer)
        {
            this.CmdAddGunWeaponItem(configItemID, itemNetId);
            return;
        }
        NetworkWriter networkWriter = new NetworkWriter();
        networkWriter.Write((short)0);
        networkWriter.Write((short)5);
        networkWriter.WritePackedUInt32((uint)kCmdCmdAddGunWeaponItem);
        networkWriter.Write(GetComponent<NetworkIdentity>().netId);
        // configItemID is a short, so it needs the same short cast on the reading side as the HP
        // fields.
        networkWriter.WritePackedUInt32((uint)configItemID);
        networkWriter.WritePackedUInt32(itemNetId);
        SendCommandInternal(networkWriter, 0, "CmdAddGunWeaponItem");
    }

    /// <summary>
    /// Builds the same payload shape as CallCmdAddGunWeaponItem, a packed short then a packed uint;
    /// only the hash constant routes it to CmdGetSupportItem instead.
    /// </summary>
    public void CallCmdGetSupportItem(short configItemID, uint itemNetId)
    {
        if (!NetworkClient.active)
        {
            Debug.LogError("Command function CmdGetSupportItem called on server.");
            return;
        }

        if (base.isServer)
        {
            this.CmdGetSupportItem(configItemID, itemNetId);
            return;
        }
        NetworkWriter networkWriter = new NetworkWriter();
        networkWriter.Write((short)0);
        networkWriter.Write((short)5);
        networkWriter.WritePackedUInt32((uint)kCmdCmdGetSupportItem);
        networkWriter.Write(GetComponent<NetworkIdentity>().netId);
        networkWriter.WritePackedUInt32((uint)configItemID);
        networkWriter.WritePackedUInt32(itemNetId);
        SendCommandInternal(networkWriter, 0, "CmdGetSupportItem");
    }

    /// <summary>
    /// Sends a single item net id to CmdDestroyItem.
    /// </summary>
    public void CallCmdDestroyItem(uint itemNetId)
    {
        if (!NetworkClient.active)
        {
            Debug.LogError("Command function CmdDestroyItem called on server.");
            return;
        }

        if (base.isServer)
        {
            this.CmdDestroyItem(itemNetId);
            return;
        }
        NetworkWriter networkWriter = new NetworkWriter();
        networkWriter.Write((short)0);
        networkWriter.Write((short)5);
        networkWriter.WritePackedUInt32((uint)kCmdCmdDestroyItem);
        networkWriter.Write(GetComponent<NetworkIdentity>().netId);
        networkWriter.WritePackedUInt32(itemNetId);
        SendCommandInternal(networkWriter, 0, "CmdDestroyItem");
    }

    /// <summary>
    /// Sends the nitro flag to CmdUseActiveSkill as a plain bool.
    /// </summary>
    public void CallCmdUseActiveSkill(bool isNitro)
    {
        if (!NetworkClient.active)
        {
            Debug.LogError("Command function CmdUseActiveSkill called on server.");
            return;
        }

        if (base.isServer)
        {
            this.CmdUseActiveSkill(isNitro);
            return;
        }
        NetworkWriter networkWriter = new NetworkWriter();
        networkWriter.Write((short)0);
        networkWriter.Write((short)5);
        networkWriter.WritePackedUInt32((uint)kCmdCmdUseActiveSkill);
        networkWriter.Write(GetComponent<NetworkIdentity>().netId);
        networkWriter.Write(isNitro);
        SendCommandInternal(networkWriter, 0, "CmdUseActiveSkill");
    }

    /// <summary>
    /// Takes no arguments, so the payload ends after the netId and the object identity is all
    /// CmdRespawnPlayer receives.
    /// </summary>
    public void CallCmdRespawnPlayer()
    {
        if (!NetworkClient.active)
        {
            Debug.LogError("Command function CmdRespawnPlayer called on server.");
            return;
        }

        if (base.isServer)
        {
            this.CmdRespawnPlayer();
            return;
        }
        NetworkWriter networkWriter = new NetworkWriter();
        networkWriter.Write((short)0);
        networkWriter.Write((short)5);
        networkWriter.WritePackedUInt32((uint)kCmdCmdRespawnPlayer);
        networkWriter.Write(GetComponent<NetworkIdentity>().netId);
        SendCommandInternal(networkWriter, 0, "CmdRespawnPlayer");
    }

    /// <summary>
    /// Takes no arguments; when no client is active every call logs another error, so frequent
    /// callers will repeat the message.
    /// </summary>
    public void CallCmdUpdateHeartBeat()
    {
        if (!NetworkClient.active)
        {
            Debug.LogError("Command function CmdUpdateHeartBeat called on server.");
            return;
        }

        if (base.isServer)
        {
            this.CmdUpdateHeartBeat();
            return;
        }
        NetworkWriter networkWriter = new NetworkWriter();
        networkWriter.Write((short)0);
        networkWriter.Write((short)5);
        networkWriter.WritePackedUInt32((uint)kCmdCmdUpdateHeartBeat);
        networkWriter.Write(GetComponent<NetworkIdentity>().netId);
        SendCommandInternal(networkWriter, 0, "CmdUpdateHeartBeat");
    }

    /// <summary>
    /// Sends an emoticon id; the int is widened to uint the same way as in CallCmdAddItemToList.
    /// </summary>
    public void CallCmdShowEmoticon(int id)
    {
        if (!NetworkClient.active)
        {
            Debug.LogError("Command function CmdShowEmoticon called on server.");
            return;
        }

        if (base.isServer)
        {
            this.CmdShowEmoticon(id);
            return;
        }
        NetworkWriter networkWriter = new NetworkWriter();
        networkWriter.Write((short)0);
        networkWriter.Write((short)5);
        networkWriter.WritePackedUInt32((uint)kCmdCmdShowEmoticon);
        networkWriter.Write(GetComponent<NetworkIdentity>().netId);
        networkWriter.WritePackedUInt32((uint)id);
        SendCommandInternal(networkWriter, 0, "CmdShowEmoticon");
    }

    /// <summary>
    /// Sends a notice type and an id to CmdSendNotification.
    /// </summary>
    public void CallCmdSendNotification(byte _typeNotice, uint _unetID)
    {
        if (!NetworkClient.active)
        {
            Debug.LogError("Command function CmdSendNotification called on server.");
            return;
        }

        if (base.isServer)
        {
            this.CmdSendNotification(_typeNotice, _unetID);
            return;
        }
        NetworkWriter networkWriter = new NetworkWriter();
        networkWriter.Write((short)0);
        networkWriter.Write((short)5);
        networkWriter.WritePackedUInt32((uint)kCmdCmdSendNotification);
        networkWriter.Write(GetComponent<NetworkIdentity>().netId);
        // The byte is widened to uint, so its 0 to 255 range stays small when packed; the reader
        // must narrow it back with a byte cast.
        networkWriter.WritePackedUInt32((uint)_typeNotice);
        networkWriter.WritePackedUInt32(_unetID);
        SendCommandInternal(networkWriter, 0, "CmdSendNotification");
    }

    /// <summary>
    /// Sends jsonData to CmdUpdateSyncData as one string; nothing here parses or checks its
    /// contents.
    /// </summary>
    public void CallCmdUpdateSyncData(string jsonData)
    {
        if (!NetworkClient.active)
        {
            Debug.LogError("Command function CmdUpdateSyncData called on server.");
            return;
        }

        if (base.isServer)
        {
            this.CmdUpdateSyncData(jsonData);
            return;
        }
        NetworkWriter networkWriter = new NetworkWriter();
        networkWriter.Write((short)0);
        networkWriter.Write((short)5);
        networkWriter.WritePackedUInt32((uint)kCmdCmdUpdateSyncData);
        networkWriter.Write(GetComponent<NetworkIdentity>().netId);
        networkWriter.Write(jsonData);
        SendCommandInternal(networkWriter, 0, "CmdUpdateSyncData");
    }


	/// <summary>
	/// Unpacks an RpcUseSpecialSkill message: reads the packed target id and then the bool, and
	/// calls RpcUseSpecialSkill on obj. The cast to PlayerControllerNetwork throws
	/// InvalidCastException if obj is another behaviour type.
	/// </summary>
	protected static void InvokeRpcRpcUseSpecialSkill(NetworkBehaviour obj, NetworkReader reader)
    {
        // Without an active client the Rpc body never runs; the message is logged and ignored.
        if (!NetworkClient.active)
        {
            Debug.LogError("RPC RpcUseSpecialSkill called on server.");
            return;
        }
        ((PlayerControllerNetwork)obj).RpcUseSpecialSkill(reader.ReadPackedUInt32(), reader.ReadBoolean());
    }

    /// <summary>
    /// C# evaluates arguments left to right, so the reads run in the listed order: packed index
    /// narrowed to byte, packed target id, Vector3, rotation through _ReadCompressedRotation_None,
    /// then the bool. This is the order CallRpcFireWeaponItem writes them.
    /// </summary>
    protected static void InvokeRpcRpcFireWeaponItem(NetworkBehaviour obj, NetworkReader reader)
    {
        if (!NetworkClient.active)
        {
            Debug.LogError("RPC RpcFireWeaponItem called on server.");
            return;
        }
        ((PlayerControllerNetwork)obj).RpcFireWeaponItem((byte)reader.ReadPackedUInt32(), reader.ReadPackedUInt32(), reader.ReadVector3(), Unity.GeneratedNetworkCode._ReadCompressedRotation_None(reader), reader.ReadBoolean());
    }

    /// <summary>
    /// Reads the packed HP, narrowed to short, then the last hitter's id, matching
    /// CallRpcSendDamage.
    /// </summary>
    protected static void InvokeRpcRpcSendDamage(NetworkBehaviour obj, NetworkReader reader)
    {
        if (!NetworkClient.active)
        {
            Debug.LogError("RPC RpcSendDamage called on server.");
            return;
        }
        ((PlayerControllerNetwork)obj).RpcSendDamage((short)reader.ReadPackedUInt32(), reader.ReadPackedUInt32());
    }

    /// <summary>
    /// Reads HP and two uint ids; the ids share a type, so only their order separates _lastHitNetId
    /// from _unetIDTakeDamage.
    /// </summary>
    protected static void InvokeRpcRpcSendDamageIdle(NetworkBehaviour obj, NetworkReader reader)
    {
        if (!NetworkClient.active)
        {
            Debug.LogError("RPC RpcSendDamageIdle called on server.");
            return;
        }
        ((PlayerControllerNetwork)obj).RpcSendDamageIdle((short)reader.ReadPackedUInt32(), reader.ReadPackedUInt32(), reader.ReadPackedUInt32());
    }

    /// <summary>
    /// The short cast undoes the widening done in CallRpcUpdateHP: a packed 4294967291 reads back
    /// as -5.
    /// </summary>
    protected static void InvokeRpcRpcUpdateHP(NetworkBehaviour obj, NetworkReader reader)
    {
        if (!NetworkClient.active)
        {
            Debug.LogError("RPC RpcUpdateHP called on server.");
            return;
        }
        ((PlayerControllerNetwork)obj).RpcUpdateHP((short)reader.ReadPackedUInt32());
    }

    /// <summary>
    /// Reads one plain bool and passes it to RpcUpdateGuard.
    /// </summary>
    protected static void InvokeRpcRpcUpdateGuard(NetworkBehaviour obj, NetworkReader reader)
    {
        if (!NetworkClient.active)
        {
            Debug.LogError("RPC RpcUpdateGuard called on server.");
            return;
        }
        ((PlayerControllerNetwork)obj).RpcUpdateGuard(reader.ReadBoolean());
    }

    /// <summary>
    /// Reads damage as short, the blast position, then two floats in the order force and radius,
    /// then the owner id.
    /// </summary>
    protected static void InvokeRpcRpcTakeForceImpact(NetworkBehaviour obj, NetworkReader reader)
    {
        if (!NetworkClient.active)
        {
            Debug.LogError("RPC RpcTakeForceImpact called on server.");
            return;
        }
        ((PlayerControllerNetwork)obj).RpcTakeForceImpact((short)reader.ReadPackedUInt32(), reader.ReadVector3(), reader.ReadSingle(), reader.ReadSingle(), reader.ReadPackedUInt32());
    }

    /// <summary>
    /// Reads the short item id and the item net id for RpcAddGunWeaponItem.
    /// </summary>
    protected static void InvokeRpcRpcAddGunWeaponItem(NetworkBehaviour obj, NetworkReader reader)
    {
        if (!NetworkClient.active)
        {
            Debug.LogError("RPC RpcAddGunWeaponItem called on server.");
            return;
        }
        ((PlayerControllerNetwork)obj).RpcAddGunWeaponItem((short)reader.ReadPackedUInt32(), reader.ReadPackedUInt32());
    }

    /// <summary>
    /// Reads two packed shorts around a packed uint (item id, item net id, current HP), then two
    /// raw floats for high damage and duration.
    /// </summary>
    protected static void InvokeRpcRpcGetSupportItem(NetworkBehaviour obj, NetworkReader reader)
    {
        if (!NetworkClient.active)
        {
            Debug.LogError("RPC RpcGetSupportItem called on server.");
            return;
        }
        ((PlayerControllerNetwork)obj).RpcGetSupportItem((short)reader.ReadPackedUInt32(), reader.ReadPackedUInt32(), (short)reader.ReadPackedUInt32(), reader.ReadSingle(), reader.ReadSingle());
    }

    /// <summary>
    /// Reads the nitro flag for RpcUseActiveSkill.
    /// </summary>
    protected static void InvokeRpcRpcUseActiveSkill(NetworkBehaviour obj, NetworkReader reader)
    {
        if (!NetworkClient.active)
        {
            Debug.LogError("RPC RpcUseActiveSkill called on server.");
            return;
        }
        ((PlayerControllerNetwork)obj).RpcUseActiveSkill(reader.ReadBoolean());
    }

    /// <summary>
    /// Reads the killer id, the assists string, then two packed values narrowed to ushort for the
    /// killer's and the victim's streaks.
    /// </summary>
    protected static void InvokeRpcRpcOnDie(NetworkBehaviour obj, NetworkReader reader)
    {
        if (!NetworkClient.active)
        {
            Debug.LogError("RPC RpcOnDie called on server.");
            return;
        }
        ((PlayerControllerNetwork)obj).RpcOnDie(reader.ReadPackedUInt32(), reader.ReadString(), (ushort)reader.ReadPackedUInt32(), (ushort)reader.ReadPackedUInt32());
    }

    /// <summary>
    /// The int cast reverses the uint widening done by CallRpcShowEmoticon, so negative ids survive
    /// the trip.
    /// </summary>
    protected static void InvokeRpcRpcShowEmoticon(NetworkBehaviour obj, NetworkReader reader)
    {
        if (!NetworkClient.active)
        {
            Debug.LogError("RPC RpcShowEmoticon called on server.");
            return;
        }
        ((PlayerControllerNetwork)obj).RpcShowEmoticon((int)reader.ReadPackedUInt32());
    }

    /// <summary>
    /// Narrows the packed notice type back to byte and reads the id that follows it.
    /// </summary>
    protected static void InvokeRpcRpcSendNotification(NetworkBehaviour obj, NetworkReader reader)
    {
        if (!NetworkClient.active)
        {
            Debug.LogError("RPC RpcSendNotification called on server.");
            return;
        }
        ((PlayerControllerNetwork)obj).RpcSendNotification((byte)reader.ReadPackedUInt32(), reader.ReadPackedUInt32());
    }

    /// <summary>
    /// The message carries no arguments, so only the client check and the cast run before
    /// RpcWinPlayer.
    /// </summary>
    protected static void InvokeRpcRpcWinPlayer(NetworkBehaviour obj, NetworkReader reader)
    {
        if (!NetworkClient.active)
        {
            Debug.LogError("RPC RpcWinPlayer called on server.");
            return;
        }
        ((PlayerControllerNetwork)obj).RpcWinPlayer();
    }

    /// <summary>
    /// Server-side sender for RpcUseSpecialSkill. Unlike the command senders there is no local
    /// shortcut: the Rpc method is never called directly here and runs only through
    /// InvokeRpcRpcUseSpecialSkill.
    /// </summary>
    public void CallRpcUseSpecialSkill(uint _targetId, bool isCritical)
    {
        // With no active server the call logs an error and sends nothing.
        if (!NetworkServer.active)
        {
            Debug.LogError("RPC Function RpcUseSpecialSkill called on client.");
            return;
        }

        NetworkWriter networkWriter = new NetworkWriter();
        networkWriter.Write((short)0);
        // The header value 2 marks the RPC layout, in place of the 5 written by the command
        // senders.
        networkWriter.Write((short)2);
        networkWriter.WritePackedUInt32((uint)kRpcRpcUseSpecialSkill);
        networkWriter.Write(GetComponent<NetworkIdentity>().netId);
        // The target id is written before isCritical, matching the read order in
        // InvokeRpcRpcUseSpecialSkill.
        networkWriter.WritePackedUInt32(_targetId);
        networkWriter.Write(isCritical);
        SendRPCInternal(networkWriter, 0, "RpcUseSpecialSkill");
    }

    /// <summary>
    /// Broadcasts a weapon-item shot: slot index, target id, position, compressed rotation and
    /// critical flag.
    /// </summary>
    public void CallRpcFireWeaponItem(byte idxWeaponItem, uint targetInstanceId, Vector3 pos, CompressedRotation _compressedRotation, bool isCritical)
	{
        if (!NetworkServer.active)
        {
            Debug.LogError("RPC Function RpcFireWeaponItem called on client.");
            return;
        }
		
        NetworkWriter networkWriter = new NetworkWriter();
        networkWriter.Write((short)0);
        networkWriter.Write((short)2);
        networkWriter.WritePackedUInt32((uint)kRpcRpcFireWeaponItem);
        networkWriter.Write(GetComponent<NetworkIdentity>().netId);
        // The byte converts to uint implicitly, so no cast is written; the reader's byte cast
        // restores it.
        networkWriter.WritePackedUInt32(idxWeaponItem);
        networkWriter.WritePackedUInt32(targetInstanceId);
        networkWriter.Write(pos);
        // The rotation goes through the helper in Unity.GeneratedNetworkCode, and the reader must
        // use the paired _ReadCompressedRotation_None so both sides agree on its byte layout.
        Unity.GeneratedNetworkCode._WriteCompressedRotation_None(networkWriter, _compressedRotation);
        networkWriter.Write(isCritical);
        SendRPCInternal(networkWriter, 0, "RpcFireWeaponItem");
    }

    /// <summary>
    /// Sends the current HP and the last hitter's id to RpcSendDamage.
    /// </summary>
    public void CallRpcSendDamage(short _currentHP, uint _lastHitNetId)
    {
        if (!NetworkServer.active)
        {
            Debug.LogError("RPC Function RpcSendDamage called on client.");
            return;
        }

        NetworkWriter networkWriter = new NetworkWriter();
        networkWriter.Write((short)0);
        networkWriter.Write((short)2);
        networkWriter.WritePackedUInt32((uint)kRpcRpcSendDamage);
        networkWriter.Write(GetComponent<NetworkIdentity>().netId);
        // A negative HP sign-extends here exactly as in CallCmdHealHP.
        networkWriter.WritePackedUInt32((uint)_currentHP);
        networkWriter.WritePackedUInt32(_lastHitNetId);
        SendRPCInternal(networkWriter, 0, "RpcSendDamage");
    }

    /// <summary>
    /// Same as CallRpcSendDamage plus a third uint naming the object that took the damage.
    /// </summary>
    public void CallRpcSendDamageIdle(short _currentHP, uint _lastHitNetId, uint _unetIDTakeDamage)
    {
        if (!NetworkServer.active)
        {
            Debug.LogError("RPC Function RpcSendDamageIdle called on client.");
            return;
        }

        NetworkWriter networkWriter = new NetworkWriter();
        networkWriter.Write((short)0);
        networkWriter.Write((short)2);
        networkWriter.WritePackedUInt32((uint)kRpcRpcSendDamageIdle);
        networkWriter.Write(GetComponent<NetworkIdentity>().netId);
        networkWriter.WritePackedUInt32((uint)_currentHP);
        networkWriter.WritePackedUInt32(_lastHitNetId);
        networkWriter.WritePackedUInt32(_unetIDTakeDamage);
        SendRPCInternal(networkWriter, 0, "RpcSendDamageIdle");
    }

    /// <summary>
    /// Sends a new HP value to RpcUpdateHP.
    /// </summary>
    public void CallRpcUpdateHP(short _hp)
    {
        if (!NetworkServer.active)
        {
            Debug.LogError("RPC Function RpcUpdateHP called on client.");
            return;
        }

        NetworkWriter networkWriter = new NetworkWriter();
        networkWriter.Write((short)0);
        networkWriter.Write((short)2);
        networkWriter.WritePackedUInt32((uint)kRpcRpcUpdateHP);
        networkWriter.Write(GetComponent<NetworkIdentity>().netId);
        networkWriter.WritePackedUInt32((uint)_hp);
        SendRPCInternal(networkWriter, 0, "RpcUpdateHP");
    }

    /// <summary>
    /// Mirrors CallCmdUpdateGuard on the RPC side, with the flag written as a plain bool.
    /// </summary>
    public void CallRpcUpdateGuard(bool activeGuard)
    {
        if (!NetworkServer.active)
        {
            Debug.LogError("RPC Function RpcUpdateGuard called on client.");
            return;
        }

        NetworkWriter networkWriter = new NetworkWriter();
        networkWriter.Write((short)0);
        networkWriter.Write((short)2);
        networkWriter.WritePackedUInt32((uint)kRpcRpcUpdateGuard);
        networkWriter.Write(GetComponent<NetworkIdentity>().netId);
        networkWriter.Write(activeGuard);
        SendRPCInternal(networkWriter, 0, "RpcUpdateGuard");
    }

    /// <summary>
    /// Same field order as CallCmdTakeForceImpact; only the header value and the hash differ, and
    /// the float parameter is named force here rather than powerImpact.
    /// </summary>
    public void CallRpcTakeForceImpact(short damage, Vector3 posExplosion, float force, float radiusImpact, uint ownerId)
    {
        if (!NetworkServer.active)
        {
            Debug.LogError("RPC Function RpcTakeForceImpact called on client.");
            return;
        }

        NetworkWriter networkWriter = new NetworkWriter();
        networkWriter.Write((short)0);
        networkWriter.Write((short)2);
        networkWriter.WritePackedUInt32((uint)kRpcRpcTakeForceImpact);
        networkWriter.Write(GetComponent<NetworkIdentity>().netId);
        networkWriter.WritePackedUInt32((uint)damage);
        networkWriter.Write(posExplosion);
        networkWriter.Write(force);
        networkWriter.Write(radiusImpact);
        networkWriter.WritePackedUInt32(ownerId);
        SendRPCInternal(networkWriter, 0, "RpcTakeForceImpact");
    }

    /// <summary>
    /// Sends the short item id and the item net id to RpcAddGunWeaponItem.
    /// </summary>
    public void CallRpcAddGunWeaponItem(short id, uint itemNetId)
	{
        if (!NetworkServer.active)
        {
            Debug.LogError("RPC Function RpcAddGunWeaponItem called on client.");
            return;
        }

        NetworkWriter networkWriter = new NetworkWriter();
        networkWriter.Write((short)0);
        networkWriter.Write((short)2);
        networkWriter.WritePackedUInt32((uint)kRpcRpcAddGunWeaponItem);
        networkWriter.Write(GetComponent<NetworkIdentity>().netId);
        networkWriter.WritePackedUInt32((uint)id);
        networkWriter.WritePackedUInt32(itemNetId);
        SendRPCInternal(networkWriter, 0, "RpcAddGunWeaponItem");
    }

    /// <summary>
    /// Sends the support item result: three packed values followed by two raw four-byte floats.
    /// </summary>
    public void CallRpcGetSupportItem(short itemId, uint itemNetId, short _currentHP, float _highDamage, float _duration)
    {
        if (!NetworkServer.active)
        {
            Debug.LogError("RPC Function RpcGetSupportItem called on client.");
            return;
        }

        NetworkWriter networkWriter = new NetworkWriter();
        networkWriter.Write((short)0);
        networkWriter.Write((short)2);
        networkWriter.WritePackedUInt32((uint)kRpcRpcGetSupportItem);
        networkWriter.Write(GetComponent<NetworkIdentity>().netId);
        networkWriter.WritePackedUInt32((uint)itemId);
        networkWriter.WritePackedUInt32(itemNetId);
        // _currentHP goes between the item net id and the floats, which is where
        // InvokeRpcRpcGetSupportItem expects its second short.
        networkWriter.WritePackedUInt32((uint)_currentHP);
        networkWriter.Write(_highDamage);
        networkWriter.Write(_duration);
        SendRPCInternal(networkWriter, 0, "RpcGetSupportItem");
    }

    /// <summary>
    /// Sends the nitro flag to RpcUseActiveSkill.
    /// </summary>
    public void CallRpcUseActiveSkill(bool isNitro)
    {
        if (!NetworkServer.active)
        {
            Debug.LogError("RPC Function RpcUseActiveSkill called on client.");
            return;
        }

        NetworkWriter networkWriter = new NetworkWriter();
        networkWriter.Write((short)0);
        networkWriter.Write((short)2);
        networkWriter.WritePackedUInt32((uint)kRpcRpcUseActiveSkill);
        networkWriter.Write(GetComponent<NetworkIdentity>().netId);
        networkWriter.Write(isNitro);
        SendRPCInternal(networkWriter, 0, "RpcUseActiveSkill");
    }

    /// <summary>
    /// Sends a death: killer id, assists string and both kill streaks.
    /// </summary>
    public void CallRpcOnDie(uint killerId, string strAssists, ushort killerKillStreak, ushort victimKillStreak)
    {
        if (!NetworkServer.active)
        {
            Debug.LogError("RPC Function RpcOnDie called on client.");
            return;
        }

        NetworkWriter networkWriter = new NetworkWriter();
        networkWriter.Write((short)0);
        networkWriter.Write((short)2);
        networkWriter.WritePackedUInt32((uint)kRpcRpcOnDie);
        networkWriter.Write(GetComponent<NetworkIdentity>().netId);
        networkWriter.WritePackedUInt32(killerId);
        // The assists string sits between the packed killer id and the streaks, so a reader that
        // skips it would read the streaks from the wrong bytes.
        networkWriter.Write(strAssists);
        // ushort widens to uint implicitly; the parameter type caps each streak at 65535.
        networkWriter.WritePackedUInt32(killerKillStreak);
        networkWriter.WritePackedUInt32(victimKillStreak);
        SendRPCInternal(networkWriter, 0, "RpcOnDie");
    }

    /// <summary>
    /// Sends an emoticon id to RpcShowEmoticon, widened to uint like the command version.
    /// </summary>
    public void CallRpcShowEmoticon(int id)
    {
        if (!NetworkServer.active)
        {
            Debug.LogError("RPC Function RpcShowEmoticon called on client.");
            return;
        }

        NetworkWriter networkWriter = new NetworkWriter();
        networkWriter.Write((short)0);
        networkWriter.Write((short)2);
        networkWriter.WritePackedUInt32((uint)kRpcRpcShowEmoticon);
        networkWriter.Write(GetComponent<NetworkIdentity>().netId);
        networkWriter.WritePackedUInt32((uint)id);
        SendRPCInternal(networkWriter, 0, "RpcShowEmoticon");
    }

    /// <summary>
    /// Sends the notice type and id to RpcSendNotification, the byte packed the same way as in
    /// CallCmdSendNotification.
    /// </summary>
    public void CallRpcSendNotification(byte _typeNotice, uint _unetID)
    {
        if (!NetworkServer.active)
        {
            Debug.LogError("RPC Function RpcSendNotification called on client.");
            return;
        }

        NetworkWriter networkWriter = new NetworkWriter();
        networkWriter.Write((short)0);
        networkWriter.Write((short)2);
        networkWriter.WritePackedUInt32((uint)kRpcRpcSendNotification);
        networkWriter.Write(GetComponent<NetworkIdentity>().netId);
        networkWriter.WritePackedUInt32((uint)_typeNotice);
        networkWriter.WritePackedUInt32(_unetID);
        SendRPCInternal(networkWriter, 0, "RpcSendNotification");
    }

    /// <summary>
    /// Sends only the header, the hash and the netId, since RpcWinPlayer takes no arguments.
    /// </summary>
    public void CallRpcWinPlayer()
    {
        if (!NetworkServer.active)
        {
            Debug.LogError("RPC Function RpcWinPlayer called on client.");
            return;
        }

        NetworkWriter networkWriter = new NetworkWriter();
        networkWriter.Write((short)0);
        networkWriter.Write((short)2);
        networkWriter.WritePackedUInt32((uint)kRpcRpcWinPlayer);
        networkWriter.Write(GetComponent<NetworkIdentity>().netId);
        SendRPCInternal(networkWriter, 0, "RpcWinPlayer");
    }

	/// <summary>
	/// Overrides the send interval with 0.05 seconds, one send per 50 ms or at most 20 per second.
	/// </summary>
	public override float GetNetworkSendInterval () {
		return 0.05f;
	}
}
