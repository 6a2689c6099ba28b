/*
 * Acts as the singleton that owns the dialog container rectView, the modal overlay and the show,
 * hide and shake tweens that every controller shares. On Start it turns the overlay off and
 * initializes each child UIDialogController, indexing it by dialog name. ShowDialog and HideDialog
 * look up that controller, pass on the message name, delegate to DoShow or DoHide, and then move
 * the overlay one sibling below the topmost modal dialog. The depth properties scan the sibling
 * order of rectView's active children so that new dialogs land below always-on-top ones. The
 * static cache and CreateDefault load prefabs from Resources, instantiate them and parent them
 * under rectView.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Linq;
using DG.Tweening;

/// <summary>
/// Control operate (show - hide) dialog
/// </summary>
public class UIDialogManager : UISingleton<UIDialogManager>
{
	/// <summary>
	/// The full resource path is this prefix plus the enum member name, for example
	/// "DialogPrefabs/Sample".
	/// </summary>
	public const string DIALOG_PREFAB_LOCATION = "DialogPrefabs/";
	/// <summary>
	/// Static, so it outlives any single manager. It holds instantiated scene dialogs, not assets.
	/// </summary>
	private static Dictionary<UIDialogName, UIDialog> _cacheDialogPrefabs;
	public static Dictionary<UIDialogName, UIDialog> CacheDialogPrefabs {
		get {
			if (_cacheDialogPrefabs == null) {
				_cacheDialogPrefabs = new Dictionary<UIDialogName, UIDialog> ();
			}
			return _cacheDialogPrefabs;
		}
	}
	
	/// <summary>
	/// Filled once in Start. Add throws if two child controllers share a dialogName.
	/// </summary>
	private Dictionary<UIDialogName, UIDialogController> _indicesDialogControllers;
	public Dictionary<UIDialogName, UIDialogController> IndicesDialogControllers {
		get {
			if (_indicesDialogControllers == null) {
				_indicesDialogControllers = new Dictionary<UIDialogName, UIDialogController> ();
			}
			return _indicesDialogControllers;
		}
	}
	
	/// <summary>
	/// Control show/hide UI dialog
	/// key = enum UIDialogName
	/// val = UIDialog obiect
	/// </summary>
	private Dictionary<UIDialogName, UIDialog> _dialogState;
	/// <summary>
	/// Holds the live instance for each name, written through each controller's Dialog setter.
	/// </summary>
	public Dictionary<UIDialogName, UIDialog> DialogState {
		get {
			if (_dialogState == null) {
				_dialogState = new Dictionary<UIDialogName, UIDialog> ();
			}
			return _dialogState;
		}
	}
	
	private Dictionary<UIMessageDialogName, UIDialog> _messageDialogState;
	public Dictionary<UIMessageDialogName, UIDialog> MessageDialogState {
		get {
			if (_messageDialogState == null) {
				_messageDialogState = new Dictionary<UIMessageDialogName, UIDialog> ();
			}
			return _messageDialogState;
		}
	}
	
	/// <summary>
	/// Only the Shown state counts. A dialog that is Showing or Hiding returns false here.
	/// </summary>
	public bool isAnyDialogShown(){
        foreach (KeyValuePair<UIDialogName, UIDialog> entry in DialogState)
        {
            if(entry.Value.state == global::DialogState.Shown)
            {
                return true;
            }            
        }
        return false;
    }

	public RectTransform rectView;
	public RectTransform modelOverlay; //Overlay for dialog box
	public DOTweenAnimation tweenShow;
	public DOTweenAnimation tweenHide;
	public DOTweenAnimation tweenShake;
	/// <summary>
	/// Depth of last dialog that is onTop
	/// </summary>
	/// <value>The always on top dialog front depth.</value>
	public int AlwaysOnTopDialogFrontDepth {
		get {
			int depth = 0 ;
			// Enumerating a Transform visits only its direct children.
			foreach(Transform r in rectView) {
				if(!r.gameObject.activeSelf) {
					continue;
				}
				UIDialog dialog = r.GetComponent<UIDialog>() ;
				if(dialog && dialog.AlwaysOnTop ){
					// Keeps the largest sibling index among active always-on-top dialogs, so
					// children at 3 and 5 give 5. With none it returns 0, the same as a single
					// dialog at index 0.
					if (depth > dialog.Depth) {
						continue;
					}
					depth = dialog.Depth ;
				}
			}
			return depth;
		}	
	}
	/// <summary>
	/// Depth of first dialog that is onTop
	/// </summary>
	/// <value>The always on top dialog back depth.</value>
	public int AlwaysOnTopDialogBackDepth {
		get {
			// Starts from the front depth and keeps smaller indices, giving the minimum; children
			// at 3 and 5 give 3, and none gives 0.
			int depth = AlwaysOnTopDialogFrontDepth;
			foreach(Transform r in rectView) {
				if(!r.gameObject.activeSelf) {
					continue;
				}
				UIDialog dialog = r.GetComponent<UIDialog>() ;
				if(dialog && dialog.AlwaysOnTop ){
					if (depth < dialog.Depth) {
						continue;
					}
					depth = dialog.Depth ;
				}		
			}
			return depth;
		}	
	}
	/// <summary>
	/// Get depth of last none alwaysontop dialog active
	/// </summary>
	/// <value>The active front depth.</value>
	public int ActiveFrontDepth {
		get {
			int depth = 0 ;
			foreach(RectTransform r in rectView) {
				if(!r.gameObject.activeSelf) {
					continue;
				}
				UIDialog dialog = r.GetComponent<UIDialog>() ;
				if(dialog && dialog.AlwaysOnTop ){
					//skip alwaysontop
					continue;
				}
				// Keeps the highest index among active children that are not always-on-top
				// dialogs, including children with no UIDialog.
				if (depth > r.GetSiblingIndex()) {
					continue;
				}
				depth = r.GetSiblingIndex() ;
			}
			return depth;
		}
	}
	
	public bool IsModelOverlayVisible {
		get { return modelOverlay && modelOverlay.gameObject.activeSelf; }
		// The setter only toggles the overlay when one is assigned.
		private set { 
			if (modelOverlay) {
				modelOverlay.gameObject.SetActive (value);
			}
		}
	}
	
	public int ModelOverlayDepth {
		get {
			if (modelOverlay) {
				return modelOverlay.GetSiblingIndex ();
			}
			return 0;
		}
		private set { 
			if (modelOverlay) {
				// Negative values are clamped to 0, which matters when the computed depth is 0 -
				// 1.
				modelOverlay.SetSiblingIndex (value>=0 ? value : 0); //don't set less than zero
			}
		}
	}
	

	
	/// <summary>
	/// Each tween property returns 0 when its tween is not assigned.
	/// </summary>
	public float TweenShowDelay {
		get {
			return tweenShow != null ? tweenShow.delay : 0;
		}
	}
	public float TweenHideDelay {
		get {
			return tweenHide != null ? tweenHide.delay : 0;
		}		
	}
	
	/// <summary>
	/// Returns the duration, which controllers use as the delay of their show path.
	/// </summary>
	public float TweenShowTime {
		get {
			return tweenShow != null ? tweenShow.duration : 0;
		}
	}
	
	public float TweenHideTime {
		get {
			return tweenHide != null ? tweenHide.duration : 0;
		}		
	}

	void Start() {
		//Default turn off overlay
		IsModelOverlayVisible = false ;	
		// Runs after the overlay is turned off, and fills IndicesDialogControllers before any show
		// or hide can find a controller.
		InitDialogController();
	}
	
	private void InitDialogController ()
	{
		//Get list component dialog control in children
		UIDialogController[] dialogCtrlCpns = transform.GetComponentsInChildren<UIDialogController> ();
		foreach (UIDialogController dialogCtrl in dialogCtrlCpns) {
			dialogCtrl.Init (this, dialogCtrl.dialogName);
			IndicesDialogControllers.Add (dialogCtrl.dialogName, dialogCtrl);
		}		
	}
	
	public void ShowDialog (UIDialogName dlgName, object ps = null, UIMessageDialogName msgDialogName = UIMessageDialogName.None)
	{
		// Checks both that the key exists and that the stored controller has not been destroyed.
		if (UIDialogManager.Instance.IndicesDialogControllers.ContainsKey (dlgName)
		    && UIDialogManager.Instance.IndicesDialogControllers [dlgName]
		) {
			UIDialogController dialogController = UIDialogManager.Instance.IndicesDialogControllers [dlgName];			
			// Turning the overlay on before DoShow means its index is counted by ActiveFrontDepth
			// when the new dialog's depth is chosen.
			if(!IsModelOverlayVisible && dialogController.isModelDialog) {
				IsModelOverlayVisible = true;
			}
			dialogController.messageDialogName = msgDialogName;	
			dialogController.DoShow (dlgName, ps);	
			if(IsModelOverlayVisible && dialogController.isModelDialog) {
				// Puts the overlay one index below the modal dialog so it covers everything behind
				// it; a dialog at depth 4 puts the overlay at 3.
				ModelOverlayDepth = dialogController.Dialog.Depth -1;
			}
		} else {
			// An unregistered or destroyed controller only logs a warning.
			Debug.LogWarning (String.Format ("Can't show dialog {0}",dlgName));
		}
	}
	
	public void HideDialog (UIDialogName dlgName, UIMessageDialogName msgName = UIMessageDialogName.None)
	{
		UIDialogController dialogController = null;
		if (UIDialogManager.Instance.IndicesDialogControllers.ContainsKey (dlgName)
		    && UIDialogManager.Instance.IndicesDialogControllers [dlgName]
		) {
			dialogController = UIDialogManager.Instance.IndicesDialogControllers [dlgName];
			//Hide dialog
			dialogController.messageDialogName = msgName;	
			// DoHide only starts the hide animation, so the hiding dialog is still active during
			// the scan below and must be skipped explicitly.
			dialogController.DoHide ();
			//After that checking others dialog that is on top of current hide dialog.				
			bool modelOverlayVisible = false;
			int modelOverlayDepth = 0 ;
			for (int i=rectView.childCount-1; i>=0 ;i--) {
				Transform trans = rectView.GetChild(i);
				//Skip first. because first is dialog that is hiding now
				if(dialogController.Dialog && dialogController.Dialog.transform == trans) {
					continue;
				}
				if(!trans.gameObject.activeSelf) {
					continue;
				}
				UIDialog dialog = trans.GetComponent(typeof(UIDialog)) as UIDialog;
				if(dialog && dialog.IsModelBox) {
					modelOverlayVisible = true;
					// Tracks the highest depth among the remaining active modal dialogs.
					if(modelOverlayDepth <= dialog.Depth) {
						modelOverlayDepth = dialog.Depth ;
					}
				}
			}
			//after hide if has any modelbox that is onTop => disable overlay
			ModelOverlayDepth = modelOverlayDepth -1; //set minus one to hide overlay dialog
			IsModelOverlayVisible = modelOverlayVisible;
		}
	}

	/// <summary>
	/// Returns the cached instance while it still exists; a destroyed or missing entry leads to a
	/// fresh instance, which replaces the entry.
	/// </summary>
	public static UIDialog GetDialogFromCacheOrCreateDefault (UIDialogName dialogName)
	{
		if (CacheDialogPrefabs.ContainsKey (dialogName) && CacheDialogPrefabs [dialogName] != null) {
			return CacheDialogPrefabs [dialogName];
		}
		//Get from resources
		UIDialog prefabDialog = CreateDefault (dialogName);
		if(prefabDialog) {
			Dictionary<UIDialogName, UIDialog> _CacheDialogPrefabs = CacheDialogPrefabs;
			if (_CacheDialogPrefabs.ContainsKey (dialogName)) {
				_CacheDialogPrefabs [dialogName] = prefabDialog;
			} else {
				_CacheDialogPrefabs.Add (dialogName, prefabDialog);
			}
		}
		return prefabDialog;
	}
	
	public static UIDialog CreateDefault (UIDialogName dialogName)
	{	
		// Resources.Load returns null when no prefab exists at that path, which triggers the
		// exception.
		GameObject newDialog = Resources.Load<GameObject> (DIALOG_PREFAB_LOCATION + dialogName.ToString ());
		if (!newDialog) {			
			throw new Exception (DIALOG_PREFAB_LOCATION + dialogName.ToString () + " not found!");
		} else {
			newDialog = GameObject.Instantiate (newDialog) as GameObject;
			UIDialog dialog = newDialog.GetComponent<UIDialog> ();
			if (dialog == null) {
				// The instantiated copy is destroyed before throwing so it does not remain in the
				// scene.
				Destroy (newDialog);
				throw new Exception (DIALOG_PREFAB_LOCATION + dialogName.ToString () + " doesn't have component UIDialog!");
			}
			// Passing false keeps the prefab's local layout values under rectView.
			dialog.transform.SetParent (UISingleton<UIDialogManager>.Instance.rectView, false);
			return dialog;
		}	
		
	}
	
}
