/*
 * Makes the owning car invisible for a while, and the next shot fired while invisible does extra
 * damage. Start collects the body and gun renderers and subscribes to the car's damage events.
 * OnUse spends a charge through the base class and starts ActiveSkill_Coroutine. That coroutine
 * sets the car hidden, waits, then restores it. It ends when the car fires, the duration runs out,
 * or hostile damage lands after the warm-up. The event handlers and OnUpdate share isActive,
 * curTime, timeWhenTakenDamage and isFiredInAssassinMode with the coroutine's wait loop.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;

using UnityEngine;
using PathologicalGames;

public class AssassinSpecialSkill : BaseSpecialSkill
{
	/// <summary>
	/// Body child renderers come first and gun body renderers fill the last slots. Any child
	/// without a MeshRenderer leaves a null slot, so every loop over this array checks for null.
	/// </summary>
	MeshRenderer[] meshes;

	[SerializeField] Material invisibleMat;

	[SerializeField] Material invisibleMat_Gun;

	[SerializeField] Material unlitMat;

	[SerializeField] Material unlitMat_Gun;

	[SerializeField] float duration = 5;

	[SerializeField] float warmUp = 0.5f;
	/// <summary>
	/// Holds the curTime at which hostile damage last arrived. With warmUp 0.5, damage at curTime
	/// 0.3 stores 0.3 and invisibility continues. Damage at 1.2 stores 1.2, which is not below 0.5,
	/// so the wait loop exits.
	/// </summary>
	float timeWhenTakenDamage;

	/// <summary>
	/// Seconds since the current activation began. It is reset to zero at each activation and
	/// advanced by OnUpdate only while isActive is true.
	/// </summary>
	float curTime;

	bool isActive = false;

	/// <summary>
	/// Set by the OnFired handler. The wait loop reads it and ends invisibility on the next frame.
	/// </summary>
	bool isFiredInAssassinMode = false;

	public float xDamage = 2f;

	[SerializeField] GameObject invisibleFx;

	/// <summary>
	/// Fraction added to the base duration, so 0.2 gives 20 percent longer invisibility.
	/// </summary>
	public float extraDuration { get; set; }

	/// <summary>
	/// Added to xDamage to form the multiplier for shots fired while invisible.
	/// </summary>
	public float extraDmgFirstShot { get; set; }

	AudioClip activeSkillVoice;

	AudioClip stealthAttackVoice;

	#region offline

	/// <summary>
	/// The base class sets stacks and cooldowns first. Then the duration and damage multiplier are
	/// overwritten from the same properties.
	/// </summary>
	public override void InitSpecialSkill (SpecialSkillProperties? props)
	{
		base.InitSpecialSkill (props);
		if (props != null) {
			duration = props.Value.durationEffect;
			xDamage = props.Value.extraEffect1;
		}
	}

	#endregion

	public override void Start ()
	{
		base.Start ();

		// The damage handlers only record a time while the skill is active, so subscribing once
		// here is enough for every activation.
		if (rootCarProps != null) {
			rootCarEvent.OnCarDamageEvent += OnCarDamageByBullet;
			rootCarEvent.OnHitByElementalEvent += OnHitByElemental;
			rootCarEvent.OnTakeDamageAOEEvent += OnTakeDamageAOE;
			rootCarEvent.OnTakeForceDamageEvent += OnTakeForceDamage;
		}

		Transform _m = trans.root.FindChild ("Mesh");

		if (_m != null) {
			// Sized as child count plus main gun count. For example, 4 mesh children and 2 guns
			// give 6 slots, and the gun bodies go into slots 4 and 5.
			meshes = new MeshRenderer[_m.childCount + rootCarProps.gunner.mainGuns.Count];
			for (int i = 0; i < _m.childCount; i++) {
				if (_m.GetChild (i).GetComponent<MeshRenderer> () != null) {
					meshes [i] = _m.GetChild (i).GetComponent<MeshRenderer> ();
				}
			}

			for (int i = 0; i < rootCarProps.gunner.mainGuns.Count; i++) {
				Transform _m_trans = rootCarProps.gunner.mainGuns [i].transform.FindChild ("body");
				if (_m_trans != null && _m_trans.GetComponent<MeshRenderer> () != null) {
					meshes [meshes.Length - rootCarProps.gunner.mainGuns.Count + i] = _m_trans.GetComponent<MeshRenderer> ();
				}
			}
		}

		if (rootCarProps.gunner != null) {
			// Lets guns added during invisibility also receive the boosted-shot handler.
			rootCarProps.gunner.OnAddedWeaponItem += OnAddedWeaponItem;
		}

		// Voice played when a missile-type projectile is fired while invisible.
		stealthAttackVoice = Resources.Load<AudioClip> (SFXPath.Paths [SFXPath.GetVoicePathList (5) [1]]);
	}

	public override void OnUpdate ()
	{
		base.OnUpdate ();

		// OnUpdate is driven by the caller, not by Unity, so curTime only advances while the owner
		// keeps calling it.
		if (isActive) {
			curTime += Time.deltaTime;
		}
	}

	public override bool OnUse (Vector3 position, Quaternion dir, Transform target, List<Collider> listIgnoreCols = null, bool isCriticalDamage = false)
	{
		if (base.OnUse (position, dir, target, listIgnoreCols, isCriticalDamage)) {
			StartCoroutine (ActiveSkill_Coroutine ());

			// The activation clip is loaded once from Resources and cached in the AudioSource.
			// Later uses skip the load.
			if (audioSource.clip == null && activeSoundName != string.Empty) {
				AudioClip a = Resources.Load<AudioClip> ("Audio/CarSFX/" + activeSoundName);
				if (a != null) {
					audioSource.clip = a;
				}
			}

			if (audioSource.clip != null) {
				// The clip is played through the shared music controller at the skill's position,
				// not through this AudioSource.
				CustomMusicController.instance.Play3DSFX (audioSource.clip, base.transform.position, volume: CustomMusicController.VOLUME_SFX);
			}
			return true;
		} else {
			return false;
		}
	}

	IEnumerator ActiveSkill_Coroutine ()
	{
		isActive = true;

		isFiredInAssassinMode = false;

		timeWhenTakenDamage = 0f;

		curTime = 0f;

		if (trans.root.CompareTag ("Player")) {
			ManualSingletonMono<EffectIcon>.Instance.AddEffectIcon (11);
		}

		// While invisible, the main gun is locked and isInvisible is set on the car. The car's
		// properties carry this state for the rest of the game to read.
		rootCarProps.gunner.lockedMainGun = true;

		rootCarProps.isInvisible = true;

		// Only cars tagged Enemy hide their health bar and nickname.
		if (rootCarProps.healthBarTrans != null && trans.root.CompareTag ("Enemy")) {
			rootCarProps.healthBarTrans.gameObject.SetActive (false);

			rootCarProps.nicknameTrans.gameObject.SetActive (false);
		}

		if (rootCarProps.swiftShadowComp != null) {
			rootCarProps.checkRenderSwiftComp.enabled = false;

			rootCarProps.swiftShadowComp.enabled = false;
		}

		// Each enabled radar stops colliding with this car and drops it from its target list. The
		// list entry is not added back by this coroutine.
		GameObject[] radars = GameObject.FindGameObjectsWithTag ("Radar");
		for (int i = 0; i < radars.Length; i++) {
			if (rootCarProps.refColliders.enabled && radars [i].GetComponent<Collider> ().enabled) {
				Physics.IgnoreCollision (radars [i].GetComponent<Collider> (), rootCarProps.refColliders, true);

				radars [i].transform.root.GetComponent<CarProperties> ().listRadarTarget.Remove (base.transform.root);
			}
		}

		// Every gun present at activation gets the boost handler. The same collection is walked
		// again at the end to unsubscribe.
		for (int i = 0; i < rootCarProps.gunner.ListGuns.Count; i++) {
			KeyValuePair<string, BaseGun> _o = rootCarProps.gunner.ListGuns.ElementAt (i);

			_o.Value.OnFired += OnFiredInAssassinMode;
		}

		if (invisibleFx != null && trans.root.CompareTag ("Player")) {
			invisibleFx.SetActive (true);
		}

		// The local player and allies see the car with the invisible materials, and the skin
		// texture is set again on the new material. For any other tag, the renderers are simply
		// disabled.
		for (int i = 0; i < meshes.Length; i++) {
			if (meshes [i] != null) {
				if (trans.root.CompareTag ("Player") || trans.root.CompareTag ("Ally")) {
					if (meshes [i].name == "Gun") {
						meshes [i].material = invisibleMat_Gun;
					} else {
						meshes [i].material = invisibleMat;
						if (rootCarProps.skinTexture != null) {
							meshes [i].material.SetTexture ("_MainTex", rootCarProps.skinTexture);
						}
					}
				} else {
					meshes [i].enabled = false;
				}
			}
		}

		// A pooled effect named by projectileName is spawned at the car's root position.
		Transform tsFx = PoolManager.Pools [DefinedPoolName.PROJECTILES].Spawn (projectileName);

		if (tsFx != null) {
			Vector3 pos = new Vector3 (base.transform.root.position.x, base.transform.root.position.y, base.transform.root.position.z);
			tsFx.position = pos;
		}

		// For example, duration 5 with extraDuration 0.2 gives 6 seconds.
		float _duration = duration * (1 + extraDuration);

		// Waits one frame at a time until a shot is fired, the duration elapses, or hostile damage
		// arrives at or after warmUp.
		while (!isFiredInAssassinMode && curTime < _duration && timeWhenTakenDamage < warmUp)
			yield return null;

		rootCarProps.gunner.lockedMainGun = false;

		rootCarProps.isInvisible = false;

		if (rootCarProps.healthBarTrans != null && trans.root.CompareTag ("Enemy")) {
			rootCarProps.healthBarTrans.gameObject.SetActive (true);

			rootCarProps.nicknameTrans.gameObject.SetActive (true);
		}

		if (rootCarProps.swiftShadowComp != null) {
			rootCarProps.checkRenderSwiftComp.enabled = true;

			rootCarProps.swiftShadowComp.enabled = true;
		}

		// Only the collision ignore is undone, and radars destroyed meanwhile are skipped by the
		// null check.
		for (int i = 0; i < radars.Length; i++) {
			if (radars [i] != null && radars [i].GetComponent<Collider> ().enabled) {
				Physics.IgnoreCollision (radars [i].GetComponent<Collider> (), rootCarProps.refColliders, false);
			}
		}

		for (int i = 0; i < rootCarProps.gunner.ListGuns.Count; i++) {
			KeyValuePair<string, BaseGun> _o = rootCarProps.gunner.ListGuns.ElementAt (i);

			_o.Value.OnFired -= OnFiredInAssassinMode;
		}

		if (invisibleFx != null && trans.root.CompareTag ("Player")) {
			invisibleFx.SetActive (false);
		}

		// Allied and player renderers get the unlit materials, not whatever they had before
		// activation. Enemy renderers are simply enabled again.
		for (int i = 0; i < meshes.Length; i++) {
			if (meshes [i] != null) {
				if (trans.root.CompareTag ("Player") || trans.root.CompareTag ("Ally")) {
					if (meshes [i].name == "Gun") {
						meshes [i].material = unlitMat_Gun;
					} else {
						meshes [i].material = unlitMat;
						if (rootCarProps.skinTexture != null) {
							meshes [i].material.SetTexture ("_MainTex", rootCarProps.skinTexture);
						}
					}
				} else {
					meshes [i].enabled = true;
				}
			}
		}

		isActive = false;

		if (trans.root.CompareTag ("Player")) {
			ManualSingletonMono<EffectIcon>.Instance.RemoveEffectIcon (11);
		}
	}

	void OnFiredInAssassinMode (BaseProjectile bullet)
	{
		// The multiplier is xDamage plus extraDmgFirstShot. Kinetic damage 100 with xDamage 2 and
		// extra 0.5 becomes 250, truncated to short. Every bullet fired before the loop notices
		// the flag is boosted.
		bullet.kineticDamage = (short)(bullet.kineticDamage * (xDamage + extraDmgFirstShot));

		bullet.explosiveDamage = (short)(bullet.explosiveDamage * (xDamage + extraDmgFirstShot));

		isFiredInAssassinMode = true;

		if (bullet.isMissileType ()) {
			CustomMusicController.instance.Play3DSFX (stealthAttackVoice, base.transform.position, isVoice: true, volume: CustomMusicController.VOLUME_SFX);
		}
	}

	void OnAddedWeaponItem (BaseGun gun)
	{
		if (isActive) {
			// Only missile-type guns added while active are hooked, and the unsubscribe loop at
			// the end covers them only if they are in ListGuns.
			if (gun.bullet.isMissileType ()) {
				gun.OnFired += OnFiredInAssassinMode;
			}
		}
	}

	void OnCarDamageByBullet (BaseProjectile b, bool isAOEDamage = false)
	{
		// Projectiles from allies do not end invisibility.
		if (isActive && !b.isAllyProjectile ()) {
			timeWhenTakenDamage = curTime;
		}
	}

	void OnTakeForceDamage (short damage, float powerImpact, float radiusImpact, float upwardsModifier, uint ownerId)
	{
		if (isActive) {
			// Force damage is ignored when its owner is a known networked player tagged Ally.
			// Unknown owners count as hostile.
			if (Singleton<SGPlayersManager>.Instance.unetPlayers != null && Singleton<SGPlayersManager>.Instance.unetPlayers.ContainsKey (ownerId)
			    && (Singleton<SGPlayersManager>.Instance.unetPlayers [ownerId].pNet).CompareTag ("Ally")) {
				return;
			}

			timeWhenTakenDamage = curTime;
		}
	}

	void OnHitByElemental (BaseElemental elemental)
	{
		if (isActive) {
			// Any elemental hit counts as hostile damage, with no ally check.
			timeWhenTakenDamage = curTime;
		}
	}

	void OnTakeDamageAOE (BaseProjectile projectile)
	{
		if (isActive && !projectile.isAllyProjectile ()) {
			timeWhenTakenDamage = curTime;
		}
	}
}
