/*
 * Menu toggle for tilt steering: it shows enabled text while its value matches
 * CarMain.accelerometerControls; clicking sets that flag, saves it and refreshes the parent menu.
 */
using UnityEngine;

public class SetAccelerometer : MooBase {

	public bool setAccelerometer;

	public override void parentRequestedRefresh()
	{
		base.parentRequestedRefresh();
		
		FixedUpdate();
	}

	void FixedUpdate ()
	{
		if(setAccelerometer == CarMain.accelerometerControls)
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
		CarMain.accelerometerControls = setAccelerometer;
		PlayerPrefs.SetInt("usingAccelerometer", CarMain.accelerometerControls ? 1 : 0);
		parentMenu.refreshSubComponents();
	}
}
