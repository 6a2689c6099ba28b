/*
 * Attaches a damage-over-time virus effect to a target car and plays a sound at the target, but
 * only when the line of sight to that car is clear. InitSpecialSkill builds one template effect
 * from the skill properties. Each successful OnUse clones that template and scales the clone's
 * damage by extraDmg.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class AmbulanceSpecialSkill : BaseSpecialSkill
{
    public float extraDmg { get; set; }
    private VirusEffect virusEffect;
    private AudioClip voice;

    public override void InitSpecialSkill(SpecialSkillProperties? props)
    {
        base.InitSpecialSkill(props);
        virusEffect = Instantiate(Resources.Load("Ability/StatusEffect/Virus")) as VirusEffect;
        virusEffect.ownerID = ownerId;

        if (props != null)
        {
            // Damage is kineticDamage scaled by the car's stamina percent and truncated to short,
            // e.g. 200 * 50 / 100 = 100.
            virusEffect.totalDamageVirus = (short)(props.Value.kineticDamage * rootCarProps.statStaminaPercent / 100f);
            virusEffect.duration = props.Value.durationEffect;
        }
    }

    public override void Start()
    {
        base.Start();

        activeSound = Resources.Load<AudioClip>("Audio/CarSFX/Ambulance/" + activeSoundName);
    }

    public override void OnUpdate()
    {
        base.OnUpdate();
    }

    public override bool OnUse(Vector3 position, Quaternion dir, Transform target, List<Collider> listIgnoreCols = null, bool isCriticalDamage = false)
    {
        if (target == null)
            return false;

        RaycastHit hit;
        // Linecast from this car to the target's com point with the given layer mask; hitting a
        // non-car object, or a Player-tagged caster hitting an Ally-tagged car, cancels the use.
        if (Physics.Linecast(transform.position, target.GetComponent<CarProperties>().com.position, out hit, 294912))
        {
            if (hit.transform.GetComponent<CarProperties>() == null || (transform.CompareTag("Player") && hit.transform.CompareTag("Ally")))
            {
                return false;
            }
        }


        if (base.OnUse(position, dir, target, listIgnoreCols, isCriticalDamage))
        {
            if (target != null)
            {
                // Each target gets its own clone; template damage 100 with extraDmg 0.5 gives 150.
                VirusEffect effect = Instantiate(virusEffect);
                effect.totalDamageVirus = (short)(virusEffect.totalDamageVirus * (1 + extraDmg));
                target.GetComponent<CarProperties>().statusEffectManager.AddEffect(effect, target.gameObject);

                CustomMusicController.instance.Play3DSFX(activeSound, target.position, 0, volume:CustomMusicController.VOLUME_SFX);

            }
            else
                return false;
            return true;
        }
        return false;
    }
}
