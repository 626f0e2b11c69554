using UnityEngine;

/// <summary>The player's bike: it keeps the HUD's keys as CarMain does.</summary>
public class BikeControl : MonoBehaviour
{
	public static BikeControl Instance;
	public int currentGear = 1;
	public bool forwardButton, backwardButton, leftButton, rightButton, handbrakeButton;
	public bool lastKeyWasJoypad;

	// Only the human bike becomes Instance; an AI bike keeps this component for AIHandler.
	void Start()
	{
		if(!GetComponent<Motorcycle_Controller>().isAI)
			Instance = this;
	}

	public void setKey(string key, bool state, bool inLastJoypad = false)
	{
		lastKeyWasJoypad = inLastJoypad;

		switch(key)
		{
			case "forward":		forwardButton = state;	break;
			case "backward":	backwardButton = state;	break;
			case "left":		leftButton = state;		break;
			case "right":		rightButton = state;	break;
			case "handbrake":	handbrakeButton = state;break;
		}
	}
}
