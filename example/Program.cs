// Plays the host game's part: builds a small world on the stand-in, loads the mod as the game does and runs
// biome spawn ticks on one chunk. Arguments: <player gamestage> <buildings near the chunk> [enemies already alive]
using System;
using System.Linq;
using UnityEngine;

if (args.Length < 2) {
	Console.WriteLine("usage: <player gamestage> <buildings near the chunk> [enemies already alive]");
	return 1;
}
int gamestage = int.Parse(args[0]), buildings = int.Parse(args[1]);
GamePrefs.SetInt(EnumGamePrefs.MaxSpawnedZombies, 60);
GamePrefs.SetInt(EnumGamePrefs.MaxSpawnedAnimals, 20);
GameStats.SetInt(EnumGameStats.EnemyCount, args.Length > 2 ? int.Parse(args[2]) : 0);

// One biome whose enemy groups cover four gamestage tiers (the stage after the first hyphen), and forest wildlife.
World world = GameManager.Instance.World = new World();
world.Biomes.biomes.Add(1, new BiomeDefinition { m_sBiomeName = "pine_forest" });
var spawnList = new BiomeSpawnEntityGroupList();
string[] groups = { "ZombiesForest-1", "ZombiesForest-25", "ZombiesForest-50", "ZombiesForest-100", "WildGameForest" };
for (int i = 0; i < groups.Length; i++) {
	int classId = i + 1;
	EntityClass.list.Add(classId, new EntityClass { bIsEnemyEntity = classId < groups.Length });
	EntityGroups.list[groups[i]] = new() { classId };
	spawnList.list.Add(new BiomeSpawnEntityGroupData { entityGroupRefName = groups[i], maxCount = 2 });
}
BiomeSpawningClass.list.Add("pine_forest", spawnList);

// One chunk with its 80 by 80 spawn area, the player near its centre, and the buildings beside the chunk.
var chunk = new Chunk { X = 10, Z = 10 };
var area = new ChunkAreaBiomeSpawnData(chunk, 1, new Rect(160, 160, 80, 80));
world.Entities.Add(0, new EntityPlayer { gameStage = gamestage, position = new Vector3(200, 0, 200), Spawned = true });
for (int i = 0; i < buildings; i++) {
	world.ChunkClusters[0].ChunkProvider.GetDynamicPrefabDecorator().prefabs.Add(new PrefabInstance { bounds = new Bounds(new Vector3(150 + i * 20, 5, 195), new Vector3(12, 10, 12)) });
}

new WMMBiomeSpawnScaling.WMMBiomeSpawnScaling_Init().InitMod(new Mod());
var spawnManager = new SpawnManagerBiomes(world);
for (int tick = 1; tick <= 40; tick++, world.worldTime += 100) {
	int before = world.Entities.list.Count;
	bool needed = area.IsSpawnNeeded(world.Biomes, world.worldTime);
	if (needed) {
		spawnManager.SpawnUpdate("biome", true, area);
	}
	string spawned = world.Entities.list.Count > before ? $"spawned class {world.Entities.list[^1].entityClass} from {world.Entities.list[^1].spawnerSourceGroupName}" : "nothing spawned";
	Console.WriteLine($"tick {tick}: spawn needed {needed}, {spawned}");
}
foreach (var group in world.Entities.list.Skip(1).GroupBy(entity => entity.spawnerSourceGroupName)) {
	Console.WriteLine($"{group.Key}: {group.Count()} spawned");
}
Console.WriteLine($"EnemyCount: {GameStats.GetInt(EnumGameStats.EnemyCount)}");
return 0;
