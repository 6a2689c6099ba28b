/*
 * Checks that a chip's kind (body, weapon or special) chooses three things: the icon on a chip
 * card, the list its id is sent in when equipping, and the section and rarity icon in the player
 * detail. Each test resets the engine and loads the chip tables before it runs, and resets again
 * after. Cards and lists are built on objects that are turned off and are never turned on; each
 * assertion reads only what a setter or a call has written.
 */
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// One chip kind, three names (TypeChip; ChipType in the chip list, ChipEquipType in the player
// detail): body 1, weapon 2, special 3, as in the type column of the chip tables.
[Collection("StandIn engine")]
public class ChipTypeTests : IDisposable
{
    public ChipTypeTests()
    {
        // Reset before loading, so objects and statics left by an earlier test in the collection
        // do not carry into this one.
        StandIn.Reset();
        new GameObject("config").AddComponent<SGConfigManager>().LoadAllConfigLocal();
    }

    public void Dispose() { StandIn.Reset(); }

    /// <summary>
    /// Four sprites per kind, "Icons/&lt;kind&gt;0" to "Icons/&lt;kind&gt;3", indexed by rarity.
    /// The chips used here are common 1, rare 2 or epic 3, so slot 0 is never expected.
    /// </summary>
    static Sprite[] Icons(string kind)
    {
        return Enumerable.Range(0, 4).Select(rarity => Resources.Load<Sprite>("Icons/" + kind + rarity)).ToArray();
    }

    /// <summary>
    /// The component is added after the object is turned off, and the tests never turn it on.
    /// </summary>
    static T Inactive<T>(string name) where T : Component
    {
        var go = new GameObject(name);
        go.SetActive(false);
        return go.AddComponent<T>();
    }

    /// <summary>
    /// ChipUI reads its icons through ListChip, so a card needs this list before it can show its
    /// kind.
    /// </summary>
    static ChipListUI ChipList()
    {
        ChipListUI list = Inactive<ChipListUI>("ChipList");
        list.BodyChipIcons = Icons("body");
        list.WeaponChipIcons = Icons("weapon");
        list.SpecialChipIcons = Icons("special");
        return list;
    }

    [Fact]
    public void ChipCardsTakeTheIconOfTheirKindAndRarity()
    {
        ChipListUI list = ChipList();

        // Armor Plate: body, common; Gun Tuner: weapon, common; Blast Core: special, rare;
        // Heavy Plate: body, epic.
        var expected = new[] {
            Tuple.Create(100001, list.BodyChipIcons[1]), Tuple.Create(100002, list.WeaponChipIcons[1]),
            Tuple.Create(200001, list.SpecialChipIcons[2]), Tuple.Create(300002, list.BodyChipIcons[3]) };
        // ListChip is set before ChipData, and the sprite is checked straight after ChipData with
        // no frame run. The icon is therefore expected to be chosen in that assignment, from the
        // list already attached.
        foreach (var chip in expected)
        {
            ChipUI card = Inactive<ChipUI>("Chip" + chip.Item1);
            card.ListChip = list;
            card.ChipData = new ConfigChipRecord().GetChipRecordByID(chip.Item1);
            Assert.Same(chip.Item2, card.ImgChipIcon.sprite);
        }
    }

    [Fact]
    public void ApplySendsTheEquippedChipsInOneListPerKind()
    {
        // Logs in as player1 on a fresh game server: the login scene builds OverloadSFS, the
        // connect callback sends the login, and three frames let both complete before a request is
        // sent.
        SmartFoxStandIn.GameServer server = SmartFoxStandIn.GameServer.Reset();
        StandIn.SceneBuilder = scene => StandIn.Root("OverloadSFS", typeof(OverloadSFS));
        StandIn.LoadFirstScene(SceneName.Login);
        OverloadSFS sfs = OverloadSFS.Instance;
        sfs.host = "localhost";
        sfs.port = server.Port;
        sfs.OnConnectionListener = ok => SFSUtils.Login("player1", string.Empty, sfs.zone);
        sfs.Connect();
        StandIn.RunFrames(3);

        ChipListUI list = ChipList();
        foreach (int id in new[] { 100001, 100002, 200001, 300002 })
        {
            ChipUI card = Inactive<ChipUI>("Chip" + id);
            card.ListChip = list;
            card.ChipData = new ConfigChipRecord().GetChipRecordByID(id);
            // Body chips 100001 (common) and 300002 (epic) both go into the body list, in this
            // order.
            list.ListEquippedChip.Add(card);
        }
        list.SaveCarChipToList();
        list.OnClickedActionButton("Apply");
        // Two frames let the EQUIP_CHIP request reach the server before its body is read.
        StandIn.RunFrames(2);

        // Car, then the body, weapon and special chip ids.
        var body = server.Received.Last(r => r.RequestType == (int)RALNEREX.SFS2X.Network.SGSFRequestType.EQUIP_CHIP).Body;
        // ids(i) reads the body's i-th array as ints. Array 0 holds the car, so only arrays 1 to 3
        // are checked.
        Func<int, int[]> ids = i => Enumerable.Range(0, body.GetSFSArray(i).Size()).Select(j => body.GetSFSArray(i).GetInt(j)).ToArray();
        Assert.Equal(new[] { 100001, 300002 }, ids(1));
        Assert.Equal(new[] { 100002 }, ids(2));
        Assert.Equal(new[] { 200001 }, ids(3));
    }

    [Fact]
    public void PlayerDetailSortsChipsByKindWithTheirRarityIcon()
    {
        UserDetailInfo detail = Inactive<UserDetailInfo>("UserDetailInfo");
        // Each of these four images gets its own sprite, so Assert.Same can tell which image a
        // chip's icon came from.
        Image[] icons = { detail.imgBodyCommon, detail.imgBodyEpic, detail.imgWeaponCommon, detail.imgSpecificRare };
        for (int i = 0; i < icons.Length; i++)
            icons[i].sprite = Resources.Load<Sprite>("Icons/detail" + i);

        // Each entry is an id and a number joined by ':', and entries are separated by ';'. Epic
        // 300002 must take the body epic image, and rare 200001 the special rare one.
        detail.SetCarChipsInfo("100001:1;100002:2;200001:1;300002:3");

        Func<GameObject, string[]> names = content => Enumerable.Range(0, content.transform.childCount)
            .Select(i => content.transform.GetChild(i).GetComponent<ChipInfoComp>().lbChipName.text).ToArray();
        Func<GameObject, int, Sprite> icon = (content, i) => content.transform.GetChild(i).GetComponent<ChipInfoComp>().iconChip.sprite;
        Assert.Equal(new[] { "Armor Plate", "Heavy Plate" }, names(detail.bodyChipContent));
        Assert.Equal(new[] { "Gun Tuner" }, names(detail.weaponChipContent));
        Assert.Equal(new[] { "Blast Core" }, names(detail.specialChipContent));
        Assert.Same(icons[0].sprite, icon(detail.bodyChipContent, 0));
        Assert.Same(icons[1].sprite, icon(detail.bodyChipContent, 1));
        Assert.Same(icons[2].sprite, icon(detail.weaponChipContent, 0));
        Assert.Same(icons[3].sprite, icon(detail.specialChipContent, 0));
    }
}
