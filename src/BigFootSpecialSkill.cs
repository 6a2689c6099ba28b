/*
 * Slam special skill: when used with both front wheels grounded, it launches the car straight up,
 * levels it, pushes it down and waits for the front-left wheel to land. It then spawns an impact
 * effect, plays the hit sound and sphere-casts for cars on layer 15 to deal damage and knockback.
 * InitSpecialSkill sets damage, force, radius and upward offset from the properties. The buff from
 * BuffDamageSpecialSkill and the public extra percentages widen damage and radius at impact time.
 * Start must run before a use, since the coroutine relies on the playerObj and _com found there.
 */
using System.Collections;
using System.Collections.Generic;
using PathologicalGames;
using UnityEngine;

public class BigFootSpecialSkill : BaseSpecialSkill
{
    /// <summary>
    /// Exposes the base radius only; the AOE bonus from extraRangeAOEPercent is added at impact
    /// time.
    /// </summary>
    public float RadiusImpact => radiusImpact;

    public float extraRangeAOEPercent { get; set; }

    public float extraDmgPercent { get; set; }

    private Transform _com;
    /// <summary>
    /// Shared buffer for the sphere cast, so at most six hits are reported per slam and any further
    /// ones are dropped.
    /// </summary>
    private RaycastHit[] hit = new RaycastHit[6];
    [SerializeField] private float jumpForce = 2.5f;
    [SerializeField] private float radiusImpact = 5f;
    [SerializeField] private float upwardsModifier = 5f;
    [SerializeField] private int forceImpact = 2500;
    [SerializeField] private short damageImpact = 100;
    [SerializeField] private AudioClip slamSound;
    /// <summary>
    /// Buff fraction from BuffDamageSpecialSkill, added to extraDmgPercent when the slam damage is
    /// computed.
    /// </summary>
    private float extraBuffItem;
    private AudioClip voice;

    private GameObject playerObj;

    public override void InitSpecialSkill(SpecialSkillProperties? props)
    {
        base.InitSpecialSkill(props);

        if (props.HasValue)
        {
            // Damage is scaled by the car's stamina stat as a percentage: explosiveDamage 200 with
            // statStaminaPercent 50 gives 100, truncated by the short cast.
            damageImpact = (short)(props.Value.explosiveDamage * rootCarProps.statStaminaPercent / 100f);
            forceImpact = props.Value.powerImpact;
            radiusImpact = props.Value.radiusImpact;
            upwardsModifier = props.Value.upwardsModifier;
        }
        if (transform.root.GetComponent<AIController>() != null)
        {
            // AI cars scale it again by damagePercent as a multiplier, e.g. 100 * 0.8 = 80.
            damageImpact =(short)(damageImpact * ((transform.root.GetComponent<AIController>().damagePercent)));
        }
    }

    public override void BuffDamageSpecialSkill(float _buffPercent)
    {
        base.BuffDamageSpecialSkill(_buffPercent);
        extraBuffItem = _buffPercent;
    }

    public override void Start()
    {
        base.Start();
        // The root's controller decides playerObj; if neither controller is on the root, playerObj
        // and _com stay null.
        if (transform.root.GetComponent<BaseController>() != null)
        {
            playerObj = trans.root.GetComponent<BaseController>().gameObject;
        }
        else if (transform.root.GetComponent<PlayerControllerNetwork>() != null)
        {
            playerObj = trans.root.GetComponent<PlayerControllerNetwork>().gameObject;
        }
        
        if (playerObj != null)
        {
            _com = playerObj.transform.FindChild("COM");
        }
        
        // Clips are loaded by name from the Bigfoot folder under Resources.
        activeSound = Resources.Load<AudioClip>("Audio/CarSFX/Bigfoot/"+activeSoundName);
        hitSound = Resources.Load<AudioClip>("Audio/CarSFX/Bigfoot/"+hitSoundName);
    }

    public override bool OnUse(Vector3 position,Quaternion dir, Transform target,
        List<Collider> listIgnoreCols = null, bool isCriticalDamage = false)
    {
        if (rootCarController != null)
        {
            // The skill is refused while either front wheel is airborne, and base.OnUse is not
            // reached in that case.
            if (!rootCarController.FrontLeftWheelCollider.isGrounded ||
                !rootCarController.FrontRightWheelCollider.isGrounded)
                return false;
        }

        if (base.OnUse(position,dir,target, listIgnoreCols, isCriticalDamage))
        {
            StartCoroutine(ActiveSkill_Coroutine());

            return true;
        }

        return false;
    }

    private IEnumerator ActiveSkill_Coroutine()
    {
        // Launch speed follows v = sqrt(2gh) with h = 2 * jumpForce: with gravity -9.81 and
        // jumpForce 2.5 this is sqrt(98.1), about 9.9.
        var jumpSpeed = Mathf.Sqrt(-2 * Physics.gravity.y * jumpForce * 2);
        playerObj.GetComponent<AudioSource>().mute = CustomMusicController.MuteSFX;
        
        if (playerObj.GetComponent<AudioSource>() != null && activeSound != null)
        {
            playerObj.GetComponent<AudioSource>().PlayOneShot(activeSound);
        }

        rootCarController.rigid.velocity += new Vector3(0, jumpSpeed, 0);
        // The net result is an upward speed of exactly jumpSpeed with the horizontal speed halved,
        // so the car lands near its takeoff point.
        rootCarController.rigid.velocity = new Vector3(rootCarController.rigid.velocity.x / 2, jumpSpeed,
            rootCarController.rigid.velocity.z / 2);
        yield return new WaitForSeconds(0.25f);

        // After a quarter second in the air the car keeps only its yaw, so pitch and roll from the
        // jump don't carry into the landing, and it is then accelerated downward.
        rootCarController.transform.rotation = Quaternion.Euler(0, rootCarController.transform.rotation.eulerAngles.y, 0);
        rootCarController.rigid.AddForce(-transform.up * 2000, ForceMode.Acceleration);
        // Only the front-left wheel is checked, so the impact fires on the frame that wheel
        // touches down.
        while (!rootCarController.FrontLeftWheelCollider.isGrounded)
        {
            yield return null;
        }

        Transform tsFx = PoolManager.Pools[DefinedPoolName.PROJECTILES].Spawn(projectileName);
        if (tsFx != null)
        {
            // The effect is placed under the car's centre of mass at wheel height.
            tsFx.position = new Vector3(_com.position.x,
                rootCarController.FrontLeftWheelCollider.transform.position.y, _com.position.z);
        }

        playerObj.GetComponent<AudioSource>().mute = CustomMusicController.MuteSFX;
        if (playerObj.GetComponent<AudioSource>() != null && hitSound != null)
        {
            playerObj.GetComponent<AudioSource>().PlayOneShot(hitSound);
        }

        // Id of the user's own car, used offline to keep the slam from hitting itself.
        uint playerId = 0;
        if (playerObj.GetComponent<BaseController>() != null)
        {
            playerId = playerObj.GetComponent<BaseController>().id;
        }
        else if (playerObj.GetComponent<PlayerControllerNetwork>() != null)
        {
            playerId = playerObj.GetComponent<PlayerControllerNetwork>().unetId;
        }

        // Buff and bonus add into one multiplier: 100 * (1 + 0.2 + 0.1) = 130.
        short damage = (short) (damageImpact * (1 + extraBuffItem + extraDmgPercent));

        // Radius is widened by the AOE bonus, so 5 with 0.4 gives 7; the hit handlers still
        // receive the base radiusImpact.
        var _rad = radiusImpact + radiusImpact * extraRangeAOEPercent;
        // Sweeps a sphere of that radius up to 100 units along transform.up, checking layer 15
        // only.
        int hitCount = Physics.SphereCastNonAlloc(transform.position, _rad, transform.up,
            hit, 100, 1 << 15);

        for (int i = 0; i < hitCount; i++)
        {
            if (hit[i].transform == null)
                continue;
            var hitInfo = hit[i];
            if (hitInfo.transform.GetComponent<BaseController>() != null)
            {
                // With BotUnetManager present, cars that have a BaseController are handled as
                // networked bots.
                if (BotUnetManager.Instance != null)
                {
                    var botControl = hitInfo.transform.GetComponent<AIController>();
                    short botDamage = damage;
                    // Setting the damage to 0 here applies to this hit only.
                    if (botControl.CompareTag("Ally") && !CompareTag("Enemy"))
                    {
                        botDamage = 0;
                    }
                    else
                    {
                        botControl.lastHitId = ownerId;
                    }

                    // The push runs from a point upwardsModifier below the user's centre of mass
                    // to the target's; with modifier 5 and a target 3 units ahead at equal height,
                    // (3,5,0) normalizes to about (0.51,0.86,0), which lifts the target.
                    Vector3 calculateForceDirection = (hitInfo.transform.GetComponent<CarProperties>().com.transform.position - (rootCarProps.com.transform.position + Vector3.down * upwardsModifier)).normalized;
                    hitInfo.transform.GetComponent<AIController>().OnTakeForceImpact(botDamage,
                        calculateForceDirection, forceImpact, radiusImpact, upwardsModifier, ownerId);
                }
                else
                {
                    // Offline, Enemy-tagged cars are hit through AIController and Player-tagged
                    // cars through PlayerController, and each is skipped if its id matches the
                    // user's.
                    if (hitInfo.transform.CompareTag("Enemy"))
                    {
                        if (hitInfo.transform.GetComponent<BaseController>().id != playerId)
                        {
                            Vector3 calculateForceDirection = (hitInfo.transform.GetComponent<CarProperties>().com.transform.position - (rootCarProps.com.transform.position + Vector3.down * upwardsModifier)).normalized;
                            hitInfo.transform.GetComponent<AIController>().OnTakeForceImpact(damage,
                                calculateForceDirection, forceImpact, radiusImpact, upwardsModifier, ownerId);
                        }
                    }
                    else if (hitInfo.transform.CompareTag("Player"))
                    {
                        if (hitInfo.transform.GetComponent<BaseController>().id != playerId)
                        {
                            Vector3 calculateForceDirection = (hitInfo.transform.GetComponent<CarProperties>().com.transform.position - (rootCarProps.com.transform.position + Vector3.down * upwardsModifier)).normalized;
                            hitInfo.transform.GetComponent<PlayerController>().OnTakeForceImpact(damage,
                                calculateForceDirection, forceImpact, radiusImpact, upwardsModifier, ownerId);
                        }
                    }
                }
            }
            else
            {
                var pcNet = hitInfo.transform.GetComponent<PlayerControllerNetwork>();
                // A networked player is handled only on its own local instance and never when it
                // owns the skill; the damage goes through a server command.
                if (pcNet != null && pcNet.isLocalPlayer && ownerId != pcNet.unetId)
                {
                    short playerDamage = damage;
                    // Allied skills push without damage and leave LastHitNetId unchanged.
                    if (isAllySpecialSkill())
                    {
                        playerDamage = 0;
                    }
                    else
                    {
                        pcNet.LastHitNetId = ownerId;
                    }

                    Vector3 calculateForceDirection = (hitInfo.transform.GetComponent<CarProperties>().com.transform.position - (rootCarProps.com.transform.position + Vector3.down * upwardsModifier)).normalized;
                    pcNet.CallCmdTakeForceImpact(playerDamage, calculateForceDirection, forceImpact, radiusImpact, ownerId);
                }
            }
        }
    }
}
