using System;
using UnityEngine;
using MessageBox;

/// <summary>
/// The UI root kept across scenes: dialogs (through uiDialogManager), the message box, the loading
/// spinner and the escape key. The static methods are what the rest of the code calls.
/// </summary>
public class UIManager : UISingleton<UIManager>
{
    /// <summary>
    /// Raised when the escape (Android back) key is pressed.
    /// </summary>
    public static Action OnEscapePressed;

    /// <summary>
    /// The message box of the kept UIManager; null until one has run Awake.
    /// </summary>
    public static UIMessageBox messageBox;

    public UIDialogManager uiDialogManager;
    public UIMessageBox uiMessageBox;
    public GameObject uiLoading;

    /// <summary>
    /// The UIManager of the next scene destroys itself, so the kept one, with its open dialogs and
    /// queued messages, stays the only one.
    /// </summary>
    public override void Awake()
    {
        if (instance != null && instance != this)
        {
            Destroy(gameObject);
            return;
        }
        base.Awake();
        DontDestroyOnLoad(gameObject);
        messageBox = uiMessageBox;
        uiLoading.SetActive(false);
    }

    protected override void OnDestroy()
    {
        if (instance == this)
        {
            messageBox = null;
        }
        base.OnDestroy();
    }

    void Update()
    {
        if (Input.GetKeyDown(KeyCode.Escape) && OnEscapePressed != null)
        {
            OnEscapePressed();
        }
    }

    public bool isAnyDialogShown()
    {
        return uiDialogManager.isAnyDialogShown();
    }

    #region Message box
    public static void ShowMessage(string message)
    {
        ShowMessage(message, string.Empty, Buttons.OK, null);
    }

    public static void ShowMessage(string message, string caption)
    {
        ShowMessage(message, caption, Buttons.OK, null);
    }

    public static void ShowMessage(string message, Callback callback)
    {
        ShowMessage(message, string.Empty, Buttons.OK, callback);
    }

    public static void ShowMessage(string message, string caption, Callback callback)
    {
        ShowMessage(message, caption, Buttons.OK, callback);
    }

    /// <summary>
    /// Queues the message; it shows once the messages before it are closed. Without a message box
    /// (the headless server) it only goes to the log.
    /// </summary>
    public static void ShowMessage(string message, string caption, Buttons buttons, Callback callback)
    {
        if (messageBox == null)
        {
            Debug.LogWarning("Message: " + caption + " " + message);
            return;
        }
        messageBox.Show(new MessageItem(callback, message, caption, buttons, DefaultButton.Button1));
    }
    #endregion

    #region Loading
    public static void ShowLoading()
    {
        if (IsInstanceValid())
        {
            instance.uiLoading.SetActive(true);
        }
    }

    public static void HideLoading()
    {
        if (IsInstanceValid())
        {
            instance.uiLoading.SetActive(false);
        }
    }
    #endregion

    #region Dialogs
    public static void ShowDialog(UIDialogName dialogName, object param = null)
    {
        if (IsInstanceValid())
        {
            instance.uiDialogManager.ShowDialog(dialogName, param);
        }
    }

    public static void HideDialog(UIDialogName dialogName)
    {
        if (IsInstanceValid())
        {
            instance.uiDialogManager.HideDialog(dialogName);
        }
    }
    #endregion
}
