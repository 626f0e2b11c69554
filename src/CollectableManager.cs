using UnityEngine;

public class CollectableManager
{
	/// <summary>How many collectables of that kind the player has, as saved.</summary>
	public static int getCollCache(int type)
	{
		return PlayerPrefs.GetInt("collectables_" + type, 0);
	}
}
