/*
 * Blocks skill use on the affected car while the effect lasts. A target tagged Player has its
 * skill UI disabled and the effect icon shown, and any other target with an AIController gets
 * isDisableSkill set. EndEffect clears the same state after the base class raises OnEndEffect.
 */
using UnityEngine;

public class DisableEffect : StatusEffect
{
    public override void ApplyEffect()
    {
        base.ApplyEffect();
        if (target.CompareTag("Player"))
        {
            ManualSingletonMono<MainUI>.Instance.DisableSkillUI(true);
            ManualSingletonMono<EffectIcon>.Instance.AddEffectIcon(effectId);
        }
        else
        {
            if (target.GetComponent<AIController>() != null)
            {
                target.GetComponent<AIController>().isDisableSkill = true;
            }
        }
    }

    public override void EndEffect()
    {
        base.EndEffect();
        if (target.CompareTag("Player"))
        {
            ManualSingletonMono<MainUI>.Instance.DisableSkillUI(false);
        }
        else
        {
            if (target.GetComponent<AIController>() != null)
            {
                target.GetComponent<AIController>().isDisableSkill = false;
            }
        }
    }
    public override void ReapplyEffect(StatusEffect effect)
    {
        base.ReapplyEffect(effect);
        // Restarts the countdown from the incoming effect's duration; unlike the base ApplyEffect,
        // the target's statusDuration is not added here.
        timeRemaining = effect.duration;
        if (target.CompareTag("Player"))
        {
            ManualSingletonMono<MainUI>.Instance.DisableSkillUI(true);
        }
    }
}
