/*
 * Fires a laser beam after a charge effect. InitSpecialSkill sets the beam's base damage and
 * lifetime from props, scaled by stamina and an AI car's damage percent, and stores them as
 * originLaserDamage and originDuration. It also detaches the beam from the car and, on the car's
 * death, reattaches it and despawns any charge effect. Each shot rebuilds damage and lifetime from
 * the stored values, so buffs and extras do not compound. OnUse starts FireLaser, which shows
 * chargeFx for timeCharge seconds and then fires locally, or, for the local online player, sends a
 * server command whose result is handled by ActiveLaserBeam.
 */
using System.Collections;
using PathologicalGames;
using UnityEngine;
using System.Collections.Generic;

using DarkTonic.MasterAudio;

public class MotorSpecialSkill : BaseSpecialSkill
{
    /// <summary>
    /// Seconds the charge effect is shown before the beam fires.
    /// </summary>
    [SerializeField]
    private float timeCharge;

    public float extraDuration { get; set; }
    public float extraDmg { get; set; }

    [SerializeField]
    private LaserBeam bullet;

    [SerializeField]
    private GameObject chargeFx;

    private AudioClip voice;

    /// <summary>
    /// Charge effect currently spawned; the death handler despawns it if it is set.
    /// </summary>
    private Transform tsCharge;

    public override void InitSpecialSkill(SpecialSkillProperties? props)
    {
        base.InitSpecialSkill(props);
        bullet.OwnerId = ownerId;
        if (props != null)
        {
            // The chained assignment sets both the beam and the stored base, so later buffs start
            // from this value.
            originLaserDamage = bullet.kineticDamage = (short)(props.Value.kineticDamage * rootCarProps.statStaminaPercent / 100f);
            originDuration = bullet.timeDestroy = props.Value.timeDestroy;
        }
        if (transform.root.GetComponent<AIController>() != null)
        {
            originLaserDamage = bullet.kineticDamage = (short)(bullet.kineticDamage * transform.root.GetComponent<AIController>().damagePercent);
        }

        //if attacker is destroyed
        bullet.transform.SetParent(null);
        rootCarEvent.OnDieEvent += ()=>
        {
            if (bullet != null)
            {
                bullet.transform.SetParent(trans);
                if (tsCharge != null)
                {
                    var poolEff = PoolManager.Pools[DefinedPoolName.EFFECTS];
                    poolEff.Despawn(tsCharge);
                }
            }
        };
    }

    /// <summary>
    /// Base values that every shot recomputes damage and lifetime from.
    /// </summary>
    private short originLaserDamage;
    private float originDuration;
    private float buffDamagePercent;

    public override void BuffDamageSpecialSkill(float _buffPercent)
    {
        base.BuffDamageSpecialSkill(_buffPercent);
        // Buff from the base, e.g. 100 at 0.2 gives 120; the buff is kept for the next shot's FireLaser.
        buffDamagePercent = _buffPercent;
        bullet.kineticDamage = (short)(originLaserDamage + originLaserDamage * _buffPercent);
    }

    public override void Start()
    {
        base.Start();
        activeSound = Resources.Load<AudioClip>("Audio/CarSFX/Motor/" + activeSoundName);
    }

    public override bool OnUse(Vector3 position, Quaternion dir, Transform target,
                               List<Collider> listIgnoreCols = null, bool isCriticalDamage = false)
    {
        if (base.OnUse(position, dir, target, listIgnoreCols))
        {
            StartCoroutine(FireLaser(position, dir, target, listIgnoreCols, isCriticalDamage));
            return true;
        }
        return false;
    }

    private IEnumerator FireLaser(Vector3 position, Quaternion dir, Transform target,
                                  List<Collider> listIgnoreCols = null, bool isCriticalDamage = false)
    {
        CustomMusicController.instance.Play3DSFX(activeSound,
                                                 transform.position,
                                                 0f,
                                                 isVoice: false,
                                                 volume: CustomMusicController.VOLUME_SFX);

        bullet.OwnerId = ownerId;
        var criticalDamage = isCriticalDamage ? bullet.CriticalDamage : 0f;
        // e.g. base 100, buff 0.2, critical 0.5 and extraDmg 0.1 give 100 × 1.2 × 1.6 = 192;
        // without a critical hit the result is 100 × 1.2 × 1.1 = 132.
        bullet.kineticDamage = (short)(originLaserDamage * (1 + buffDamagePercent) * (1 + criticalDamage + extraDmg));
        bullet.timeDestroy = originDuration * (1 + extraDuration);
        if (listIgnoreCols != null)
        {
            // The beam is activated so its collider can be told to ignore the listed colliders.
            if (!bullet.gameObject.activeSelf)
                bullet.gameObject.SetActive(true);
            bullet.GetComponent<Collider>().enabled = true;
            for (int i = 0; i < listIgnoreCols.Count; i++)
            {
                if (listIgnoreCols[i].enabled && listIgnoreCols[i].gameObject.activeSelf)
                    Physics.IgnoreCollision(bullet.GetComponent<Collider>(), listIgnoreCols[i]);
            }
        }
        var pos = trans.position;
        // Only the car's yaw is kept, so the beam fires level.
        var rot = Quaternion.Euler(0, rootTrans.rotation.eulerAngles.y, 0);

        var poolEff = PoolManager.Pools[DefinedPoolName.EFFECTS];

        tsCharge = poolEff.Spawn(chargeFx);
        if (tsCharge != null)
        {
            // The beam is hidden during the charge; if no effect spawns, the beam fires without
            // waiting.
            bullet.gameObject.SetActive(false);
            tsCharge.position = pos;
            tsCharge.rotation = rot;
            tsCharge.gameObject.SetActive(true);
            yield return new WaitForSeconds(timeCharge);
            poolEff.Despawn(tsCharge);
        }
        // With a controller present the beam fires here; for the local online player the position
        // and Euler angles go to the server instead.
        if (controller != null)
        {
            bullet.transform.position = pos;
            bullet.transform.rotation = rot;
            bullet.ActiveLaser();
        }
        else if (pNet != null && pNet.isLocalPlayer)
        {
            pNet.GetComponent<PlayerSkillCommands>().CallCmdFireLaserBeam(pos, rot.eulerAngles);
        }
        yield return null;
    }

    /// <summary>
    /// Fires the beam at the given position and Euler rotation, and does nothing while the online
    /// car is dead.
    /// </summary>
    public void ActiveLaserBeam(Vector3 pos, Vector3 rot)
    {
        if (bullet != null)
        {
            if (pNet != null && pNet.carProps.IsDie)
            {
                return;
            }
            bullet.transform.position = pos;
            bullet.transform.rotation = Quaternion.Euler(rot);
            bullet.ActiveLaser();
        }
        else
        {
            Debug.LogError("Laser reference null or inactive???");
        }
    }
}
