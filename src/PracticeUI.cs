/*
 * Runs the practice mode's wave banner and end-of-match result. NotifyWave shows the current wave
 * and starts a coroutine that counts whole seconds down on a label. An iTween value tween drives
 * the fill image from full to empty over the same span through UpdateSpawnValue. ShowResult shows
 * the kill count and keeps a locally saved best, reporting a new best to analytics.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;

public class PracticeUI : ManualSingletonMono<PracticeUI> {
    public TMPro.TextMeshProUGUI lbCurrentWave;
    public NotifyWaveUI notifySpawnUI;
    public ResultMatchUI resultMatchUI;
    public GameObject btnLeaderboard;

    /// <summary>
    /// Read by UpdateSpawnValue on every tween step, so a later NotifyWave call changes the divisor
    /// for any tween still running.
    /// </summary>
    private int timeNotifySpawn;

    public void ShowResult(int _numKill) {
        resultMatchUI.gameObject.SetActive(true);
        resultMatchUI.lbNumKill.text = _numKill + string.Empty;

        var bestKill = SGLocalDataManager.LoadData<int>(LocalDataType.BestKill);
        // The saved best is replaced only when strictly beaten; a tie leaves storage and analytics
        // untouched.
        if (bestKill < _numKill) {
            bestKill = _numKill;
            SGLocalDataManager.SaveData<int>(LocalDataType.BestKill, bestKill);
            OverloadAnalytics.AddCustomEvent(OverloadAnalytics.Event.END_GAME.ToString(), OverloadAnalytics.Param.EndGame.BEST_KILL.ToString(), bestKill);
        }
        resultMatchUI.lbNumBest.text = bestKill + string.Empty;
    }

    public void NotifyWave(int wave, int _timeNotifySpawn) {
        lbCurrentWave.gameObject.SetActive(true);
        timeNotifySpawn = _timeNotifySpawn;
        StartCoroutine(NotifyWave_Coroutine(wave));
    }

    IEnumerator NotifyWave_Coroutine(int wave) {
        notifySpawnUI.gameObject.SetActive(true);
        notifySpawnUI.fillRespawn.gameObject.SetActive(true);

        // The tween calls UpdateSpawnValue on this GameObject with values falling from
        // timeNotifySpawn to 0.
        iTween.ValueTo(gameObject, iTween.Hash("from", (float)timeNotifySpawn, "to", 0f,
            "time", (float)timeNotifySpawn, "easetype", iTween.EaseType.linear, "onupdate", "UpdateSpawnValue"));
        var time = timeNotifySpawn;
        notifySpawnUI.lbTitleWave.text = "WAVE <size=80><color=#FFC818FF>" + wave + "</color></size> IN";
        notifySpawnUI.lbTimeRespawn.text = time + string.Empty;
        lbCurrentWave.text = "WAVE " + wave;

        var delay = new WaitForSeconds(1.0f);
        // With 5 seconds the label reads 5, 4, 3, 2, 1, 0, one step per second, and then the
        // banner is hidden.
        while (time > 0) {
            yield return delay;
            time -= 1;
            notifySpawnUI.lbTimeRespawn.text = time + string.Empty;
        }
        notifySpawnUI.gameObject.SetActive(false);
    }

    void UpdateSpawnValue(float newVal) {
        // Tween value over the starting time: 2.5 of 5 leaves the fill at half.
        var percent = newVal / timeNotifySpawn;
        notifySpawnUI.fillRespawn.fillAmount = percent;
    }
}
