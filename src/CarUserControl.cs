/*
 * Turns the shared MainUI steering and throttle values into car motion: Update handles turning on
 * the spot and the jump timer, while FixedUpdate feeds throttle to the car, detects drift from
 * reverse input plus steering, and damps velocity. When MainUI.Instance.autoMove is set, throttle
 * is forced to full forward.
 */
using UnityEngine;
using UnityEngine.Networking;

[RequireComponent(typeof(RCCCarControllerV2))]
public class CarUserControl : MonoBehaviour
{
	private RCCCarControllerV2 m_Car;
    private Transform trans;
    private BaseController controller;
    private bool isJumping;
    public bool IsJumping
    {
        get
        {
            return isJumping;
        }
        // Setting true starts a two-second window, counted down in Update, during which steering
        // directly sets the yaw spin.
        set
        {
            isJumping = value;
            if (isJumping)
                timeSinceJump = 2;
        }
    }
    private bool isUsingNitro;
    public bool IsUsingNitro
    {
        get
        {
            return isUsingNitro;
        }

        set
        {
            isUsingNitro = value;
        }
    }
    private float timeSinceJump = 0;
    private void Awake()
    {
        m_Car = GetComponent<RCCCarControllerV2>();
        controller = GetComponent<BaseController>();
        trans = transform;
    }
	/// <summary>
	/// Turn rate in degrees per second for turning on the spot; it eases toward 180 while steering
	/// and back toward 30 when released.
	/// </summary>
	private float accelRotateAround = 30f;
    private void Update()
    {
        float h = 0;
        float v = 0;
        if (MainUI.Instance.joystick != null && MainUI.Instance.joystick.gameObject.activeSelf)
        {
            h = MainUI.h;
            v = MainUI.v;
        }
        else
        {
            h = MainUI.h;
            v = MainUI.v;
        }
        if (MainUI.Instance.autoMove)
        {
            v = 1;
        }
		if (h != 0) {
			accelRotateAround = Mathf.Lerp (accelRotateAround, 180, 0.025f);
		} else {
			accelRotateAround = Mathf.Lerp (accelRotateAround, 30, 0.2f);
		}
        if (isJumping && h != 0)
        {
            m_Car.rigid.angularVelocity = new Vector3(m_Car.rigid.angularVelocity.x, h * 3f, m_Car.rigid.angularVelocity.z); ;
        }
        else if (h != 0 && v == 0)
        {
            if (m_Car.rigid.velocity.magnitude <= 3 && !isFlipped())
                m_Car.transform.RotateAround(trans.position, Vector3.up, (accelRotateAround * Time.deltaTime * h));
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
        float h = 0;
        float v = 0;
        if (MainUI.Instance.joystick != null && MainUI.Instance.joystick.gameObject.activeSelf)
        {
            h = MainUI.h;
            v = MainUI.v;
        }
        else
        {
            h = MainUI.h;
            v = MainUI.v;
        }
        if (MainUI.Instance.autoMove)
        {
            v = 1;
        }
        m_Car.MoveFixedUpdate (v);
        // Pass the input to the car!
        float handbrake = -1f * Mathf.Clamp(v, -1, 0);
		bool isDrifting = this.isDrifting (h, handbrake);
		if (!isDrifting) {
			m_Car.Move (h, v);
			bool checkNegative = trans.InverseTransformDirection (m_Car.rigid.velocity).z < 0f;
			// Reached only when steering is zero, because with steering the same forward-moving,
			// reverse-input state is treated as a drift; it brakes by moving 7.5% toward zero each
			// step.
			if (v != 0 && handbrake > 0f && !checkNegative && m_Car.FrontLeftWheelCollider.isGrounded && m_Car.FrontRightWheelCollider.isGrounded) {
				m_Car.rigid.velocity = Vector3.Lerp (m_Car.rigid.velocity, Vector3.zero, 0.075f);
			}
		} else {
			// Lerping 1% toward the negated velocity leaves 0.98 of it, so a drift sheds 2% of
			// velocity per physics step.
			m_Car.rigid.velocity = Vector3.Lerp (m_Car.rigid.velocity, -m_Car.rigid.velocity, 0.01f);
		}
    }

    private bool isDrifting(float steering, float footbrake)
    {
        Vector3 velocity = m_Car.rigid.velocity;
        // The car's speed field is cut by 5% on every call, whether or not a drift is detected.
        m_Car.speed = m_Car.speed * 0.95f;
        Vector3 localVelo = trans.InverseTransformDirection(velocity);
        // A drift needs reverse input, steering, a grounded front-left wheel and local forward
        // velocity above -7.5, which rules out fast reversing.
        if (localVelo.z > -7.5f && footbrake > 0f && steering != 0f && m_Car.FrontLeftWheelCollider.isGrounded)
        {
            m_Car.rigid.angularVelocity = new Vector3(m_Car.rigid.angularVelocity.x, 4 * steering, m_Car.rigid.angularVelocity.z);
            m_Car.WheelAlign();
            if (controller.GetCurrentHP > 0)
            {
                m_Car.DriftSound(0);
            }
            return true;
        }
        else
        {

            if (m_Car.skidSound != null)
            {
                // Outside a drift the skid sound fades by 1.5 volume per second.
                m_Car.skidSound.volume -= Time.deltaTime * 1.5f;
            }
            return false;
        }
    }
    public bool isFlipped()
    {
        // Either euler angle strictly between 60 and 300 means a tilt beyond 60 degrees in either
        // direction; z of 90 counts as flipped, z of 350 does not.
        if ((trans.eulerAngles.z < 300 && trans.eulerAngles.z > 60) || (trans.eulerAngles.x <300 && trans.eulerAngles.x > 60))
            return true;
        return false;
    }
}
