/*
 * Collects a car's hit, pickup, death, kill, HP and frost notifications into private delegates,
 * exposes them as add/remove events, and raises them from Unity physics callbacks or from the
 * public Invoke methods that other components call. Awake must run first: it binds the car to at
 * most one of a local controller (player or AI) or a network player, and records whether the match
 * is offline and whether it is solo deathmatch. A bullet collision goes through owner and alive
 * checks, then a team check, then a hit-direction index and per-weapon damage reduction. Only then
 * come shield or car damage, passive skills, AI targeting and status effects. Every raise checks
 * its delegate for null first, so an event with no subscribers does nothing.
 */
using UnityEngine;

public class CarEventHandler : MonoBehaviour {

	#region Declare Delegate
	public delegate void OnCarDamageDelegate(BaseProjectile bullet, bool isAOEDamage);

	/// <summary>
	/// Backing delegate for the event below. Outside code can only add or remove handlers, so the
	/// delegate is raised only from inside CarEventHandler.
	/// </summary>
	private OnCarDamageDelegate OnCarDamage;

	public event OnCarDamageDelegate OnCarDamageEvent
	{
		add { OnCarDamage += value; }
		remove { OnCarDamage -= value; }
	}
	public delegate void OnShieldDamageDelegate(BaseProjectile bullet);

	private OnShieldDamageDelegate OnShieldDamage;

	public event OnShieldDamageDelegate OnShieldDamageEvent
	{
		add { OnShieldDamage += value; }
		remove { OnShieldDamage -= value; }
	}

	public delegate void OnHitByElementalDelegate(BaseElemental elemental);

	private OnHitByElementalDelegate OnHitByElemental;

	public event OnHitByElementalDelegate OnHitByElementalEvent
	{
		add { OnHitByElemental += value; }
		remove { OnHitByElemental -= value; }
	}
	public delegate void OnMissileHitCarDelegate(); 

	/// <summary>
	/// Raised from other CarEventHandler instances too, namely the shooter's handler when its
	/// missile lands on this car. That works because private members are visible across instances
	/// of the same class.
	/// </summary>
	private OnMissileHitCarDelegate OnMissileHitCar;

	public event OnMissileHitCarDelegate OnMissileHitCarEvent
	{
		add { OnMissileHitCar += value; }
		remove { OnMissileHitCar -= value; }
	}

	public delegate void OnMissileMissedDelegate(); 

	private OnMissileMissedDelegate OnMissileMissed;

	public event OnMissileMissedDelegate OnMissileMissedEvent
	{
		add { OnMissileMissed += value; }
		remove { OnMissileMissed -= value; }
	}

	public delegate void OnTakeDamageAOEDelegate(BaseProjectile damage);

	private OnTakeDamageAOEDelegate OnTakeDamageAOE;

	public event OnTakeDamageAOEDelegate OnTakeDamageAOEEvent
	{
		add { OnTakeDamageAOE += value; }
		remove { OnTakeDamageAOE -= value; }
	}

	public delegate void TakeForceDamageDelegate(short damage, float powerImpact, float radiusImpact, float upwardsModifier, uint ownerId);

	private TakeForceDamageDelegate OnTakeForceDamage;

	public event TakeForceDamageDelegate OnTakeForceDamageEvent
	{
		add { OnTakeForceDamage += value; }
		remove { OnTakeForceDamage -= value; }
	}

	public delegate void OnTakeDamageFrostDelegate(short damage);
	private OnTakeDamageFrostDelegate OnTakeDamageFrost;

	public event OnTakeDamageFrostDelegate OnTakeDamageFrostEvent
	{
		add { OnTakeDamageFrost += value; }
		remove { OnTakeDamageFrost -= value; }
	}

	public delegate void OnEndFrostDelegate(float timeImmune);
	private OnEndFrostDelegate OnEndFrost;

	public event OnEndFrostDelegate OnEndFrostEvent
	{
		add { OnEndFrost += value; }
		remove { OnEndFrost -= value; }
	}

	public delegate void OnGetItemDelegate(BaseItem item);

	private OnGetItemDelegate OnGetItem;

	public event OnGetItemDelegate OnGetItemEvent
	{
		add { OnGetItem += value; }
		remove { OnGetItem -= value; }
	}

	public delegate void OnDieDelegate();

	private OnDieDelegate OnDie;

	public event OnDieDelegate OnDieEvent
	{
		add { OnDie += value; }
		remove { OnDie -= value; }
	}

	public delegate void OnKillDelegate(int countKill);

	private OnKillDelegate OnKill;

	public event OnKillDelegate OnKillEvent
	{
		add { OnKill += value; }
		remove { OnKill -= value; }
	}

	public delegate void OnUpdateHPDelegate(short currentHP, short maxHP); 

	private OnUpdateHPDelegate OnUpdateHP;

	public event OnUpdateHPDelegate OnUpdateHPEvent
	{
		add { OnUpdateHP += value; }
		remove { OnUpdateHP -= value; }
	}
	#endregion

	/// <summary>
	/// Set only when the car has a PlayerController or an AIController. When it has neither, pNet
	/// is set instead, and the collision code branches on which of the two is non-null.
	/// </summary>
	BaseController controller;

	PlayerControllerNetwork pNet;
	CarProperties carProps;
	Transform trans;

    /// <summary>
    /// True when no MainGameObserver instance exists. This switches team checks, death detection
    /// and AI targeting to their local paths.
    /// </summary>
    bool isOffline;
    bool isSoloMode;

	void Awake() {
		trans = transform;

		// A PlayerController wins over an AIController, and either one wins over a
		// PlayerControllerNetwork, so a car with several of these gets only the first one.
		if (GetComponent<PlayerController>() != null)
			controller = GetComponent<PlayerController>();
		else if(GetComponent<AIController>() != null)
			controller = GetComponent<AIController>();
		else if(GetComponent<PlayerControllerNetwork>() != null)
			pNet = GetComponent<PlayerControllerNetwork>();

		carProps = GetComponent<CarProperties>();

        isOffline = MainGameObserver.Instance == null;
        isSoloMode = MainGameObserver.gameMode == GameMode.SoloDeathMatch;
    }

    /// <summary>
    /// Offline, death is found by polling HP. Setting IsDie right after raising OnDie makes the
    /// event fire once per death and not every frame. Online, death arrives through InvokeDieEvent.
    /// </summary>
    void Update() {
        if (isOffline)
        {
            if (controller && controller.GetCurrentHP <= 0 && !controller.carProps.IsDie)
            {
                if (OnDie != null)
                    OnDie();
                controller.carProps.IsDie = true;
            }
        }
    }

	void OnTriggerEnter(Collider col) {
		
        // Pickups are found by tag. The BaseItem component is passed as is to OnGetItem
        // subscribers.
        if (col.transform.CompareTag("Item")) {
	        if (OnGetItem != null)
				OnGetItem(col.transform.GetComponent<BaseItem>());
		}
	}

    #region OnCarDamage
	/// <summary>
	/// Handles bullets only. It skips self-hits and hits on a dead car, asks CheckCanInflictDamage,
	/// and then takes the local-controller path or the local-network-player path.
	/// </summary>
	void OnCollisionEnter(Collision col) {

		BaseProjectile projectile;
		
		if (col.transform.CompareTag("Bullet")) {
			projectile = col.transform.GetComponent<BaseProjectile>();

			// check for player (unet)
			if (pNet != null) {
                // A car's own bullets, and any bullet hitting a car already marked dead, cause no
                // effect at all.
                if (projectile.OwnerId == pNet.unetId || pNet.carProps.IsDie)
                    return;
			}

			// check for bot, player (local)
            if (controller != null)
            {
                if (projectile.OwnerId == controller.id || controller.carProps.IsDie)
                    return;
            }
            
			if (CheckCanInflictDamage(projectile)) {

                if (controller != null)
                {
                    int indexDir = GetIndexDirectionDamage(projectile);
                    // Index 3 means the projectile started behind the car (see
                    // GetIndexDirectionDamage). Such hits are flagged as sneak damage.
                    projectile.isSneakDamage = indexDir == 3 ? true : false;

                    // Reduction runs before the events are raised, so every subscriber reads the
                    // already reduced damage values.
                    PreCheckProjectile(projectile);

                    // While the shield object is active the hit goes to shield subscribers.
                    // Otherwise it goes to car-damage subscribers, with the AOE flag false.
                    if (controller.carProps.shield.activeSelf)
                    {
                        if (OnShieldDamage != null)
                            OnShieldDamage(projectile);
                    }
                    else
                    {
                        if (OnCarDamage != null)
                            OnCarDamage(projectile, false);
                    }
                    controller.carProps.skillManager.ActivePassiveSkill(SkillCondition.OnTakeDamage, projectile);

                    // Only the car tagged Player shows the on-screen hit indicator. The second
                    // argument says whether the hit carried explosive damage.
                    if (tag.Equals("Player")) {
                        if (projectile.explosiveDamage > 0) {
                            ManualSingletonMono<PlayerInfoUI>.Instance.SetDamageDirection(indexDir, true);
                        } else {
                            ManualSingletonMono<PlayerInfoUI>.Instance.SetDamageDirection(indexDir, false);
                        }
                    }

                    if (isOffline)
                    {
                        // Offline, only hits from the spawned player make this car's CarAI target
                        // the player. A missile hit is then reported on the player's own handler.
                        if (projectile.OwnerId == ManualSingletonMono<SpawnManager>.Instance.player.id)
                        {
                            GetComponent<CarAI>().DetectedTarget(ManualSingletonMono<SpawnManager>.Instance.player.transform, true);

                            if (projectile.isMissileType())
                                if (ManualSingletonMono<SpawnManager>.Instance.player.carEvent.OnMissileHitCar != null)
                                    ManualSingletonMono<SpawnManager>.Instance.player.carEvent.OnMissileHitCar();
                        }
                    }
                    else
                    {
                        // Online, the owner is first looked up among network players and then
                        // among network bots. Whichever is found becomes this car's CarAI target.
                        if (SGPlayersManager.Instance.unetPlayers.ContainsKey(projectile.OwnerId))
                        {
                            PlayerControllerNetwork pNet = SGPlayersManager.Instance.unetPlayers[projectile.OwnerId].pNet;
                            if (pNet != null)
                            {
                                GetComponent<CarAI>().DetectedTarget(pNet.transform, true);

                                if (pNet.carEvent.OnMissileHitCar != null && projectile.isMissileType())
                                    pNet.carEvent.OnMissileHitCar();
                            }
                        }
                        else
                        {
                            AIController aiController = BotUnetManager.Instance.listBotCarController.Find(r => r.id == projectile.OwnerId);
                            if (aiController != null)
                            {
                                GetComponent<CarAI>().DetectedTarget(aiController.transform, true);
                            }
                        }
                    }
                    
					// Each status effect on the projectile is added to this car, with this
					// GameObject passed along.
					if (projectile.statusEffect != null)
					{
						for (int i = 0; i < projectile.statusEffect.Count; i++)
						{
                            controller.carProps.statusEffectManager.AddEffect(projectile.statusEffect[i], gameObject);
						}
					}
				}
				else {
					// for player
                    if (pNet != null)
                    {
                        // Only the instance owned by the local player processes the hit. Remote
                        // copies of network players ignore bullet collisions here.
                        if (pNet.isLocalPlayer)
                        {
                            // set UI for player only
                            int indexDir = GetIndexDirectionDamage(projectile);
                            if (projectile.explosiveDamage > 0)
                            {
                                ManualSingletonMono<PlayerInfoUI>.Instance.SetDamageDirection(indexDir, true);
                            }
                            else
                            {
                                ManualSingletonMono<PlayerInfoUI>.Instance.SetDamageDirection(indexDir, false);
                            }
                            if (projectile.OwnerId != pNet.unetId)
                            {
                                projectile.isSneakDamage = indexDir == 3 ? true : false;
                            }

                            PreCheckProjectile(projectile);

                            // For network players, a positive guard value decides shield damage,
                            // not the shield object.
                            if (pNet.guard > 0)
                            {
                                if (OnShieldDamage != null)
                                    OnShieldDamage(projectile);
                            }
                            else
                            {
                                if (OnCarDamage != null)
                                    OnCarDamage(projectile, false);
                            }
                            // The missile hit is reported to the owning network player's handler
                            // only when the owner is a known network player.
                            if (projectile.isMissileType())
                            {
                                if (SGPlayersManager.Instance.unetPlayers.ContainsKey(projectile.OwnerId))
                                {
                                    PlayerControllerNetwork ownerNet = SGPlayersManager.Instance.unetPlayers[projectile.OwnerId].pNet;
                                    if (ownerNet != null && ownerNet.carEvent.OnMissileHitCar != null)
                                        ownerNet.carEvent.OnMissileHitCar();
                                }
                            }

                            pNet.carProps.skillManager.ActivePassiveSkill(SkillCondition.OnTakeDamage, projectile);

                            // Unlike the controller path, this path skips status effects from ally
                            // projectiles.
                            if (projectile.statusEffect != null && !projectile.isAllyProjectile())
                            {
                                for (int i = 0; i < projectile.statusEffect.Count; i++)
                                {
                                    pNet.carProps.statusEffectManager.AddEffect(projectile.statusEffect[i], gameObject);
                                }
                            }
                        }
					}
				}
			}
		}
	}

	/// <summary>
	/// Raises force damage to subscribers and then fires OnTakeDamage passive skills. Those skills
	/// get a ForceData holding the owner and the impact parameters, not a projectile.
	/// </summary>
	public void InvokeTakeForceDamage(short damage, float powerImpact, float radiusImpact, float upwardsModifier, uint ownerId) {

		if (OnTakeForceDamage != null)
		    OnTakeForceDamage(damage, powerImpact, radiusImpact, upwardsModifier, ownerId);

	    ForceData data = default(ForceData);
	
	    data.ownerId = ownerId;
	    data.powerImpact = powerImpact; 
	    data.radiusImpact = radiusImpact; 
	    data.upwardsModifier = upwardsModifier;

        GetComponent<CarProperties>().skillManager.ActivePassiveSkill(SkillCondition.OnTakeDamage, data);
    }
    #endregion

    /// <summary>
    /// AOE hits skip the collision path, so this method fires the OnTakeDamage passive skills
    /// itself after raising the event.
    /// </summary>
    public void InvokeTakeDamageAOE(BaseProjectile projectile)
    {
        if (OnTakeDamageAOE != null)
            OnTakeDamageAOE(projectile);

        GetComponent<CarProperties>().skillManager.ActivePassiveSkill(SkillCondition.OnTakeDamage, projectile);
    }

    /// <summary>
    /// Forwards an elemental hit to subscribers. No damage or skill logic runs here.
    /// </summary>
    public void InvokeHitByElemental(BaseElemental elemental) {
		if (OnHitByElemental != null)
			OnHitByElemental(elemental);
	}

    /// <summary>
    /// Raised when this car's missile misses, the counterpart to OnMissileHitCar.
    /// </summary>
    public void InvokeMissileMissed() {
        if (OnMissileMissed != null)
            OnMissileMissed();
    }

	/// <summary>
	/// Online death notification. The offline case is handled in Update.
	/// </summary>
	public void InvokeDieEvent() {
		if (OnDie != null)
			OnDie();
	}

	/// <summary>
	/// Passes the kill count on unchanged.
	/// </summary>
	public void InvokeKillEvent(int countKill) {
		if (OnKill != null)
			OnKill(countKill);
	}

	/// <summary>
	/// Lets HP displays follow the current and maximum HP.
	/// </summary>
	public void InvokeUpdateHPEvent(short currentHP, short maxHP) {
		if (OnUpdateHP != null)
			OnUpdateHP(currentHP, maxHP);
	}

	/// <summary>
	/// Frost damage is passed as a short, with no reduction applied here.
	/// </summary>
	public void InvokeDamageFrost(short _damage)
	{
		if (OnTakeDamageFrost != null)
			OnTakeDamageFrost(_damage);
	}

	/// <summary>
	/// Passes on how long the car stays immune after the frost ends.
	/// </summary>
	public void InvokeEndFrost(float timeImmune)
	{
		if (OnEndFrost != null)
			OnEndFrost(timeImmune);
	}

    #region Private methods
    /// <summary>
    /// Scales one damage field by one minus the matching reduction from CarProperties and truncates
    /// the result to short. For example, 100 kinetic damage with a 0.25 machine reduction becomes
    /// 75, and 55 with 0.3 becomes 38. It changes the projectile itself, and only the first
    /// matching type check applies.
    /// </summary>
    private void PreCheckProjectile(BaseProjectile projectile)
    {
        if (projectile is MachineProjectile)
        {
            projectile.kineticDamage = (short)(projectile.kineticDamage * (1f - carProps.machineDmgReduction));
        }
        else if (projectile is RocketProjectile)
        {
            projectile.explosiveDamage = (short)(projectile.explosiveDamage * (1f - carProps.powerDmgReduction));
        }
        else if (projectile is HomingMissileProjectile)
        {
            projectile.kineticDamage = (short)(projectile.kineticDamage * (1f - carProps.homingDmgReduction));
        }
        else if (projectile is NapalmMissileProjectile)
        {
            projectile.kineticDamage = (short)(projectile.kineticDamage * (1f - carProps.napalmDmgReduction));
        }
        else if (projectile is MortarProjectile)
        {
            projectile.explosiveDamage = (short)(projectile.explosiveDamage * (1f - carProps.mortarDmgReduction));
        }

    }

    /// <summary>
    /// Decides whether the projectile's owner may hurt this car. Solo deathmatch allows every hit,
    /// and offline allows every hit except the car's own. Online, the hit counts only when the
    /// owner is found and is on another team.
    /// </summary>
    private bool CheckCanInflictDamage(BaseProjectile projectile)
    {
        if (isSoloMode)
            return true;

        if (isOffline)
        {
            // Offline there are no teams, so only the owner id is compared.
            if (projectile.OwnerId != controller.id)
                return true;
            else
                return false;
        }
        else
        {
            if (controller != null)
            {
                // For a local controller, a network-player owner must also be alive for the hit to
                // count. Otherwise the owner is looked up among the network bots.
                if (SGPlayersManager.Instance.unetPlayers.ContainsKey(projectile.OwnerId))
                {
                    PlayerControllerNetwork ownerNet = SGPlayersManager.Instance.unetPlayers[projectile.OwnerId].pNet;
                    if (ownerNet != null && !ownerNet.carProps.IsDie)
                    {
                        // Online, the controller is read as an AIController in order to get its
                        // team.
                        if (ownerNet.team != ((AIController)controller).team)
                            return true;
                    }
                }
                else
                {
                    if (BotUnetManager.Instance.listBotCarController.Count > 0)
                    {
                        AIController aiController = BotUnetManager.Instance.listBotCarController.Find(r => r.id == projectile.OwnerId);

                        if (aiController != null)
                        {
                            if (aiController.team != ((AIController)controller).team)
                                return true;
                        }
                    }
                }
            }
            else if (pNet != null)
            {
                // For a network player, the owner's team is compared without any alive check.
                if (SGPlayersManager.Instance.unetPlayers.ContainsKey(projectile.OwnerId))
                {
                    PlayerControllerNetwork ownerNet = SGPlayersManager.Instance.unetPlayers[projectile.OwnerId].pNet;
                    if (ownerNet != null)
                    {
                        if (pNet.team != ownerNet.team)
                            return true;
                    }
                }
                else
                {
                    if (BotUnetManager.Instance.listBotCarController.Count > 0)
                    {
                        AIController aiController = BotUnetManager.Instance.listBotCarController.Find(r => r.id == projectile.OwnerId);

                        if (aiController != null && aiController.team != pNet.team)
                            return true;
                    }
                }
            }
        }

        // Reached when the owner is unknown or on the same team.
        return false;
    }

    /// <summary>
    /// Turns the direction from the projectile's start point to the car into a local signed angle,
    /// then into an index. 0 means it came from the left, 1 from the front, 2 from the right, and 3
    /// from behind or exactly on a ±45 or ±135 boundary.
    /// </summary>
    private int GetIndexDirectionDamage(BaseProjectile projectile)
    {
        Vector3 localOffset = trans.InverseTransformDirection(trans.position - projectile._StartPos);
        // Vector3.Angle gives 0 to 180, and the sign of the local x makes it −180 to 180. A shot
        // from straight behind gives an offset of (0,0,1) and angle 0, so index 3. A shot from
        // straight ahead gives (0,0,−1) and angle 180, so index 1.
        float angle = Vector3.Angle(Vector3.forward, localOffset) * Mathf.Sign(localOffset.x);

        int indexDir = 3;
        if (angle > 45 && angle < 135) 
        {
            indexDir = 0;
        }
        else if (angle > 135 || angle < -135)
        {
            indexDir = 1;
        }
        else if (angle > -135 && angle < -45)
        {
            indexDir = 2;
        }

        return indexDir;
    }
    #endregion
}
