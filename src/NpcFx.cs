/*
 * Drives a car's lamp renderers from its NpcEngine. Update switches the brake lights on at Brake
 * 0.2 and off below 0.1, follows the engine's reverse flag, and starts a blink coroutine when
 * BlinkMode changes. Other scripts steer the blinkers only by setting BlinkMode, while headlights
 * are set directly through setHeadlight. The private flags remember the applied state, so
 * renderers are touched only on a change.
 */
using UnityEngine;
using System.Collections;

[RequireComponent (typeof(NpcEngine))]

public class NpcFx : MonoBehaviour {

	public Renderer BlinkerLeft;
	public Renderer BlinkerRight;
	public Renderer BrakeLights;
	public Renderer ReverseLights;
	public Renderer HeadLights;
	public BlinkModes BlinkMode;
	private BlinkModes lastBlinkMode = BlinkModes.None;
	private bool blink = false;
	private bool brake=false;
	private bool reverse=false;
	public bool canGlow;
	public float glowSize = 1;
	private NpcEngine engine;


	public enum BlinkModes {
		None,
		Left,
		Right,
		Hazard
	}

	// Use this for initialization
	void Start () {
		engine =GetComponent<NpcEngine>();
	}
	
	// Update is called once per frame
	void Update () {
		// The gap between 0.2 and 0.1 keeps the lights from flickering when Brake hovers near a
		// single value.
		if ( engine.Brake >=.2f && !brake) {brake=true;BrakeLights.enabled=brake;}
		else if ( engine.Brake <.1f && brake) {brake=false;BrakeLights.enabled=brake;}
		if (ReverseLights) {
			if ( engine.Reverse && !reverse) {reverse=true;ReverseLights.enabled=reverse;}
			else if ( engine.Reverse == false && reverse) {reverse=false;ReverseLights.enabled=reverse;}
		}
		// A blink coroutine starts only when the mode changes; the running loop ends after its
		// current cycle, once it sees the mode it was started for has gone.
		if ( BlinkMode != lastBlinkMode) {
			blink = false;
			switch ( BlinkMode ) {
				case BlinkModes.None:
					blink = false;
					break;
				case BlinkModes.Left:
					blink = true;
					StartCoroutine ( blinkProcess ( BlinkerLeft));
					break;
				case BlinkModes.Right:
					blink = true;
					StartCoroutine ( blinkProcess ( BlinkerRight));
					break;
				case BlinkModes.Hazard:
					blink = true;
					// A null renderer tells blinkProcess to flash both sides together.
					StartCoroutine ( blinkProcess ( null));
					break;
			}
			lastBlinkMode = BlinkMode;
		}

	}
	
	public void setHeadlight(bool active){
		if (HeadLights) {HeadLights.enabled=active;}
	}
	
	/// <summary>
	/// Each cycle is 0.4 s on and 0.4 s off, and the loop condition is checked only after the off
	/// phase, so a loop that ends leaves its lamps dark.
	/// </summary>
	IEnumerator blinkProcess( Renderer element) {
		bool hazard = element == null;
		BlinkModes mode = BlinkMode;
		while ( blink && BlinkMode == mode) {
			if ( hazard == false) {
				element.enabled = true;
				yield return new WaitForSeconds(.40f);
				element.enabled = false;
				yield return new WaitForSeconds(.40f);
			} else {
				BlinkerLeft.enabled = BlinkerRight.enabled = true;
				yield return new WaitForSeconds(.40f);
				BlinkerLeft.enabled = BlinkerRight.enabled = false;
				yield return new WaitForSeconds(.40f);
			}
		}
	}
}
