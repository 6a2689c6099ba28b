/*
 * Drives a capture-progress slider where 0 is the local team's side and 1 the other side, and
 * tints the flag and thumbnail with colorTeam[0] or colorTeam[1] to match. Awake starts at the 0.5
 * midpoint and reads tween durations from the first capture-point config record. Each method kills
 * the slider's tweens first, so only one tween moves the value at a time.
 */
using UnityEngine;
using DG.Tweening;
using UnityEngine.UI;

public class CustomAutoSlide : MonoBehaviour
{
    public Slider sliderProgress;
    public Image flag;
    public Image thumbnail;
    public Color[] colorTeam;

    /// <summary>
    /// Tween durations in seconds: the first for a capture, the second for a move back to neutral.
    /// </summary>
    float slideStartCapture;
    float slideStopCapture;
    Coroutine CoroutineRunProgress;
    /// <summary>
    /// Stays at the enum's default value if no local player exists when Start runs.
    /// </summary>
    Team myTeam;

    void Awake()
    {
        sliderProgress.value = 0.5f;
        slideStartCapture = SGConfigManager.configCapturePoint.Records[0].timeRequireCapture;
        slideStopCapture = SGConfigManager.configCapturePoint.Records[0].timeStopCaptured;
    }

    void Start()
    {
        if (Singleton<SGPlayersManager>.Instance.PlayerMe != null)
        {
            myTeam = (Team)Singleton<SGPlayersManager>.Instance.PlayerMe.Team;
        }
    }

    public void CaptureProgress(Team team)
    {
        // Index 0 means the local team and 1 any other team. It picks both the color and the end
        // value, so a capture by the local team slides toward 0.
        int index = myTeam == team ? 0 : 1;
        DOTween.Kill(sliderProgress);
        flag.color = thumbnail.color = colorTeam[index];
        sliderProgress.DOValue(index, slideStartCapture).SetEase(Ease.Linear);
    }

    public void StopProgress()
    {
        DOTween.Kill(sliderProgress);
    }

    public void SetTeamSide(Team team)
    {
        int index = (int)team;
        DOTween.Kill(sliderProgress);

        if (myTeam == team)
        {
            index = 0;
        }
        else
        {
            index = 1;
        }

        flag.color = thumbnail.color = colorTeam[index];
        // Jumps to the end value with no tween.
        sliderProgress.value = index;
    }

    public void NeutralProgress(int targetValue)
    {
        int index = targetValue;
        DOTween.Kill(sliderProgress);
        // targetValue is compared as a team number: a match sends the slider to 0, anything else
        // to 1, over slideStopCapture seconds.
        if ((int)myTeam == targetValue)
        {
            index = 0;
        }
        else
        {
            index = 1;
        }

        flag.color = thumbnail.color = colorTeam[index];
        sliderProgress.DOValue(index, slideStopCapture).SetEase(Ease.Linear);
    }

    public void TogglePauseProgress()
    {
        // Pauses or resumes the current slider tween where it stands, without restarting it.
        DOTween.TogglePause(sliderProgress);
    }
}
