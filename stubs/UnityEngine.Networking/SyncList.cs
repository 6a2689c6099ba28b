// Stand-in for UNet's SyncList<T>, SyncListStruct<T> and SyncListInt/UInt/Float/Bool/String: a list whose changes on
// the server's copy of a spawned object go to the clients as SyncList messages (netId, list hash, operation, index,
// item); a client applies them in HandleMsg and then calls Callback. SyncListStruct's items go by their public fields
// unless the subclass writes its own SerializeItem/DeserializeItem.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine.Networking
{
    internal interface ISyncList
    {
        NetworkBehaviour Owner { get; }
        int Hash { get; }
        void Bind(NetworkBehaviour owner, int hash);
        void HandleMsg(NetworkReader reader);
        void WriteAll(NetworkWriter writer);
        void ReadAll(NetworkReader reader);
    }

    public abstract class SyncList<T> : IList<T>, ISyncList
    {
        public delegate void SyncListChanged(Operation op, int itemIndex);
        public enum Operation { OP_ADD, OP_CLEAR, OP_INSERT, OP_REMOVE, OP_REMOVEAT, OP_SET, OP_DIRTY }

        readonly List<T> items = new List<T>();
        NetworkBehaviour behaviour;
        int cmdHash;

        public SyncListChanged Callback { get; set; }
        public int Count => items.Count;
        public bool IsReadOnly => false;

        public abstract void SerializeItem(NetworkWriter writer, T item);
        public abstract T DeserializeItem(NetworkReader reader);

        public void InitializeBehaviour(NetworkBehaviour beh, int cmdHash) { behaviour = beh; this.cmdHash = cmdHash; }
        NetworkBehaviour ISyncList.Owner => behaviour;
        int ISyncList.Hash => cmdHash;
        void ISyncList.Bind(NetworkBehaviour owner, int hash) => InitializeBehaviour(owner, hash);

        void SendMsg(Operation op, int index, T item)
        {
            // Unlike UNet, this stub returns without logging an error when no behaviour is bound.
            // It also never invokes Callback on the sending side, while UNet invokes it after
            // sending when the behaviour is both server and client (a host).
            if (behaviour == null || !behaviour.isServer) return;
            var w = new NetworkWriter();
            w.StartMessage(MsgType.SyncList);
            w.Write(behaviour.netId);
            w.WritePackedUInt32((uint)cmdHash);
            w.Write((byte)op);
            w.WritePackedUInt32((uint)index);
            SerializeItem(w, item);
            w.FinishMessage();
            NetworkServer.SendToReady(w.ToArray());
        }

        public void HandleMsg(NetworkReader reader)
        {
            var op = (Operation)reader.ReadByte();
            int index = (int)reader.ReadPackedUInt32();
            T item = DeserializeItem(reader);
            switch (op)
            {
                case Operation.OP_ADD: items.Add(item); break;
                case Operation.OP_CLEAR: items.Clear(); break;
                case Operation.OP_INSERT: items.Insert(index, item); break;
                case Operation.OP_REMOVE: items.Remove(item); break;
                case Operation.OP_REMOVEAT: items.RemoveAt(index); break;
                case Operation.OP_SET:
                case Operation.OP_DIRTY: items[index] = item; break;
            }
            Callback?.Invoke(op, index);
        }

        void ISyncList.WriteAll(NetworkWriter writer)
        {
            writer.Write((ushort)items.Count);
            foreach (var item in items) SerializeItem(writer, item);
        }
        void ISyncList.ReadAll(NetworkReader reader)
        {
            items.Clear();
            for (int n = reader.ReadUInt16(); n > 0; n--) items.Add(DeserializeItem(reader));
        }

        public void AddInternal(T item) { items.Add(item); SendMsg(Operation.OP_ADD, items.Count - 1, item); }
        public void Add(T item) => AddInternal(item);
        public void Clear() { items.Clear(); SendMsg(Operation.OP_CLEAR, 0, default(T)); }
        public bool Contains(T item) => items.Contains(item);
        public void CopyTo(T[] array, int index) => items.CopyTo(array, index);
        public int IndexOf(T item) => items.IndexOf(item);
        public void Insert(int index, T item) { items.Insert(index, item); SendMsg(Operation.OP_INSERT, index, item); }
        public bool Remove(T item)
        {
            bool removed = items.Remove(item);
            if (removed) SendMsg(Operation.OP_REMOVE, 0, item);
            return removed;
        }
        public void RemoveAt(int index) { items.RemoveAt(index); SendMsg(Operation.OP_REMOVEAT, index, default(T)); }
        public void Dirty(int index) => SendMsg(Operation.OP_DIRTY, index, items[index]);
        public T this[int i]
        {
            get { return items[i]; }
            set
            {
                bool changed = !EqualityComparer<T>.Default.Equals(items[i], value);
                items[i] = value;
                if (changed) SendMsg(Operation.OP_SET, i, value);
            }
        }
        public IEnumerator<T> GetEnumerator() => items.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => items.GetEnumerator();
    }

    public class SyncListStruct<T> : SyncList<T> where T : struct
    {
        public new ushort Count => (ushort)base.Count;
        public T GetItem(int i) => base[i];
        public override void SerializeItem(NetworkWriter writer, T item) => Wire.Write(writer, typeof(T), item);
        public override T DeserializeItem(NetworkReader reader) => (T)Wire.Read(reader, typeof(T));
    }

    public class SyncListInt : SyncList<int>
    {
        public override void SerializeItem(NetworkWriter writer, int item) => writer.WritePackedUInt32((uint)item);
        public override int DeserializeItem(NetworkReader reader) => (int)reader.ReadPackedUInt32();
        public static void WriteInstance(NetworkWriter writer, SyncListInt items) => ((ISyncList)items).WriteAll(writer);
        public static void ReadReference(NetworkReader reader, SyncListInt syncList) => ((ISyncList)syncList).ReadAll(reader);
    }

    public class SyncListUInt : SyncList<uint>
    {
        public override void SerializeItem(NetworkWriter writer, uint item) => writer.WritePackedUInt32(item);
        public override uint DeserializeItem(NetworkReader reader) => reader.ReadPackedUInt32();
        public static void WriteInstance(NetworkWriter writer, SyncListUInt items) => ((ISyncList)items).WriteAll(writer);
        public static void ReadReference(NetworkReader reader, SyncListUInt syncList) => ((ISyncList)syncList).ReadAll(reader);
    }

    public class SyncListBool : SyncList<bool>
    {
        public override void SerializeItem(NetworkWriter writer, bool item) => writer.Write(item);
        public override bool DeserializeItem(NetworkReader reader) => reader.ReadBoolean();
    }
}
