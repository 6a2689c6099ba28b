// Stand-in for CN Controls' CNAbstractController (global namespace), the base of the on-screen joystick: the two events
// the code listens to. No touch input exists here, so a scene's joystick would never raise them.
using System;
using UnityEngine;

public abstract class CNAbstractController : MonoBehaviour
{
    public event Action<Vector3, CNAbstractController> ControllerMovedEvent;
    public event Action<CNAbstractController> FingerLiftedEvent;
}
