/*
 * Fires a volley of three pooled spider mines that carry the car's kinetic, explosive and burning
 * damage. InitSpecialSkill scales the template bullet by stamina and, for AI cars, by their damage
 * percent. It also clones the bullet's status effects so their duration, owner and burn total can
 * be set per skill. OnUse fires the mines directly when a controller is present, or, for the local
 * online player, sends a command with a name built from the static incrementIdx counter; the
 * string overload of FireTriGrenade rebuilds one mine from such a name. Mine damage, speed and
 * lifetime are the template values raised by rateMineDamage, extraSpeed and extraDuration.
 */
using PathologicalGames;
using UnityEngine;
using System.Collections.Generic;
using DarkTonic.MasterAudio;

public class HummerSpecialSkill : BaseSpecialSkill
{
    /// <summary>
    /// Template whose damage, speed, lifetime and effects are copied onto each spawned mine.
    /// </summary>
    public BaseProjectile bullet;
    public float extraSpeed { get; set; }
    public float extraDuration { get; set; }

    /// <summary>
    /// Fraction added to mine and burn damage, e.g. 0.2 turns 50 kinetic damage into 60.
    /// </summary>
    [HideInInspector]
    public float rateMineDamage;

    private AudioClip voice;

    /// <summary>
    /// Burn total from props, kept unscaled so each fire can apply rateMineDamage to it again.
    /// </summary>
    private short _burningDamage;

    /// <summary>
    /// Static, so one counter is shared by every instance of this class.
    /// </summary>
    public static int incrementIdx;

    protected override void Awake()
    {
        base.Awake();
        activeSound = Resources.Load<AudioClip>("Audio/CarSFX/Humvee/" + activeSoundName);
        hitSound = Resources.Load<AudioClip>("Audio/CarSFX/Humvee/" + hitSoundName);
    }

    public override void InitSpecialSkill(SpecialSkillProperties? props)
    {
        base.InitSpecialSkill(props);

        bullet.OwnerId = ownerId;

        if (props != null)
        {
            // Stamina scales the base damage, e.g. 200 at a stamina percent of 80 gives 160.
            bullet.kineticDamage = (short)(props.Value.kineticDamage * rootCarProps.statStaminaPercent / 100f);
            bullet.explosiveDamage = (short)(props.Value.explosiveDamage * rootCarProps.statStaminaPercent / 100f);
            _burningDamage = props.Value.burningDamage;
        }

        if (transform.root.GetComponent<AIController>() != null)
        {
            // AI cars scale it again by their damage percent, e.g. 160 at 0.5 gives 80.
            bullet.kineticDamage = (short)(bullet.kineticDamage * transform.root.GetComponent<AIController>().damagePercent);
            bullet.explosiveDamage = (short)(bullet.explosiveDamage * transform.root.GetComponent<AIController>().damagePercent);
        }

        for (int i = 0; i < bullet.statusEffect.Count; i++)
        {
            // Instantiate makes a copy, so the per-skill values written below do not change the
            // shared effect asset.
            bullet.statusEffect[i] = (StatusEffect)Instantiate(bullet.statusEffect[i]);
            // The duration comes from props when they are set; otherwise the template's duration
            // is kept.
            if (props != null)
                bullet.statusEffect[i].duration = props.Value.durationEffect;
            bullet.statusEffect[i].ownerID = bullet.OwnerId;
            // The burn total follows the same rule as mine damage: 40 with rateMineDamage 0.5
            // gives 60.
            if (bullet.statusEffect[i] is BurningEffect)
                ((BurningEffect)bullet.statusEffect[i]).totalDamageBurning = (short)(_burningDamage * (1 + rateMineDamage));
        }
    }

    public override void BuffDamageSpecialSkill(float _buffPercent)
    {
        base.BuffDamageSpecialSkill(_buffPercent);
        // Adds to the bullet's buff rate, so repeated buffs stack.
        bullet.rateItemBuffDamage += _buffPercent;
    }

    public override void Start()
    {
        base.Start();
    }

    public override void OnUpdate()
    {
        base.OnUpdate();
    }

    public override bool OnUse(Vector3 position, Quaternion dir, Transform target,
                              List<Collider> listIgnoreCols = null, bool isCriticalDamage = false)
    {
        if (base.OnUse(position, dir, target, listIgnoreCols, isCriticalDamage))
        {
            // With a controller present the mines spawn here; otherwise only the local online
            // player's instance asks the server to fire.
            if (controller != null)
                FireTriGrenade(position, dir, target, listIgnoreCols);
            else if (pNet && pNet.isLocalPlayer)
            {
                // Three consecutive indices joined by underscores, e.g. a counter of 7 gives
                // "7_8_9"; the counter then moves on by three.
                var spiderMineName = incrementIdx + "_" + (incrementIdx + 1) + "_" + (incrementIdx + 2);
                pNet.GetComponent<PlayerSkillCommands>()
                    .CallCmdFireSpiderMine(spiderMineName, pNet.unetId, position, DataCompression.WriteCompressedRotation(dir));
                incrementIdx += 3;
            }
            return true;
        }
        return false;
    }

    /// <summary>
    /// Spawns three mines at trans, each with its own index and name, and plays the fire sound
    /// once, for the first.
    /// </summary>
    public void FireTriGrenade(Vector3 position, Quaternion dir, Transform target, List<Collider> listIgnoreCols = null)
    {
        for (int i = 0; i < 3; i++)
        {
            var pool = PoolManager.Pools[DefinedPoolName.PROJECTILES];
            var grenadeTrans = pool.Spawn(projectileName);
            var grenade = grenadeTrans.GetComponent<SpiderMine>();
            grenade.OwnerId = ownerId;
            // Incremented before use and reset to 0 once it passes 200, so idxId stays between 0
            // and 200.
            incrementIdx++;
            if (incrementIdx > 200)
                incrementIdx = 0;
            grenade.idxId = incrementIdx;
            grenade.name = "SpiderMine_" + ownerId + "_" + incrementIdx;
            grenade.kineticDamage = (short)(bullet.kineticDamage + bullet.kineticDamage * rateMineDamage);
            grenade.explosiveDamage = (short)(bullet.explosiveDamage + bullet.explosiveDamage * rateMineDamage);
            grenade.speed = bullet.speed * (1 + extraSpeed);
            grenade.timeDestroy = bullet.timeDestroy * (1 + extraDuration);
            if (bullet.statusEffect != null)
            {
                // Cleared first so a pooled mine keeps no effects from an earlier shot.
                grenade.statusEffect.Clear();
                for (int j = 0; j < bullet.statusEffect.Count; j++)
                {
                    // The mine gets the same effect objects as bullet, not copies, so the burn
                    // total set here is shared with the template and the other mines.
                    grenade.statusEffect.Add(bullet.statusEffect[j]);
                    if (grenade.statusEffect[j] is BurningEffect)
                        ((BurningEffect)grenade.statusEffect[j]).totalDamageBurning = (short)(_burningDamage + _burningDamage * rateMineDamage);
                }
            }
            //ignore current car
            if (listIgnoreCols != null)
            {
                // The collider is switched on first; only enabled colliders on active objects are
                // then paired with IgnoreCollision.
                grenade.GetComponent<Collider>().enabled = true;
                for (int j = 0; j < listIgnoreCols.Count; j++)
                {
                    if (listIgnoreCols[j].enabled && listIgnoreCols[j].gameObject.activeSelf)
                        Physics.IgnoreCollision(grenade.GetComponent<Collider>(), listIgnoreCols[j]);
                }
            }
            grenade.Target = null;
            grenade.transform.position = trans.position;
            // Each mine gets its slot 0, 1 or 2 while all three share the same position and
            // rotation.
            grenade.idxGrenade = (byte)i;
            grenade.transform.rotation = trans.rotation;
            grenade.DoAfterFire();
            if (i == 0)
            {
                CustomMusicController.instance.Play3DSFX(activeSound,
                                                         trans.position,
                                                         0f,
                                                         isVoice: false,
                                                         volume: CustomMusicController.VOLUME_SFX);
            }
        }
    }

    /// <summary>
    /// Rebuilds one mine from a name with at least four underscore-separated parts: parts 0 to 2
    /// become its name, part 2 its idxId and part 3 its slot in the volley. int.Parse throws if
    /// those parts are not whole numbers.
    /// </summary>
    public void FireTriGrenade(Vector3 position, Vector3 rot, string nameSpiderMine)
    {
        var splitName = nameSpiderMine.Split('_');
        var pool = PoolManager.Pools[DefinedPoolName.PROJECTILES];
        var grenadeTrans = pool.Spawn(projectileName);
        var grenade = grenadeTrans.GetComponent<SpiderMine>();
        // isOnline records whether the owning car is network-driven.
        if (transform.root.GetComponent<PlayerControllerNetwork>() != null)
            grenade.isOnline = true;
        else
            grenade.isOnline = false;
        grenade.OwnerId = ownerId;
        grenade.idxId = int.Parse(splitName[2]);
        grenade.name = splitName[0] + "_" + splitName[1] + "_" + splitName[2];
        // Same multiplier as the local path, e.g. 50 with rateMineDamage 0.2 gives 60.
        grenade.kineticDamage = (short)(bullet.kineticDamage * (1 + rateMineDamage));
        grenade.explosiveDamage = (short)(bullet.explosiveDamage * (1 + rateMineDamage));
        if (bullet.statusEffect != null)
        {
            grenade.statusEffect.Clear();
            for (int j = 0; j < bullet.statusEffect.Count; j++)
            {
                grenade.statusEffect.Add(bullet.statusEffect[j]);
                // The owner is written onto the shared effect objects before the mine fires.
                grenade.statusEffect[j].ownerID = ownerId;
                if (grenade.statusEffect[j] is BurningEffect)
                    ((BurningEffect)grenade.statusEffect[j]).totalDamageBurning = (short)(_burningDamage + _burningDamage * rateMineDamage);
            }
        }
        //ignore current car
        if (pNet != null && pNet.carProps.listIgnoreCol != null)
        {
            grenade.GetComponent<Collider>().enabled = true;
            for (int j = 0; j < pNet.carProps.listIgnoreCol.Count; j++)
            {
                if (pNet.carProps.listIgnoreCol[j].enabled && pNet.carProps.listIgnoreCol[j].gameObject.activeSelf)
                    Physics.IgnoreCollision(grenade.GetComponent<Collider>(), pNet.carProps.listIgnoreCol[j]);
            }
        }
        grenade.Target = null;
        grenade.transform.position = trans.position;
        grenade.idxGrenade = int.Parse(splitName[3]);
        grenade.transform.rotation = Quaternion.Euler(rot);
        grenade.DoAfterFire();
        // Only the mine in slot 0 plays the fire sound, so a volley sounds once.
        if (grenade.idxGrenade == 0)
        {
            CustomMusicController.instance.Play3DSFX(activeSound,
                                                     trans.position,
                                                     0f,
                                                     isVoice: false,
                                                     volume: CustomMusicController.VOLUME_SFX);
        }
    }
}
