/*
 * Recolors and relabels a flag indicator whenever a point is captured, and for a capture by a real
 * team flashes a notice through RankingInGame. It subscribes to CaptureThePoint.OnCaptureCompleted
 * on Start and unsubscribes on destroy.
 */
using UnityEngine;
using UnityEngine.UI;

public class CaptureFlagUI : MonoBehaviour
{
    public Image imgFlag;
    public Text textFlag;
    public Color[] TeamColors;

    private Team myTeam;
    // Use this for initialization
	void Start ()
    {
        // Removing before adding keeps the handler from being attached twice.
        RemoveListeners();
        AddListeners();

        if (Singleton<SGPlayersManager>.Instance.PlayerMe != null)
        {
            // myTeam keeps its default value when no local player exists at Start.
            myTeam = (Team)Singleton<SGPlayersManager>.Instance.PlayerMe.Team;
        }
    }

    void OnDestroy()
    {
        RemoveListeners();
    }

    void AddListeners()
    {
        CaptureThePoint.OnCaptureCompleted += OnCaptured;
    }
    void RemoveListeners()
    {
        CaptureThePoint.OnCaptureCompleted -= OnCaptured;
    }

    public void OnCaptured(Team team_side)
    {
        // Gives index 1 when the capturing team is the local player's and 2 otherwise, so
        // TeamColors needs at least three entries.
        int colorIndex = (team_side == myTeam ? 0 : 1) + 1;
        imgFlag.color = TeamColors[colorIndex];

        textFlag.color = TeamColors[colorIndex];
        textFlag.text = "ATTACK";
        
        if (myTeam == team_side)
        {
            textFlag.text = "DEFEND";
        }

        if(team_side != Team.None)
        {
            ManualSingletonMono<RankingInGame>.Instance.lbNotice.color = TeamColors[colorIndex];
            ManualSingletonMono<RankingInGame>.Instance.lbNotice.text = "POINT CAPTURED";
            ManualSingletonMono<RankingInGame>.Instance.lbNotice.transform.parent.gameObject.SetActive(true);
            ManualSingletonMono<RankingInGame>.Instance.lbNotice.transform.parent.GetComponent<Animator>().SetTrigger("FadeOut");
        }
    }
}
