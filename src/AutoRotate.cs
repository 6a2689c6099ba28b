/*
 * Rotates the object by speed in one of two ways. In step mode it subtracts speed from the local
 * Euler angles once every stepspeed seconds. Otherwise it rotates smoothly by speed degrees per
 * second.
 */
using UnityEngine;

public class AutoRotate : MonoBehaviour
{
    private float timer;
    public Vector3 speed = new Vector3(0, 0, 10.0f);
    public float stepspeed = 0.15f;
    public bool isStep = true;

    void Update()
    {
        if (this == null) return;

        float deltaTime = Time.deltaTime;
        if (isStep)
        {
            timer += deltaTime;
            if (timer >= stepspeed)
            {
                timer = 0.0f; ;

                Vector3 vect = transform.localEulerAngles - speed;
                // C# keeps the sign of the remainder, so z can end up negative; for example, 5 -
                // 10 gives -5.
                vect.z = vect.z % 360;
                transform.localEulerAngles = vect;
            }
        }
        else
        {
            transform.Rotate(speed * deltaTime);
        }
    }
}
