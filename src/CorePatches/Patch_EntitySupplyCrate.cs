/*
 * Patches the supply crate's update so that crates named "sc_General" spawn a group of entities
 * around themselves when a player comes within 5 units, and so that emptied crates die. InitMod
 * applies every Harmony patch in the assembly at load. The prefix always returns true, so the
 * game's own update still runs after it. Spawning draws from the "airdrop" biome spawn list, picks
 * a group by the gamestage of nearby players, and caps the total per crate by the
 * MaxSpawnedZombies preference, counted in the crate's classMaxFood field.
 */
using HarmonyLib;
using System;
using System.Collections.Generic;
using UniLinq;
using System.Reflection;
using UnityEngine;

public class WMMZAirdropSpawnZeds
{
    //  Called right after the mod is fully loaded in order to modify the internals of the game.
    public class WMMZAirdropSpawnZeds_Init : IModApi
    {
        public void InitMod(Mod _modInstance)
        {
            Log.Out(" Loading Patch: " + GetType().ToString());
            // Stack traces are turned off for all Log and Warning messages in the application, not
            // only for this mod's.
            Application.SetStackTraceLogType(LogType.Log, StackTraceLogType.None);
            Application.SetStackTraceLogType(LogType.Warning, StackTraceLogType.None);
            var harmony = new Harmony(GetType().ToString());
            harmony.PatchAll(Assembly.GetExecutingAssembly());
        }
    }

    [HarmonyPatch(typeof(EntitySupplyCrate), "OnUpdateEntity")]
    class PatchEntitySupplyCrateOnUpdateEntity
    {
        private static bool Prefix(EntitySupplyCrate __instance)
        {
            // Once a touched container is empty, the crate is flagged dead with zero health and
            // left to the original update.
            if (__instance.lootContainer != null && __instance.lootContainer.bTouched && __instance.lootContainer.IsEmpty() && !__instance.bDead)
            {
                __instance.bDead = true;
                __instance.Health = 0;
                return true;
            }

            // Spawning only happens while the container is absent or untouched, so opening the
            // crate ends further waves.
            if (__instance.EntityName == "sc_General" && __instance.onGround && __instance.classMaxFood < GetMaxZombies()
                && (__instance.lootContainer == null || (__instance.lootContainer != null && !__instance.lootContainer.bTouched)))
            {
                float xz = 20f;
                // IsBloodMoon serves as a "wave active" marker here: it is set after a wave
                // starts, blocks new waves while any player stays within 20 units, and is cleared
                // once nobody is in range, so coming back triggers another wave.
                if (__instance.IsBloodMoon)
                {
                    EntityPlayer playerNearby = __instance.world.GetClosestPlayer(__instance, xz, false);
                    if (playerNearby == null)
                    {
                        __instance.IsBloodMoon = false;
                    }
                    else
                        return true;
                }
                EntityPlayer player = __instance.world.GetClosestPlayer(__instance, 5f, false);
                if (player == null)
                    return true;
                BiomeSpawnEntityGroupList biomeSpawnEntityGroupList = BiomeSpawningClass.list["airdrop"];
                if (biomeSpawnEntityGroupList == null)
                    return true;
                __instance.IsBloodMoon = true;

                int gamestageFromBounds = GetGamestageFromBounds(__instance.position.x, __instance.position.y, __instance.position.z, "Airdrop");
                int highest = 0;
                List<BiomeSpawnEntityGroupData> BiomeSpawnEntityGroupDatas = new List<BiomeSpawnEntityGroupData>();
                EDaytime eDaytime = (!__instance.world.IsDaytime()) ? EDaytime.Night : EDaytime.Day;
                // The list is read from its end. The first entry whose gamestage is no higher than
                // the party's sets highest, and following entries with that same gamestage are
                // collected if their daytime fits. The loop stops at another gamestage or a
                // "wildgameforest" or "Bandit" name. Example: gamestages [1,1,50,50,100] with
                // party 60 skip 100, collect both 50s, then stop at 1.
                foreach (var item in biomeSpawnEntityGroupList.list.AsEnumerable().Reverse())
                {
                    int _gameStage = WMMCore.BiomeSpawnGamestages[item.entityGroupRefName];
                    if (highest == 0 && !(_gameStage > gamestageFromBounds))
                        highest = _gameStage;
                    if (highest > 0)
                    {
                        if (!(_gameStage == highest && !item.entityGroupRefName.ToLower().Contains("wildgameforest")) || item.entityGroupRefName.Contains("Bandit"))
                        {
                            break;
                        }
                        else if (item.daytime == EDaytime.Any || item.daytime == eDaytime)
                            BiomeSpawnEntityGroupDatas.Add(item);
                    }
                }
                // Restoring the original order makes First return the earliest collected entry.
                BiomeSpawnEntityGroupDatas.Reverse();
                if (BiomeSpawnEntityGroupDatas.Count == 0)
                    return true;
                System.Random random = new System.Random();
                BiomeSpawnEntityGroupData BiomeSpawnEntityGroupData = BiomeSpawnEntityGroupDatas.First();
                List<SEntityClassAndProb> _SEntityClassAndProbs = EntityGroups.list[BiomeSpawnEntityGroupData.entityGroupRefName];

                System.Random random2 = new System.Random();

                for (int i = 0; i < BiomeSpawnEntityGroupData.maxCount; i++)
                {
                    Vector3 position = __instance.GetPosition();
                    // With xz at 20, Next(-10, 10) gives an offset from -10 to 9 blocks.
                    position.x += random.Next(-((int)xz / 2), (int)xz / 2);
                    position.z += random.Next(-((int)xz / 2), (int)xz / 2);
                    position.y = 0;
                    Vector3i blockPos = World.worldToBlockPos(position);
                    Chunk chunk = (Chunk)__instance.world.GetChunkFromWorldPos(blockPos);
                    // The spawn height is the terrain height at that column plus one.
                    blockPos.y = chunk.GetHeight(World.toBlockXZ((int)position.x), World.toBlockXZ((int)position.z)) + 1;
                    position.y = blockPos.y;

                    // The entity class is picked uniformly by index from the group.
                    Entity entity = EntityFactory.CreateEntity(_SEntityClassAndProbs[random2.Next(_SEntityClassAndProbs.Count)].entityClassId, position);
                    GameManager.Instance.World.SpawnEntityInWorld(entity);
                    entity.SetSpawnerSource(EnumSpawnerSource.Dynamic);
                    // The counter persists on the crate, so the cap holds across frames and waves.
                    __instance.classMaxFood++;
                    if (__instance.classMaxFood >= GetMaxZombies())
                        return true;
                }

            }

            return true;
        }
        public static int GetGamestageFromBounds(float x, float y, float z, string source, bool log = false)
        {
            // The box is 200 units wide, reaching 100 units each way from the crate.
            Bounds bounds = new Bounds(new Vector3(x, y, z), new Vector3(200f, 200f, 200f));
            List<Entity> players = GameManager.Instance.World.GetEntitiesInBounds(typeof(EntityPlayer), bounds, new List<Entity>());
            List<int> list = new List<int>();

            foreach (Entity item in players)
            {
                EntityPlayer entityPlayer = item as EntityPlayer;
                list.Add(entityPlayer.gameStage);
            }

            // Max keeps the result at 1 or more, even with no players in the box.
            return Mathf.Max(GameStageDefinition.CalcPartyLevel(list), 1);
        }

        private static int GetMaxZombies()
        {
            return GamePrefs.GetInt(EnumGamePrefs.MaxSpawnedZombies);
        }
    }
}
