/*
 * Tracks how many charges a special skill has and the two timers that limit it: a use cooldown
 * between consecutive uses and a stack timer that restores one charge at a time. The owner must
 * call OnUpdate each frame to advance both timers. OnUse spends a charge and starts the relevant
 * timer. Bonus fractions shorten both periods through the TimeUseCoolDown and TimeStackCoolDown
 * getters. Counts and timers are mirrored to MainUI only for the local player on a non-headless
 * build. Subclasses override OnUse and Start, calling the base first.
 */
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Networking;

public class BaseSpecialSkill : MonoBehaviour
{
	protected Transform trans;

	protected Transform rootTrans;

	protected CarProperties rootCarProps;

	protected CarEventHandler rootCarEvent;

	protected RCCCarControllerV2 rootCarController;

	public string iconName;

	public string projectileName;

	[SerializeField] protected string activeSoundName;
	[SerializeField] protected string hitSoundName;
	protected AudioClip activeSound;
	protected AudioClip hitSound;
	/// <summary>
	/// This raw period is shortened by the two use-cooldown bonuses in TimeUseCoolDown.
	/// </summary>
	protected float timeUseCoolDown = 26f;

	public float TimeUseCoolDown {
		get {
			// For example, 26 with bonuses 0.1 and 0.05 gives 26 × 0.85 = 22.1 seconds. The setter
			// stores the raw value.
			return timeUseCoolDown * (1 - extraTimeUseCooldown - commonExtraUseCooldown);
		}
		set {
			timeUseCoolDown = value;
		}
	}

	public float extraTimeUseCooldown { get; set; }

	protected float timeStackCoolDown = 30f;

	public float TimeStackCoolDown {
		get {
			return timeStackCoolDown * (1 - extraTimeStackCooldown - commonExtraRecharge);
		}
		set {
			timeStackCoolDown = value;
		}
	}

	public float extraTimeStackCooldown { get; set; }


	/// <summary>
	/// Both stay at 255 until InitSpecialSkill or a refill replaces them.
	/// </summary>
	public byte maxStack = 255;

	protected byte currentStack = 255;

	protected float m_timeUseCoolDown = 0f;

	public float currentTimeUseCoolDown {
		get {
			return m_timeUseCoolDown;
		}
		set {
			m_timeUseCoolDown = value;
		}
	}

	protected float m_timeStackCoolDown = 0f;

	public float currentTimeStackCoolDown {
		get {
			return m_timeStackCoolDown;
		}
		set {
			m_timeStackCoolDown = value;
		}
	}

	public byte CurrentStack {
		get {
			return currentStack;
		} 
		set {
			currentStack = value;
			// For the local player, the setter also shows the new count and hides the disabled
			// overlay and the recharge ring.
			if (isPlayer && !OverloadSFS.isServerHeadless) {
				ManualSingletonMono<MainUI>.Instance.lbCurrentStackSpecialSkill.text = currentStack.ToString ();
				if (ManualSingletonMono<MainUI>.Instance.imgDisableSpecialSkill.gameObject.activeSelf) {
					ManualSingletonMono<MainUI>.Instance.imgDisableSpecialSkill.gameObject.SetActive (false);
				}
				if (ManualSingletonMono<MainUI>.Instance.imgCooldownStackSpecialSkill.gameObject.activeSelf) {
					ManualSingletonMono<MainUI>.Instance.imgCooldownStackSpecialSkill.gameObject.SetActive (false);
				}
			}
		}
	}


	/// <summary>
	/// c1 tints the ring while the skill cannot be used, and c2 tints it when it is ready.
	/// </summary>
	Color c1 = new Color (255f / 255, 200f / 255, 0f / 255, 225f / 255);

	Color c2 = new Color (0.2f, 0.2f, 0.2f, 0.5f);

	public float GetUseCoolDown {
		get {
			// The remaining fraction, used for the ring fill and tick angle. For example, 11
			// seconds left of 22.1 gives about 0.5, which rotates the tick about 179 degrees.
			return m_timeUseCoolDown / TimeUseCoolDown;
		}
	}

	public float GetStackCoolDown {
		get {
			return m_timeStackCoolDown / TimeStackCoolDown;
		}
	}

	public float commonExtraDamage { get; set; }

	public float commonExtraUseCooldown { get; set; }

	public float commonExtraRecharge { get; set; }

	protected byte ownerTeam;

	protected uint ownerId;

	public uint OwnerId {
		get {
			return ownerId;
		}
		set {
			ownerId = value;
		}
	}

	/// <summary>
	/// Set only by the AssignSpecSkID methods, so it must be assigned before Start to change
	/// Start's refill choice.
	/// </summary>
	bool isPlayer = false;

	protected AudioSource audioSource;

	protected BaseController controller;

	protected PlayerControllerNetwork pNet;

	protected virtual void Awake ()
	{
		trans = base.transform;

		rootTrans = trans.root;	

		rootCarProps = rootTrans.GetComponent<CarProperties> ();

		rootCarEvent = rootTrans.GetComponent<CarEventHandler> ();

		rootCarController = rootTrans.GetComponent<RCCCarControllerV2> ();

		audioSource = GetComponent<AudioSource> ();

		// A BaseController on the root takes precedence, so pNet is looked up only when there is
		// none.
		if (trans.root.GetComponent<BaseController>() != null) {
			controller = trans.root.GetComponent<BaseController> ();
		} else if (trans.root.GetComponent<PlayerControllerNetwork>() != null) {
			pNet = trans.root.GetComponent<PlayerControllerNetwork> ();
		}

		// Team is read only when a MainGameObserver exists.
		if (MainGameObserver.Instance != null) {
			if (controller != null) {
				ownerTeam = (controller as AIController).team;
			} else if (pNet != null) {
				ownerTeam = pNet.team;
			}
		}
	}

	#region offline

	public virtual void InitSpecialSkill(SpecialSkillProperties? props) {
		if (props != null) {
			// Assigning through CurrentStack updates the UI. The stack period goes through the
			// property setter, which stores the raw value.
			maxStack = props.Value.maxStack;
			CurrentStack = props.Value.maxStack;
			timeUseCoolDown = props.Value.timeUseCoolDown;
			TimeStackCoolDown = props.Value.timeStackCoolDown;
		}
	}

	public virtual void BuffDamageSpecialSkill (float _buffPercent)
	{
	}

	#endregion

	public virtual void Start ()
	{
		if (OverloadSFS.isServerHeadless)
			return;

		// Bots and a first spawn start full. A respawning local player resumes the stack and
		// recharge timer saved in MainUI.
		if (!isPlayer || ManualSingletonMono<MainUI>.Instance.isFirstPlayerSpawn) {
			RefillFullAmount ();
		} else {
			m_timeStackCoolDown = ManualSingletonMono<MainUI>.Instance.playerCurTimeCooldown;
			CurrentStack = ManualSingletonMono<MainUI>.Instance.playerCurStack;
		}
	}

	public void AssignSpecSkID (uint _id)
	{
		ownerId = _id;
	

		// If PlayerMe is null, isPlayer keeps its previous value.
		if (Singleton<SGPlayersManager>.Instance.PlayerMe != null) {
			if (Singleton<SGPlayersManager>.Instance.PlayerMe.UnetId == _id) {
				isPlayer = true;
			} else {
				isPlayer = false;
			}
		}
	}

	public void AssignSpecSkID_Offline (uint _id)
	{
		ownerId = _id;

		// This may run before Awake has cached trans, so it is looked up here.
		if (trans == null)
			trans = this.transform;
	
		if (trans.root.CompareTag ("Player")) {
			isPlayer = true;
		} else {
			isPlayer = false;
		}
	}

	public virtual void OnUpdate ()
	{
		// The use cooldown keeps falling below zero. OnUse needs it negative.
		m_timeUseCoolDown -= Time.deltaTime;

		if (isPlayer && !OverloadSFS.isServerHeadless) {
			// The skill is unavailable while the use cooldown runs or no charges remain. The
			// countdown then shows the use cooldown if charges remain, otherwise the stack timer.
			if (m_timeUseCoolDown > 0 || currentStack <= 0) {
				if (!ManualSingletonMono<MainUI>.Instance.imgDisableSpecialSkill.gameObject.activeSelf) {
					ManualSingletonMono<MainUI>.Instance.imgDisableSpecialSkill.gameObject.SetActive (true);
				}

				ManualSingletonMono<MainUI>.Instance.imgCooldownStackSpecialSkill.color = c1;
				if (currentStack > 0) {
					ManualSingletonMono<MainUI>.Instance.lbCooldownSpecialSkill.text = Mathf.CeilToInt (m_timeUseCoolDown).ToString ();
				} else {
					ManualSingletonMono<MainUI>.Instance.lbCooldownSpecialSkill.text = Mathf.CeilToInt (m_timeStackCoolDown).ToString ();
				}
				if (currentStack > 0) {
					ManualSingletonMono<MainUI>.Instance.imgCooldownStackSpecialSkill.fillAmount = GetUseCoolDown;
					ManualSingletonMono<MainUI>.Instance.tickCooldownStackSpecialSkill.transform.rotation = Quaternion.Euler (new Vector3 (0f, 0f, GetUseCoolDown * 359));
				} else {
					ManualSingletonMono<MainUI>.Instance.imgCooldownStackSpecialSkill.fillAmount = GetStackCoolDown;
					ManualSingletonMono<MainUI>.Instance.tickCooldownStackSpecialSkill.transform.rotation = Quaternion.Euler (new Vector3 (0f, 0f, GetStackCoolDown * 359));
				}
			} else {
				if (ManualSingletonMono<MainUI>.Instance.imgDisableSpecialSkill.gameObject.activeSelf) {
					ManualSingletonMono<MainUI>.Instance.imgDisableSpecialSkill.gameObject.SetActive (false);
				}

				ManualSingletonMono<MainUI>.Instance.lbCooldownSpecialSkill.text = string.Empty;
				ManualSingletonMono<MainUI>.Instance.imgCooldownStackSpecialSkill.fillAmount = GetStackCoolDown;
				ManualSingletonMono<MainUI>.Instance.tickCooldownStackSpecialSkill.transform.rotation = Quaternion.Euler (new Vector3 (0f, 0f, GetStackCoolDown * 359));
	
				ManualSingletonMono<MainUI>.Instance.imgCooldownStackSpecialSkill.color = c2;
			}

			// The recharge ring stays visible whenever charges are below the maximum.
			if (currentStack < maxStack) {
				if (!ManualSingletonMono<MainUI>.Instance.imgCooldownStackSpecialSkill.gameObject.activeSelf) {
					ManualSingletonMono<MainUI>.Instance.imgCooldownStackSpecialSkill.gameObject.SetActive (true);
				}
			}
		}

		// Recharge runs only after the use cooldown has expired. For example, with a 30-second
		// period, the timer reaching zero adds one charge and restarts at 30.
		if (m_timeUseCoolDown <= 0 && currentStack < maxStack) {
			m_timeStackCoolDown -= Time.deltaTime;
			if (m_timeStackCoolDown <= 0) {
				// The reset uses the bonus-reduced TimeStackCoolDown.
				m_timeStackCoolDown = TimeStackCoolDown;
				currentStack++;

				if (isPlayer && !OverloadSFS.isServerHeadless) {
					ManualSingletonMono<MainUI>.Instance.lbCurrentStackSpecialSkill.text = currentStack.ToString ();
					if (currentStack == maxStack) {
						if (ManualSingletonMono<MainUI>.Instance.imgCooldownStackSpecialSkill.gameObject.activeSelf)
							ManualSingletonMono<MainUI>.Instance.imgCooldownStackSpecialSkill.gameObject.SetActive (false);
					}
				}
			}
		}
	}

	#region networking problem
	public virtual bool OnUse (Vector3 position, Quaternion dir, Transform target, List<Collider> listIgnoreCols = null, bool isCriticalDamage = false)
	{
		// Needs a charge and a use cooldown strictly below zero.
		if (currentStack > 0 && m_timeUseCoolDown < 0) {

			currentStack--;

			// Starts the stack timer at a full period if it was idle, and leaves a running timer
			// alone.
			if (m_timeStackCoolDown <= 0) {
				m_timeStackCoolDown = TimeStackCoolDown;
			}

			// Spending the last charge sets no use cooldown. Instead it adds the use period to the
			// stack timer, capped at a full period. With periods 30 and 22.1, a timer at 5 becomes
			// 27.1, while a freshly started 30 stays 30.
			if (currentStack <= 0) {
				m_timeStackCoolDown += TimeUseCoolDown;

				m_timeStackCoolDown = Mathf.Clamp (m_timeStackCoolDown, 0f, TimeStackCoolDown);
			} else {
				m_timeUseCoolDown = TimeUseCoolDown;
			}

			if (isPlayer && !OverloadSFS.isServerHeadless) {
				if (currentStack > 0) {
					ManualSingletonMono<MainUI>.Instance.lbCurrentStackSpecialSkill.text = currentStack.ToString ();
				} else {
					ManualSingletonMono<MainUI>.Instance.lbCurrentStackSpecialSkill.text = string.Empty;
				}
			}

			return true;
		} else {
			return false;
		}
	}
	#endregion

	public virtual bool isCanUse ()
	{
		// Same charge test as OnUse, but it also accepts a use cooldown of exactly zero.
		return currentStack > 0 && m_timeUseCoolDown <= 0;
	}

	public void RefillFullAmount ()
	{
		CurrentStack = maxStack;
	}

	public void RefillAmount (byte addValue)
	{
		// Adds and clamps in int before narrowing, so 2 plus 3 with a maximum of 3 gives 3.
		CurrentStack = (byte)Mathf.Clamp (currentStack + addValue, 0, maxStack);
	}

	public bool isAllySpecialSkill ()
	{
		// The tutorial never treats a skill as allied.
		if (MainGameObserver.gameMode == GameMode.TUTORIAL)
			return false;

		if (MainGameObserver.Instance != null) {
			// A networked owner counts as allied by its Ally tag. A known owner with no pNet falls
			// through to false.
			if (Singleton<SGPlayersManager>.Instance.unetPlayers.ContainsKey (ownerId)) {
				if (Singleton<SGPlayersManager>.Instance.unetPlayers [ownerId].pNet != null) {
					if (Singleton<SGPlayersManager>.Instance.unetPlayers [ownerId].pNet.CompareTag ("Ally")) {
						return true;
					} else {
						return false;
					}
				}
			} else {
				// Owners not in the networked player table are looked up among the bot controllers
				// by id.
				AIController _b = BotUnetManager.Instance.listBotCarController.Find (r => r.id == ownerId);
				if (_b != null && _b.CompareTag ("Ally")) {
					return true;
				} else {
					return false;
				}
			}
		} else if (ownerId == 0) {
			// With no MainGameObserver, only owner id 0 counts as allied.
			return true;
		}

		return false;
	}
}
