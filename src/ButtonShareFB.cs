/*
 * Captures the screen and posts it with a typed message to the player's photos through the
 * Facebook Graph API. The share click runs the SDK init and login path, then ShareImageShot grabs
 * a frame into the static capturedImage and shows ShareUI with a preview. OnButtonPostClicked
 * later encodes that texture as PNG and uploads it. The static isShared flag blocks a second
 * capture until a Start clears it.
 */
using Facebook.Unity;
using System.Collections.Generic;
using UnityEngine;
using System.Collections;
using UnityEngine.UI;

public class ButtonShareFB : MonoBehaviour
{
    private static Texture2D capturedImage = null;
    /// <summary>
    /// Static, so one flag is shared by every instance and stays set across them until a Start
    /// resets it.
    /// </summary>
    private static bool isShared = false;

    public GameObject ShareUI;
    public InputField TextStatus;
    public RawImage RImgScreenCaptured;
    private List<string> publicPermissions = new List<string>()
    {
        "publish_actions"
    };

    void Start()
    {
        isShared = false;
    }

    public void OnButtonShareFBClicked()
    {
        if (isShared) return;

        if (!FB.IsInitialized)
        {
            // Initialize the Facebook SDK
            FB.Init(InitFacebook, OnHideUnity, null);
        }
        else
        {
            // Already initialized, signal an app activation App Event
            InitFacebook();            
        }
    }

    public void OnButtonPostClicked()
    {
        var wwwForm = new WWWForm();
        wwwForm.AddField("message", TextStatus.text);
        // Relies on capturedImage from ShareImageShot, so posting only has an image after ShareUI
        // has been shown.
        byte[] bytes = capturedImage.EncodeToPNG();
        wwwForm.AddBinaryData("image", bytes, "overload_result.png");
        
        UIManager.ShowLoading();
        FB.API("/me/photos", HttpMethod.POST, delegate (IGraphResult callback) { 
               Debug.Log("Result: " + callback.RawResult);
            UIManager.HideLoading();
            ShareUI.SetActive(false);
        }, wwwForm);
    }

    void OnHideUnity(bool isGameShown)
    {
        if (!isGameShown)
        {
            // Pause the game - we will need to hide
            Time.timeScale = 0;
        }
        else
        {
            // Resume the game - we're getting focus again
            Time.timeScale = 1;
        }
    }

    void InitFacebook()
    {
        if (FB.IsInitialized)
        {
            FB.ActivateApp();
            Debug.Log("Init FB success, Logged in =" + FB.IsLoggedIn);
            if (FB.IsLoggedIn)
            {
                Debug.Log("Logged in FB");
                StartCoroutine(ShareImageShot());
            }
            else
            {
                Debug.Log("Log in");
                FB.LogInWithPublishPermissions(publicPermissions, delegate (ILoginResult callback) {
                    Debug.Log("Log in success!");
                    StartCoroutine(ShareImageShot());
                });
            }           
        }
    }

    IEnumerator ShareImageShot()
    {
        // Set before the first wait so further share clicks during the capture return early.
        isShared = true;
        UIManager.ShowLoading();

        // ReadPixels has to run after the frame is rendered, which waiting for the end of the
        // frame provides.
        yield return new WaitForEndOfFrame();
        capturedImage = TakeSnapShot();
        RImgScreenCaptured.texture = capturedImage;

        yield return new WaitForSeconds(0.5f);

        UIManager.HideLoading();
        ShareUI.SetActive(true);
    }

    private Texture2D TakeSnapShot()
    {
        // Screen-sized RGB24 texture without mipmaps; the whole screen is copied starting at the
        // bottom-left corner.
        Texture2D texture = new Texture2D(Screen.width, Screen.height,TextureFormat.RGB24, false);
        texture.ReadPixels(new Rect(0, 0, Screen.width, Screen.height), 0, 0);
        texture.Apply();
        return texture;
    }
}
