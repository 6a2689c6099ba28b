using RALNEREX.SFS2X.Network;
using Sfs2X.Entities.Data;

namespace RALNEREX.SFS2X.Message
{
    /// <summary>
    /// Daily quest counts that changed, pushed as the player makes progress. Body: an array of
    /// objects { questID int, questCount int }, as in the login data's "daily_quest".
    /// The quest list and the garage badge follow dailyQuestCountChanged; a quest that reaches
    /// its target raises OnCompleteQuest once.
    /// </summary>
    public class MessageResponseDailyQuest : SGSFBaseMessageFromServer
    {
        private ISFSArray quests;

        public MessageResponseDailyQuest(int type, int errorCode) : base(type, errorCode)
        {
        }

        public override void Read(ISFSArray body)
        {
            quests = body.GetSFSArray(0);
        }

        public override void Process()
        {
            PlayerMeModel playerMe = Singleton<SGPlayersManager>.Instance.PlayerMe;
            if (ErrorCode != SGSFErrorCode.SUCCESS || playerMe == null)
            {
                return;
            }

            PlayerDailyQuest dailyQuest = playerMe.DailyQuest;
            for (int i = 0; i < quests.Size(); i++)
            {
                ISFSObject quest = quests.GetSFSObject(i);
                int questID = quest.GetInt(PlayerDailyQuest.KEY_QUEST_ID);
                int questCount = quest.GetInt(PlayerDailyQuest.KEY_QUEST_COUNT);

                int oldCount;
                dailyQuest.dictQuest.TryGetValue(questID, out oldCount);
                dailyQuest.dictQuest[questID] = questCount;

                ConfigDailyQuestRecord config = SGConfigManager.configDailyQuest.GetQuestByID(questID);
                if (config != null && oldCount < config.target && questCount >= config.target && dailyQuest.OnCompleteQuest != null)
                {
                    dailyQuest.OnCompleteQuest(questID);
                }
            }

            playerMe.Property.InvokeUpdateDailyQuestCount();
        }
    }
}
