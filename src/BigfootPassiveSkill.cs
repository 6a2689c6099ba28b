/*
 * Self-targeting passive: each time the base passive check succeeds, it refills the car's special
 * skill by one, and it still reports success when carProps is null.
 */
using UnityEngine;

public class BigfootPassiveSkill : BaseSkill {

	public override void Apply ()
	{
		base.Apply ();
		skillTarget = SkillTargeting.Self;
	}

	public override bool DoActivePassiveSkill (SkillCondition _skillCondition)
	{
		if(base.DoActivePassiveSkill(_skillCondition))
		{
			if(carProps != null)
			{
				carProps.gunner.specialSkill.RefillAmount(1);
			}
			return true;	
		}
		return false;
	}
}
