/*
 * One teammate card: it counts the respawn time down on its label and forwards its network ID
 * through the like, dislike and emoticon events when those buttons are pressed, closing the action
 * panel each time.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class TeammateInfoUI : MonoBehaviour {
    public Action<uint> OnSendLike, OnSendDislike, OnSendEmoticon;

    public GameObject actionPanel;
    public Image bgTeam;
    public Image icon;
    public Image fillHP;
    public Text lbCountdown;

    public float curTimeCountdown { get; set; }
    public uint unetID { get; set; }

    void Update() {
        // Counts down by frame time and shows the ceiling, so 2.3 seconds left reads 3. Once the
        // value drops to zero or below, the label is cleared, and Update does nothing more until a
        // new time is set.
        if (curTimeCountdown > 0) {
            curTimeCountdown -= Time.deltaTime;
            var times = Mathf.CeilToInt(curTimeCountdown);
            if (times > 0) {
                lbCountdown.text = times.ToString();
            }
            else {
                lbCountdown.text = string.Empty;
            }
        }
    }

    public void OnClickedShowActionPanel() {
        // Each click toggles the panel open or closed.
        actionPanel.SetActive(!actionPanel.activeSelf);
    }

    public void OnClickedLike() {
        OnSendLike?.Invoke(unetID);
        actionPanel.SetActive(false);
    }

    public void OnClickedDislike() {
        OnSendDislike?.Invoke(unetID);
        actionPanel.SetActive(false);
    }

    public void OnClickedEmoticon() {
        OnSendEmoticon?.Invoke(unetID);
        actionPanel.SetActive(false);
    }
}
