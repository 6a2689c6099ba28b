// Stand-in for UnityEngine.WWW, WWWForm and JsonUtility. WWW does real HTTP with the framework's HttpClient in the
// background (yield it, or poll isDone); a failed connection sets error, a non-2xx answer sets error to "<code> <reason>".
// JsonUtility hands on to System.Text.Json, limited to the fields Unity serializes.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Reflection;
using System.Text;
using System.Text.Json;
using System.Text.Json.Serialization.Metadata;
using System.Threading;
using System.Threading.Tasks;

namespace UnityEngine
{
    public class WWW : CustomYieldInstruction, IDisposable
    {
        static readonly HttpClient http = new HttpClient { Timeout = TimeSpan.FromSeconds(30) };
        volatile bool done;
        string failure;
        byte[] data = new byte[0];

        public WWW(string url) : this(url, null, null) { }
        public WWW(string url, WWWForm form) : this(url, form?.data, form?.headers) { }
        public WWW(string url, byte[] postData) : this(url, postData, null) { }
        public WWW(string url, byte[] postData, Dictionary<string, string> headers)
        {
            this.url = url;
            Interlocked.Increment(ref Loop.pendingWeb);
            Task.Run(() => Fetch(postData, headers));
        }

        async Task Fetch(byte[] postData, Dictionary<string, string> headers)
        {
            try
            {
                var req = new HttpRequestMessage(postData == null ? HttpMethod.Get : HttpMethod.Post, url);
                if (postData != null) req.Content = new ByteArrayContent(postData);
                foreach (var h in headers ?? new Dictionary<string, string>())
                    if (!req.Headers.TryAddWithoutValidation(h.Key, h.Value)) req.Content?.Headers.TryAddWithoutValidation(h.Key, h.Value);
                using (var resp = await http.SendAsync(req))
                {
                    data = await resp.Content.ReadAsByteArrayAsync();
                    if (!resp.IsSuccessStatusCode) failure = (int)resp.StatusCode + " " + resp.ReasonPhrase;
                }
            }
            catch (Exception e) { failure = e is TaskCanceledException ? "Request timeout" : e.Message; }
            finally { done = true; Interlocked.Decrement(ref Loop.pendingWeb); }
        }

        public string url { get; }
        public bool isDone => done;
        /// <summary>
        /// Only 0 or 1 here, while Unity reports download progress in between.
        /// </summary>
        public float progress => done ? 1 : 0;
        public string error => done ? failure : null;
        public byte[] bytes => done ? data : new byte[0];
        public string text
        {
            get
            {
                var b = bytes;
                int skip = b.Length >= 3 && b[0] == 0xEF && b[1] == 0xBB && b[2] == 0xBF ? 3 : 0;
                return Encoding.UTF8.GetString(b, skip, b.Length - skip);
            }
        }
        /// <summary>
        /// Each read gives a new blank 2x2 texture, whatever was downloaded; Unity decodes the
        /// received image.
        /// </summary>
        public Texture2D texture => new Texture2D(2, 2);
        public override bool keepWaiting => !done;
        /// <summary>
        /// Does nothing here, so a running request still completes; Unity's Dispose aborts it.
        /// </summary>
        public void Dispose() { }
    }

    public class WWWForm
    {
        readonly List<KeyValuePair<string, string>> fields = new List<KeyValuePair<string, string>>();
        readonly List<Tuple<string, byte[], string, string>> files = new List<Tuple<string, byte[], string, string>>();
        readonly string boundary = "----standin" + Guid.NewGuid().ToString("N");

        public void AddField(string fieldName, string value) => fields.Add(new KeyValuePair<string, string>(fieldName, value ?? ""));
        public void AddField(string fieldName, int i) => AddField(fieldName, i.ToString());
        public void AddBinaryData(string fieldName, byte[] contents, string fileName = null, string mimeType = null) =>
            files.Add(Tuple.Create(fieldName, contents ?? new byte[0], fileName ?? fieldName + ".dat", mimeType ?? "application/octet-stream"));

        public Dictionary<string, string> headers => new Dictionary<string, string>
        {
            { "Content-Type", files.Count == 0 ? "application/x-www-form-urlencoded" : "multipart/form-data; boundary=" + boundary }
        };

        public byte[] data
        {
            get
            {
                if (files.Count == 0)
                    return Encoding.UTF8.GetBytes(string.Join("&", fields.Select(f => Uri.EscapeDataString(f.Key) + "=" + Uri.EscapeDataString(f.Value))));
                var body = new List<byte>();
                void Put(string s) => body.AddRange(Encoding.UTF8.GetBytes(s));
                foreach (var f in fields)
                    Put("--" + boundary + "\r\nContent-Disposition: form-data; name=\"" + f.Key + "\"\r\n\r\n" + f.Value + "\r\n");
                foreach (var f in files)
                {
                    Put("--" + boundary + "\r\nContent-Disposition: form-data; name=\"" + f.Item1 + "\"; filename=\"" + f.Item3 + "\"\r\nContent-Type: " + f.Item4 + "\r\n\r\n");
                    body.AddRange(f.Item2);
                    Put("\r\n");
                }
                Put("--" + boundary + "--\r\n");
                return body.ToArray();
            }
        }
    }

    public static class JsonUtility
    {
        static readonly JsonSerializerOptions plain = Options(false), pretty = Options(true);

        static JsonSerializerOptions Options(bool indented)
        {
            var resolver = new DefaultJsonTypeInfoResolver();
            resolver.Modifiers.Add(FieldsOnly);
            return new JsonSerializerOptions { IncludeFields = true, WriteIndented = indented, TypeInfoResolver = resolver };
        }

        // As Unity: public fields (and [SerializeField] ones) only, no properties.
        static void FieldsOnly(JsonTypeInfo info)
        {
            // Dictionaries and collections keep System.Text.Json's own handling, so a Dictionary
            // is written and read here, while Unity skips it.
            if (info.Kind != JsonTypeInfoKind.Object) return;
            for (int i = info.Properties.Count - 1; i >= 0; i--)
                if (!(info.Properties[i].AttributeProvider is FieldInfo f) || f.IsDefined(typeof(NonSerializedAttribute), false)) info.Properties.RemoveAt(i);
            // Only the type's own private fields are found, since GetFields leaves out private
            // fields declared in base classes; Unity also writes a base class's private
            // [SerializeField] fields.
            foreach (var f in info.Type.GetFields(BindingFlags.Instance | BindingFlags.NonPublic).Where(f => f.IsDefined(typeof(SerializeField), true)))
            {
                var p = info.CreateJsonPropertyInfo(f.FieldType, f.Name);
                p.Get = f.GetValue;
                p.Set = f.SetValue;
                info.Properties.Add(p);
            }
        }

        public static string ToJson(object obj) => ToJson(obj, false);
        public static string ToJson(object obj, bool prettyPrint) => obj == null ? "" : JsonSerializer.Serialize(obj, obj.GetType(), prettyPrint ? pretty : plain);
        public static T FromJson<T>(string json) => (T)FromJson(json, typeof(T));
        public static object FromJson(string json, Type type) => string.IsNullOrEmpty(json) ? null : JsonSerializer.Deserialize(json, type, plain);
    }
}
