/*
 * Shows a sample dialog, hides it and shows it again, checking its state and whether its object is
 * on at each step.
 */
using System;
using UnityEngine;
using Xunit;

// A dialog's hide ends when the hide tween of its controller (a DOTweenAnimation) completes: only then is the
// dialog Hidden and turned off, and it can be shown again.
[Collection("StandIn engine")]
public class DialogHideTests : IDisposable
{
    public DialogHideTests() { StandIn.Reset(); }

    public void Dispose() { StandIn.Reset(); }

    [Fact]
    public void HiddenDialogTurnsOffWhenItsHideTweenEndsAndShowsAgain()
    {
        // Registers the prefab that ShowDialog loads for the Sample name, so no asset file is
        // needed.
        StandIn.Assets["DialogPrefabs/Sample"] = new[] { typeof(UISampleDialog) };
        StandIn.Root("UIRoot", typeof(UIManager));
        var holder = new GameObject("Sample");
        // The holder stays off until the controller's dialogName is set. Whatever the controller
        // does on being turned on then sees the name.
        holder.SetActive(false);
        holder.transform.SetParent(UIDialogManager.Instance.transform);
        var controller = holder.AddComponent<UIDialogController>();
        controller.dialogName = UIDialogName.Sample;
        holder.SetActive(true);
        StandIn.Step();

        UIManager.ShowDialog(UIDialogName.Sample);
        StandIn.Step();
        var dialog = controller.Dialog;
        Assert.Equal(DialogState.Shown, dialog.state);
        Assert.True(dialog.gameObject.activeSelf);

        UIManager.HideDialog(UIDialogName.Sample);
        // The hide takes the manager's TweenHideTime plus this controller's hideTime. At 0.2 s
        // before that end the dialog must still be Hiding, and at 0.1 s after it, it must be
        // Hidden.
        float hideEnds = UIDialogManager.Instance.TweenHideTime + controller.hideTime;
        StandIn.RunSeconds(hideEnds - 0.2f);
        Assert.Equal(DialogState.Hiding, dialog.state);
        StandIn.RunSeconds(0.3f);
        Assert.Equal(DialogState.Hidden, dialog.state);
        Assert.False(dialog.gameObject.activeSelf);

        UIManager.ShowDialog(UIDialogName.Sample);
        StandIn.Step();
        Assert.Equal(DialogState.Shown, controller.Dialog.state);
        Assert.True(controller.Dialog.gameObject.activeSelf);
    }
}
