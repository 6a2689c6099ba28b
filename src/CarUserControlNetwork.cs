/*
 * Drives a networked car: the owning client reads stick input each frame for in-place turning and
 * jump spin, then in FixedUpdate runs the car controller, predicts the next position and, once per
 * send interval, sends position, compressed rotation, input and time to the server. The server
 * applies them and stores them in the synced syncResults, whose hook on each client either queues
 * them for a remote car or, for a local car without authority, resets to the server state and
 * replays later inputs. Remote cars replay the newest queued input and ease their rigidbody toward
 * the queued pose.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.Networking;

[RequireComponent(typeof(RCCCarControllerV2))]
[NetworkSettings (channel = 1, sendInterval = 0.05f)]
public class CarUserControlNetwork : NetworkBehaviour
{
	private RCCCarControllerV2 m_Car; // the car controller we want to use
    private PlayerControllerNetwork player;
    private Transform trans;
    private Rigidbody rigid;

    public struct Inputs
    {
        public float forward;
        public float sides;
        public float timeStamp;
    }

    public struct Results
    {
        public Quaternion rotation;
        public Vector3 position;
        /// <summary>
        /// Input axes quantised to sbyte: an axis of 1 is stored as 127, -1 as -127, and 0.5 as 63
        /// because the cast truncates 63.5.
        /// </summary>
        public sbyte forward;
        public sbyte sides;
        public float timeStamp;
    }

    public struct SyncResults
    {
        public Vector3 position;
        public CompressedRotation compressedRotation;
        public sbyte forward;
        public sbyte sides;
        public float timeStamp;
    }

    /// <summary>
    /// Inputs newer than a server result are replayed by RecieveResults; everything up to that
    /// result is dropped from the front.
    /// </summary>
    public List<Inputs> _inputsList = new List<Inputs>();
    /// <summary>
    /// Pending server results for a remote car, appended by RecieveResults; FixedUpdate steers from
    /// the last entry and removes the first once per send interval.
    /// </summary>
    public List<Results> _resultsList = new List<Results>();

    private Inputs _inputs;

    /// <summary>
    /// On clients, each new value runs RecieveResults.
    /// </summary>
    [SyncVar (hook ="RecieveResults")]
    public SyncResults syncResults;
    public Results _results;

    /// <summary>
    /// Shared timer: on the owning client it counts seconds toward the send interval; on remote
    /// copies it counts fractions of a send interval toward 1.
    /// </summary>
    private float _dataStep = 0;
    /// <summary>
    /// Timestamp of the newest accepted server result; equal or older results are ignored.
    /// </summary>
    private float _lastTimeStamp = 0;
    private float _step = 0;

    /// <summary>
    /// Degrees per second for turning in place; it eases toward 180 while steering and back toward
    /// 30 when steering stops.
    /// </summary>
    private float accelRotateAround = 30;

    public void SetStartPosition(Vector3 position)
    {
        _results.position = position;
    }

    public void SetStartRotation(Quaternion rotation)
    {
        _results.rotation = rotation;
    }

    private bool isJumping = false;

    public bool IsJumping
    {
        get { return isJumping; }
        // Setting true starts a two-second window; Update counts it down and then clears the field
        // directly.
        set
        {
            isJumping = value;
            if (isJumping)
            {
                timeSinceJump = 2;
            }
        }
    }

    private float timeSinceJump = 0f;

    private void Awake()
    {
        m_Car = GetComponent<RCCCarControllerV2>();
        rigid = GetComponent<Rigidbody>();
        player = GetComponent<PlayerControllerNetwork>();
    }

    private void Start()
    {
        trans = transform;
        if (isLocalPlayer)
        {
            Camera.main.GetComponent<SmoothFollow>().Target = this.trans;
        }
    }

    void Update()
    {
        if (isLocalPlayer)
        {

            GetInputs(ref _inputs);

            float sides = _inputs.sides;
            float forward = _inputs.forward;

            if (ManualSingletonMono<MainUI>.Instance.autoMove)
            {
                forward = 1;
            }

            if (sides != 0)
            {
                // At 2% per frame the turn rate builds up slowly, so a short tap turns the car
                // less than a held stick.
                accelRotateAround = Mathf.Lerp(accelRotateAround, 180f, 0.025f);
            }
            else
            {
                accelRotateAround = Mathf.Lerp(accelRotateAround, 30f, 0.2f);
            }

            // While airborne, steering sets yaw speed directly to 3 radians per second times the
            // axis, keeping the other axes' spin.
            if (isJumping && sides != 0)
            {
                m_Car.rigid.angularVelocity = new Vector3(m_Car.rigid.angularVelocity.x, 3f * sides, m_Car.rigid.angularVelocity.z);
            }
            else
            {
                // Only a near-stopped, upright car with no throttle spins in place; otherwise the
                // car controller's own steering applies.
                if (sides != 0 && forward == 0 && m_Car.rigid.velocity.magnitude <= 3 && !isFlipped())
                {
                    trans.RotateAround(trans.position, Vector3.up, accelRotateAround * Time.deltaTime * sides);
                }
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

    }

    private void FixedUpdate()
    {
        if (isLocalPlayer)
        {
            _inputs.timeStamp = Time.time;

            // The previous tick's prediction, kept to test whether anything moved since then.
            Vector3 position = _results.position;
            Quaternion rotation = _results.rotation;

            if (ManualSingletonMono<MainUI>.Instance.autoMove)
            {
                _inputs.forward = 1;
            }

            m_Car.MoveFixedUpdate(_inputs.forward);

            // Only the reverse half of the throttle counts as braking: forward -0.6 gives 0.6, any
            // positive forward gives 0.
            float footBrake = -1 * Mathf.Clamp(_inputs.forward, -1, 0);
            bool isDriftin = isDrifting(_inputs.sides, footBrake);
            
            if(!isDriftin)
            {
                m_Car.Move(_inputs.sides, _inputs.forward);
                // Negative local z velocity means the car is rolling backwards, so the extra
                // slowdown below applies only while moving forward on both front wheels.
                bool isBraking = trans.InverseTransformDirection(m_Car.rigid.velocity).z < 0;
                if (footBrake > 0
                    && !isBraking
                    && m_Car.FrontLeftWheelCollider.isGrounded
                    && m_Car.FrontRightWheelCollider.isGrounded) {
                    m_Car.rigid.velocity = Vector3.Lerp(m_Car.rigid.velocity, Vector3.zero, 0.075f);
                }
            }
            else
            {
                // Lerping 1% toward the negated velocity scales it by 0.98 each tick, so a 20 m/s
                // drift drops to 19.6 m/s.
                m_Car.rigid.velocity = Vector3.Lerp(m_Car.rigid.velocity, -m_Car.rigid.velocity, 0.01f);
            }

            // Predicts one physics step ahead: at 10 m/s forward and a 0.02 s step the result lies
            // 0.2 m in front.
            _results.position = trans.position + rigid.velocity * Time.fixedDeltaTime;
            _results.rotation = rigid.rotation;

            if (hasAuthority)
            {
                if (_dataStep >= GetNetworkSendInterval())
                {
                    float distance = Vector3.Distance(_results.position, position);
                    float angle = Quaternion.Angle(_results.rotation, rotation);

                    // Nothing is sent while the car is perfectly still.
                    if (distance > 0 || angle > 0)
                    {
                        _results.timeStamp = _inputs.timeStamp;
                        // A host already holds server state, so only a pure client sends.
                        if (!isServer && NetworkClient.active)
                        {
                            CompressedRotation cRotation = DataCompression.WriteCompressedRotation(_results.rotation);
                            CallCmdSendSyncResult(_results.position, cRotation, _results.timeStamp, (sbyte)(_inputs.forward * 127f), (sbyte)(_inputs.sides * 127f));
                        }
                    }

                    _dataStep = 0;
                }

                _dataStep += Time.fixedDeltaTime;
            }
        }
        else
        {
            if (_resultsList.Count >= 1)
            {
                // Send intervals per second; at 0.05 s this is 20, so with a 0.02 s step _dataStep
                // grows 0.4 per tick and the oldest result is dropped on the third tick.
                _step = 1 / GetNetworkSendInterval();
                // Dividing by 127 restores the axis; the clamp bounds -128 to -1.
                float forward = Mathf.Clamp(_resultsList[_resultsList.Count - 1].forward / 127f, -1, 1);
                float sides = Mathf.Clamp(_resultsList[_resultsList.Count - 1].sides / 127f, -1, 1);

                _results.rotation = _resultsList[_resultsList.Count - 1].rotation;
                _results.position = _resultsList[_resultsList.Count - 1].position;

                m_Car.MoveFixedUpdate(forward);
                m_Car.Move(sides, forward);

                float footBrake = -1 * Mathf.Clamp(forward, -1, 0);
                bool isBraking = trans.InverseTransformDirection(m_Car.rigid.velocity).z < 0;

                if (footBrake > 0
                    && !isBraking
                    && m_Car.FrontLeftWheelCollider.isGrounded
                    && m_Car.FrontRightWheelCollider.isGrounded)
                {
                    m_Car.rigid.velocity = Vector3.Lerp(m_Car.rigid.velocity, Vector3.zero, 0.075f);
                }

                // Moves the target along with the car's local physics so the easing does not pull
                // it backwards between updates.
                _results.position = _results.position + rigid.velocity * Time.fixedDeltaTime;

                _dataStep += _step * Time.fixedDeltaTime;

                if (_dataStep >= 1)
                {
                    _dataStep = 0;
                    _resultsList.RemoveAt(0);
                }

                UpdateRotation(_results.rotation);
                UpdatePosition(_results.position);
            }
        }
    }

    public virtual void GetInputs(ref Inputs inputs)
    {
        if (MainGameObserver.Instance.isEndGame)
        {
            return;
        }
        if (ManualSingletonMono<MainUI>.Instance.joystick != null && ManualSingletonMono<MainUI>.Instance.joystick.gameObject.activeSelf)
        {
            inputs.sides = MainUI.h;
            inputs.forward = MainUI.v;
        }
        else
        {
            inputs.sides = MainUI.h;
            inputs.forward = MainUI.v;
        }
    }

    public virtual void UpdatePosition(Vector3 newPosition)
    {
        var distance = Vector3.Distance(trans.position, newPosition);

        // Beyond 30 m the car snaps; from 15 m it closes half the gap per tick, nearer only a
        // tenth.
        if (distance >= 30)
        {
            rigid.position = newPosition;
        }
        else
        {
            if(distance >= 15)
            {
                rigid.position = Vector3.Lerp(trans.position, newPosition, 0.5f);
            }
            else
            {
                rigid.position = Vector3.Lerp(trans.position, newPosition, 0.1f);
            }
        }
    }

    public virtual void UpdateRotation(Quaternion newRotation)
    {
        // Closes a tenth of the angle each call, so a 90 degree gap shrinks to 81 degrees.
        rigid.rotation = Quaternion.Slerp(trans.rotation, newRotation, 0.1f);
    }

    [ClientCallback]
    void RecieveResults(SyncResults syncResults)
    {
        if (!NetworkClient.active)
        {
            return;
        }

        Results results = new Results
        {
            position = syncResults.position,
            rotation = DataCompression.ReadCompressedRotation(syncResults.compressedRotation),
            forward = syncResults.forward,
            sides = syncResults.sides,
            timeStamp = syncResults.timeStamp
        };

        // Rejects duplicate or reordered updates, since the synced value can arrive more than
        // once.
        if(results.timeStamp <= _lastTimeStamp)
        {
            return;
        }

        _lastTimeStamp = results.timeStamp;

        if (!isLocalPlayer && !hasAuthority)
        {
            // Restamped with local time so queued entries follow this client's clock.
            results.timeStamp = Time.time;
            _resultsList.Add(results);
        }

        // A local car without authority is corrected by the server: its state resets to the result
        // and inputs recorded after it are run again.
        if (isLocalPlayer && !hasAuthority)
        {
            _results.rotation = results.rotation;
            _results.position = results.position;

            int index = -1;

            for (int i = 0; i < _inputsList.Count; i++)
            {
                var input = _inputsList[i];

                if (input.timeStamp > results.timeStamp)
                {
                    index = i;
                    break;
                }
            }

            // No input is newer than the result, so the whole history is spent and cleared.
            if (index == -1)
            {
                while (_inputsList.Count != 0)
                {
                    _inputsList.RemoveAt(0);
                }

                return;
            }
            else
            {
                for (int i = index; i < _inputsList.Count; i++)
                {
                    m_Car.MoveFixedUpdate(_inputsList[i].forward);
                    m_Car.Move(_inputsList[i].sides, _inputsList[i].forward);

                    float footBrake = -1 * Mathf.Clamp(_inputsList[i].forward, -1, 0);
                    bool isBraking = trans.InverseTransformDirection(m_Car.rigid.velocity).z < 0;

                    if (footBrake > 0
                        && !isBraking
                        && m_Car.FrontLeftWheelCollider.isGrounded
                        && m_Car.FrontRightWheelCollider.isGrounded)
                    {
                        m_Car.rigid.velocity = Vector3.Lerp(m_Car.rigid.velocity, Vector3.zero, 0.075f);
                    }

                    _results.position = trans.position + rigid.velocity * Time.fixedDeltaTime;
                    _results.rotation = rigid.rotation;
                }

                // Keeps only the replayed inputs: with 5 inputs and index 2, cnt is 3 and the
                // first two are removed.
                int cnt = _inputsList.Count - index;

                while (_inputsList.Count > cnt)
                {
                    _inputsList.RemoveAt(0);
                }
            }
        }
    }

    [Command]
    void CmdSendSyncResult(Vector3 _pos, CompressedRotation _compressedRotation, float _timeStamp, sbyte _forward, sbyte _sides)
    {
        // Runs on the server with the client's values, then publishes them through syncResults to
        // every client.
        trans.position = _pos;
        trans.rotation = DataCompression.ReadCompressedRotation(_compressedRotation);
        _results.position = _pos;
        _results.rotation = DataCompression.ReadCompressedRotation(_compressedRotation);
        _results.timeStamp = _timeStamp;

        syncResults = new SyncResults
        {
            position = _pos,
            compressedRotation = _compressedRotation,
            forward = _forward,
            sides = _sides,
            timeStamp = _timeStamp
        };
    }
    
    private bool isFlipped()
    {
        // Tilt past 60 degrees on roll or pitch in either direction counts as flipped: z at 90 is
        // flipped, z at 350 is not.
        return trans.eulerAngles.z > 60 && trans.eulerAngles.z < 300 || trans.eulerAngles.x > 60 && trans.eulerAngles.x < 300;
    }

    private bool isDrifting(float steering, float footbrake)
    {
        Vector3 velocity = m_Car.rigid.velocity;
        // Each call also scales the controller's speed by 0.95, whether or not a drift starts.
        m_Car.speed *= 0.95f;
        Vector3 localVelocity = trans.InverseTransformDirection(velocity);
        // A drift needs braking while steering, the front-left wheel grounded and the car not
        // reversing faster than 10 m/s.
        if (localVelocity.z > -10
            && footbrake > 0
            && steering != 0
            && m_Car.FrontLeftWheelCollider.isGrounded)
        {
            // Forces yaw to 4 radians per second times the steering axis, spinning harder than the
            // jump turn.
            m_Car.rigid.angularVelocity = new Vector3(m_Car.rigid.angularVelocity.x, 4f * steering, m_Car.rigid.angularVelocity.z);
            m_Car.WheelAlign();

            if (isLocalPlayer && !player.carProps.IsDie)
            {
                m_Car.DriftSound(0);
            }

            return true;
        }
        else
        {
            if (m_Car.skidSound != null)
            {
                // Fades the skid sound by 1.5 volume units per second once drifting stops.
                m_Car.skidSound.volume -= Time.deltaTime * 1.5f;
            }

            return false;
        }
    }

    #region Automatic-Generation

    // The owning client calls this Call* sender; the command reaches the server's copy of the car, whose
    // Invoke* reads the arguments in the order they were written.
    private static int kCmdCmdSendSyncResult;

    static CarUserControlNetwork()
    {
        kCmdCmdSendSyncResult = -13635590;
        RegisterCommandDelegate(typeof(CarUserControlNetwork), kCmdCmdSendSyncResult, new NetworkBehaviour.CmdDelegate(InvokeCmdCmdSendSyncResult));
        NetworkCRC.RegisterBehaviour("CarUserControlNetwork", 0);
    }

    public void CallCmdSendSyncResult(Vector3 _pos, CompressedRotation _compressedRotation, float _timeStamp, sbyte _forward, sbyte _sides)
    {
        if (!NetworkClient.active)
        {
            Debug.LogError("Command function CmdSendSyncResult called on server.");
            return;
        }
        // On a host the command runs locally without a message.
        if (isServer)
        {
            CmdSendSyncResult(_pos, _compressedRotation, _timeStamp, _forward, _sides);
            return;
        }
        NetworkWriter writer = new NetworkWriter();
        writer.Write((short)0);
        writer.Write((short)5);
        writer.WritePackedUInt32((uint)kCmdCmdSendSyncResult);
        writer.Write(GetComponent<NetworkIdentity>().netId);
        writer.Write(_pos);
        Unity.GeneratedNetworkCode._WriteCompressedRotation_None(writer, _compressedRotation);
        writer.Write(_timeStamp);
        // Signed axes travel as packed uint: -1 becomes 4294967295 and the reader's sbyte cast
        // turns it back into -1.
        writer.WritePackedUInt32((uint)_forward);
        writer.WritePackedUInt32((uint)_sides);
        SendCommandInternal(writer, 0, "CmdSendSyncResult");
    }

    protected static void InvokeCmdCmdSendSyncResult(NetworkBehaviour obj, NetworkReader reader)
    {
        if (!NetworkServer.active)
        {
            Debug.LogError("Command CmdSendSyncResult called on client.");
            return;
        }
        ((CarUserControlNetwork)obj).CmdSendSyncResult(reader.ReadVector3(), Unity.GeneratedNetworkCode._ReadCompressedRotation_None(reader), reader.ReadSingle(), (sbyte)reader.ReadPackedUInt32(), (sbyte)reader.ReadPackedUInt32());
    }

    #endregion
}
