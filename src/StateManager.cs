/// <summary>Whether the game runs: on unless it is paused.</summary>
public class StateManager
{
	public static bool shouldThingsTick = true;
}
