// A plain stand-in of the server-list endpoint, not the real one: an HTTP listener in the same process
// (System.Net.HttpListener, on 127.0.0.1 only) that answers the POST at its url (HttpRequestManager.host + "/", where
// HttpRequestServerList goes) with the JSON that HttpResponseServerList reads: error 0 and data.listServers, the list
// of a file (a JSON array of ServerInfoData: id, name, continentCode, host, port, zone, status, isMatchContinent; //
// comments allowed), read once at the start. Without a file it answers error 2 (maintenance), as a server with no list
// would. It picks no server and checks no version. Anything else is 404. It may share its port with the asset host.
using System;
using System.Net;
using System.Text;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Threading.Tasks;

namespace ServerListStandIn
{
    public sealed class ServerList : IDisposable
    {
        readonly HttpListener listener = new HttpListener();
        readonly byte[] answer;
        readonly string path;

        // Listens on 127.0.0.1 at the port and path of url (e.g. http://127.0.0.1:7070); file may be null.
        public ServerList(string url, string file)
        {
            var list = file == null ? null : JsonNode.Parse(System.IO.File.ReadAllText(file), null,
                new JsonDocumentOptions { CommentHandling = JsonCommentHandling.Skip, AllowTrailingCommas = true }).AsArray();
            answer = Encoding.UTF8.GetBytes(list == null ? "{\"error\":2}"
                : new JsonObject { ["error"] = 0, ["data"] = new JsonObject { ["listServers"] = list } }.ToJsonString());
            var uri = new Uri(url);
            path = uri.AbsolutePath.TrimEnd('/') + "/";
            listener.Prefixes.Add("http://127.0.0.1:" + uri.Port + path);
            listener.Start();
            Task.Run(Serve);
        }

        public void Dispose() => listener.Close();

        async Task Serve()
        {
            while (listener.IsListening)
            {
                HttpListenerContext context;
                try { context = await listener.GetContextAsync(); }
                catch (Exception e) when (e is HttpListenerException || e is ObjectDisposedException || e is InvalidOperationException) { return; }
                try
                {
                    bool list = context.Request.HttpMethod == "POST" && context.Request.Url.AbsolutePath == path;
                    context.Response.StatusCode = list ? 200 : 404;
                    if (list) await context.Response.OutputStream.WriteAsync(answer, 0, answer.Length);
                }
                catch (Exception e) { Console.Error.WriteLine("server list: " + e.Message); }
                finally { context.Response.Close(); }
            }
        }
    }
}
