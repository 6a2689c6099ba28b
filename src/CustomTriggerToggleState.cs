using UnityEngine;
using UnityEngine.UI;


/// <summary>
/// Plays an animator trigger whenever the toggle changes, picking the on or off trigger name; an
/// empty name skips the animator call for that state.
/// </summary>
public class CustomTriggerToggleState : MonoBehaviour
{
    public string OnTriggerName;
    public string OffTriggerName;
    
    public Animator animator;
    public Toggle toggle;

    private void Start() {
        // Removing first keeps a second Start-time subscription from firing the handler twice per
        // change.
        toggle.onValueChanged.RemoveListener(OnToggleChanged);
        toggle.onValueChanged.AddListener(OnToggleChanged);
    }

    private void OnDestroy() {
        toggle.onValueChanged.RemoveListener(OnToggleChanged);
    }

    public void OnToggleChanged(bool isOn) {
        if (isOn) {
            if (OnTriggerName != string.Empty) {
                animator.SetTrigger(OnTriggerName);
                // Clears a pending trigger of the other state, so a quick toggle back and forth
                // plays only the last one.
                animator.ResetTrigger(OffTriggerName);
            }
        } else {
            if (OffTriggerName != string.Empty) {
                animator.SetTrigger(OffTriggerName);
                animator.ResetTrigger(OnTriggerName);
            }
        }
    }
}
