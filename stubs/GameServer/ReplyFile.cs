// Loader of the stand-in game server's reply file (a stand-in's settings, not the real server's data), and the writer and
// reader of its wire's messages in the same typed JSON.
// The file is JSON (comments and trailing commas allowed):
//
//   {
//     "userVariables": { "LEVEL": 1 },            // user variables every user gets at login (besides NICK_NAME = name)
//     "$SG": {                                    // "$SG" replies, keyed by request type number or name
//       "LOGIN_VIA_GUESS": { "error": 0, "body": [ "Guest1", { "UnetID": 7, "LOGIN_AT:long": 1700000000000 } ] },
//       "12": { "error": 3 },                     // "body" left out: an empty "$D"
//       "PURCHASE_CAR": [ { "body": [ 40, 900, "0,1" ] }, { "error": 7 } ]   // a list: used in turn, the last repeating
//     },
//     "commands": {                               // named commands: the params of the reply (or a list of them)
//       "quickPlay": { "code": 0 }
//     },
//     "messages": {                               // pushed messages by SGSFMessageFromServerType name, as "$SG" replies:
//       "REWARD_MATCH": { "body": [ 100, 50 ] }   // the answer to a match report of the battle server (Matches.cs)
//     }
//   }
//
// Each program's start hands the server its own file (GameServer.ProgramReplies), and the server answers each user from
// the file of that user's program. The server's wire writes its messages in this typed JSON too (Write, Read).
//
// Values take their type from JSON: a string is a UTF string, true/false a bool, null a null, a whole number
// an int (a long when it does not fit), another number a double, an object an SFSObject, an array an
// SFSArray. A key "name:type" gives the type itself, type one of bool, byte, short, int, long, float,
// double, utfString, boolArray, byteArray, shortArray, intArray, longArray, floatArray, doubleArray,
// utfStringArray (e.g. "slot:byte": 1, "ids:intArray": [1, 2]); in an array, { ":type": value } does the same.
// A name key under "$SG" is resolved by GameServer.RequestTypeResolver when a request comes.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.Json;
using Sfs2X.Entities.Data;

namespace SmartFoxStandIn
{
    internal static class ReplyFile
    {
        static readonly string[] Types =
        {
            "bool", "byte", "short", "int", "long", "float", "double", "utfString", "boolArray", "byteArray",
            "shortArray", "intArray", "longArray", "floatArray", "doubleArray", "utfStringArray"
        };

        public static void Load(Replies target, string json)
        {
            var options = new JsonDocumentOptions { CommentHandling = JsonCommentHandling.Skip, AllowTrailingCommas = true };
            using (JsonDocument doc = JsonDocument.Parse(json, options))
            {
                foreach (JsonProperty section in doc.RootElement.EnumerateObject())
                {
                    switch (section.Name)
                    {
                        case "$SG":
                        case "messages":
                            foreach (JsonProperty e in section.Value.EnumerateObject())
                                (section.Name == "$SG" ? target.Sg : target.Messages)[e.Name] = new Turns<SgReply>(Each(e.Value).Select(r =>
                                {
                                    JsonElement error, body;
                                    int code = r.TryGetProperty("error", out error) ? error.GetInt32() : 0;
                                    return new SgReply { ErrorCode = code, Body = r.TryGetProperty("body", out body) ? ToArray(body) : new SFSArray() };
                                }));
                            break;
                        case "commands":
                            foreach (JsonProperty e in section.Value.EnumerateObject())
                                target.Commands[e.Name] = new Turns<ISFSObject>(Each(e.Value).Select(r => (ISFSObject)ToObject(r)));
                            break;
                        case "userVariables":
                            SFSObject vars = ToObject(section.Value);
                            foreach (string key in vars.GetKeys()) target.UserVariables.PutValue(key, vars.GetValue(key));
                            break;
                        default:
                            throw new FormatException("Reply file: unknown section '" + section.Name + "'");
                    }
                }
            }
        }

        static IEnumerable<JsonElement> Each(JsonElement e)
        {
            return e.ValueKind == JsonValueKind.Array ? e.EnumerateArray().ToList() : new List<JsonElement> { e };
        }

        #region The wire: a message as one line of typed JSON
        static readonly Dictionary<Type, string> TypeNames = new Dictionary<Type, string>
        {
            { typeof(byte), "byte" }, { typeof(short), "short" }, { typeof(long), "long" }, { typeof(float), "float" },
            { typeof(double), "double" }, { typeof(bool[]), "boolArray" }, { typeof(byte[]), "byteArray" },
            { typeof(short[]), "shortArray" }, { typeof(int[]), "intArray" }, { typeof(long[]), "longArray" },
            { typeof(float[]), "floatArray" }, { typeof(double[]), "doubleArray" }, { typeof(string[]), "utfStringArray" }
        };

        public static string Write(ISFSObject message)
        {
            using (var stream = new MemoryStream())
            {
                using (var w = new Utf8JsonWriter(stream)) Write(w, message);
                return Encoding.UTF8.GetString(stream.ToArray());
            }
        }

        public static SFSObject Read(string line)
        {
            using (JsonDocument doc = JsonDocument.Parse(line)) return ToObject(doc.RootElement);
        }

        /// <summary>":type" for a value whose JSON form would read back as another type, else "".</summary>
        static string Suffix(object v)
        {
            string name;
            return v != null && TypeNames.TryGetValue(v.GetType(), out name) ? ":" + name : "";
        }

        static void Write(Utf8JsonWriter w, object v)
        {
            if (v == null) w.WriteNullValue();
            else if (v is bool) w.WriteBooleanValue((bool)v);
            else if (v is string) w.WriteStringValue((string)v);
            else if (v is float) w.WriteNumberValue((float)v);
            else if (v is double) w.WriteNumberValue((double)v);
            else if (v is ISFSObject)
            {
                var o = (ISFSObject)v;
                w.WriteStartObject();
                foreach (string key in o.GetKeys())
                {
                    w.WritePropertyName(key + Suffix(o.GetValue(key)));
                    Write(w, o.GetValue(key));
                }
                w.WriteEndObject();
            }
            else if (v is ISFSArray)
            {
                var a = (ISFSArray)v;
                w.WriteStartArray();
                for (int i = 0; i < a.Size(); i++)
                {
                    string suffix = Suffix(a.GetElementAt(i));
                    if (suffix.Length > 0)
                    {
                        w.WriteStartObject();
                        w.WritePropertyName(suffix);
                    }
                    Write(w, a.GetElementAt(i));
                    if (suffix.Length > 0) w.WriteEndObject();
                }
                w.WriteEndArray();
            }
            else if (v is Array)
            {
                w.WriteStartArray();
                foreach (object x in (Array)v) Write(w, x);
                w.WriteEndArray();
            }
            else w.WriteNumberValue(Convert.ToInt64(v));
        }
        #endregion

        static SFSObject ToObject(JsonElement e)
        {
            if (e.ValueKind != JsonValueKind.Object) throw new FormatException("Reply file: an object was expected, not " + e);
            var o = new SFSObject();
            foreach (JsonProperty p in e.EnumerateObject())
            {
                int colon = p.Name.LastIndexOf(':');
                string type = colon >= 0 && Types.Contains(p.Name.Substring(colon + 1)) ? p.Name.Substring(colon + 1) : null;
                o.PutValue(type == null ? p.Name : p.Name.Substring(0, colon), Value(p.Value, type));
            }
            return o;
        }

        static SFSArray ToArray(JsonElement e)
        {
            if (e.ValueKind != JsonValueKind.Array) throw new FormatException("Reply file: an array was expected, not " + e);
            var a = new SFSArray();
            foreach (JsonElement item in e.EnumerateArray())
            {
                bool single = item.ValueKind == JsonValueKind.Object && item.EnumerateObject().Count() == 1;
                string name = single ? item.EnumerateObject().First().Name : "";
                if (name.StartsWith(":") && Types.Contains(name.Substring(1)))
                    a.AddValue(Value(item.EnumerateObject().First().Value, name.Substring(1)));
                else
                    a.AddValue(Value(item, null));
            }
            return a;
        }

        static object Value(JsonElement e, string type)
        {
            if (e.ValueKind == JsonValueKind.Null) return null;
            switch (type)
            {
                case null:
                    switch (e.ValueKind)
                    {
                        case JsonValueKind.String: return e.GetString();
                        case JsonValueKind.True: return true;
                        case JsonValueKind.False: return false;
                        case JsonValueKind.Object: return ToObject(e);
                        case JsonValueKind.Array: return ToArray(e);
                        default:
                            int i;
                            long l;
                            if (e.TryGetInt32(out i)) return i;
                            if (e.TryGetInt64(out l)) return l;
                            return e.GetDouble();
                    }
                case "bool": return e.GetBoolean();
                case "byte": return e.GetByte();
                case "short": return e.GetInt16();
                case "int": return e.GetInt32();
                case "long": return e.GetInt64();
                case "float": return e.GetSingle();
                case "double": return e.GetDouble();
                case "utfString": return e.GetString();
                case "boolArray": return e.EnumerateArray().Select(x => x.GetBoolean()).ToArray();
                case "byteArray": return e.EnumerateArray().Select(x => x.GetByte()).ToArray();
                case "shortArray": return e.EnumerateArray().Select(x => x.GetInt16()).ToArray();
                case "intArray": return e.EnumerateArray().Select(x => x.GetInt32()).ToArray();
                case "longArray": return e.EnumerateArray().Select(x => x.GetInt64()).ToArray();
                case "floatArray": return e.EnumerateArray().Select(x => x.GetSingle()).ToArray();
                case "doubleArray": return e.EnumerateArray().Select(x => x.GetDouble()).ToArray();
                default: return e.EnumerateArray().Select(x => x.GetString()).ToArray();
            }
        }
    }

    /// <summary>A reply to a "$SG" request: "$H" [true, ErrorCode, request id, type], "$D" Body.</summary>
    internal sealed class SgReply
    {
        public int ErrorCode;
        public ISFSArray Body;
    }

    /// <summary>Replies handed for one request type or command, used in turn; the last one repeats.</summary>
    internal sealed class Turns<T>
    {
        readonly List<T> items;
        int next;

        public Turns(IEnumerable<T> items) { this.items = items.ToList(); }

        public T Take()
        {
            lock (items) return items[Math.Min(next++, items.Count - 1)];
        }
    }

    /// <summary>What a reply file (or a test) hands the server: "$SG" replies by request type (its number in text, or its
    /// name), named commands' replies, pushed messages by name, and the user variables a user gets at login.</summary>
    internal sealed class Replies
    {
        public readonly Dictionary<string, Turns<SgReply>> Sg = new Dictionary<string, Turns<SgReply>>();
        public readonly Dictionary<string, Turns<SgReply>> Messages = new Dictionary<string, Turns<SgReply>>();
        public readonly Dictionary<string, Turns<ISFSObject>> Commands = new Dictionary<string, Turns<ISFSObject>>();
        public readonly SFSObject UserVariables = new SFSObject();
    }
}
