using System;
using PathologicalGames;
using UnityEngine;
using Xunit;

// A car's gun takes its shots from the Projectiles pool (PoolManager), and a shot goes back to the pool at
// the end of its lifetime, to be fired again.
[Collection("StandIn engine")]
public class ProjectilePoolTests : IDisposable
{
    public ProjectilePoolTests() { StandIn.Reset(); }

    public void Dispose() { StandIn.Reset(); }

    [Fact]
    public void MachineGunShotComesFromThePoolAndGoesBackAfterItsLifetime()
    {
        StandIn.Assets["Prefabs/Projectiles/MachineBullet"] = new[] { typeof(MachineProjectile) };
        var template = Resources.Load<GameObject>("Prefabs/Projectiles/MachineBullet").GetComponent<MachineProjectile>();
        // With a lifetime of 0.5 s the shot is still out at 0.3 s and back in the pool by 0.6 s.
        template.timeDestroy = 0.5f;
        StandIn.Root("Music", typeof(CustomMusicController));
        var car = StandIn.Root("Car", typeof(CarProperties));
        var gunObject = new GameObject("MachineGun");
        // The object stays inactive until the gun's fields are set. Unity runs Awake and OnEnable
        // only on activation, so they already see projectileName and bullet.
        gunObject.SetActive(false);
        gunObject.transform.SetParent(car.transform);
        var gun = gunObject.AddComponent<MachineGun>();
        gun.projectileName = "MachineBullet";
        gun.bullet = template;
        gunObject.SetActive(true);
        gun.OwnerId = 7;
        // One frame lets the components start before the first shot.
        StandIn.Step();

        Assert.True(gun.Fire(Vector3.zero, Quaternion.identity, null));
        var pool = PoolManager.Pools[DefinedPoolName.PROJECTILES];
        // The pool group's first child is the instance the shot came from.
        var shot = pool.group.GetChild(0).GetComponent<MachineProjectile>();
        Assert.True(pool.IsSpawned(shot.transform));
        Assert.True(shot.gameObject.activeInHierarchy);
        Assert.Equal(7u, shot.OwnerId);

        StandIn.RunSeconds(0.3f);
        Assert.True(pool.IsSpawned(shot.transform));
        StandIn.RunSeconds(0.3f);
        Assert.False(pool.IsSpawned(shot.transform));
        Assert.False(shot.gameObject.activeSelf);

        Assert.True(gun.Fire(Vector3.zero, Quaternion.identity, null));
        Assert.True(pool.IsSpawned(shot.transform));
        Assert.True(shot.gameObject.activeInHierarchy);
        // The second shot reuses that same instance, so the pool still holds a single child.
        Assert.Equal(1, pool.group.childCount);
    }
}
