using UnityEngine;

[AddComponentMenu("Event/Alpha Check")]
[ExecuteInEditMode]
public class AlphaCheck : MonoBehaviour {

	/// <summary>
	/// Include material tint color when checking alpha.
	/// </summary>

	[Tooltip("Include material tint color when checking alpha.")]
	public bool IncludeMaterialAlpha = false;

	/// <summary>
	/// Below that value of alpha this component won't react to raycast.
	/// </summary>

	[Range(0.0f,1.0f)]
	[Tooltip("Below that value of alpha this component won't react to raycast.")]
	public float AlphaThreshold = 0.9f;


	void OnEnable(){
		// Only one AlphaRaycaster is needed in the scene, so an existing one stops this from
		// adding another.
		var raycaster = GameObject.FindObjectOfType<AlphaRaycaster>();
		if (raycaster)
			return;
		
		var canvas = GameObject.FindObjectOfType<Canvas>();
		if (canvas) {
			// Selective mode is switched on because the raycaster is added to the first canvas
			// found.
			var go = canvas.gameObject.AddComponent<AlphaRaycaster> ();
			go.SelectiveMode = true;
		}
	}
}
