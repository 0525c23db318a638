/*
 * A signal whose State is set from outside. Update reacts only when State differs from lastState
 * and, for Stop and Go, picks a transition by the previous state. Coroutines switch the red,
 * yellow and green renderers after a delay, then set the stop flag. They also move the child
 * "trigger" collider to layer 11 when stopping, or to layer 2, Unity's Ignore Raycast layer, when
 * passable.
 */
using UnityEngine;
using System.Collections;

public class TrafficLight : MonoBehaviour {

	public enum States { Off,Free,Stop, Go }	
	/// <summary>
	/// lastState starts as Off, the enum's default, so with State left at Free the first Update
	/// takes the Free branch and starts blinking.
	/// </summary>
	States lastState;
	public States State = States.Free;	
	
	[HideInInspector] public bool stop;
	public Renderer[] LightChipsRed;
	public Renderer[] LightChipsYellow;
	public Renderer[] LightChipsGreen;
	bool hasMultiple;
	BoxCollider zone;
	void Start(){
		// With more than three renderers in total, every chip in each array is toggled; otherwise
		// only element 0 of each array is used.
		hasMultiple = ((LightChipsRed.Length + LightChipsYellow.Length + LightChipsGreen.Length) > 3);
		disableAllChips ();
		
		zone = transform.Find("trigger").GetComponent<BoxCollider> ();
	}
	void Update(){
		// only fire on state change
		if (State != lastState) {
			switch (State) {
			case States.Off:disableAllChips();
				lastState = States.Off;		
				stop = false;
				zone.gameObject.layer = 2;
				break;		
			case States.Free:	disableAllChips ();
				StartCoroutine(yellowPhase());
				lastState = States.Free;		
				stop = false;
				zone.gameObject.layer = 2;
				break;
			
			case States.Stop: // depends on current state, which routine is fired
				// lastState is updated at once, while stop and the layer change only when the
				// started coroutine ends.
				switch(lastState){
				case States.Off:disableAllChips();
					toggleRed(true);
					lastState = States.Stop;
					stop = true;
					zone.gameObject.layer = 11;
					break;
				case States.Free: // sudden red ground stop
					StartCoroutine(redPhaseFromFree());
					lastState = States.Stop;
					break;
				case States.Go:		 // natural yellow forerun
					StartCoroutine(redPhaseRegular());
					lastState = States.Stop;
					break;
				}
				break;
			
			case States.Go:switch(lastState){
				case States.Off:disableAllChips();
					toggleGreen(true);
					lastState = States.Go;
					stop = false;
					zone.gameObject.layer = 2;
					break;
				case States.Free: // sudden green ground stop
					StartCoroutine(greenPhaseFromFree());
					lastState = States.Go;
					break;
				case States.Stop:		 // natural yellow forerun
					StartCoroutine(greenPhaseRegular());
					lastState = States.Go;
					break;
				}
				break;
			}
			
			
		}
	}
	
	IEnumerator yellowPhase(){			
		// Blinks with a 1.5 s period until State leaves Free; yellow is not lit again once State
		// has changed, since the next phase handles it.
		while(State == States.Free){
			toggleYellow(false);
			yield return new WaitForSeconds(.75f);
			if (State == States.Free) toggleYellow(true);
			yield return new WaitForSeconds(.75f);
		}
	}
	
	IEnumerator redPhaseRegular(){
		toggleYellow(true);
		// Yellow comes on beside the still-lit green for three seconds, then green and yellow go
		// out and red lights.
		yield return new WaitForSeconds(3);
		toggleGreen(false);
		toggleYellow(false);
		toggleRed(true);
		stop = true;
		zone.gameObject.layer = 11;
	}
	IEnumerator redPhaseFromFree(){
		// If the blink cycle left yellow lit, it stays lit for 0.75 s before going out; otherwise
		// the light stays dark for 1 s before red.
		if(LightChipsYellow[0].enabled){	
			yield return new WaitForSeconds(.75f);
			toggleYellow(false);
		}else{yield return new WaitForSeconds(1);}
		
		toggleRed(true);
		stop = true;
		zone.gameObject.layer = 11;
	}
	
	IEnumerator greenPhaseRegular(){
		toggleYellow(true);
		// Here yellow joins the lit red for three seconds, then both go out and green lights.
		yield return new WaitForSeconds(3);
		toggleRed(false);
		toggleYellow(false);
		toggleGreen(true);
		stop = false;
		zone.gameObject.layer = 2;
	}
	IEnumerator greenPhaseFromFree(){
		if(LightChipsYellow[0].enabled){
			yield return new WaitForSeconds(.75f);
			toggleYellow(false);
		}else{yield return new WaitForSeconds(1);}
		toggleGreen(true);
		stop = false;
		zone.gameObject.layer = 2;
	}
	
	// LightChip Toggle //
	void disableAllChips(){
		if(hasMultiple){
			foreach(Renderer Rend in LightChipsRed) Rend.enabled = false;		
			foreach(Renderer Rend in LightChipsYellow) Rend.enabled = false;	
			foreach(Renderer Rend in LightChipsGreen) Rend.enabled = false;	
		}else{			
			LightChipsRed[0].enabled = 
			LightChipsGreen[0].enabled = 
			LightChipsYellow[0].enabled = false;	
		}
	}
	void toggleRed(bool state){		
		if(hasMultiple)
			foreach(Renderer Rend in LightChipsRed) Rend.enabled = state;
		else LightChipsRed[0].enabled = state;
	}

	void toggleYellow(bool state){
		if(hasMultiple)
			foreach(Renderer Rend in LightChipsYellow) Rend.enabled = state;
		else LightChipsYellow[0].enabled = state;
	}
	
	void toggleGreen(bool state){
		if(hasMultiple)
			foreach(Renderer Rend in LightChipsGreen) Rend.enabled = state;
		else LightChipsGreen[0].enabled = state;
	}	
	
}
