/*
 * Posts a WWWForm to a URL from a coroutine on its own GameObject and reports the outcome through
 * a two-string callback, error first. The GameObject destroys itself once the request is done.
 */
using UnityEngine;
using System;
using System.Text;
using System.Collections;

using Object = UnityEngine.Object;

public class HttpRequestSender : MonoBehaviour
{
    WWW www;

    void Awake()
    {
        // Keeps the sender alive across scene loads, so a request in flight can still finish and
        // call back.
        DontDestroyOnLoad(this);
    }

    public void SendMessageToServer(string inURL, WWWForm inPostData, Action<string, string> inEvent)
    {
        byte[] data = inPostData.data;
        string utf8String = Encoding.Default.GetString(data);

        StartCoroutine(SendMessageAsync(inURL, inPostData, inEvent));
    }

    IEnumerator SendMessageAsync(string inURL, WWWForm inPostData, Action<string, string> inEvent)
    {

        www = CreateWWW(inURL, inPostData);
        yield return www;

        if (www.isDone)
        { 
            if (inEvent != null)
            {
                // On error the text argument is empty; on success the error argument is null,
                // which HttpRequestUnit.OnResponse checks.
                if (www.error != null)
                {
                    inEvent(www.error, string.Empty);
                }
                else
                {
                    inEvent(null, www.text);
                }
            }
            Destroy(this.gameObject);
        }
    }

    WWW CreateWWW(string inURL, WWWForm form)
    {
        byte[] data = form.data;
        return new WWW(inURL, data, form.headers);
    }
}
