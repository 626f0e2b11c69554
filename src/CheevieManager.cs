/*
 * Stores each achievement as an int flag in PlayerPrefs; the key is built from the enum name.
 */
using UnityEngine;

/// <summary>Achievements, each unlocked once and kept in PlayerPrefs.</summary>
public class CheevieManager
{
	public enum CHEEVIE_TYPES
	{
		DRIVE_1, DRIVE_2, DRIVE_3,
		COLLECT_1, COLLECT_2, COLLECT_3, COLLECT_4,
		VANDALISM_1, VANDALISM_2,
		DRIFT_1, DRIFT_2, DRIFT_3, DRIFT_4,
		BOOST_1, BOOST_2, BOOST_3,
		JUMP_1, JUMP_2,
		FLY_1, FLY_2,
		BIGAIR_1, BIGAIR_2,
	}

	public static float stat_distance;

	public static bool isCheevieUnlocked(CHEEVIE_TYPES type)
	{
		// The key is "cheevie_" plus the enum name, for example "cheevie_JUMP_1"; 1 means
		// unlocked.
		return PlayerPrefs.GetInt("cheevie_" + type, 0) == 1;
	}

	public static void setCheevieUnlocked(CHEEVIE_TYPES type)
	{
		// Repeat unlocks return early, so the save and the log line happen only on the first
		// unlock.
		if (isCheevieUnlocked(type))
			return;
		PlayerPrefs.SetInt("cheevie_" + type, 1);
		PlayerPrefs.Save();
		Debug.Log("Achievement unlocked: " + type);
	}
}
