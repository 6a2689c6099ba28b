// Stand-in for the asset-bundle manager the project uses (namespace AssetBundles, with the project's additions
// IsDownloadingError and downloadingProgress). Bundles are downloaded over WWW from the source URL that is set
// (<url>/<platform>/<bundle>; the manifest is the bundle named after the platform). A download that fails (nothing
// answers, or a non-2xx answer) is recorded as that bundle's error, which the callers read. A downloaded bundle is read
// with the engine's AssetBundle.LoadFromMemory (a zip archive of its assets; bytes that are not one are an error too).
// The manifest (the host's plain text list of the bundle names) only has to download: no bundle has dependencies.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace AssetBundles
{
    public class LoadedAssetBundle
    {
        public AssetBundle m_AssetBundle;
        public LoadedAssetBundle(AssetBundle assetBundle) { m_AssetBundle = assetBundle; }
    }

    // Yielded or run as a coroutine: it waits, a frame at a time, until IsDone.
    public abstract class AssetBundleLoadOperation : IEnumerator
    {
        public object Current => null;
        public bool MoveNext() => !IsDone();
        public void Reset() { }
        public abstract bool IsDone();
    }

    // Done when the bundle's download has ended, loaded or failed.
    public class AssetBundleLoadAssetOperation : AssetBundleLoadOperation
    {
        protected readonly string bundleName;
        internal AssetBundleLoadAssetOperation(string bundleName) { this.bundleName = bundleName; }
        public override bool IsDone() => AssetBundleManager.Ended(bundleName);
    }

    public class AssetBundleLoadManifestOperation : AssetBundleLoadAssetOperation
    {
        internal AssetBundleLoadManifestOperation(string manifestName) : base(manifestName) { }
        public bool IsDownloadingError => IsDone() && AssetBundleManager.ErrorOf(bundleName) != null;
    }

    public static class AssetBundleManager
    {
        static readonly Dictionary<string, WWW> downloading = new Dictionary<string, WWW>();
        static readonly Dictionary<string, LoadedAssetBundle> loaded = new Dictionary<string, LoadedAssetBundle>();
        static readonly Dictionary<string, string> errors = new Dictionary<string, string>();

        static AssetBundleManager() { StandIn.Resetting += Clear; }

        static void Clear()
        {
            downloading.Clear();
            loaded.Clear();
            errors.Clear();
            BaseDownloadingURL = "";
        }

        public static string BaseDownloadingURL { get; private set; } = "";

        static string PlatformName => Application.platform == RuntimePlatform.IPhonePlayer ? "iOS" : "Android";

        public static void SetSourceAssetBundleURL(string absolutePath)
        {
            if (!absolutePath.EndsWith("/")) absolutePath += "/";
            BaseDownloadingURL = absolutePath + PlatformName + "/";
        }

        public static AssetBundleLoadManifestOperation Initialize()
        {
            Download(PlatformName);
            return new AssetBundleLoadManifestOperation(PlatformName);
        }

        public static AssetBundleLoadAssetOperation LoadAssetAsync(string assetBundleName, string assetName, Type type)
        {
            Download(assetBundleName);
            return new AssetBundleLoadAssetOperation(assetBundleName);
        }

        // Mean progress of the downloads under way; 1 when none is.
        public static float downloadingProgress
        {
            get
            {
                Poll();
                return downloading.Count == 0 ? 1 : downloading.Values.Average(w => w.progress);
            }
        }

        // The bundle's download has ended: it is loaded, or GetLoadedAssetBundle gives its error.
        public static bool IsAssetBundleDownloaded(string assetBundleName) => Ended(assetBundleName);

        public static LoadedAssetBundle GetLoadedAssetBundle(string assetBundleName, out string error)
        {
            Poll();
            if (errors.TryGetValue(assetBundleName, out error)) return null;
            LoadedAssetBundle bundle;
            loaded.TryGetValue(assetBundleName, out bundle);
            return bundle;
        }

        static void Download(string bundleName)
        {
            Poll();
            if (loaded.ContainsKey(bundleName) || downloading.ContainsKey(bundleName)) return;
            errors.Remove(bundleName);
            downloading[bundleName] = new WWW(BaseDownloadingURL + bundleName);
        }

        // Moves each finished download to the loaded bundles or to the errors.
        static void Poll()
        {
            foreach (var d in downloading.Where(d => d.Value.isDone).ToList())
            {
                downloading.Remove(d.Key);
                if (d.Value.error != null)
                {
                    errors[d.Key] = string.Format("Failed downloading bundle {0} from {1}: {2}", d.Key, d.Value.url, d.Value.error);
                    Debug.LogError(errors[d.Key]);
                }
                else
                {
                    var bundle = d.Key == PlatformName ? new AssetBundle() : AssetBundle.LoadFromMemory(d.Value.bytes);
                    if (bundle == null)
                    {
                        errors[d.Key] = string.Format("Bundle {0} from {1} is not an asset bundle", d.Key, d.Value.url);
                        continue;
                    }
                    bundle.name = d.Key;
                    loaded[d.Key] = new LoadedAssetBundle(bundle);
                    if (d.Key != PlatformName)
                        Debug.Log(string.Format("Loaded bundle {0} from {1}: {2} assets", d.Key, d.Value.url, bundle.LoadAllAssets<UnityEngine.Object>().Length));
                }
            }
        }

        internal static bool Ended(string bundleName)
        {
            Poll();
            return loaded.ContainsKey(bundleName) || errors.ContainsKey(bundleName);
        }

        internal static string ErrorOf(string bundleName)
        {
            Poll();
            string error;
            return errors.TryGetValue(bundleName, out error) ? error : null;
        }
    }
}
