// Stand-in of the host game's biome spawning: spawn lists, entity classes and groups, the per-area spawn
// record and the spawn manager. It is not the game. IsSpawnNeeded and SpawnUpdate are only the targets of
// the mod's Harmony prefixes, which replace them; their own bodies never say yes or spawn.
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using UnityEngine;

public enum EDaytime { Any, Day, Night }

public class BiomeSpawnEntityGroupData {
	public string entityGroupRefName;

	public EDaytime daytime;

	public int maxCount;

	public POITags POITags;

	public POITags noPOITags;

	public float spawnDeadChance;
}

public class BiomeSpawnEntityGroupList {
	public List<BiomeSpawnEntityGroupData> list = new List<BiomeSpawnEntityGroupData>();
}

public static class BiomeSpawningClass {
	public static DictionaryList<string, BiomeSpawnEntityGroupList> list = new DictionaryList<string, BiomeSpawnEntityGroupList>();
}

public class EntityClass {
	public static DictionaryList<int, EntityClass> list = new DictionaryList<int, EntityClass>();

	public bool bIsEnemyEntity;
}

public static class EntityGroups {
	// Group name to the entity class ids it spawns.
	public static Dictionary<string, List<int>> list = new Dictionary<string, List<int>>();

	public static bool IsEnemyGroup(string _groupName) {
		List<int> classIds;
		return list.TryGetValue(_groupName, out classIds) && classIds.Exists(id => EntityClass.list[id] != null && EntityClass.list[id].bIsEnemyEntity);
	}

	// A random class id of the group, also kept in _lastClassId; 0 for an empty or unknown group.
	public static int GetRandomFromGroup(string _groupName, ref int _lastClassId, GameRandom _random) {
		List<int> classIds;
		if (!list.TryGetValue(_groupName, out classIds) || classIds.Count == 0) {
			return 0;
		}
		_lastClassId = classIds[(_random ?? GameManager.Instance.World.GetGameRandom()).RandomRange(classIds.Count)];
		return _lastClassId;
	}
}

public static class EntitySpawner {
	public static int ModifySpawnCountByGameDifficulty(int _count) {
		return _count;
	}
}

public class ChunkAreaBiomeSpawnData {
	// World time a group waits after it yielded no entity.
	public const ulong RespawnDelayWorldTime = 1000;

	private class CountsAndTime {
		public int count;

		public ulong delayWorldTime;
	}

	public Chunk chunk;

	public byte biomeId;

	public Rect area;

	public bool checkedPOITags;

	public POITags poiTags;

	public int groupsEnabledFlags;

	private Dictionary<string, CountsAndTime> entitesSpawned = new Dictionary<string, CountsAndTime>();

	public ChunkAreaBiomeSpawnData(Chunk _chunk, byte _biomeId, Rect _area) {
		chunk = _chunk;
		biomeId = _biomeId;
		area = _area;
	}

	[MethodImpl(MethodImplOptions.NoInlining)]
	public bool IsSpawnNeeded(WorldBiomes _worldBiomes, ulong _worldTime) {
		return false;
	}

	public int GetEntitiesSpawned(string _groupKey) {
		CountsAndTime record;
		return entitesSpawned.TryGetValue(_groupKey, out record) ? record.count : 0;
	}

	public ulong GetRespawnDelayWorldTime(string _groupKey) {
		CountsAndTime record;
		return entitesSpawned.TryGetValue(_groupKey, out record) ? record.delayWorldTime : 0UL;
	}

	public void IncEntitiesSpawned(string _groupKey) {
		Record(_groupKey).count++;
	}

	public void SetRespawnDelay(string _groupKey, ulong _worldTime, WorldBiomes _worldBiomes) {
		Record(_groupKey).delayWorldTime = _worldTime + RespawnDelayWorldTime;
	}

	public void ClearRespawn(string _groupKey) {
		entitesSpawned.Remove(_groupKey);
	}

	private CountsAndTime Record(string _groupKey) {
		CountsAndTime record;
		if (!entitesSpawned.TryGetValue(_groupKey, out record)) {
			record = entitesSpawned[_groupKey] = new CountsAndTime();
		}
		return record;
	}
}

public class SpawnManagerBiomes {
	private World world;

	private List<PrefabInstance> spawnPIs = new List<PrefabInstance>();

	private List<Entity> spawnNearList = new List<Entity>();

	private int lastClassId;

	public SpawnManagerBiomes(World _world) {
		world = _world;
	}

	[MethodImpl(MethodImplOptions.NoInlining)]
	public void SpawnUpdate(string _spawnerName, bool _isSpawnEnemy, ChunkAreaBiomeSpawnData _chunkBiomeSpawnData) {
	}
}
