/*
 * Holds settings for a pickup object, grouped by item kind, and caches its own sprite renderer and
 * collider on Awake.
 */
using UnityEngine;

public class BaseItem : MonoBehaviour
{
    public string itemName = string.Empty;
    public string itemNamePrefab = string.Empty;
    // General properties
    public ItemType itemType = ItemType.Item;
    public int id = 0;
    public GameObject collideFx;
    // Random Generator properties
    public bool isRandom = true;
    public WeaponType weaponType = WeaponType.Null;

    // Health Item
    public ushort recoverHP_Percent = 10;
    // Armor Item
    public ushort armorGauge = 100;

    // MiniDrone Item
    public ushort amount = 4;

    // Stealth Item
    public float highDamage = 0.25f;

    // Boost high-performance Item
    public float duration = 5.0f;

    public SpriteRenderer spriteRenderer;
    public Collider col;

    /// <summary>
    /// Reference to another item used as the spawn point, copied along with the other spawn
    /// settings.
    /// </summary>
    public BaseItem SpawnPos;
    public float timeSpawn = 5f;


    void Awake()
    {
        spriteRenderer = GetComponent<SpriteRenderer>();
        col = GetComponent<Collider>();
    }

    /// <summary>
    /// Copies only the spawn settings (random flag, respawn time, spawn reference) from another
    /// item; the kind-specific values keep their own values.
    /// </summary>
    public void SetItemGeneralProperties(BaseItem item)
    {
        isRandom = item.isRandom;
        timeSpawn = item.timeSpawn;
        SpawnPos = item.SpawnPos;
    }
}
