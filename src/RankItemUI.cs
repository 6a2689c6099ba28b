/*
 * Shows one rank slot with an icon, a name and a value. An empty name hides the icon and shows
 * "--"; an empty value hides the value label.
 */
using Sfs2X.Entities;
using Sfs2X.Entities.Variables;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class RankItemUI : MonoBehaviour
{
    public Image Img_RankIcon;
    public Text Text_RankName;
    public Text Text_RankValue;

    public void SetInfo(Sprite icon, string name, string value)
    {
        Img_RankIcon.gameObject.SetActive(name != string.Empty);
        Text_RankValue.gameObject.SetActive(value != string.Empty);

        // With an empty name, the value text and sprite are left untouched.
        if (name != string.Empty)
        {
            Img_RankIcon.sprite = icon;
            Text_RankName.text = name;
            Text_RankValue.text = value;
        }
        else
            Text_RankName.text = "--";
    }
}
