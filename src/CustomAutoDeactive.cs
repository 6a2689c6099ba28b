/*
 * Deactivates the object lifetime seconds after each enable. With a CanvasGroup, it resets alpha
 * to 1, waits lifetime seconds, then fades to 0 over one second before deactivating. Without one,
 * it just waits. OnEnable stops any earlier coroutine first.
 */
using UnityEngine;
using System.Collections;
using DG.Tweening;

public class CustomAutoDeactive : MonoBehaviour
{
    private Coroutine routine;
    public float lifetime = 5;

    void OnEnable()
    {
        OnDisable();
        routine = StartCoroutine(Deactive_Routine());
    }

    void OnDisable()
    {
        if (routine != null)
        {
            StopCoroutine(routine);
        }
    }

    IEnumerator Deactive_Routine()
    {
        var cg = GetComponent<CanvasGroup>();
        if (cg)
        {
            // Killing tweens on the group first keeps a fade left over from an earlier enable from
            // completing and hiding the object early.
            cg.DOKill();
            cg.alpha = 1;

            cg.DOFade(0, 1).SetDelay(lifetime).SetEase(Ease.Linear).OnComplete(delegate
            {
                gameObject.SetActive(false);
            });
        }
        else
        {
            yield return new WaitForSeconds(lifetime);

            gameObject.SetActive(false);
        }
    }
}
