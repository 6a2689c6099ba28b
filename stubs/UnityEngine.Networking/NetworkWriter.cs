// Stand-in for UNet's NetworkWriter, NetworkReader, NetworkInstanceId and NetworkHash128: a real little-endian byte
// writer and reader with UNet's layout (packed uints of 1-5 bytes, strings as ushort byte count + UTF-8, messages as
// ushort length + short type + payload). Wire (internal) writes and reads any value by its type, for the SyncVars,
// SyncListStructs and messages that have no hand-written serializer (what the weaver would have generated).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text;

namespace UnityEngine.Networking
{
    public struct NetworkInstanceId : IEquatable<NetworkInstanceId>
    {
        readonly uint value;
        public NetworkInstanceId(uint value) { this.value = value; }
        public uint Value => value;
        public bool IsEmpty() => value == 0;
        public static NetworkInstanceId Invalid => new NetworkInstanceId(uint.MaxValue);
        public static NetworkInstanceId Zero => new NetworkInstanceId(0);
        public bool Equals(NetworkInstanceId o) => value == o.value;
        public override bool Equals(object o) => o is NetworkInstanceId n && Equals(n);
        public override int GetHashCode() => (int)value;
        public static bool operator ==(NetworkInstanceId a, NetworkInstanceId b) => a.value == b.value;
        public static bool operator !=(NetworkInstanceId a, NetworkInstanceId b) => a.value != b.value;
        public override string ToString() => value.ToString();
    }

    // A prefab's identity on the wire; the stand-in derives it from the prefab's name (no asset GUIDs exist here).
    public struct NetworkHash128 : IEquatable<NetworkHash128>
    {
        byte[] bytes;

        public static NetworkHash128 FromName(string name)
        {
            using (var md5 = System.Security.Cryptography.MD5.Create())
                return new NetworkHash128 { bytes = md5.ComputeHash(Encoding.UTF8.GetBytes(name ?? "")) };
        }
        public static NetworkHash128 Parse(string text)
        {
            var h = new NetworkHash128 { bytes = new byte[16] };
            for (int i = 0; i < 16 && 2 * i + 1 < text.Length; i++) h.bytes[i] = Convert.ToByte(text.Substring(2 * i, 2), 16);
            return h;
        }
        public bool IsValid() => bytes != null && bytes.Any(b => b != 0);
        public void Reset() { bytes = null; }
        internal byte[] Bytes => bytes ?? new byte[16];
        internal static NetworkHash128 Of(byte[] b) => new NetworkHash128 { bytes = b };
        public bool Equals(NetworkHash128 o) => Bytes.SequenceEqual(o.Bytes);
        public override bool Equals(object o) => o is NetworkHash128 h && Equals(h);
        public override int GetHashCode() => BitConverter.ToInt32(Bytes, 0);
        public override string ToString() => string.Concat(Bytes.Select(b => b.ToString("x2")));
    }

    public class NetworkWriter
    {
        byte[] buf = new byte[64];
        int pos;

        public NetworkWriter() { }
        public NetworkWriter(byte[] buffer) { buf = buffer; }

        public short Position => (short)pos;
        public byte[] ToArray() { var a = new byte[pos]; Array.Copy(buf, a, pos); return a; }
        public byte[] AsArray() => ToArray();
        public void SeekZero() { pos = 0; }

        void Need(int n)
        {
            if (pos + n > buf.Length) Array.Resize(ref buf, Math.Max(buf.Length * 2, pos + n));
        }
        void Put(ulong v, int n)
        {
            Need(n);
            for (int i = 0; i < n; i++) buf[pos++] = (byte)(v >> (8 * i));
        }

        public void Write(byte value) => Put(value, 1);
        public void Write(sbyte value) => Put((byte)value, 1);
        public void Write(char value) => Put((byte)value, 1);
        public void Write(bool value) => Put(value ? 1u : 0u, 1);
        public void Write(short value) => Put((ushort)value, 2);
        public void Write(ushort value) => Put(value, 2);
        public void Write(int value) => Put((uint)value, 4);
        public void Write(uint value) => Put(value, 4);
        public void Write(long value) => Put((ulong)value, 8);
        public void Write(ulong value) => Put(value, 8);
        public void Write(float value) => Write(BitConverter.SingleToInt32Bits(value));
        public void Write(double value) => Write(BitConverter.DoubleToInt64Bits(value));

        public void Write(string value)
        {
            if (value == null) { Write((ushort)0); return; }
            var b = Encoding.UTF8.GetBytes(value);
            if (b.Length >= 32768) throw new IndexOutOfRangeException("Serialize(string) too long: " + value.Length);
            Write((ushort)b.Length);
            Write(b, 0, b.Length);
        }

        public void Write(byte[] buffer, int count) => Write(buffer, 0, count);
        public void Write(byte[] buffer, int offset, int count)
        {
            Need(count);
            Array.Copy(buffer, offset, buf, pos, count);
            pos += count;
        }
        public void WriteBytesAndSize(byte[] buffer, int count)
        {
            if (buffer == null || count == 0) { Write((ushort)0); return; }
            Write((ushort)count);
            Write(buffer, 0, count);
        }
        public void WriteBytesFull(byte[] buffer) => WriteBytesAndSize(buffer, buffer?.Length ?? 0);

        public void WritePackedUInt32(uint value)
        {
            if (value <= 240) Write((byte)value);
            else if (value <= 2287) { Write((byte)((value - 240) / 256 + 241)); Write((byte)((value - 240) % 256)); }
            else if (value <= 67823) { Write((byte)249); Write((byte)((value - 2288) / 256)); Write((byte)((value - 2288) % 256)); }
            else if (value <= 16777215) { Write((byte)250); Put(value, 3); }
            else { Write((byte)251); Put(value, 4); }
        }
        public void WritePackedUInt64(ulong value)
        {
            if (value <= uint.MaxValue && value < 16777216) { WritePackedUInt32((uint)value); return; }
            int n = 4;
            while (n < 8 && value >> (8 * n) != 0) n++;
            Write((byte)(247 + n));
            Put(value, n);
        }

        public void Write(NetworkInstanceId value) => WritePackedUInt32(value.Value);
        public void Write(NetworkHash128 value) => Write(value.Bytes, 0, 16);
        public void Write(Vector2 value) { Write(value.x); Write(value.y); }
        public void Write(Vector3 value) { Write(value.x); Write(value.y); Write(value.z); }
        public void Write(Quaternion value) { Write(value.x); Write(value.y); Write(value.z); Write(value.w); }
        public void Write(Color value) { Write(value.r); Write(value.g); Write(value.b); Write(value.a); }
        public void Write(NetworkIdentity value) => WritePackedUInt32(value == null ? 0 : value.netId.Value);
        public void Write(Transform value) => Write(value == null ? null : value.GetComponent<NetworkIdentity>());
        public void Write(GameObject value) => Write(value == null ? null : value.GetComponent<NetworkIdentity>());
        public void Write(MessageBase msg) => msg.Serialize(this);

        public void StartMessage(short msgType)
        {
            SeekZero();
            Write((short)0);
            Write(msgType);
        }
        public void FinishMessage()
        {
            int len = pos - 4;
            buf[0] = (byte)len;
            buf[1] = (byte)(len >> 8);
        }
    }

    public class NetworkReader
    {
        readonly byte[] buf;
        int pos;
        /// <summary>
        /// Unlike UNet, this reader can be given its own netId lookup: when set, ReadGameObject
        /// resolves ids through it and does not choose between NetworkServer.FindLocalObject and
        /// ClientScene.FindLocalObject.
        /// </summary>
        internal Func<NetworkInstanceId, GameObject> find;  // the receiving side's spawned objects

        public NetworkReader() : this(new byte[0]) { }
        public NetworkReader(byte[] buffer) { buf = buffer ?? new byte[0]; }
        public NetworkReader(NetworkWriter writer) : this(writer.ToArray()) { }

        public uint Position => (uint)pos;
        public int Length => buf.Length;
        public void SeekZero() { pos = 0; }

        ulong Take(int n)
        {
            if (pos + n > buf.Length) throw new IndexOutOfRangeException("NetworkReader: reading past the end (" + pos + "+" + n + " > " + buf.Length + ")");
            ulong v = 0;
            for (int i = 0; i < n; i++) v |= (ulong)buf[pos++] << (8 * i);
            return v;
        }

        public byte ReadByte() => (byte)Take(1);
        public sbyte ReadSByte() => (sbyte)Take(1);
        public char ReadChar() => (char)Take(1);
        public bool ReadBoolean() => Take(1) != 0;
        public short ReadInt16() => (short)Take(2);
        public ushort ReadUInt16() => (ushort)Take(2);
        public int ReadInt32() => (int)Take(4);
        public uint ReadUInt32() => (uint)Take(4);
        public long ReadInt64() => (long)Take(8);
        public ulong ReadUInt64() => Take(8);
        public float ReadSingle() => BitConverter.Int32BitsToSingle(ReadInt32());
        public double ReadDouble() => BitConverter.Int64BitsToDouble(ReadInt64());

        public string ReadString()
        {
            // Unlike UNet, which throws IndexOutOfRangeException when the byte count is 32768 or
            // more, this stub reads any ushort count. Only running past the end of the buffer
            // makes it throw.
            int n = ReadUInt16();
            if (n == 0) return "";
            return Encoding.UTF8.GetString(ReadBytes(n));
        }
        public byte[] ReadBytes(int count)
        {
            if (pos + count > buf.Length) throw new IndexOutOfRangeException("NetworkReader: ReadBytes past the end");
            var a = new byte[count];
            Array.Copy(buf, pos, a, 0, count);
            pos += count;
            return a;
        }
        public byte[] ReadBytesAndSize()
        {
            int n = ReadUInt16();
            return n == 0 ? new byte[0] : ReadBytes(n);
        }

        public uint ReadPackedUInt32()
        {
            byte a0 = ReadByte();
            if (a0 < 241) return a0;
            if (a0 <= 248) return 240 + 256 * (uint)(a0 - 241) + ReadByte();
            if (a0 == 249) { uint hi = ReadByte(); return 2288 + 256 * hi + ReadByte(); }
            if (a0 == 250) return (uint)Take(3);
            if (a0 == 251) return (uint)Take(4);
            throw new IndexOutOfRangeException("ReadPackedUInt32() failure: " + a0);
        }
        public ulong ReadPackedUInt64()
        {
            byte a0 = buf[pos];
            if (a0 <= 250) return ReadPackedUInt32();
            pos++;
            return Take(a0 - 247);
        }

        public NetworkInstanceId ReadNetworkId() => new NetworkInstanceId(ReadPackedUInt32());
        public NetworkHash128 ReadNetworkHash128() => NetworkHash128.Of(ReadBytes(16));
        public Vector2 ReadVector2() => new Vector2(ReadSingle(), ReadSingle());
        public Vector3 ReadVector3() => new Vector3(ReadSingle(), ReadSingle(), ReadSingle());
        public Quaternion ReadQuaternion() => new Quaternion(ReadSingle(), ReadSingle(), ReadSingle(), ReadSingle());
        public Color ReadColor() => new Color(ReadSingle(), ReadSingle(), ReadSingle(), ReadSingle());

        public GameObject ReadGameObject()
        {
            var id = ReadNetworkId();
            if (id.IsEmpty()) return null;
            var f = find ?? (NetworkServer.active ? (Func<NetworkInstanceId, GameObject>)NetworkServer.FindLocalObject : ClientScene.FindLocalObject);
            return f(id);
        }
        public NetworkIdentity ReadNetworkIdentity() { var g = ReadGameObject(); return g == null ? null : g.GetComponent<NetworkIdentity>(); }
        public Transform ReadTransform() { var g = ReadGameObject(); return g == null ? null : g.transform; }
        public TMsg ReadMessage<TMsg>() where TMsg : MessageBase, new()
        {
            var m = new TMsg();
            m.Deserialize(this);
            return m;
        }
    }

    // Writes and reads a value by its type (what the weaver generates per type): numbers, strings, the engine's
    // structs, ids, object references (as netIds), enums, arrays and lists, and other types by their public fields.
    internal static class Wire
    {
        static readonly Dictionary<Type, FieldInfo[]> fieldsOf = new Dictionary<Type, FieldInfo[]>();

        internal static FieldInfo[] Fields(Type t)
        {
            lock (fieldsOf)
            {
                if (!fieldsOf.TryGetValue(t, out var fs))
                {
                    var chain = new List<Type>();
                    for (var b = t; b != null && b != typeof(object) && b != typeof(ValueType) && b != typeof(MessageBase); b = b.BaseType) chain.Insert(0, b);
                    fieldsOf[t] = fs = chain.SelectMany(b => b.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.DeclaredOnly)
                        .Where(f => !f.IsInitOnly && !f.IsDefined(typeof(NonSerializedAttribute), false)).OrderBy(f => f.MetadataToken)).ToArray();
                }
                return fs;
            }
        }

        internal static void Write(NetworkWriter w, Type t, object v)
        {
            if (t.IsEnum) { w.WritePackedUInt64((ulong)Convert.ToInt64(v)); return; }
            switch (v)
            {
                case bool x: w.Write(x); return;
                case byte x: w.WritePackedUInt32(x); return;
                case sbyte x: w.WritePackedUInt32((uint)x); return;
                case short x: w.WritePackedUInt32((uint)x); return;
                case ushort x: w.WritePackedUInt32(x); return;
                case int x: w.WritePackedUInt32((uint)x); return;
                case uint x: w.WritePackedUInt32(x); return;
                case char x: w.WritePackedUInt32(x); return;
                case long x: w.WritePackedUInt64((ulong)x); return;
                case ulong x: w.WritePackedUInt64(x); return;
                case float x: w.Write(x); return;
                case double x: w.Write(x); return;
                case Vector2 x: w.Write(x); return;
                case Vector3 x: w.Write(x); return;
                case Quaternion x: w.Write(x); return;
                case Color x: w.Write(x); return;
                case NetworkInstanceId x: w.Write(x); return;
                case NetworkHash128 x: w.Write(x); return;
            }
            if (t == typeof(string)) { w.Write((string)v); return; }
            if (t == typeof(GameObject)) { w.Write((GameObject)v); return; }
            if (t == typeof(NetworkIdentity)) { w.Write((NetworkIdentity)v); return; }
            if (t == typeof(Transform)) { w.Write((Transform)v); return; }
            if (t.IsArray || t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
            {
                var list = (System.Collections.IList)v;
                var et = t.IsArray ? t.GetElementType() : t.GetGenericArguments()[0];
                w.Write((ushort)(list?.Count ?? 0));
                if (list != null) foreach (var e in list) Write(w, et, e);
                return;
            }
            if (!t.IsValueType)
            {
                w.Write(v != null);
                if (v == null) return;
            }
            foreach (var f in Fields(t)) Write(w, f.FieldType, f.GetValue(v));
        }

        internal static object Read(NetworkReader r, Type t)
        {
            if (t.IsEnum) return Enum.ToObject(t, (long)r.ReadPackedUInt64());
            if (t == typeof(bool)) return r.ReadBoolean();
            if (t == typeof(byte)) return (byte)r.ReadPackedUInt32();
            if (t == typeof(sbyte)) return (sbyte)r.ReadPackedUInt32();
            if (t == typeof(short)) return (short)r.ReadPackedUInt32();
            if (t == typeof(ushort)) return (ushort)r.ReadPackedUInt32();
            if (t == typeof(int)) return (int)r.ReadPackedUInt32();
            if (t == typeof(uint)) return r.ReadPackedUInt32();
            if (t == typeof(char)) return (char)r.ReadPackedUInt32();
            if (t == typeof(long)) return (long)r.ReadPackedUInt64();
            if (t == typeof(ulong)) return r.ReadPackedUInt64();
            if (t == typeof(float)) return r.ReadSingle();
            if (t == typeof(double)) return r.ReadDouble();
            if (t == typeof(string)) return r.ReadString();
            if (t == typeof(Vector2)) return r.ReadVector2();
            if (t == typeof(Vector3)) return r.ReadVector3();
            if (t == typeof(Quaternion)) return r.ReadQuaternion();
            if (t == typeof(Color)) return r.ReadColor();
            if (t == typeof(NetworkInstanceId)) return r.ReadNetworkId();
            if (t == typeof(NetworkHash128)) return r.ReadNetworkHash128();
            if (t == typeof(GameObject)) return r.ReadGameObject();
            if (t == typeof(NetworkIdentity)) return r.ReadNetworkIdentity();
            if (t == typeof(Transform)) return r.ReadTransform();
            if (t.IsArray)
            {
                int n = r.ReadUInt16();
                var a = Array.CreateInstance(t.GetElementType(), n);
                for (int i = 0; i < n; i++) a.SetValue(Read(r, t.GetElementType()), i);
                return a;
            }
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
            {
                int n = r.ReadUInt16();
                var l = (System.Collections.IList)Activator.CreateInstance(t);
                for (int i = 0; i < n; i++) l.Add(Read(r, t.GetGenericArguments()[0]));
                return l;
            }
            if (!t.IsValueType && !r.ReadBoolean()) return null;
            object o = t.GetConstructor(Type.EmptyTypes) != null || t.IsValueType ? Activator.CreateInstance(t) : System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(t);
            foreach (var f in Fields(t)) f.SetValue(o, Read(r, f.FieldType));
            return o;
        }
    }
}
