/*
 * Inverts each listed CanvasGroup's alpha; 1 becomes 0, 0.3 becomes 0.7.
 */
using UnityEngine;

public class CustomToggleHUD : MonoBehaviour
{
    public CanvasGroup[] CG_HUD;

    public void OnButtonToggleHUDClicked()
    {
        for (var i = 0; i < CG_HUD.Length; i++) CG_HUD[i].alpha = 1 - CG_HUD[i].alpha;
    }
}
