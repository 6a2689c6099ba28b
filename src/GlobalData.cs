using UnityEngine;
using System.Collections.Generic;

// a simple singleton object that will make sure to enable one instance during app lifetime
[AddComponentMenu("GFramework/Global Data")]
public class GlobalData : MonoBehaviour
{
    private static Dictionary<string, GameObject> cache = new Dictionary<string, GameObject>();

    /// <summary>
    /// Duplicates are detected by GameObject name. The first object with a name survives scene
    /// loads, and later ones are destroyed entirely. The cache is static and never cleared, so the
    /// name stays taken even if the first object is destroyed.
    /// </summary>
    void Awake()
    {
        DontDestroyOnLoad(gameObject);

        if (cache.ContainsKey(name))
            DestroyImmediate(gameObject);
        else
            cache[name] = gameObject;
    }
}
