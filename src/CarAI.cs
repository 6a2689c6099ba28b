using UnityEngine;

/// <summary>
/// Driver of a bot car, in place of the player's CarUserControl. It steers the RCCCarControllerV2
/// toward its target, or along the children of the WayPoint object while it has none, and uses the
/// car's skills. Subclasses hold the special skill rule of their car.
/// </summary>
[RequireComponent(typeof(RCCCarControllerV2))]
public class CarAI : MonoBehaviour
{
    /// <summary>
    /// Child index of the WayPoint object to drive to while there is no target. It wraps around the
    /// child count, and moves to the next child once the car is within waypointRadius of it.
    /// </summary>
    [HideInInspector] public int currentWaypoint;
    [HideInInspector] public bool canUseSpecialSkill = true;
    [HideInInspector] public bool canUseSupportSkill = true;
    [HideInInspector] public bool canDrift = true;

    public float waypointRadius = 10f;
    /// <summary>
    /// Nearer than this to a target ahead of it, the car stops pushing and lets its guns work.
    /// </summary>
    public float stopDistance = 12f;
    /// <summary>
    /// Angle off the nose at which the steering reaches full lock.
    /// </summary>
    public float fullSteerAngle = 35f;
    /// <summary>
    /// A turn sharper than this, taken faster than driftSpeed, is drifted when canDrift is set.
    /// </summary>
    public float driftAngle = 70f;
    public float driftSpeed = 10f;

    protected AIController aiController;
    protected GunnerController gun;
    protected Transform target;
    protected float rangeActiveSpecSkill = 30f;

    private RCCCarControllerV2 m_Car;
    private Transform trans;
    private Transform waypointsContainer;
    /// <summary>
    /// Seconds spent pushing without moving; past TIME_STUCK the car backs off for TIME_REVERSE.
    /// </summary>
    private float timeStuck;
    private float timeReverse;
    private const float TIME_STUCK = 2f;
    private const float TIME_REVERSE = 1.5f;

    private bool isJumping;
    private float timeSinceJump;
    /// <summary>
    /// As on CarUserControl: a jump gives two seconds in which steering turns the car in the air.
    /// </summary>
    public bool IsJumping
    {
        get
        {
            return isJumping;
        }
        set
        {
            isJumping = value;
            if (isJumping)
                timeSinceJump = 2;
        }
    }

    private void Awake()
    {
        m_Car = GetComponent<RCCCarControllerV2>();
        trans = transform;
    }

    /// <summary>
    /// Runs in Start, after AIController.Awake has found the car's properties.
    /// </summary>
    private void Start()
    {
        InitAI();
    }

    protected virtual void InitAI()
    {
        aiController = GetComponent<AIController>();
        if (aiController != null && aiController.carProps != null)
        {
            gun = aiController.carProps.gunner;
        }
        GameObject container = GameObject.FindGameObjectWithTag("WayPoint");
        if (container != null)
        {
            waypointsContainer = container.transform;
        }
    }

    /// <summary>
    /// Each car's rule for its special skill lives in its subclass; called only while the skill may
    /// be used (allowed, not disabled, not stunned).
    /// </summary>
    protected virtual void UpdateAISpecialSkill()
    {
    }

    #region Target
    /// <summary>
    /// A car that hit this one (isAttacked) always becomes the target; one the radar found only when
    /// there is no target yet.
    /// </summary>
    public void DetectedTarget(Transform _target, bool isAttacked)
    {
        if (_target == null || _target == trans)
            return;

        if (target == null || isAttacked)
        {
            target = _target;
        }
    }

    /// <summary>
    /// The target leaving the radar ends the chase; the car goes back to its waypoints.
    /// </summary>
    public void ExitTarget(Transform _target)
    {
        if (target == _target)
        {
            target = null;
        }
    }

    private static bool IsAlive(Transform car)
    {
        BaseController controller = car.GetComponent<BaseController>();
        if (controller != null)
            return controller.GetCurrentHP > 0;
        BaseControllerNetwork controllerNetwork = car.GetComponent<BaseControllerNetwork>();
        if (controllerNetwork != null)
            return controllerNetwork.currentHP > 0;
        return car.gameObject.activeInHierarchy;
    }
    #endregion

    /// <summary>
    /// Uses the support skill the car holds, as the player's skill button does: on itself, or on the
    /// car its guns are locked on.
    /// </summary>
    public void UseSupportSkill()
    {
        if (!canUseSupportSkill || aiController == null || aiController.isDisableSkill || aiController.isStunned)
            return;

        BaseSkill supportSkill = aiController.SupportSkill;
        if (supportSkill == null)
            return;

        if (supportSkill.skillTarget == SkillTargeting.Self)
        {
            supportSkill.Active(null);
        }
        else if (supportSkill.skillTarget == SkillTargeting.CurrentTarget && aiController.carTargeted != null)
        {
            supportSkill.Active(aiController.carTargeted.gameObject);
        }
    }

    private void Update()
    {
        if (aiController == null || aiController.carProps.IsDie)
            return;

        // A dead or destroyed target is dropped; the radar or the next hit gives a new one.
        if (target != null && !IsAlive(target))
        {
            target = null;
        }

        if (canUseSpecialSkill && gun != null && gun.specialSkill != null && !aiController.isDisableSkill && !aiController.isStunned)
        {
            UpdateAISpecialSkill();
        }

        if (isJumping)
        {
            timeSinceJump -= Time.deltaTime;
            if (timeSinceJump <= 0)
            {
                isJumping = false;
            }
        }
    }

    private void FixedUpdate()
    {
        if (aiController == null || aiController.carProps.IsDie)
            return;

        float h = 0;
        float v = 0;
        float angle = 0;
        Vector3 destination;
        if (!aiController.isStunned && GetDestination(out destination))
        {
            angle = GetInput(destination, out h, out v);
        }

        // Stuck against something while pushing: back off with the steering turned the other way.
        if (timeReverse > 0)
        {
            timeReverse -= Time.fixedDeltaTime;
            v = -1;
            h = -h;
        }
        else if (v > 0 && m_Car.rigid.velocity.magnitude < 1f)
        {
            timeStuck += Time.fixedDeltaTime;
            if (timeStuck >= TIME_STUCK)
            {
                timeStuck = 0;
                timeReverse = TIME_REVERSE;
            }
        }
        else
        {
            timeStuck = 0;
        }

        if (isJumping && h != 0)
        {
            m_Car.rigid.angularVelocity = new Vector3(m_Car.rigid.angularVelocity.x, h * 3f, m_Car.rigid.angularVelocity.z);
        }

        m_Car.MoveFixedUpdate(v);
        if (!Drift(h, v, angle))
        {
            m_Car.Move(h, v);
        }
    }

    /// <summary>
    /// The target's position, or the current waypoint's; false when there is neither.
    /// </summary>
    private bool GetDestination(out Vector3 destination)
    {
        destination = Vector3.zero;
        if (target != null)
        {
            destination = target.position;
            return true;
        }

        if (waypointsContainer == null || waypointsContainer.childCount == 0)
            return false;

        int count = waypointsContainer.childCount;
        currentWaypoint = ((currentWaypoint % count) + count) % count;
        Vector3 offset = waypointsContainer.GetChild(currentWaypoint).position - trans.position;
        offset.y = 0;
        if (offset.magnitude <= waypointRadius)
        {
            currentWaypoint = (currentWaypoint + 1) % count;
        }
        destination = waypointsContainer.GetChild(currentWaypoint).position;
        return true;
    }

    /// <summary>
    /// Steering in proportion to the angle between the nose and the destination, full lock from
    /// fullSteerAngle; full throttle, except near a target ahead, where the car stops. Returns the
    /// angle (degrees, positive to the right).
    /// </summary>
    protected float GetInput(Vector3 destination, out float h, out float v)
    {
        Vector3 local = trans.InverseTransformPoint(destination);
        local.y = 0;
        float angle = Vector3.Angle(Vector3.forward, local) * Mathf.Sign(local.x);

        h = Mathf.Clamp(angle / fullSteerAngle, -1f, 1f);
        v = 1f;
        if (target != null && local.magnitude < stopDistance && Mathf.Abs(angle) < 45f)
        {
            v = 0f;
        }
        return angle;
    }

    /// <summary>
    /// A sharp turn at speed is taken as the player's drift: the car is swung round on its yaw and
    /// slowed, instead of being steered.
    /// </summary>
    private bool Drift(float h, float v, float angle)
    {
        Vector3 localVelo = trans.InverseTransformDirection(m_Car.rigid.velocity);
        if (canDrift && v > 0 && Mathf.Abs(angle) > driftAngle && localVelo.z > driftSpeed && m_Car.FrontLeftWheelCollider.isGrounded)
        {
            m_Car.rigid.angularVelocity = new Vector3(m_Car.rigid.angularVelocity.x, 4 * h, m_Car.rigid.angularVelocity.z);
            m_Car.WheelAlign();
            m_Car.DriftSound(0);
            m_Car.rigid.velocity = Vector3.Lerp(m_Car.rigid.velocity, -m_Car.rigid.velocity, 0.01f);
            return true;
        }

        if (m_Car.skidSound != null)
        {
            m_Car.skidSound.volume -= Time.deltaTime * 1.5f;
        }
        return false;
    }
}
