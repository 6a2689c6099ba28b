/*
 * Wraps AssetBundleManager. On start the singleton points it at hostAsset, adding version as a
 * subfolder when set, and loads the bundle manifest; it then reports readiness through
 * IsInitialized and LoadAssetBundleManifestFailed. Callers run LoadAssetBundleAsync as a coroutine
 * with a DownloadOperation they poll for progress and success, and they receive each loaded asset
 * through a callback. DownloadOperation and AssetObject are plain holders for that progress state
 * and for one named asset.
 */
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.SceneManagement;
using System.Collections;
using AssetBundles;

/// <summary>
/// LoadAssetBundleAsync writes this object and the caller reads it while the coroutine runs;
/// progress rises from 0 to 1.
/// </summary>
public class DownloadOperation {
    public bool isDone, success;
    public float progress;

    public DownloadOperation() {
        isDone = false;
        success = false;
        progress = 0;
    }
}

public class AssetObject {
    public string name;
    public Object assetFile;

    public AssetObject(string _name, Object _assetFile) {
        name = _name;
        assetFile = _assetFile;
    }
}

public class OverloadAssetBundle : ManualSingletonMono<OverloadAssetBundle> {
    public string hostAsset = "http://203.0.113.6/overload/AssetBundles";
    public string version = "1.05";

    private bool isInitialized = false;
    private bool loadAssetBundleManifestFailed = false;

    public ServerAssetType serverType;

    IEnumerator Start(){
        yield return StartCoroutine(Initialize());
    }

    public bool IsInitialized{
        get { return isInitialized; }
    }

    public bool LoadAssetBundleManifestFailed
    {
        get { return loadAssetBundleManifestFailed; }
    }

    // Initialize the downloading url and AssetBundleManifest object.
    protected IEnumerator Initialize() {
        // Don't destroy this gameObject as we depend on it to run the loading script.
        DontDestroyOnLoad(gameObject);

        InitializeSourceURL();

        // Initialize AssetBundleManifest which loads the AssetBundleManifest object.
        var request = AssetBundleManager.Initialize();
        if (request != null){
            yield return StartCoroutine(request);
        }

        // Stays false when Initialize returned no request, so only a download error counts as
        // failure. isInitialized is set either way, so callers need to check both properties.
        loadAssetBundleManifestFailed = request != null && request.IsDownloadingError;
        isInitialized = true;
    }

    void InitializeSourceURL(){
        if (string.IsNullOrEmpty(version)){
            AssetBundleManager.SetSourceAssetBundleURL(hostAsset);
        }
        else{
            // With the default fields the source URL becomes hostAsset followed by "/1.05".
            AssetBundleManager.SetSourceAssetBundleURL(hostAsset + "/" + version);
        }
    }

    public IEnumerator LoadAssetBundleAsync(DownloadOperation downloadop, string assetBundleName, string assetName, System.Action<AssetObject> callback) {
        float startTime = Time.realtimeSinceStartup;

        // Load asset from assetBundle.
        AssetBundleLoadAssetOperation request = AssetBundleManager.LoadAssetAsync(assetBundleName, assetName, typeof(Object));

        // Polls every 0.05 s of scaled time and copies AssetBundleManager.downloadingProgress into
        // downloadop.
        while (!request.IsDone()) {
            yield return new WaitForSeconds(0.05f);
            downloadop.progress = AssetBundleManager.downloadingProgress;
        }

        if (request == null) {
            downloadop.success = false;
            yield break;
        }

        downloadop.progress = 1;
        yield return null;

        bool loadedAsset = AssetBundleManager.IsAssetBundleDownloaded(assetBundleName);
        if (loadedAsset) {
            string error = string.Empty;
            LoadedAssetBundle bundle = AssetBundleManager.GetLoadedAssetBundle(assetBundleName, out error);
            if (error != null) {
                downloadop.success = false;
                yield break;
            }

            // Loads every asset in the bundle, not only assetName, and calls callback once per
            // entry, passing null for a null entry.
            Object[] retAsset = bundle.m_AssetBundle.LoadAllAssets<Object>();
            for (int i = 0; i < retAsset.Length; i++) {
                if (retAsset[i] != null) {
                    callback(new AssetObject(retAsset[i].name, retAsset[i]));
                }
                else {
                    callback(null);
                }
            }
        }

        // Success is also reported when the bundle is not in the downloaded set; in that case
        // callback is never called.
        downloadop.success = true;
    }
}
