/*
 * Sets a car's engine, rolling and brake loops each frame from NpcEngine speed and brake, and
 * plays a timed horn on request. The engine and rolling loops start in Start and keep playing,
 * with only their volume and pitch changing.
 */
using UnityEngine;
using System.Collections;

[RequireComponent (typeof(NpcEngine))]

public class NpcSound : MonoBehaviour {

	[System.Serializable]
	public class NpcCarAudio {
		public AudioSource source;
		public float volume = 1;
		public float pitch = 1;
		public Vector2 VolumeRange = new Vector2( .3f,1);
	}

	public NpcCarAudio Engine;
	public AnimationCurve EnginePitch;
	public NpcCarAudio Rolling;
	public AnimationCurve RollingPitch;
	public NpcCarAudio Brake;

	public NpcCarAudio Horn;
	public NpcCarAudio Crash;

	private float kmh;
	private NpcEngine engine;
	/// <summary>
	/// Counts down from 1 over the first second and is subtracted from each volume, so the sounds
	/// fade in after spawn.
	/// </summary>
	private float fadeIn=1;

	// Use this for initialization
	void Start () {
		engine = GetComponent<NpcEngine> ();
		Engine.source.Play ();
		Rolling.source.Play ();
		Engine.source.mute = Crash.source.mute = Horn.source.mute = Brake.source.mute = Rolling.source.mute = false;
	}
	
	// Update is called once per frame
	void Update () {
		kmh = engine.Kmh;
		if ( fadeIn > 0 ) {
			fadeIn -=Time.deltaTime;
		} else {
			fadeIn = 0;
		}
		// Rolling grows louder with speed while the engine grows quieter. Example at 20 km/h:
		// rolling 0.5 and engine about 0.67, each clamped to its VolumeRange before the fade is
		// subtracted.
		Rolling.source.volume = Mathf.Clamp ( kmh/40f,Rolling.VolumeRange.x , Rolling.VolumeRange.y) - fadeIn;
		Rolling.source.pitch = RollingPitch.Evaluate ( kmh);
		Engine.source.volume = Mathf.Clamp ( 1-kmh/60f, Engine.VolumeRange.x, Engine.VolumeRange.y) - fadeIn;
		Engine.source.pitch = EnginePitch.Evaluate ( kmh);
		// Above half brake, the squeal scales with brake and with speed up to 20 km/h, capped at
		// Brake.volume. After release it fades by 2 per second and then stops.
		if ( engine.Brake > .5f) {
			if ( !Brake.source.isPlaying ) {Brake.source.Play();}
			Brake.source.volume = Mathf.Clamp(engine.Brake * Mathf.Clamp01 ( kmh/20f), 0, Brake.volume) - fadeIn;
		} else if ( Brake.source.volume > 0 ) {
			Brake.source.volume = Brake.source.volume - Time.deltaTime*2;
		} else if ( Brake.source.isPlaying) { 
			Brake.source.Stop();
		}
	}
	
	public void soundHorn( float time) {
		// A request made while the horn is already playing is ignored.
		if ( !Horn.source.isPlaying ) {StartCoroutine ( playHorn( time));}
	}
	
	IEnumerator playHorn ( float time) {
		Horn.source.Play ();
		yield return new WaitForSeconds ( time);
		Horn.source.Stop();
	}
}
