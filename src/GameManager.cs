using UnityEngine;

/// <summary>
/// The game's state flags. When the game starts it shows the loading screen and then the graphics
/// check.
/// </summary>
public class GameManager : MonoBehaviour
{
	public static GameManager Instance;
	public static bool levelWasSelected, playerInGarage, playerInGame, rapidTesting;

	void Awake()
	{
		Instance = this;
	}

	void Start()
	{
		MooManager.show("moo_loading");
		Moo_Detect.show();
	}
}
