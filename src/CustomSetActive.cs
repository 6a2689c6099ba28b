/*
 * SetActive and SetDeActive switch this object; with followTargetActive set, Update shows CG_Obj
 * while targetObj is active in the hierarchy and hides it otherwise, inverted by isReverse.
 */
using UnityEngine;

public class CustomSetActive : MonoBehaviour
{
    private int alpha;

    public bool followTargetActive;
    public bool isReverse;
    public CanvasGroup CG_Obj;
    public GameObject targetObj;

    public void SetActive()
    {
        gameObject.SetActive(true);
    }

    public void SetDeActive()
    {
        gameObject.SetActive(false);
    }

    private void Update()
    {
        if (followTargetActive && targetObj && CG_Obj)
        {
            alpha = !targetObj.activeInHierarchy ? 0 : 1;
            CG_Obj.alpha = !isReverse ? alpha : 1 - alpha;
        }
    }
}
