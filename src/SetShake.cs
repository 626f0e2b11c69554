/*
 * Menu toggle for camera shake: it shows enabled text while its value matches
 * CamSmoothFollow.shakeEnabled; clicking sets the flag, saves it and refreshes the parent menu.
 */
using UnityEngine;

public class SetShake : MooBase {

	public bool setShake;

	public override void parentRequestedRefresh()
	{
		base.parentRequestedRefresh();
		
		FixedUpdate();
	}
	
	void FixedUpdate ()
	{
		if(setShake == CamSmoothFollow.shakeEnabled)
		{
			setEnabledText();
		}
		else
		{
			setDisabledText();
		}
	}
	
	void OnClick()
	{
		CamSmoothFollow.shakeEnabled = setShake;
		PlayerPrefs.SetInt("shakeEnabled", CamSmoothFollow.shakeEnabled ? 1 : 0);
		parentMenu.refreshSubComponents();
	}
}
