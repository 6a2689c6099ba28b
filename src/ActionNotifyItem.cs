/*
 * Animates a pooled notice entry: on each enable it waits, slides right while fading out, removes
 * itself from MainGameNotification's shared listNoticeShowing, moves the remaining entries up and
 * despawns back to the HUD text pool.
 */
using UnityEngine;
using System.Collections;
using DG.Tweening;
using UnityEngine.UI;
using System.Collections.Generic;

public class ActionNotifyItem : MonoBehaviour {

    public CanvasGroup canvasGroup;
    public Image bg;
    public Image iconCharLeft;
    public Image iconCharRight;
    public Image iconAction;
    public List<Image> listIconAssist;
    public Text lbNameLeft;
    public Text lbNameRight;
    WaitForSeconds delay1 = new WaitForSeconds(2.7f);
    WaitForSeconds delay2 = new WaitForSeconds(0.3f);
    
	void Awake () {
		// Replaces the 2.7 s default, so the pause before hiding comes from the config record.
		delay1 = new WaitForSeconds(SGConfigManager.configUtility.record.rightNoticeDuration);
	}
		
	void OnEnable()	{
		StartCoroutine (HideNotice ());
	}

	private IEnumerator HideNotice() {
		yield return delay1;
		transform.DOLocalMoveX (150f, .25f, false);
		DOTween.To (() => canvasGroup.alpha, x => canvasGroup.alpha = x, 0, .25f);

		// 0.3 s outlasts the 0.25 s tweens, so the fade ends before the list and pool are touched.
		yield return delay2;
		ManualSingletonMono<MainGameNotification>.Instance.listNoticeShowing.Remove (transform);
		for (int i = 0; i < ManualSingletonMono<MainGameNotification>.Instance.listNoticeShowing.Count; i++) {
			float valueY = ManualSingletonMono<MainGameNotification>.Instance.listNoticeShowing [i].transform.localPosition.y;
			// Each remaining entry moves up 90 units, clamped to -180..0; an entry at -180 goes to
			// -90, one already at 0 stays at 0.
			float newValueY = valueY + 90;
			newValueY = Mathf.Clamp (newValueY, -180, 0);
			ManualSingletonMono<MainGameNotification>.Instance.listNoticeShowing [i].transform.DOLocalMoveY (newValueY, .25f, false);
		}
		PathologicalGames.PoolManager.Pools [DefinedPoolName.HUD_TEXT].Despawn (transform);
	}
}
