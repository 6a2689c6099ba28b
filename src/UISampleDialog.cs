/*
 * Two minimal dialogs; each closes itself through UIManager using its own dialogName, and the
 * first also logs when shown.
 */
using UnityEngine;

public class UISampleDialog : UIDialog
{
    public override void Shown()
    {
        Debug.Log("Sample show");
    }

    public void Close()
    {
        UIManager.HideDialog(dialogName);
    }
}

public class UISampleDialogAlt : UIDialog
{
    public void Close()
    {
        UIManager.HideDialog(dialogName);
    }
}
