/*
 * Defines base types for form-encoded HTTP requests and their JSON responses, plus a server-list
 * request. GetData fills the WWWForm held by the request with the app id and key, and subclasses
 * append their own fields to that same form.
 */
using UnityEngine;
using System.Collections.Generic;
using Pathfinding.Serialization.JsonFx;
using Sfs2X.Entities.Data;

public class HttpRequestBase
{
    public string path;
    public int appId = 15;
    public string secKey = "YOUR_SECRET_KEY";
    private WWWForm form = new WWWForm();

    public HttpRequestBase()
    {
    }

    public virtual WWWForm GetData()
    {
        form.AddField("app_id", appId);
        form.AddField("secret_key", secKey);

        return form;
    }
}

public class HttpResponseBase
{
    public int error = 0;
}

#region New Api
public class HttpRequestServerList : HttpRequestBase
{
    private string version;

    /// <summary>
    /// With an empty path, HttpRequestUnit posts to the host followed by a bare slash.
    /// </summary>
    public HttpRequestServerList(string _version)
    {
        path = "";
        version = _version;
    }

    public override WWWForm GetData()
    {
        WWWForm form = base.GetData();
        form.AddField("version", version);
        return form;
    }
}

/// <summary>
/// The error code picks the state: 0 means ok, 1 a version mismatch and 2 maintenance. Any other
/// value makes all three properties false.
/// </summary>
public class HttpResponseServerList : HttpResponseBase
{
    public bool IsOk
    {
        get
        {
            return error == 0;
        }
    }

    public bool IsVersionMisMatch
    {
        get
        {
            return error == 1;
        }
    }

    public bool IsMaintain
    {
        get
        {
            return error == 2;
        }
    }

    public class ServerListData
    {
        public List<ServerInfoData> listServers;
    }

    public ServerListData data;
}
#endregion
