/// <summary>Holds the mission being played and tells it what the player does.</summary>
public class MissionManager
{
	public static MissionHandler currentMission;

	public static void notifyBigJump()
	{
		if (currentMission != null)
			currentMission.bigJumps++;
	}

	public static void notifyFlip()
	{
		if (currentMission != null)
			currentMission.flips++;
	}

	public static void cancelMission()
	{
		currentMission = null;
	}
}
