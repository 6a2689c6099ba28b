// Stand-in for UnityEngine.Resources, TextAsset and AssetBundle. A TextAsset is read from the folder Resources/ next to the
// running assembly (<path>.txt, .json or .bytes; missing: null). Other assets are blank placeholders of the asked type,
// one per path: a prefab GameObject (outside the scene) gets the root components StandIn.Assets names for its path
// (and an object inside it, made on its path, those named for "<path>#<child path>"), then StandIn.AssetBuilder has it;
// a ScriptableObject path named there gives an instance of that type. LoadAll answers from StandIn.Assets and the files.
// An AssetBundle's file is a zip archive of its assets: an entry's name without extension is the asset's name; a text
// entry (.txt, .json, .bytes, ...) is a TextAsset of its bytes, an image entry (.png, .jpg) a blank Texture2D; other
// entries are skipped.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;

namespace UnityEngine
{
    public class TextAsset : Object
    {
        readonly byte[] data;
        public TextAsset() : this("") { }
        public TextAsset(string text) { data = System.Text.Encoding.UTF8.GetBytes(text ?? ""); }
        internal TextAsset(byte[] bytes) { data = bytes; }
        public string text
        {
            get
            {
                int skip = data.Length >= 3 && data[0] == 0xEF && data[1] == 0xBB && data[2] == 0xBF ? 3 : 0;
                return System.Text.Encoding.UTF8.GetString(data, skip, data.Length - skip);
            }
        }
        public byte[] bytes => data;
        public override string ToString() => text;
    }

    public static class Resources
    {
        static readonly Dictionary<string, Object> loaded = new Dictionary<string, Object>(StringComparer.OrdinalIgnoreCase);
        internal static readonly string[] textExtensions = { ".txt", ".json", ".bytes", ".csv", ".xml" };
        static string Folder => Path.Combine(AppContext.BaseDirectory, "Resources");

        internal static void Clear() => loaded.Clear();

        public static Object Load(string path) => Load(path, typeof(Object));
        public static T Load<T>(string path) where T : Object => Load(path, typeof(T)) as T;
        public static Object Load(string path, Type type)
        {
            path = path.Trim('/');
            string key = path + "|" + type.FullName;
            if (loaded.TryGetValue(key, out var have) && have) return have;
            Object asset = null;
            if (type == typeof(TextAsset) || type == typeof(Object)) asset = ReadText(path);
            if (asset == null && type != typeof(TextAsset)) asset = Blank(path, type);
            if (asset != null) loaded[key] = asset;
            return asset;
        }

        public static T[] LoadAll<T>(string path) where T : Object => LoadAll(path, typeof(T)).Cast<T>().ToArray();
        public static Object[] LoadAll(string path) => LoadAll(path, typeof(Object));
        public static Object[] LoadAll(string path, Type type)
        {
            string folder = path.Trim('/');
            // A path that names a single asset rather than a folder finds nothing here, since only
            // keys under "path/" and files inside a folder of that name count; Unity's LoadAll
            // returns the assets held in that file.
            string prefix = folder.Length == 0 ? "" : folder + "/";
            var found = new List<Object>();
            foreach (var p in StandIn.Assets.Keys.Where(k => k.StartsWith(prefix, StringComparison.OrdinalIgnoreCase) && !k.Contains('#')).OrderBy(k => k))
            {
                var a = typeof(Component).IsAssignableFrom(type)
                    ? (Load(p, typeof(GameObject)) as GameObject)?.comps.FirstOrDefault(type.IsInstanceOfType)
                    : Load(p, type);
                if (a != null && type.IsInstanceOfType(a)) found.Add(a);
            }
            var dir = Path.Combine(Folder, folder);
            if ((type == typeof(TextAsset) || type == typeof(Object)) && Directory.Exists(dir))
                foreach (var f in Directory.GetFiles(dir, "*", SearchOption.AllDirectories).OrderBy(f => f))
                {
                    var rel = Path.GetRelativePath(Folder, f).Replace('\\', '/');
                    if (textExtensions.Contains(Path.GetExtension(rel))) found.Add(Load(rel.Substring(0, rel.Length - Path.GetExtension(rel).Length), typeof(TextAsset)));
                }
            return found.ToArray();
        }


        static TextAsset ReadText(string path)
        {
            foreach (var ext in textExtensions)
            {
                var file = Path.Combine(Folder, path + ext);
                if (File.Exists(file)) return new TextAsset(File.ReadAllBytes(file)) { name = Path.GetFileName(path) };
            }
            return null;
        }

        static Object Blank(string path, Type type)
        {
            string name = Path.GetFileName(path);
            StandIn.Assets.TryGetValue(path, out var types);
            types = types ?? new Type[0];
            if (types.Length == 1 && typeof(ScriptableObject).IsAssignableFrom(types[0]))
            {
                var so = ScriptableObject.CreateInstance(types[0]);
                so.name = name;
                StandIn.AssetBuilder?.Invoke(path, so);
                return type.IsInstanceOfType(so) ? so : null;
            }
            if (typeof(ScriptableObject).IsAssignableFrom(type))
            {
                if (type.IsAbstract || types.Length > 0) return null;
                var so = ScriptableObject.CreateInstance(type);
                so.name = name;
                return so;
            }
            if (type == typeof(GameObject) || type == typeof(Object) || typeof(Component).IsAssignableFrom(type))
            {
                GameObject prefab = null;
                if (type != typeof(GameObject) && loaded.TryGetValue(path + "|" + typeof(GameObject).FullName, out var p) && p) prefab = (GameObject)p;
                if (prefab == null)
                {
                    var made = prefab = new GameObject(name, typeof(RectTransform)) { placeholder = true, asset = true, named = types.Length > 0 };
                    Engine.Build(() =>
                    {
                        foreach (var t in types) made.AddComponent(t);
                        // An object inside the prefab: StandIn.Assets names its components under "<path>#<child path>".
                        foreach (var part in StandIn.Assets.Where(a => a.Key.StartsWith(path + "#", StringComparison.OrdinalIgnoreCase)).ToList())
                        {
                            var inner = Engine.PlaceholderPath(made.tr, part.Key.Substring(path.Length + 1)).go;
                            foreach (var t in part.Value) inner.AddComponent(t);
                        }
                        StandIn.AssetBuilder?.Invoke(path, made);
                    });
                    loaded[path + "|" + typeof(GameObject).FullName] = prefab;
                }
                return type == typeof(GameObject) || type == typeof(Object) ? prefab : (Object)prefab.GetComponent(type);
            }
            if (type.IsAbstract) return null;
            var o = (Object)Activator.CreateInstance(type, true);
            o.name = name;
            return o;
        }
    }

    public class AssetBundle : Object
    {
        static readonly string[] imageExtensions = { ".png", ".jpg" };
        readonly List<Object> assets = new List<Object>();

        // Null, with an error logged, when the bytes are not a bundle.
        public static AssetBundle LoadFromMemory(byte[] binary)
        {
            var bundle = new AssetBundle();
            try
            {
                using (var zip = new ZipArchive(new MemoryStream(binary), ZipArchiveMode.Read))
                    foreach (var entry in zip.Entries.Where(e => e.Name.Length > 0))
                    {
                        string ext = Path.GetExtension(entry.Name).ToLowerInvariant();
                        Object asset = Resources.textExtensions.Contains(ext) ? new TextAsset(Read(entry))
                            : imageExtensions.Contains(ext) ? new Texture2D() : null;
                        if (asset == null) continue;
                        asset.name = Path.GetFileNameWithoutExtension(entry.Name);
                        bundle.assets.Add(asset);
                    }
            }
            catch (InvalidDataException e)
            {
                Debug.LogError("Not an asset bundle: " + e.Message);
                return null;
            }
            return bundle;
        }

        static byte[] Read(ZipArchiveEntry entry)
        {
            using (var s = entry.Open())
            using (var m = new MemoryStream())
            {
                s.CopyTo(m);
                return m.ToArray();
            }
        }

        public T[] LoadAllAssets<T>() where T : Object => assets.OfType<T>().ToArray();
    }
}
