/*
 * Nitro support skill that boosts the caster's car for duration seconds. UseOnTargetSelf starts
 * the boost coroutine offline and only reports success for a networked car, whose boost comes from
 * DoActiveSupportSkill. The coroutine clears slow and burning effects, doubles max speed, raises
 * anti-roll and engine pitch and switches cameras. After duration it eases speed back down before
 * restoring anti-roll. m_usingNitro tells _Update when the boost is running.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;
using System.Linq;

public class NitroSkill : BaseSkill
{
    private bool m_usingNitro;

    public override void Apply()
    {
        base.Apply();
        skillTarget = SkillTargeting.Self;

        if (activeSound == null)
            activeSound = Resources.Load<AudioClip>("Audio/CarSFX/Support Skills/Nitro_01");
    }

    public override bool UseOnTargetSelf()
    {
        base.UseOnTargetSelf();

        if (caster != null)
        {
            if (caster.GetComponent<BaseController>() != null)
            {
                caster.GetComponent<MonoBehaviour>().StartCoroutine(UseNitro_Coroutine());
                return true;
            }
            else if (caster.GetComponent<PlayerControllerNetwork>() != null)
            {
                return true;
            }
        }
        return false;
    }

    public override void _Update()
    {
        base._Update();
        // While the boost runs on a Player caster, MainUI.v is held at 1 every frame.
        if (m_usingNitro && caster.CompareTag("Player"))
            MainUI.v = 1;
        // The cooldown indicator, when assigned, is shown only once the cooldown has reached zero.
        if (ManualSingletonMono<MainUI>.Instance.cooldownNitro)
            ManualSingletonMono<MainUI>.Instance.cooldownNitro.gameObject.SetActive(m_currentTimeCooldown <= 0);
    }

    private IEnumerator UseNitro_Coroutine()
    {
        m_usingNitro = true;
        // remove slow and burn status effect
        for (int i = carProps.statusEffectManager.dictEffects.Count - 1; i >= 0; i--)
        {
            // Entries are visited by index from the end instead of with foreach, because removing
            // from a Dictionary while enumerating it throws; ElementAt walks the dictionary on
            // each step.
            StatusEffect effect = carProps.statusEffectManager.dictEffects.ElementAt(i).Value;
            if (effect is SlowEffect || effect is BurningEffect)
            {
                effect.EndEffect();
                // The effect's icon is removed whatever the caster's tag.
                ManualSingletonMono<EffectIcon>.Instance.RemoveEffectIcon(effect.effectId);
                carProps.statusEffectManager.dictEffects.Remove(effect.id);
            }
        }
        carProps.particleSpeed.SetActive(true);

        if (caster.CompareTag("Player"))
        {
            ManualSingletonMono<EffectIcon>.Instance.AddEffectIcon(effectIconId);
            Camera.main.GetComponent<SmoothFollow>().SwitchToNitroCam();
            carProps.camTarget.GetComponent<SmoothFollow>().SwitchToNitroCam();
        }
        RCCCarControllerV2 carController = caster.GetComponent<RCCCarControllerV2>();
        // antiRoll is saved so it can be put back only after the slowdown loop below.
        float tempAntiRoll = carController.antiRoll;
        carController.antiRoll = 50000;
        carController.maxEngineSoundPitch = 1.25f;
        carProps.isUsingNitro = true;
        carController.maxspeed = carController.originSpeed * 2;

        yield return new WaitForSeconds(duration);
        carController.maxEngineSoundPitch = 1;
        carProps.isUsingNitro = false;
        if (caster.CompareTag("Player"))
        {
            Camera.main.GetComponent<SmoothFollow>().SwitchToNormalCam();
            carProps.camTarget.GetComponent<SmoothFollow>().SwitchToNormalCam();
        }
        m_usingNitro = false;
        carProps.particleSpeed.SetActive(false);

        carController.maxspeed = carController.originSpeed;
        // Speed drops by 5 per frame until it is at or below originSpeed. From 180 with
        // originSpeed 100, that takes 16 frames.
        while (carController.speed > carController.originSpeed)
        {
            carController.speed -= 5;
            yield return null;
        }

        carController.antiRoll = tempAntiRoll;
        if (caster.CompareTag("Player"))
            ManualSingletonMono<EffectIcon>.Instance.RemoveEffectIcon(effectIconId);
    }

    public override void DoActiveSupportSkill()
    {
        base.DoActiveSupportSkill();
        caster.GetComponent<MonoBehaviour>().StartCoroutine(UseNitro_Coroutine());
    }
}
