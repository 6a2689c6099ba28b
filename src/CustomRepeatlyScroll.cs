/*
 * Moves every item in a straight line to EndPos at constant speed, snaps it back to StartPos, and
 * repeats forever; disabling pauses the tweens and enabling resumes them.
 */
using DG.Tweening;
using UnityEngine;

public class CustomRepeatlyScroll : MonoBehaviour
{
    public GameObject[] ListItem;
    public Transform StartPos;
    public Transform EndPos;
    public float ScrollSpeed = 0.5f;
    private Coroutine _Scrolling;

    private void Start()
    {
        ScrollingItem();
    }

    private void OnEnable()
    {
        // On the first enable this runs before Start, when no tweens exist yet.
        PlayTween();
    }

    private void OnDisable()
    {
        PauseTween();
    }

    private void ScrollingItem()
    {
        var dis = 0f;
        var dur = 0f;

        // The first leg starts from each item's current position, so items placed along the path
        // keep their spacing.
        for (var i = 0; i < ListItem.Length; i++)
        {
            dis = Vector3.Distance(ListItem[i].transform.position, EndPos.position);
            // Duration is distance over speed, so speed holds across legs: 10 units at 0.5 takes
            // 20 seconds.
            dur = dis / ScrollSpeed;
            var tempObj = ListItem[i];
            ListItem[i].transform.DOMove(EndPos.position, dur).SetEase(Ease.Linear)
                .OnComplete(() =>
                {
                    tempObj.transform.position = StartPos.position;
                    OnEndPosReach(tempObj);
                });
        }
    }

    private void OnEndPosReach(GameObject obj)
    {
        var dis = 0f;
        var dur = 0f;

        dis = Vector3.Distance(obj.transform.position, EndPos.position);
        dur = dis / ScrollSpeed;
        obj.transform.DOMove(EndPos.position, dur).SetEase(Ease.Linear)
            .OnComplete(() =>
            {
                obj.transform.position = StartPos.position;
                OnEndPosReach(obj);
            });
    }

    private void PauseTween()
    {
        for (var i = 0; i < ListItem.Length; i++) ListItem[i].transform.DOPause();
    }

    private void PlayTween()
    {
        for (var i = 0; i < ListItem.Length; i++) ListItem[i].transform.DOPlay();
    }
}
