/*
 * Tests the login scene's asset download against a local asset host. OpenLogin builds the scene's
 * roots with their components, loads the login scene, runs five seconds of frames and returns the
 * login controller. The constructor and the second half of the first test clear the engine and the
 * static flags and tables of SGConfigManager and SpriteRepository. One test checks the loaded
 * tables when a host answers and the offline message box when none does. The other drives the
 * whole program and retries once a host answers.
 */
using System;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using AssetHostStandIn;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// The login scene's download job: OverloadAssetBundle reads the manifest, ProcessDownloadAsset fetches the name
// lists, then the skin and config bundles; SGConfigManager.LoadAllConfigAsset loads the tables from the bundle.
[Collection("StandIn engine")]
public class AssetDownloadTests : IDisposable
{
    public AssetDownloadTests()
    {
        StandIn.Reset();
        // These statics are cleared by hand next to the engine reset, so each test starts with no
        // tables or bundle loaded.
        SGConfigManager.configLoaded = false;
        SpriteRepository.skinBundleLoaded = false;
        SGConfigManager.configGun = null;
        SGConfigManager.configChipCommon = null;
        SGConfigManager.configString = null;
    }

    public void Dispose() { StandIn.Reset(); }

    static LoginUIController OpenLogin(string hostAsset)
    {
        StandIn.SceneBuilder = scene =>
        {
            StandIn.Root("Managers", typeof(OverloadSFS), typeof(SGConfigManager), typeof(SpriteRepository)).GetComponent<OverloadSFS>().host = "localhost";
            StandIn.Root("UIRoot", typeof(UIManager));
            StandIn.Root("AssetBundleManager", typeof(OverloadAssetBundle)).GetComponent<OverloadAssetBundle>().hostAsset = hostAsset;
            var download = StandIn.Root("LoginUI", typeof(LoginUIController), typeof(ProcessDownloadAsset)).GetComponent<ProcessDownloadAsset>();
            // As in the scene, the download bar sits in its own panel, which the download shows and hides.
            var bar = new GameObject("bar", typeof(RectTransform), typeof(Image));
            bar.transform.SetParent(StandIn.Root("DownloadPanel").transform, false);
            // The bar field is non-public, so reflection sets it to the Image made above.
            typeof(ProcessDownloadAsset).GetField("downloadProgressBar", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(download, bar.GetComponent<Image>());
        };
        StandIn.LoadFirstScene(SceneName.Login);
        // Five seconds of frames give the manifest, name lists and bundles time to download, or
        // the failure time to show.
        StandIn.RunSeconds(5);
        return UnityEngine.Object.FindObjectOfType<LoginUIController>();
    }

    [Fact]
    public void TheTablesLoadFromTheDownloadedBundleOrTheDownloadFails()
    {
        // A free port gives a fresh url; the same url is used again after the host is disposed, so
        // nothing answers then.
        string url = "http://127.0.0.1:" + Play.FreePort();
        using (new AssetHost(url))
        {
            var login = OpenLogin(url + "/AssetBundles");
            Assert.True(SGConfigManager.configLoaded);
            Assert.True(SpriteRepository.skinBundleLoaded);
            Assert.NotNull(SGConfigManager.configGun.GetGunByName("Rocket"));
            Assert.NotNull(SGConfigManager.configChipCommon);
            Assert.NotNull(SGConfigManager.configString);
            // On success the message box stays hidden and the login panel shows.
            Assert.False(UIManager.messageBox.guiControlLocation.activeSelf);
            Assert.True(login.loginPanel.activeSelf);
        }

        // Only the flags are reset here; the tables kept from the first half do not change what
        // the asserts below check.
        StandIn.Reset();
        SGConfigManager.configLoaded = false;
        SpriteRepository.skinBundleLoaded = false;
        var offline = OpenLogin(url);
        Assert.False(SGConfigManager.configLoaded);
        Assert.True(UIManager.messageBox.guiControlLocation.activeSelf);
        // On failure the message box shows OFFLINE on its second button, and the login panel stays
        // hidden.
        Assert.Equal("OFFLINE", UIManager.messageBox.lbButton2.text);
        Assert.False(offline.loginPanel.activeSelf);
    }

    // Retry reloads scene_login, whose asset-bundle manager downloads again (the kept one held the failure).
    [Fact]
    public void RetryDownloadsOnceAnAssetHostAnswers()
    {
        string http = "http://127.0.0.1:" + Play.FreePort();
        // Nothing listens on this port yet, so the program's first download fails and the box
        // offers RETRY.
        Play.Start(null, "--http", http);
        Play.Input("wait 2");
        Assert.Equal("RETRY", Play.Shown("UIRoot/uiMessageBox/lbButton1"));
        using (new AssetHost(http))
            Play.Input("UIMessageBox.OnClickedButton1", "wait 3");
        Assert.True(SGConfigManager.configLoaded);
        Assert.True(UnityEngine.Object.FindObjectOfType<LoginUIController>().loginPanel.activeSelf);
    }
}
