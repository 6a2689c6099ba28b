/*
 * Two singleton bases: a plain generic one that builds its instance on first access, and a
 * MonoBehaviour one that registers the first component to wake and removes later duplicates.
 */
using UnityEngine;
using System;


public abstract class Singleton<T> where T : new()
{
    protected static T instance;

    public static T Instance
    {
        get
        {
            // Built lazily through the parameterless constructor that the new() constraint
            // guarantees.
            if (instance == null)
            {
                instance = Activator.CreateInstance<T>();
            }
            return instance;
        }
    }
}

public class ManualSingletonMono<T> : MonoBehaviour where T : MonoBehaviour
{

    protected static T instance;


    public static T Instance
    {
        get
        {
            // Nothing is created here; callers get null and a logged warning until a component has
            // run Awake.
            if (instance == null)
            {
                Debug.LogWarning("Khong tim thay Object chua mono nay. Phai add san object nay vao scene " + typeof(T));
            }
            return instance;
        }
    }

    public static bool IsInstanceValid()
    {
        return (instance != null);

    }


    /// <summary>
    /// A duplicate destroys only this component, not its GameObject. Overrides must call
    /// base.Awake, or the component never registers.
    /// </summary>
    public virtual void Awake()
    {
        if (instance != null)
        {
            DestroyImmediate(this);
            return;
        }

        if (instance == null)
        {
            instance = this as T;
        }

        if (instance == null)
        {
            Debug.LogError("Awake xong van NULL " + typeof(T));
        }
    }


    protected virtual void OnDestroy()
    {
        // Only the registered component clears the reference, so destroying a duplicate leaves the
        // real instance in place.
        if (instance == this)
        {
            instance = null;
        }
    }
}
