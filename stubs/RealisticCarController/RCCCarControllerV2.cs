// Stand-in for the project's modified copy of the Realistic Car Controller V2 car component: no vehicle physics. It keeps
// what is set on it (top speed, steer angles, torque, anti-roll, sound pitch, isStop); Move and MoveFixedUpdate take the
// input and drive nothing, so speed stays at what the code last set (0 at first). Its Rigidbody is the car's own;
// the wheel colliders, wheel transforms, skid sound and brake lights are scene references (placeholders here).
using UnityEngine;

[RequireComponent(typeof(Rigidbody))]
public class RCCCarControllerV2 : MonoBehaviour
{
    // Set by the tutorial to hold the car still; with no driving here it only stays as set.
    public static bool isStop;
    static RCCCarControllerV2() { StandIn.Resetting += () => isStop = false; }

    Rigidbody body;
    public Rigidbody rigid => body != null ? body : (body = GetComponent<Rigidbody>() ?? gameObject.AddComponent<Rigidbody>());

    public WheelCollider FrontLeftWheelCollider;
    public WheelCollider FrontRightWheelCollider;
    public Transform FrontLeftWheelTransform;
    public Transform FrontRightWheelTransform;
    public Transform RearLeftWheelTransform;
    public Transform RearRightWheelTransform;
    public Transform[] ExtraRearWheelsTransform;
    public Transform[] ExtraRotateTransformByWheel;
    public GameObject brakeLightGameObj;
    public AudioSource skidSound;

    public float maxspeed;
    public float originSpeed;
    public float speed;
    public float engineTorque;
    public float steerAngle;
    public float highspeedsteerAngle;
    public float highspeedsteerAngleAtspeed;
    public float accelerometerSteerAngle;
    public float antiRoll;
    public float maxEngineSoundPitch = 1;

    public void Move(float steering, float accel) { }
    public void MoveFixedUpdate(float accel) { }

    // Wheel meshes follow their colliders in the real component; nothing is drawn here.
    public void WheelAlign() { }

    public void DriftSound(int index)
    {
        if (skidSound != null && !skidSound.isPlaying) skidSound.Play();
    }

    public void SoundOff()
    {
        if (skidSound != null) skidSound.Stop();
    }
}
