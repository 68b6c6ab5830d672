/*
 * Runs the mod outside the game: LoadMod initialises it, LandCrate rebuilds the shared game
 * statics into a small scene, and Main updates the crate once fresh and once after emptying it,
 * printing what each update leaves. Each LandCrate call replaces the spawn tables, the
 * MaxSpawnedZombies pref and GameManager.Instance.World, so it must come before any crate update.
 */
using System;
using UnityEngine;

public static class Game
{
    public static void LoadMod()
    {
        // Each type in WMMCore's assembly that IModApi is assignable from is created with its
        // parameterless constructor and given a new Mod.
        foreach (Type type in typeof(WMMCore).Assembly.GetTypes())
        {
            if (typeof(IModApi).IsAssignableFrom(type))
                ((IModApi)Activator.CreateInstance(type)).InitMod(new Mod());
        }
    }

    public static EntitySupplyCrate LandCrate(int gameStage, int hour)
    {
        string[] groups = { "ZombiesAirdropGS1", "ZombiesAirdropGS50", "ZombiesAirdropNightGS50" };
        GamePrefs.ints[EnumGamePrefs.MaxSpawnedZombies] = 64;
        BiomeSpawningClass.list.Clear();
        BiomeSpawningClass.list.Add("airdrop", new());
        // Group i gets maxCount 20 + i, daytime Any, Day or Night in that order, and entity
        // classes 2i and 2i + 1.
        for (int i = 0; i < 3; i++)
        {
            BiomeSpawningClass.list["airdrop"].list.Add(new() { entityGroupRefName = groups[i], maxCount = 20 + i, daytime = (EDaytime)i });
            EntityGroups.list[groups[i]] = new() { new() { entityClassId = 2 * i }, new() { entityClassId = 2 * i + 1 } };
        }
        World world = GameManager.Instance.World = new() { hour = hour, chunk = { height = 40 } };
        EntitySupplyCrate crate = new() { EntityName = "sc_General", onGround = true, position = new Vector3(100, 45, 100), lootContainer = new() { items = { "resourceCloth" } } };
        world.SpawnEntityInWorld(crate);
        // The crate is Entities[0] and the player Entities[1], three units along x from it.
        world.SpawnEntityInWorld(new EntityPlayer { gameStage = gameStage, position = new Vector3(103, 45, 100) });
        return crate;
    }

    static void Main(string[] args)
    {
        LoadMod();
        var crate = LandCrate(args.Length > 0 ? int.Parse(args[0]) : 1, args.Length > 1 ? int.Parse(args[1]) : 12);
        crate.OnUpdateEntity();
        // Entries from index 2 are those added after the crate and player; GetRange throws if
        // classMaxFood is more than are there.
        foreach (Entity entity in crate.world.Entities.GetRange(2, crate.classMaxFood))
            Console.WriteLine($"zombie{entity.entityClass} {entity.position.x} {entity.position.y} {entity.position.z}");
        crate.lootContainer.bTouched = true;
        crate.lootContainer.items.Clear();
        crate.OnUpdateEntity();
        Console.WriteLine("Looted crate dead: " + crate.bDead + ", health: " + crate.Health);
    }
}
