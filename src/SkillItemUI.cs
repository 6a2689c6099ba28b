/*
 * A skill button bound to one SkillData. It mirrors level changes into a level label, reports
 * selection through OnSkillSelect, and tints its icon and border to show whether the skill can be
 * taken.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;


[Serializable]
public class SkillItemUI : MonoBehaviour
{
    public Action<SkillItemUI> OnSkillSelect;
    public SkillData skillData;

    public Image ImgBorder;
    public Image ImgSkillIcon;
    public Text skillLevel;
    public Toggle toggle;

    void Awake()
    {
        // Removing each handler before adding it keeps it registered only once.
        skillData.OnSkillLevelChanged -= OnSkillLevelChanged;
        skillData.OnSkillLevelChanged += OnSkillLevelChanged;

        skillData.OnSkillReset -= OnSkillReset;
        skillData.OnSkillReset += OnSkillReset;

        toggle.onValueChanged.RemoveListener(SelectSkill);
        toggle.onValueChanged.AddListener(SelectSkill);
    }

    public void OnSkillReset()
    {
        // Setting the level to 0 raises OnSkillLevelChanged again, so after ResetSkill the label
        // is refreshed twice.
        skillData.SkillLevel = 0;
    }

    public void OnSkillLevelChanged(int level)
    {
        skillLevel.gameObject.SetActive(level > 0);
        skillLevel.text = level.ToString();

        if(level == 0)
        {
            ImgSkillIcon.color = Color.white;
        }
    }

    public void SelectSkill(bool isOn)
    {
        // The border shows while the toggle is off and hides while it is on; the tap sound plays
        // in both cases.
        ImgBorder.gameObject.SetActive(!isOn);
        if (isOn && OnSkillSelect != null)
        {
            OnSkillSelect(this);
        }
		CustomMusicController.instance.PlaySFX("Audio/UI_sfx/sfx_overload_tap_button_general");
    }

    public void SetButtonActive(bool isActive)
    {
        float alpha = 1f;
        if (!isActive)
        {
            alpha = 0.5f;
        }
        else
        {
            alpha = 1f;
        }
        SetImageAlpha(ImgSkillIcon, alpha);
        SetImageAlpha(ImgBorder, alpha);
    }

    public Color SetImageAlpha(Image image, float alpha)
    {
        // An alpha of 0.5 or less gives a dark grey at half opacity. Above that, an unlearned
        // skill gets a light grey and a learned one keeps its current color with only the alpha
        // changed. The applied color is also returned.
        float colorFloat = 75f / 255f;
        Color color = new Color(colorFloat, colorFloat, colorFloat, 0.5f);
        if (alpha > 0.5f)
        {
            if (skillData.SkillLevel == 0)
            {
                colorFloat = 175f / 255f;
                color = new Color(colorFloat, colorFloat, colorFloat, alpha);
            }
            else
            {
                color = image.color;
                color.a = alpha;
            }
        }
        image.color = color;

        return color;
    }
}
