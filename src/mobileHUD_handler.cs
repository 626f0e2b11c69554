/*
 * Binds one on-screen HUD element to the role chosen by curButton. Presses arrive through OnPress,
 * which runs changeState to forward the input to whichever of CarMain, BikeControl and the
 * player's Motorcycle_Controller exist, and can pass the press on to a partner button through
 * double_notify. Update keeps the element in sync every frame: it shows or hides steering controls
 * to match the accelerometer setting, fills speed, health and debug labels, dims restore and
 * reload outside play, and reads gamepad buttons for large buttons. Each started instance joins a
 * shared static list so refresh can release and resync them together.
 */
using UnityEngine;
using System.Collections.Generic;
public class mobileHUD_handler : MonoBehaviour {

	public enum hudButtons{
		forward = 0,
		backward = 1,
		left = 2,
		right = 3,
		handbrake = 4,
		handbrake_tilt = 5,
		restoreCar = 6,
		camera = 7,
		speedometer = 8,
		exit = 9,
		healthbar = 10,
		debugBar = 11,
		debugLarge = 12,
		changecontrols = 13,
		nos = 14,
		reload = 15,
	}
	public hudButtons curButton;
	public bool largeButton = false;
	/// <summary>
	/// Shared by all instances; filled in Start and pruned of destroyed entries in refresh.
	/// </summary>
	static public List<mobileHUD_handler> currentList;
	static public bool pendingRestore = false;
	UILabel myUILabel;
	static mobileHUD_handler currentInstance = null;
	/// <summary>
	/// Walks the list backwards so RemoveAt does not skip the following entry. Each live button is
	/// released with changeState(false) and its Update is called directly, which also reaches
	/// buttons whose GameObject is inactive and so gets no Update from Unity, letting hidden
	/// steering controls reappear.
	/// </summary>
	public static void refresh()
	{
		if (currentList != null) {
			if (currentList.Count > 0) {
				for (int i = currentList.Count - 1; i >= 0; i--) {
					if (currentList [i] == null) {
						currentList.RemoveAt (i);
						continue;

					}
					currentList [i].changeState (false);
					currentList [i].Update ();
				}
			}
		}
	}
	void Start ()
		{
		if (currentList == null) {
			currentList = new List<mobileHUD_handler> ();
		}
		currentList.Add (this);
		// Any button starting clears the pending restore flag for all of them.
		pendingRestore = false;
				
		}
		
	void Update ()
		{
		bool currentUpdate = false;

		switch (curButton) {
		case (hudButtons.backward):
			// The large backward button also answers gamepad button 0 on joysticks 1 to 4: press
			// brakes the motorcycle and sets backward with the third argument true, release clears
			// it with both flags false.
			if (largeButton) {
				if (Input.GetKeyDown ("joystick 1 button 0")
				    || Input.GetKeyDown ("joystick 2 button 0")
				    || Input.GetKeyDown ("joystick 3 button 0")
				    || Input.GetKeyDown ("joystick 4 button 0")) {
					if (Motorcycle_Controller.playerCar){Motorcycle_Controller.playerCar.useBrake(false);}
					if (CarMain.Instance != null)
			{
				CarMain.Instance.setKey("backward", true, true);
			}
					if (BikeControl.Instance != null)
			{
				BikeControl.Instance.setKey("backward", true, true);
			}
				}
				if (Input.GetKeyUp ("joystick 1 button 0")
				    || Input.GetKeyUp ("joystick 2 button 0")
				    || Input.GetKeyUp ("joystick 3 button 0")
				    || Input.GetKeyUp ("joystick 4 button 0")) {
					if (CarMain.Instance != null)
			{
				CarMain.Instance.setKey("backward", false, false);
			}
					if (BikeControl.Instance != null)
			{
				BikeControl.Instance.setKey("backward", false, false);
			}
				}

			}
			break;
		case (hudButtons.nos):
			// Gamepad button 1 fires nos with every flag false and sends the key "null"; button 2
			// fires nos with the last flag true and sends backward with state false.
			if (largeButton) {
				if (Input.GetKeyDown ("joystick 1 button 1") || Input.GetKeyDown ("joystick 2 button 1") || Input.GetKeyDown ("joystick 3 button 1") || Input.GetKeyDown ("joystick 4 button 1")) {
if (Motorcycle_Controller.playerCar){Motorcycle_Controller.playerCar.useNos(false,false,false,false,false);}
					if (CarMain.Instance != null){CarMain.Instance.setKey("null", false, true);}
					if (BikeControl.Instance != null){BikeControl.Instance.setKey("null", false, true);}
					}
				if (Input.GetKeyDown ("joystick 1 button 2")
				    || Input.GetKeyDown ("joystick 2 button 2")
				    || Input.GetKeyDown ("joystick 3 button 2")
				    || Input.GetKeyDown ("joystick 4 button 2")) {
if (Motorcycle_Controller.playerCar){Motorcycle_Controller.playerCar.useNos(false,false,false,false,true);}
					if (CarMain.Instance != null){CarMain.Instance.setKey("backward", false, true);}
					if (BikeControl.Instance != null){BikeControl.Instance.setKey("backward", false, true);}
					}
			}
			break;
		case (hudButtons.left):
			// Left, right and handbrake show only with accelerometer controls off, and SetActive
			// runs only when the state differs. A deactivated button gets no further Update from
			// Unity, so only refresh can bring it back.
			currentUpdate = !CarMain.accelerometerControls;
			if(gameObject.activeSelf!=currentUpdate)
			{gameObject.SetActive (currentUpdate);}
			break;
		case (hudButtons.right):
			currentUpdate = !CarMain.accelerometerControls;
			if(gameObject.activeSelf!=currentUpdate)
			{gameObject.SetActive (currentUpdate);}
			break;
		case (hudButtons.handbrake):
			currentUpdate = !CarMain.accelerometerControls;
			if (gameObject.activeSelf != currentUpdate)
			{
				gameObject.SetActive (currentUpdate);
			}
			break;
			
		case (hudButtons.handbrake_tilt):
			// The tilt handbrake is the reverse: shown only with accelerometer controls on.
			currentUpdate = CarMain.accelerometerControls;
			if(gameObject.activeSelf!=currentUpdate)
			{gameObject.SetActive (currentUpdate);}
			break;
			
		case(hudButtons.speedometer):
			if(myUILabel==null){myUILabel = GetComponent<UILabel>();}
			if(Motorcycle_Controller.playerCar!=null)
			{
								// Multiplies by 3.6 for the km/h label: 12.345 becomes 44.442 and
								// shows as "44.44km/h".
								myUILabel.text=(Motorcycle_Controller.playerCar.speedPercentClampedAbs*3.6f).ToString("#.##")+"km/h";
			}
			break;
		case(hudButtons.debugBar):
			if(myUILabel==null){myUILabel = GetComponent<UILabel>();}
			if(myUILabel!=null)
			{
				myUILabel.text = 	
"\n CAR"+
	CObjectManager.carGrid+" / "+
	CObjectManager.gridTimes.Count+
"\n ZC "+CObject.actveMoverCount+
"\n NUM"+CObjectManager.numActiveGrids;
			}
			break;
		case(hudButtons.debugLarge):
			if(myUILabel==null){myUILabel = GetComponent<UILabel>();}
			if(myUILabel!=null)
			{
				myUILabel.text = 
					CObjectManager.getDebugString;


			}
			break;
		

		
		case (hudButtons.healthbar):
			if (Motorcycle_Controller.playerCar != null)
			{
				// UIProgressBar takes values from 0 to 1.
				GetComponent<UIProgressBar>().value = Motorcycle_Controller.playerCar.carHealth;
				
			}

			break;

		
		case (hudButtons.reload):
					// Outside play the button is half transparent and its collider is off, so it
					// cannot be pressed.
					GetComponent<UIWidget> ().alpha = GameManager.playerInGame ? 1.0f : 0.5f;

			GetComponent<BoxCollider2D> ().enabled = GameManager.playerInGame;
			break;
		case (hudButtons.restoreCar):
			GetComponent<UIWidget> ().alpha = GameManager.playerInGame ? 1.0f : 0.5f;

			GetComponent<BoxCollider2D> ().enabled = GameManager.playerInGame;
			break;
			
		case(hudButtons.camera):
			break;
		
		}

	}	
/// <summary>
/// Partner button that receives every press and release of this one.
/// </summary>
public mobileHUD_handler double_notify =null;
public bool doubleNotifyRequiresSpeed = false;


/// <summary>
/// Ignores a call whose sender is this button. With doubleNotifyRequiresSpeed set, the press passes
/// on only while the player's speedPercentClamped is above 0.1, and never when there is no player
/// vehicle.
/// </summary>
public void externalNotify(bool state,mobileHUD_handler originalSender=null){
	if (originalSender != this) {
		bool doubleActivate = true;
		if(doubleNotifyRequiresSpeed){
			doubleActivate = Motorcycle_Controller.playerCar!=null&&Motorcycle_Controller.playerCar.speedPercentClamped>0.1f;
		}
		if(doubleActivate){
		OnPress(state);
		}
		}
	}
	public void OnPress (bool state)
		{
		changeState (state);
		if(double_notify!=null){
			// Presses the partner too, with this button as the sender.
			double_notify.externalNotify(state,this);
		}
		}
	
	/// <summary>
	/// Applies one press (true) or release (false) for this button's role. Steering and pedal roles
	/// pass state straight to setKey with the third argument false; nos, brake and the menu-style
	/// roles act only on press.
	/// </summary>
	private void changeState (bool state)
		{
		// Set to 25 on every press and release, and for every button refresh touches.
		FrameTicker.fullUpdateFrames=25;
		switch (curButton)
				{
		case (hudButtons.forward):
			{
				if (CarMain.Instance != null)
			{
				CarMain.Instance.setKey("forward", state, false);
			}
				if (BikeControl.Instance != null)
			{
				BikeControl.Instance.setKey("forward", state, false);
			}
		
					break;
				}
		case (hudButtons.nos):
			{
				if (Motorcycle_Controller.playerCar && state)
				{

					Motorcycle_Controller.playerCar.useNos(false,false,false,false,false);
				}
				break;
			}
		case (hudButtons.backward):
							{					
					if (Motorcycle_Controller.playerCar && state)
					{
						Motorcycle_Controller.playerCar.useBrake(false);
					}
			if (CarMain.Instance != null)
			{
				CarMain.Instance.setKey("backward", state, false);
			}
					if (BikeControl.Instance != null)
			{
				BikeControl.Instance.setKey("backward", state, false);
			}
	break;
				}
		case (hudButtons.left):
			{
					if (CarMain.Instance != null)
			{
				CarMain.Instance.setKey("left", state, false);
			}
					if (BikeControl.Instance != null)
			{
				BikeControl.Instance.setKey("left", state, false);
			}
		
					break;
				}
		case (hudButtons.right):
			{
					if (CarMain.Instance != null)
			{
				CarMain.Instance.setKey("right", state, false);
			}
					if (BikeControl.Instance != null)
			{
				BikeControl.Instance.setKey("right", state, false);
			}
			break;
				
				}
		case (hudButtons.handbrake):
			{if (CarMain.Instance != null)
			{
				CarMain.Instance.setKey("handbrake", state, false);
			}
					if (BikeControl.Instance != null)
			{
				BikeControl.Instance.setKey("handbrake", state, false);
			}
					break;
					
				}
		case (hudButtons.exit):
			// Closes the settings popup if it is open, then moves to the garage.
			if(state)
			{
				if (Moo_Settings.self != null)
				{
					Moo_Settings.self.popDown (true);
				}

Screen_Manager.Instance.GotoGarage(false);
				

			}
break;
		case (hudButtons.restoreCar):
			if(state)
			{
				// Restores the player vehicle only when Moo_Settings.self exists, then closes that
				// popup.
				if(Moo_Settings.self!=null)
				{
						if(Motorcycle_Controller.playerCar!=null)
											{
											Motorcycle_Controller.playerCar.nativeRestore(false);
											}
					Moo_Settings.self.popDown(true);

				}
			}
			break;
		case (hudButtons.reload):
			if(state)
			{
								// A running mission is cancelled first, otherwise a running race;
								// either way the press ends after preloading an ad. With neither
								// running, reload restores the vehicle like restoreCar but passes
								// true.
								if(MissionManager.currentMission!=null)
								{
						MissionManager.cancelMission();
					AdHandler.doPreload();
					return;
								}
								if(RaceManager.currentRace!=null)
								{
						RaceManager.cancelRace(true);

					AdHandler.doPreload();

					return;

					

								}
				if (Moo_Settings.self != null)
				{
						if(Motorcycle_Controller.playerCar!=null)
					{
						Motorcycle_Controller.playerCar.nativeRestore(true);
					}

					Moo_Settings.self.popDown(true);
				}
			}
			break;
		case (hudButtons.handbrake_tilt):
			{
					if (CarMain.Instance != null)
			{
				CarMain.Instance.setKey("handbrake", state, false);
			}
					if (BikeControl.Instance != null)
			{
				BikeControl.Instance.setKey("handbrake", state, false);
			}
					
					break;
				}
		case (hudButtons.changecontrols):
			{
				if(state)
				{
				Moo_Settings.show();

				}
			
				break;
			}
		case  (hudButtons.camera):
			{
				if (state)
				{
					CameraSwitch.Instance.doCameraSwitch(true);
				}

				break;
			}

		




				}

		}

}
