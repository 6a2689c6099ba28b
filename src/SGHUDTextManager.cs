/*
 * Spawns pooled TextMeshPro labels under this object: floating text placed over a world target,
 * scaled by value and distance, and item messages at the local origin. Start caches the transform
 * and main camera, so AddText needs Start to have run first.
 */
using UnityEngine;

public class SGHUDTextManager : ManualSingletonMono<SGHUDTextManager>
{
    Transform ts;

    public GameObject TextTakeDamagePrefab;
    public GameObject TextGetItemPrefab;

    Camera cam;

    /// <summary>
    /// Distance from the camera plane, in world units, beyond which damage text is shrunk.
    /// </summary>
    const float defaultDistance = 12f;

    void Start()
    {
        ts = transform;
        cam = Camera.main;
    }

    #region TextTakeDamage
    public void AddText(string text, Transform trans)
    {
        AddText(text, trans, Color.white);
    }

    public void AddText(string text, Transform trans, Color color)
    {
        // Skips the text when the target's root car body is not visible from the main camera. The
        // root object must have a CarProperties component.
        if (trans.root != null && !trans.root.GetComponent<CarProperties>().bodyMesh.IsVisibleFrom(Camera.main)) return;

        var hudText = PathologicalGames.PoolManager.Pools[DefinedPoolName.HUD_TEXT].Spawn(TextTakeDamagePrefab).GetComponent<TMPro.TextMeshProUGUI>();
        hudText.transform.SetParent(ts);
        hudText.text = text;
        // Only the RGB channels come from the argument. Alpha keeps the prefab's value.
        hudText.color = new Color(color.r, color.g, color.b, hudText.color.a);

        int valDamage = 0;
        bool isParseInt = int.TryParse(text, out valDamage);

        if (!isParseInt)
        {
            hudText.transform.localScale = Vector3.one;
        }
        else
        {
            // Numeric text of 300 or more is drawn 25% larger. Non-numeric text and smaller
            // numbers keep scale 1.
            if (valDamage >= 300)
            {
                hudText.transform.localScale = new Vector3(1.25f, 1.25f, 1f);
            }
            else
            {
                hudText.transform.localScale = Vector3.one;
            }
        }

        // The viewport point is clamped to 0..1, centred on 0 and scaled to a 1280x720 reference.
        // It is then raised by 50 and given a random offset of -50..49 horizontally and 0..99
        // vertically. Example: viewport (0.75, 0.5) with zero offset lands at (320, 50).
        Vector3 pos = Camera.main.WorldToViewportPoint(trans.position);
        Vector3 p = new Vector3(
            Mathf.Clamp(pos.x, 0.0f, 1.0f),
            Mathf.Clamp(pos.y, 0.0f, 1.0f),
            0f);
        float x = p.x - 0.5f;
        float y = p.y - 0.5f;

        Vector2 rand = new Vector2(UnityEngine.Random.Range(-50, 50), UnityEngine.Random.Range(0, 100));

        hudText.rectTransform.anchoredPosition = new Vector2(x * 1280 + rand.x, y * 720 + 50 + rand.y);

        Plane plane = new Plane(cam.transform.forward, cam.transform.position);

        float distance = plane.GetDistanceToPoint(trans.position);

        // Beyond 12 units the scale is divided by distance/12 and multiplied by 1.5, so at 24
        // units a scale of 1 becomes 0.75. The same random offset is then added a second time.
        if (distance > defaultDistance)
        {
            float ratio = distance / defaultDistance;
            hudText.transform.localScale = new Vector3(hudText.transform.localScale.x / ratio * 1.5f, hudText.transform.localScale.y / ratio * 1.5f, 0f);
            hudText.rectTransform.anchoredPosition = new Vector2(hudText.rectTransform.anchoredPosition.x + rand.x, hudText.rectTransform.anchoredPosition.y + rand.y);
        }

        hudText.GetComponent<TextMeshAnim>().targetObj = trans;
        hudText.GetComponent<TextMeshAnim>().randPos = rand;

        // The label returns to the pool 2.5 seconds after it was spawned.
        PathologicalGames.PoolManager.Pools[DefinedPoolName.HUD_TEXT].Despawn(hudText.transform, 2.5f);
    }
    #endregion

    public void AddTextGetItem(string text)
    {
        var hudText = PathologicalGames.PoolManager.Pools[DefinedPoolName.HUD_TEXT].Spawn(TextGetItemPrefab).GetComponent<TMPro.TextMeshProUGUI>();
        hudText.transform.SetParent(ts);

        hudText.transform.localPosition = Vector3.zero;
        hudText.text = text;
        hudText.color = Color.white;

        hudText.gameObject.SetActive(true);
    }
}
