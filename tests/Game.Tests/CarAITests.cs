using System;
using UnityEngine;
using Xunit;

// The bots of the practice mode: CarAI drives an AIController car round the WayPoint track and
// after its target, and gates the special skill of its car.
[Collection("StandIn engine")]
public class CarAITests : IDisposable
{
    // A car's own AI class (like BigFootAI) sees what CarAI decides.
    class ProbeAI : CarAI
    {
        public int specialSkillTurns;
        public Transform Target { get { return target; } }
        public float Input(Vector3 destination, out float h, out float v) { return GetInput(destination, out h, out v); }
        protected override void UpdateAISpecialSkill() { base.UpdateAISpecialSkill(); specialSkillTurns++; }
    }

    public CarAITests()
    {
        StandIn.Reset();
        new GameObject("config").AddComponent<SGConfigManager>().LoadAllConfigLocal();
    }

    public void Dispose() { StandIn.Reset(); }

    static GameObject Track(params Vector3[] points)
    {
        var track = new GameObject("WayPoints") { tag = "WayPoint" };
        for (int i = 0; i < points.Length; i++)
        {
            var point = new GameObject("WayPoint" + i);
            point.transform.SetParent(track.transform);
            point.transform.position = points[i];
        }
        return track;
    }

    static T Car<T>(string name, Vector3 position) where T : Component
    {
        var car = StandIn.Root(name, typeof(AIController), typeof(T), typeof(CarProperties), typeof(CarEventHandler),
            typeof(RCCCarControllerV2), typeof(Rigidbody));
        car.tag = "Enemy";
        car.transform.position = position;
        return car.GetComponent<T>();
    }

    [Fact]
    public void BotFollowsTheTrackAndTurnsTowardsItsDestination()
    {
        Track(new Vector3(0, 0, 50), new Vector3(50, 0, 50), new Vector3(50, 0, 0));
        ProbeAI bot = Car<ProbeAI>("Bot", Vector3.zero);
        StandIn.RunFrames(3);

        // Far from waypoint 0 it stays the destination; within waypointRadius the next one is.
        Assert.Equal(0, bot.currentWaypoint);
        bot.transform.position = new Vector3(0, 0, 45);
        StandIn.RunFrames(2);
        Assert.Equal(1, bot.currentWaypoint);
        bot.transform.position = new Vector3(50, 0, 0);
        bot.currentWaypoint = 2;
        StandIn.RunFrames(2);
        Assert.Equal(0, bot.currentWaypoint);
        // The synced start waypoint runs 0..9 whatever the track: it wraps round the points.
        bot.transform.position = new Vector3(-100, 0, -100);
        bot.currentWaypoint = 7;
        StandIn.RunFrames(2);
        Assert.Equal(1, bot.currentWaypoint);

        // Facing +z: steering follows the angle off the nose, full lock from fullSteerAngle, and
        // full throttle on the way.
        bot.transform.position = Vector3.zero;
        float h, v;
        Assert.Equal(0f, bot.Input(new Vector3(0, 0, 40), out h, out v));
        Assert.Equal(0f, h);
        Assert.Equal(1f, v);
        bot.Input(new Vector3(10, 0, 40), out h, out v);
        Assert.InRange(h, 0.3f, 0.5f);
        bot.Input(new Vector3(-40, 0, 10), out h, out v);
        Assert.Equal(-1f, h);
        bot.Input(new Vector3(0, 0, -40), out h, out v);
        Assert.Equal(1f, Math.Abs(h));
        Assert.Equal(1f, v);
    }

    [Fact]
    public void BotChasesWhatHitItUntilItDiesOrLeavesTheRadar()
    {
        Track(new Vector3(0, 0, 50));
        ProbeAI bot = Car<ProbeAI>("Bot", Vector3.zero);
        AIController seen = Car<AIController>("Seen", new Vector3(30, 0, 30));
        AIController other = Car<AIController>("Other", new Vector3(-30, 0, 30));
        AIController shooter = Car<AIController>("Shooter", new Vector3(0, 0, -30));
        StandIn.RunFrames(3);

        // The radar gives a target only when there is none; a hit always takes over.
        bot.DetectedTarget(seen.transform, false);
        bot.DetectedTarget(other.transform, false);
        Assert.Same(seen.transform, bot.Target);
        bot.DetectedTarget(shooter.transform, true);
        Assert.Same(shooter.transform, bot.Target);
        bot.ExitTarget(seen.transform);
        Assert.Same(shooter.transform, bot.Target);

        // Near a target ahead the bot stops; one behind it keeps driving round to.
        float h, v;
        bot.Input(new Vector3(0, 0, 5), out h, out v);
        Assert.Equal(0f, v);
        bot.Input(new Vector3(0, 0, -5), out h, out v);
        Assert.Equal(1f, v);

        // A dead target is dropped; leaving the radar also ends the chase.
        shooter.GetCurrentHP = 0;
        StandIn.RunFrames(1);
        Assert.Null(bot.Target);
        bot.DetectedTarget(other.transform, false);
        bot.ExitTarget(other.transform);
        Assert.Null(bot.Target);
    }

    [Fact]
    public void SpecialSkillIsTriedOnlyWhileTheBotMayUseIt()
    {
        Track(new Vector3(0, 0, 50));
        ProbeAI bot = Car<ProbeAI>("Bot", Vector3.zero);
        AIController controller = bot.GetComponent<AIController>();
        StandIn.RunFrames(3);
        Assert.True(bot.specialSkillTurns > 0);

        foreach (Action<bool> gate in new Action<bool>[] {
            b => bot.canUseSpecialSkill = !b, b => controller.isDisableSkill = b, b => controller.isStunned = b })
        {
            gate(true);
            int turns = bot.specialSkillTurns;
            StandIn.RunFrames(3);
            Assert.Equal(turns, bot.specialSkillTurns);
            gate(false);
        }
    }
}
