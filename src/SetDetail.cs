/*
 * Menu option for a detail level: it shows enabled text while it matches Moo_Detect.detailLevel;
 * clicking applies and saves it, refreshes the menu and updates object quality.
 */
using UnityEngine;

public class SetDetail : MooBase {

	public int detailLevel;
	
	public override void parentRequestedRefresh()
	{
		base.parentRequestedRefresh();
		
		FixedUpdate();
	}

	void FixedUpdate () {
		if(detailLevel == Moo_Detect.detailLevel)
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
		Moo_Detect.detailLevel = detailLevel;
		PlayerPrefs.SetInt("detailLevel", detailLevel);
		parentMenu.refreshSubComponents();
		CObjectManager.UpdateObjectQuality();
	}
}
