/*
 * Queues HTTP requests and runs them one at a time from a singleton's Update. SendRequest wraps
 * each request in an HttpRequestUnit and enqueues it. Update sends the unit at the head of the
 * queue, then polls every frame until the sender's callback sets isReceivedMessage. It then
 * deserializes the reply, invokes the caller's callback and dequeues the unit. The unit stays at
 * the head while it waits, so a later request never overtakes it.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using Sfs2X.Entities.Data;
using Pathfinding.Serialization.JsonFx;

class HttpRequestUnit
{
    public bool isReceivedMessage
    {
        get;
        set;
    }

    private HttpRequestBase requestData;
    private Type respType;
    private Action<HttpResponseBase> callback;
    private GameObject messageSenderObject = null;

    private string messageReceived = string.Empty;

    public HttpRequestUnit(HttpRequestBase data, Type inRespType, Action<HttpResponseBase> inCallback, string inUrl)
    {
        requestData = data;
        callback = inCallback;
        respType = inRespType;
    }

    public void Send()
    {
        if (messageSenderObject != null)
        {
            UnityEngine.Object.Destroy(messageSenderObject);
            messageSenderObject = null;
        }

        messageSenderObject = new GameObject("Message" + requestData.path);
        HttpRequestSender component = messageSenderObject.AddComponent<HttpRequestSender>();
        if (null != component)
        {
            component.SendMessageToServer(HttpRequestManager.Instance.host + "/" + requestData.path, requestData.GetData(), OnResponse);
        }

    }

    /// <summary>
    /// A transport error is stored as an empty reply, which Response turns into the default error
    /// result.
    /// </summary>
    public void OnResponse(string inErrorMessage, string inResult)
    {
        if (inErrorMessage != null)
        {
            isReceivedMessage = true;
            messageReceived = string.Empty;

            return;
        }

        messageReceived = inResult;
        isReceivedMessage = true;
    }

    public void Response()
    {
        if (callback != null)
        {
            // This default result has error 1. The callback gets it unchanged when the reply is
            // empty or deserialization throws.
            HttpResponseBase result = new HttpResponseBase();
            result.error = 1;

            try
            {
                if (!string.IsNullOrEmpty(messageReceived))
                {
                    // JsonFx builds an object of the caller's response type. If that type is not
                    // an HttpResponseBase, the cast yields null and the callback receives null.
                    result = JsonReader.Deserialize(messageReceived, respType) as HttpResponseBase;

                    if (result != null && result.error != 0)
                    {
                        Debug.LogWarning("Response with error " + result.error);
                    }
                }
            }
            catch (Exception ex)
            {
                Debug.LogError("Error at HttpResponse:" + ex.Message + "\n" + ex.StackTrace);
            }

            callback(result);
        }
    }

    /// <summary>
    /// Shows a retry message and reloads the active scene once the message is dismissed.
    /// </summary>
    void OnResponseError()
    {
        UIManager.ShowMessage("Request failed!\nPlease try again", (ret) =>
        {
            UnityEngine.SceneManagement.SceneManager.LoadScene(UnityEngine.SceneManagement.SceneManager.GetActiveScene().name);
            return true;
        });
    }
}

public class HttpRequestManager : ManualSingletonMono<HttpRequestManager>
{
    public enum ServerPortal
    {
        LOCAL,
        DEV,
        GLOBAL,
    }

    public ServerPortal serverType = ServerPortal.LOCAL;

    public string host = "127.0.0.1:7070";
    private Queue<HttpRequestUnit> queueNetworkMessageUnit = new Queue<HttpRequestUnit>();
    private HttpRequestUnit waitToResponseUnit = null;

    public void SendRequest(HttpRequestBase request, Type respType, Action<HttpResponseBase> onResp)
    {
        SendRequest(request, respType, onResp, null);
    }

    public void SendRequest(HttpRequestBase request, Type respType, Action<HttpResponseBase> onResp, string url)
    {
        Debug.Log("HttpRequestManager.SendMessageAsync " + request.path);
        HttpRequestUnit unit = new HttpRequestUnit(request, respType, onResp, url);
        queueNetworkMessageUnit.Enqueue(unit);
    }

    void Update()
    {
        // The head of the queue is both the unit in flight and the next one to send, so an empty
        // queue means there is nothing to poll.
        if (queueNetworkMessageUnit.Count <= 0)
        {
            return;
        }

        if (waitToResponseUnit != null)
        {
            if (waitToResponseUnit.isReceivedMessage)
            {
                waitToResponseUnit.Response();
                waitToResponseUnit = null;

                // The unit is dequeued only after its response is handled, because Peek left it at
                // the head while it was in flight.
                queueNetworkMessageUnit.Dequeue();

            }
            return;
        }

        HttpRequestUnit unit = queueNetworkMessageUnit.Peek();
        unit.Send();
        waitToResponseUnit = unit;


    }

    /// <summary>
    /// If the unit in flight is dropped and its reply still arrives, the reply sets a flag on an
    /// object that nothing reads.
    /// </summary>
    public void Clear()
    {
        waitToResponseUnit = null;
        queueNetworkMessageUnit.Clear();
    }
}
