/*
 * Apply caches whichever controller the caster has, bot or network, and loads the last-breath
 * effect under the particle container once. _Update then checks the HP threshold every frame and
 * applies the result to the damage rate of every bullet source. It also toggles the player's
 * effect icon and the effect object to match.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Deal extra damage when HP is lower than n% HP Max
/// </summary>

public class VanPassiveSkill : BaseSkill {
	
	BaseController controller;
	PlayerControllerNetwork pNet;
	private GameObject fx;

	[SerializeField] float valueMinHPActive = 0.2f;
	[SerializeField] float damageRate = 1f;

	public override void Apply ()
	{
		base.Apply ();
		skillTarget = SkillTargeting.Self;

		if (caster.GetComponent<BaseController>() != null) {
			controller = (caster.GetComponent<BaseController> ());
		} else if (caster.GetComponent<PlayerControllerNetwork>() != null) {
			pNet = (caster.GetComponent<PlayerControllerNetwork>());
		}

		if (fx == null) {
			fx = SGGameObjectUtils.LoadGameObject(carProps.particlesContainer, "Prefabs/Effects/lastbreath_fx");
			fx.transform.localScale = new Vector3(0.5f, 0.5f, 0.5f);
			fx.transform.localRotation = Quaternion.Euler(-90, 0, 0);
			fx.transform.localPosition = new Vector3(0, 0.75f, -0.12f);
		}
	}

	public override void _Update ()
	{
		base._Update ();
		if(caster == null)
			return;
		bool isActive = false;
		if (controller) {
			// The threshold is a fraction of max HP: with maxHP 1000 and the default 0.2, the
			// bonus is active at 200 HP or less.
			isActive = (controller.GetCurrentHP <= controller.maxHP * valueMinHPActive);
		} else if (pNet) {
			isActive = (pNet.currentHP <= pNet.maxHP * valueMinHPActive);
		}

		if(caster.CompareTag("Player"))
		{
			if(isActive)
			{
				ManualSingletonMono<EffectIcon>.Instance.AddEffectIcon(effectIconId);
			}
			else
			{
				ManualSingletonMono<EffectIcon>.Instance.RemoveEffectIcon(effectIconId);
			}
		}

		// The rate is rewritten every frame, so it falls back to 0 as soon as HP rises above the
		// threshold.
		float newDamageRate = !isActive ? 0 : damageRate;

		for (int i = 0; i < carProps.gunner.mainGuns.Count; i++) {
			carProps.gunner.mainGuns[i].bullet.RateDamage = newDamageRate;
		}
		foreach(KeyValuePair<string,BaseGun> entry in carProps.gunner.ListGuns)
		{
            entry.Value.bullet.RateDamage = newDamageRate;
		}
		if (carProps.gunner.specialSkill) {
			(carProps.gunner.specialSkill as BusSpecialGun).bullet.RateDamage = newDamageRate;
		}

		// SetActive is called only when the state changes, not every frame.
		if (fx != null)
		{
			if(isActive)
			{
				if(!fx.activeSelf)
				{
					fx.SetActive(true);
				}
			}
			else
			{
				if(fx.activeSelf)
				{
					fx.SetActive(false);
				}
			}
		}
	}
}
