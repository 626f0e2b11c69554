/*
 * Menu option for steering sensitivity, stored in PlayerPrefs behind a cached static property; it
 * shows enabled text while the stored value equals its own and writes that value on click.
 */
using UnityEngine;

public class SetSensitivity : MooBase {

	public static int _sensitivity;
	public static int sensitivity
	{
		get
		{
			// The dirty flag reloads from PlayerPrefs (default 1) on the first read and again
			// after each set.
			if(sensDirty)
			{
				sensDirty = false;
				_sensitivity = PlayerPrefs.GetInt("SteerSensitivity", 1);
			}

			return _sensitivity;
		}
		set	
		{
			sensDirty = true;
			_sensitivity = value;
			PlayerPrefs.SetInt("SteerSensitivity", _sensitivity);
			Debug.Log("setsens");
			PlayerPrefs.Save();
		}
	}

	public static bool sensDirty = true;
	public int mySensitivity;

	// Use this for initialization
	void Start () {
	
	}

	public override void parentRequestedRefresh()
	{
		base.parentRequestedRefresh();

		FixedUpdate();
	}

	void FixedUpdate () {

		if(sensitivity == mySensitivity)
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
		sensitivity = mySensitivity;
		parentMenu.refreshSubComponents();
	}
}
