/*
 * Self-targeting passive adding criticalRate to the car's critical rate; each Apply call adds it
 * again.
 */
using UnityEngine;

public class MotorPassiveSkill : BaseSkill {

	public float criticalRate = 0.25f;

	public override void Apply ()
	{
		base.Apply ();
		skillTarget = SkillTargeting.Self;

		carProps.criticalRate += criticalRate;
	}
}
