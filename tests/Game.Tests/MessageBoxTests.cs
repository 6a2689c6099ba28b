/*
 * Drives UIManager's message box directly, without a scene: the constructor resets the engine and
 * makes a UIRoot holding UIManager, whose messageBox each test reads and clicks. ShowMessage
 * queues messages and the box shows the first; a click passes its DialogResult to the callback,
 * and an answer of true closes the message and shows the next. Record stores the results in click
 * order, so a test can compare the whole sequence.
 */
using System;
using System.Collections.Generic;
using MessageBox;
using UnityEngine;
using Xunit;

[Collection("StandIn engine")]
public class MessageBoxTests : IDisposable
{
    readonly List<DialogResult> results = new List<DialogResult>();
    readonly UIMessageBox box;

    public MessageBoxTests()
    {
        StandIn.Reset();
        StandIn.Root("UIRoot", typeof(UIManager));
        box = UIManager.messageBox;
    }

    public void Dispose() { StandIn.Reset(); }

    /// <summary>
    /// Answering true lets every click close its message.
    /// </summary>
    Callback Record() => result => { results.Add(result); return true; };

    [Fact]
    public void EachButtonSetAnswersWithItsResults()
    {
        var cases = new[]
        {
            (Buttons.YesNo, "YES", DialogResult.Yes, "NO", DialogResult.No),
            (Buttons.OKCancel, "OK", DialogResult.Ok, "CANCEL", DialogResult.Cancel),
            (Buttons.RetryCancel, "RETRY", DialogResult.Retry, "CANCEL", DialogResult.Cancel),
            // ProcessDownloadAsset: Retry reloads, Cancel is the offline choice.
            (Buttons.RetryOffline, "RETRY", DialogResult.Retry, "OFFLINE", DialogResult.Cancel),
        };
        // Each button set is shown twice, once per button, so results holds the first button's
        // result and then the second's, and both are checked together.
        foreach (var (buttons, label1, result1, label2, result2) in cases)
        {
            UIManager.ShowMessage("Download failed", "Error", buttons, Record());
            Assert.True(box.guiControlLocation.activeSelf);
            Assert.Equal("Error", box.lbCaption.text);
            Assert.Equal("Download failed", box.lbMessage.text);
            Assert.Equal(label1, box.lbButton1.text);
            Assert.Equal(label2, box.lbButton2.text);
            // The second button is shown for every two-button set.
            Assert.True(box.button2.activeSelf);
            box.OnClickedButton1();
            Assert.False(box.guiControlLocation.activeSelf);
            UIManager.ShowMessage("Download failed", "Error", buttons, Record());
            box.OnClickedButton2();
            Assert.Equal(new[] { result1, result2 }, results);
            results.Clear();
        }

        // The short forms have one OK button; without a callback a click only closes the box.
        UIManager.ShowMessage("Saved", Record());
        Assert.Equal("OK", box.lbButton1.text);
        Assert.False(box.button2.activeSelf);
        // A click on the hidden second button records no result.
        box.OnClickedButton2();
        Assert.Empty(results);
        box.OnClickedButton1();
        Assert.Equal(new[] { DialogResult.Ok }, results);
        // This is the caption-and-message form, and closing it clears the message text to empty.
        UIManager.ShowMessage("Welcome", "Hello");
        Assert.Equal("Hello", box.lbCaption.text);
        box.OnClickedButton1();
        Assert.False(box.guiControlLocation.activeSelf);
        Assert.Equal(string.Empty, box.lbMessage.text);
    }

    [Fact]
    public void MessagesQueueAndShowOneAfterAnother()
    {
        UIManager.ShowMessage("Not enough gems", "Confirm", Buttons.YesNo, Record());
        UIManager.ShowMessage("Could not connect", "ERROR", Buttons.RetryCancel, Record());
        // The second message waits in the queue while the first one is shown.
        Assert.Equal("Not enough gems", box.lbMessage.text);

        // A callback answering false keeps its message open.
        UIManager.ShowMessage("Keep", "Stay", Buttons.OKCancel, r => { results.Add(r); return r == DialogResult.Ok; });
        box.OnClickedButton1();
        Assert.Equal("Could not connect", box.lbMessage.text);
        box.OnClickedButton1();
        Assert.Equal("Keep", box.lbMessage.text);
        // The Keep callback answers false for Cancel, so each of the two Cancel clicks records a
        // result but leaves Keep shown; Ok then answers true and closes it.
        box.OnClickedButton2();
        box.OnClickedButton2();
        Assert.Equal("Keep", box.lbMessage.text);
        box.OnClickedButton1();
        Assert.False(box.guiControlLocation.activeSelf);
        // Five clicks give Yes, Retry, Cancel, Cancel and Ok, in that order.
        Assert.Equal(new[] { DialogResult.Yes, DialogResult.Retry, DialogResult.Cancel, DialogResult.Cancel, DialogResult.Ok }, results);

        // A message shown from a callback comes after the one that is closing.
        results.Clear();
        UIManager.ShowMessage("Offline?", "", Buttons.YesNo, r => { UIManager.ShowMessage("Playing offline"); return true; });
        Assert.Equal("Offline?", box.lbMessage.text);
        box.OnClickedButton1();
        Assert.Equal("Playing offline", box.lbMessage.text);
        box.OnClickedButton1();
        Assert.False(box.guiControlLocation.activeSelf);

        // A scene change hides the box: the shown message is dropped, the next shows at once.
        UIManager.ShowMessage("Old", Record());
        // Hiding the box by hand plays the scene change, and the click on the hidden box drops Old
        // without calling its callback, so only New's Ok is recorded.
        box.guiControlLocation.SetActive(false);
        box.OnClickedButton1();
        UIManager.ShowMessage("New", Record());
        Assert.Equal("New", box.lbMessage.text);
        box.OnClickedButton1();
        Assert.Equal(new[] { DialogResult.Ok }, results);
    }
}
