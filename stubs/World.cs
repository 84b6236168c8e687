// Stand-in of the host game's world, chunks, buildings (prefabs) and entities that the mod calls.
// It is not the game: a flat world at height 0 that holds what it is given and answers from it.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// Keeps the world as plain lists. Entities sit in a DictionaryList keyed by the list's count at
/// the moment each is added, and players are picked out of it by type. Buildings live in the
/// decorator of the single chunk cluster, which GetPOIsAtXZ filters by how their boxes overlap in x
/// and z. SpawnEntityInWorld adds an entity and raises EnemyCount or AnimalCount according to its
/// class's enemy flag. The spawn-position search tries up to 100 random points at height 0 and
/// gives a zero vector and false when none fits or no player exists.
/// </summary>
public class WorldBase {
	public DictionaryList<int, Entity> Entities = new DictionaryList<int, Entity>();

	private GameRandom random = new GameRandom();

	public List<EntityPlayer> GetPlayers() {
		return Entities.list.OfType<EntityPlayer>().ToList();
	}

	public GameRandom GetGameRandom() {
		return random;
	}
}

public class World : WorldBase {
	public WorldBiomes Biomes = new WorldBiomes();

	public ulong worldTime;

	public bool isDaytime = true;

	public AIDirector aiDirector = new AIDirector();

	public List<ChunkCluster> ChunkClusters = new List<ChunkCluster> { new ChunkCluster() };

	public bool IsDaytime() {
		return isDaytime;
	}

	public List<Entity> GetEntitiesInBounds(Type _type, Bounds _bounds, List<Entity> _list) {
		foreach (Entity entity in Entities.list) {
			if (_type.IsInstanceOfType(entity) && _bounds.Contains(entity.position)) {
				_list.Add(entity);
			}
		}
		return _list;
	}

	// A random point of the area whose distance to the nearest player lies within [_minDistance, _maxDistance].
	public bool GetRandomSpawnPositionInAreaMinMaxToPlayers(Rect _area, int _minDistance, int _maxDistance, bool _unused, out Vector3 _position) {
		List<EntityPlayer> players = GetPlayers();
		for (int i = 0; i < 100 && players.Count > 0; i++) {
			_position = new Vector3(_area.x + GetGameRandom().RandomFloat * _area.width, 0f, _area.y + GetGameRandom().RandomFloat * _area.height);
			Vector3 point = _position;
			double nearest = players.Min(player => Math.Sqrt(Math.Pow(player.position.x - point.x, 2) + Math.Pow(player.position.z - point.z, 2)));
			if (nearest >= _minDistance && nearest <= _maxDistance) {
				return true;
			}
		}
		_position = new Vector3();
		return false;
	}

	public void GetPOIsAtXZ(int _xMin, int _xMax, int _zMin, int _zMax, List<PrefabInstance> _list) {
		_list.Clear();
		foreach (PrefabInstance prefabInstance in ChunkClusters[0].ChunkProvider.GetDynamicPrefabDecorator().GetDynamicPrefabs()) {
			Bounds bounds = prefabInstance.GetAABB();
			if (bounds.min.x <= _xMax && bounds.max.x >= _xMin && bounds.min.z <= _zMax && bounds.max.z >= _zMin) {
				_list.Add(prefabInstance);
			}
		}
	}

	public void SpawnEntityInWorld(Entity _entity) {
		Entities.Add(Entities.list.Count, _entity);
		EntityClass entityClass = EntityClass.list[_entity.entityClass];
		if (entityClass != null) {
			EnumGameStats stat = entityClass.bIsEnemyEntity ? EnumGameStats.EnemyCount : EnumGameStats.AnimalCount;
			GameStats.SetInt(stat, GameStats.GetInt(stat) + 1);
		}
	}

	public void DebugAddSpawnedEntity(Entity _entity) {
	}
}

public class AIDirector {
	public AIDirectorBloodMoonComponent BloodMoonComponent = new AIDirectorBloodMoonComponent();
}

public class AIDirectorBloodMoonComponent {
	public bool BloodMoonActive;
}

public class ChunkCluster {
	public ChunkProvider ChunkProvider = new ChunkProvider();
}

public class ChunkProvider {
	private DynamicPrefabDecorator decorator = new DynamicPrefabDecorator();

	public DynamicPrefabDecorator GetDynamicPrefabDecorator() {
		return decorator;
	}
}

public class DynamicPrefabDecorator {
	public List<PrefabInstance> prefabs = new List<PrefabInstance>();

	public List<PrefabInstance> GetDynamicPrefabs() {
		return prefabs;
	}
}

public class WorldBiomes {
	public DictionaryList<byte, BiomeDefinition> biomes = new DictionaryList<byte, BiomeDefinition>();

	public BiomeDefinition GetBiome(byte _id) {
		return biomes[_id];
	}
}

public class BiomeDefinition {
	public string m_sBiomeName;
}

public struct Vector3i {
	public int x, y, z;

	public Vector3i(int _x, int _y, int _z) {
		x = _x;
		y = _y;
		z = _z;
	}
}

// A chunk is 16 units wide and deep and 256 high; X, Y and Z count chunks.
public class Chunk {
	public int X, Y, Z;

	public long Key { get { return ((long)Z << 32) | (uint)X; } }

	public Vector3i GetWorldPos() {
		return new Vector3i(X * 16, Y * 16, Z * 16);
	}

	public Bounds GetAABB() {
		return new Bounds(new Vector3(X * 16 + 8, Y * 16 + 128, Z * 16 + 8), new Vector3(16, 256, 16));
	}
}

public class Prefab {
	public POITags Tags;
}

public class PrefabInstance {
	public Prefab prefab = new Prefab();

	public Bounds bounds;

	public Bounds GetAABB() {
		return bounds;
	}
}

public struct POITags {
	public static POITags none;

	public ulong mask;

	public POITags(ulong _mask) {
		mask = _mask;
	}

	public bool IsEmpty { get { return mask == 0; } }

	public bool Test_AnySet(POITags _other) {
		return (mask & _other.mask) != 0;
	}

	public static POITags operator |(POITags _a, POITags _b) {
		return new POITags(_a.mask | _b.mask);
	}
}

public enum EnumSpawnerSource { Unknown, Biome }

public class DamageResponse {
	public static DamageResponse New(bool _fatal) {
		return new DamageResponse();
	}
}

public class Entity {
	public int entityClass;

	public Vector3 position;

	public EnumSpawnerSource spawnerSource;

	public long spawnerSourceChunkKey;

	public string spawnerSourceGroupName;

	private bool isDead;

	public bool IsDead() {
		return isDead;
	}

	public void Kill(DamageResponse _damageResponse) {
		isDead = true;
	}

	public void SetSpawnerSource(EnumSpawnerSource _source, long _chunkKey, string _groupName) {
		spawnerSource = _source;
		spawnerSourceChunkKey = _chunkKey;
		spawnerSourceGroupName = _groupName;
	}

	public EnumSpawnerSource GetSpawnerSource() {
		return spawnerSource;
	}
}

public class EntityAlive : Entity {
	public bool Spawned;
}

public class EntityPlayer : EntityAlive {
	public int gameStage;
}

public static class EntityFactory {
	public static Entity CreateEntity(int _entityClass, Vector3 _position) {
		return new EntityAlive { entityClass = _entityClass, position = _position, Spawned = true };
	}
}
