/*
 * Keeps one static table of thirty achievements keyed by id, filled once by the static
 * constructor, and stores their Done flags and Values in PlayerPrefs under one string key.
 * Gameplay code raises Values and sets Done directly on the shared entries, then calls Save, and
 * Load copies stored progress back over the table. GetNextUndone, Save and Reset walk the ids by
 * index, so the ids must run from 1 with no gaps.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// ID no more than 64
/// </summary>

public static class AchievementLibrary {
	static public int TotalCoins = 0;
	static public int PowerupsCollected = 0;
	static public int TotalRolls = 0;
	static public int TotalJumps = 0;
	static public int TotalAirRolls = 0;
	static public int TotalChangeAirLine = 0;
	static public int TotalImmortalityUsed = 0;

	/// <summary>
	/// Shared by every caller; the keys must stay consecutive from 1, because GetNextUndone walks
	/// 1..Count while Save and Reset walk 1..30.
	/// </summary>
	static public Dictionary<int, Achievement> dict;

	static AchievementLibrary() {
		dict = new Dictionary<int, Achievement>();

		dict.Add(1, new Achievement(1, "Coins Newbie", "Collect 500 Battery", 500, true));
		dict.Add(2, new Achievement(2, "Coins Amatour", "Collect 5000 Battery", 5000, true));
		dict.Add(3, new Achievement(3, "Coins Advance", "Collect 10000 Battery", 10000, true));
		dict.Add(4, new Achievement(4, "Coins Proffesional", "Collect 50000 Battery", 50000, true));
		dict.Add(5, new Achievement(5, "Coins Weteran", "Collect 1000000 Battery", 1000000, true));

		dict.Add(6, new Achievement(6, "Points Newbie", "Collect 2000 Points", 2000));
		dict.Add(7, new Achievement(7, "Points Amatour", "Collect 10000 Points", 10000));
		dict.Add(8, new Achievement(8, "Points Advance", "Collect 100000 Points", 100000));
		dict.Add(9, new Achievement(9, "Points Proffesional", "Collect 500000 Points", 500000));
		dict.Add(10, new Achievement(10, "Points Weteran", "Collect 1000000 Points", 1000000));

		dict.Add(11, new Achievement(11, "Fireworks", "Collect 50 Powerups in one round", 50));
		dict.Add(12, new Achievement(12, "Hot Air Balloon", "Collect 500 Powerups", 500, true));

		dict.Add(13, new Achievement(13, "Tailed", "Do 10x double jump in one round", 10));
		dict.Add(14, new Achievement(14, "Tailslider", "5x Complete Bonus Level", 5));

		dict.Add(15, new Achievement(15, "Moonwalker", "Roll 20 times in one round.", 20));
		dict.Add(16, new Achievement(16, "Fly Roller", "Roll 100 times.", 100, true));

		dict.Add(17, new Achievement(17, "Height Achievement", "Jump 20 times in one round", 20));
		dict.Add(18, new Achievement(18, "Freezetime", "Jump 100 times", 100, true));

		dict.Add(19, new Achievement(19, "Point achievement", "20x Change line in air in one round", 20));
		dict.Add(20, new Achievement(20, "Multitalented", "100x Change line in air", 100, true));

		dict.Add(21, new Achievement(21, "Flipper", "20x Roll from Air in one round", 20));
		dict.Add(22, new Achievement(22, "Wavebreaker", "100x Roll from air", 100, true));

		dict.Add(23, new Achievement(23, "Booster", "5x Use immortality in one round", 5));
		dict.Add(24, new Achievement(24, "Multiplier", "20x Use immortality", 20, true));

		dict.Add(25, new Achievement(25, "Moonraker", "Post On Facebook", 1));

		dict.Add(26, new Achievement(26, "Ghost", "Buy Robo", 1, true));
		dict.Add(27, new Achievement(27, "Angry Bird", "Buy all Robo", 4, true));

		dict.Add(28, new Achievement(28, "Red Planet", "5x Buy upgrades", 5, true));
		dict.Add(29, new Achievement(29, "Astronaut", "Make full upgrade", 1, true));
		dict.Add(30, new Achievement(30, "Jumper", "3x Full upgrades", 3, true));
	}

	/// <summary>
	/// A missing id throws KeyNotFoundException, as the Dictionary indexer does.
	/// </summary>
	public static Achievement get(int i) {
		return dict[i];
	}

	/// <summary>
	/// Scans forward from the id after currentId to the last id, then wraps round to check
	/// 1..currentId-1, and returns the first entry that is neither Done nor Used, or null if there
	/// is none. For example, with currentId 29 and only id 2 open, id 30 and then id 1 are checked
	/// before 2 is returned; currentId itself is never returned.
	/// </summary>
	public static Achievement GetNextUndone(int currentId) {
		Achievement res = null;
		for (int i = currentId + 1; i <= dict.Count; i++) {
			if (!dict[i].Done && !dict[i].Used) {
				res = dict[i];
				break;
			}
		}
		if (res != null) {
			return res;
		}
		for (int i = 1; i < currentId; i++) {
			if (!dict[i].Done && !dict[i].Used) {
				res = dict[i];
				break;
			}
		}
		return res;
	}

	/// <summary>
	/// The scan does not stop at the first undone entry, but the result is the same: true only when
	/// every entry is Done.
	/// </summary>
	public static bool IsComplete() {
		bool res = true;
		foreach(var item in dict.Values) {
			if (!item.Done) {
				res = false;
			}
		}
		return res;
	}

	public static void Load() {
		//Load achievement progress
		string achievementsString = PlayerPrefs.GetString("Achievements");

		// Entries are stored as id:done:value, each ending in ';', for example
		// "1:True:500;2:False:500;". The trailing ';' leaves an empty last piece, which the loop
		// bound of Length - 1 skips.
		string[] arrayStrings = achievementsString.Split(';');

		// A bad entry stops parsing where it occurs: earlier entries are already applied, later
		// ones are ignored, and the error is only logged.
		try
		{
			for (int i = 0; i < arrayStrings.Length - 1; ++i)
			{
				string line = arrayStrings[i];
				string[] parts = line.Split(':');

				int id = Int32.Parse(parts[0]);
				bool done = Boolean.Parse(parts[1]);
				int value = Int32.Parse(parts[2]);

				dict[id].Done = done;
				dict[id].Value = value;
			}
		}
		catch (ArgumentNullException e)
		{
			Debug.LogError(e.Message);
		}
		catch (FormatException e)
		{
			Debug.LogError(e.Message);
		}
		catch (OverflowException e)
		{
			Debug.LogError(e.Message);
		}
	}

	/// <summary>
	/// Writes all thirty entries in id order in the same id:Done:Value; format that Load parses
	/// back.
	/// </summary>
	public static void Save() {
		string res = String.Empty;

		for (int i = 1; i <= 30; ++i) {
			var item = dict[i];
			res += item.ID.ToString() + ":" + item.Done.ToString() + ":" + item.Value.ToString() + ";";
		}
		PlayerPrefs.SetString("Achievements", res);
		PlayerPrefs.Save();
	}

	/// <summary>
	/// Clears each entry, saves the cleared table, then reloads it, so PlayerPrefs and memory both
	/// hold zeros afterwards.
	/// </summary>
	public static void Reset() {
		for (int i = 1; i <= 30; ++i) {
			var item = dict[i];
			item.Done = false;
			item.Value = 0;
			item.Used = false;
		}
		Save();
		Load();
	}
}
