/*
 * Handles the reply to opening a loot box and does nothing unless the code is SUCCESS. It copies
 * the returned balances onto the local player and refreshes the garage labels when that controller
 * exists. It then updates one loot counter, applies each reward entry, re-sorts the chip inventory
 * and tells the inventory UI to reload.
 */
using Sfs2X.Entities.Data;
using RALNEREX.SFS2X.Network;
using UniLinq;
using UnityEngine;

public class OpenLootBoxResponse : SGSFBaseResponse
{
public int userCoin;
public int userScrap;
public int userCraftSkin;
public int lootType;
public int numLoot;
public int remainStackEpic;
public ISFSArray arrReward;

public OpenLootBoxResponse(int type, string id, int errorCode) : base(type, id, errorCode)
{
}

public override void Read (ISFSArray body)
{
if(this.ErrorCode == SGSFErrorCode.SUCCESS)
{
// The body slots are 0 coin, 1 scrap, 2 loot type, 3 loot count, 4 reward array, 5 craft skin and
// 6 epic stack.
this.userCoin = body.GetInt(0);
this.userScrap = body.GetInt(1);
this.lootType = body.GetInt(2);
this.numLoot = body.GetInt(3);
this.arrReward = body.GetSFSArray(4);
this.userCraftSkin = body.GetInt(5);
this.remainStackEpic = body.GetInt(6);

if(Singleton<SGPlayersManager>.Instance!= null && Singleton<SGPlayersManager>.Instance.PlayerMe != null)
{
Singleton<SGPlayersManager>.Instance.PlayerMe.Property.Coin = this.userCoin;
Singleton<SGPlayersManager>.Instance.PlayerMe.Property.Scrap = this.userScrap;
Singleton<SGPlayersManager>.Instance.PlayerMe.Property.CraftSkin = this.userCraftSkin;
Singleton<SGPlayersManager>.Instance.PlayerMe.Property.RemainStackEpic = this.remainStackEpic;

if(ManualSingletonMono<GarageSceneController>.Instance != null){
ManualSingletonMono<GarageSceneController>.Instance.playerPropComp.lbCoin.text = this.userCoin.ToString ();
ManualSingletonMono<GarageSceneController>.Instance.playerPropComp.lbScraftSkin.text = this.userCraftSkin.ToString ();
}

// lootType decides which counter numLoot replaces: 0, 1 or 2. Any other value leaves all three
// unchanged.
if (lootType == 0) {
Singleton<SGPlayersManager>.Instance.PlayerMe.Property.LootLevelUp = numLoot;
}else if(lootType == 1) {
Singleton<SGPlayersManager>.Instance.PlayerMe.Property.LootCommon = numLoot;
}else if(lootType == 2) {
Singleton<SGPlayersManager>.Instance.PlayerMe.Property.LootRare = numLoot;
}

//cập nhật thêm chip nếu có
for(int i =0; i<arrReward.Size();i++){
var rewardItem = arrReward.GetSFSObject (i);

if (rewardItem.ContainsKey ("newChip")) {
int chipId = rewardItem.GetInt ("newChip");
if (!Singleton<SGPlayersManager>.Instance.PlayerMe.InventoryChip.listChips.ContainsKey (chipId)) {
Singleton<SGPlayersManager>.Instance.PlayerMe.InventoryChip.listChips.Add (chipId, 1);
}else {
Debug.LogErrorFormat ("Already had Chip {0} in inventory???", chipId);
}
}else if (rewardItem.ContainsKey ("scrapConverted")) {
var chipConverted = rewardItem.GetSFSObject ("scrapConverted");
int scrapReward = chipConverted.GetInt ("scrapReward");

//Overload analytic
OverloadAnalytics.AddCustomEvent (
OverloadAnalytics.Event.OPEN_CUBE.ToString (), 
OverloadAnalytics.Param.OpenCube.SCRAP_GAINED.ToString (), 
scrapReward);
}
}

// Sorting runs after all chips are added, so the reload sees them in key order. For example, keys
// 7 and 3 plus a new chip 5 become 3, 5, 7.
this.SortListChipInventory ();
InventoryUI.Instance.LoadChipData ();
}
}
}

void SortListChipInventory(){
var myDict = Singleton<SGPlayersManager>.Instance.PlayerMe.InventoryChip.listChips;
var sortedDict = from entry in myDict orderby entry.Key ascending select entry;

// A new dictionary replaces the player's listChips, so any code still holding the old reference
// keeps the unsorted one.
Singleton<SGPlayersManager>.Instance.PlayerMe.InventoryChip.listChips = sortedDict.ToDictionary(x => x.Key, x => x.Value);
}

public override string ToString()
{
return string.Format ("[OpenLootBoxResponse: error={0}]", ErrorCode);
}
}
