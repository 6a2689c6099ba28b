/*
 * Shows the selected chip's name, attribute text and required level by listening to ChipUI's
 * select and deselect events, and clears the panel on deselect.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class ChipDetailUI : MonoBehaviour {
	public Text TextChipName;
	public Text TextChipInfo;
	public Text TextLevelRequired;
	#region Methods

	public void Start() {
		// Removing first means the handlers are never registered twice.
		RemoveListeners();
		AddListeners();
		ShowChipDetail( String.Empty, String.Empty, false );
	}

	void OnDestroy() {
		// Unsubscribes so the static events no longer call into this destroyed object.
		RemoveListeners();
	}

	public void OnChipSelect( ChipUI chipUI, bool showSelector ) {
		//Get Chip Detail
		string chip_detail = chipUI.GetAttributeDetail();

		//show Chip Detail
		this.ShowChipDetail( chipUI.ChipName, chip_detail, true );

		//Set color
		this.TextChipName.color = chipUI.TextChipName.color;
	}

	public void OnChipDeSelect() {
		this.ShowChipDetail( String.Empty, String.Empty, false );
	}

	void AddListeners() {
		ChipUI.OnChipItemSelected += this.OnChipSelect;
		ChipUI.OnChipDeselected += this.OnChipDeSelect;
	}

	void RemoveListeners() {
		ChipUI.OnChipItemSelected -= this.OnChipSelect;
		ChipUI.OnChipDeselected -= this.OnChipDeSelect;
	}

	public ConfigChipAttributeRecord GetChipAttributeByID( int id ) {
		return SGConfigManager.configChipAttribute.GetChipByID( id );
	}

	/// <summary>
	/// The name is set in both cases. The level line turns red when the player's level is below the
	/// requirement, and stays unchanged when ChipListUI has no selected chip.
	/// </summary>
	public void ShowChipDetail( string chip_name, string chip_detail, bool isOn ) {
		TextChipName.text = chip_name;
		if ( isOn ) {
			TextChipInfo.text = chip_detail;
			if ( ChipListUI.selectedChipUI != null ) {
				TextLevelRequired.text = "Required level: " + ChipListUI.selectedChipUI.ChipRequireLevel + "\n";
				if ( SGPlayersManager.Instance.PlayerMe.Property.Level < ChipListUI.selectedChipUI.ChipRequireLevel ) {
					TextLevelRequired.text = "<color=#FF0000FF>Required level: " + ChipListUI.selectedChipUI.ChipRequireLevel + "</color>\n";
				}
			}
		}
		else {
			TextChipInfo.text = string.Empty;
			TextLevelRequired.text = string.Empty;
		}
	}
	#endregion
}
