// Stand-in for UNet's NetworkBehaviour: the plumbing the weaver's output calls. Commands, RPCs and SyncList messages
// go by the hash their class registered (RegisterCommandDelegate/RegisterRpcDelegate/RegisterSyncListDelegate) to the
// delegate registered with it, on the copy with the same netId on the other side. SyncVars: without a weaver, the
// default OnSerialize/OnDeserialize work from the [SyncVar] fields (base class first, declaration order, bit i for the
// i-th, as the weaver numbers them); the server sends those whose value changed (or whose dirty bit was set) once a
// frame, and a client calls the field's hook with the new value instead of setting it, as UNet does. A class that
// overrides OnSerialize is sent when its dirty bits are set. SyncList fields that no code bound are bound at spawn.
// As in UNet, every NetworkBehaviour requires a NetworkIdentity on its object.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine.Networking
{
    [RequireComponent(typeof(NetworkIdentity))]
    public class NetworkBehaviour : MonoBehaviour
    {
        public delegate void CmdDelegate(NetworkBehaviour obj, NetworkReader reader);
        internal enum Kind { Command, Rpc, SyncList }

        sealed class Invoker { public Type type; public Kind kind; public CmdDelegate func; }
        static readonly Dictionary<int, Invoker> invokers = new Dictionary<int, Invoker>();

        [NonSerialized] uint m_DirtyBits;
        [NonSerialized] object[] m_Sent;
        [NonSerialized] NetworkIdentity m_Id;
        [field: NonSerialized] protected bool syncVarHookGuard { get; set; }

        NetworkIdentity Id
        {
            get
            {
                if (m_Id == null || m_Id.gameObject != gameObject) m_Id = GetComponent<NetworkIdentity>();
                return m_Id;
            }
        }

        public bool isServer => Id != null && Id.isServer;
        public bool isClient => Id != null && Id.isClient;
        public bool isLocalPlayer => Id != null && Id.isLocalPlayer;
        public bool hasAuthority => Id != null && Id.hasAuthority;
        public bool localPlayerAuthority => Id != null && Id.localPlayerAuthority;
        public NetworkInstanceId netId => Id != null ? Id.netId : default(NetworkInstanceId);
        public NetworkConnection connectionToServer => Id?.connectionToServer;
        public NetworkConnection connectionToClient => Id?.connectionToClient;
        public short playerControllerId => Id != null ? Id.playerControllerId : (short)-1;
        protected uint syncVarDirtyBits => m_DirtyBits;

        public void SetDirtyBit(uint dirtyBit) { m_DirtyBits |= dirtyBit; }
        public void ClearAllDirtyBits() { m_DirtyBits = 0; }

        protected void SetSyncVar<T>(T value, ref T fieldValue, uint dirtyBit)
        {
            if (value == null ? fieldValue == null : value.Equals(fieldValue)) return;
            SetDirtyBit(dirtyBit);
            fieldValue = value;
        }

        protected void SendCommandInternal(NetworkWriter writer, int channelId, string cmdName)
        {
            if (!isLocalPlayer && !hasAuthority)
            {
                Debug.LogWarning("Trying to send command for object without authority.");
                return;
            }
            // The command goes over this object's own connectionToServer; UNet sends it through
            // ClientScene.readyConnection. So here an object whose identity has no server
            // connection takes the error branch below, even while some client is ready.
            var conn = connectionToServer;
            if (conn == null)
            {
                Debug.LogError("Send command attempted with no client running [client=" + conn + "].");
                return;
            }
            writer.FinishMessage();
            conn.SendWriter(writer, channelId);
        }

        protected void SendRPCInternal(NetworkWriter writer, int channelId, string rpcName)
        {
            if (!isServer)
            {
                Debug.LogWarning("ClientRpc call on un-spawned object");
                return;
            }
            writer.FinishMessage();
            // Neither channelId nor this object is passed on: the finished bytes go to
            // NetworkServer.SendToReady. UNet sends them on channelId to the ready clients that
            // observe this object.
            NetworkServer.SendToReady(writer.ToArray());
        }

        protected static void RegisterCommandDelegate(Type invokeClass, int cmdHash, CmdDelegate func) => Register(invokeClass, cmdHash, func, Kind.Command);
        protected static void RegisterRpcDelegate(Type invokeClass, int cmdHash, CmdDelegate func) => Register(invokeClass, cmdHash, func, Kind.Rpc);
        protected static void RegisterSyncListDelegate(Type invokeClass, int cmdHash, CmdDelegate func) => Register(invokeClass, cmdHash, func, Kind.SyncList);

        static void Register(Type type, int hash, CmdDelegate func, Kind kind)
        {
            lock (invokers) if (!invokers.ContainsKey(hash)) invokers[hash] = new Invoker { type = type, kind = kind, func = func };
        }

        // Runs the delegate registered for hash on the behaviour of its class on this object.
        internal static void Invoke(NetworkIdentity id, Kind kind, int hash, NetworkReader reader)
        {
            Invoker inv;
            lock (invokers) invokers.TryGetValue(hash, out inv);
            // GetComponent: a placeholder object (no prefab data) gets the behaviour the message is for.
            var target = inv == null || inv.kind != kind ? null : id.GetComponent(inv.type) as NetworkBehaviour;
            if (kind == Kind.SyncList && target == null)
            {
                var list = id.Behaviours.SelectMany(b => b.Lists()).FirstOrDefault(l => l.Hash == hash);
                if (list != null) { list.HandleMsg(reader); return; }
            }
            if (target == null)
            {
                Debug.LogError("Found no receiver for incoming " + kind + " [" + hash + "] on " + id.name + ", the server and client should have the same NetworkBehaviour instances [netId=" + id.netId + "].");
                return;
            }
            try { inv.func(target, reader); }
            catch (Exception e) { Debug.LogException(e); }
        }

        public virtual void OnStartServer() { }
        public virtual void OnStartClient() { }
        public virtual void OnStartLocalPlayer() { }
        public virtual void OnStartAuthority() { }
        public virtual void OnNetworkDestroy() { }

        public virtual int GetNetworkChannel() => Settings?.channel ?? 0;
        public virtual float GetNetworkSendInterval() => Settings?.sendInterval ?? 0.1f;
        NetworkSettingsAttribute Settings => (NetworkSettingsAttribute)GetType().GetCustomAttributes(typeof(NetworkSettingsAttribute), true).FirstOrDefault();

        #region SyncVars and SyncLists by reflection
        sealed class Layout
        {
            public FieldInfo[] vars, lists;
            public MethodInfo[] hooks;
            public bool custom;
        }
        static readonly Dictionary<Type, Layout> layouts = new Dictionary<Type, Layout>();
        const BindingFlags Declared = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

        static bool IsSyncList(Type t)
        {
            for (; t != null; t = t.BaseType) if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(SyncList<>)) return true;
            return false;
        }

        static MethodInfo Hook(Type type, string name)
        {
            for (var t = type; name != null && t != null && t != typeof(NetworkBehaviour); t = t.BaseType)
            {
                var m = t.GetMethods(Declared).FirstOrDefault(x => x.Name == name && x.GetParameters().Length == 1);
                if (m != null) return m;
            }
            return null;
        }

        Layout Shape
        {
            get
            {
                var type = GetType();
                lock (layouts)
                {
                    if (layouts.TryGetValue(type, out var l)) return l;
                    var chain = new List<Type>();
                    for (var t = type; t != typeof(NetworkBehaviour); t = t.BaseType) chain.Insert(0, t);
                    var fields = chain.SelectMany(t => t.GetFields(Declared).OrderBy(f => f.MetadataToken)).ToList();
                    var vars = fields.Where(f => f.IsDefined(typeof(SyncVarAttribute), true)).ToArray();
                    layouts[type] = l = new Layout
                    {
                        vars = vars,
                        hooks = vars.Select(f => Hook(type, ((SyncVarAttribute)f.GetCustomAttributes(typeof(SyncVarAttribute), true)[0]).hook)).ToArray(),
                        lists = fields.Where(f => IsSyncList(f.FieldType)).ToArray(),
                        custom = type.GetMethod("OnSerialize", new[] { typeof(NetworkWriter), typeof(bool) }).DeclaringType != typeof(NetworkBehaviour),
                    };
                    return l;
                }
            }
        }

        internal IEnumerable<ISyncList> Lists() => Shape.lists.Select(f => f.GetValue(this) as ISyncList).Where(x => x != null);

        internal void BindLists()
        {
            foreach (var f in Shape.lists)
                if (f.GetValue(this) is ISyncList list && list.Owner == null)
                    list.Bind(this, StableHash(f.DeclaringType.Name + "." + f.Name));
        }

        static int StableHash(string s)
        {
            unchecked
            {
                int h = 23;
                foreach (char c in s) h = h * 31 + c;
                return h;
            }
        }

        uint Pending()
        {
            var l = Shape;
            uint mask = m_DirtyBits;
            if (l.custom) return mask;
            for (int i = 0; i < l.vars.Length && i < 32; i++)
                if (m_Sent == null || !Equals(l.vars[i].GetValue(this), m_Sent[i])) mask |= 1u << i;
            return mask & (l.vars.Length >= 32 ? uint.MaxValue : (1u << l.vars.Length) - 1);
        }

        internal bool Changed() => Shape.custom ? m_DirtyBits != 0 : Pending() != 0;

        internal void MarkSent()
        {
            m_Sent = Shape.vars.Select(f => f.GetValue(this)).ToArray();
            m_DirtyBits = 0;
        }
        internal void SentUpdate() { if (!Shape.custom) MarkSent(); else m_DirtyBits = 0; }

        public virtual bool OnSerialize(NetworkWriter writer, bool initialState)
        {
            var l = Shape;
            if (initialState)
            {
                foreach (var f in l.vars) Wire.Write(writer, f.FieldType, f.GetValue(this));
                foreach (var f in l.lists)
                {
                    var list = f.GetValue(this) as ISyncList;
                    writer.Write(list != null);
                    list?.WriteAll(writer);
                }
                return true;
            }
            uint mask = Pending();
            writer.WritePackedUInt32(mask);
            for (int i = 0; i < l.vars.Length; i++)
                if ((mask & (1u << i)) != 0) Wire.Write(writer, l.vars[i].FieldType, l.vars[i].GetValue(this));
            return mask != 0;
        }

        public virtual void OnDeserialize(NetworkReader reader, bool initialState)
        {
            var l = Shape;
            if (initialState)
            {
                foreach (var f in l.vars) f.SetValue(this, Wire.Read(reader, f.FieldType));
                foreach (var f in l.lists)
                    if (reader.ReadBoolean()) (f.GetValue(this) as ISyncList)?.ReadAll(reader);
                return;
            }
            uint mask = reader.ReadPackedUInt32();
            for (int i = 0; i < l.vars.Length; i++)
            {
                if ((mask & (1u << i)) == 0) continue;
                var value = Wire.Read(reader, l.vars[i].FieldType);
                if (l.hooks[i] == null) { l.vars[i].SetValue(this, value); continue; }
                try { l.hooks[i].Invoke(this, new[] { value }); }
                catch (TargetInvocationException e) { Debug.LogException(e.InnerException ?? e); }
            }
        }
        #endregion
    }
}
