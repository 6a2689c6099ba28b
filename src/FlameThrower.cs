/*
 * Implements a flame-thrower stream that damages every enemy standing inside its trigger volume on
 * a fixed timer and puts pooled burning and slow effects on them. The trigger callbacks keep a
 * list of target root objects, which are the only state shared with the physics tick. Each tick
 * that finds the timer expired damages every listed target and reuses effect copies that are not
 * currently playing. Deactive later shuts the stream off after a delay.
 */
using System.Collections.Generic;
using UnityEngine;
using System.Collections;
using MovementEffects;
using PathologicalGames;

public class FlameThrower : BaseProjectile
{
	[SerializeField]
	private float timeTakeDamage = 0.1f;

	private float m_timeTakeDamage;

	/// <summary>
	/// Root objects of valid targets inside the flame trigger; kept free of duplicates by the
	/// Contains checks in OnTriggerEnter.
	/// </summary>
	private List<GameObject> listTriggerObjects = new List<GameObject>();

	private List<StatusEffect> cacheBurningEffects = new List<StatusEffect>();

	private List<StatusEffect> cacheSlowEffects = new List<StatusEffect>();

	/// <summary>
	/// Number of copies made for each burning or slow template, so at most six targets can carry an
	/// effect from this stream at the same time.
	/// </summary>
	private int numCacheEffect = 6;

	/// <summary>
	/// Fills both caches from the statusEffect templates. Cloning lets each target get its own
	/// running instance instead of sharing one asset; a template that is both kinds fills both
	/// lists.
	/// </summary>
	public void CacheEffects()
	{
		for (int i = 0; i < statusEffect.Count; i++)
		{
			if (statusEffect[i] is BurningEffect)
			{
				for (int j = 0; j < numCacheEffect; j++)
				{
					cacheBurningEffects.Add((BurningEffect)Object.Instantiate(statusEffect[i]));
				}
			}
			if (statusEffect[i] is SlowEffect)
			{
				for (int k = 0; k < numCacheEffect; k++)
				{
					cacheSlowEffects.Add((SlowEffect)Object.Instantiate(statusEffect[i]));
				}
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
		// The timer keeps counting down below zero while the list is empty, so a target that
		// enters is hit on the very next fixed step. After that, with a 0.1 s interval and a 0.02
		// s fixed step, hits land every fifth step.
		if (listTriggerObjects.Count <= 0 || !(m_timeTakeDamage <= 0f))
		{
			return;
		}
		m_timeTakeDamage = timeTakeDamage;
		for (int i = 0; i < listTriggerObjects.Count; i++)
		{
			GameObject gameObject = listTriggerObjects[i];
			if (null == gameObject)
			{
				listTriggerObjects.Remove(gameObject);
				continue;
			}
			// Offline cars carry a BaseController: guard absorbs the hit first, and when a
			// BotUnetManager exists bot damage is accumulated with the attacker id instead of
			// lowering HP directly.
			if (gameObject.GetComponent<BaseController>() != null)
			{
				if (gameObject.GetComponent<AIController>() != null)
				{
					AIController component = gameObject.GetComponent<AIController>();
					if (component.guard > 0)
					{
						component.Guard -= _kineticDamage;
					}
					else if (null != BotUnetManager.Instance)
					{
						component.lastHitId = ownerId;
						component.totalDamage += _kineticDamage;
					}
					else
					{
						component.CurrentHP -= _kineticDamage;
					}
				}
				else if (gameObject.GetComponent<PlayerController>().guard > 0)
				{
					gameObject.GetComponent<PlayerController>().Guard -= _kineticDamage;
				}
				else
				{
					gameObject.GetComponent<PlayerController>().CurrentHP -= _kineticDamage;
				}
			}
			else if (gameObject.GetComponent<PlayerControllerNetwork>() != null)
			{
				PlayerControllerNetwork component2 = gameObject.GetComponent<PlayerControllerNetwork>();
				// Only the local player's copy applies damage to itself, recording the owner as
				// the last hitter.
				if (component2.isLocalPlayer)
				{
					if (component2.guard > 0)
					{
						component2.Guard -= _kineticDamage;
					}
					else
					{
						component2.LastHitNetId = ownerId;
						component2.TotalDamage += _kineticDamage;
					}
				}
			}
			CarProperties component3 = gameObject.GetComponent<CarProperties>();
			// Hands out the first cached copy that is not playing; if all six are busy the target
			// gets no new effect this tick.
			for (int j = 0; j < cacheBurningEffects.Count; j++)
			{
				if (!cacheBurningEffects[j].onPlaying)
				{
					component3.statusEffectManager.AddEffect(cacheBurningEffects[j], gameObject);
					break;
				}
			}
			for (int k = 0; k < cacheSlowEffects.Count; k++)
			{
				if (!cacheSlowEffects[k].onPlaying)
				{
					component3.statusEffectManager.AddEffect(cacheSlowEffects[k], gameObject);
					break;
				}
			}
		}
	}

	public void Deactive()
	{
		Timing.RunCoroutine(Deactive_Coroutine());
	}

	private IEnumerator<float> Deactive_Coroutine()
	{
		// Waits timeDestroy seconds on the MovementEffects timer before hiding child 0 and
		// disabling the colliders.
		yield return Timing.WaitForSeconds(timeDestroy);
		if (null != base.gameObject)
		{
			base.gameObject.transform.GetChild(0).gameObject.SetActive(false);
		}
		for (int i = 0; i < colls.Length; i++)
		{
			colls[i].enabled = false;
		}
		// Clearing the list stops further damage ticks even if trigger exit events never arrive.
		listTriggerObjects.Clear();
	}

	/// <summary>
	/// Networked players must be tagged Player and the stream must be neither an ally's nor the
	/// local player's own; offline cars only need an id that differs from the owner's.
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
