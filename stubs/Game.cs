// Stand-in for the 7 Days to Die game and Unity: only what the mod calls.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace UnityEngine
{
    public enum LogType { Log, Warning }

    public enum StackTraceLogType { None }

    public static class Application
    {
        public static Dictionary<LogType, StackTraceLogType> stackTraceLogTypes = new();
        public static void SetStackTraceLogType(LogType _logType, StackTraceLogType _type) => stackTraceLogTypes[_logType] = _type;
    }

    public struct Vector3
    {
        public float x, y, z;
        public Vector3(float _x, float _y, float _z) => (x, y, z) = (_x, _y, _z);
    }

    public struct Bounds
    {
        public Vector3 center, size;
        public Bounds(Vector3 _center, Vector3 _size) => (center, size) = (_center, _size);

        public bool Contains(Vector3 _pos) => Math.Abs(_pos.x - center.x) * 2 <= size.x && Math.Abs(_pos.y - center.y) * 2 <= size.y && Math.Abs(_pos.z - center.z) * 2 <= size.z;
    }

    public static class Mathf
    {
        public static int Max(int _a, int _b) => Math.Max(_a, _b);
    }
}

namespace UniLinq
{
    public static class Enumerable
    {
        public static IEnumerable<T> AsEnumerable<T>(this IEnumerable<T> _source) => _source;
        public static IEnumerable<T> Reverse<T>(this IEnumerable<T> _source) => System.Linq.Enumerable.Reverse(_source);
        public static T First<T>(this IEnumerable<T> _source) => System.Linq.Enumerable.First(_source);
    }
}

public interface IModApi
{
    void InitMod(Mod _modInstance);
}

public class Mod
{
}

public static class Log
{
    public static void Out(string _s) => Console.WriteLine(_s);
}

public enum EDaytime { Any, Day, Night }

public enum EnumSpawnerSource { Unknown, Dynamic }

public enum EnumGamePrefs { MaxSpawnedZombies }

public static class GamePrefs
{
    public static Dictionary<EnumGamePrefs, int> ints = new();
    public static int GetInt(EnumGamePrefs _eProperty) => ints[_eProperty];
}

public class Entity
{
    public Vector3 position;
    public World world;
    public bool onGround, bDead;
    public int entityClass;
    public EnumSpawnerSource spawnerSource;
    public Vector3 GetPosition() => position;
    public void SetSpawnerSource(EnumSpawnerSource _spawnerSource) => spawnerSource = _spawnerSource;

    public virtual void OnUpdateEntity()
    {
    }
}

public class EntityAlive : Entity
{
    public string EntityName;
    public int Health = 100, classMaxFood;
    public bool IsBloodMoon;
}

public class EntityPlayer : EntityAlive
{
    public int gameStage;
}

public class EntitySupplyCrate : EntityAlive
{
    public TileEntityLootContainer lootContainer;
    public override void OnUpdateEntity() => base.OnUpdateEntity();
}

public class TileEntityLootContainer
{
    public bool bTouched;
    public List<string> items = new();
    public bool IsEmpty() => items.Count == 0;
}

public class World
{
    public List<Entity> Entities = new();
    public Chunk chunk = new();
    public int hour;

    public void SpawnEntityInWorld(Entity _entity)
    {
        _entity.world = this;
        Entities.Add(_entity);
    }

    public EntityPlayer GetClosestPlayer(Entity _entity, float _distMax, bool _isDead)
    {
        EntityPlayer closest = null;
        foreach (Entity entity in Entities)
        {
            Vector3 a = entity.position, b = _entity.position;
            float dist = System.Numerics.Vector3.Distance(new(a.x, a.y, a.z), new(b.x, b.y, b.z));
            if (entity is EntityPlayer player && !player.bDead && dist <= _distMax)
                (closest, _distMax) = (player, dist);
        }
        return closest;
    }

    public List<Entity> GetEntitiesInBounds(Type _class, Bounds _bb, List<Entity> _list)
    {
        foreach (Entity entity in Entities)
        {
            if (_class.IsInstanceOfType(entity) && _bb.Contains(entity.position))
                _list.Add(entity);
        }
        return _list;
    }

    public bool IsDaytime() => hour >= 4 && hour < 22;
    /// <summary>
    /// Every position gives the one chunk in this stub, unlike the game, which returns the chunk
    /// holding that block position.
    /// </summary>
    public Chunk GetChunkFromWorldPos(Vector3i _blockPos) => chunk;
    public static Vector3i worldToBlockPos(Vector3 _pos) => new Vector3i { x = (int)Math.Floor(_pos.x), y = (int)Math.Floor(_pos.y), z = (int)Math.Floor(_pos.z) };
    public static int toBlockXZ(int _x) => _x & 15;
}

public class Chunk
{
    public int height;
    /// <summary>
    /// Every column reports the same height in this stub, whereas a game chunk returns the terrain
    /// height at the given x and z.
    /// </summary>
    public int GetHeight(int _x, int _z) => height;
}

public struct Vector3i
{
    public int x, y, z;
}

public class GameManager
{
    public static GameManager Instance = new();
    public World World = new();
}

public static class EntityFactory
{
    public static Entity CreateEntity(int _entityClass, Vector3 _pos) => new EntityAlive { entityClass = _entityClass, position = _pos };
}

public static class GameStageDefinition
{
    public static int CalcPartyLevel(List<int> _gameStages) => _gameStages.DefaultIfEmpty().Max();
}

public class DictionarySave<TKey, TValue> : Dictionary<TKey, TValue>
{
    public new TValue this[TKey _key] => this.GetValueOrDefault(_key);
}

public static class BiomeSpawningClass
{
    public static DictionarySave<string, BiomeSpawnEntityGroupList> list = new();
}

public class BiomeSpawnEntityGroupList
{
    public List<BiomeSpawnEntityGroupData> list = new();
}

public class BiomeSpawnEntityGroupData
{
    public string entityGroupRefName;
    public int maxCount;
    public EDaytime daytime;
}

public static class EntityGroups
{
    public static Dictionary<string, List<SEntityClassAndProb>> list = new();
}

public struct SEntityClassAndProb
{
    public int entityClassId;
}
