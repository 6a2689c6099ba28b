/*
 * A car entry in the garage list. Tapping it plays a voice clip and makes this car the selection.
 * The previously selected sibling entry goes back to its idle look, and the info panel is filled
 * for this car. The choice is also sent to the SmartFoxServer room, the remembered skin is
 * textured onto the 3D model, and the play button and stamina bar are updated. Items coordinate
 * through the static CarListComp.selectedIdxCar and SkinListComp.selectedIdxSkin, so each tap
 * reads the old selection before overwriting it.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using Sfs2X.Entities.Variables;
using Sfs2X.Requests;
using Sfs2X.Entities;

public class CarItemComp : MonoBehaviour
{
    /// <summary>
    /// Raised with idxCar on every tap, before the already-selected check, so re-tapping the
    /// current car still fires it.
    /// </summary>
    public static System.Action<int> OnCarSelected;
    public InfoUIController refInfoUI;
    public PrepareBattleUI prepareBattleUI;
    public GameObject selectBorder;
    public Transform PositionButtonSkin;
    public Button ButtonSkin;
    public Image avatar, iconClass, bgFillStamina;
    public Text lbCharName, lbClassName, lbLevelUnlock;
    public SkinListComp listSkins;

    [HideInInspector]
    public GameObject carModel;
    [HideInInspector]
    public int idxCar;
    [HideInInspector]
    public int groupSkinID;
    [HideInInspector]
    public int carClass = 1, levelUnlock;
    [HideInInspector]
    public string carName, className;
    public AudioClip TapClip;
    private List<ConfigSkinRecord> configSkins;
    /// <summary>
    /// Each array holds two candidate positions into the car's voice path list; GetRandomSFX uses a
    /// random 0 or 1 to pick between them.
    /// </summary>
    private int[] SFX_RANDOM = new int[2] { 0, 4 };
    private int[] SFX_RANDOM_HANZO = new int[2] { 2, 4 };

    void Start()
    {
        RemoveListeners();
        AddListeners();
    }

    void Destroy()
    {
        RemoveListeners();
    }

    public void OnItemClick()
    {
        // TapClip is replaced before playback so the voice can differ per tap; a car with no voice
        // paths keeps whatever clip is already assigned.
        GetRandomSFX();
        CustomMusicController.instance.Play3DSFX(TapClip, carModel.transform.position, 0f, true, CustomMusicController.VOLUME_SFX);
        if (OnCarSelected != null)
            OnCarSelected(idxCar);
        // Re-tapping the selected car stops here, after only the sound and the event.
        if (CarListComp.selectedIdxCar != idxCar)
        {
            carModel.SetActive(true);
            // Scans siblings for the item holding the old selection and restores its idle look:
            // hidden model, border and skin button, grey avatar, 0.8 scale. Only the first match
            // is changed.
            for (int i = 0; i < transform.parent.childCount; i++)
            {
                var tempObj = transform.parent.GetChild(i).gameObject;
                if (tempObj.GetComponent<CarItemComp>() != null)
                {
                    var comp = tempObj.GetComponent<CarItemComp>();
                    if (comp.idxCar == CarListComp.selectedIdxCar)
                    {
                        comp.carModel.SetActive(false);
                        comp.selectBorder.SetActive(false);
                        comp.ButtonSkin.gameObject.SetActive(false);
                        comp.avatar.color = new Color(0.5f, 0.5f, 0.5f, 1);
                        comp.transform.localScale = new Vector3(.8f, .8f, 1);
                        break;
                    }
                }
            }
            refInfoUI.SetCharInfo(idxCar);
            if (Singleton<SGPlayersManager>.Instance.PlayerMe != null)
            {
                refInfoUI.LoadCarChipInfo(idxCar);
            }
            // Skin configs for the group are fetched on first use and cached per item;
            // LoadSkinCarModel repeats the same guard.
            if (configSkins == null)
                configSkins = SGConfigManager.configSkin.GetSkinsByGroup(groupSkinID);
            if (OverloadSFS.Instance != null && OverloadSFS.Instance.SFS.IsConnected)
            {
                Room room = OverloadSFS.Instance.SFS.LastJoinedRoom;
                // The car_chosen user variable is sent only while the last joined room carries a
                // listPlayerInRoom variable.
                if (room.ContainsVariable("listPlayerInRoom"))
                {
                    List<UserVariable> userVars = new List<UserVariable>();
                    userVars.Add(new SFSUserVariable("car_chosen", idxCar));
                    OverloadSFS.Instance.SFS.Send(new SetUserVariablesRequest(userVars));
                }
            }
            // Written only after the sibling search, which needs the old value; LoadSkinCarModel
            // and the stamina lookup below read the new one.
            CarListComp.selectedIdxCar = idxCar;
            InventoryUI.Instance.LoadChipData();

            selectBorder.SetActive(true);
            ButtonSkin.gameObject.SetActive(true);
            
            avatar.color = Color.white;
            transform.localScale = Vector3.one;
            // Restores the skin index remembered for this car, which LoadSkinCarModel may then
            // reset to 0.
            SkinListComp.selectedIdxSkin = CarListComp.listSkin[idxCar];
            LoadSkinCarModel(CarListComp.listSkin[CarListComp.selectedIdxCar]);
            ShowUnlockCarMenu();
            if (!ManualSingletonMono<GarageSceneController>.Instance.isOfflineMode)
            {
                long timestamp = Singleton<SGPlayersManager>.Instance.PlayerMe.CarChip.listCarTimeStamina[CarListComp.selectedIdxCar];
                int stamina = CarChipModel.GetMineStaminaByTime(timestamp, Singleton<SGPlayersManager>.Instance.PlayerMe.Property.Level);
                // Stamina on a 0 to 100 scale becomes a 0 to 1 fill. For example, 25 gives 0.25
                // and red, 50 gives yellow, and 80 gives 0.8, which is not below 0.8, so green.
                refInfoUI.fillStamina.fillAmount = stamina / 100.0f;
                if (refInfoUI.fillStamina.fillAmount < 0.3f)
                    refInfoUI.fillStamina.color = ColorUtils.ColorRegenRed;
                else if (refInfoUI.fillStamina.fillAmount < 0.8f)
                    refInfoUI.fillStamina.color = ColorUtils.ColorRegenYellow;
                else
                    refInfoUI.fillStamina.color = ColorUtils.ColorRegenGreen;
                bgFillStamina.color = refInfoUI.fillStamina.color;
            }
        }
    }

    public void OnClickedInfo()
    {
        refInfoUI.gameObject.SetActive(true);
    }

    /// <summary>
    /// set active menu unlock car
    /// </summary>
    public void ShowUnlockCarMenu()
    {
        // Switching off first means that, when the condition holds, the menu is freshly activated.
        // It shows only online, while the unlock-level label's parent is visible, and when the car
        // id's text is not found in StrCarID.
        refInfoUI.objUnlockCarMenu.SetActive(false);
        refInfoUI.objUnlockCarMenu.SetActive(
            !ManualSingletonMono<GarageSceneController>.Instance.isOfflineMode
            && lbLevelUnlock.transform.parent.gameObject.activeSelf
            && !Singleton<SGPlayersManager>.Instance.PlayerMe.StrCarID.Contains(idxCar.ToString())
        );
    }

    void AddListeners() { }

    void RemoveListeners() { }

    private void GetRandomSFX()
    {
        var vpath = SFXPath.GetVoicePathList(idxCar);
        if (vpath.Length > 0)
        {
            // The integer overload of Random.Range excludes the upper bound, so t is 0 or 1.
            int t = UnityEngine.Random.Range(0, 2);
            int idxPath = SFX_RANDOM[t];
            if (idxCar == 5)//cho rieng nhan vat hanzo
                idxPath = SFX_RANDOM_HANZO[t];
            // Entries of vpath are indices into SFXPath.Paths, and the clip is loaded from
            // Resources by that path.
            TapClip = Resources.Load<AudioClip>(SFXPath.Paths[vpath[idxPath]]);
        }
    }

    /// <summary>
    /// load skin equpied ingame
    /// </summary>
    public void LoadOwnedSkin()
    {
        // Fills listSkins.listOwnedSkin for this group, which LoadSkinCarModel checks right after
        // calling this.
        listSkins.groupSkinID = groupSkinID;
        listSkins.ParseOwnedSkinID(listSkins.groupSkinID);
    }

    /// <summary>
    /// show skin list
    /// </summary>
    public void ShowSkinList()
    {
        refInfoUI.carSkinNameBG.gameObject.SetActive(true);
        listSkins.groupSkinID = groupSkinID;
        listSkins.ShowSkinList();
        listSkins.SetCarModel(carModel);
        listSkins.CarItem = this;
    }

    /// <summary>
    /// The index is a position in this group's configSkins. Offline, or when that skin is not
    /// owned, the index falls back to 0, and the fallback is also written to prepareBattleUI and
    /// SkinListComp.selectedIdxSkin. A missing texture returns before the name, the skin panel and
    /// the play button are touched.
    /// </summary>
    public void LoadSkinCarModel(int index)
    {
        LoadOwnedSkin();
        if (configSkins == null)
            configSkins = SGConfigManager.configSkin.GetSkinsByGroup(groupSkinID);
        if (!ManualSingletonMono<GarageSceneController>.Instance.isOfflineMode)
        {
            if (listSkins.listOwnedSkin.Contains(configSkins[index].id))
            {
                prepareBattleUI.selectedSkinIndex = index;
            }
            else
            {
                prepareBattleUI.selectedSkinIndex = 0;
                index = 0;
                SkinListComp.selectedIdxSkin = 0;
            }
        }
        else
        {
            prepareBattleUI.selectedSkinIndex = 0;
            index = 0;
            SkinListComp.selectedIdxSkin = 0;
        }
        Texture texture = SpriteRepository.GetSkinTexture(configSkins[index].skinBody);
        if (texture == null)
            return;
        //load skin on Model
        var bodyMesh = carModel.transform.FindChild("Mesh");
        if (bodyMesh != null)
        {
            for (int i = 0; i < bodyMesh.transform.childCount; i++)
            {
                var obj = bodyMesh.transform.GetChild(i).gameObject;
                // Only children of Mesh whose names contain one of these substrings are
                // retextured. Reading .material gives each renderer its own material instance.
                if (obj.name.Contains("Wheel") || obj.name.Contains("body") || obj.name.Contains("gun_skin"))
                {
                    var renderSkin = obj.GetComponent<MeshRenderer>();
                    renderSkin.material.SetTexture("_MainTex", texture);
                }
            }
        }
        refInfoUI.lbCarName.text = configSkins[index].skinName;
        refInfoUI.carSkinNameBG.gameObject.SetActive(false);
        prepareBattleUI.LoadSkin(groupSkinID);
        // The play button starts enabled. Online and not renting, an unowned car then disables it
        // if the player's level is below levelUnlock or the purchase config is not owned. For
        // example, level 3 against a levelUnlock of 5 disables it.
        ManualSingletonMono<GarageSceneController>.Instance.ActiveButtonPlay(true);
        if (!ManualSingletonMono<GarageSceneController>.Instance.isOfflineMode && Singleton<SGPlayersManager>.Instance.PlayerMe != null)
        {
            if (!Singleton<SGPlayersManager>.Instance.PlayerMe.Property.IsRentCar)
            {
                var configCarPurchase = SGConfigManager.configPurchaseCar.GetConfigPurchaseCarByID(CarListComp.selectedIdxCar);
                if (!Singleton<SGPlayersManager>.Instance.PlayerMe.StrCarID.Contains(CarListComp.selectedIdxCar.ToString()))
                {
                    if (Singleton<SGPlayersManager>.Instance.PlayerMe.Property.Level < levelUnlock || !configCarPurchase.isOwned) ManualSingletonMono<GarageSceneController>.Instance.ActiveButtonPlay(false);
                    else ManualSingletonMono<GarageSceneController>.Instance.ActiveButtonPlay(true);
                }
            }
            else
            {
                // While renting, the expired-rent label shows only when the car is neither owned
                // by purchase config nor listed in StrCarID.
                var configCarPurchase = SGConfigManager.configPurchaseCar.GetConfigPurchaseCarByID(CarListComp.selectedIdxCar);
                if (!configCarPurchase.isOwned && !Singleton<SGPlayersManager>.Instance.PlayerMe.StrCarID.Contains(CarListComp.selectedIdxCar.ToString()))
                {
                    CountDownExpiredItemUI.instance.lbExpiredRentCar.gameObject.SetActive(true);
                }
                else
                    CountDownExpiredItemUI.instance.lbExpiredRentCar.gameObject.SetActive(false);
            }
        }
    }
}
