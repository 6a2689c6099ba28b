// Stand-in for UNet's messages and attributes: MessageBase (Serialize/Deserialize of the public fields by default, as
// the weaver would generate), NetworkMessage, MsgType ids, NetworkError, QosType, NetworkCRC, the HLAPI attributes
// (they mark members; the stand-in reads SyncVar and NetworkSettings), and NetworkSystem's AddPlayerMessage/EmptyMessage.
using System;

namespace UnityEngine.Networking
{
    public delegate void NetworkMessageDelegate(NetworkMessage netMsg);

    public abstract class MessageBase
    {
        public virtual void Deserialize(NetworkReader reader)
        {
            foreach (var f in Wire.Fields(GetType())) f.SetValue(this, Wire.Read(reader, f.FieldType));
        }
        public virtual void Serialize(NetworkWriter writer)
        {
            foreach (var f in Wire.Fields(GetType())) Wire.Write(writer, f.FieldType, f.GetValue(this));
        }
    }

    public class NetworkMessage
    {
        public short msgType;
        public NetworkConnection conn;
        public NetworkReader reader;
        public int channelId;

        public TMsg ReadMessage<TMsg>() where TMsg : MessageBase, new() => reader.ReadMessage<TMsg>();
        public void ReadMessage<TMsg>(TMsg msg) where TMsg : MessageBase => msg.Deserialize(reader);
    }

    public class MsgType
    {
        public const short ObjectDestroy = 1;
        public const short Rpc = 2;
        public const short ObjectSpawn = 3;
        public const short Owner = 4;
        public const short Command = 5;
        public const short UpdateVars = 8;
        public const short SyncList = 9;
        public const short Connect = 32;
        public const short Disconnect = 33;
        public const short Error = 34;
        public const short Ready = 35;
        public const short NotReady = 36;
        public const short AddPlayer = 37;
        public const short RemovePlayer = 38;
        public const short Highest = 47;
    }

    public enum NetworkError
    {
        Ok, WrongHost, WrongConnection, WrongChannel, NoResources, BadMessage, Timeout, MessageToLong, WrongOperation,
        VersionMismatch, CRCMismatch, DNSFailure, UsageError
    }

    public enum QosType
    {
        Unreliable, UnreliableFragmented, UnreliableSequenced, Reliable, ReliableFragmented, ReliableSequenced,
        StateUpdate, ReliableStateUpdate, AllCostDelivery
    }

    public class NetworkCRC
    {
        /// <summary>
        /// Empty in this stub, so nothing is recorded; UNet's RegisterBehaviour stores the
        /// behaviour's name and channel in the table its script CRC check uses.
        /// </summary>
        public static void RegisterBehaviour(string name, int channel) { }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class SyncVarAttribute : Attribute { public string hook; }
    [AttributeUsage(AttributeTargets.Method)] public class CommandAttribute : Attribute { public int channel; }
    [AttributeUsage(AttributeTargets.Method)] public class ClientRpcAttribute : Attribute { public int channel; }
    [AttributeUsage(AttributeTargets.Method)] public class TargetRpcAttribute : Attribute { public int channel; }
    [AttributeUsage(AttributeTargets.Method)] public class ServerAttribute : Attribute { }
    [AttributeUsage(AttributeTargets.Method)] public class ServerCallbackAttribute : Attribute { }
    [AttributeUsage(AttributeTargets.Method)] public class ClientAttribute : Attribute { }
    [AttributeUsage(AttributeTargets.Method)] public class ClientCallbackAttribute : Attribute { }
    [AttributeUsage(AttributeTargets.Class)]
    public class NetworkSettingsAttribute : Attribute
    {
        public int channel = 0;
        public float sendInterval = 0.1f;
    }
}

namespace UnityEngine.Networking.NetworkSystem
{
    public class EmptyMessage : MessageBase
    {
        public override void Deserialize(NetworkReader reader) { }
        public override void Serialize(NetworkWriter writer) { }
    }

    public class AddPlayerMessage : MessageBase
    {
        public short playerControllerId;
        public override void Deserialize(NetworkReader reader) { playerControllerId = (short)reader.ReadUInt16(); }
        /// <summary>
        /// Only the controller id is written and read here; UNet's AddPlayerMessage also carries an
        /// optional extra message (msgSize and msgData) after the id, which this stub neither sends
        /// nor reads.
        /// </summary>
        public override void Serialize(NetworkWriter writer) { writer.Write((ushort)playerControllerId); }
    }
}
