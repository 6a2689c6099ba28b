/*
 * Shows or hides one cube model with its effect objects. ActivateCube first runs ResetAnim, which
 * sets the Reset trigger and hides everything, then turns the object and effects back on.
 * OpenedAnim fires the opening trigger.
 */
using UnityEngine;
using UnityEngine.UI;

public class CubeUI : MonoBehaviour
{
    public Animator anim;
    public GameObject[] ActivatePS;

    public void ActivateCube()
    {
        ResetAnim();
        gameObject.SetActive(true);
        SetActiveList(ActivatePS, true);
    }

    public void ResetAnim()
    {
        anim.SetTrigger("Reset");
        gameObject.SetActive(false);
        SetActiveList(ActivatePS, false);
    }

    public void SetActiveList(GameObject[] list, bool isActive)
    {
        for (int i = 0; i < list.Length; i++)
        {
            list[i].SetActive(isActive);
        }
    }

    public void OpenedAnim()
    {
        anim.SetTrigger("OpenTrigger");
    }
}
