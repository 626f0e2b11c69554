using UnityEngine;

/// <summary>Moves the player between the game's screens.</summary>
public class Screen_Manager
{
	public static Screen_Manager Instance = new Screen_Manager();
	public static bool currentlyStunt;

	/// <summary>The flag changes nothing here: the garage is the same from every screen.</summary>
	public void GotoGarage(bool fromMenu = true)
	{
		GameManager.playerInGarage = true;
		GameManager.playerInGame = false;
	}
}
