/*
 * Fills a chip breaking panel with star icons for the chip level, the scrap amount by rarity from
 * the break-chip config, and colored attribute lines from a ChipUI's data. Set ChipLevel before
 * GetAttributDetail, because that method reads chip values at this panel's level.
 * GetScrapChipValueByRarity uses the ChipUI's own level instead.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class BreakChipUI : MonoBehaviour {
	public Image chipIcon;
	public Image chipBorder;
	public Image chipLightray;
	public Image chipFlare1;
	public Image chipFlare2;

	public Text lbChipStatus;
	public Text lbChipStatusValue;

	public Text chipName;
	public Text chipInfor;
	public GameObject[] Stars;

	public Text lbScrapValue;

	int chipLevel;
	/// <summary>
	/// Hides every star, then activates the first ChipLevel of them, so a reused panel drops stars
	/// left from a higher earlier level.
	/// </summary>
	void OnEnable() {
		for ( int i = 0; i < Stars.Length; ++i ) {
			Stars[i].SetActive( false );
		}
		for ( int i = 0; i < ChipLevel; ++i ) {
			Stars[i].SetActive( i <= (ChipLevel - 1) );
		}
	}

	public int ChipLevel {
		get {
			return chipLevel;
		}
		// Activates the first value stars and leaves stars past that index as they were.
		set {
			chipLevel = value;

			for ( int i = 0; i < chipLevel; ++i ) {
				Stars[i].SetActive( i <= (chipLevel - 1) );
			}
		}
	}

	/// <summary>
	/// Looks up the break-chip config by the ChipUI's level, not by this panel's ChipLevel.
	/// </summary>
	ConfigBreakChipRecord BreakChip( ChipUI chipUI ) {
		return SGConfigManager.configBreakChip.GetConfigByLevel( chipUI.ChipLevel );
	}

	/// <summary>
	/// Any rarity other than common, rare or epic leaves the label's previous text.
	/// </summary>
	public void GetScrapChipValueByRarity( ChipUI chipUI ) {
		switch ( chipUI.ChipRarity ) {
			case (int) ChipRarity.chipCommon:
				lbScrapValue.text = this.BreakChip( chipUI ).scrapCommon.ToString();
				break;
			case (int) ChipRarity.chipRare:
				lbScrapValue.text = this.BreakChip( chipUI ).scrapRare.ToString();
				break;
			case (int) ChipRarity.chipEpic:
				lbScrapValue.text = this.BreakChip( chipUI ).scrapEpic.ToString();
				break;
		}
	}

	public void GetAttributDetail( ChipUI tempChip ) {
		lbChipStatus.text = string.Empty;
		lbChipStatusValue.text = string.Empty;
		string symbol = string.Empty;
		char syn;

		ConfigChipAttributeRecord attributeConfig;

		// Attribute IDs and values are ';'-separated and paired by index, so IDs "3;7" with values
		// "5;-2" give two lines.
		string[] attArr = tempChip.ChipData.idAttribute.Split( new char[] { ';' } );
		string[] valueArr = tempChip.ChipData.GetChipValueByLevel( ChipLevel ).Split( new char[] { ';' } );

		for ( int i = 0; i < attArr.Length; i++ ) {
			attributeConfig = tempChip.GetChipAttributeByID( int.Parse( attArr[i] ) );

			if ( attributeConfig.pros.Contains( "%" ) ) {
				symbol = "%";
			}
			else {
				symbol = string.Empty;
			}

			float temp;
			// An unparsable value skips its attribute. A positive value uses the pros label in
			// green. Zero or negative uses the cons label in red with the absolute value, signed
			// by whichever sign character cons contains. The percent suffix always comes from
			// pros.
			if ( float.TryParse( valueArr[i], out temp ) ) {
				//pros arr
				string[] plusmineArr;

				if ( ChipLevel < 3 ) {
					if ( temp > 0 ) {
						syn = attributeConfig.pros.Contains( "+" ) ? '+' : '-';
						// The label is the text before the first sign character, so pros "Armor+"
						// yields "Armor".
						plusmineArr = attributeConfig.pros.Split( syn );
						lbChipStatus.text += "<color=#85DB33C8>" + plusmineArr[0] + "</color>\n";
						lbChipStatusValue.text += string.Empty + syn + temp + symbol + "\n";
					}
					else {
						temp = Mathf.Abs( temp );
						syn = attributeConfig.cons.Contains( "+" ) ? '+' : '-';
						string[] ar = attributeConfig.cons.Split( syn );
						lbChipStatus.text += "<color=#FD2C2CFF>" + ar[0] + "</color>\n";
						lbChipStatusValue.text += string.Empty + syn + temp + symbol + "\n";
					}
				}
				else {
					if ( temp > 0 ) {
						syn = attributeConfig.pros.Contains( "+" ) ? '+' : '-';
						plusmineArr = attributeConfig.pros.Split( syn );
						lbChipStatus.text += "<color=#85DB33C8>" + plusmineArr[0] + "</color>\n";

						lbChipStatusValue.text += string.Empty + syn + temp + symbol + "\n";
					}
					else {
						temp = Mathf.Abs( temp );
						syn = attributeConfig.cons.Contains( "+" ) ? '+' : '-';
						string[] ar = attributeConfig.cons.Split( syn );
						lbChipStatus.text += "<color=#FD2C2CFF>" + ar[0] + "</color>\n";

						lbChipStatusValue.text += string.Empty + syn + temp + symbol + "\n";
					}
				}
			}
		}
	}
}
