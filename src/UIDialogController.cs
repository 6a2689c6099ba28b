/*
 * Holds the per-dialog show and hide settings and runs the show and hide sequences for one dialog
 * name. UIDialogManager calls Init first, which stores the manager and sets up the path tweens;
 * every property that reaches the manager depends on that call. DoShow gets the live instance from
 * the manager's cache, or instantiates it, and registers it in the manager's DialogState. It then
 * chooses a sibling index, activates the dialog, plays a path tween, an Animator state or a
 * CanvasGroup fade, and calls OnShow. DoHide calls OnHide, plays the hide animation and ends in
 * OnTweenHideCompleted, which marks the dialog Hidden and either deactivates or destroys it.
 */
using UnityEngine;
using System.Collections;
using DG.Tweening;
/// <summary>
/// Attach at object dialog
/// </summary>
public class UIDialogController : MonoBehaviour
{
	/// <summary>
	/// Read in OnTweenHideCompleted: Disable leaves the inactive instance registered for reuse, and
	/// Destroy destroys its GameObject.
	/// </summary>
	public enum HideAction {
		Disable,
		Destroy
	}
	/// <summary>
	/// Assigned only in Init. Dialog, MessageDialog and the Tween*Effect properties all go through
	/// it.
	/// </summary>
	private UIDialogManager _DialogManager;
	public UIDialogName dialogName = UIDialogName.Sample; //Default is sample dialog
	public UIMessageDialogName messageDialogName;
	public Ease easeShow = Ease.Linear;
	public Ease easeHide = Ease.Linear;
	/// <summary>
	/// Duration of the show path tween and of the fade-in; it also sets when the shared show effect
	/// starts.
	/// </summary>
	public float time = 2;
	public float hideTime = 0.5f;
	public UIDialogController.HideAction hideAction = HideAction.Disable;
	/// <summary>
	/// When assigned, show and hide use the path-tween branch instead of an Animator or a
	/// CanvasGroup fade.
	/// </summary>
	public DOTweenAnimation tweenPathShow;
	public DOTweenAnimation tweenPathHide;

	public bool alwaysOnTop;
	public bool isModelDialog;
	
	//Path
	public Vector3 beginShowPosition;
	/// <summary>
	/// Scale applied just before the manager's shared show effect plays.
	/// </summary>
	public Vector3 beginShowScale = Vector3.one;

	//Failsafe properties
	//when use dotween .. destroy controller but animotion still playing => cause a lot of lỗi
	public DOTweenAnimation TweenShowEffect {
		// These effects are owned by the manager and shared by every controller, so each show or
		// hide retargets and rebuilds them.
		get { return _DialogManager.tweenShow; }
	}
	public DOTweenAnimation TweenHideEffect {
		get { return _DialogManager.tweenHide; }
	}	
	public DOTweenAnimation TweenShakeEffect {
		get { return _DialogManager.tweenShake; }
	}

	/// <summary>
	/// Cache dialog control to global dialog
	/// </summary>
	public UIDialog Dialog {
		get {
			// Looks the instance up in the manager's DialogState by the current dialogName. It is
			// null before Init and before the first show.
			if (_DialogManager
			    && _DialogManager.DialogState.ContainsKey (dialogName)) {
				return _DialogManager.DialogState [dialogName];
			}
			
			return null;
		}
		// Adds a new entry or overwrites the existing one, so each name has one entry. Without a
		// manager it does nothing.
		private set {
			if (_DialogManager) {
				if (_DialogManager.DialogState.ContainsKey (dialogName)) {
					_DialogManager.DialogState [dialogName] = value;
				} else {
					_DialogManager.DialogState.Add (dialogName, value);
				}
			}		
		}
	}
	/// <summary>
	/// Same lookup, keyed by messageDialogName, which ShowDialog and HideDialog overwrite on every
	/// call (None by default).
	/// </summary>
	public UIDialog MessageDialog {
		get {
			if (_DialogManager
			    && _DialogManager.MessageDialogState.ContainsKey (messageDialogName)) {
				return _DialogManager.MessageDialogState [messageDialogName];
			}
			return null;
		}
		private set {
			if (_DialogManager) {
				if (_DialogManager.MessageDialogState.ContainsKey (messageDialogName)) {
					_DialogManager.MessageDialogState [messageDialogName] = value;
				} else {
					_DialogManager.MessageDialogState.Add (messageDialogName, value);
				}
			}		       
		}
	}
	
	public void Init (UIDialogManager uIDialogManage, UIDialogName dlgName)
	{
		_DialogManager = uIDialogManage;
		dialogName = dlgName;
		
		if (tweenPathShow != null) {
			// The path delay is the duration of the manager's show tween, so with a 0.3 s show
			// effect the path starts 0.3 s after play.
			tweenPathShow.delay = _DialogManager.TweenShowTime;
			tweenPathShow.duration = time;
			tweenPathShow.easeType = easeShow;
			tweenPathShow.autoKill = true;			
		}
		if (tweenPathHide != null) {
			tweenPathHide.delay = _DialogManager.TweenHideTime;
			tweenPathHide.duration = hideTime;
			tweenPathHide.easeType = easeHide;
			tweenPathHide.hasOnComplete = true;
			// Creates the event if it is missing so the listener has something to attach to.
			// Finishing the hide path tween is what completes the hide.
			if (tweenPathHide.onComplete == null) {
				tweenPathHide.onComplete = new UnityEngine.Events.UnityEvent();
			}
			tweenPathHide.onComplete.AddListener (OnTweenHideCompleted);
			tweenPathHide.autoKill = true;
		}		
	}
	
	//body of dialog
	public void DoShow (UIDialogName dlgName, object ps = null)
	{
		// Reassigning the name first makes Dialog look up the requested key.
		dialogName = dlgName;
		// Showing starts only when no instance exists yet or it is in the None or Hidden state. A
		// Showing, Shown or Hiding dialog is left alone.
		if (Dialog && Dialog.state != DialogState.None
		    && Dialog.state != DialogState.Hidden)
			return;
		// The coroutine has no yield before yield break, so the whole show runs inside this call.
		// ShowDialog relies on that when it reads Dialog.Depth right after DoShow.
		StartCoroutine (DoShowDialog (ps));
	}
	
	IEnumerator DoShowDialog (object ps)
	{
		//Init dialog if it not exist
		if (!Dialog) {
			// The assignment registers the instance in DialogState. The cache call throws if the
			// prefab or its UIDialog component is missing.
			Dialog = UIDialogManager.GetDialogFromCacheOrCreateDefault (dialogName);
			//Begin when tweenPath show animation
			if (Dialog) {
				if (tweenPathShow) {
					Dialog.transform.localPosition = beginShowPosition;
				}else {
					Animator anim = Dialog.GetComponent<Animator>();
					CanvasGroup mCanvasGroup = Dialog.GetComponent<CanvasGroup>();
					if(!mCanvasGroup) {
						mCanvasGroup = Dialog.gameObject.AddComponent<CanvasGroup>();
					}
					// With an Animator the animation controls appearance, so alpha starts at 1;
					// without one alpha starts at 0 so the fade-in has something to fade from.
					mCanvasGroup.alpha = anim == null ? 0 : 1;
				}
				// OnInit hands the dialog this controller and subscribes it to escape. The dialog
				// then stays inactive until its depth is chosen.
				Dialog.OnInit (this);
				Dialog.gameObject.SetActive (false);		
			}
		}
				
		if (Dialog) {
			// if not shown, try initial and show now
			if (Dialog.state != DialogState.Showing
			    && Dialog.state != DialogState.Shown) {
				//OnTop !
				if (alwaysOnTop) {
					// Becoming the last sibling puts the dialog above every other child of
					// rectView.
					Dialog.MoveFront ();
				} else { //if not onTop 
					// Move to area between 2 dialog alwaysOnTop
					if (_DialogManager.AlwaysOnTopDialogFrontDepth > 0) { 
						// Places the dialog just below the lowest active always-on-top dialog. For
						// example, with those at indices 4 and 6, the back depth is 4 and the
						// dialog goes to 3. An always-on-top dialog at index 0 reads as none and
						// falls through to the else branch.
						Dialog.Depth = _DialogManager.AlwaysOnTopDialogBackDepth - 1; //sibingIndex bắt đầu từ 0
					} else {
						// Places the dialog one above the highest active non-top child. With
						// active children at 0 and 2 it goes to 3; the dialog itself is inactive
						// here, so it is not counted.
						Dialog.Depth = _DialogManager.ActiveFrontDepth + 1; //tại vì viết showfront get siblingIndex nên index order -1
					}
				}

				Dialog.gameObject.SetActive (true);					
				if (tweenPathShow) {
					if (TweenShowEffect) {
						Dialog.transform.localScale = beginShowScale;
						// Makes the shared effect finish at `time` seconds. For example, time 2
						// and effect duration 0.5 give a delay of 1.5; the 0.01 floor stops the
						// delay from reaching zero or going negative.
						TweenShowEffect.delay = Mathf.Max (0.01f, time - TweenShowEffect.duration);
						TweenShowEffect.target = Dialog.transform.AsRectTransform ();
						TweenShowEffect.targetType = DG.Tweening.Core.TargetType.RectTransform;
						// The tween must be rebuilt after retargeting, or DOPlay would drive the
						// previous target.
						TweenShowEffect.CreateTween ();
						TweenShowEffect.DOPlay ();
					}
					Dialog.transform.localPosition = beginShowPosition;
					tweenPathShow.target = Dialog.transform.AsRectTransform ();	
					tweenPathShow.CreateTween ();							
					tweenPathShow.DOPlay ();					
				} else {
					Animator anim = Dialog.GetComponent<Animator>();
					if(anim) {
						// Requires an Animator state named Open.
						anim.Play("Open");
					}else {
						//Start animation fade
						CanvasGroup mCanvasGroup = Dialog.GetComponent<CanvasGroup>();
						// Fades from the current alpha, which is 0 for a new instance and also
						// after a previous fade-out.
						mCanvasGroup.DOFade(1,time).SetEase(easeShow);
					}
				}
				// OnShow runs as soon as the animations start, not when they finish, and it moves
				// the state through Showing to Shown synchronously.
				Dialog.OnShow (ps);
			}	
		}
		yield break;
	}

	
	public void DoHide ()
	{				
		UIDialog _tempDialog = Dialog;
		
		// Hiding goes ahead only from None or Shown. Missing, Hiding, Hidden and Showing dialogs
		// are ignored.
		if (!_tempDialog 
		    || _tempDialog.state == DialogState.Hiding
		    || _tempDialog.state == DialogState.Hidden
		    || _tempDialog.state == DialogState.Showing)
			return;			
		// OnHide sets the state to Hiding and stops the dialog's coroutines before the hide
		// animation starts. Hiding then blocks DoShow and another DoHide until
		// OnTweenHideCompleted sets Hidden.
		_tempDialog.OnHide ();
		if (tweenPathHide != null) {
			if (TweenHideEffect) {
				// Same timing rule as on show, measured against hideTime.
				TweenHideEffect.delay = Mathf.Max (0.01f, hideTime - TweenHideEffect.duration);
				TweenHideEffect.target = _tempDialog.transform.AsRectTransform ();
				TweenHideEffect.targetType = DG.Tweening.Core.TargetType.RectTransform;
				TweenHideEffect.CreateTween ();
				TweenHideEffect.DOPlay ();
			}
			tweenPathHide.target = _tempDialog.transform.AsRectTransform ();
			tweenPathHide.CreateTween ();		
			tweenPathHide.DOPlay ();
		} else {
			Animator anim = _tempDialog.GetComponent<Animator>();
			if(anim) {
				if(anim.GetCurrentAnimatorStateInfo(0).IsName("Open")) {
					anim.Play("Close");
				}
				// In the Animator branch, completion always comes 0.5 s later whatever hideTime
				// is, and Close plays only if layer 0 is currently in Open.
				Invoke("OnTweenHideCompleted",0.5f);
			}else {
				//Start animation fade
				CanvasGroup mCanvasGroup = _tempDialog.GetComponent<CanvasGroup>();
				if(!mCanvasGroup) {
					mCanvasGroup = _tempDialog.gameObject.AddComponent<CanvasGroup>();
				}
				mCanvasGroup.DOFade(0,hideTime).SetEase(easeShow).OnComplete(OnTweenHideCompleted);
			}
		}
	}
	/// <summary>
	/// Reads Dialog again by the current dialogName. After a Destroy the DialogState entry still
	/// holds the destroyed reference, which compares equal to null, so the next show instantiates a
	/// fresh prefab.
	/// </summary>
	void OnTweenHideCompleted() {
		UIDialog _tempDialog = Dialog;
		_tempDialog.state = DialogState.Hidden ;
		_tempDialog.gameObject.SetActive (false);
		
		switch(hideAction)
		{
		case HideAction.Disable:	
			//Keep component for next use
			break;
		case HideAction.Destroy:
			_tempDialog.StopAllCoroutines ();
			// Stops the dialog's coroutines before its GameObject is destroyed.
			Destroy (_tempDialog.gameObject);			
			break;
		}
	}
}
