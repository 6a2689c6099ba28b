/*
 * Drives the in-game HUD: it turns joystick, keyboard and button input into the shared static axes
 * h and v, and forwards fire and skill presses to whichever player controller is active. It also
 * hides and shows the cooldown and disabled-skill overlays, mirrors capture-point events on a
 * progress slider, and routes the escape key through the open panels. Each LateUpdate it hides
 * every off-screen indicator, then places one again for each tracked car. Start must run first,
 * because it caches the "disable" overlay transforms and subscribes the capture and escape
 * listeners that OnDestroy removes.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using UnityEngine.Networking;
using UnityEngine.SceneManagement;

public class MainUI : ManualSingletonMono<MainUI>
{
	/// <summary>
	/// Invoked with true by OnBoostMoveVertical when an upward drag passes BoostDragThreshold.
	/// </summary>
	public static System.Action<bool> UseBoost = null;
	private RuntimePlatform runtimePlatform;

	/// <summary>
	/// Static movement axes, each in -1..1: set by the joystick, the arrow buttons, or
	/// Input.GetAxis on desktop, and cleared on finger lift, on stop, and in OnDestroy.
	/// </summary>
	public static float h,v;
	/// <summary>
	/// Seconds that v has stayed positive; once it reaches timeSwitchAutoMove, autoMove turns on.
	/// </summary>
	[HideInInspector]public float curTimeAutoMove;
	[HideInInspector]public bool autoMove;
	public float timeSwitchAutoMove = 2;
    
	[Header("Skills Cooldown")]
	public Image[] coolDownItems = new Image[3];
	public Image imgDisableSpecialSkill, imgCooldownStackSpecialSkill, tickCooldownStackSpecialSkill, cooldownSupportSkill;
	public GameObject cooldownNitro;

	[Header("Move Images")]
	public Image upImg;
	public Image downImg,leftImg,rightImg;

	[Header("Text")]
	public TextMeshProUGUI lbTime;
	public TextMeshProUGUI lbCooldownSpecialSkill,lbCurrentStackSpecialSkill;
	public CustomAutoSlide Slider_Capture;

	/// <summary>
	/// Set while this component is disabled; the move, fire and skill entry points return early
	/// when it is set.
	/// </summary>
	bool isDisableControl;

	[Header("GameObject")]
	GameObject playerGO;
	public GameObject hudMainGame;
	public GameObject emoticonUI;

	[Header("Others")]
	public CNAbstractController joystick;
	[HideInInspector]public float playerCurTimeCooldown;
	[HideInInspector]public byte playerCurStack;
	[HideInInspector]public bool isFirstPlayerSpawn = true;
	/// <summary>
	/// Upward drag distance in screen pixels, measured from OnBeginDrag, that triggers a boost.
	/// </summary>
	public float BoostDragThreshold = 50;

	[Header("Disable Transforms")]
	Transform disableSpecialSkillObj, disableSlot1, disableSlot2, disableSlot3;
	
	/// <summary>
	/// Pointer position at drag start, compared with dragPos in OnBoostMoveVertical.
	/// </summary>
	Vector3 tapPos = Vector3.zero;
	Vector3 dragPos = Vector3.zero;

	[Header("Change Support Skills")]
	[SerializeField] GameObject skillPrefab;
	[SerializeField] GameObject skillContent;

	[Header("UIs")]
	public GameOptionUI menuOption;
	public RankingInGame ScoreIngame;
	public GameObject shareFB;
	public static bool isPractice = false;

	[Header("Indicator")]
	public Image[] indicator;
	public Color enemyColor,allyColor;

	void Start()
	{
		runtimePlatform = Application.platform;

		// Practice mode means no object tagged "Unet" exists; emoticons are hidden in that case.
		isPractice = false;
		if (GameObject.FindGameObjectWithTag("Unet") == null)
		{
			isPractice = true;
			emoticonUI.SetActive(false);
		}

		if(cooldownNitro)
			cooldownNitro.gameObject.SetActive(false);

		// Each skill slot's overlay is a child named "disable" under the slot's parent, or under
		// the grandparent for the weapon slots.
		disableSpecialSkillObj = imgDisableSpecialSkill.transform.parent.FindChild("disable");
		disableSlot1 = coolDownItems[0].transform.parent.parent.FindChild("disable");
		disableSlot2 = coolDownItems[1].transform.parent.parent.FindChild("disable");
		disableSlot3 = coolDownItems[2].transform.parent.parent.FindChild("disable");

		playerGO = null;

		if(joystick != null)
		{
			// Joystick output is snapped to -1, 0 or 1, with a wider dead zone on x (0.65) than on
			// y (0.35); for example, (0.5, 0.4) gives h = 0 and v = 1.
			joystick.ControllerMovedEvent += (posJoystick,cnControl) => 
			{
				float x = posJoystick.x;
				float y = posJoystick.y;

				if(x > 0.65f)
					x = 1;
				else if(x < -0.65f)
					x = -1;
				else
					x = 0;

				if(y > 0.35f)
					y = 1;
				else if(y < -0.35f)
					y = -1;
				else
					y = 0;

				OnMoveHorizontal((int)x);
				OnMoveVertical((int)y);
			};
			joystick.FingerLiftedEvent += (obj) => 
			{
				h = v = 0;
			};
		}

		// Removing before adding keeps the handlers from being subscribed twice.
		RemoveCaptureListeners();
		AddCaptureListeners();

		// Tutorial scenes stop here, so no support-skill picker is built; the listeners above are
		// still attached.
		if (SceneManager.GetActiveScene().name.Contains("tutorial"))
			return;

		// Builds one picker entry per configured support skill except index 1. The entry whose
		// index equals SkillListComp.idSkillChosen is shown full size with its selection mark; the
		// others are scaled to 0.75 and drawn at half alpha.
		var listSkill = SGConfigManager.configSupportSkill.GetAllSkills();
		for (int i = 0; i < listSkill.Count; i++)
		{
			if (i == 1)
				continue;

			GameObject obj = SGGameObjectUtils.LoadGameObject(skillContent.transform, skillPrefab);

			if (obj.GetComponent<SkillItemComp>() != null)
			{
				var item = obj.GetComponent<SkillItemComp>();
				item.icon.sprite = SpriteRepository.GetSkillSprite(listSkill[i].iconName);
				item.skillId = listSkill[i].id;
				item.idxSkill = i;
				item.name = listSkill[i].name;
				item.description = listSkill[i].description;
				item.skillName = listSkill[i].name;

				item.gameObject.SetActive(true);

				if (i == SkillListComp.idSkillChosen)
				{
					SkillListComp.prevSkillName = item.name;
					item.selectedIcon.SetActive(true);
					item.transform.localScale = Vector3.one;
				}
				else
				{
					item.transform.localScale = new Vector3(0.75f, 0.75f, 1);
					item.icon.color = new Color(1, 1, 1, 0.5f);
					item.border.color = new Color(1, 1, 1, 0.5f);
				}
			}
		}
	}

	void OnEnable()
	{
		isDisableControl = false;
	}

	void OnDisable()
	{
		isDisableControl = true;
	}

	protected override void OnDestroy()
	{
		base.OnDestroy();
		RemoveCaptureListeners();
		h = v = 0;

		UIManager.OnEscapePressed -= OnEscapePressed;
	}

	void Update()
	{
		// Desktop editors and players read the keyboard axes every frame, so they overwrite
		// whatever the touch controls last set.
		if (runtimePlatform == RuntimePlatform.WindowsEditor || runtimePlatform == RuntimePlatform.OSXEditor || 
			runtimePlatform == RuntimePlatform.WindowsPlayer || runtimePlatform == RuntimePlatform.OSXPlayer)
		{
			h = Input.GetAxis("Horizontal");
			v = Input.GetAxis("Vertical");
		}

		// Holding forward for timeSwitchAutoMove seconds (2 by default) latches autoMove on. Any
		// non-positive v resets the timer, and only a negative v clears autoMove.
		if (v > 0)
		{
			curTimeAutoMove += Time.deltaTime;
			if (curTimeAutoMove >= timeSwitchAutoMove)
			{
				autoMove = true;
				upImg.color = Color.white;
				return;
			}
		}
		else
		{
			curTimeAutoMove = 0;
			if(v < 0)
				ManualSingletonMono<MainUI>.Instance.autoMove = false;
		}
	}

	void LateUpdate()
    {
		// Until a "Player"-tagged object exists, this method only searches for it each frame.
		if (playerGO != null)
		{
			// All indicators are hidden first; MoveIndicatorToObject then shows again the ones
			// that still apply this frame.
			for (int i=0; i < indicator.Length;i++)
			{
				if (indicator[i].gameObject.activeSelf)
				{
					indicator[i].gameObject.SetActive(false);
				}
			}
			// Practice mode tracks the spawn manager's enemies, using each enemy's list position
			// as its indicator slot. Only cars tagged "Enemy" get an indicator.
			if (isPractice)
			{
				if (ManualSingletonMono<SpawnManager>.instance != null)
				{
					for (int i = 0; i < ManualSingletonMono<SpawnManager>.instance.listEnemyInScene.Count; i++)
					{
						if (ManualSingletonMono<SpawnManager>.instance.listEnemyInScene[i].CompareTag("Enemy"))
						{
							MoveIndicatorToObject(ManualSingletonMono<SpawnManager>.instance.listEnemyInScene[i].carProps, i, enemyColor);
						}
					}
				}
			}
			else
			{
				// Online, networked players with a pNet take consecutive slots, and bots follow. A
				// bot's slot is used up even when its controller entry is null.
				int indexParent = 0;
				for(int i=0;i< Singleton<SGPlayersManager>.Instance.unetPlayers.Count;i++)
				{
					var player = Singleton<SGPlayersManager>.Instance.unetPlayers.ElementAt(i).Value;
					if (player.pNet != null)
					{
						if (player.pNet.CompareTag("Enemy"))
						{
							MoveIndicatorToObject(player.pNet.carProps, indexParent, enemyColor);
						}
						else
						{
							MoveIndicatorToObject(player.pNet.carProps, indexParent, allyColor);
						}
						indexParent++;
					}

				}
				for (int i = 0; i < BotUnetManager.Instance.listBotCarController.Count; i++)
				{
					var botController = BotUnetManager.Instance.listBotCarController[i];
					if (botController != null)
					{
						if (botController.CompareTag("Enemy"))
						{
							MoveIndicatorToObject(botController.carProps, indexParent, enemyColor);
						}
						else
						{
							MoveIndicatorToObject(botController.carProps, indexParent, allyColor);
						}
					}
					indexParent++;
				}
			}
		}
		else
		{
			playerGO = GameObject.FindGameObjectWithTag("Player");
		}
    }

	/// <summary>
	/// Forwards capture-point events to the slider and listens for escape; paired with
	/// RemoveCaptureListeners.
	/// </summary>
	void AddCaptureListeners()
	{
		CaptureThePoint.OnStartCapture += OnStartCapture;
		CaptureThePoint.OnTogglePauseCapture += OnTogglePauseCapture;
		CaptureThePoint.OnNeutralCapture += OnNeutralCapture;
		CaptureThePoint.OnStopCapture += OnStopCapture;
		CaptureThePoint.OnCaptureCompleted += OnCaptureCompleted;

		UIManager.OnEscapePressed += OnEscapePressed;
	}
	void RemoveCaptureListeners()
	{
		CaptureThePoint.OnStartCapture -= OnStartCapture;
		CaptureThePoint.OnTogglePauseCapture -= OnTogglePauseCapture;
		CaptureThePoint.OnNeutralCapture -= OnNeutralCapture;
		CaptureThePoint.OnStopCapture -= OnStopCapture;
		CaptureThePoint.OnCaptureCompleted -= OnCaptureCompleted;

		UIManager.OnEscapePressed -= OnEscapePressed;
	}

	void OnStartCapture(Team team)
	{
		Slider_Capture.CaptureProgress(team);		
	}

	void OnTogglePauseCapture(Team team)
	{
		Slider_Capture.TogglePauseProgress();
	}

	void OnNeutralCapture(Team team)
	{
		// The team value is passed to the slider as its integer.
		Slider_Capture.NeutralProgress((int)team);
	}

	void OnStopCapture(Team team)
	{
		Slider_Capture.StopProgress();
	}

	void OnCaptureCompleted(Team team)
	{
		Slider_Capture.StopProgress();
		Slider_Capture.SetTeamSide(team);
	}

	/// <summary>
	/// Escape closes the top panel first: the share panel, then the ranking's user detail, then the
	/// ranking itself, by going back to the garage if that button shows or by exiting it. The
	/// options menu opens only when none of these is open.
	/// </summary>
	void OnEscapePressed()
	{
		if(shareFB.activeInHierarchy)
		{
			shareFB.gameObject.SetActive(false);
			return;
		}
		
		if(ScoreIngame && ScoreIngame.rankingObj.activeInHierarchy)
		{
			RankingUI Ranking = ScoreIngame.rankingObj.GetComponent<RankingUI>();

			if(Ranking.userDetailInfo.gameObject.activeInHierarchy)
			{
				Ranking.userDetailInfo.gameObject.SetActive(false);
				return;
			}
			if(Ranking.btnBackToGarage.activeInHierarchy)
			{
				Ranking.OnClickedBackToGarage();
			}
			else
			{
				Ranking.OnClickedExitRanking();
			}
			return;
		}

		menuOption.ShowOption();
	}

	/// <summary>
	/// Value is clamped to 0..1. The overlay hides at zero and shows above it; slots out of range
	/// or null are ignored.
	/// </summary>
	public void MakeCooldownItem(int idxSlot, float value)
	{
		if(coolDownItems != null && idxSlot < coolDownItems.Length && coolDownItems[idxSlot] != null)
		{
			coolDownItems[idxSlot].fillAmount = Mathf.Clamp(value,0,1);

			if(coolDownItems[idxSlot].fillAmount == 0 && coolDownItems[idxSlot].gameObject.activeSelf)
			{
				coolDownItems[idxSlot].gameObject.SetActive(false);
			}
			else if(coolDownItems[idxSlot].fillAmount > 0 && !coolDownItems[idxSlot].gameObject.activeSelf)
			{
				coolDownItems[idxSlot].gameObject.SetActive(true);
			}
		}
	}

	public void ResetAllCooldownItem()
	{
		for(int i = 0; i < coolDownItems.Length; i++)
		{
			coolDownItems[i].fillAmount = 0;
			coolDownItems[i].gameObject.SetActive(false);
		}
	}

	/// <summary>
	/// Same show and hide rule as MakeCooldownItem, for the single support-skill overlay.
	/// </summary>
	public void MakeCooldownSupportSkill(float value)
	{
		if(cooldownSupportSkill != null)
		{
			cooldownSupportSkill.fillAmount = Mathf.Clamp(value,0,1);

			if(cooldownSupportSkill.fillAmount == 0 && cooldownSupportSkill.gameObject.activeSelf)
			{
				cooldownSupportSkill.gameObject.SetActive(false);
			}
			else if(cooldownSupportSkill.fillAmount != 0 && !cooldownSupportSkill.gameObject.activeSelf)
			{
				cooldownSupportSkill.gameObject.SetActive(true);
			}
		}
	}

	/// <summary>
	/// Looks up the player lazily. With an active network session the shot goes through
	/// PlayerControllerNetwork; otherwise it goes through PlayerController, if the player has one.
	/// </summary>
	public void DoFireSpecialGun()
	{
		if(isDisableControl)
			return;
		
		if (playerGO == null)
		{
			playerGO = GameObject.FindGameObjectWithTag("Player");
		}

		if (playerGO != null)
		{
			if (NetworkManager.singleton != null && NetworkManager.singleton.isNetworkActive)
			{
				playerGO.GetComponent<PlayerControllerNetwork>().FireSpecialGun();
			}
			else
			{
				if (playerGO.GetComponent<PlayerController>() != null)
				{
					playerGO.GetComponent<PlayerController>().FireSpecialGun();
				}
			}
		}
	}

	/// <summary>
	/// The weapon index is narrowed to a byte before it is forwarded, with the same network or
	/// local routing as DoFireSpecialGun.
	/// </summary>
	public void DoFireWeaponItem(int idxWeapon)
	{
		if(isDisableControl)
			return;
		
		if (playerGO == null)
		{
			playerGO = GameObject.FindGameObjectWithTag("Player");
		}

		if (playerGO != null)
		{
			if (NetworkManager.singleton != null && NetworkManager.singleton.isNetworkActive)
			{
				playerGO.GetComponent<PlayerControllerNetwork>().FireWeaponItem((byte)idxWeapon);
			}
			else
			{
				if (playerGO.GetComponent<PlayerController>() != null)
				{
					playerGO.GetComponent<PlayerController>().FireWeaponItem((byte)idxWeapon);
				}
			}
		}
	}

	/// <summary>
	/// The icon is a sibling named "icon" under the cooldown overlay's parent. It is set to native
	/// size, scaled by 1.5 and made fully opaque.
	/// </summary>
	public void AddSupportSkillImage(Sprite skillSprite)
	{
		var skillIcon = cooldownSupportSkill.transform.parent;
		if (skillIcon != null)
		{
			var icon = skillIcon.FindChild("icon").GetComponent<Image>();
			icon.sprite = skillSprite;
			icon.SetNativeSize();
			icon.transform.localScale = new Vector3(1.5f, 1.5f,1.5f);
			icon.color = new Color(1,1,1,1);
		}
	}

	/// <summary>
	/// The network path calls UseActiveSkill and the local path calls UseSupportSkill, both with
	/// false.
	/// </summary>
	public void UseSupportSkill()
	{
		if(isDisableControl)
			return;

		if (playerGO == null)
		{
			playerGO = GameObject.FindGameObjectWithTag("Player");
		}

		if (playerGO != null)
		{
			if (NetworkManager.singleton != null && NetworkManager.singleton.isNetworkActive)
			{
				playerGO.GetComponent<PlayerControllerNetwork>().UseActiveSkill(false);
			}
			else
			{
				if (playerGO.GetComponent<PlayerController>() != null)
				{
					playerGO.GetComponent<PlayerController>().UseSupportSkill(false);
				}
			}
		}
	}

	/// <summary>
	/// Disabling shows every overlay and stops the slot images from taking clicks. It also
	/// schedules InvokeEnableSkill one second later, cancelling any earlier schedule, so repeated
	/// calls push the re-enable back.
	/// </summary>
	public void DisableSkillUI(bool disable)
	{
		if (disable)
		{
			disableSpecialSkillObj.gameObject.SetActive(true);
			disableSlot1.gameObject.SetActive(true);
			coolDownItems[0].transform.parent.GetComponent<Image>().raycastTarget = false;

			disableSlot2.gameObject.SetActive(true);
			coolDownItems[1].transform.parent.GetComponent<Image>().raycastTarget = false;

			disableSlot3.gameObject.SetActive(true);
			coolDownItems[2].transform.parent.GetComponent<Image>().raycastTarget = false;

			CancelInvoke("InvokeEnableSkill");
			Invoke("InvokeEnableSkill", 1f);
		}
		else
		{
			disableSpecialSkillObj.gameObject.SetActive(false);
			disableSlot1.gameObject.SetActive(false);
			coolDownItems[0].transform.parent.GetComponent<Image>().raycastTarget = true;

			disableSlot2.gameObject.SetActive(false);
			coolDownItems[1].transform.parent.GetComponent<Image>().raycastTarget = true;

			disableSlot3.gameObject.SetActive(false);
			coolDownItems[2].transform.parent.GetComponent<Image>().raycastTarget = true;
		}
	}

	public void InvokeEnableSkill()
	{
		disableSpecialSkillObj.gameObject.SetActive(false);
		disableSlot1.gameObject.SetActive(false);
		coolDownItems[0].transform.parent.GetComponent<Image>().raycastTarget = true;

		disableSlot2.gameObject.SetActive(false);
		coolDownItems[1].transform.parent.GetComponent<Image>().raycastTarget = true;

		disableSlot3.gameObject.SetActive(false);
		coolDownItems[2].transform.parent.GetComponent<Image>().raycastTarget = true;
	}

	/// <summary>
	/// Only 1 or a negative value lights an arrow; dimming happens in OnStopHorizontal.
	/// </summary>
	public void OnMoveHorizontal(int _h)
	{
		if(isDisableControl)
			return;

		h = _h;

		if(h == 1)
		{
			rightImg.color = Color.white;
		}
		else if(h < 0)
		{
			leftImg.color = Color.white;
		}
	}

	public void OnStopHorizontal()
	{
		h = 0;
		rightImg.color = new Color32(255, 255, 255, 96);
		leftImg.color = new Color32(255, 255, 255, 96);
	}

	public void OnBeginDrag()
	{
		tapPos = dragPos = Input.mousePosition;
	}

	/// <summary>
	/// For example, a tap at y = 200 and a drag to y = 260 is 60 pixels, which is above the default
	/// 50, so UseBoost(true) fires. It fires again on every later call while the drag stays beyond
	/// that distance.
	/// </summary>
	public void OnBoostMoveVertical()
	{
		dragPos = Input.mousePosition;

		if(dragPos.y - tapPos.y > BoostDragThreshold)
		{
			if(UseBoost != null)
			{
				UseBoost(true);
			}
		}
	}
	
	/// <summary>
	/// Pressing down cancels auto-move and dims the up arrow.
	/// </summary>
	public void OnMoveVertical(int _v)
	{	
		if(isDisableControl)
			return;
		
		v = _v;

		if(v == 1)
		{
			upImg.color = Color.white;
		}
		else if(v < 0)
		{
			downImg.color = Color.white;
			curTimeAutoMove = 0;
			autoMove = false;
			upImg.color = new Color32(255,255,255, 96);
		}
	}

	/// <summary>
	/// The up arrow stays lit while autoMove holds. The timer resets only if the auto-move
	/// threshold was not reached.
	/// </summary>
	public void OnStopVertical()
	{
		v = 0;
		if(!autoMove)
		{
			upImg.color = new Color32(255, 255, 255, 96);
		}
		downImg.color = new Color32(255, 255, 255, 96);
		if (curTimeAutoMove < timeSwitchAutoMove)
		{
			curTimeAutoMove = 0;
		}
	}

	/// <summary>
	/// Places one indicator for a car, given in viewport coordinates. Cars that are dead, invisible
	/// or beyond the indicator array are skipped.
	/// </summary>
	void MoveIndicatorToObject(CarProperties carProp, int idx, Color _color)
	{
		if (carProp == null )
			return;

		if (carProp.IsDie || carProp.isInvisible)
			return;
		if (idx >= indicator.Length)
			return;
		var renderer = carProp.bodyMesh;
		bool visible = renderer.IsVisibleFrom(Camera.main);
		Vector3 relativePos = Camera.main.WorldToViewportPoint(carProp.transform.position);
		// A point behind the camera has its coordinates negated, so its indicator lands on the
		// opposite side of the screen.
		if (relativePos.z < 0)
			relativePos *= -1;
		// The position is kept 3% inside the edges, then pushed out of the bottom corners. With x
		// above 0.9 or at most 0.1, y is raised to 0.4; along the bottom strip (y at most 0.1), x
		// is moved to 0.7 or 0.3.
		Vector3 clampedPos = new Vector3(Mathf.Clamp(relativePos.x, 0.03f, 0.97f), Mathf.Clamp(relativePos.y, 0.03f, 0.97f), 0);
		if (clampedPos.y <= 0.4f && clampedPos.x > 0.9f)
			clampedPos = new Vector3(clampedPos.x, 0.4f, 0);
		else if (clampedPos.y <= 0.1f && clampedPos.x >= 0.7f)
			clampedPos = new Vector3(0.7f, clampedPos.y, 0);
		else if (clampedPos.y <= 0.1f && clampedPos.x <= 0.3f)
			clampedPos = new Vector3(0.3f, clampedPos.y, 0);
		else if (clampedPos.y <= 0.4f && clampedPos.x <= 0.1f)
			clampedPos = new Vector3(clampedPos.x,0.4f, 0);
		RectTransform rectMainUI = (RectTransform)this.transform;
		// Converts viewport to local position around the centre. With a 1920x1080 rect, (0.97,
		// 0.5) gives (902.4, 0).
		Vector3 absolutePos = new Vector3(clampedPos.x * rectMainUI.sizeDelta.x - (rectMainUI.sizeDelta.x /2f), clampedPos.y * rectMainUI.sizeDelta.y - (rectMainUI.sizeDelta.y / 2f));
		// A zero position means a fresh or reset indicator, so it snaps into place. Visible cars
		// get the indicator 92 units above them; off-screen ones glide 10% of the way per frame.
		if (indicator[idx].transform.localPosition == Vector3.zero)
		{
			indicator[idx].transform.localPosition = absolutePos;
		}
		else if (visible)
		{
			indicator[idx].transform.localPosition = absolutePos + new Vector3(0f, 92f, 0f);
		}
		else
		{
			indicator[idx].transform.localPosition = Vector3.Lerp(indicator[idx].transform.localPosition, absolutePos, 0.1f);
		}
		if (visible == false)
		{
			// Off screen, the indicator turns so that its left side points back toward the screen
			// centre.
			indicator[idx].transform.rotation = Quaternion.FromToRotation(Vector3.left, Vector3.zero - indicator[idx].transform.localPosition);
		}
		else
		{
			indicator[idx].transform.rotation = Quaternion.Euler(new Vector3(0, 0, -90));
		}
		// An on-screen car shows its indicator only when it is more than 100 units from the
		// camera. The colour is set whenever the indicator starts the call hidden.
		if (indicator[idx].gameObject.activeSelf == false)
		{
			if (visible)
			{
				if (Vector3.Distance(Camera.main.transform.position, carProp.transform.position) > 100)
					indicator[idx].gameObject.SetActive(true);
			}
			else
				indicator[idx].gameObject.SetActive(true);
			indicator[idx].color = _color;
		}
	}

	/// <summary>
	/// Zeroing the positions makes the next MoveIndicatorToObject snap instead of lerp.
	/// </summary>
	public void ResetIndicator()
	{
		for (int i=0; i < indicator.Length;i++)
		{
			indicator[i].transform.localPosition = Vector3.zero;
			indicator[i].gameObject.SetActive(false);
		}
	}
}
