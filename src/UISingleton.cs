using UnityEngine;

/// <summary>
/// Singleton base of the UI roots (UIManager, UIDialogManager). It is ManualSingletonMono under the
/// name the UI code uses: the object must already be in the scene, Instance is set in its Awake,
/// and a second copy removes its own component.
/// </summary>
public class UISingleton<T> : ManualSingletonMono<T> where T : MonoBehaviour
{
}
