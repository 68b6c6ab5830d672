/*
 * Maps each biome spawn group name to the number after its last "GS", e.g.
 * "ZombiesAirdropNightGS50" gives 50, and gives 0 when there is no "GS" or no number after it.
 */
using System.Collections.Generic;

public class WMMCore
{
    public static Dictionary<string, int> BiomeSpawnGamestages = new Dictionary<string, int>();

    /// <summary>
    /// As a static constructor this runs once, so groups added to BiomeSpawningClass.list
    /// afterwards are not seen.
    /// </summary>
    static WMMCore()
    {
        foreach (var biome in BiomeSpawningClass.list.Values)
        {
            foreach (var item in biome.list)
            {
                int index = item.entityGroupRefName.LastIndexOf("GS");
                BiomeSpawnGamestages[item.entityGroupRefName] = index >= 0 && int.TryParse(item.entityGroupRefName.Substring(index + 2), out int _gameStage) ? _gameStage : 0;
            }
        }
    }
}
