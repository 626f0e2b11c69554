/*
 * Opens menus by the name of a child object and keeps a list of the open ones, which menus remove
 * themselves from when they close.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>Holds the game's menus, its children, and which of them are open.</summary>
public class MooManager : MonoBehaviour
{
	public static MooManager self;
	public List<MooMenu> openMenus = new List<MooMenu>();

	void Awake()
	{
		self = this;
	}

	public static void show(string menuName)
	{
		if (self == null)
			return;
		// Only direct children are searched; the first one whose name matches and that has a
		// MooMenu is popped up.
		foreach (Transform t in self.transform)
		{
			MooMenu menu = t.GetComponent<MooMenu>();
			if (t.name == menuName && menu != null)
			{
				menu.set_popped_by_manager();
				menu.popUp();
				// The check keeps a menu that is shown twice from appearing twice in the list.
				if (!self.openMenus.Contains(menu))
					self.openMenus.Add(menu);
				return;
			}
		}
	}

	public static void menu_did_close(MooMenu menu)
	{
		if (self != null)
			self.openMenus.Remove(menu);
	}
}
