/*
 * Runs a popup menu as a four-state cycle: down, popping up, up, popping down. popUp rescans the
 * children, resets the click guard and the banner advert, then grows the scale from 0 to 1 through
 * a Tweenie. Update watches the scale and, once it snaps to 1 or 0, settles the state and calls
 * didPopUp or didPopDown. Each state assignment goes out to every registered MooBase under the
 * menu, so sub-components follow the parent's transitions. Subclasses hook in through safeStart,
 * safeUpdate, safeFixedUpdate, safePoppingUp and buttonPressed, which run only in the states that
 * Update and FixedUpdate allow.
 */
using UnityEngine;
using System.Collections.Generic;

public class MooMenu : MonoBehaviour {
	public enum stateType
	{
		state_down = 0,
		popping_up,
		state_up,
		popping_down,

	}
	/// <summary>
	/// Writing this field directly skips the notifications that the state property sends.
	/// </summary>
	public stateType _state = stateType.state_down;
	
	/// <summary>
	/// The setter notifies each non-null registered component with the callback for the new state,
	/// even when the value is unchanged. popping_down always passes false.
	/// </summary>
	public stateType state
	{
		get {return _state;}
		set {

			_state = value;
			foreach (MooBase ss in notifyComponents)
			{
				if (ss != null)
				{
					switch (_state)
					{
					case stateType.state_up:
						ss.parentPoppedUp();
						break;
					case stateType.state_down:
						ss.parentPoppedDown();
						break;
					case stateType.popping_up:
						ss.parentPoppingUp();
						break;
					case stateType.popping_down:
						ss.parentPoppingDown(false);
						break;
						
					}
				}
			}
		}
	}

	public void refreshSubComponents()
	{
		foreach (MooBase ss in notifyComponents)
		{
			if (ss != null)
			{
				ss.parentRequestedRefresh();
			}
		}
	}

	/// <summary>
	/// Shared by all menus: when false, tweens are skipped and the click guard opens at full width
	/// at once.
	/// </summary>
	public static bool doAnimation = true;

	public bool bottomBanner = false;
	public bool topBanner = true;
	public bool hideHUD = false;
	
	/// <summary>
	/// Filled by registerSubComponent and populateSubComponents, which both skip duplicates, so
	/// each component is notified once per state change.
	/// </summary>
	List<MooBase> notifyComponents = new List<MooBase>();
	protected GameObject clickGuard = null;

	private IAS_Handler adHolder = null;

	/// <summary>
	/// Once set_popped_by_manager sets this, it stays true. Until then, Update deactivates the menu
	/// every frame.
	/// </summary>
	bool popped_up_by_menu_manager = false;

	public void set_popped_by_manager()
	{
		popped_up_by_menu_manager = true;
	}

	public void Start()
	{
		checkSubComponents();
		safeStart();
	}

	public void registerSubComponent(MooBase inBase)
	{
		if (notifyComponents.Contains(inBase))
		{
			return;
		}
		notifyComponents.Add(inBase);
	}

	public void populateSubComponents(Transform inTransform)
	{
		MooBase[] subs = inTransform.GetComponents<MooBase>();
		{
			foreach (MooBase single in subs)
			{
				if (notifyComponents.Contains(single))
				{
					continue;
				}
				notifyComponents.Add(single);
			}

		}

		// Recurses through every descendant, so components at any depth are registered.
		foreach (Transform t in inTransform)
		{
			populateSubComponents(t);
		}
	}

	/// <summary>
	/// Only direct children are tested for the click guard and the advert holder, by
	/// case-insensitive name or by an IAS_Handler component. A later matching child overwrites an
	/// earlier adHolder.
	/// </summary>
	private void checkSubComponents()
	{
		foreach (Transform t in transform)
		{
			if (t.name.ToLower() == "clickguard")
			{
				clickGuard = t.gameObject;
				// An x scale of 0 hides the guard until callback_clickguard widens it; 2 shows it
				// immediately.
				if (doAnimation)
				{
					clickGuard.transform.localScale = new Vector3(0f, 1f, 1f);
				}
				else
				{
					clickGuard.transform.localScale = new Vector3(2f, 1f, 1f);
				}
			}
			if (t.name.ToLower() == "adholder" || t.GetComponent<IAS_Handler>())
			{
				adHolder = t.gameObject.GetComponent<IAS_Handler>();
			}
			if (t.name.ToLower() == "ias_advert" || t.GetComponent<IAS_Handler>())
			{
				adHolder = t.gameObject.GetComponent<IAS_Handler>();
			}
		}

		populateSubComponents(transform);
	}

	public virtual void safeStart()
	{
		Debug.Log("Unhandled safeStart() on "+this);
	}

	public virtual void buttonPressed(string inString)
	{
		Debug.Log("Unhandled buttonpress() on "+this+" ("+inString+")");
	}

	Tweenie lastTweenie = null;
	public string lastOpenedBy = "";

	void clearTweenie()
	{
		if (lastTweenie!=null)
		{
			Destroy(lastTweenie.gameObject);
		}
	}

	public void tweenMe(float start, float end)
	{
		// Destroying the previous Tweenie keeps two tweens from writing the scale at once.
		clearTweenie();

 		// With animation off, no tween runs and the scale jumps to its end value.
 		if (doAnimation)
		{
			lastTweenie = Tweenie.makeTweenie();
			lastTweenie.tween(start, end, scaleCallback, false, scaleSpeed);
		}
		else
		{
			scaleCallback(end);
		}
	}

	public void scaleCallback(float inScale)
	{
		transform.localScale = new Vector3(inScale, inScale, 1f);
	}


	void callback_clickguard(float inVal)
	{
		if (clickGuard)
		{
			clickGuard.transform.localScale = new Vector3(inVal,1f,1f);
		}
	}

	private float scaleSpeed = 8f;

	public void Update()
	{

		if (!popped_up_by_menu_manager)
		{
			gameObject.SetActive(false);
		}
		if (state ==  stateType.popping_up)
		{
			float xscale = getScale().x;
			float yscale = getScale().y;
			// Snaps the last 1% so the exact comparison below can succeed. For example, a tween at
			// 0.995 becomes 1, and the menu enters state_up this frame.
			if (xscale>0.99f)
			{
				xscale = 1f;
			}
			if (yscale>0.99f)
			{
				yscale = 1f;
			}
			setScale(xscale, yscale);
			if (xscale == 1f && yscale == 1f)
			{
				state = stateType.state_up;					
				didPopUp();
			}
		}
		if (state ==  stateType.popping_down)
		{
			// With animation disabled, the menu closes on the first frame of popping_down without
			// waiting for the scale.
			if (disableAnimation)
			{
				state = stateType.state_down;
				MooManager.menu_did_close(this);
				didPopDown();
			}
			else
			{
				
				float xscale = getScale().x;
				float yscale = getScale().y;
				if (xscale<0.01f)
				{
					xscale= 0f;
				}
				if (yscale<0.01f)
				{
					yscale = 0f;
				}
				
				setScale(xscale, yscale);
				if (Mathf.Approximately( xscale , 0f) && Mathf.Approximately(yscale , 0f))
				{
					state = stateType.state_down;
					MooManager.menu_did_close(this);
					didPopDown();
				}
			}
		}
		// These checks run after the transitions above. So on the frame that reaches state_up,
		// safePoppingUp is skipped and safeUpdate runs.
		if (state == stateType.popping_up)
		{
			safePoppingUp();
		}
		if (state == stateType.state_up)
		{
			safeUpdate();
		}
	}

	public virtual void safePoppingUp()
	{
	}
	
	public virtual void safeUpdate()
	{
		Debug.Log("unhandled safeupdate "+name);
	}
	
	void FixedUpdate()
	{
		if (state == stateType.state_up)
		{
			safeFixedUpdate();
		}
	}
	
	public virtual void safeFixedUpdate()
	{
	}
	
	public void setScale(float inX, float inY)
	{
		transform.localScale = new Vector3(inX, inY, 1f);
	}
	
	public Vector2 getScale()
	{
		return new Vector2(transform.localScale.x, transform.localScale.y);
	}
	
	public virtual void didPopUp()
	{
		clearTweenie();
	}
	
	public virtual void didPopDown(bool forced = false)
	{
		gameObject.SetActive(false);
		clearTweenie();
	}
	public bool disableAnimation = false;
	public bool isOverlay = false;
	public bool hideOthers = true;

	/// <summary>
	/// Acts only on a closed or closing menu. A call while opening or open does nothing.
	/// </summary>
	public virtual void popUp()
	{
		if (state==stateType.popping_down || state == stateType.state_down)
		{
			checkSubComponents();
			if (clickGuard)
			{
				if (doAnimation)
				{
					clickGuard.transform.localScale = new Vector3(0f, 1f, 1f);
					Tweenie.makeTweenie().tween(0f, 1f, callback_clickguard, true, 4f, "clickguard:"+name);
				}
				else
				{
					clickGuard.transform.localScale = new Vector3(2f, 1f, 1f);
				}
			}
			if (adHolder)
			{
				adHolder.unset();
			}
			updateAdMob();
			
			// Passing through state_down sends parentPoppedDown before popping_up sends
			// parentPoppingUp, even if the menu was already down.
			state = stateType.state_down;			
			clearTweenie();

			// With animation disabled, the scale starts at 1, so the next Update moves straight to
			// state_up.
			if (disableAnimation)
			{
				setScale(1f, 1f);
			}
			else
			{
				setScale(0f, 0f);
			}

			state = stateType.popping_up;
			gameObject.SetActive(true);
			if (!disableAnimation)
			{
				tweenMe(0f, 1f);
			}
		}
	}

	public void updateAdMob()
	{
		// topBanner wins when both flags are set. With neither set, the advert is hidden.
		if (topBanner)
		{
			AdHandler.showAdvert(true, true);
		}
		else if (bottomBanner)
		{
			AdHandler.showAdvert(false, true);
		}
		else
		{
			AdHandler.hideAdvert();
		}
	}

	/// <summary>
	/// Only an open or opening menu starts the shrink tween. Update later calls
	/// MooManager.menu_did_close when the scale reaches zero.
	/// </summary>
	public virtual void popDown(bool forced = false)
	{
		if (state == stateType.popping_up || state == stateType.state_up)
		{
			clearTweenie();
			state = stateType.popping_down; 
			tweenMe(1f, 0f);
		}	
		
		// A forced close sets state_down at once, whatever the prior state, and calls didPopDown
		// directly. It never reaches the MooManager.menu_did_close call in Update.
		if (forced)
		{
			state = stateType.state_down;
			didPopDown(forced);
		}
	}
}
