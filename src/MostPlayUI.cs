/*
 * Shows one most-played character slot: SetInfo copies the given sprite, name and value straight
 * onto the slot's icon and two labels.
 */
using Sfs2X.Entities;
using Sfs2X.Entities.Variables;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class MostPlayUI : MonoBehaviour
{
    public Image Img_CharacterIcon;
    public Text Text_Name;
    public Text Text_Value;

    public void SetInfo(Sprite icon, string name, string value)
    {
        Img_CharacterIcon.sprite = icon;
        Text_Name.text = name;
        Text_Value.text = value;
    }
}
