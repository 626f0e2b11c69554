using UnityEngine;

/// <summary>A fence. The player's car hitting it leaves a hit for CarMain to score.</summary>
public class FenceCollider : MonoBehaviour
{
	public static bool pendingHit;

	void OnCollisionEnter(Collision collision)
	{
		if (Motorcycle_Controller.playerCar != null && collision.rigidbody == Motorcycle_Controller.playerCar.body)
			pendingHit = true;
	}
}
