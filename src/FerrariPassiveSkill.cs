/*
 * Self-targeting passive giving bullets an extra damage rate against burning cars: Apply sets
 * rateBurningDamage on each main gun, and the handler applies it to guns the gunner later reports
 * as added.
 */
using UnityEngine;

public class FerrariPassiveSkill : BaseSkill {

	[SerializeField]
	[Tooltip("Increase damage rate value if attacking cars which have burning effect")]
	private float extraDamageRate = 0.15f;

	public override void Apply ()
	{
		base.Apply ();
		skillTarget = SkillTargeting.Self;

		if (carProps != null)
		{
			// Main Guns
			for (int i = 0; i < carProps.gunner.mainGuns.Count; i++) {
				carProps.gunner.mainGuns[i].bullet.rateBurningDamage = extraDamageRate;
			}
			// Subscribed once per Apply, so guns picked up afterwards get the same burning rate.
			carProps.gunner.OnAddedWeaponItem += HandleOnAddedWeaponItem;
		}
	}

	void HandleOnAddedWeaponItem (BaseGun gun)
	{
		gun.bullet.rateBurningDamage = extraDamageRate;
	}
}
