// Stand-in of the host game's mod API, settings, statistics and small utilities that the mod calls.
// It is not the game: it lets the mod's code load and run outside it.
using System;
using System.Collections.Generic;

namespace Platform {
	// The mod imports this namespace but uses nothing from it.
	public static class PlatformManager {
	}
}

public interface IModApi {
	void InitMod(Mod _modInstance);
}

public class Mod {
}

public static class Log {
	public static void Out(string _line) {
		Console.WriteLine(_line);
	}
}

public class GameManager {
	public static GameManager Instance = new GameManager();

	public World World;
}

public enum EnumGameStats { EnemyCount, AnimalCount }

public enum EnumGamePrefs { MaxSpawnedZombies, MaxSpawnedAnimals }

public static class GameStats {
	private static Dictionary<EnumGameStats, int> values = new Dictionary<EnumGameStats, int>();

	public static int GetInt(EnumGameStats _stat) {
		int value;
		values.TryGetValue(_stat, out value);
		return value;
	}

	public static void SetInt(EnumGameStats _stat, int _value) {
		values[_stat] = _value;
	}
}

public static class GamePrefs {
	private static Dictionary<EnumGamePrefs, int> values = new Dictionary<EnumGamePrefs, int>();

	public static int GetInt(EnumGamePrefs _pref) {
		int value;
		values.TryGetValue(_pref, out value);
		return value;
	}

	public static void SetInt(EnumGamePrefs _pref, int _value) {
		values[_pref] = _value;
	}
}

public class GameRandom {
	private Random random = new Random();

	public float RandomFloat { get { return (float)random.NextDouble(); } }

	public int RandomRange(int _maxExclusive) {
		return random.Next(_maxExclusive);
	}

	public int RandomRange(int _min, int _maxExclusive) {
		return random.Next(_min, _maxExclusive);
	}
}

public static class GameStageDefinition {
	// The party's level is its highest gamestage, 0 for an empty party.
	public static int CalcPartyLevel(List<int> _gamestages) {
		int level = 0;
		foreach (int gamestage in _gamestages) {
			level = Math.Max(level, gamestage);
		}
		return level;
	}
}

public static class Utils {
	public static int FastMin(int _a, int _b) {
		return _a < _b ? _a : _b;
	}
}

public static class EnumUtils {
	public static string ToStringCached<T>(T _value) {
		return _value.ToString();
	}
}

// A dictionary that also keeps its values in a list; the indexer gives null for a missing key.
public class DictionaryList<TKey, TValue> where TValue : class {
	public Dictionary<TKey, TValue> Dict = new Dictionary<TKey, TValue>();

	public List<TValue> list = new List<TValue>();

	public TValue this[TKey _key] {
		get {
			TValue value;
			Dict.TryGetValue(_key, out value);
			return value;
		}
	}

	public void Add(TKey _key, TValue _value) {
		Dict.Add(_key, _value);
		list.Add(_value);
	}
}
