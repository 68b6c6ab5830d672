/*
 * Runs the mod against the stubbed game and checks mod loading, removal of a looted crate, which
 * spawn group a player's gamestage and the hour select, and the limits on a wave. Each test
 * rebuilds the shared statics through Game.LandCrate.
 */
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

public class ModTests
{
    static StringWriter log = new();

    static ModTests()
    {
        // Output is captured before LoadMod so that the patch-loading message can be read back.
        Console.SetOut(log);
        Game.LoadMod();
    }

    /// <summary>
    /// The crate and player keep the default Unknown source, so only entities marked Dynamic count
    /// as spawned.
    /// </summary>
    static Entity[] Spawned(EntitySupplyCrate crate) => crate.world.Entities.Where(e => e.spawnerSource == EnumSpawnerSource.Dynamic).ToArray();

    [Fact]
    public void InitModLoadsThePatch()
    {
        Assert.StartsWith(" Loading Patch: WMMZAirdropSpawnZeds", log.ToString());
        Assert.Equal(2, Application.stackTraceLogTypes.Count);
    }

    [Fact]
    public void LootedCrateDies()
    {
        var crate = Game.LandCrate(1, 12);
        crate.lootContainer.bTouched = true;
        // A touched crate that still holds items is neither killed nor spawns a wave.
        crate.OnUpdateEntity();
        Assert.False(crate.bDead);
        Assert.Empty(Spawned(crate));
        crate.lootContainer.items.Clear();
        crate.OnUpdateEntity();
        Assert.True(crate.bDead);
        Assert.Equal(0, crate.Health);
    }

    /// <summary>
    /// Gamestage 10 picks the GS1 group; 60 at hour 12 picks the Day GS50 group; 60 at hour 23,
    /// outside the stub's daytime of 4 to 21, picks the Night one. Each spawns its group's maxCount
    /// of 20 + group.
    /// </summary>
    [Theory]
    [InlineData(10, 12, 0)]
    [InlineData(60, 12, 1)]
    [InlineData(60, 23, 2)]
    public void PlayerBringsAWave(int gameStage, int hour, int group)
    {
        var crate = Game.LandCrate(gameStage, hour);
        crate.OnUpdateEntity();
        Assert.Equal(20 + group, Spawned(crate).Length);
        Assert.Contains(Spawned(crate), e => e.entityClass % 2 > 0);
        foreach (Entity entity in Spawned(crate))
        {
            Assert.Equal(group, entity.entityClass / 2);
            // 41 is the chunk height of 40 set by LandCrate plus one, and x + z near 200 keeps
            // spawns around the crate at (100, 100).
            Assert.Equal(41, entity.position.y);
            Assert.InRange(entity.position.x + entity.position.z, 180, 220);
        }
    }

    [Fact]
    public void WaveRules()
    {
        var crate = Game.LandCrate(1, 12);
        GamePrefs.ints[EnumGamePrefs.MaxSpawnedZombies] = 25;
        int[] counts = { 20, 20, 20, 20, 25, 25, 25 };
        for (int i = 0; i < 7; i++)
        {
            // The player starts 3 units from the crate, then moves 15 and 30 away and back; the
            // counts expect one wave of 20 until the player has been at 130, after which a return
            // lifts the total only to the limit of 25 set above.
            crate.world.Entities[1].position.x = new[] { 103, 115, 103, 130, 103, 130, 103 }[i];
            crate.OnUpdateEntity();
            Assert.Equal(counts[i], Spawned(crate).Length);
        }
        crate = Game.LandCrate(1, 12);
        // Without the GS1 group a gamestage 1 player has no group to draw from, and with the biome
        // list cleared there is none at all, so nothing spawns.
        BiomeSpawningClass.list["airdrop"].list.RemoveAt(0);
        crate.OnUpdateEntity();
        Assert.Empty(Spawned(crate));
        crate = Game.LandCrate(1, 12);
        BiomeSpawningClass.list.Clear();
        crate.OnUpdateEntity();
        Assert.Empty(Spawned(crate));
    }
}
