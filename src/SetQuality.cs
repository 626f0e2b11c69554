/*
 * Menu option for a quality level: it shows enabled text while it matches Moo_Detect.qualityLevel;
 * clicking passes the level to Moo_Detect.setQuality and refreshes the parent menu.
 */
using UnityEngine;

public class SetQuality : MooBase {
	public int qualityLevel;
	// Use this for initialization
	void Start () {
		myWidget = GetComponent<UIWidget> ();
	}

	public override void parentRequestedRefresh()
	{
		base.parentRequestedRefresh();

		FixedUpdate();
	}

	void FixedUpdate () {
		if(qualityLevel == Moo_Detect.qualityLevel)
		{
			setEnabledText ();
		}
		else
		{
			setDisabledText();
		}
	}
	void OnClick ()
	{
		Moo_Detect.setQuality (qualityLevel, false, false);
		parentMenu.refreshSubComponents ();
	}
}
