using UnityEngine;

/// <summary>
/// A part of a pop-up menu: it hears the menu's state changes, shows itself as the current option
/// or not, and hands a click to its menu under its own name.
/// </summary>
public class MooBase : MonoBehaviour
{
	public UIWidget myWidget;
	private MooMenu _parentMenu;

	/// <summary>The MooMenu above it, found when first needed.</summary>
	public MooMenu parentMenu
	{
		get
		{
			if (_parentMenu == null)
				_parentMenu = GetComponentInParent<MooMenu>();
			return _parentMenu;
		}
	}

	public void setEnabledText()
	{
		setAlpha(1f);
	}

	public void setDisabledText()
	{
		setAlpha(0.5f);
	}

	void setAlpha(float alpha)
	{
		if (myWidget == null)
			myWidget = GetComponent<UIWidget>();
		if (myWidget != null)
			myWidget.alpha = alpha;
	}

	public virtual void parentPoppedUp() { }
	public virtual void parentPoppedDown() { }
	public virtual void parentPoppingUp() { }
	public virtual void parentPoppingDown(bool forced) { }
	public virtual void parentRequestedRefresh() { }

	void OnClick()
	{
		parentMenu.buttonPressed(name);
	}
}
