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
        // The registered component list is what the loaded prefab carries, so Resources.Load gives
        // an object with a MachineProjectile on it.
        StandIn.Assets["Prefabs/Projectiles/MachineBullet"] = new[] { typeof(MachineProjectile) };
        var template = Resources.Load<GameObject>("Prefabs/Projectiles/MachineBullet").GetComponent<MachineProjectile>();
        // A half-second lifetime lets the test see the shot live after 0.3 s and returned after
        // 0.6 s in total.
        template.timeDestroy = 0.5f;
        StandIn.Root("Music", typeof(CustomMusicController));
        var car = StandIn.Root("Car", typeof(CarProperties));
        var gunObject = new GameObject("MachineGun");
        // Kept inactive until projectileName and bullet are set, so the gun's startup callbacks
        // run only at SetActive(true), with both fields in place.
        gunObject.SetActive(false);
        gunObject.transform.SetParent(car.transform);
        var gun = gunObject.AddComponent<MachineGun>();
        gun.projectileName = "MachineBullet";
        gun.bullet = template;
        gunObject.SetActive(true);
        gun.OwnerId = 7;
        // One frame before firing, so the components' start-of-frame setup has run.
        StandIn.Step();

        Assert.True(gun.Fire(Vector3.zero, Quaternion.identity, null));
        var pool = PoolManager.Pools[DefinedPoolName.PROJECTILES];
        // Only one shot has been fired, so the group's first child is that shot.
        var shot = pool.group.GetChild(0).GetComponent<MachineProjectile>();
        Assert.True(pool.IsSpawned(shot.transform));
        Assert.True(shot.gameObject.activeInHierarchy);
        Assert.Equal(7u, shot.OwnerId);

        // At 0.3 s the shot is still within its 0.5 s lifetime; at 0.6 s it is past it and
        // despawned.
        StandIn.RunSeconds(0.3f);
        Assert.True(pool.IsSpawned(shot.transform));
        StandIn.RunSeconds(0.3f);
        Assert.False(pool.IsSpawned(shot.transform));
        Assert.False(shot.gameObject.activeSelf);

        // The second shot reuses the despawned instance rather than making a new one, so the group
        // still holds a single child.
        Assert.True(gun.Fire(Vector3.zero, Quaternion.identity, null));
        Assert.True(pool.IsSpawned(shot.transform));
        Assert.True(shot.gameObject.activeInHierarchy);
        Assert.Equal(1, pool.group.childCount);
    }

    [Fact]
    public void TwoGunsSharingABulletTemplateKeepEachShotsEffectWithItsOwnShooter()
    {
        StandIn.Assets["Prefabs/Projectiles/MachineBullet"] = new[] { typeof(MachineProjectile) };
        var template = Resources.Load<GameObject>("Prefabs/Projectiles/MachineBullet").GetComponent<MachineProjectile>();
        // The effect sits on the template that both guns share, yet shot 0 (fired by owner 7) and
        // shot 1 (owner 8) must each carry their own shooter's id.
        template.statusEffect.Add(ScriptableObject.CreateInstance<SlowEffect>());
        StandIn.Root("Music", typeof(CustomMusicController));
        MachineGun Gun(uint owner)
        {
            var gunObject = new GameObject("MachineGun");
            gunObject.SetActive(false);
            gunObject.transform.SetParent(StandIn.Root("Car" + owner, typeof(CarProperties)).transform);
            var gun = gunObject.AddComponent<MachineGun>();
            gun.projectileName = "MachineBullet";
            gun.bullet = template;
            gunObject.SetActive(true);
            gun.OwnerId = owner;
            return gun;
        }
        MachineGun first = Gun(7), second = Gun(8);
        StandIn.Step();

        Assert.True(first.Fire(Vector3.zero, Quaternion.identity, null));
        Assert.True(second.Fire(Vector3.zero, Quaternion.identity, null));
        var group = PoolManager.Pools[DefinedPoolName.PROJECTILES].group;
        Assert.Equal(7u, group.GetChild(0).GetComponent<MachineProjectile>().statusEffect[0].ownerID);
        Assert.Equal(8u, group.GetChild(1).GetComponent<MachineProjectile>().statusEffect[0].ownerID);
    }

    [Fact]
    public void TheTeslaSkillsShotCarriesTheDamageAndLifetimeItWasGiven()
    {
        StandIn.Assets["Prefabs/Projectiles/TeslaBullet"] = new[] { typeof(TeslaProjectile), typeof(Rigidbody) };
        StandIn.Assets["Ability/StatusEffect/StunTesla"] = new[] { typeof(StunEffect) };
        StandIn.Root("Music", typeof(CustomMusicController));
        var skillObject = new GameObject("TeslaSpecialGun");
        skillObject.transform.SetParent(StandIn.Root("Car", typeof(CarProperties)).transform);
        var skill = skillObject.AddComponent<TeslaSpecialGun>();
        skill.projectileName = "TeslaBullet";
        // The skill's own template, apart from the prefab the pool makes its shots from.
        skill.bullet = UnityEngine.Object.Instantiate(Resources.Load<GameObject>("Prefabs/Projectiles/TeslaBullet")).GetComponent<TeslaProjectile>();
        // The values given here, 100 kinetic, 80 explosive and a 3 s lifetime, must reach the
        // pooled shot, not only the skill's own template.
        skill.InitSpecialSkill(new SpecialSkillProperties { maxStack = 1, kineticDamage = 100, explosiveDamage = 80, timeDestroy = 3 });
        StandIn.Step();
        skill.OnUpdate();

        Assert.True(skill.OnUse(Vector3.zero, Quaternion.identity, null));
        var shot = PoolManager.Pools[DefinedPoolName.PROJECTILES].group.GetChild(0).GetComponent<TeslaProjectile>();
        Assert.Equal(100, shot.kineticDamage);
        Assert.Equal(80, shot.explosiveDamage);
        Assert.Equal(3f, shot.timeDestroy);
    }
}
