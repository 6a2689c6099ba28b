// A plain stand-in of the asset-bundle host and of the server-list endpoint beside it, not the real ones: a static HTTP
// host in the same process (System.Net.HttpListener, on 127.0.0.1 only, at the port and path of its url, the start's
// --http). The server list: the POST at its url (HttpRequestManager.host + "/", where HttpRequestServerList goes) gets
// the JSON that HttpResponseServerList reads, error 0 and data.listServers, the list of a file (a JSON array of
// ServerInfoData: id, name, continentCode, host, port, zone, status, isMatchContinent; // comments allowed) read once
// at the start; without a file, error 2 (maintenance), as a server with no list would. It picks no server and checks
// no version. The assets: under <url>/AssetBundles/<version>/<platform>/ (any version and platform; the code asks
// <hostAsset>/1.05/Android/):
//   <platform>                 the manifest: a plain text list of the bundle names
//   skin-bundle-names.txt      the skin bundle's name,   config-bundle-names.txt   the configs bundle's name
//   configs-bundle             the config tables of Resources/Configs/** next to the running assembly, each entry named
//                              like its file (the game routes each table by its name)
//   skins-bundle               a blank image per skin body named in Configs/ConfigSkin.txt (no art exists)
// Bundles are zip archives (the format the engine stand-in's AssetBundle reads), built on each request. Anything
// else is 404.
using System;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net;
using System.Text;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Threading.Tasks;

namespace AssetHostStandIn
{
    public sealed class AssetHost : IDisposable
    {
        const string ConfigsBundle = "configs-bundle", SkinsBundle = "skins-bundle";
        readonly HttpListener listener = new HttpListener();
        readonly string configs, root, prefix;
        readonly byte[] serverList;

        // Listens on 127.0.0.1 at the port and path of url (e.g. http://127.0.0.1:7070); servers: the list's file, or null.
        public AssetHost(string url, string servers = null)
        {
            var uri = new Uri(url);
            var list = servers == null ? null : JsonNode.Parse(System.IO.File.ReadAllText(servers), null,
                new JsonDocumentOptions { CommentHandling = JsonCommentHandling.Skip, AllowTrailingCommas = true }).AsArray();
            serverList = Text(list == null ? "{\"error\":2}"
                : new JsonObject { ["error"] = 0, ["data"] = new JsonObject { ["listServers"] = list } }.ToJsonString());
            configs = Path.Combine(AppContext.BaseDirectory, "Resources", "Configs");
            root = uri.AbsolutePath.TrimEnd('/') + "/";
            prefix = root + "AssetBundles/";
            listener.Prefixes.Add("http://127.0.0.1:" + uri.Port + root);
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
                    var file = context.Request.HttpMethod == "POST" ? (context.Request.Url.AbsolutePath == root ? serverList : null)
                        : File(context.Request.Url.AbsolutePath);
                    context.Response.StatusCode = file == null ? 404 : 200;
                    if (file != null) await context.Response.OutputStream.WriteAsync(file, 0, file.Length);
                }
                catch (Exception e) { Console.Error.WriteLine("asset host: " + e.Message); context.Response.StatusCode = 500; }
                finally { context.Response.Close(); }
            }
        }

        // The bytes at path <prefix><version>/<platform>/<name>, or null.
        byte[] File(string path)
        {
            if (!path.StartsWith(prefix)) return null;
            var parts = path.Substring(prefix.Length).Split('/');
            if (parts.Length != 3 || parts.Any(p => p.Length == 0)) return null;
            string platform = parts[1], name = parts[2];
            if (name == platform) return Text(ConfigsBundle + "\n" + SkinsBundle + "\n");
            switch (name)
            {
                case "config-bundle-names.txt": return Text(ConfigsBundle + "\n");
                case "skin-bundle-names.txt": return Text(SkinsBundle + "\n");
                case ConfigsBundle:
                    return Zip(Directory.Exists(configs)
                        ? Directory.GetFiles(configs, "*.txt", SearchOption.AllDirectories).OrderBy(f => f)
                            .Select(f => (Path.GetFileName(f), System.IO.File.ReadAllBytes(f)))
                        : Enumerable.Empty<(string, byte[])>());
                case SkinsBundle:
                    return Zip(SkinBodies().Select(b => (b + ".png", new byte[0])));
                default: return null;
            }
        }

        // The skinBody column of the skin table.
        string[] SkinBodies()
        {
            var file = Path.Combine(configs, "ConfigSkin.txt");
            if (!System.IO.File.Exists(file)) return new string[0];
            var rows = System.IO.File.ReadAllLines(file).Where(l => l.Trim().Length > 0).Select(l => l.Split('\t')).ToArray();
            int column = Array.IndexOf(rows[0], "skinBody");
            return column < 0 ? new string[0]
                : rows.Skip(1).Where(r => r.Length > column && r[column].Length > 0).Select(r => r[column].Trim()).Distinct().ToArray();
        }

        static byte[] Text(string text) => Encoding.UTF8.GetBytes(text);

        static byte[] Zip(System.Collections.Generic.IEnumerable<(string name, byte[] data)> entries)
        {
            var m = new MemoryStream();
            using (var zip = new ZipArchive(m, ZipArchiveMode.Create, true))
                foreach (var e in entries)
                    using (var s = zip.CreateEntry(e.name).Open())
                        s.Write(e.data, 0, e.data.Length);
            return m.ToArray();
        }
    }
}
