/*
 * Persists and shows a rate-the-game prompt. Start loads a win counter and a turn-off flag from
 * PlayerPrefs into static fields. It resets both whenever the stored game version differs from
 * OverloadSFS's version, so each new version starts counting afresh. Each button handler writes
 * its changed value back at once, and every path through OnClickedButton hides the prompt.
 */
using UnityEngine;
public class AskReviewPopup : MonoBehaviour 
{
    public GameObject           uiContent;

    public static int           countWinMatch;
    public static int           isTurnOffRateGame;      // 1 : turn off
    private string              versionGame;

    private const string        WIN_MATCHES = "WinMatches";
    private const string        TURN_OFF_RATE_GAME = "TurnOffRateGame";
    private const string        KEY_VERSION = "version";
    
    public static AskReviewPopup Instance;
    void Start()
    {
        if (Instance == null)
        {
            Instance = this;
        }
        // Counters load only once the local player exists; otherwise the static fields keep their
        // prior values.
        if (SGPlayersManager.Instance.PlayerMe != null)
        {
            versionGame = PlayerPrefs.GetString(KEY_VERSION);
            if (versionGame != OverloadSFS.Instance.version)
            {
                PlayerPrefs.SetInt(WIN_MATCHES, 0);
                PlayerPrefs.SetInt(TURN_OFF_RATE_GAME, 0);
                PlayerPrefs.SetString(KEY_VERSION, OverloadSFS.Instance.version);
                PlayerPrefs.Save();
            }                
            countWinMatch = PlayerPrefs.GetInt(WIN_MATCHES);
            isTurnOffRateGame = PlayerPrefs.GetInt(TURN_OFF_RATE_GAME);         
        }
        // This subscription is paired with the removal in OnDestroy; without that removal the
        // static event would keep calling into a destroyed popup.
        UIManager.OnEscapePressed += OnEscapePressed;
    }

    void OnDestroy()
    {
        UIManager.OnEscapePressed -= OnEscapePressed;
    }

    void OnEscapePressed()
    {
        // Escape counts as Remind, so dismissing the prompt with it also resets the win count to
        // 0.
        OnClickedButton("Remind");
    }

    public void OnClickedButton(string _btnName)
    {
        switch (_btnName)
        {
            case "Remind":
                countWinMatch = 0;
                SaveWinMatches(countWinMatch);             
                break;
            case "Rate":
                isTurnOffRateGame = 1;
                SaveTurnOffRateGame(isTurnOffRateGame);              
                string packageName = Application.identifier;
                Application.OpenURL(string.Format("market://details?id={0}", packageName));
                break;
            default:
                break;
        }
        
        uiContent.gameObject.SetActive(false);
        
    }

    public static void SaveWinMatches(int _countWinMatch)
    {
        PlayerPrefs.SetInt(WIN_MATCHES, _countWinMatch);
        PlayerPrefs.Save();
    }

    public void SaveTurnOffRateGame(int _isTurnOff)
    {
        PlayerPrefs.SetInt(TURN_OFF_RATE_GAME, _isTurnOff);
        PlayerPrefs.Save();
    }

    public void ShowAskReviewPopup()
    {
        uiContent.SetActive(true);
    }
}
