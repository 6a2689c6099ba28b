/*
 * Holds the title label, the reward icon prefab and the container for a ranking reward.
 */
using UnityEngine;
using UnityEngine.UI;

public class RewardRankingComp : MonoBehaviour {
	public Text lbTitle;
	public GameObject iconRewardPrefab;
	public GameObject content;

}
