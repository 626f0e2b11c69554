using UnityEngine;

/// <summary>Moves a value from start to end at a speed per second, handing it to a callback each frame.</summary>
public class Tweenie : MonoBehaviour
{
	public delegate void TweenCallback(float value);

	private TweenCallback callback;
	private float value, end, speed;
	private bool destroyWhenDone, running;

	public static Tweenie makeTweenie()
	{
		return new GameObject("tweenie").AddComponent<Tweenie>();
	}

	public void tween(float inStart, float inEnd, TweenCallback inCallback, bool inDestroyWhenDone, float inSpeed, string inName = "")
	{
		value = inStart;
		end = inEnd;
		callback = inCallback;
		destroyWhenDone = inDestroyWhenDone;
		speed = inSpeed;
		running = true;
		if (inName != "")
			name = inName;
	}

	void Update()
	{
		if (!running)
			return;
		value = Mathf.MoveTowards(value, end, speed * Time.deltaTime);
		callback(value);
		if (value == end)
		{
			running = false;
			if (destroyWhenDone)
				Destroy(gameObject);
		}
	}
}
