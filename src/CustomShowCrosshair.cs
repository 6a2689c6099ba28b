/*
 * On Awake sets Instance and colours the sprite white or clear from the saved crosshair setting,
 * re-read on each ShowCrossHair call.
 */
using UnityEngine;

public class CustomShowCrosshair : MonoBehaviour
{
    public static CustomShowCrosshair Instance;

    private void Awake()
    {
        Instance = GetComponent<CustomShowCrosshair>();

        ShowCrossHair();
    }

    public void ShowCrossHair()
    {
        gameObject.GetComponent<SpriteRenderer>().color =
            !CustomSetting.LoadShowCrosshair() ? Color.clear : Color.white;
    }
}
