/*
 * Replaces the game's biome spawn check and biome spawn step with Harmony prefixes that always
 * return false, so the original methods never run. The check logs enemy totals once a minute and
 * refuses spawns once enemies reach 90% of the limit. It then compares each group's spawned count
 * with a limit scaled by nearby points of interest. The spawn step uses the same
 * gamestage-filtered group list and scaled limit to pick a group and create an entity. Both
 * patches share static per-chunk caches keyed by chunk key, and the check must see a chunk before
 * the spawn step does, since the spawn step indexes ChunkPOIs directly.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using HarmonyLib;
using Platform;
using UnityApplication = UnityEngine.Application;
using LogType = UnityEngine.LogType;
using UnityEngine;

public class WMMBiomeSpawnScaling {

	/// <summary>
	/// Set once LoadBiomeGamestages has filled the gamestage map; nothing shown resets it.
	/// </summary>
	private static bool GamestagesParsed = false;

	/// <summary>
	/// Remembers the minute of the last status log, so the log fires at most once per minute.
	/// </summary>
	private static int LastLoggedMinute = 0;

	/// <summary>
	/// Chunk key mapped to the number of dynamic prefabs overlapping that chunk's expanded bounds;
	/// filled once per chunk by the spawn check.
	/// </summary>
	static private Dictionary<long, UInt64> ChunkPOIs = new Dictionary<long, UInt64>();

	/// <summary>
	/// Chunk key mapped to the first scaled limit computed for it; later lookups for that chunk
	/// return this value whatever group, maxCount or enemy count is passed.
	/// </summary>
	private static Dictionary<long, int> ChunkZombieCount = new Dictionary<long, int>();

	public class WMMBiomeSpawnScaling_Init : IModApi {
		/// <summary>
		/// Turns off stack traces for plain and warning log messages, then applies every Harmony
		/// patch class in this assembly.
		/// </summary>
		public void InitMod(Mod _modInstance) {
			Log.Out(" Loading Patch: " + GetType().ToString());
			UnityApplication.SetStackTraceLogType(LogType.Log, StackTraceLogType.None);
			UnityApplication.SetStackTraceLogType(LogType.Warning, StackTraceLogType.None);
			Harmony harmony = new Harmony(GetType().ToString());
			harmony.PatchAll(Assembly.GetExecutingAssembly());
		}
	}

	//This patch is necessary to spawn hordes at the right spawn point. In Vanilla, the max count for some hordes is an INT and therefor most the time much lower than the required scaled amount.
	[HarmonyPatch(typeof(ChunkAreaBiomeSpawnData))]
	[HarmonyPatch("IsSpawnNeeded")]
	[HarmonyPatch(new System.Type[] { typeof(WorldBiomes), typeof(UInt64) })]
	public class PatchChunkAreaBiomeSpawnDataIsSpawnNeeded {
		private static bool Prefix(
		ChunkAreaBiomeSpawnData __instance,
		ref bool __result,
		ref WorldBiomes _worldBiomes,
		ref UInt64 _worldTime) {


			// Logs only during second zero of a minute not yet logged; if no call lands in that
			// second, that minute is skipped.
			if ((System.DateTime.Now.Second == 0) && (WMMBiomeSpawnScaling.LastLoggedMinute != System.DateTime.Now.Minute)) {
				WMMBiomeSpawnScaling.LastLoggedMinute = System.DateTime.Now.Minute;
				int biomeEnemyCount = 0;
				for (int i = GameManager.Instance.World.Entities.list.Count - 1; i >= 0; i--) {
					Entity entity = GameManager.Instance.World.Entities.list[i];
					if (entity.IsDead()) {
						continue;
					}

					EntityAlive entityAlive = null;
					if (entity is EntityAlive) {
						entityAlive = (EntityAlive)entity;
					}

					// Counts only living entities spawned by biomes whose class is flagged as an
					// enemy, for comparison with the game's own EnemyCount stat.
					if (!entity.IsDead() && entityAlive != null && entityAlive.GetSpawnerSource() == EnumSpawnerSource.Biome) {
						if (EntityClass.list[entity.entityClass] != null) {
							if (EntityClass.list[entity.entityClass].bIsEnemyEntity) {
								biomeEnemyCount++;
							}
						}
					}
				}

				Log.Out("Number of enemies in game is " + GameStats.GetInt(EnumGameStats.EnemyCount) + " out of a maximum " + WMMBiomeSpawnScaling.GetMaxZombies() + ". Biome enemy count = " + biomeEnemyCount);
			}
			// Must run before GetBiomeSpawnEntityGroupData, which indexes the gamestage map by
			// group name.
			WMMBiomeSpawnScaling.LoadBiomeGamestages();

			BiomeDefinition biome = _worldBiomes.GetBiome(__instance.biomeId);
			if (biome == null) {
				__result = false;
				return false;
			}


			BiomeSpawnEntityGroupList biomeSpawnEntityGroupList = BiomeSpawningClass.list[biome.m_sBiomeName];
			if (biomeSpawnEntityGroupList == null) {
				__result = false;
				return false;
			}

			// The int count is compared with a double threshold; with a limit of 64 the threshold
			// is 57.6, so 58 enemies blocks spawning.
			if (GameStats.GetInt(EnumGameStats.EnemyCount) >= WMMBiomeSpawnScaling.GetMaxZombies() * 0.9) {
				__result = false;
				return false;
			}

			if (WMMBiomeSpawnScaling.ChunkPOIs == null) WMMBiomeSpawnScaling.ChunkPOIs = new Dictionary<long, UInt64>();
			// The count is cached on first sight of the chunk and reused later even if prefabs
			// change.
			if (!WMMBiomeSpawnScaling.ChunkPOIs.Keys.Contains(__instance.chunk.Key)) {
				var dynamicPrefabInChunk = WMMBiomeSpawnScaling.GetAllPrefabFromWorldPosInside(__instance.chunk);
				WMMBiomeSpawnScaling.ChunkPOIs.Add(__instance.chunk.Key, (UInt64)dynamicPrefabInChunk.Count());
			}

			int gamestage;
			List<BiomeSpawnEntityGroupData> biomeSpawnEntityGroupDataList = WMMBiomeSpawnScaling.GetBiomeSpawnEntityGroupData(biomeSpawnEntityGroupList.list, __instance.chunk, out gamestage);

			// The private entitesSpawned dictionary is read by reflection; each value is expected
			// to expose count and delayWorldTime fields.
			FieldInfo entitesSpawned = AccessTools.Field(typeof(ChunkAreaBiomeSpawnData), "entitesSpawned");

			IDictionary groups = entitesSpawned.GetValue(__instance) as IDictionary;

			if (groups != null) {
				for (int i = 0; i < biomeSpawnEntityGroupDataList.Count; i++) {
					// Same key format as groupKey in the spawn step, so both patches read the same
					// counters.
					string text = biomeSpawnEntityGroupDataList[i].entityGroupRefName + "_" + EnumUtils.ToStringCached<EDaytime>(biomeSpawnEntityGroupDataList[i].daytime);
					bool flag = false;
					object obj = groups[text];
					// A group with no entry has spawned nothing yet and so needs spawning.
					if (obj == null) {
						flag = true;
					} else {
						// The as casts give null when a field is missing or of another type, and a
						// null value skips that test.
						int? count = obj.GetType().GetField("count").GetValue(obj) as int?;
						UInt64? delayWorldTime = obj.GetType().GetField("delayWorldTime").GetValue(obj) as UInt64?;
						// A group needs spawning if its count is under the scaled limit or a
						// pending respawn delay (not zero) has passed.
						if ((count != null && count < WMMBiomeSpawnScaling.GetPOISpawnCount(biomeSpawnEntityGroupDataList[i].maxCount, WMMBiomeSpawnScaling.ChunkPOIs[__instance.chunk.Key], __instance.chunk.Key, text)) || (delayWorldTime != null && delayWorldTime != 0 && delayWorldTime <= _worldTime)) {
							flag = true;
						}
					}
					if (flag) {
						var daytime = !GameManager.Instance.World.IsDaytime() ? EDaytime.Night : EDaytime.Day;
						// The first group needing spawns whose daytime is Any or matches the
						// current time answers true.
						if (biomeSpawnEntityGroupDataList[i].daytime == EDaytime.Any || biomeSpawnEntityGroupDataList[i].daytime == daytime) {
							__result = true;
							return false;
						}
					}
				}
			}
			__result = false;
			return false;
		}
	}


	//Didn't know how to do it with patch. It is IEnumerable when finished and I wasn't able to add a postfix on finish
	[HarmonyPatch(typeof(SpawnManagerBiomes))]
	[HarmonyPatch("SpawnUpdate")]
	[HarmonyPatch(new Type[] { typeof(string), typeof(bool), typeof(ChunkAreaBiomeSpawnData) })]
	public class PatchSpawnManagerBiomesSpawnUpdate {
		// Harmony fills the triple-underscore parameters with private fields of
		// SpawnManagerBiomes; returning false skips the original SpawnUpdate entirely.
		private static bool Prefix(
			SpawnManagerBiomes __instance,
			ref string _spawnerName,
			ref bool _isSpawnEnemy,
			ref ChunkAreaBiomeSpawnData _chunkBiomeSpawnData,
			ref World ___world,
			ref List<PrefabInstance> ___spawnPIs,
			ref List<Entity> ___spawnNearList,
			ref int ___lastClassId) {


			if (_chunkBiomeSpawnData != null) {
				if (_isSpawnEnemy) {
					// Enemy spawning stops at the full MaxSpawnedZombies limit or during a blood
					// moon, while animals may still spawn below their own limit.
					if (GameStats.GetInt(EnumGameStats.EnemyCount) >= GamePrefs.GetInt(EnumGamePrefs.MaxSpawnedZombies)) {
						_isSpawnEnemy = false;
					} else if (___world.aiDirector.BloodMoonComponent.BloodMoonActive) {
						_isSpawnEnemy = false;
					}
				}

				if (_isSpawnEnemy || GameStats.GetInt(EnumGameStats.AnimalCount) < GamePrefs.GetInt(EnumGamePrefs.MaxSpawnedAnimals)) {
					bool playerNearby = false;
					List<EntityPlayer> players = ___world.GetPlayers();
					for (int j = 0; j < players.Count; j++) {
						EntityPlayer entityPlayer = players[j];
						// A player counts as nearby when an 80 by 80 square centred on their X and
						// Z position overlaps the chunk's spawn area.
						if (entityPlayer.Spawned && new Rect(entityPlayer.position.x - 40f, entityPlayer.position.z - 40f, 80f, 80f).Overlaps(_chunkBiomeSpawnData.area)) {
							playerNearby = true;
							break;
						}
					}
					if (playerNearby) {
						// Enemies get a 28 to 54 distance band from players, animals 48 to 70.
						int minDistance = _isSpawnEnemy ? 28 : 48;
						int maxDistance = _isSpawnEnemy ? 54 : 70;
						Vector3 vector;
						if (___world.GetRandomSpawnPositionInAreaMinMaxToPlayers(_chunkBiomeSpawnData.area, minDistance, maxDistance, true, out vector)) {
							BiomeDefinition biome = ___world.Biomes.GetBiome(_chunkBiomeSpawnData.biomeId);
							if (biome != null) {
								BiomeSpawnEntityGroupList biomeSpawnEntityGroupList = BiomeSpawningClass.list[biome.m_sBiomeName];
								if (biomeSpawnEntityGroupList != null) {

									int partyLevel;
									// Indexes below refer to this tier-filtered list, not the
									// biome's full list.
									List<BiomeSpawnEntityGroupData> biomeSpawnEntityGroupDataList = WMMBiomeSpawnScaling.GetBiomeSpawnEntityGroupData(biomeSpawnEntityGroupList.list, _chunkBiomeSpawnData.chunk, out partyLevel);

									EDaytime daytime = ___world.IsDaytime() ? EDaytime.Day : EDaytime.Night;
									GameRandom gameRandom = ___world.GetGameRandom();
									var ePOITags = _chunkBiomeSpawnData.poiTags;
									if (!_chunkBiomeSpawnData.checkedPOITags) {
										_chunkBiomeSpawnData.checkedPOITags = true;
										ePOITags = POITags.none;
										Vector3i worldPos = _chunkBiomeSpawnData.chunk.GetWorldPos();
										// The POI query rectangle is inset 16 on each side; a
										// chunk at x 160 queries x from 176 to 224.
										___world.GetPOIsAtXZ(worldPos.x + 16, worldPos.x + 80 - 16, worldPos.z + 16, worldPos.z + 80 - 16, ___spawnPIs);
										for (int k = 0; k < ___spawnPIs.Count; k++) {
											PrefabInstance prefabInstance = ___spawnPIs[k];
											ePOITags |= prefabInstance.prefab.Tags;
										}


										_chunkBiomeSpawnData.poiTags = ePOITags;
									}
									// The POI tags are found once per chunk; the flags are set
									// afresh each call, as the list follows the party's tier.
									_chunkBiomeSpawnData.groupsEnabledFlags = 0;
									// True when no POI tags were found near this chunk.
									bool flag2 = ePOITags.IsEmpty;
									for (int m = 0; m < biomeSpawnEntityGroupDataList.Count; m++) {
										BiomeSpawnEntityGroupData data = biomeSpawnEntityGroupDataList[m];

										// A group is allowed if it needs no POI tags or shares one
										// with the chunk, and the chunk has no tags, the group
										// excludes none, or none of its excluded tags are present.
										if ((data.POITags.IsEmpty || data.POITags.Test_AnySet(ePOITags)) && ((!(!flag2 && !data.noPOITags.IsEmpty)) || !data.noPOITags.Test_AnySet(ePOITags))) {
											// Bit m marks group m of this call's list as allowed,
											// so only the first 32 groups can ever be enabled.
											_chunkBiomeSpawnData.groupsEnabledFlags |= 1 << m;
										}
									}

									string groupKey = null;
									int selectedIndex = -1;
									// Starts at a random group and tries up to five in a row,
									// wrapping; with 7 groups and start 5 it tries 5, 6, 0, 1, 2.
									int index = gameRandom.RandomRange(biomeSpawnEntityGroupDataList.Count);
									int tries = Utils.FastMin(5, biomeSpawnEntityGroupDataList.Count);
									for (int n = 0; n < tries; n++, index = (index + 1) % biomeSpawnEntityGroupDataList.Count) {
										BiomeSpawnEntityGroupData groupData = biomeSpawnEntityGroupDataList[index];
										if ((_chunkBiomeSpawnData.groupsEnabledFlags & (1 << index)) == 0 || (groupData.daytime != EDaytime.Any && groupData.daytime != daytime)) {
											continue;
										}

										bool isEnemyGroup = EntityGroups.IsEnemyGroup(groupData.entityGroupRefName);
										if (isEnemyGroup && !_isSpawnEnemy) {
											continue;
										}

										int maxCount = groupData.maxCount;
										if (isEnemyGroup) {
											// Difficulty adjusts only enemy limits, but a cached
											// chunk value from GetPOISpawnCount replaces the
											// result anyway.
											maxCount = EntitySpawner.ModifySpawnCountByGameDifficulty(maxCount);
										}
										// ChunkPOIs must already hold this chunk, since the
										// Dictionary indexer throws on a missing key.
										maxCount = WMMBiomeSpawnScaling.GetPOISpawnCount(maxCount, WMMBiomeSpawnScaling.ChunkPOIs[_chunkBiomeSpawnData.chunk.Key], _chunkBiomeSpawnData.chunk.Key, groupData.entityGroupRefName, true);
										groupKey = groupData.entityGroupRefName + "_" + EnumUtils.ToStringCached<EDaytime>(groupData.daytime);
										ulong respawnDelayWorldTime = _chunkBiomeSpawnData.GetRespawnDelayWorldTime(groupKey);
										// A pending delay blocks the group until world time
										// reaches it, then is cleared so counting resumes.
										if (respawnDelayWorldTime != 0UL) {
											if (___world.worldTime < respawnDelayWorldTime) {
												continue;
											}
											_chunkBiomeSpawnData.ClearRespawn(groupKey);
										}
										// The first tried group still under its limit is chosen.
										if (_chunkBiomeSpawnData.GetEntitiesSpawned(groupKey) < maxCount) {
											selectedIndex = index;
											break;
										}
									}

									if (selectedIndex >= 0) {
										// Spawns only if no entity lies in a 4 by 2.5 by 4 box
										// around the point; the shared list is cleared for the
										// next call.
										Bounds spawnBounds = new Bounds(vector, new Vector3(4f, 2.5f, 4f));
										___world.GetEntitiesInBounds(typeof(Entity), spawnBounds, ___spawnNearList);
										int nearCount = ___spawnNearList.Count;
										___spawnNearList.Clear();
										if (nearCount <= 0) {
											BiomeSpawnEntityGroupData selectedGroup = biomeSpawnEntityGroupDataList[selectedIndex];
											int entityClassId = EntityGroups.GetRandomFromGroup(selectedGroup.entityGroupRefName, ref ___lastClassId, null);
											// Class id 0 from the group sets a respawn delay
											// instead of spawning.
											if (entityClassId == 0) {
												_chunkBiomeSpawnData.SetRespawnDelay(groupKey, ___world.worldTime, ___world.Biomes);
											} else {
												_chunkBiomeSpawnData.IncEntitiesSpawned(groupKey);
												Entity spawnedEntity = EntityFactory.CreateEntity(entityClassId, vector);
												// Tagging the entity with chunk key and group key
												// lets the game track it as a biome spawn for this
												// group.
												spawnedEntity.SetSpawnerSource(EnumSpawnerSource.Biome, _chunkBiomeSpawnData.chunk.Key, groupKey);
												___world.SpawnEntityInWorld(spawnedEntity);
												float spawnDeadChance = selectedGroup.spawnDeadChance;
												// With spawnDeadChance 0.25, about a quarter of
												// spawns are killed at once.
												if (spawnDeadChance > 0f && gameRandom.RandomFloat < spawnDeadChance) {
													spawnedEntity.Kill(DamageResponse.New(true));
												}
												___world.DebugAddSpawnedEntity(spawnedEntity);
											}
										}
									}


								}
							}
						}
					}
				}
			}


			return false;
		}
	}

	/// <summary>
	/// Maps each group name to the number after its first dash, such as 50 for Group-50, or 1 when
	/// there is no dash; failed parsing leaves 0, since TryParse writes 0 on failure. The first
	/// occurrence of a duplicate name wins.
	/// </summary>
	private static void LoadBiomeGamestages() {
		if (!WMMBiomeSpawnScaling.GamestagesParsed) {
			foreach (string biomeName in BiomeSpawningClass.list.Dict.Keys) {
				var biomeSpawnEntityGroupList = BiomeSpawningClass.list[biomeName];
				foreach (BiomeSpawnEntityGroupData groupData in biomeSpawnEntityGroupList.list) {
					if (!WMMCore.BiomeSpawnGamestages.ContainsKey(groupData.entityGroupRefName)) {
						var lastStage = 1;
						if (groupData.entityGroupRefName.Contains("-") && groupData.entityGroupRefName.Split('-').Length > 1 && int.TryParse(groupData.entityGroupRefName.Split('-')[1], out lastStage)) {

						}

						WMMCore.BiomeSpawnGamestages.Add(groupData.entityGroupRefName, lastStage);
					}
				}
			}
			// Runs once, so groups added to BiomeSpawningClass afterwards are never parsed.
			WMMBiomeSpawnScaling.GamestagesParsed = true;
		}
	}

	public static int GetGamestageFromBounds(int x, int y, int z, string source, bool log = false) {
		return GetGamestageFromBounds((float)x, (float)y, (float)z, source, log);
	}

	/// <summary>
	/// The box is 200 wide, so players within 100 on each axis count; their gameStage values are
	/// combined by CalcPartyLevel and the result is never below 1.
	/// </summary>
	public static int GetGamestageFromBounds(float x, float y, float z, string source, bool log = false) {


		Bounds bounds = new Bounds(
			new Vector3(x, y, z),
			new Vector3(200, 200, 200));
		List<Entity> searchEntitiesList = GameManager.Instance.World.GetEntitiesInBounds(
			typeof(EntityPlayer),
			bounds,
			new List<Entity>());
		var partyGamestages = new List<int>();

		foreach (Entity player in searchEntitiesList) {
			var playerData = player as EntityPlayer;
			partyGamestages.Add(playerData.gameStage);
		}
		return Mathf.Max(GameStageDefinition.CalcPartyLevel(partyGamestages), 1);
	}

	/// <summary>
	/// Scans every dynamic prefab of the first chunk cluster and keeps those overlapping the chunk
	/// bounds expanded by 75.
	/// </summary>
	public static List<PrefabInstance> GetAllPrefabFromWorldPosInside(Chunk _chunk) {
		var allPrefabForChunkCluster = GameManager.Instance.World.ChunkClusters[0].ChunkProvider.GetDynamicPrefabDecorator().GetDynamicPrefabs();
		var instancesWherePositionIsInside = new List<PrefabInstance>();
		for (int i = 0; i < allPrefabForChunkCluster.Count; i++) {
			PrefabInstance prefabInstance = allPrefabForChunkCluster[i];
			if (Overlaps(prefabInstance, _chunk, 75f)) {
				instancesWherePositionIsInside.Add(allPrefabForChunkCluster[i]);
			}
		}
		return instancesWherePositionIsInside;
	}

	public static bool Overlaps(PrefabInstance prefabInstance, Chunk _chunk, float _expandBounds = 0f) {
		Bounds boundsMeters = _chunk.GetAABB();
		// Bounds.Expand grows the size, so 75 adds 37.5 on each side; touching edges count as
		// overlapping.
		boundsMeters.Expand(_expandBounds);
		Vector3 vector = boundsMeters.max;
		Vector3 vector2 = boundsMeters.min;
		Bounds aABB = prefabInstance.GetAABB();
		Vector3 max = aABB.max;
		Vector3 min = aABB.min;
		return vector2.x <= max.x && vector.x >= min.x &&
			   vector2.y <= max.y && vector.y >= min.y &&
			   vector2.z <= max.z && vector.z >= min.z;
	}

	/// <summary>
	/// Groups whose name contains wildgameforest keep their limit unscaled. Otherwise the first
	/// call for a chunk computes maxCount plus POI count times a random multiplier, capped by a
	/// sixth of the zombie limit shrunk by how full the world is. Example: maxCount 5, 3 POIs,
	/// multiplier 2 gives 11; with limit 60 and 30 enemies the cap is 10 times 0.5, so 5.
	/// </summary>
	public static int GetPOISpawnCount(int maxCount, UInt64 poiCount, long chunkKey, string entityGroupRefName, bool log = false) {
		if (entityGroupRefName.ToLower().Contains("wildgameforest")) {
			return maxCount;
		}

		if (WMMBiomeSpawnScaling.ChunkZombieCount.ContainsKey(chunkKey)) {
			return WMMBiomeSpawnScaling.ChunkZombieCount[chunkKey];
		}

		var biomeSpawnMultiplier = WMMCore.Random.RandomRange(1, WMMOptions.GameOptions.CityZombieMultiplier + 1);
		Log.Out("BiomeSpawnMultiplier : " + biomeSpawnMultiplier);
		var returnCount = maxCount + (int)poiCount * biomeSpawnMultiplier;
		int enemyCount = GameStats.GetInt(EnumGameStats.EnemyCount);
		float percentage = 0f;
		if (enemyCount > 0)
			percentage = enemyCount >= GetMaxZombies() ? 1 : enemyCount / (float)GetMaxZombies();
		// Integer division happens first, so a limit of 64 gives 10 before scaling; at or above
		// the limit the cap is 0.
		returnCount = Mathf.Min(returnCount, (int)(GetMaxZombies() / 6 * (1 - percentage)));
		WMMBiomeSpawnScaling.ChunkZombieCount[chunkKey] = returnCount;
		return returnCount;
	}

	/// <summary>
	/// Orders groups by parsed gamestage descending; the first stage at or below the party level
	/// becomes the tier, and only groups with exactly that stage are kept, plus every
	/// wildgameforest group. With stages 100, 50 and 1 and party level 70, the tier is 50; below
	/// every stage only wildgameforest groups remain.
	/// </summary>
	public static List<BiomeSpawnEntityGroupData> GetBiomeSpawnEntityGroupData(List<BiomeSpawnEntityGroupData> biomeSpawnEntityGroupList, Chunk chunk, out int partyLevel) {
		partyLevel = WMMBiomeSpawnScaling.GetGamestageFromBounds(chunk.X * 16, chunk.Y * 16, chunk.Z * 16, chunk.Key.ToString());
		int currentHordeLevel = 0;
		List<BiomeSpawnEntityGroupData> lastGroup = new List<BiomeSpawnEntityGroupData>();
		foreach (BiomeSpawnEntityGroupData biomeSpawnData in biomeSpawnEntityGroupList.OrderByDescending(x => WMMCore.BiomeSpawnGamestages[x.entityGroupRefName])) {
			int currentGamestage = WMMCore.BiomeSpawnGamestages[biomeSpawnData.entityGroupRefName];
			if (biomeSpawnData.entityGroupRefName.ToLower().Contains("wildgameforest")) lastGroup.Add(biomeSpawnData);
			if (currentHordeLevel == 0 && currentGamestage <= partyLevel) currentHordeLevel = currentGamestage;
			if (currentHordeLevel > 0 && !biomeSpawnData.entityGroupRefName.ToLower().Contains("wildgameforest")) {
				if (currentGamestage == currentHordeLevel)
					lastGroup.Add(biomeSpawnData);
				else continue;
			}
		}
		return lastGroup;
	}

	/// <summary>
	/// Read from game preferences on each call, so changes apply at once.
	/// </summary>
	private static int GetMaxZombies() {
		return GamePrefs.GetInt(EnumGamePrefs.MaxSpawnedZombies);
	}
}
