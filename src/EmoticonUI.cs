/*
 * Builds one button per configured emoticon in a panel, toggles that panel, and forwards a chosen
 * id to OnShowEmoticon subscribers.
 */
using System;
using UnityEngine;

public class EmoticonUI : ManualSingletonMono<EmoticonUI>
{
	/// <summary>
	/// Show emoticon event
	/// </summary>
	public Action<int> OnShowEmoticon;	// Index of emoticon

	public GameObject emoPanel;
	public EmoticonController emoPrefab;
	public EmoticonController emoPlayerMe;

	private void Start()
	{
		// Check if this is a server headless
		if (OverloadSFS.isServerHeadless) 
			return;

		// Create emoticons
		for (int i = 0; i < SGConfigManager.configEmoticon.Records.Count; i++)
		{
			// Each button gets its record id and an animation that does not loop.
			EmoticonController emo = SGGameObjectUtils.LoadGameObject(emoPanel.transform, emoPrefab.gameObject).GetComponent<EmoticonController>();
			emo.ID = SGConfigManager.configEmoticon.Records [i].id;
			emo.loopAnim = false;
			emo.gameObject.SetActive(true);
		}
	}

	#region Public Method
	public void OnClickedShowEmoPanel()
	{
        // The panel cannot be toggled while the local player's emoticon is showing.
        if (emoPlayerMe.gameObject.activeSelf)
            return;

		emoPanel.SetActive(!emoPanel.activeSelf);
	}

	public void InvokeShowEmoticon(int id)
	{
		// Subscribers run before the panel hides; with none, the panel still closes.
		if (OnShowEmoticon != null)
			OnShowEmoticon(id);

		// Hide emo panels
		emoPanel.SetActive(false);
	}
	#endregion
}
