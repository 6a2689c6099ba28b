/*
 * Runs the matchmaking wait screen. While enabled, it shows elapsed time as mm:ss each second and
 * animates trailing dots on the search text. It also swaps the tip every TimeChangeTip seconds and
 * the search text every TimeChangeSearch seconds. OnDisable stops all three timers and clears the
 * request flag. Cancelling leaves the current room, or shows a network error when there is no
 * connection.
 */
using UnityEngine;
using Sfs2X.Requests;
using Sfs2X.Entities.Data;
using Sfs2X.Entities;
using UnityEngine.UI;

public class QuickPlayUI : MonoBehaviour
{
    public UnityEngine.UI.Text lbTimeCountUp;
    public UnityEngine.UI.Text lbTip;
    public UnityEngine.UI.Text lbSearch;

    public float TimeChangeTip = 10;
    public float TimeChangeSearch = 5;

    public Sfs2X.Entities.Room curGameRoom { get; set; }

    int curTimeCountUp = 0;

    /// <summary>
    /// Cycled by iDot, which wraps back to 0 after the last entry.
    /// </summary>
    string[] dotString = { ".", "..", "...", };
    int iDot = 0;

    public bool isRequestQuickPlay { get; set; }

    void OnEnable()
    {
        lbTimeCountUp.text = "00:00";

        lbTip.text = SGConfigManager.configTip.GetRandomTip().tip;

        curTimeCountUp = 0;
        // The first tick comes one second after enabling, so the label shows "00:01" after the
        // start value of "00:00".
        InvokeRepeating("InvokeTimeCountUp", 1, 1);

        InvokeRepeating("InvokeRandomTip", TimeChangeTip, TimeChangeTip);
        InvokeRepeating("InvokeRandomSearchText", TimeChangeSearch, TimeChangeSearch);
    }

    void OnDisable()
    {
        GarageSceneController.Instance.lbGameMode.text = string.Empty;

        CancelInvoke("InvokeTimeCountUp");
        CancelInvoke("InvokeRandomTip");
        CancelInvoke("InvokeRandomSearchText");

        isRequestQuickPlay = false;
    }


    void InvokeRandomSearchText()
    {
        lbSearch.text = SGConfigManager.configSearchTip.GetRandomTip().tip;
    }

    void InvokeRandomTip()
    {
        lbTip.text = SGConfigManager.configTip.GetRandomTip().tip;
    }

    void InvokeTimeCountUp()
    {
        curTimeCountUp++;
        int min = curTimeCountUp / 60;
        string strMin = min >= 10 ? min + string.Empty : "0" + min;

        int sec = curTimeCountUp % 60;
        string strSec = sec >= 10 ? sec + string.Empty : "0" + sec;
        
        lbTimeCountUp.text = strMin + ":" + strSec;

        // Turns existing dots into spaces and trims them, then appends the next dot string.
        // "Searching.." becomes "Searching...", and the next tick starts again at one dot.
        lbSearch.text = lbSearch.text.Replace('.', ' ').Trim();
        lbSearch.text += dotString[iDot];
        iDot++;
        iDot %= dotString.Length;
    }

    public void OnClickedBtnCancelSearchPlayer()
    {
        // Deactivating runs OnDisable, which cancels all three repeating timers.
        gameObject.SetActive(false);
        GarageSceneController.Instance.SetActiveBackButton(3);

        CancelInvoke("InvokeTimeCountUp");

        if (OverloadSFS.Instance.SFS != null)
        {
            OverloadSFS.Instance.SFS.Send(new LeaveRoomRequest(curGameRoom));
        }
        else
        {
            OverloadSFS.Instance.ShowNetworkError(string.Empty);
        }
    }

    public void OnExtensionResponse(int code, ISFSObject data)
    {
        // Every response clears the request flag; codes 106, 107 and 109 trigger nothing else.
        isRequestQuickPlay = false;

        switch (code)
        {
            case 106:
                break;
            case 107:
                break;
            case 109:
                
                break;
        }
    }
}
