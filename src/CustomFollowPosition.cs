/*
 * Snaps this object to the target's position each frame while target exists.
 */
using UnityEngine;

public class CustomFollowPosition : MonoBehaviour
{
    public Transform target;

    private void Update()
    {
        if (target)
            transform.position = target.position;
    }
}
