/*
 * Guards a button against repeat clicks. A click disables the button and the CanvasGroup, then
 * schedules them to be re-enabled after delayTime seconds. ResetValue re-enables both immediately
 * and cancels the pending call, which ends the lockout early.
 */
using UnityEngine;
using UnityEngine.UI;

public class CustomButtonInteractable : MonoBehaviour
{
    public Button ButtonTarget;
    public CanvasGroup GroupTarget;
    [Header("Interactable By GameObject")]
    public GameObject TargetObj;
    [Header("Delay After Click (second)")]
    public float delayTime;
    Coroutine DelayRoutine;

    void Awake()
    {
        if (ButtonTarget)
        {
            // RemoveAllListeners clears only listeners added from code; listeners set in the
            // Inspector still fire.
            ButtonTarget.onClick.RemoveAllListeners();
            ButtonTarget.onClick.AddListener(() =>
            {
                if (ButtonTarget) ButtonTarget.interactable = false;
                if (GroupTarget) GroupTarget.interactable = false;
                // Invoke looks the method up by name, so renaming DelayAfterClicked breaks the
                // re-enable.
                Invoke("DelayAfterClicked", delayTime);
            });
        }
    }

    void DelayAfterClicked()
    {
        ResetValue();
    }

    public void ResetValue()
    {
        if (ButtonTarget) ButtonTarget.interactable = true;
        if (GroupTarget) GroupTarget.interactable = true;
        CancelInvoke("DelayAfterClicked");
    }
}
