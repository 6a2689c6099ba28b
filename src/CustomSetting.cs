/*
 * Keeps the crosshair visibility flag in PlayerPrefs as 1 for shown and 0 for hidden, with shown
 * as the default. Saving also tells the crosshair component to refresh, when one exists.
 */
using UnityEngine;

public class CustomSetting
{
	const string SHOW_CROSSHAIR = "Crosshair";

	public static bool LoadShowCrosshair()
	{
		// When the key is missing, it is written as 1 and saved, so the first load reports shown
		// and later loads read the stored value.
		if (PlayerPrefs.HasKey(SHOW_CROSSHAIR))
		{
			return PlayerPrefs.GetInt(SHOW_CROSSHAIR) == 1;
		}
		else
		{
			PlayerPrefs.SetInt(SHOW_CROSSHAIR, 1);
			PlayerPrefs.Save();
			return true;
		}
	}

	public static void SaveShowCrosshair(bool isShow)
	{
		PlayerPrefs.SetInt(SHOW_CROSSHAIR, isShow ? 1 : 0);
		PlayerPrefs.Save();

		if (CustomShowCrosshair.Instance)
		{
			CustomShowCrosshair.Instance.ShowCrossHair();
		}
	}
}
