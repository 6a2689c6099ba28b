/*
 * Base behaviour for pooled projectiles. Awake caches the transform, rigidbody and colliders, and
 * loads the fire and hit clips by name. Update and FixedUpdate forward to empty virtual hooks that
 * subclasses override. DoAfterFire records the launch point and clears leftover motion. Collisions
 * with the owner's own car are filtered out before OnDoCollisionEnter plays the hit sound and
 * disables the colliders. OnDestroyBullet hands the object back to the PROJECTILES pool. The owner
 * is identified by ownerId, and a value of 0 is treated as the local player.
 */
using System.Collections.Generic;
using UnityEngine;
using PathologicalGames;


public class BaseProjectile : MonoBehaviour, IDamageableByBullet, IForceImpact
{
	[SerializeField] protected GameObject collideBulletFx;

	[HideInInspector]
	public float opportunistDamage;

	/// <summary>
	/// Delay in seconds passed to the pool's Despawn in OnDestroyBullet.
	/// </summary>
	public float timeDestroy = 1;

	[SerializeField] protected short _kineticDamage = 5;
	[SerializeField] protected short _explosiveDamage;
	[SerializeField] protected short _totalExtraDamage;
	[SerializeField] private ushort _powerImpact = 2500;
	[SerializeField] private float _rangeImpact = 2.0f;
	[SerializeField] private float _upwardsModifier = 2.0f;

	public List<StatusEffect> statusEffect = new List<StatusEffect>();
	protected float _extraBurningDamage;
	protected float _extraSneakDamage;
	protected float _extraItemBuffDamage;
	protected float _extraPlayerSkillDamage;
	
	public int idEffect;
	public string fireSoundName;
	public string hitSoundName;
	[HideInInspector]
	public AudioClip fireSound;
	[HideInInspector]
	public AudioClip hitSound;
	public float speed = 1f;
	protected float rateDamage;
	
	[SerializeField] protected bool isFollowTarget;
	/// <summary>
	/// Compared against BaseController.id offline and against BaseControllerNetwork.unetId or
	/// player and bot ids online.
	/// </summary>
	protected uint ownerId;
	protected Transform target;
	[SerializeField] protected bool isLocalTransform;
	protected Vector3 _startPos;
	protected float criticalDamage = 0.5f;
	[HideInInspector]
	public bool isSneakDamage;
	
	protected Transform trans;
	[HideInInspector]
	public Rigidbody rigid;
	protected Collider[] colls;

	//Merciless Skill
	public MercilessSkillProp? mercilessSkill = null;

	//properties
	public float RateDamage {
		get { return rateDamage; }
		set { this.rateDamage = value; }
	}

	public float CriticalDamage {
		get { return criticalDamage; }
		set { this.criticalDamage = value; }
	}

	public bool IsFollowTarget {
		get { return isFollowTarget; }
		set { this.isFollowTarget = value; }
	}

	public uint OwnerId {
		get { return ownerId; }
		set { this.ownerId = value; }
	}

	public Transform Target {
		get { return target; }
		set { this.target = value; }
	}

	public bool IsLocalTransform {
		get { return isLocalTransform; }
		set { this.isLocalTransform = value; }
	}

	public Vector3 _StartPos {
		get { return _startPos; }
	}

	public short kineticDamage {
		get { return _kineticDamage; }
		set { _kineticDamage = value; }
	}

	public short explosiveDamage {
		get { return _explosiveDamage; }
		set { _explosiveDamage = value; }
	}

	public short totalExtraDamage {
		get { return _totalExtraDamage; }
		set { _totalExtraDamage = value; }
	}

	public float rateBurningDamage {
		get { return _extraBurningDamage; }
		set { _extraBurningDamage = value; }
	}

	public float rateSneakDamage {
		get { return _extraSneakDamage; }
		set { _extraSneakDamage = value; }
	}

	public float rateItemBuffDamage {
		get { return _extraItemBuffDamage; }
		set { _extraItemBuffDamage = value; }
	}

	/// <summary>
	/// sức đẩy khi trúng đạn
	/// </summary>
	public ushort powerImpact {
		get { return _powerImpact; }
		set { this._powerImpact = value; }
	}

	/// <summary>
	/// bán kính ảnh hưởng lực vật lý khi chạm đạn
	/// </summary>
	public float radiusImpact {
		get { return _rangeImpact; }
		set { this._rangeImpact = value; }
	}

	/// <summary>
	/// độ bẩy lên trên khi trúng đạn
	/// </summary>
	public float upwardsModifier {
		get { return _upwardsModifier; }
		set { this._upwardsModifier = value;}
	}

	public Collider[] Colliders {
		get { return colls; }
	}

	/// <summary>
	/// The sound names must already be set, for example in the inspector, because the clips are
	/// loaded only here. A name with no matching resource leaves the clip null, and its playback is
	/// then skipped.
	/// </summary>
	protected virtual void Awake() {
		trans = this.transform;
		rigid = GetComponent<Rigidbody>();
		colls = GetComponents<Collider>();

		hitSound = Resources.Load<AudioClip>("Audio/SFX/"+hitSoundName);
		fireSound = Resources.Load<AudioClip>("Audio/SFX/"+fireSoundName);
	}

	void Update() {
		DoBulletUpdate();
	}

	void FixedUpdate() {
		DoBulletFixedUpdate();
	}

	protected virtual void DoBulletUpdate() {
		
	}

	protected virtual void DoBulletFixedUpdate() {
		
	}

	/// <summary>
	/// Call once the projectile is placed at its muzzle. _startPos is captured from the current
	/// position, and velocities are zeroed so a reused pool instance starts without motion from its
	/// previous flight.
	/// </summary>
	public virtual void DoAfterFire() {
		_startPos = trans.position;
		rigid.angularVelocity = Vector3.zero;
		rigid.velocity = Vector3.zero;

		if (fireSound != null)
			CustomMusicController.instance.Play3DSFX(fireSound, trans.position, 0, false, CustomMusicController.VOLUME_SFX);
	}

	void OnTriggerEnter(Collider other) {
		OnDoTriggerEnter(other);
	}

	protected virtual void OnDoTriggerEnter(Collider other) {

	}

	/// <summary>
	/// Missile types that hit "Map" or "Ground" report a miss to the owner's carEvent. In practice
	/// mode this happens only when the owner is the local player; online it happens only when the
	/// owner is in unetPlayers. This report comes before the self-hit check.
	/// </summary>
	void OnCollisionEnter(Collision other) {
		if (isMissileType())
		{
			if (other.transform.CompareTag("Map") || other.transform.CompareTag("Ground"))
			{
				if (MainUI.isPractice)
				{
					if (SpawnManager.Instance.player.id == ownerId)
					{
						SpawnManager.Instance.player.carEvent.InvokeMissileMissed();
					}
				}
				else
				{
					if (SGPlayersManager.Instance.unetPlayers.ContainsKey(ownerId)) {
						SGPlayersManager.Instance.unetPlayers[ownerId].pNet.carEvent.InvokeMissileMissed();
					}
				}
			}
		}

		// Hitting the owner's own car ends handling here, so no sound plays, the colliders stay
		// enabled and subclasses never see the hit.
		if (other.transform.GetComponent<BaseController>() != null) {
			if (other.transform.GetComponent<BaseController>().id == ownerId) {
				return;
			}
		}else if (other.transform.GetComponent<BaseControllerNetwork>() != null) {
			if (other.transform.GetComponent<BaseControllerNetwork>().unetId == ownerId) {
				return;
			}
		}

		OnDoCollisionEnter(other);
	}

	protected virtual void OnDoCollisionEnter(Collision other) {
		if (hitSound != null)
			CustomMusicController.instance.Play3DSFX(hitSound, this.transform.position, 0, false, CustomMusicController.VOLUME_SFX);

		// Turning off every collider stops further trigger and collision events, so one projectile
		// resolves a single impact.
		for (int i = 0; i < colls.Length; i++) {
			colls[i].enabled = false;
		}
	}

	public virtual void OnDestroyBullet() {
		// Only an active instance is despawned. Its coroutines are stopped first so that none
		// keeps running on the pooled object.
		if (this.gameObject.activeSelf) {
			StopAllCoroutines();

			PoolManager.Pools[DefinedPoolName.PROJECTILES].Despawn(this.transform, timeDestroy);
		}
	}

	/// <summary>
	/// Returns true when ownerId is 0 or equals PlayerMe's UnetId. It returns false when PlayerMe
	/// is null and the id is non-zero.
	/// </summary>
	public bool isPlayerMeProjectile()
	{
		if (ownerId == 0)
		{
			return true;
		}
		else if ((SGPlayersManager.Instance.PlayerMe != null) && (SGPlayersManager.Instance.PlayerMe.UnetId == ownerId))
		{
			return true;
		}
		return false;
	}

	/// <summary>
	/// When MainGameObserver exists, the owner is looked up first among networked players and then
	/// among bots by id, and counts as an ally only if tagged "Ally". A player entry with a null
	/// pNet, or an id found in neither list, gives false. Without an observer, only ownerId 0
	/// counts as an ally.
	/// </summary>
	public bool isAllyProjectile()
	{
		if (MainGameObserver.Instance != null)
		{
			if (SGPlayersManager.Instance.unetPlayers.ContainsKey(ownerId))
			{
				if (SGPlayersManager.Instance.unetPlayers[ownerId].pNet != null)
				{
					if (SGPlayersManager.Instance.unetPlayers[ownerId].pNet.CompareTag("Ally"))
					{
						return true;
					}
					else
					{
						return false;
					}
				}
			}
			else
			{
				AIController bot = BotUnetManager.Instance.listBotCarController.Find(r => r.id == ownerId);
				if (bot != null)
				{
					if (bot.CompareTag("Ally"))
					{
						return true;
					}
					else
					{
						return false;
					}
				}
			}
		}
		else if (ownerId == 0)
		{
			return true;
		}
		return false;
	}	

	/// <summary>
	/// Checks a fixed list of five subclasses, so a new missile type must be added here to get miss
	/// reporting in OnCollisionEnter.
	/// </summary>
	public bool isMissileType()
	{
		if ((this is HomingMissileProjectile) || (this is RocketProjectile) || (this is NapalmMissileProjectile) || (this is RollingBombProjectile) || (this is MortarProjectile))
		{
			return true;
		}
		return false;
	}
}
