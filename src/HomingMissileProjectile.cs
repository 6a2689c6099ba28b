/*
 * Implements a pooled homing missile that, after firing, either flies straight under physics force
 * or steers toward a target car's collider. When the target dies it falls back to plain force. It
 * always spins around its own forward axis. On collision it spawns a hit effect, hides its visuals
 * and despawns after a second; otherwise a lifetime coroutine started at fire time despawns it.
 */
using UnityEngine;
using System.Collections;
using PathologicalGames;

public class HomingMissileProjectile : BaseProjectile
{
	[SerializeField]
	private TrailRenderer trailRenderer;

	[SerializeField]
	private ParticleSystem tail;

	[SerializeField]
	private float m_rotProjectile = 20f;

	private Transform body;

	private PlayerControllerNetwork refPlayerOnline;

	private BaseController refPlayer;

	/// <summary>
	/// Collider of the target car, cached at fire time; its bounds centre is the aim point.
	/// </summary>
	private Collider targetCollider;

	private bool isDestroyed;

	protected override void Awake()
	{
		base.Awake();
		hitSound = Resources.Load<AudioClip>(hitSoundName);
		fireSound = Resources.Load<AudioClip>(fireSoundName);
	}

	/// <summary>
	/// The body mesh, trail and tail are re-enabled here because the previous collision hid them on
	/// this pooled instance.
	/// </summary>
	public override void DoAfterFire()
	{
		base.DoAfterFire();
		if (null == target)
		{
			rigid.AddForce(trans.forward * speed);
		}
		else
		{
			if (target.root.GetComponent<BaseController>() != null)
			{
				refPlayer = target.root.GetComponent<BaseController>();
			}
			else if (target.root.GetComponent<PlayerControllerNetwork>() != null)
			{
				refPlayerOnline = target.root.GetComponent<PlayerControllerNetwork>();
			}
			targetCollider = target.root.GetComponent<CarProperties>().refColliders;
		}
		isDestroyed = false;
		if (null == body)
		{
			body = trans.FindChild("body");
		}
		body.GetComponent<MeshRenderer>().enabled = true;
		if (null != trailRenderer)
		{
			trailRenderer.gameObject.SetActive(true);
		}
		if (null != tail)
		{
			tail.gameObject.SetActive(true);
		}
		StartCoroutine(Destroy_Coroutine(timeDestroy));
	}

	protected override void DoBulletUpdate()
	{
		base.DoBulletUpdate();
		// Spins 300 degrees per second about the missile's own forward axis; this changes roll
		// only, not heading.
		trans.RotateAround(trans.position, trans.rotation * Vector3.forward, 300f * Time.deltaTime);
		if (!isFollowTarget || !(null != target) || isDestroyed)
		{
			return;
		}
		// Homing continues only while the cached offline or online controller reports the car
		// alive.
		if (null != refPlayer && !refPlayer.carProps.IsDie || null != refPlayerOnline && !refPlayerOnline.carProps.IsDie)
		{
			trans.Translate(Vector3.forward * Time.deltaTime * (speed / 6f));
			Vector3 center = targetCollider.bounds.center;
			Quaternion b = Quaternion.LookRotation(center - trans.position);
			// Each frame covers deltaTime × 20 of the remaining turn; at 60 fps that is about a
			// third of the angle, so the missile curves in rather than snapping.
			trans.rotation = Quaternion.Slerp(trans.rotation, b, Time.deltaTime * m_rotProjectile);
		}
		else
		{
			rigid.AddForce(trans.forward * speed);
		}
	}

	protected override void OnDoCollisionEnter(Collision coll)
	{
		base.OnDoCollisionEnter(coll);
		isDestroyed = true;
		SpawnPool spawnPool = PoolManager.Pools[DefinedPoolName.COLLIDE_HIT];
		Transform transform = spawnPool.Spawn(collideBulletFx.name);
		transform.position = trans.position;
		if (null == body)
		{
			body = trans.FindChild("body");
		}
		body.GetComponent<MeshRenderer>().enabled = false;
		if (null != trailRenderer)
		{
			trailRenderer.gameObject.SetActive(false);
		}
		if (null != tail)
		{
			tail.gameObject.SetActive(false);
		}
		// Cancels the lifetime coroutine so the missile is despawned once, one second after
		// impact.
		StopAllCoroutines();
		StartCoroutine(Destroy_Coroutine(1f));
	}

	private IEnumerator Destroy_Coroutine(float _timeDestroy)
	{
		yield return new WaitForSeconds(_timeDestroy);
		// Clearing target stops a reused instance from homing on an old car.
		target = null;
		SpawnPool spawnPool = PoolManager.Pools[DefinedPoolName.PROJECTILES];
		spawnPool.Despawn(trans);
		spawnPool.StopAllCoroutines();
	}
}
