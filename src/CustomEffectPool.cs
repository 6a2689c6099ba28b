using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Holds a fixed list of effect objects. An inactive object counts as free, and the pool never
/// creates new objects.
/// </summary>
public class CustomEffectPool : MonoBehaviour
{
    public GameObject Obj_Prefab;
    public List<GameObject> List_Effect;

    /// <summary>
    ///     Get the first inactive effect GameObject, or null if none is available.
    /// </summary>
    /// <returns></returns>
    public GameObject GetEffect()
    {
        // Uses activeSelf, so an object that is enabled but sits under an inactive parent still
        // counts as in use.
        for (var i = 0; i < List_Effect.Count; i++)
            if (!List_Effect[i].activeSelf)
                return List_Effect[i];
        return null;
    }
}
