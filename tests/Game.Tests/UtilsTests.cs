using System;
using UnityEngine;
using Xunit;

[Collection("StandIn engine")]
public class UtilsTests : IDisposable
{
    public UtilsTests() { StandIn.Reset(); }
    public void Dispose() { StandIn.Reset(); }

    static long Now() => DateTimeOffset.UtcNow.ToUnixTimeMilliseconds();

    [Fact]
    public void ServerTimestampsGiveTheTimeLeftAndSpans()
    {
        // Stamina and chip timers: a full-stamina time 25 minutes ahead is 25 minutes away.
        TimeSpan left = Utils.GetTimeSpanFromNowByMilsec(Now() + 25 * 60 * 1000);
        Assert.InRange(left.TotalMinutes, 24.9, 25.0);
        Assert.Equal(24, left.Minutes);
        // The refill writes 1000000000000 (September 2001): long past, so nothing is left.
        Assert.True(Utils.GetTimeSpanFromNowByMilsec(1000000000000).TotalSeconds < 0);

        // The ranking countdown: start 1000 and expiry 61000 are 60 s apart; the epoch is UTC.
        Assert.Equal(60, (Utils.ConvertMilsecToDateTime(61000) - Utils.ConvertMilsecToDateTime(1000)).TotalSeconds);
        Assert.Equal(new DateTime(2001, 9, 9, 1, 46, 40, DateTimeKind.Utc), Utils.ConvertMilsecToDateTime(1000000000000));
    }

    [Fact]
    public void ConfigNamesMapToEnumMembersOrTheDefault()
    {
        Assert.Equal(ChipAttribute.MaxHP, Utils.ToEnum("MaxHP", ChipAttribute.None));
        Assert.Equal(ChipAttribute.AddHomingDmg, Utils.ToEnum<ChipAttribute>("AddHomingDmg", ChipAttribute.None));
        foreach (var name in new[] { "maxhp", "Unknown", "5", "", null })
            Assert.Equal(ChipAttribute.None, Utils.ToEnum(name, ChipAttribute.None));
    }

    [Fact]
    public void ObjectsAreMadeUnderTheirParentAndCleared()
    {
        StandIn.Assets["Prefabs/Effects/Power_Up"] = new[] { typeof(UIDepth) };
        var container = new GameObject("particlesContainer");
        container.transform.position = new Vector3(5, 0, 0);

        GameObject fx = SGGameObjectUtils.LoadGameObject(container.transform, "Prefabs/Effects/Power_Up");
        Assert.Same(container.transform, fx.transform.parent);
        Assert.NotNull(fx.GetComponent<UIDepth>());
        Assert.Equal(new Vector3(5, 0, 0), fx.transform.position);
        Assert.Null(SGGameObjectUtils.LoadGameObject("Prefabs/Effects/Power_Up").transform.parent);

        // A template kept inactive in the scene gives inactive items under the content, in order.
        var template = new GameObject("itemPrefab");
        template.transform.localScale = new Vector3(2, 2, 2);
        template.SetActive(false);
        var content = new GameObject("content");
        GameObject first = SGGameObjectUtils.LoadGameObject(content.transform, template);
        GameObject second = SGGameObjectUtils.LoadGameObject(content.transform, template);
        Assert.False(first.activeSelf);
        Assert.Equal(new Vector3(2, 2, 2), second.transform.localScale);
        Assert.Equal(1, second.transform.GetSiblingIndex());

        // Cleared at once, destroyed at the end of the frame; the new item is the only child.
        SGGameObjectUtils.ClearAllChild(content);
        GameObject third = SGGameObjectUtils.LoadGameObject(content.transform, template);
        Assert.Equal(1, content.transform.childCount);
        Assert.Same(third.transform, content.transform.GetChild(0));
        StandIn.Step();
        Assert.True(first == null && second == null);
        Assert.True(third != null && template != null);
    }
}
