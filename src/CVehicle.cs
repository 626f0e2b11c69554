using UnityEngine;

/// <summary>An AI car's body. It hides for a moment while the car is put back.</summary>
public class CVehicle : MonoBehaviour
{
	public GameObject model;
	public float respawnHideSeconds = 0.5f;
	private float hiddenFor;

	public void hideBecauseOfRespawnRequired()
	{
		hiddenFor = respawnHideSeconds;
		if (model != null)
			model.SetActive(false);
	}

	void Update()
	{
		if (hiddenFor <= 0f)
			return;
		hiddenFor -= Time.deltaTime;
		if (hiddenFor <= 0f && model != null)
			model.SetActive(true);
	}
}
