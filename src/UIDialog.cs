using UnityEngine;

public abstract class UIDialog : UIDepth
{
	public UIDialogName dialogName;
	public UIMessageDialogName messageDialogName;
	public DialogState state = DialogState.None;
	public CanvasGroup canvasGroup;

	/// <summary>
	/// If ALWAYSONTOP = TRUE then dialog alway on top other dialogs. Depth max
	/// </summary>
	/// <value><c>true</c> if <c>AlwaysOnTop</c>; otherwise, <c>false</c>.</value>
	public bool AlwaysOnTop { 
		// This is false when no controller is set.
		get { return Controller && Controller.alwaysOnTop ; }
	}
	
	public bool IsModelBox {
		get { 
			return Controller && Controller.isModelDialog;
		}
	}
	
	public UIDialogController Controller { get; private set; }
	public object Parameter { get; protected set; }

	/// <summary>
	/// The dialog can run OnInit more than once. Removing the handler before adding it keeps
	/// exactly one escape subscription.
	/// </summary>
	public void OnInit (UIDialogController _controller)
	{
		//Initialized
		if (!canvasGroup) {
			canvasGroup = GetComponent<CanvasGroup> ();
		}
		if (!canvasGroup) {
			canvasGroup = gameObject.AddComponent<CanvasGroup> ();
		}
		state = DialogState.None ;	
		Controller = _controller;
		if (Controller) {
			dialogName = Controller.dialogName;
			messageDialogName = Controller.messageDialogName;
		}
		Init ();
		UIManager.OnEscapePressed -= OnEscapePress;
		UIManager.OnEscapePressed += OnEscapePress;
	}
	//initiate something for your display
	public virtual void Init() {
		if(state != DialogState.None) {
			return;
		}
	}

	public void OnShow(object ps) {
		if (Controller) {
			dialogName = Controller.dialogName;
			messageDialogName = Controller.messageDialogName;
		}
		//On_Show_multi_call: Exp: reward more gold
		if(state == DialogState.Showing || state == DialogState.Shown) {
			if(state == DialogState.Shown) {
				Parameter = ps;
				Shown();
			}
			return;
		}
		Parameter = ps;
		//Begin show
		state = DialogState.Showing;
		//draw for show at here
		Shown ();
		//draw complete
		state = DialogState.Shown ;	
	}	
	
	public virtual void Shown() { }
	
	void CanvasAlpha(float value)
	{
		canvasGroup.alpha = value;
	}
	
	public void OnHide() {
		//begin hide - do hide
		state = DialogState.Hiding;			
		// Coroutines started by the dialog are stopped before Hidden runs, so none of them keep
		// drawing while it hides.
		StopAllCoroutines();
		//draw for hide at here
		Hidden ();		
	}
	public virtual void Hidden() { }
	

	public void CloseDialog() {
		UIManager.HideDialog(dialogName);
	}
	/// <summary>
	/// When Press esc on dialog, try to close dialog
	/// </summary>
	public virtual void OnEscapePress() {
		CloseDialog ();
	}
	void OnDestroy() {		
		// The event is static, so it would keep calling a destroyed dialog without this removal.
		UIManager.OnEscapePressed -= OnEscapePress;
	}
}
