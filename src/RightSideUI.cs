/*
 * Moves the right-side menu animator between Show and Hide according to whether any toggle in
 * InfoGroup is on, and keeps the static isShow in step with it. It also shows a badge with the
 * number of daily quests not yet at their target.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class RightSideUI : MonoBehaviour
{
    [Header("Menu")]
    public ToggleGroup InfoGroup;
    public Animator Anim_RightSide;
    public static bool isShow = true;
    string rightside_trigger_name = "Show";
    string show_trigger = "Show";
    string hide_trigger = "Hide";

    [Header("Daily Quest")]
    public GameObject ObjNoti;

    public Text TextNoti;

    private void Start()
    {
        ShowButtons();
    }

    private void OnEnable()
    {
        // On enable, the menu follows the current toggle state. The quest badge is refreshed only
        // when a player is loaded.
        if (InfoGroup.AnyTogglesOn())
        {
            HideButtons();
        }
        else
        {
            ShowButtons();
        }

        if (Singleton<SGPlayersManager>.Instance.PlayerMe != null)
        {
            CheckDailyQuest();
        }
    }

    public void CheckDailyQuest()
    {
        PlayerDailyQuest PlayerDailyQuest = Singleton<SGPlayersManager>.Instance.PlayerMe.DailyQuest;

        // Counting starts from all quests and subtracts those at or past their config target.
        // Quests without a config record stay counted. For example, 3 quests with 1 done give a
        // badge of 2.
        int TnoftCount = PlayerDailyQuest.dictQuest.Count;
        foreach (var item in PlayerDailyQuest.dictQuest)
        {
            ConfigDailyQuestRecord questConfig = SGConfigManager.configDailyQuest.GetQuestByID(item.Key);

            if (questConfig != null)
            {
                if (item.Value >= questConfig.target)
                {
                    TnoftCount -= 1;
                }
            }
        }

        ObjNoti.SetActive(TnoftCount > 0);
        TextNoti.text = $"{TnoftCount}";
    }

    public void OnInfoGroupChanged()
    {
        // Both triggers are cleared first, so an earlier pending trigger cannot fire after the new
        // one.
        Anim_RightSide.ResetTrigger(show_trigger);
        Anim_RightSide.ResetTrigger(hide_trigger);

        rightside_trigger_name = InfoGroup.AnyTogglesOn() ? hide_trigger : show_trigger;
        isShow = rightside_trigger_name == show_trigger;
        // The trigger name is also checked as a state name on layer 0. The trigger is skipped when
        // the animator is already in that state.
        if (!Anim_RightSide.GetCurrentAnimatorStateInfo(0).IsName(rightside_trigger_name))
            Anim_RightSide.SetTrigger(rightside_trigger_name);
    }

    public void ShowButtons()
    {
        isShow = true;
        Anim_RightSide.SetTrigger(show_trigger);
    }

    public void HideButtons()
    {
        isShow = false;
        Anim_RightSide.SetTrigger(hide_trigger);
    }
}
