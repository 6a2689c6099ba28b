/*
 * Reports this trap's index to ColosseumTrapHandler.TrapTrigger when a car collider touches it, by
 * trigger or by collision, only when a handler is set.
 */
using UnityEngine;

public class ItemTrigger : MonoBehaviour
{
    public GameObject TrapObj;
    public int index;

    void OnTriggerEnter(Collider other)
    {
        if (other.CompareTag("CarCollider") && ColosseumTrapHandler.TrapTrigger != null)
        {
            ColosseumTrapHandler.TrapTrigger(index);
        }
    }
    void OnCollisionEnter(Collision other)
    {
        if (other.transform.CompareTag("CarCollider") && ColosseumTrapHandler.TrapTrigger != null)
        {
            ColosseumTrapHandler.TrapTrigger(index);
        }
    }
}
