/*
 * One row of the daily quest list. SetData fills in the icon, the texts and the first progress
 * from the player's quest counts. A subscription to the player's quest-count event then reruns
 * OnDailyQuestCountChanged, which refreshes the completed tick, the progress text and the bar. The
 * subscription is made in Start and dropped in OnDestroy.
 */
using UnityEngine;
using UnityEngine.UI;

public class DailyQuestItem : MonoBehaviour
{
	public int QuestID;
	public Image ImgIconReward;
	public Image ImgIconCompleted;
	public Image progressBar;
	public Text TextQuestName;
	public Text TextQuestDetails;
	public Text TextQuestProgress;
	private int QuestTarget;

	private void Start()
	{
		// Unsubscribing first means this object has at most one subscription to the event.
		RemoveListeners();
		AddListeners();
		OnDailyQuestCountChanged();
	}

	private void OnDestroy()
	{
		RemoveListeners();
	}

	private void AddListeners()
	{
		Singleton<SGPlayersManager>.Instance.PlayerMe.Property.dailyQuestCountChanged += OnDailyQuestCountChanged;
	}

	private void RemoveListeners()
	{
		Singleton<SGPlayersManager>.Instance.PlayerMe.Property.dailyQuestCountChanged -= OnDailyQuestCountChanged;
	}

	public void OnDailyQuestCountChanged()
	{
        Debug.LogFormat("Update Quest {0} ne", QuestID);
        // Ids the player has no count for are skipped, so the row keeps whatever SetData showed.
        if (Singleton<SGPlayersManager>.Instance.PlayerMe.DailyQuest.dictQuest.ContainsKey(QuestID))
        {
            int count = Singleton<SGPlayersManager>.Instance.PlayerMe.DailyQuest.dictQuest[QuestID];
            Debug.LogFormat("Count = {0}", count);
            bool isComplted = false;
            // Completion is judged against the config target, while the text and the bar use the
            // QuestTarget given to SetData. With no config record, the tick stays hidden.
            ConfigDailyQuestRecord questConfig = SGConfigManager.configDailyQuest.GetQuestByID(QuestID);
            if (questConfig != null)
                isComplted = count >= questConfig.target;
            ImgIconCompleted.gameObject.SetActive(isComplted);
            TextQuestProgress.text = $"{count}/{QuestTarget}";
            TextQuestProgress.gameObject.SetActive(count < QuestTarget);
            // For example, a count of 3 against a target of 5 gives a fill of 0.6.
            float fillamout = (float)count / (float)QuestTarget;
            progressBar.fillAmount = fillamout;
        }
	}

    public void SetData(string icon, int id, string quest_name, string quest_detail, int quest_target)
	{
		ImgIconReward.sprite = SpriteRepository.GetUISprite(icon);
		QuestID = id;
		TextQuestName.text = quest_name;
		TextQuestDetails.text = quest_detail;

		QuestTarget = quest_target;
		// Indexing the dictionary directly requires that the id already has an entry in the
		// player's quest counts.
		int count = Singleton<SGPlayersManager>.Instance.PlayerMe.DailyQuest.dictQuest[QuestID];
		TextQuestProgress.text = $"{count}/{quest_target}";
        // The progress text hides once the count reaches the target. For example, 5 of 5 hides it,
        // and 4 of 5 shows "4/5".
        TextQuestProgress.gameObject.SetActive(count < quest_target);
        float fillamout = (float)count / (float)QuestTarget;
        progressBar.fillAmount = fillamout;
    }

	public void QuestCompleted(int id)
	{
		// Calls for other ids are ignored. A match shows the tick and hides the progress text but
		// leaves the bar as it is.
		if (QuestID == id)
		{
			ImgIconCompleted.gameObject.SetActive(true);
			TextQuestProgress.gameObject.SetActive(false);
		}
	}
}
