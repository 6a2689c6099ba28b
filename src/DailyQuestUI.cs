/*
 * Dialog for daily quests, with no behaviour beyond its UIDialog base.
 */
using UnityEngine;

public class DailyQuestUI : UIDialog
{
}
