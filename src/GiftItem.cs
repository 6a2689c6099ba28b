/*
 * Holds a gift entry's text label and icon.
 */
using UnityEngine;
using UnityEngine.UI;

public class GiftItem : MonoBehaviour 
{
	public Text lbContent;
	public Image icon;
}
