using UnityEngine;

/// <summary>
/// On the HUD damage text: keeps the text over the car it belongs to, at the random offset it was
/// spawned with, rising while it is shown. SGHUDTextManager sets targetObj and randPos.
/// </summary>
public class TextMeshAnim : MonoBehaviour
{
    public Transform targetObj;
    public Vector2 randPos;
    /// <summary>
    /// Pixels per second (in the 1280x720 layout) the text rises.
    /// </summary>
    public float riseSpeed = 60f;

    RectTransform rectTrans;
    float timeShown;

    void Awake()
    {
        rectTrans = transform as RectTransform;
    }

    /// <summary>
    /// The pooled text restarts its rise each time it is spawned.
    /// </summary>
    void OnEnable()
    {
        timeShown = 0;
    }

    void LateUpdate()
    {
        if (targetObj == null || rectTrans == null || Camera.main == null)
        {
            return;
        }
        timeShown += Time.deltaTime;
        // Same placement as SGHUDTextManager.AddText: the clamped viewport point mapped to the
        // 1280x720 layout, lifted 50.
        Vector3 pos = Camera.main.WorldToViewportPoint(targetObj.position);
        float x = Mathf.Clamp(pos.x, 0f, 1f) - 0.5f;
        float y = Mathf.Clamp(pos.y, 0f, 1f) - 0.5f;
        rectTrans.anchoredPosition = new Vector2(x * 1280 + randPos.x, y * 720 + 50 + randPos.y + timeShown * riseSpeed);
    }
}
