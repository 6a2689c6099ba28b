/*
 * Turns global fog off while this camera renders and restores the previous fog setting afterwards.
 */
using UnityEngine;

public class CustomDisableFog : MonoBehaviour
{
    private bool revertFogState;

    private void OnPreRender()
    {
        revertFogState = RenderSettings.fog;
        RenderSettings.fog = false;
    }

    private void OnPostRender()
    {
        RenderSettings.fog = revertFogState;
    }
}
