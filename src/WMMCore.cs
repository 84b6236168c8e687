using System.Collections.Generic;

public static class WMMCore {
	// Spawn group name to its gamestage; LoadBiomeGamestages fills it.
	public static Dictionary<string, int> BiomeSpawnGamestages = new Dictionary<string, int>();

	public static GameRandom Random = new GameRandom();
}
