/*
 * Runs a police car's siren lights, animation and sound from the public mode field, which
 * NpcPolice sets. Update reapplies sirenMode only when mode differs from lastMode. While the siren
 * is not Off, both siren transforms are turned to the camera's rotation every frame. Start forces
 * Off first, so every light and clip starts stopped.
 */
using UnityEngine;

public class NpcPoliceFx : MonoBehaviour {

	public enum Mode {Off, Mute, Slow, Fast};

	public Mode mode;
	private Mode lastMode;

	public Transform SirenLeft;
	public Transform SirenRight;
	public Animation Control;
	public AudioSource AudioSlow,AudioFast,AudioDisable;
	private Transform Cam;

	// Use this for initialization
	void Start () {

		mode = Mode.Off;
		lastMode = mode;

		// Uses the first Camera found at Start; align follows that camera from then on.
		Cam = FindObjectOfType<Camera>().transform;
		AudioSlow.mute = AudioFast.mute = false;

		sirenMode(Mode.Off);
	}
	
	// Update is called once per frame
	void Update () {
		if ( mode != Mode.Off) {align();}
		if ( mode != lastMode) {
			sirenMode( mode);
			lastMode = mode;
		}
	}
	
	void align() {
		Quaternion align = Quaternion.Euler( Cam.eulerAngles.x, Cam.eulerAngles.y, Cam.eulerAngles.z);
		SirenLeft.transform.rotation = SirenRight.transform.rotation = align;
	}
	
	/// <summary>
	/// Each mode stops the clips it does not use. Mute shows the lights and the slow animation with
	/// no sound, and Off also stops the animation.
	/// </summary>
	void sirenMode ( Mode setMode) {
		switch ( setMode ) {
			case Mode.Off:
				Control.Stop();
				SirenLeft.GetComponent<Renderer>().enabled = SirenRight.GetComponent<Renderer>().enabled = false;
				AudioDisable.Stop();
				AudioSlow.Stop();
				AudioFast.Stop();
				break;
			case Mode.Mute:
				SirenLeft.GetComponent<Renderer>().enabled = SirenRight.GetComponent<Renderer>().enabled = true;
				Control.Play("police_siren_slow");
				AudioDisable.Stop();
				AudioSlow.Stop();
				AudioFast.Stop();
				break;
			case Mode.Slow:
				SirenLeft.GetComponent<Renderer>().enabled = SirenRight.GetComponent<Renderer>().enabled = true;
				Control.Play("police_siren_slow");
				AudioDisable.Stop();
				AudioSlow.Play();
				AudioFast.Stop();
				break;
			case Mode.Fast:
				SirenLeft.GetComponent<Renderer>().enabled = SirenRight.GetComponent<Renderer>().enabled = true;
				Control.Play("police_siren_fast");
				AudioDisable.Stop();
				AudioSlow.Stop();
				AudioFast.Play();
				break;
		}
	}
}
