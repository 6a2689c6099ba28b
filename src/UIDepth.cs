/*
 * Exposes the transform's sibling index as a depth, so moving a UI object later in its parent's
 * child list draws it above earlier siblings.
 */
using UnityEngine;

public class UIDepth : MonoBehaviour {
	public int Depth {
		get {
			return transform.GetSiblingIndex();
		} 
		set {
			transform.SetSiblingIndex (value);
		}
	}	

	public void BringForward() {
		transform.SetSiblingIndex (Depth + 1);
	}
	
	public void BringBackward() {
		transform.SetSiblingIndex (Depth - 1);
	}
	
	public void MoveFront() {
		transform.SetAsLastSibling();
	}
	
	public void MoveBack() {
		transform.SetAsFirstSibling();
	}
}
