/*
 * Self-targeting passive that raises the Hummer special skill's mine damage rate on each
 * successful activation, capped at maxExtraDamageRate, and shows an effect icon for the local
 * player.
 */
using UnityEngine;

public class HummerPassiveSkill : BaseSkill {

	float curExtraDamagePercent;

	[SerializeField]
	float extraDamageRateEachKill = 0.1f;
	[SerializeField]
	float maxExtraDamageRate = 0.5f;

	public override void Apply ()
	{
		base.Apply ();
		skillTarget = SkillTargeting.Self;
	}

	public override bool DoActivePassiveSkill (SkillCondition _skillCondition)
	{
		if(base.DoActivePassiveSkill(_skillCondition))
		{
			curExtraDamagePercent += extraDamageRateEachKill;
			// With the defaults, five activations give 0.1, 0.2, …, 0.5; any further activation
			// stays at 0.5.
			curExtraDamagePercent = Mathf.Clamp(curExtraDamagePercent,0,maxExtraDamageRate);

			if(carProps != null)
			{
				if(carProps.gunner.specialSkill)
				{
					(carProps.gunner.specialSkill as HummerSpecialSkill).rateMineDamage = curExtraDamagePercent;
				}
			}

			if(caster.CompareTag("Player"))
			{
				ManualSingletonMono<EffectIcon>.Instance.AddEffectIcon(effectIconId);
			}

			return true;
		}
		return false;
	}
}
