/*
 * Two data holders: parallel lists of ids and display-time strings, and a config id with textures
 * passed as popup parameters.
 */
using UnityEngine;
using Sfs2X.Entities.Data;
using UnityEngine.Networking;
using Sfs2X.Requests;
using Sfs2X.Entities;
using UnityEngine.UI;

using System.Collections.Generic;

public class NewsPopupData
{
    public List<int> listID = new List<int>();
    public List<string> listTimeShow = new List<string>();
}

public class NewsPopupParameters
{
    public int configId;
    public List<UnityEngine.Texture2D> listTexture;
}
