/*
 * Self-targeting passive that makes the car immune to shock through carProps.immuneShock.
 */
using UnityEngine;

public class TeslaPassiveSkill : BaseSkill {

	public override void Apply ()
	{
		base.Apply ();
		skillTarget = SkillTargeting.Self;

		carProps.immuneShock = true;
	}
}
