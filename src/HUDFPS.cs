/*
 * Samples the network round-trip time at a fixed interval and shows it as a coloured wifi icon,
 * hiding the icon when there is no client connection. Start needs a Text component on the same
 * object, clears its text and hides the icon. Each frame, Update counts down the interval and adds
 * the frame's rate to accum and frames. When the interval ends, it stores the RTT in ping, sets
 * the icon and resets all three counters.
 */
using System.Text;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;

public class HUDFPS : MonoBehaviour
{
    public Image wifiIcon;

    public float updateInterval = 0.5f;

    private float accum;
    private int frames;
    private float timeleft;
    private StringBuilder sb = new StringBuilder();
    private Text lbFPS;

    /// <summary>
    /// Holds the last measured round-trip time, or -1 when there is no network manager or client.
    /// It is static, so every instance shares one value.
    /// </summary>
    public static int ping;
    void Start()
    {
        lbFPS = GetComponent<Text>();
        if (!lbFPS)
        {
            Debug.Log("UtilityFramesPerSecond needs a Text component!");
            enabled = false;
            return;
        }
        lbFPS.text = string.Empty;


        timeleft = updateInterval;

        if (wifiIcon != null)
        {
            wifiIcon.gameObject.SetActive(false);
        }
    }


    void Update()
    {
        timeleft -= Time.deltaTime;
        // Adds this frame's rate scaled by game speed; at 60 fps and normal time scale it adds
        // about 60.
        accum += Time.timeScale / Time.deltaTime;
        ++frames;

        if (timeleft <= 0.0)
        {
            if (NetworkManager.singleton != null && NetworkManager.singleton.client != null)
            {
                ping = NetworkManager.singleton.client.GetRTT();
            } else {
                ping = -1;
            }
            
            if (ping >= 0 && wifiIcon != null)
            {
                if (!wifiIcon.gameObject.activeSelf)
                {
                    wifiIcon.gameObject.SetActive(true);    
                }

                // Above 300 shows red, 101 to 300 yellow, and 0 to 100 green; a ping of 150 shows
                // yellow.
                if (ping > 300)
                {
                    wifiIcon.GetComponent<Image>().color = Color.red;
                } else if (ping > 100)
                {
                    wifiIcon.GetComponent<Image>().color = Color.yellow;
                }
                else
                {
                    wifiIcon.GetComponent<Image>().color = Color.green;
                }
            } else
            {
                if (wifiIcon != null && wifiIcon.gameObject.activeSelf)
                {
                    wifiIcon.gameObject.SetActive(false);
                }
            }

            timeleft = updateInterval;
            accum = 0.0f;
            frames = 0;
        }
    }
}
