/*
 * Login-screen downloader for the skin and config asset bundles. Download, which a caller must run
 * as a coroutine, waits for OverloadAssetBundle to initialize and fetches the text files listing
 * each bundle's name. It then loads the first listed skin and config bundles through one shared
 * DownloadOperation, mirrors its progress on the bar and label, and finishes with the auto-login
 * check. Each step whose data is already loaded is skipped, and any failure shows a
 * retry-or-offline dialog and ends the coroutine.
 */
using AssetBundles;
using UnityEngine;
using UnityEngine.UI;
using System.Text.RegularExpressions;
using System.Collections;
using UnityEngine.SceneManagement;

[RequireComponent(typeof(LoginUIController))]
public class ProcessDownloadAsset : MonoBehaviour
{
    [SerializeField]
    private Image downloadProgressBar;
    private LoginUIController loginController;
    [SerializeField]
    private Text lbProgress;

    private DownloadOperation downloadOp = new DownloadOperation();

    private void Awake()
    {
        loginController = GetComponent<LoginUIController>();
    }

    public IEnumerator Download()
    {
        // Polls once per frame until the bundle manager is ready; a failed manifest load ends the
        // flow with the error dialog.
        while (!ManualSingletonMono<OverloadAssetBundle>.Instance.IsInitialized)
            yield return null;
        if (ManualSingletonMono<OverloadAssetBundle>.Instance.LoadAssetBundleManifestFailed)
        {
            ShowErrorDownload();
            yield break;
        }

        string strAllFilesSkin = string.Empty;
        string strAllFilesConfig = string.Empty;
        bool checkFileError = false;

        WWW w = null;
        if (!SpriteRepository.skinBundleLoaded)
        {
            w = new WWW(AssetBundleManager.BaseDownloadingURL + "skin-bundle-names.txt");
            yield return w;
            if (w.error == null)
                strAllFilesSkin = w.text;
            else
                checkFileError = true;
        }
        // The pattern tries \n and \r before \r\n, so Windows line endings leave empty entries
        // between names; only index 0 is used. When the list was not fetched, splitting the empty
        // string gives one empty entry.
        string[] fileNamesSkin = Regex.Split(strAllFilesSkin, "\n|\r|\r\n");
        if (!SGConfigManager.configLoaded)
        {
            w = new WWW(AssetBundleManager.BaseDownloadingURL + "config-bundle-names.txt");
            yield return w;
            if (w.error == null)
                strAllFilesConfig = w.text;
            else
                checkFileError = true;
        }
        string[] fileNamesConfig = Regex.Split(strAllFilesConfig, "\n|\r|\r\n");
        // Errors from both list fetches are checked together, after both have been attempted.
        if (checkFileError)
        {
            ShowErrorDownload();
            yield break;
        }

        downloadProgressBar.transform.parent.gameObject.SetActive(true);
        if (!SpriteRepository.skinBundleLoaded)
        {
            downloadProgressBar.fillAmount = 0f;
            StartCoroutine(SpriteRepository.Instance.LoadSkinAssetBundle(downloadOp, fileNamesSkin[0]));
            while (!downloadOp.isDone)
            {
                downloadProgressBar.fillAmount = downloadOp.progress;
                // The label shows the progress rounded to two places as a percentage: 0.254 rounds
                // to 0.25 and shows 25%.
                lbProgress.text = (System.Math.Round(downloadProgressBar.fillAmount, 2) * 100d) + "%";
                yield return null;
            }
            if (!downloadOp.success)
            {
                ShowErrorDownload();
                yield break;
            }
        }
        if (!SGConfigManager.configLoaded)
        {
            downloadProgressBar.fillAmount = 0f;
            // The same downloadOp instance that carried the skin load now carries the config load.
            StartCoroutine(SGConfigManager.Instance.LoadAllConfigAsset(downloadOp, fileNamesConfig[0], "configs-bundle"));
            while (!downloadOp.isDone)
            {
                downloadProgressBar.fillAmount = downloadOp.progress;
                lbProgress.text = (System.Math.Round(downloadProgressBar.fillAmount, 2) * 100d) + "%";
                yield return null;
            }
            if (!downloadOp.success)
            {
                ShowErrorDownload();
                yield break;
            }
        }

        // Auto-login runs only after every needed bundle has loaded; the progress panel is hidden
        // afterwards.
        loginController.CheckAutoLogin();
        downloadProgressBar.transform.parent.gameObject.SetActive(false);
        yield return null;
    }

    private void ShowErrorDownload()
    {
        // Retry drops the kept asset-bundle manager (it holds the failure) and reloads the login scene,
        // which runs the whole download again. Cancel is the offline choice and uses locally stored configs.
        UIManager.ShowMessage("<color=#ff0000>Download resources failed!\nPlease check your network and try again!</color>",
            "Error",
            MessageBox.Buttons.RetryOffline,
            call => {
                if (call == MessageBox.DialogResult.Retry)
                {
                    Destroy(ManualSingletonMono<OverloadAssetBundle>.Instance.gameObject);
                    SceneManager.LoadScene("scene_login");
                }
                else if (call == MessageBox.DialogResult.Cancel)
                {
                    SGConfigManager.Instance.LoadAllConfigLocal();
                    loginController.OnClickedOffline();
                }
                return true;
            });
    }
}
