using UnityEngine;

/// <summary>The loading screen, up from the start until the graphics check pops up.</summary>
public class Moo_Loading : MooMenu
{
	public static Moo_Loading self;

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
}
