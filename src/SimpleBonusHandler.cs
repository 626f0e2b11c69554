using UnityEngine;

/// <summary>
/// Shows the stunts running now and banks their points when they end. Types: 0 jump, 1 big air,
/// 2 flip or roll, 3 drift, 4 boost, 5 glide, 6 vandalism.
/// </summary>
public class SimpleBonusHandler : MonoBehaviour
{
	public static SimpleBonusHandler Instance;

	public float[] runningStunts = new float[7];
	public float bankedPoints;
	public int stuntsBanked;

	void Awake()
	{
		Instance = this;
	}

	/// <summary>Flips and rolls count one a call; the others show the amount given. No caller sets the flag.</summary>
	public void registerStunt(int type, float amount, bool flag)
	{
		if (type == 2)
			runningStunts[type] += amount;
		else
			runningStunts[type] = amount;
	}

	public void finishedJump(int type)
	{
		if (runningStunts[type] <= 0f)
			return;
		bankedPoints += runningStunts[type];
		stuntsBanked++;
		Debug.Log("Stunt " + type + " banked: " + runningStunts[type]);
		runningStunts[type] = 0f;
	}
}
