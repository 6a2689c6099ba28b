/*
 * Self-targeting passive that sets rateSneakDamage, the extra damage rate for hitting cars from
 * behind, on each main gun's bullet, and copies the same rate onto any gun passed through the
 * gunner's OnAddedWeaponItem event.
 */
using UnityEngine;

public class AssassinPassiveSkill : BaseSkill {

	[SerializeField]
	[Tooltip("Increase damage rate value if attacking cars from behind")]
	private float extraDamageRate = 0.5f;

	public override void Apply ()
	{
		base.Apply ();
		skillTarget = SkillTargeting.Self;

		for (int i = 0; i < carProps.gunner.mainGuns.Count; i++) {
			carProps.gunner.mainGuns[i].bullet.rateSneakDamage = extraDamageRate;
			carProps.gunner.OnAddedWeaponItem += HandleOnAddedWeaponItem;
		}
	}

	void HandleOnAddedWeaponItem (BaseGun gun)
	{
		gun.bullet.rateSneakDamage = extraDamageRate;
	}
}
