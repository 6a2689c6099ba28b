// Loader of the stand-in game server's reply file (a stand-in's settings, not the real server's data).
// The file is JSON (comments and trailing commas allowed):
//
//   {
//     "userVariables": { "LEVEL": 1 },            // user variables every user gets at login (besides NICK_NAME = name)
//     "$SG": {                                    // "$SG" replies, keyed by request type number or name
//       "LOGIN_VIA_GUESS": { "error": 0, "body": [ "Guest1", { "UnetID": 7, "LOGIN_AT:long": 1700000000000 } ] },
//       "12": { "error": 3 }                      // "body" left out: an empty "$D"
//     },
//     "commands": {                               // named commands: the params of the reply
//       "quickPlay": { "code": 0 }
//     }
//   }
//
// Values take their type from JSON: a string is a UTF string, true/false a bool, null a null, a whole number
// an int (a long when it does not fit), another number a double, an object an SFSObject, an array an
// SFSArray. A key "name:type" gives the type itself, type one of bool, byte, short, int, long, float,
// double, utfString, boolArray, byteArray, shortArray, intArray, longArray, floatArray, doubleArray,
// utfStringArray (e.g. "slot:byte": 1, "ids:intArray": [1, 2]); in an array, { ":type": value } does the same.
// A name key under "$SG" is resolved by GameServer.RequestTypeResolver when a request comes.
using System;
using System.Collections.Generic;
using System.Linq;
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

        public static void Load(GameServer server, string json)
        {
            var options = new JsonDocumentOptions { CommentHandling = JsonCommentHandling.Skip, AllowTrailingCommas = true };
            using (JsonDocument doc = JsonDocument.Parse(json, options))
            {
                foreach (JsonProperty section in doc.RootElement.EnumerateObject())
                {
                    switch (section.Name)
                    {
                        case "$SG":
                            foreach (JsonProperty e in section.Value.EnumerateObject())
                            {
                                JsonElement error, body;
                                int code = e.Value.TryGetProperty("error", out error) ? error.GetInt32() : 0;
                                SFSArray array = e.Value.TryGetProperty("body", out body) ? ToArray(body) : new SFSArray();
                                server.SetReply(e.Name, array, code);
                            }
                            break;
                        case "commands":
                            foreach (JsonProperty e in section.Value.EnumerateObject()) server.SetReply(e.Name, (ISFSObject)ToObject(e.Value));
                            break;
                        case "userVariables":
                            SFSObject vars = ToObject(section.Value);
                            Func<string, IDictionary<string, object>> before = server.LoginVariables;
                            server.LoginVariables = name =>
                            {
                                var all = new Dictionary<string, object>(before == null ? new Dictionary<string, object>() : before(name));
                                foreach (string key in vars.GetKeys()) all[key] = vars.GetValue(key);
                                return all;
                            };
                            break;
                        default:
                            throw new FormatException("Reply file: unknown section '" + section.Name + "'");
                    }
                }
            }
        }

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
}
