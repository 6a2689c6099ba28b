/*
 * Passive that disables whoever damaged the caster. Apply loads the Disable status effect once,
 * and DoActivePassiveSkill resolves the attacker from the projectile or force owner id and adds
 * that effect to the attacker's car. Bot games look the attacker up in SpawnManager, and network
 * games use SGPlayersManager.
 */
using UnityEngine;

public class PolicePassiveSkill : BaseSkill
{
	DisableEffect disableEffect;
	public override void Apply ()
	{
		base.Apply ();
		if (disableEffect == null) 
			disableEffect = Instantiate (Resources.Load ("Ability/StatusEffect/Disable")) as DisableEffect;
	}

	public override bool DoActivePassiveSkill (SkillCondition _skillCondition, object param)
	{
		if (caster == null)
			return false;
		// Only projectile and force damage can trigger it; any other param is rejected before the
		// base check runs.
		if (!(param is BaseProjectile) && !(param is ForceData))
			return false;

		// not disable when damaged by mine or machine bullet
		if(param is MachineProjectile || param is Mine)
			return false;
		if (base.DoActivePassiveSkill (_skillCondition, param))
		{
			uint targetId = 0;
			if (param is BaseProjectile) {
				targetId = (param as BaseProjectile).OwnerId;
			} else if (param is ForceData) {
				targetId = ((ForceData)param).ownerId;
			}

			if(caster.GetComponent<BaseController>() != null)
			{
				// Bot player
				if(BotUnetManager.Instance == null)
				{
					// Enemies are searched first, then the local player by id; an id matching
					// neither leaves target null and nothing is disabled.
					BaseController target = ManualSingletonMono<SpawnManager>.Instance.listEnemyInScene.Find(r => r.id == targetId) as BaseController;

					if(target == null)
					{
						target = (ManualSingletonMono<SpawnManager>.Instance.player.id == targetId) ? ManualSingletonMono<SpawnManager>.Instance.player : null;
					}

					if(target != null)
					{
						// Disable effect
						target.GetComponent<CarProperties>().statusEffectManager.AddEffect(disableEffect, target.gameObject);
					}
				}
			}
			else if(caster.GetComponent<PlayerControllerNetwork>() != null)
			{
				if(Singleton<SGPlayersManager>.Instance.unetPlayers.ContainsKey(targetId))
				{
					PlayerControllerNetwork targetPNET = Singleton<SGPlayersManager>.Instance.unetPlayers[targetId].pNet;

					// An Ally caster never disables the Player-tagged car, and in that case the
					// method returns false.
					if(caster.CompareTag("Ally") && targetPNET.CompareTag("Player"))
					{
						return false;
					}
						
					targetPNET.GetComponent<CarProperties>().statusEffectManager.AddEffect(disableEffect, targetPNET.gameObject);
				}
			}
			// Returns true even when no target was found, because the base check alone decides
			// success.
			return true;				
		}
		return false;
	}
}
