using UnityEngine;

/// <summary>Moves the player between the game's screens.</summary>
public class Screen_Manager
{
	public static Screen_Manager Instance = new Screen_Manager();
	public static bool currentlyStunt;

	public void GotoGarage(bool preloadAdvert = true)
	{
		GameManager.playerInGarage = true;
		GameManager.playerInGame = false;
		if (preloadAdvert)
			AdHandler.doPreload();
	}
}
