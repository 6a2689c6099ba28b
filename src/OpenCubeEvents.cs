/*
 * Lets any object raise the static OnCubeOpened event by calling a method.
 */
using UnityEngine;
using System;

public class OpenCubeEvents : MonoBehaviour
{
    public static Action OnCubeOpened;

    public void OpenCube ()
    {
        if (OnCubeOpened != null) {
            OnCubeOpened.Invoke ();
        }
    }
}
