using System;
using UnityEngine;
using UnityEngine.EventSystems;

/// <summary>
/// Garage camera: orbits the shown car while the screen is dragged. A quick press is read as a
/// gesture: a sideways swipe steps to the next (leftward) or previous item, an upward swipe toggles
/// the skin list, and a tap casts a ray into the showroom and says whether it hit the car.
/// The press and release come from the event system; the pointer is followed with Input.
/// </summary>
public class CameraOrbit : MonoBehaviour, IPointerDownHandler, IPointerUpHandler
{
    public static Action<bool> OnNextItem;
    public static Action OnToggleSkinList;
    public static Action<bool> OnRayCastHit;

    public Transform target;
    public float distance = 8f;
    /// <summary>
    /// Degrees turned per pixel dragged.
    /// </summary>
    public float xSpeed = 0.25f;
    public float ySpeed = 0.1f;
    public float yMinLimit = 5f;
    public float yMaxLimit = 60f;
    /// <summary>
    /// A press shorter than this (seconds) is a swipe or a tap.
    /// </summary>
    public float gestureTime = 0.3f;
    /// <summary>
    /// Pixels a swipe must travel; a tap moves less than a tenth of it.
    /// </summary>
    public float swipeDistance = 100f;
    public float rayDistance = 100f;
    public int rayLayerMask = -1;

    float x;
    float y;
    bool isPressed;
    float pressTime;
    Vector3 pressPosition;
    Vector3 lastPosition;

    void Start()
    {
        Vector3 angles = transform.eulerAngles;
        x = angles.y;
        y = angles.x;
    }

    public void OnPointerDown(PointerEventData eventData)
    {
        isPressed = true;
        pressTime = Time.time;
        pressPosition = lastPosition = Input.mousePosition;
    }

    public void OnPointerUp(PointerEventData eventData)
    {
        isPressed = false;
        if (Time.time - pressTime > gestureTime)
        {
            return;
        }
        Vector3 move = Input.mousePosition - pressPosition;
        if (Mathf.Abs(move.x) >= swipeDistance && Mathf.Abs(move.x) > Mathf.Abs(move.y))
        {
            if (OnNextItem != null)
            {
                OnNextItem(move.x < 0);
            }
        }
        else if (move.y >= swipeDistance)
        {
            if (OnToggleSkinList != null)
            {
                OnToggleSkinList();
            }
        }
        else if (move.magnitude < swipeDistance * 0.1f)
        {
            RayCastAt(Input.mousePosition);
        }
    }

    void RayCastAt(Vector3 screenPoint)
    {
        Camera cam = GetComponent<Camera>();
        Vector3 origin = transform.position;
        Vector3 direction = cam.ScreenToWorldPoint(new Vector3(screenPoint.x, screenPoint.y, 1f)) - origin;
        RaycastHit hit;
        if (Physics.Raycast(origin, direction, out hit, rayDistance, rayLayerMask) && OnRayCastHit != null)
        {
            OnRayCastHit(target != null && hit.transform.root == target.root);
        }
    }

    void LateUpdate()
    {
        if (target == null)
        {
            return;
        }
        if (isPressed)
        {
            Vector3 pointer = Input.mousePosition;
            x += (pointer.x - lastPosition.x) * xSpeed;
            y = Mathf.Clamp(y - (pointer.y - lastPosition.y) * ySpeed, yMinLimit, yMaxLimit);
            lastPosition = pointer;
        }
        Quaternion rotation = Quaternion.Euler(y, x, 0);
        transform.rotation = rotation;
        transform.position = target.position + rotation * new Vector3(0, 0, -distance);
    }
}
