// Stand-in for the JsonFx serializer bundled with A* (Pathfinding.Serialization.JsonFx): JsonReader and JsonWriter hand
// the work on to System.Text.Json, with public fields and properties as members (as JsonFx does), names matched without
// regard to case, and numbers also read from strings.
using System;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace Pathfinding.Serialization.JsonFx
{
    public static class JsonReader
    {
        internal static readonly JsonSerializerOptions Options = new JsonSerializerOptions
        {
            IncludeFields = true,
            PropertyNameCaseInsensitive = true,
            NumberHandling = JsonNumberHandling.AllowReadingFromString,
        };

        public static T Deserialize<T>(string value) => (T)Deserialize(value, typeof(T));

        public static object Deserialize(string value, Type type) => JsonSerializer.Deserialize(value, type, Options);
    }

    public static class JsonWriter
    {
        public static string Serialize(object data) => JsonSerializer.Serialize(data, data?.GetType() ?? typeof(object), JsonReader.Options);
    }
}
