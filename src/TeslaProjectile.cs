/*
 * Drives a pooled homing projectile that stuns the local player it strikes, and when a primary
 * shot hits a car, chains child shots to nearby enemies. DoAfterFire prepares each spawn: it
 * resolves the target's controller and collider, aims, pushes the body forward and attaches a stun
 * effect. DoBulletFixedUpdate steers toward the target until it has passed it. OnDoCollisionEnter
 * places the hit effect, sends the stun, spawns child shots and returns the object to the pool.
 * Instances are reused, so flags are reset on fire and on despawn.
 */
using UnityEngine;
using PathologicalGames;
public class TeslaProjectile : BaseProjectile {

	[HideInInspector]
	public float stunDuration = 3;

	[SerializeField]
	private TrailRenderer trailRenderer;
	[SerializeField]
	float m_rotProjectile = 5f;
	[SerializeField]
	private ParticleSystem trail;
	[HideInInspector]
	public string projectileName;
	public bool isChildProjectile = false;

	BaseController refPlayer;
	PlayerControllerNetwork refPlayerOnline;

	private Collider targetCollider;

	/// <summary>
	/// Fixed buffer for the chain sphere cast; hits beyond six are dropped.
	/// </summary>
	private RaycastHit[] hit = new RaycastHit[6];

	/// <summary>
	/// Set once the target lies behind the projectile; steering then stays off until the next fire.
	/// </summary>
	private bool stopChase = false;

	private bool isDestroyed = false;

	protected override void Awake()
	{
		base.Awake ();

		hitSound = Resources.Load<AudioClip> ("Audio/CarSFX/Tesla/"+hitSoundName);
		fireSound = Resources.Load<AudioClip> ("Audio/CarSFX/Tesla/"+fireSoundName);
	}

	public override void DoAfterFire()
	{
		base.DoAfterFire ();

		if(target != null)
		{
			// A BaseController on the target's root is preferred; the network controller is looked
			// up only when it is absent.
			if (target.root.GetComponent<BaseController> () != null)
			{
				refPlayer = target.root.GetComponent<BaseController>();
			}
			else if (target.root.GetComponent<PlayerControllerNetwork> () != null)
			{
				refPlayerOnline = target.root.GetComponent<PlayerControllerNetwork>();
			}

			targetCollider = target.root.GetComponent<CarProperties>().refColliders;
			trans.LookAt(target.GetComponent<CarProperties>().refColliders.bounds.center);
			rigid.MoveRotation(trans.rotation);
		}
		
		// The force is applied once; DoBulletFixedUpdate then overwrites the velocity on every
		// physics step.
		rigid.AddForce(trans.rotation * Vector3.forward * speed);

		//bikin debuff stun tesla.
		if(!isChildProjectile 
		   && PlayerControllerNetwork.playerMeObject == null
		   && statusEffect.Count <= 0)
		{
            // Only a primary shot fired with no networked local player gets the effect here, and
            // only while the list is empty, so a reused instance does not gain one copy per fire.
            StunEffect debuffStunTesla = Instantiate (Resources.Load ("Ability/StatusEffect/StunTesla")) as StunEffect;
            debuffStunTesla.duration = stunDuration;
			statusEffect.Add(debuffStunTesla);
		}
		
		// Pooled instances keep old field values, so both flags are cleared for the new flight.
		stopChase = false;
		isDestroyed = false;
	}
	
	//gerakan peluru
	protected override void DoBulletFixedUpdate()
	{
		base.DoBulletFixedUpdate();
		if (isFollowTarget && target != null && !isDestroyed && !stopChase)
		{
			if (refPlayer != null && !refPlayer.carProps.IsDie 
			    || (refPlayerOnline != null && !refPlayerOnline.carProps.IsDie))
			{
				// Vector from the target's collider center to the projectile, in local space. A
				// target straight behind gives a vector along local forward, angle 0, and steering
				// stops. A target straight ahead gives angle 180, and steering continues.
				Vector3 direction = trans.InverseTransformDirection(trans.position - targetCollider.bounds.center);
					
				// Only the size of this angle matters for the check below, so the stop cone is 90
				// degrees wide behind the projectile.
				float x = Vector3.Angle(Vector3.forward, direction) * Mathf.Sign(direction.x);

				if (x > -45 && x < 45) {
					stopChase = true;
				}

				if (!stopChase) {
					Quaternion targetRotation = Quaternion.LookRotation (targetCollider.bounds.center - trans.position); 
					// Turns at most m_rotProjectile degrees per physics step toward the target's
					// center.
					rigid.MoveRotation (Quaternion.RotateTowards (trans.rotation, targetRotation, m_rotProjectile));
				}
			}
		}
		// Velocity is reset to one fifth of speed along the current facing on every step, so turns
		// take effect at once. For example, a speed of 100 gives 20 units per second.
		rigid.velocity = trans.forward * speed/5;
	}

	//gerakan peluru
	protected override void DoBulletUpdate()
	{
		base.DoBulletUpdate();
	}
	
	protected override void OnDoCollisionEnter(Collision other)
	{
		base.OnDoCollisionEnter(other);

		isDestroyed = true;
		
		SpawnPool poolCar = PoolManager.Pools[DefinedPoolName.COLLIDE_HIT];
		Transform tansCollideFx = poolCar.Spawn(collideBulletFx.name);
		
		// On terrain, the effect appears where the projectile is; on anything else, it is placed
		// at the struck object's root.
		if (other.transform.CompareTag("Ground") || other.transform.CompareTag("Map"))
		{
			tansCollideFx.position = transform.position;
		}
		else
		{
			tansCollideFx.position = other.transform.root.position;
		}

		//cek apakah kejatuhan fx pada player
		if(other.transform.root.GetComponent<PlayerControllerNetwork> () != null)
		{
			PlayerControllerNetwork playerDamageable = other.transform.root.GetComponent<PlayerControllerNetwork>() ;
			// The stun command is sent only from the struck player's own client, and it is skipped
			// for allied shots and shielded cars.
			if(playerDamageable.isLocalPlayer)
			{
				if (!isAllyProjectile() && !playerDamageable.carProps.shield.activeSelf)
				{
					playerDamageable.GetComponent<PlayerSkillCommands>()
						.CallCmdStun (playerDamageable.unetId, stunDuration);
				}
			}
		}

		//cek apakah jaraknya cukup dekat untuk disambar kedua
		if(other.transform.root.GetComponent<RCCCarControllerV2>() != null && !isChildProjectile)
		{
			// Chaining happens only when a primary shot hits a car. refPlayerMe is the local
			// network player, or else the first object tagged Player, and child shots are kept off
			// its colliders.
			GameObject refPlayerMe = null;
			if(PlayerControllerNetwork.playerMeObject != null)
			{
				refPlayerMe = PlayerControllerNetwork.playerMeObject.gameObject;
			}
			else
			{
				refPlayerMe = GameObject.FindGameObjectWithTag("Player");
			}
			// Sweeps a sphere of radiusImpact upward for up to 100 units, on layer 15 only.
			int hitCount = Physics.SphereCastNonAlloc(transform.position, radiusImpact, transform.up, hit, 100f, 1 << 15);
			
			for (int i = 0; i < hitCount; i++) {
				if(hit[i].transform == null){
					continue;
				}
				RaycastHit hitObj = hit[i];
				if(hitObj.transform.CompareTag("Ally")){
					continue;
				}
				if(hitObj.transform.GetComponent<BaseController>() != null)
				{
					// Skips the car that fired this projectile.
					if(hitObj.transform.GetComponent<BaseController>().id == ownerId){
						continue;
					}
					// jk randomtag nya enemy, dan enemy tsb bukan si penabrak
					if(hitObj.transform.CompareTag("Enemy") 
					   && 
					   hitObj.transform.gameObject != other.transform.gameObject)
					{
						SpawnPool poolProjectile = PoolManager.Pools[DefinedPoolName.PROJECTILES];
						Transform transTesla = poolProjectile.Spawn(projectileName);
						TeslaProjectile teslaProjectile = transTesla.GetComponent<TeslaProjectile>();
						
						teslaProjectile.OwnerId = ownerId;
						teslaProjectile.timeDestroy = timeDestroy;
						//berikan posisi sesuai posisi proyektil teslanya.
						teslaProjectile.transform.position = transform.position;
						// The child is aimed at the enemy's collider center and flies straight,
						// since its Target is cleared before DoAfterFire.
						teslaProjectile.transform.LookAt(hitObj.transform.GetComponent<CarProperties>().refColliders.bounds.center);
						//sebutkan ini childya dari peluru tsb.
						teslaProjectile.isChildProjectile = true;
						
						//bikin debuff stun tesla.
						if(teslaProjectile.statusEffect.Count <= 0)
						{
                            // The child's own DoAfterFire skips stun setup because the child is
                            // marked as a child, so the effect is added here.
                            StunEffect debuffStunTesla = Instantiate (Resources.Load ("Ability/StatusEffect/StunTesla")) as StunEffect;
                            debuffStunTesla.duration = stunDuration;
							teslaProjectile.statusEffect.Add(debuffStunTesla);
						}
						
						//berikan list ignore collider.
                        if (other.transform.root.GetComponent<BaseController>().carProps.listIgnoreCol != null) {
                        var playerHit = other.transform.root.GetComponent<BaseController> ();
	                        // Ignoring the struck car's enabled, active colliders keeps the child
	                        // from colliding with the car at the point where the chain starts.
	                        teslaProjectile.GetComponent<Collider> ().enabled = true;
                            for (int ii = 0; ii < playerHit.carProps.listIgnoreCol.Count; ii++) {
                                    if (playerHit.carProps.listIgnoreCol [ii].enabled && playerHit.carProps.listIgnoreCol [ii].gameObject.activeSelf) {
                                        Physics.IgnoreCollision (teslaProjectile.GetComponent<Collider> (), playerHit.carProps.listIgnoreCol[ii]);
                                    }
	                            }
	                        }

						//pastikan dia tidak kena yg punya tesla (ceritanya lagi kafein)
						if(refPlayerMe)
						{
							if(refPlayerMe.transform.root.GetComponent<BaseController>().carProps.listIgnoreCol != null)
							{
								var playerHit = refPlayerMe.transform.root.GetComponent<BaseController> ();
								teslaProjectile.GetComponent<Collider> ().enabled = true;
								for (int ii = 0; ii < playerHit.carProps.listIgnoreCol.Count; ii++) {
									if (playerHit.carProps.listIgnoreCol [ii].enabled && playerHit.carProps.listIgnoreCol [ii].gameObject.activeSelf) {
										Physics.IgnoreCollision (teslaProjectile.GetComponent<Collider> (), playerHit.carProps.listIgnoreCol[ii]);
									}
								}
							}
						}

						// With no target, DoAfterFire skips the homing setup and only pushes the
						// child along the facing set above.
						teslaProjectile.Target = null;
						teslaProjectile.DoAfterFire ();
					}
				}
				else if (hitObj.transform.root.GetComponent<PlayerControllerNetwork>() != null)
				{
					PlayerControllerNetwork playerNetworkHit = hitObj.transform.root.GetComponent<PlayerControllerNetwork>();
					// A network player gets a child shot unless it is the struck player or the
					// owner.
					if(playerNetworkHit.unetId != other.transform.root.GetComponent<PlayerControllerNetwork> ().unetId && ownerId != playerNetworkHit.unetId)
					{
						SpawnPool poolProjectile = PoolManager.Pools[DefinedPoolName.PROJECTILES];
						Transform transTesla = poolProjectile.Spawn(projectileName);
						TeslaProjectile teslaProjectile = transTesla.GetComponent<TeslaProjectile>();
						
						teslaProjectile.OwnerId = ownerId;
						//berikan posisi sesuai posisi proyektil teslanya.
						teslaProjectile.transform.position = transform.position;
						teslaProjectile.transform.LookAt(playerNetworkHit.carProps.refColliders.bounds.center);
						//sebutkan ini childya dari peluru tsb.
						teslaProjectile.isChildProjectile = true;

						//berikan list ignore collider.
						var playerHit = other.transform.root.GetComponent<PlayerControllerNetwork> ();
						if (playerHit.carProps.listIgnoreCol != null) {
							for (int ii = 0; ii < playerHit.carProps.listIgnoreCol.Count; ii++) {
								teslaProjectile.GetComponent<Collider> ().enabled = true;
								Physics.IgnoreCollision (teslaProjectile.GetComponent<Collider> (), playerHit.carProps.listIgnoreCol [ii]);
							}
						}
						
						teslaProjectile.Target = null;
						teslaProjectile.DoAfterFire ();

					}
				}
			}
		}
		
		// Colliders are turned off so the projectile cannot register more hits before it returns
		// to the pool.
		for (int i = 0; i < colls.Length; i++) {
			colls[i].enabled = false;
		}
		
		if(trailRenderer != null)
			trailRenderer.gameObject.SetActive(false);
		
		if(trail != null)
			trail.Stop();
		
		SpawnPool pool = PoolManager.Pools[DefinedPoolName.PROJECTILES];
		pool.Despawn(this.transform);
		
		// Cleared after despawn so the reused instance starts as a primary shot unless a spawner
		// marks it again.
		isChildProjectile = false;
	}
}
