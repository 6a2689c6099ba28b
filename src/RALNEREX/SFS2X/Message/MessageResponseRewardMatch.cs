using RALNEREX.SFS2X.Network;
using Sfs2X.Entities.Data;

namespace RALNEREX.SFS2X.Message
{
    /// <summary>
    /// The server's answer to the match result the battle server sent (MessageRequestRewardMatch),
    /// pushed to each player of the match. Clients wait on the ranking screen until it comes
    /// (MainGameObserver.gotCheckMatchResponse); the garage then shows the reward (ExpUI).
    /// Body: 0-8 the reward as ExpUI.SetReward takes it (base exp, base coin, reward exp, reward
    /// coin, boost item exp, boost item coin, membership exp, membership coin, skill points),
    /// 9-11 exp, coin and level before the match, 12-16 exp, coin, level, level-up boxes and
    /// matches played today after it (all int). An error code means the match gave no reward.
    /// </summary>
    public class MessageResponseRewardMatch : SGSFBaseMessageFromServer
    {
        private int[] reward = new int[9];
        private int[] before = new int[3];
        private int exp, coin, level, lootLevelUp, limitMatches;

        public MessageResponseRewardMatch(int type, int errorCode) : base(type, errorCode)
        {
        }

        public override void Read(ISFSArray body)
        {
            if (ErrorCode != SGSFErrorCode.SUCCESS)
            {
                return;
            }

            for (int i = 0; i < reward.Length; i++)
            {
                reward[i] = body.GetInt(i);
            }
            for (int i = 0; i < before.Length; i++)
            {
                before[i] = body.GetInt(9 + i);
            }
            exp = body.GetInt(12);
            coin = body.GetInt(13);
            level = body.GetInt(14);
            lootLevelUp = body.GetInt(15);
            limitMatches = body.GetInt(16);
        }

        public override void Process()
        {
            if (ErrorCode == SGSFErrorCode.SUCCESS && Singleton<SGPlayersManager>.Instance.PlayerMe != null)
            {
                ExpUI.SetReward(reward[0], reward[1], reward[2], reward[3], reward[4], reward[5], reward[6], reward[7], reward[8]);
                ExpUI.SetCurrentData(before[0], before[1], before[2]);
                ExpUI.userLootLevelUp = lootLevelUp;

                PlayerProperty property = Singleton<SGPlayersManager>.Instance.PlayerMe.Property;
                property.Exp = exp;
                property.Coin = coin;
                property.Level = level;
                property.LootLevelUp = lootLevelUp;
                property.LimitMatches = limitMatches;
                // The garage opens ExpUI once for it on return.
                property.HasReward = true;
            }

            // With or without a reward, the match has been checked and the client may leave it.
            if (MainGameObserver.Instance != null)
            {
                MainGameObserver.Instance.gotCheckMatchResponse = true;
            }
        }
    }
}
