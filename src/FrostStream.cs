/*
 * Implements a frost stream that, like a flame thrower, collects targets through trigger events
 * and damages them on a fixed timer. On each tick it plays the fire sound once, lowers guard or
 * HP, puts a fresh frost effect on targets that lack one and raises a frost-damage event. It also
 * adds every entry of statusEffect to each target. Awake prepares the effect copies and the sound,
 * and OnDisable clears the target list when the object is switched off.
 */
using System.Collections.Generic;
using UnityEngine;
using PathologicalGames;


public class FrostStream : BaseProjectile
{
	[SerializeField]
	private float timeTakeDamage = 0.1f;

	private float m_timeTakeDamage;

	private List<GameObject> listTriggerObjects = new List<GameObject>();

	/// <summary>
	/// Frost template loaded once in Awake; every target that receives one gets its own clone made
	/// from it.
	/// </summary>
	private FrostEffect frostEffect;

	protected override void Awake()
	{
		base.Awake();
		// The load result is instantiated so later clones come from a runtime copy rather than the
		// resource asset.
		frostEffect = Object.Instantiate(Resources.Load("Ability/StatusEffect/Frost")) as FrostEffect;
		fireSound = Resources.Load<AudioClip>(string.Format("Audio/CarSFX/Icecream/{0}", fireSoundName));
		if (statusEffect != null)
		{
			for (int i = 0; i < statusEffect.Count; i++)
			{
				// Each inspector-assigned effect is replaced by a clone, so changes made while it
				// runs do not touch the shared asset.
				statusEffect[i] = (StatusEffect)Object.Instantiate(statusEffect[i]);
			}
		}
	}

	protected override void DoBulletUpdate()
	{
		base.DoBulletUpdate();
	}

	protected override void DoBulletFixedUpdate()
	{
		base.DoBulletFixedUpdate();
		m_timeTakeDamage -= Time.fixedDeltaTime;
		// With the counter starting at zero and still decreasing while no one is inside, a new
		// target is hit on the next fixed step; afterwards hits come every timeTakeDamage seconds.
		if (listTriggerObjects.Count <= 0 || !(m_timeTakeDamage <= 0f))
		{
			return;
		}
		m_timeTakeDamage = timeTakeDamage;
		// Played once per tick, however many targets are inside.
		CustomMusicController.instance.PlaySFX(fireSound, 0f, CustomMusicController.VOLUME_SFX);
		for (int i = 0; i < listTriggerObjects.Count; i++)
		{
			GameObject gameObject = listTriggerObjects[i];
			if (null == gameObject)
			{
				listTriggerObjects.Remove(gameObject);
				continue;
			}
			if (gameObject.GetComponent<BaseController>() != null)
			{
				if (gameObject.GetComponent<AIController>() != null)
				{
					AIController component = gameObject.GetComponent<AIController>();
					// Guard soaks the whole hit; frost and the frost-damage event only follow when
					// the guard is empty.
					if (component.guard > 0)
					{
						component.Guard -= _kineticDamage;
					}
					else
					{
						if (null != BotUnetManager.Instance)
						{
							component.lastHitId = ownerId;
							component.totalDamage += _kineticDamage;
						}
						else
						{
							component.CurrentHP -= _kineticDamage;
						}
						// A car whose effect dictionary already has key 6 is skipped, so a target
						// holds at most one frost instance from this path.
						if (component != null && !component.carProps.statusEffectManager.dictEffects.ContainsKey(6))
						{
							FrostEffect eff = (FrostEffect)Object.Instantiate(frostEffect);
							component.carProps.statusEffectManager.AddEffect(eff, component.gameObject);
						}
						component.carEvent.InvokeDamageFrost(_kineticDamage);
					}
				}
				else
				{
					PlayerController component2 = gameObject.GetComponent<PlayerController>();
					if (component2.guard > 0)
					{
						component2.Guard -= _kineticDamage;
					}
					else
					{
						component2.CurrentHP -= _kineticDamage;
						if (component2 != null && !component2.carProps.statusEffectManager.dictEffects.ContainsKey(6))
						{
							FrostEffect eff2 = (FrostEffect)Object.Instantiate(frostEffect);
							component2.carProps.statusEffectManager.AddEffect(eff2, component2.gameObject);
						}
						component2.carEvent.InvokeDamageFrost(_kineticDamage);
					}
				}
			}
			else if (gameObject.GetComponent<PlayerControllerNetwork>() != null)
			{
				PlayerControllerNetwork component3 = gameObject.GetComponent<PlayerControllerNetwork>();
				// Only the local player's instance takes damage, recording the owner as last
				// hitter.
				if (component3.isLocalPlayer)
				{
					if (component3.guard > 0)
					{
						component3.Guard -= _kineticDamage;
					}
					else
					{
						component3.LastHitNetId = ownerId;
						component3.TotalDamage += _kineticDamage;
						if (component3 != null && !component3.carProps.statusEffectManager.dictEffects.ContainsKey(6))
						{
							FrostEffect eff3 = (FrostEffect)Object.Instantiate(frostEffect);
							component3.carProps.statusEffectManager.AddEffect(eff3, component3.gameObject);
						}
						component3.carEvent.InvokeDamageFrost(_kineticDamage);
					}
				}
			}
			// These effects are added on every tick to every listed target, including one whose
			// guard absorbed the hit.
			for (int j = 0; j < statusEffect.Count; j++)
			{
				gameObject.GetComponent<CarProperties>().statusEffectManager.AddEffect(statusEffect[j], gameObject);
			}
		}
	}

	/// <summary>
	/// Disabling colliders and emptying the list means a reused stream starts with no stale
	/// targets.
	/// </summary>
	private void OnDisable()
	{
		for (int i = 0; i < colls.Length; i++)
		{
			colls[i].enabled = false;
		}
		listTriggerObjects.Clear();
	}

	/// <summary>
	/// Networked players count only when tagged Player and the stream is not an ally's or the local
	/// player's own; offline cars count when their id differs from the owner's.
	/// </summary>
	private void OnTriggerEnter(Collider col)
	{
		if (col.transform.root.GetComponent<PlayerControllerNetwork>() != null)
		{
			bool flag = isAllyProjectile();
			if (col.transform.root.CompareTag("Player") && !flag && !isPlayerMeProjectile() && !listTriggerObjects.Contains(col.transform.root.gameObject))
			{
				listTriggerObjects.Add(col.transform.root.gameObject);
			}
		}
		else if (col.transform.root.GetComponent<BaseController>() != null && ownerId != col.transform.root.GetComponent<BaseController>().id && !listTriggerObjects.Contains(col.transform.root.gameObject))
		{
			listTriggerObjects.Add(col.transform.root.gameObject);
		}
	}

	private void OnTriggerExit(Collider col)
	{
		if (listTriggerObjects.Contains(col.transform.root.gameObject))
		{
			listTriggerObjects.Remove(col.transform.root.gameObject);
		}
	}
}
