/*
 * Sends a server-list request with version "1.1" at startup and handles the reply in a callback. A
 * null result, a version mismatch, maintenance or a non-OK status each show a message and stop,
 * while an OK reply logs every server's name.
 */
using UnityEngine;

public class TestHttpRequest : MonoBehaviour
{
	void Start ()
	{
		ManualSingletonMono<HttpRequestManager>.Instance.SendRequest(new HttpRequestServerList("1.1"), typeof(HttpResponseServerList), ret =>
		{
			if (ret == null)
			{
				UIManager.ShowMessage("Request Failed", cbDialog =>
				{
					return true;
				});

				return;
			}

			var httpResponseServerList = ret as HttpResponseServerList;
			// The checks run in this order, so a version mismatch is reported even if maintenance
			// or OK is also set.
			if (httpResponseServerList.IsVersionMisMatch)
			{
				UIManager.ShowMessage("New version is available. Please update to play!", cbDialog =>
				{
					return true;
				});
				return;
			}

			if (httpResponseServerList.IsMaintain)
			{
				UIManager.ShowMessage("Maintenance Server", cbDialog =>
				{
					return true;
				});
				return;
			}

			if (httpResponseServerList.IsOk)
			{
				for (int i = 0; i < httpResponseServerList.data.listServers.Count; i++)
				{
					ServerInfoData serverInfoData = httpResponseServerList.data.listServers[i];
					Debug.Log(serverInfoData.name);
				}
			}
			else
			{

				UIManager.ShowMessage("Failed to contact server", cbDialog =>
				{
					return true;
				});
				return;
			}
		});
	}
}
