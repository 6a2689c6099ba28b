/*
 * Runs a vehicle's weapons: a list of main guns, one special skill, and two keyed collections of
 * picked-up item guns and grenades, all ticked from Update. A pickup goes through
 * AddGunByItemName. A held item is only refilled. A new item needs a config record and a slot from
 * CheckWeaponsSlotEmpty or CheckGrenadeSlotEmpty; its gun and projectile prefabs are then loaded
 * under this transform, set up from the record, and replace whatever held that slot.
 * PreCheckGetItem runs the same slot test without changing anything. Slot numbers are shared with
 * the HUD: item guns use 0 and 1, and grenades start at 2.
 */
using TMPro;
using UniLinq;
using UnityEngine;
using UnityEngine.UI;

public class GunnerController : MonoBehaviour
{
    /// <summary>
    /// Fired together by FireMainGun and ticked in Update. The list itself must be assigned,
    /// because Update reads its Count with no null check.
    /// </summary>
    public System.Collections.Generic.List<BaseGun> mainGuns; // 2 Machine Gun
    public BaseSpecialSkill specialSkill; // 1 SpecialSkill
    /// <summary>
    /// Item guns keyed by their gunPrefab name. A gun's slot is its position in this dictionary's
    /// enumeration, found with loops or ElementAt.
    /// </summary>
    System.Collections.Generic.Dictionary<string, BaseGun> listGuns = new System.Collections.Generic.Dictionary<string, BaseGun>();
    /// <summary>
    /// Grenades, keyed the same way as listGuns. Their HUD slots are their positions plus 2.
    /// </summary>
    System.Collections.Generic.Dictionary<string, BaseGun> listGrenadeItem = new System.Collections.Generic.Dictionary<string, BaseGun>();

    public System.Collections.Generic.Dictionary<string, BaseGun> ListGuns
    {
        get
        {
            return listGuns;
        }
    }

    public System.Collections.Generic.Dictionary<string, BaseGun> ListGrenadeItem
    {
        get
        {
            return listGrenadeItem;
        }
    }

    /// <summary>
    /// While true, FireMainGun returns at once. It does not touch item guns, grenades or the
    /// special skill.
    /// </summary>
    [HideInInspector]
    public bool lockedMainGun;
    public float RatePiercingDamage
    {
        get { return ratePiercingDamage; }
        // Pushes the value into each gun held in listGuns at the moment of the set. Main guns and
        // grenades are not changed.
        set
        {
            ratePiercingDamage = value;
            foreach (var item in listGuns)
            {
                item.Value.ratePiercingDamage = ratePiercingDamage;
            }
        }
    }

    /// <summary>
    /// Gun subclasses apply these in their InitGun as a factor of (1 + value), so a value only
    /// affects a gun when its InitGun runs. For example, extraHomingDamage 0.2 turns a kinetic
    /// damage of 100 into 120.
    /// </summary>
    public float extraMachineDamage { get; set; }

    public float extraHomingDamage { get; set; }

    public float extraPowerDamage { get; set; }

    public float extraNapalmDamage { get; set; }

    public float extraMortarDamage { get; set; }

    public float extraBouncerDamage { get; set; }

    public float extraGrenadeDamage { get; set; }

    public float extraPowerMissileSpeed { get; set; }

    public float extraHomingMissileSpeed { get; set; }

    private float ratePiercingDamage;

    /// <summary>
    /// Raised at the end of AddGunByItemName, only when a newly loaded gun was added, not when a
    /// held one is refilled.
    /// </summary>
    public delegate void OnAddedWeaponItemEvent(BaseGun gun);

    public event OnAddedWeaponItemEvent OnAddedWeaponItem;

    private Transform trans;
    private Transform transParent;

    /// <summary>
    /// Set in Awake. The other of these two fields stays null; Awake sets at most one of them, and
    /// the HUD slot images come from it.
    /// </summary>
    private PlayerController playerController;
    private PlayerControllerNetwork playerNet;

    /// <summary>
    /// Assumes this object has a parent, because the parent's components are read straight away.
    /// PlayerController is checked first, so a parent with both components only gets
    /// playerController.
    /// </summary>
    void Awake()
    {
        trans = transform;
        transParent = trans.parent;

        if (transParent.GetComponent<PlayerController>() != null)
        {
            playerController = transParent.GetComponent<PlayerController>();
        }
        else if (transParent.GetComponent<PlayerControllerNetwork>() != null)
        {
            playerNet = transParent.GetComponent<PlayerControllerNetwork>();
        }
    }

    void Update()
    {
        // Every frame, the main guns, special skill, item guns and grenades are ticked in that
        // order, so their cooldowns advance only while this component updates.
        if (mainGuns.Count > 0)
        {
            for (int i = 0; i < mainGuns.Count; i++)
            {
                mainGuns[i].OnUpdate();
            }
        }

        if (specialSkill != null)
        {
            specialSkill.OnUpdate();
        }

        if (listGuns != null)
        {
            foreach (var item in listGuns)
            {
                item.Value.OnUpdate();
            }
        }

        if (listGrenadeItem != null)
        {
            foreach (var item in listGrenadeItem)
            {
                item.Value.OnUpdate();
            }
        }

        // HUD cooldowns are drawn only for a parent tagged Player. Item guns fill slots from 0 and
        // grenades from 2, so the first grenade's cooldown goes to slot 2.
        if (transParent != null && transParent.CompareTag("Player"))
        {
            if (listGuns != null)
            {
                int count = 0;
                foreach (var item in listGuns)
                {
                    MainUI.Instance.MakeCooldownItem(count, item.Value.GetGunCoolDown);
                    count++;
                }
            }

            if (listGrenadeItem != null)
            {
                int count = 0;
                foreach (var item in listGrenadeItem)
                {
                    MainUI.Instance.MakeCooldownItem(count + 2, item.Value.GetGunCoolDown);
                    count++;
                }
            }
        }
    }

    /// <summary>
    /// Each non-null main gun that reports isCanFire fires from its own transform position and
    /// rotation at the shared target.
    /// </summary>
    public void FireMainGun(Transform _target, System.Collections.Generic.List<Collider> listIgnoreCols = null)
    {
        if (lockedMainGun) return;

        for (int i = 0; i < mainGuns.Count; i++)
        {
            if (mainGuns[i] != null && mainGuns[i].isCanFire())
            {
                mainGuns[i].Fire(mainGuns[i].transform.position, mainGuns[i].transform.rotation, _target, listIgnoreCols);
            }
        }
    }

    public void CancelFireMainGun()
    {
        for (int i = 0; i < mainGuns.Count; i++)
        {
            if (mainGuns[i] != null)
            {
                mainGuns[i].CancelFire();
            }
        }
    }

    /// <summary>
    /// This overload does not check isCanUse. It returns OnUse's result, or false when no skill is
    /// assigned.
    /// </summary>
    public bool UseSpecialSkill(Transform _target, Quaternion _rotation, System.Collections.Generic.List<Collider> listIgnoreCols = null, bool isCriticalDamage = false)
    {
        if (specialSkill != null)
        {
            return specialSkill.OnUse(specialSkill.transform.position, _rotation, _target, listIgnoreCols, isCriticalDamage);
        }
        return false;
    }

    /// <summary>
    /// Short-circuits: no skill or a failed isCanUse returns false before OnUse. The skill fires
    /// with its own rotation and no target.
    /// </summary>
    public bool UseSpecialSkill(System.Collections.Generic.List<Collider> listIgnoreCols = null, bool isCriticalDamage = false)
    {
        return specialSkill != null && specialSkill.isCanUse() && specialSkill.OnUse(specialSkill.transform.position, specialSkill.transform.rotation, null, listIgnoreCols, isCriticalDamage);
    }

    /// <summary>
    /// Dictionary.Add throws ArgumentException when gunPrefab is already a key. AddGunByItemName
    /// therefore refills a held item instead of calling this.
    /// </summary>
    public void AddGun(BaseGun gun, ushort amount)
    {
        gun.RefillAmmo(amount);
        listGuns.Add(gun.gunPrefab, gun);
    }

    public void AddGrenade(BaseGun gun, ushort amount)
    {
        gun.RefillAmmo(amount);
        listGrenadeItem.Add(gun.gunPrefab, gun);
    }

    /// <summary>
    /// Nếu trả về -1 coi như không có slot trống hợp lệ
    /// </summary>
    /// <param name="itemName"></param>
    /// <param name="_ownerId"></param>
    /// <returns></returns>
    public int AddGunByItemName(string itemName, uint _ownerId, ushort amount)
    {
        // Returns the HUD slot, or -1 when there is no config record or no free slot. Example:
        // picking up a grenade that is already held at index 0 refills it and returns 0 + 2 = 2.
        int resultSlot = -1;
        bool isGrenade = false;

        // Dictionary has no index lookup, so the held gun's slot is found by counting entries up
        // to its key.
        if (listGuns.ContainsKey(itemName))
        {
            BaseGun temp = null;
            int count = 0;
            foreach (var item in listGuns)
            {
                if (item.Key == itemName)
                {
                    resultSlot = count;
                    temp = item.Value;
                    break;
                }
                count++;
            }

            if (temp != null)
            {
                temp.RefillAmmo(amount);
            }
        }
        else if (listGrenadeItem.ContainsKey(itemName))
        {
            BaseGun temp = null;
            int count = 0;
            foreach (var item in listGrenadeItem)
            {
                if (item.Key == itemName)
                {
                    resultSlot = count;
                    temp = item.Value;
                    break;
                }
                count++;
            }

            if (temp != null)
            {
                temp.RefillAmmo(amount);

                isGrenade = true;
            }
        }
        else
        {
            // A new item: its config record decides whether it is a grenade, and which slot check
            // applies.
            ConfigGunRecord configRecord = SGConfigManager.configGun.GetGunByName(itemName);

            if (configRecord != null)
            {
                isGrenade = configRecord.isGrenadeType;

                if (isGrenade)
                {
                    resultSlot = CheckGrenadeSlotEmpty();
                    // Returning here skips the +2 grenade offset at the end, so a failed grenade
                    // pickup still reports -1.
                    if (resultSlot == -1) return resultSlot;
                }
                else
                {
                    resultSlot = CheckWeaponsSlotEmpty();
                    if (resultSlot == -1) return resultSlot;
                }

                // The gun prefab is loaded as a child of this transform. If it is missing, only an
                // error is logged and the slot number is still returned.
                GameObject item = SGGameObjectUtils.LoadGameObject(trans, "Prefabs/WeaponItem/" + configRecord.gunPrefab);
                if (item != null)
                {
                    BaseGun baseGun = item.GetComponent<BaseGun>();
                    baseGun.OwnerId = _ownerId;
                    baseGun.gunner = this;
                    baseGun.maxAmmo = (ushort)(configRecord.maxAmmo);
                    baseGun.SetTimeCoolDownBullet(configRecord.timeBulletCooldown);
                    baseGun.SetTimeCoolDownMuzzle(configRecord.timeMuzzleCooldown);

                    // The projectile is loaded as its own object under this transform and given
                    // the record's speed, damage and impact values.
                    GameObject p = SGGameObjectUtils.LoadGameObject(trans, "Prefabs/Projectiles/" + configRecord.bulletPrefab);
                    if (p != null)
                    {
                        baseGun.bullet = p.GetComponent<BaseProjectile>();
                        baseGun.bullet.OwnerId = _ownerId;
                        baseGun.bullet.speed = (short)configRecord.speed;
                        baseGun.bullet.kineticDamage = (short)configRecord.kineticDamage;
                        baseGun.bullet.explosiveDamage = (short)configRecord.explosiveDamage;
                        baseGun.bullet.powerImpact = (ushort)configRecord.powerImpact;
                        baseGun.bullet.radiusImpact = configRecord.radiusImpact;
                        baseGun.bullet.upwardsModifier = configRecord.upwardsModifier;
                        // bool.Parse throws FormatException unless the record's text is "true" or
                        // "false", ignoring case and surrounding whitespace.
                        baseGun.bullet.IsFollowTarget = bool.Parse(configRecord.followTarget);

                        for (int i = 0; i < baseGun.bullet.statusEffect.Count; i++)
                        {
                            // Each status effect is copied first, so setting ownerID changes this
                            // bullet's copy and not the object it was copied from.
                            baseGun.bullet.statusEffect[i] = Object.Instantiate(baseGun.bullet.statusEffect[i]);
                            baseGun.bullet.statusEffect[i].ownerID = baseGun.bullet.OwnerId;
                        }

                        // Deactivated so the loaded projectile stays out of play until the gun
                        // uses it.
                        baseGun.bullet.gameObject.SetActive(false);
                    }

                    // Runs after the config values are set, so a subclass's multipliers scale the
                    // configured values. For example, RocketGun scales the speed set above.
                    baseGun.InitGun();

                    if (isGrenade)
                    {
                        // A slot below Count means replacement. The old gun's bullet and gun
                        // objects are destroyed and its key removed before the new one is added.
                        // Example: with one grenade at 0 ammo, slot 0 is reused.
                        if (resultSlot < listGrenadeItem.Count)
                        {
                            var element = listGrenadeItem.ElementAt(resultSlot);
                            if (element.Value != null)
                            {
                                // Huỷ và xoá hết trong trong Dictionary
                                var removeItem1 = listGrenadeItem.ElementAt(resultSlot);
                                Object.Destroy(removeItem1.Value.bullet.gameObject);
                                var removeItem2 = listGrenadeItem.ElementAt(resultSlot);
                                Object.Destroy(removeItem2.Value.gameObject);
                                listGrenadeItem.Remove(listGrenadeItem.ElementAt(resultSlot).Value.gunPrefab);
                            }
                        }

                        // Starts the new grenade at zero, so the amount given to RefillAmmo is
                        // added onto an empty count.
                        baseGun.CurrentAmmo = 0;
                        AddGrenade(baseGun, amount);

                        if (transParent != null && transParent.CompareTag("Player"))
                        {
                            // Stays an empty list when neither controller was found, so the slot
                            // update below is skipped.
                            System.Collections.Generic.List<Image> list = new System.Collections.Generic.List<Image>();
                            if (playerController != null)
                            {
                                list = playerController.listSlotGrenadeUI;
                            }
                            else if (playerNet != null)
                            {
                                list = playerNet.listSlotGrenadeUI;
                            }

                            if (list != null)
                            {
                                if (resultSlot < list.Count)
                                {
                                    // Shows the item's icon at full opacity in the matching HUD
                                    // slot image.
                                    list[resultSlot].sprite = SpriteRepository.GetWeaponItemSprite(configRecord.iconName);
                                    list[resultSlot].SetNativeSize();
                                    list[resultSlot].color = new Color(1f, 1f, 1f, 1f);
                                    if (resultSlot < list.Count && resultSlot < listGrenadeItem.Count)
                                    {
                                        // The child text named amount_Extra shows the ammo of the
                                        // entry that now sits at this slot position.
                                        list[resultSlot].transform.FindChild("amount_Extra").GetComponent<TextMeshProUGUI>().text = listGrenadeItem.ElementAt(resultSlot).Value.CurrentAmmo.ToString();
                                    }
                                }
                            }
                        }
                    }
                    else
                    {
                        // Same replacement as for grenades: an item gun already at this slot loses
                        // its bullet and gun objects and its key before the new gun is added.
                        if (resultSlot < listGuns.Count)
                        {
                            var element = listGuns.ElementAt(resultSlot);
                            if (element.Value != null)
                            {
                                // Huỷ và xoá hết trong trong Dictionary
                                var removeItem1 = listGuns.ElementAt(resultSlot);
                                Object.Destroy(removeItem1.Value.bullet.gameObject);
                                var removeItem2 = listGuns.ElementAt(resultSlot);
                                Object.Destroy(removeItem2.Value.gameObject);
                                listGuns.Remove(listGuns.ElementAt(resultSlot).Value.gunPrefab);
                            }
                        }

                        // Starts the new gun at zero, so the amount given to RefillAmmo is added
                        // onto an empty count.
                        baseGun.CurrentAmmo = 0;
                        AddGun(baseGun, amount);

                        if (transParent != null && transParent.CompareTag("Player"))
                        {
                            System.Collections.Generic.List<Image> list = new System.Collections.Generic.List<Image>();
                            if (playerController != null)
                            {
                                list = playerController.listSlotItemUI;
                            }
                            else if (playerNet != null)
                            {
                                list = playerNet.listSlotItemUI;
                            }

                            if (list != null)
                            {
                                if (resultSlot < list.Count)
                                {
                                    list[resultSlot].sprite = SpriteRepository.GetWeaponItemSprite(configRecord.iconName);
                                    list[resultSlot].SetNativeSize();
                                    list[resultSlot].color = new Color(1f, 1f, 1f, 1f);
                                    if (resultSlot < list.Count && resultSlot < listGuns.Count)
                                    {
                                        list[resultSlot].transform.FindChild("amount_Extra").GetComponent<TextMeshProUGUI>().text = listGuns.ElementAt(resultSlot).Value.CurrentAmmo.ToString();
                                    }
                                }
                            }
                        }
                    }

                    // Only reached when a new gun was loaded, so refills of held items never raise
                    // OnAddedWeaponItem.
                    if (OnAddedWeaponItem != null)
                    {
                        OnAddedWeaponItem(baseGun);
                    }
                }
                else
                {
                    Debug.LogError("Can't find weapon with name = " + itemName);
                }
            }
            else
            {
                Debug.LogError("Can't find config gun with name = " + itemName);
            }
        }

        // Moves grenade slots past the two item-gun slots. Example: grenade index 1 returns 3,
        // matching the HUD cooldown slot used in Update.
        if (isGrenade)
        {
            resultSlot += 2;
        }

        return resultSlot;
    }

    /// <summary>
    /// Ưu tiên vũ khí luôn luôn ở 2 chỗ
    /// </summary>
    /// <returns></returns>
    int CheckWeaponsSlotEmpty()
    {
        // Lets the weapon list grow only to two entries: it returns 0 when empty and 1 with one
        // gun. From two guns on, only a gun with no ammo can be replaced, and a loaded pair gives
        // -1.
        if (listGuns.Count == 0)
        {
            return 0;
        }
        else if (listGuns.Count == 1)
        {
            return 1;
        }

        // Remove vũ khí hết đạn
        int index = 0;
        foreach (var item in listGuns)
        {
            if (item.Value.CurrentAmmo <= 0)
            {
                return index;
            }
            index++;
        }

        return -1;
    }

    int CheckGrenadeSlotEmpty()
    {
        // Returns 0 only when no grenade is held. Otherwise only a grenade with no ammo can be
        // replaced, so a single loaded grenade blocks any new grenade type with -1.
        if (listGrenadeItem.Count == 0)
        {
            return 0;
        }

        // Remove vũ khí hết đạn
        int index = 0;
        foreach (var item in listGrenadeItem)
        {
            if (item.Value.CurrentAmmo <= 0)
            {
                return index;
            }
            index++;
        }

        return -1;
    }

    /// <summary>
    /// true is ok false is not
    /// </summary>
    /// <param name="itemName"></param>
    /// <returns></returns>
    public bool PreCheckGetItem(string itemName)
    {
        // Runs the same checks as AddGunByItemName without changing anything. Held items always
        // pass. A name with no config record logs an error but still returns true.
        if (listGuns.ContainsKey(itemName))
        {
            foreach (var item in listGuns)
            {
                if (item.Key == itemName)
                {
                    return true;
                }
            }
        }
        else if (listGrenadeItem.ContainsKey(itemName))
        {
            foreach (var item in listGrenadeItem)
            {
                if (item.Key == itemName)
                {
                    return true;
                }
            }
        }
        else
        {
            ConfigGunRecord configRecord = SGConfigManager.configGun.GetGunByName(itemName);

            if (configRecord != null)
            {
                var isGrenade = configRecord.isGrenadeType;
                int resultSlot;

                if (isGrenade)
                {
                    resultSlot = CheckGrenadeSlotEmpty();
                    if (resultSlot == -1) return false;
                }
                else
                {
                    resultSlot = CheckWeaponsSlotEmpty();
                    if (resultSlot == -1) return false;
                }
            }
            else
            {
                Debug.LogError("Can't find config gun with name = " + itemName);
            }
        }

        return true;
    }

    public void OnBuffDamageByItem(float _extraBuff)
    {
        // Overwrites, not adds: every main, item and grenade bullet gets exactly this rate, and
        // the special skill gets the same value.
        for (int i = 0; i < mainGuns.Count; i++)
        {
            mainGuns[i].bullet.rateItemBuffDamage = _extraBuff;
        }

        foreach (var item in listGuns)
        {
            item.Value.bullet.rateItemBuffDamage = _extraBuff;
        }

        foreach (var item in listGrenadeItem)
        {
            item.Value.bullet.rateItemBuffDamage = _extraBuff;
        }

        if (specialSkill != null)
        {
            specialSkill.BuffDamageSpecialSkill(_extraBuff);
        }
    }

    public void OnResetBuffDamageItem()
    {
        // Puts every bullet's item buff and the special skill's buff back to 0, undoing
        // OnBuffDamageByItem.
        for (int i = 0; i < mainGuns.Count; i++)
        {
            mainGuns[i].bullet.rateItemBuffDamage = 0;
        }

        foreach (var item in listGuns)
        {
            item.Value.bullet.rateItemBuffDamage = 0;
        }

        foreach (var item in listGrenadeItem)
        {
            item.Value.bullet.rateItemBuffDamage = 0;
        }

        if (specialSkill != null)
        {
            specialSkill.BuffDamageSpecialSkill(0);
        }
    }
}
