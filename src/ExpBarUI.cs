/*
 * Animates an experience bar as a reward is added and rolls over into new levels. RunExp starts a
 * coroutine that fills the slider in small steps and reads each next level's requirement from
 * config. On every level-up it plays an effect and a sound. The Continue button stays disabled
 * until the animation ends. Continue then offers a level-up loot box if the player has one, and
 * closes the dialog.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class ExpBarUI : MonoBehaviour
{
    public Slider expBar;
    public Text TextLevel, TextCurrentExp, TextMaxExp;
    public Button ButtonContinue;
    public CustomEffectPool EffectPool;

    public float duration = 1f;
    private int next_level = 1;

    private int Next_Level
    {
        get { return next_level; }
        // The level used for config lookups is capped at 30, so beyond level 29 the requirement of
        // level 30 is reused.
        set { next_level = (value >= 30) ? 30 : value; }
    }

    private void OnEnable()
    {
        TextLevel.text = $"{ExpUI.userCurrentLevel}";
    }

    public void OnButtonContinueClicked()
    {
        int lootBox = Singleton<SGPlayersManager>.Instance.PlayerMe.Property.LootLevelUp;
        // The loot box opens only when the LootLevelUp count is above zero and a handler is
        // registered on OpenCubeUI.OpenCube.
        if (lootBox > 0)
        {
            if (OpenCubeUI.OpenCube != null)
            {
                OpenCubeUI.OpenCube?.Invoke(LootBoxType.LEVEL_UP, 1);
            }
        }

        UIManager.HideDialog(UIDialogName.ExpUI);
    }

    public void RunExp(int currentExp, int rewardExp, int fromLevel)
    {
        TextLevel.text = $"{fromLevel}";
        StartCoroutine(RunExpCoroutine(currentExp, rewardExp, fromLevel));
    }

    IEnumerator RunExpCoroutine(int currentExp, int rewardExp, int fromLevel)
    {
        Debug.Log("running from: " + currentExp + " + " + rewardExp);
        ButtonContinue.interactable = false;

        Next_Level = fromLevel + 1;
        var maxExp = SGConfigManager.configLevel.GetLevelInfo(Next_Level).expRequired;
        TextCurrentExp.text = $"{currentExp}";
        TextMaxExp.text = $"/{maxExp}";

        yield return new WaitForSeconds(0.2f);

        float current = currentExp;

        float rewardExpFloat = (float)rewardExp;

        // The step size is computed once from the current frame time. With a reward of 100, a
        // duration of 1 and a deltaTime of 0.02, each step adds 2, which takes about 50 steps.
        float v = rewardExp / duration * Time.deltaTime;
        // currentExp now holds the final total, so the last step can land exactly on it.
        currentExp += rewardExp;

        while (rewardExpFloat > 0)
        {
            rewardExpFloat -= v;
            if (rewardExpFloat > 0)
            {
                current += v;
            }
            else
            {
                // The final step snaps to the exact total instead of the accumulated float.
                current = currentExp;
            }

            // Overflow carries into the next level. For example, 105 against a requirement of 100
            // leaves 5. currentExp is reduced by the same amount so that the final snap stays in
            // the new level's scale.
            if (current >= maxExp)
            {
                current -= maxExp;
                currentExp -= maxExp;
                fromLevel++;
                TextLevel.text = $"{fromLevel}";
                Next_Level = fromLevel + 1;
                maxExp = SGConfigManager.configLevel.GetLevelInfo(Next_Level).expRequired;
                TextMaxExp.text = $"/{maxExp}";

                var levelUpEffect = EffectPool.GetEffect();
                if (levelUpEffect)
                {
                    levelUpEffect.SetActive(true);
                }

                CustomMusicController.instance.PlaySFX("Audio/UI_sfx/sfx_overload_levelup", 0f, CustomMusicController.VOLUME_SFX);
            }
            TextCurrentExp.text = $"{Mathf.FloorToInt(current)}";
            expBar.value = (float)current / maxExp;
            // Waits about one frame between steps.
            yield return new WaitForSeconds(Time.deltaTime);
        }
        expBar.value = (float)current / maxExp;

        ButtonContinue.interactable = true;
    }
}
