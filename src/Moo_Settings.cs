using UnityEngine;

/// <summary>
/// The settings pop-up: the option buttons and the HUD's restore, reload and exit. The control
/// choice made here takes effect on the HUD when it closes.
/// </summary>
public class Moo_Settings : MooMenu
{
	public static Moo_Settings self;

	public static void show()
	{
		MooManager.show("moo_settings");
	}

	void Awake()
	{
		self = this;
	}

	public override void safeStart()
	{
	}

	public override void safeUpdate()
	{
	}

	public override void didPopDown(bool forced = false)
	{
		base.didPopDown(forced);
		mobileHUD_handler.refresh();
	}
}
