/*
 * Slides the Scrollbar on this object from 1 down to 0 over scrollTime seconds, using a coroutine
 * started in Start. scroll_speed is the fraction covered per second; for example, scrollTime 10
 * gives 0.1 per second.
 */
using DG.Tweening;
using UnityEngine;
using System.Collections;
using UnityEngine.UI;


public class CustomAutoScroll : MonoBehaviour
{
    public float scrollTime = 10;
    private Scrollbar scroll;
    private float scroll_speed;

    void Start()
    {
        scroll = GetComponent<Scrollbar>();
        scroll.value = 1;
        scroll_speed = 1.0f / scrollTime;
        StartCoroutine(ScrollCoroutine());
    }

    IEnumerator ScrollCoroutine()
    {
        while (true)
        {
            if (scroll.gameObject.activeInHierarchy)
            {
                scroll.value -= scroll_speed * Time.deltaTime;
                // The clamp holds the value at 0 once it is reached, though the loop keeps
                // running.
                scroll.value = Mathf.Clamp01(scroll.value);
                yield return new WaitForSeconds(Time.deltaTime);
            }
        }
    }
}
