// Stand-in for the SmartFox 2X client library's SFSObject and SFSArray (Sfs2X.Entities.Data): real typed
// containers. Values keep their .NET type (bool, byte, short, int, long, float, double, string, typed
// arrays, SFSObject, SFSArray, null). A missing key reads as the type's default; a number stored with
// another width is converted; any other type mismatch throws InvalidCastException.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;

namespace Sfs2X.Entities.Data
{
    public interface ISFSObject
    {
        bool ContainsKey(string key);
        bool IsNull(string key);
        string[] GetKeys();
        int Size();
        void RemoveElement(string key);
        object GetValue(string key);
        string GetDump();

        bool GetBool(string key);
        byte GetByte(string key);
        short GetShort(string key);
        int GetInt(string key);
        long GetLong(string key);
        float GetFloat(string key);
        double GetDouble(string key);
        string GetUtfString(string key);
        bool[] GetBoolArray(string key);
        byte[] GetByteArray(string key);
        short[] GetShortArray(string key);
        int[] GetIntArray(string key);
        long[] GetLongArray(string key);
        float[] GetFloatArray(string key);
        double[] GetDoubleArray(string key);
        string[] GetUtfStringArray(string key);
        ISFSObject GetSFSObject(string key);
        ISFSArray GetSFSArray(string key);

        void PutNull(string key);
        void PutBool(string key, bool val);
        void PutByte(string key, byte val);
        void PutShort(string key, short val);
        void PutInt(string key, int val);
        void PutLong(string key, long val);
        void PutFloat(string key, float val);
        void PutDouble(string key, double val);
        void PutUtfString(string key, string val);
        void PutBoolArray(string key, bool[] val);
        void PutByteArray(string key, byte[] val);
        void PutShortArray(string key, short[] val);
        void PutIntArray(string key, int[] val);
        void PutLongArray(string key, long[] val);
        void PutFloatArray(string key, float[] val);
        void PutDoubleArray(string key, double[] val);
        void PutUtfStringArray(string key, string[] val);
        void PutSFSObject(string key, ISFSObject val);
        void PutSFSArray(string key, ISFSArray val);
    }

    public interface ISFSArray
    {
        int Size();
        int Count { get; }
        bool IsNull(int index);
        bool Contains(object obj);
        object GetElementAt(int index);
        void RemoveElementAt(int index);
        string GetDump();

        bool GetBool(int index);
        byte GetByte(int index);
        short GetShort(int index);
        int GetInt(int index);
        long GetLong(int index);
        float GetFloat(int index);
        double GetDouble(int index);
        string GetUtfString(int index);
        bool[] GetBoolArray(int index);
        byte[] GetByteArray(int index);
        short[] GetShortArray(int index);
        int[] GetIntArray(int index);
        long[] GetLongArray(int index);
        float[] GetFloatArray(int index);
        double[] GetDoubleArray(int index);
        string[] GetUtfStringArray(int index);
        ISFSObject GetSFSObject(int index);
        ISFSArray GetSFSArray(int index);

        void AddNull();
        void AddBool(bool val);
        void AddByte(byte val);
        void AddShort(short val);
        void AddInt(int val);
        void AddLong(long val);
        void AddFloat(float val);
        void AddDouble(double val);
        void AddUtfString(string val);
        void AddBoolArray(bool[] val);
        void AddByteArray(byte[] val);
        void AddShortArray(short[] val);
        void AddIntArray(int[] val);
        void AddLongArray(long[] val);
        void AddFloatArray(float[] val);
        void AddDoubleArray(double[] val);
        void AddUtfStringArray(string[] val);
        void AddSFSObject(ISFSObject val);
        void AddSFSArray(ISFSArray val);
    }

    /// <summary>Reading, copying and dumping of the values the two containers hold.</summary>
    internal static class SFSValue
    {
        public static T As<T>(object v, string where)
        {
            if (v == null) return default(T);
            if (v is T t) return t;
            if (IsNumber(v) && IsNumber(default(T)))
                return (T)Convert.ChangeType(v, typeof(T), CultureInfo.InvariantCulture);
            throw new InvalidCastException("SFS value " + where + " is " + TypeName(v) + ", not " + typeof(T).Name);
        }

        static bool IsNumber(object v)
        {
            return v is byte || v is short || v is int || v is long || v is float || v is double;
        }

        /// <summary>A deep copy, as a value sent over the wire arrives at the other side.</summary>
        public static object Copy(object v)
        {
            if (v is SFSObject o) return o.Copy();
            if (v is SFSArray a) return a.Copy();
            if (v is Array arr) return arr.Clone();
            return v;
        }

        public static string TypeName(object v)
        {
            if (v == null) return "NULL";
            if (v is ISFSObject) return "SFS_OBJECT";
            if (v is ISFSArray) return "SFS_ARRAY";
            if (v is string) return "UTF_STRING";
            if (v is Array) return v.GetType().GetElementType().Name.ToUpperInvariant() + "_ARRAY";
            return v.GetType().Name.ToUpperInvariant();
        }

        public static void Dump(StringBuilder sb, object v, int indent)
        {
            if (v is SFSObject o) { sb.Append('\n'); o.DumpInto(sb, indent + 1); }
            else if (v is SFSArray a) { sb.Append('\n'); a.DumpInto(sb, indent + 1); }
            else if (v is Array arr)
            {
                var parts = new List<string>();
                foreach (object e in arr) parts.Add(Convert.ToString(e, CultureInfo.InvariantCulture));
                sb.Append('[').Append(string.Join(", ", parts)).Append("]\n");
            }
            else sb.Append(v == null ? "null" : Convert.ToString(v, CultureInfo.InvariantCulture)).Append('\n');
        }
    }

    public class SFSObject : ISFSObject
    {
        readonly Dictionary<string, object> data = new Dictionary<string, object>();
        readonly List<string> order = new List<string>();

        public static SFSObject NewInstance() { return new SFSObject(); }

        object Get(string key) { object v; data.TryGetValue(key, out v); return v; }

        T Get<T>(string key) { return SFSValue.As<T>(Get(key), "'" + key + "'"); }

        void Put(string key, object val)
        {
            if (key == null) throw new ArgumentNullException("key");
            if (!data.ContainsKey(key)) order.Add(key);
            data[key] = val;
        }

        public bool ContainsKey(string key) { return data.ContainsKey(key); }
        public bool IsNull(string key) { return Get(key) == null; }
        public string[] GetKeys() { return order.ToArray(); }
        public int Size() { return data.Count; }
        public void RemoveElement(string key) { if (data.Remove(key)) order.Remove(key); }
        public object GetValue(string key) { return Get(key); }

        public bool GetBool(string key) { return Get<bool>(key); }
        public byte GetByte(string key) { return Get<byte>(key); }
        public short GetShort(string key) { return Get<short>(key); }
        public int GetInt(string key) { return Get<int>(key); }
        public long GetLong(string key) { return Get<long>(key); }
        public float GetFloat(string key) { return Get<float>(key); }
        public double GetDouble(string key) { return Get<double>(key); }
        public string GetUtfString(string key) { return Get<string>(key); }
        public bool[] GetBoolArray(string key) { return Get<bool[]>(key); }
        public byte[] GetByteArray(string key) { return Get<byte[]>(key); }
        public short[] GetShortArray(string key) { return Get<short[]>(key); }
        public int[] GetIntArray(string key) { return Get<int[]>(key); }
        public long[] GetLongArray(string key) { return Get<long[]>(key); }
        public float[] GetFloatArray(string key) { return Get<float[]>(key); }
        public double[] GetDoubleArray(string key) { return Get<double[]>(key); }
        public string[] GetUtfStringArray(string key) { return Get<string[]>(key); }
        public ISFSObject GetSFSObject(string key) { return Get<ISFSObject>(key); }
        public ISFSArray GetSFSArray(string key) { return Get<ISFSArray>(key); }

        public void PutNull(string key) { Put(key, null); }
        public void PutBool(string key, bool val) { Put(key, val); }
        public void PutByte(string key, byte val) { Put(key, val); }
        public void PutShort(string key, short val) { Put(key, val); }
        public void PutInt(string key, int val) { Put(key, val); }
        public void PutLong(string key, long val) { Put(key, val); }
        public void PutFloat(string key, float val) { Put(key, val); }
        public void PutDouble(string key, double val) { Put(key, val); }
        public void PutUtfString(string key, string val) { Put(key, val); }
        public void PutBoolArray(string key, bool[] val) { Put(key, val); }
        public void PutByteArray(string key, byte[] val) { Put(key, val); }
        public void PutShortArray(string key, short[] val) { Put(key, val); }
        public void PutIntArray(string key, int[] val) { Put(key, val); }
        public void PutLongArray(string key, long[] val) { Put(key, val); }
        public void PutFloatArray(string key, float[] val) { Put(key, val); }
        public void PutDoubleArray(string key, double[] val) { Put(key, val); }
        public void PutUtfStringArray(string key, string[] val) { Put(key, val); }
        public void PutSFSObject(string key, ISFSObject val) { Put(key, val); }
        public void PutSFSArray(string key, ISFSArray val) { Put(key, val); }

        /// <summary>Puts a value of any type the container holds (used by the stand-in server's reply loader).</summary>
        internal void PutValue(string key, object val) { Put(key, val); }

        internal SFSObject Copy()
        {
            var c = new SFSObject();
            foreach (string k in order) c.Put(k, SFSValue.Copy(data[k]));
            return c;
        }

        public string GetDump()
        {
            var sb = new StringBuilder();
            DumpInto(sb, 0);
            return sb.ToString();
        }

        internal void DumpInto(StringBuilder sb, int indent)
        {
            foreach (string k in order)
            {
                object v = data[k];
                sb.Append(' ', indent * 4).Append('(').Append(SFSValue.TypeName(v).ToLowerInvariant()).Append(") ").Append(k).Append(": ");
                SFSValue.Dump(sb, v, indent);
            }
        }

        public override string ToString() { return "[SFSObject, size: " + Size() + "]"; }
    }

    public class SFSArray : ISFSArray
    {
        readonly List<object> data = new List<object>();

        public static SFSArray NewInstance() { return new SFSArray(); }

        T Get<T>(int index) { return SFSValue.As<T>(data[index], "at " + index); }

        public int Size() { return data.Count; }
        public int Count { get { return data.Count; } }
        public bool IsNull(int index) { return data[index] == null; }
        public bool Contains(object obj) { return data.Contains(obj); }
        public object GetElementAt(int index) { return data[index]; }
        public void RemoveElementAt(int index) { data.RemoveAt(index); }

        public bool GetBool(int index) { return Get<bool>(index); }
        public byte GetByte(int index) { return Get<byte>(index); }
        public short GetShort(int index) { return Get<short>(index); }
        public int GetInt(int index) { return Get<int>(index); }
        public long GetLong(int index) { return Get<long>(index); }
        public float GetFloat(int index) { return Get<float>(index); }
        public double GetDouble(int index) { return Get<double>(index); }
        public string GetUtfString(int index) { return Get<string>(index); }
        public bool[] GetBoolArray(int index) { return Get<bool[]>(index); }
        public byte[] GetByteArray(int index) { return Get<byte[]>(index); }
        public short[] GetShortArray(int index) { return Get<short[]>(index); }
        public int[] GetIntArray(int index) { return Get<int[]>(index); }
        public long[] GetLongArray(int index) { return Get<long[]>(index); }
        public float[] GetFloatArray(int index) { return Get<float[]>(index); }
        public double[] GetDoubleArray(int index) { return Get<double[]>(index); }
        public string[] GetUtfStringArray(int index) { return Get<string[]>(index); }
        public ISFSObject GetSFSObject(int index) { return Get<ISFSObject>(index); }
        public ISFSArray GetSFSArray(int index) { return Get<ISFSArray>(index); }

        public void AddNull() { data.Add(null); }
        public void AddBool(bool val) { data.Add(val); }
        public void AddByte(byte val) { data.Add(val); }
        public void AddShort(short val) { data.Add(val); }
        public void AddInt(int val) { data.Add(val); }
        public void AddLong(long val) { data.Add(val); }
        public void AddFloat(float val) { data.Add(val); }
        public void AddDouble(double val) { data.Add(val); }
        public void AddUtfString(string val) { data.Add(val); }
        public void AddBoolArray(bool[] val) { data.Add(val); }
        public void AddByteArray(byte[] val) { data.Add(val); }
        public void AddShortArray(short[] val) { data.Add(val); }
        public void AddIntArray(int[] val) { data.Add(val); }
        public void AddLongArray(long[] val) { data.Add(val); }
        public void AddFloatArray(float[] val) { data.Add(val); }
        public void AddDoubleArray(double[] val) { data.Add(val); }
        public void AddUtfStringArray(string[] val) { data.Add(val); }
        public void AddSFSObject(ISFSObject val) { data.Add(val); }
        public void AddSFSArray(ISFSArray val) { data.Add(val); }

        /// <summary>Adds a value of any type the container holds (used by the stand-in server's reply loader).</summary>
        internal void AddValue(object val) { data.Add(val); }

        internal SFSArray Copy()
        {
            var c = new SFSArray();
            foreach (object v in data) c.data.Add(SFSValue.Copy(v));
            return c;
        }

        public string GetDump()
        {
            var sb = new StringBuilder();
            DumpInto(sb, 0);
            return sb.ToString();
        }

        internal void DumpInto(StringBuilder sb, int indent)
        {
            for (int i = 0; i < data.Count; i++)
            {
                sb.Append(' ', indent * 4).Append('(').Append(SFSValue.TypeName(data[i]).ToLowerInvariant()).Append(") ").Append(i).Append(": ");
                SFSValue.Dump(sb, data[i], indent);
            }
        }

        public override string ToString() { return "[SFSArray, size: " + Size() + "]"; }
    }
}
