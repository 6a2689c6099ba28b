/*
 * Self-targeting passive that copies healHpPercent onto the car's properties and, the first time
 * Apply runs, loads the heal particle effect under the car's particle container in a stopped
 * state.
 */
using UnityEngine;

public class AmbulancePassiveSkill : BaseSkill {

	public float healHpPercent = 0.5f;
	public float hpAbsorb = 0.1f;

	public GameObject fx { get; set; }

	public override void Apply ()
	{
		base.Apply ();
		skillTarget = SkillTargeting.Self;
		carProps.healHpPercent = healHpPercent;

		if(fx == null)
		{
			fx = SGGameObjectUtils.LoadGameObject(carProps.particlesContainer, "Prefabs/Effects/Ambulance_heal");
			fx.GetComponent<ParticleSystem>().Stop();
		}
	}
}
