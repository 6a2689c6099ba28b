/*
 * Puts a guilty status effect on a target car that the caster can see. InitSpecialSkill clones the
 * Guilty effect asset, fills its damage, duration, interval and speed factor from props, and
 * remembers the base duration. OnUse first checks the line to the target. It then hands the effect
 * to the target's status manager with this use's extras and turns on the police light, laser
 * particles and sound. Finally it schedules InvokeEndSkill after the effect's duration to turn
 * them off.
 */
using System.Collections;
using UnityEngine;
using System.Collections.Generic;

using DarkTonic.MasterAudio;

public class PoliceSpecialSkill : BaseSpecialSkill
{
    public float extraDuration { get; set; }
    public float extraDmg { get; set; }

    private float extraBuffItem;

    [SerializeField]
    private GameObject lightPolice;

    private GameObject laserFx;

    private GuiltyEffect guiltyEffect;

    private AudioClip voice;
    private float originDurationFx;

    public override void InitSpecialSkill(SpecialSkillProperties? props)
    {
        base.InitSpecialSkill(props);

        // Loaded and cloned, so the values written here stay on this skill's copy.
        guiltyEffect = Instantiate(Resources.Load("Ability/StatusEffect/Guilty")) as GuiltyEffect;
        guiltyEffect.ownerID = ownerId;
        if (props != null)
        {
            guiltyEffect.fixedDamage = (short)(props.Value.kineticDamage * rootCarProps.statStaminaPercent / 100f);
            guiltyEffect.duration = props.Value.durationEffect;
            guiltyEffect.intervalTime = props.Value.extraEffect1;
            guiltyEffect.xDamageBySpeed = props.Value.extraEffect2;
        }
        // The base duration is kept so each use scales from it rather than from the previous use's
        // value.
        originDurationFx = guiltyEffect.duration;
    }

    public override void BuffDamageSpecialSkill(float _buffPercent)
    {
        base.BuffDamageSpecialSkill(_buffPercent);
        // Stored and handed to the effect on the next use.
        extraBuffItem = _buffPercent;
    }

    public override void Start()
    {
        base.Start();
        audioSource.clip = Resources.Load<AudioClip>("Audio/CarSFX/Police/" + activeSoundName);
    }

    public override void OnUpdate()
    {
        base.OnUpdate();
    }

    public override bool OnUse(Vector3 position, Quaternion dir, Transform target,
                               List<Collider> listIgnoreCols = null, bool isCriticalDamage = false)
    {
        // A target is required, and it must have CarProperties for the linecast.
        if (target == null)
            return false;
        RaycastHit hit = new RaycastHit();
        // Linecast toward the target's com against layers 15 and 18. Use fails if the first hit
        // has no CarProperties, or if a Player-tagged caster hits an Ally-tagged car; if nothing
        // is hit, use continues.
        if (Physics.Linecast(trans.position,
                              target.GetComponent<CarProperties>().com.position,
                              out hit,
                              (1 << 15) | (1 << 18)))
        {
            if (hit.transform.GetComponent<CarProperties>() == null ||
                (trans.CompareTag("Player") && hit.transform.CompareTag("Ally")))
                return false;
        }

        if (base.OnUse(position, dir, target, listIgnoreCols, isCriticalDamage))
        {
            if (target != null)
            {
                // e.g. a base of 4 seconds with extraDuration 0.5 gives 6, used for both the
                // effect and InvokeEndSkill.
                var tempDuration = originDurationFx * (1 + extraDuration);
                guiltyEffect.extraBuffItem = extraBuffItem;
                guiltyEffect.extraDmg = extraDmg;
                guiltyEffect.duration = tempDuration;
                // The same effect object is passed on every use.
                target.GetComponent<CarProperties>().statusEffectManager.AddEffect(guiltyEffect, target.gameObject);
                lightPolice.SetActive(true);
                // Created on the first use and reused afterwards.
                if (laserFx == null)
                    laserFx = Instantiate(Resources.Load("Prefabs/Effects/Police_laser_cast")) as GameObject;
                if (audioSource.clip != null)
                {
                    audioSource.mute = CustomMusicController.MuteSFX;
                    audioSource.volume = CustomMusicController.VOLUME_SFX;
                    audioSource.Play();
                }
                StartCoroutine(GuiltyEffect_Coroutine());
                Invoke("InvokeEndSkill", tempDuration);
            }
            else
                return false;
            return true;
        }
        return false;
    }

    private IEnumerator GuiltyEffect_Coroutine()
    {
        laserFx.gameObject.SetActive(true);

        var delay = new WaitForSeconds(0.5f);

        // Moves the laser to the car and replays its particles every half second.
        while (true)
        {
            laserFx.transform.position = trans.position;
            laserFx.GetComponent<ParticleSystem>().Play();
            yield return delay;
        }
    }

    private void InvokeEndSkill()
    {
        lightPolice.SetActive(false);
        laserFx.GetComponent<ParticleSystem>().Stop();
        laserFx.gameObject.SetActive(false);
        if (audioSource.clip != null)
        {
            audioSource.Stop();
        }
    }
}
