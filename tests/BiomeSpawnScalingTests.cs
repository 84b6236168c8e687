/*
 * Runs xUnit facts against the mod loaded into one static World. The static constructor sets the
 * caps, entity classes, groups and biomes, then calls InitMod. Each fact builds an area with the
 * Area helper, asks IsSpawnNeeded, and drives the patched SpawnUpdate through Spawn. Players,
 * buildings and spawned entities pile up in the shared world across facts, and the Area calls use
 * chunk numbers 20 apart. EnemyCount is the only stat put back before each fact.
 */
using System.Linq;
using HarmonyLib;
using UnityEngine;
using Xunit;

// The mod is loaded once for the whole run, as the host does; each test uses chunks of its own, because the
// mod caches building and spawn counts per chunk key.
public class BiomeSpawnScalingTests {
	private static readonly World world = new World();

	static BiomeSpawnScalingTests() {
		GameManager.Instance.World = world;
		GamePrefs.SetInt(EnumGamePrefs.MaxSpawnedZombies, 60);
		GamePrefs.SetInt(EnumGamePrefs.MaxSpawnedAnimals, 60);
		// With a multiplier of 1, each nearby building adds at most one spawn to a group, and the
		// expected counts below assume that.
		WMMOptions.GameOptions.CityZombieMultiplier = 1;
		EntityClass.list.Add(1, new EntityClass { bIsEnemyEntity = true });
		EntityClass.list.Add(2, new EntityClass { bIsEnemyEntity = true });
		EntityClass.list.Add(3, new EntityClass());
		EntityGroups.list["Zombies-1"] = EntityGroups.list["Tagged-1"] = EntityGroups.list["Tagged-20"] = EntityGroups.list["Rural-1"] = new() { 1 };
		EntityGroups.list["Zombies-20"] = EntityGroups.list["Zombies-50"] = new() { 2 };
		EntityGroups.list["WildGameForest"] = new() { 3 };
		// Every spawn list is in place before the first IsSpawnNeeded, which parses their stages once.
		Biome(1, "forest", Group("Zombies-1"), Group("Zombies-20"), Group("Zombies-50"), Group("WildGameForest"));
		Biome(2, "plains", Group("Zombies-1"), Group("Zombies-20"));
		Biome(3, "town", Group("Tagged-1", new POITags(1)), Group("Rural-1", _noTags: new POITags(1)));
		Biome(4, "barren", Group("Nothing-1"));
		Biome(6, "village", Group("Rural-1", _noTags: new POITags(1)), Group("Tagged-20", new POITags(1)));
		world.Biomes.biomes.Add(5, new BiomeDefinition { m_sBiomeName = "no_spawn_list" });
		new WMMBiomeSpawnScaling.WMMBiomeSpawnScaling_Init().InitMod(new Mod());
	}

	/// <summary>
	/// xUnit makes a new instance for every fact, so this resets EnemyCount to 0 before each one,
	/// whatever the previous fact left.
	/// </summary>
	public BiomeSpawnScalingTests() {
		GameStats.SetInt(EnumGameStats.EnemyCount, 0);
	}

	[Fact]
	public void InitModPatchesEachHostSpawnMethodOnce() {
		// Assert.Single fails if a second InitMod had added another prefix, and the owner must be
		// the Harmony id built from the init type's name.
		foreach (var method in new[] { AccessTools.Method(typeof(ChunkAreaBiomeSpawnData), "IsSpawnNeeded"), AccessTools.Method(typeof(SpawnManagerBiomes), "SpawnUpdate") }) {
			Assert.Equal(typeof(WMMBiomeSpawnScaling.WMMBiomeSpawnScaling_Init).ToString(), Assert.Single(Harmony.GetPatchInfo(method).Prefixes).owner);
		}
	}

	[Fact]
	public void SpawnIsNeededOnlyInAKnownBiomeWithASpawnListBelowNineTenthsOfTheEnemyCap() {
		// Biome 1 is forest with a spawn list, so the first area needs spawns. Biome 9 was never
		// registered, and biome 5 has no spawn list, so those two do not. 54 is nine tenths of the
		// cap of 60, so it no longer counts as below.
		Assert.True(Area(20, 1).IsSpawnNeeded(world.Biomes, world.worldTime));
		Assert.False(Area(40, 9).IsSpawnNeeded(world.Biomes, world.worldTime));
		Assert.False(Area(60, 5).IsSpawnNeeded(world.Biomes, world.worldTime));
		GameStats.SetInt(EnumGameStats.EnemyCount, 54);
		Assert.False(Area(80, 1).IsSpawnNeeded(world.Biomes, world.worldTime));
	}

	[Fact]
	public void SpawnUpdateSpawnsThePartysTierGroupIntoTheArea() {
		// The player has the default gamestage 30, so forest's tiers 1, 20 and 50 resolve to 20,
		// whose only class is 2. The group key gains "_Any" because daytime defaults to Any.
		var area = Area(100, 2);
		Assert.True(area.IsSpawnNeeded(world.Biomes, world.worldTime));
		Spawn(area);
		var entity = (EntityAlive)world.Entities.list.Last();
		Assert.Equal(2, entity.entityClass);
		Assert.InRange(entity.position.x, area.area.x, area.area.x + 80);
		Assert.InRange(entity.position.z, area.area.y, area.area.y + 80);
		Assert.Equal((EnumSpawnerSource.Biome, area.chunk.Key, "Zombies-20_Any"), (entity.GetSpawnerSource(), entity.spawnerSourceChunkKey, entity.spawnerSourceGroupName));
		Assert.Equal(1, area.GetEntitiesSpawned("Zombies-20_Any"));
	}

	[Fact]
	public void SpawnCountGrowsWithBuildingsUpToThePopulationShareOncePerChunk() {
		// The same chunk key -1 is reused on purpose. 2 plus 3 buildings gives 5, and the second
		// call with 9 buildings is expected to still give the 5 already stored for that key.
		Assert.Equal(2 + 3, WMMBiomeSpawnScaling.GetPOISpawnCount(2, 3, -1, "Zombies-1"));
		Assert.Equal(2 + 3, WMMBiomeSpawnScaling.GetPOISpawnCount(2, 9, -1, "Zombies-1"));
		Assert.Equal(60 / 6, WMMBiomeSpawnScaling.GetPOISpawnCount(2, 30, -2, "Zombies-1"));
		// The wildlife group is expected to stay at its base count of 2 despite 30 buildings.
		Assert.Equal(2, WMMBiomeSpawnScaling.GetPOISpawnCount(2, 30, -3, "WildGameForest_Any"));
		GameStats.SetInt(EnumGameStats.EnemyCount, 30);
		Assert.Equal(60 / 6 / 2, WMMBiomeSpawnScaling.GetPOISpawnCount(2, 30, -4, "Zombies-1"));
	}

	[Fact]
	public void TierIsTheHighestStageAtOrBelowThePartyLevelAndKeepsWildlife() {
		var area = Area(120, 1, 20);
		// Its result is ignored. The call makes sure the stages have been parsed whatever order
		// xUnit runs the facts in.
		area.IsSpawnNeeded(world.Biomes, world.worldTime);
		var groups = WMMBiomeSpawnScaling.GetBiomeSpawnEntityGroupData(BiomeSpawningClass.list["forest"].list, area.chunk, out int partyLevel);
		Assert.Equal(20, partyLevel);
		Assert.Equal(new[] { "Zombies-20", "WildGameForest" }, groups.Select(group => group.entityGroupRefName));
	}

	[Fact]
	public void BuildingsCountForAChunkWhenTheyTouchItsBoundsGrownBy75() {
		var chunk = new Chunk { X = -200 };
		// The chunk spans x -3200 to -3184. This building's near edge (-3154) lies 30 past the
		// chunk, and the next one's lies 100 past, so only this one is expected.
		var near = Building(new Vector3(-3200 + 16 + 30 + 6, 5, 8));
		Building(new Vector3(-3200 + 16 + 100 + 6, 5, 8));
		Assert.Equal(new[] { near }, WMMBiomeSpawnScaling.GetAllPrefabFromWorldPosInside(chunk));
	}

	[Fact]
	public void PartyIsThePlayersWithin100EachWayAndNeverBelowStage1() {
		// The party centre is x -5000. The first player is 90 away and the second 110 away, so
		// only gamestage 40 counts. At -9000 nobody is near, and the result is still 1.
		Player(new Vector3(-5000 + 90, 0, 0), 40);
		Player(new Vector3(-5000 - 110, 0, 0), 70);
		Assert.Equal(40, WMMBiomeSpawnScaling.GetGamestageFromBounds(-5000, 0, 0, "party"));
		Assert.Equal(1, WMMBiomeSpawnScaling.GetGamestageFromBounds(-9000, 0, 0, "nobody"));
	}

	[Fact]
	public void NoEnemySpawnsDuringABloodMoonOrAtTheEnemyCap() {
		var area = Area(140, 2);
		Assert.True(area.IsSpawnNeeded(world.Biomes, world.worldTime));
		world.aiDirector.BloodMoonComponent.BloodMoonActive = true;
		Spawn(area);
		// The flag is cleared before the asserts, so the shared world stays normal for other facts
		// even if an assertion fails.
		world.aiDirector.BloodMoonComponent.BloodMoonActive = false;
		Assert.Equal(0, area.GetEntitiesSpawned("Zombies-20_Any"));
		// 60 equals MaxSpawnedZombies, the enemy cap.
		GameStats.SetInt(EnumGameStats.EnemyCount, 60);
		Spawn(area);
		Assert.Equal(0, area.GetEntitiesSpawned("Zombies-20_Any"));
	}

	[Fact]
	public void TaggedGroupsSpawnOnlyBesideBuildingsWithTheTagAndExcludedTagsKeepGroupsOut() {
		var town = Area(160, 3);
		// The tagged building sits inside the town area (chunk 160 starts at x 2560). The country
		// area at chunk 180 has no building nearby.
		Building(new Vector3(160 * 16 + 40, 5, 40), new POITags(1));
		var country = Area(180, 3);
		Assert.True(town.IsSpawnNeeded(world.Biomes, world.worldTime) && country.IsSpawnNeeded(world.Biomes, world.worldTime));
		Spawn(town);
		Spawn(country);
		Assert.Equal((1, 0), (town.GetEntitiesSpawned("Tagged-1_Any"), town.GetEntitiesSpawned("Rural-1_Any")));
		Assert.Equal((0, 1), (country.GetEntitiesSpawned("Tagged-1_Any"), country.GetEntitiesSpawned("Rural-1_Any")));
		// The party's tier changes the filtered groups; the tag rules follow the groups, not their old places.
		var village = Area(220, 6, 1);
		Building(new Vector3(220 * 16 + 40, 5, 40), new POITags(1));
		village.IsSpawnNeeded(world.Biomes, world.worldTime);
		Spawn(village);
		// The village's player is the last EntityPlayer added, because the spawned entities are
		// EntityAlive and not players.
		world.GetPlayers().Last().gameStage = 20;
		Spawn(village);
		Assert.Equal((0, 1), (village.GetEntitiesSpawned("Rural-1_Any"), village.GetEntitiesSpawned("Tagged-20_Any")));
	}

	[Fact]
	public void AGroupThatYieldsNoClassWaitsOutARespawnDelayInsteadOfSpawning() {
		var area = Area(200, 4);
		// "Nothing-1" has no entry in EntityGroups, so GetRandomFromGroup yields 0. The delay
		// becomes the current time plus 1000.
		Assert.True(area.IsSpawnNeeded(world.Biomes, world.worldTime));
		ulong start = world.worldTime, delay = ChunkAreaBiomeSpawnData.RespawnDelayWorldTime;
		Spawn(area);
		Assert.Equal(start + delay, area.GetRespawnDelayWorldTime("Nothing-1_Any"));
		// One tick before the delay ends, the record is left alone. At the exact end time the
		// group is tried again and a new delay starts from there.
		world.worldTime = start + delay - 1;
		Spawn(area);
		Assert.Equal(start + delay, area.GetRespawnDelayWorldTime("Nothing-1_Any"));
		world.worldTime = start + delay;
		Spawn(area);
		Assert.Equal(start + 2 * delay, area.GetRespawnDelayWorldTime("Nothing-1_Any"));
		Assert.Equal(0, area.GetEntitiesSpawned("Nothing-1_Any"));
	}

	/// <summary>
	/// Every group allows 2 spawns. The default tags have mask 0, which IsEmpty reports as empty.
	/// </summary>
	private static BiomeSpawnEntityGroupData Group(string _name, POITags _tags = default, POITags _noTags = default) {
		return new BiomeSpawnEntityGroupData { entityGroupRefName = _name, maxCount = 2, POITags = _tags, noPOITags = _noTags };
	}

	/// <summary>
	/// Both DictionaryList.Add calls throw on a repeated id or name, so each biome can be
	/// registered only once.
	/// </summary>
	private static void Biome(byte _id, string _name, params BiomeSpawnEntityGroupData[] _groups) {
		world.Biomes.biomes.Add(_id, new BiomeDefinition { m_sBiomeName = _name });
		BiomeSpawningClass.list.Add(_name, new BiomeSpawnEntityGroupList { list = _groups.ToList() });
	}

	private static void Player(Vector3 _position, int _gamestage) {
		// The id is the current entity count, which stays unique because entities are never
		// removed.
		world.Entities.Add(world.Entities.list.Count, new EntityPlayer { position = _position, gameStage = _gamestage, Spawned = true });
	}

	private static PrefabInstance Building(Vector3 _center, POITags _tags = default) {
		// Each building is 12 wide and deep and 10 high around its centre. It goes into the
		// decorator that GetPOIsAtXZ reads.
		var building = new PrefabInstance { prefab = new Prefab { Tags = _tags }, bounds = new Bounds(_center, new Vector3(12, 10, 12)) };
		world.ChunkClusters[0].ChunkProvider.GetDynamicPrefabDecorator().prefabs.Add(building);
		return building;
	}

	// The 80 by 80 spawn area of chunk (_chunkX, 0, 0), with a spawned player of the given gamestage at its centre.
	private static ChunkAreaBiomeSpawnData Area(int _chunkX, byte _biomeId, int _gamestage = 30) {
		// The player stands at the centre of the 80 by 80 area, 40 in from its x and z edges.
		Player(new Vector3(_chunkX * 16 + 40, 0, 40), _gamestage);
		return new ChunkAreaBiomeSpawnData(new Chunk { X = _chunkX }, _biomeId, new Rect(_chunkX * 16, 0, 80, 80));
	}

	private static void Spawn(ChunkAreaBiomeSpawnData _area) {
		// A new manager is built for every call, so its lastClassId and scratch lists never carry
		// over between spawns.
		new SpawnManagerBiomes(world).SpawnUpdate("biome", true, _area);
	}
}
