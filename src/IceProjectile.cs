/*
 * Implements a pooled ice projectile that flies straight or homes on a target car, then on impact
 * freezes a directly hit networked player and slows nearby cars. Fire time resets velocity and,
 * offline, adds a freeze effect once. The collision handler places a hit effect, sweeps a sphere
 * around the impact for extra targets, then hides the trail and despawns at once. Slow effect
 * instances are kept in a list that grows on demand and is reused across impacts.
 */
using UnityEngine;
using System.Collections.Generic;
using PathologicalGames;

public class IceProjectile : BaseProjectile
{
	[SerializeField]
	private TrailRenderer trailRenderer;

	[SerializeField]
	private ParticleSystem trail;

	[HideInInspector]
	public string projectileName;

	[SerializeField]
	private float chaseRotation = 10f;

	[HideInInspector]
	public float stunDuration = 3f;

	[HideInInspector]
	public float slowDuration = 3f;

	private bool isDestroyed;

	private PlayerControllerNetwork refPlayerOnline;

	private BaseController refPlayer;

	/// <summary>
	/// Fixed buffer for the sphere cast, so at most six surrounding colliders are looked at per
	/// impact.
	/// </summary>
	private RaycastHit[] hit = new RaycastHit[6];

	/// <summary>
	/// Slow instances indexed by impact order; index n serves the n-th slowed car and is reused on
	/// later impacts.
	/// </summary>
	private List<SlowEffect> slowEffects = new List<SlowEffect>();

	public override void DoAfterFire()
	{
		// Zeroing velocity first keeps motion left over from a previous use of this pooled object
		// from adding to the new launch force.
		rigid.velocity = Vector3.zero;
		base.DoAfterFire();
		if (null == target)
		{
			rigid.AddForce(base.transform.forward * speed);
		}
		else if (target.root.GetComponent<BaseController>() != null)
		{
			refPlayer = target.root.GetComponent<BaseController>();
		}
		else if (target.root.GetComponent<PlayerControllerNetwork>() != null)
		{
			refPlayerOnline = target.root.GetComponent<PlayerControllerNetwork>();
		}
		isDestroyed = false;
		// Only offline and only when the list is empty, so the pooled projectile adds its freeze
		// effect just once.
		if (PlayerControllerNetwork.playerMeObject == null && statusEffect.Count <= 0)
		{
			FreezeEffect freezeEffect = Object.Instantiate(Resources.Load("Ability/StatusEffect/Freeze")) as FreezeEffect;
			freezeEffect.duration = stunDuration;
			statusEffect.Add(freezeEffect);
		}
	}

	protected override void DoBulletUpdate()
	{
		base.DoBulletUpdate();
		if (!isFollowTarget || !(null != target) || isDestroyed)
		{
			return;
		}
		if (null != refPlayer && !refPlayer.carProps.IsDie || null != refPlayerOnline && !refPlayerOnline.carProps.IsDie)
		{
			base.transform.Translate(Vector3.forward * Time.deltaTime * (speed / 6f));
			// The target collider is looked up each frame and its bounds centre used as the aim
			// point.
			Collider refColliders = target.root.GetComponent<CarProperties>().refColliders;
			Vector3 center = refColliders.bounds.center;
			Quaternion b = Quaternion.LookRotation(center - base.transform.position);
			base.transform.rotation = Quaternion.Slerp(base.transform.rotation, b, Time.deltaTime * chaseRotation);
		}
		else
		{
			rigid.AddForce(base.transform.forward * speed);
		}
	}

	protected override void OnDoCollisionEnter(Collision other)
	{
		base.OnDoCollisionEnter(other);
		isDestroyed = true;
		SpawnPool spawnPool = PoolManager.Pools[DefinedPoolName.COLLIDE_HIT];
		Transform transform = spawnPool.Spawn(collideBulletFx.name);
		// Ground or map hits show the effect at the projectile; car hits show it at the car's root
		// position.
		if (other.transform.root.CompareTag("Ground") || other.transform.root.CompareTag("Map"))
		{
			transform.position = base.transform.position;
		}
		else
		{
			transform.position = other.transform.root.position;
		}
		PlayerControllerNetwork playerControllerNetwork = other.transform.root.GetComponent<PlayerControllerNetwork>();
		if (null != playerControllerNetwork && playerControllerNetwork.isLocalPlayer && !isAllyProjectile())
		{
			PlayerControllerNetwork playerControllerNetwork2 = playerControllerNetwork;
			// An active shield blocks the freeze command for the directly hit local player.
			if (!playerControllerNetwork2.carProps.shield.activeSelf)
			{
				playerControllerNetwork2.GetComponent<PlayerSkillCommands>().CallCmdFreeze(playerControllerNetwork2.unetId, stunDuration);
			}
		}
		int num = 0;
		int hitCount = Physics.SphereCastNonAlloc(trans.position, radiusImpact, trans.up, hit, 100f, 32768);
		for (int i = 0; i < hitCount; i++)
		{
			if (hit[i].transform == null)
			{
				continue;
			}
			RaycastHit raycastHit = hit[i];
			if (raycastHit.transform.CompareTag("Ally"))
			{
				continue;
			}
			if (raycastHit.transform.GetComponent<BaseController>() != null)
			{
				if (raycastHit.transform.GetComponent<BaseController>().id == ownerId)
				{
					continue;
				}
				// Only Enemy-tagged cars other than the object struck directly are slowed; the
				// direct hit is left out of the splash.
				if (raycastHit.transform.CompareTag("Enemy") && raycastHit.transform.gameObject != other.transform.gameObject)
				{
					// Creates a new slow instance only when the pool is shorter than the count so
					// far. For example, three enemies in range on the first impact grow it to
					// three, and later impacts reuse those.
					if (num >= slowEffects.Count)
					{
						SlowEffect slowEffect = Object.Instantiate(Resources.Load("Ability/StatusEffect/SlowIceCream")) as SlowEffect;
						slowEffect.slowValuePercent = slowDuration;
						slowEffects.Add(slowEffect);
					}
					raycastHit.transform.GetComponent<CarProperties>().statusEffectManager.AddEffect(slowEffects[num], raycastHit.transform.gameObject);
					num++;
				}
			}
			else
			{
				if (!(raycastHit.transform.root.GetComponent<PlayerControllerNetwork>() != null) || !(playerControllerNetwork != null))
				{
					continue;
				}
				PlayerControllerNetwork component = raycastHit.transform.root.GetComponent<PlayerControllerNetwork>();
				if (component.unetId == playerControllerNetwork.unetId || ownerId == component.unetId)
				{
					continue;
				}
				// Only the local player applies its slow, but num still advances for every remote
				// player so indices stay in step across clients.
				if (component.isLocalPlayer)
				{
					if (num >= slowEffects.Count)
					{
						SlowEffect slowEffect2 = Object.Instantiate(Resources.Load("Ability/StatusEffect/SlowIceCream")) as SlowEffect;
						slowEffect2.slowValuePercent = slowDuration;
						slowEffects.Add(slowEffect2);
					}
					component.carProps.statusEffectManager.AddEffect(slowEffects[num], component.transform.gameObject);
				}
				num++;
			}
		}
		// Colliders are disabled before despawn so the same impact cannot fire twice.
		for (int j = 0; j < colls.Length; j++)
		{
			colls[j].enabled = false;
		}
		if (null != trailRenderer)
		{
			trailRenderer.gameObject.SetActive(false);
		}
		if (null != trail)
		{
			trail.Stop();
		}
		SpawnPool spawnPool2 = PoolManager.Pools[DefinedPoolName.PROJECTILES];
		spawnPool2.Despawn(base.transform);
	}
}
