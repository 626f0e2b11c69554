/*
 * Flashes a police vehicle's lens flares on staggered timers and plays its siren. Start works out
 * whether the vehicle is AI, sets the on state from startEnabled, builds one SirenTiming per flare
 * and sets up audio; the player's copy is published as Instance so enableIfNotEnabledLol can
 * switch it on. Update counts each flare down and flips its brightness between zero and
 * brightness, re-arming all timers once the last flare fires.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;



public class SirenTiming
{
private float _timer = 0;
private bool _enabled = false;

public bool enabled{
get{return _enabled;}
set{_enabled=value;}
}
public float timer{
get{return _timer;}
set{_timer=value;}
}
}

public class policeSirens : MonoBehaviour {
public int vehicleID = 0;
public AudioSource sirenAudio;
public static policeSirens Instance;
public static void enableIfNotEnabledLol(){
if (Instance != null && !Instance.moop_enabled) {
	Instance.ToggleSirens();
}
}
public bool startEnabled = false;
public bool moop_enabled = true;
	
	[SerializeField]
	public List<LensFlare> Sirens = new List<LensFlare>();
	List<SirenTiming> SirenTimer = new List<SirenTiming>();

	public float brightness = 0.5f;

/// <summary>
/// Uses the nearest parent Motorcycle_Controller's isAI; with none found the vehicle counts as AI
/// and never becomes Instance.
/// </summary>
private bool checkIfAI(){
	for(Transform thisT = this.transform.parent; thisT != null; thisT = thisT.parent){
	Motorcycle_Controller bc = thisT.GetComponent<Motorcycle_Controller>();
	if(bc!=null){
		return bc.isAI;
	}
	}
	return true;
}

void Start () {
	bool isAI = checkIfAI();

if(GameManager.Instance==null){
	this.enabled = false;
}
else{


moop_enabled = startEnabled;

	if (!isAI) {
			Instance = this;	
	}
SirenCounterReset(true);

	if (GameManager.playerInGame&&startEnabled) {
			if (sirenAudio != null) {
				sirenAudio.PlayDelayed(1f);
			}	
		
			
	} else {
if(sirenAudio!=null){
sirenAudio.Stop();
sirenAudio.enabled = false;}
		}
	
	setLightState(moop_enabled);
}
}
void OnDisable(){
	if (Instance == this) {
		Instance = null;
	}
}

/// <summary>
/// Called with true once in Start to add one timer per flare, since Update stays idle until the
/// counts match. Delays follow vehicleID: 5 with six flares gives 0, 0, 0.15, 0.15, 0.15, 0.25;
/// other IDs leave timers unchanged.
/// </summary>
void SirenCounterReset(bool init){
	if (Sirens.Count > 0) {
		for (int i = 0; i < Sirens.Count; i++) {
			if (init) {
				SirenTimer.Add(new SirenTiming());
			}
			SirenTimer [i].enabled = true;
			switch (vehicleID) {
			case 1:
				SirenTimer [i].timer = 0.2f;
				break;
			case 2:
				SirenTimer [i].timer = 0.15f;
				break;
			case 3:
				SirenTimer [i].timer = (i >= 2) ? 0.35f : 0;
				break;
			case 4:
				SirenTimer [i].timer = (i >= 2) ? 0.35f : 0;
				break;
			case 5:
				SirenTimer [i].timer = (i >= 2) ? ((i >= 5) ? 0.25f : 0.15f) : 0;
				break;
			case 6:
				SirenTimer [i].timer = (i >= 2) ? ((i >= 5) ? 0.5f : 0.25f) : 0;
				break;
			}
	
		}
	}
}
public void ToggleSirens(){
moop_enabled=!moop_enabled;
setLightState(moop_enabled);
// Audio restarts only when switching on; switching off just disables the source.
if(sirenAudio!=null){
sirenAudio.enabled=moop_enabled;
if (moop_enabled){sirenAudio.Play();}}
}

void setLightState(bool state){
foreach(LensFlare lensf in Sirens){
	lensf.enabled = state;
}
}

	
	void Update () {
		if (!moop_enabled) {
			return;
		}

	if (Sirens.Count <= 0) {
			return;
		}

	if (SirenTimer == null || SirenTimer.Count != Sirens.Count) {
			return;
		}
		
	for (int i = 0; i < Sirens.Count; i++) {
			if (SirenTimer [i].enabled) {
				SirenTimer [i].timer -= Time.deltaTime;
			}
			if (SirenTimer [i].timer <= 0 && SirenTimer [i].enabled) {
				SirenTimer [i].enabled = false;
				// The last flare to fire re-arms every timer, so flares with delay 0 flip again on
				// the next frame.
				if (i == Sirens.Count - 1) {
					SirenCounterReset(false);
				}
				
				if (Sirens [i].brightness > 0) {
					Sirens [i].brightness = 0;
				} else {
					Sirens [i].brightness = brightness;
				}

			}
		}

	}
}
