/*
 * Builds a static table of ranking rewards once, in Start. It adds one RewardRankingComp row per
 * configRewardRanking record, in record order. Each row takes its title from the record and holds
 * one icon per reward type whose amount is above zero.
 */
using UnityEngine;
using UnityEngine.UI;
public class InfoRewardRankingPopup : MonoBehaviour 
{
    public GameObject content;
    public RewardRankingComp rewardTopRankingPrefab;

	void Start () {
        for (int i = 0; i < SGConfigManager.configRewardRanking.Records.Count; i++)
        {
            ConfigRewardRankingRecord objInfo = SGConfigManager.configRewardRanking.Records[i];
            RewardRankingComp objReward = SGGameObjectUtils.LoadGameObject(content.transform, rewardTopRankingPrefab.gameObject).GetComponent<RewardRankingComp>();
            objReward.lbTitle.text = objInfo.title;

            // Icons within a row follow the order rare loot, common loot, craftSkin, scrap, gem,
            // coin; a record with no positive rewards gets a title above an empty icon area.
            if (objInfo.rewardLootRare > 0)
            {
                LoadRewardObject(objReward.content.transform, objReward.iconRewardPrefab, SpriteRepository.GetUISprite("cube_yellow"), objInfo.rewardLootRare);                
            }

            if (objInfo.rewardLootCommon > 0)
            {
                LoadRewardObject(objReward.content.transform, objReward.iconRewardPrefab, SpriteRepository.GetUISprite("cube_blue"), objInfo.rewardLootCommon);
            }

            if (objInfo.rewardCraftSkin > 0)
            {
                LoadRewardObject(objReward.content.transform, objReward.iconRewardPrefab, SpriteRepository.GetUISprite("sapphire_icon"), objInfo.rewardCraftSkin);
            }

            if (objInfo.rewardScrap > 0)
            {
                LoadRewardObject(objReward.content.transform, objReward.iconRewardPrefab, SpriteRepository.GetUISprite("scrap_icon"), objInfo.rewardScrap);                
            }

            if (objInfo.rewardGem > 0)
            {
                LoadRewardObject(objReward.content.transform, objReward.iconRewardPrefab, SpriteRepository.GetUISprite("diamond_icon"), objInfo.rewardGem);
            }
            
            if (objInfo.rewardCoin > 0)
            {
                LoadRewardObject(objReward.content.transform, objReward.iconRewardPrefab, SpriteRepository.GetUISprite("coin_icon"), objInfo.rewardCoin);
            }

            objReward.gameObject.SetActive(true);
        }
	}

    /// <summary>
    /// Instantiates the icon prefab under the row's content, puts the sprite on the root Image and
    /// writes "x N" into the Text on the prefab's second child, so an amount of 5 reads "x 5". The
    /// prefab must have an Image on its root and a Text on child index 1, or this throws.
    /// </summary>
    private void LoadRewardObject(Transform content, GameObject iconRewardPrefab, Sprite iconSprite, int amount)
    {
        GameObject obj = SGGameObjectUtils.LoadGameObject(content, iconRewardPrefab);
        obj.GetComponent<Image>().sprite = iconSprite;
        obj.transform.GetChild(1).GetComponent<Text>().text = "x " + amount.ToString();
        obj.SetActive(true);
    }
}
