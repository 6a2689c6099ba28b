using UnityEngine;

/// <summary>
/// Makes objects from prefabs, by Resources path or from a loaded prefab or a template object in
/// the scene, and empties containers.
/// </summary>
public static class SGGameObjectUtils
{
    public static GameObject LoadGameObject(string resourcePath)
    {
        return LoadGameObject(null, resourcePath);
    }

    public static GameObject LoadGameObject(GameObject prefab)
    {
        return LoadGameObject(null, prefab);
    }

    /// <summary>
    /// Loads the prefab at resourcePath (e.g. "Prefabs/Effects/Power_Up") and makes a copy under
    /// parent. A path with no prefab logs an error and gives null.
    /// </summary>
    public static GameObject LoadGameObject(Transform parent, string resourcePath)
    {
        GameObject prefab = Resources.Load<GameObject>(resourcePath);
        if (prefab == null)
        {
            Debug.LogError("Can't load prefab " + resourcePath);
            return null;
        }
        return LoadGameObject(parent, prefab);
    }

    /// <summary>
    /// The copy keeps the prefab's local position, rotation and scale under parent (as a layout
    /// item or an effect placed on its container), and its active state: a template that is kept
    /// inactive in the scene gives an inactive copy, which the caller fills and then shows.
    /// </summary>
    public static GameObject LoadGameObject(Transform parent, GameObject prefab)
    {
        GameObject go = Object.Instantiate(prefab) as GameObject;
        if (parent != null)
        {
            go.transform.SetParent(parent, false);
        }
        return go;
    }

    /// <summary>
    /// Destroys every child of parent. Destroy takes effect at the end of the frame, so the
    /// children are also taken out of parent at once, and items added right after are the only
    /// ones left in it.
    /// </summary>
    public static void ClearAllChild(GameObject parent)
    {
        Transform trans = parent.transform;
        for (int i = trans.childCount - 1; i >= 0; i--)
        {
            Transform child = trans.GetChild(i);
            child.SetParent(null);
            Object.Destroy(child.gameObject);
        }
    }
}
