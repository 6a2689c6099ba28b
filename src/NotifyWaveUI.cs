/*
 * Holds the wave title, respawn timer text and respawn fill image references.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class NotifyWaveUI : MonoBehaviour 
{
	public TextMeshProUGUI lbTitleWave;
	public Text lbTimeRespawn;
	public Image fillRespawn;
}
