// Stand-in for the EVP vehicle physics package: the car's components, without its simulation.
using UnityEngine;

namespace EVP
{
	/// <summary>Marks the vehicle whose transform the game's scripts turn.</summary>
	public class VehicleController : MonoBehaviour { }

	public class VehicleDamage : MonoBehaviour
	{
		public int repairCount;
		public void Repair() { repairCount++; }
	}
}
