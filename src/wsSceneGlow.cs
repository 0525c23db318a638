using UnityEngine;
using System.Collections;

public class wsSceneGlow : MonoBehaviour{
	/// <summary>
	/// Color of the flare.
	/// </summary>
	public Color color = Color.white;
	
	/// <summary>
	/// The disable type.
	/// </summary>
	public DisableTypeCollection DisableType;
	
	/// <summary>
	/// Flare disabling collection.
	/// </summary>
	public enum DisableTypeCollection{
		Never,
		Instant,
		Fade
	}
	
	/// <summary>
	/// The intensity controls.
	/// </summary>
	public IntensityParam Intensity;
	
	///<summary>
	///Stores current flare intensity, fade speed and transition type.
	///</summary>
	[System.Serializable]
	public class IntensityParam{
		public Type changeType;
		
		/// <summary>
		/// current intensity
		/// </summary>
		public float current;
		
		/// <summary>
		/// wanted   intensity
		/// </summary>
		public float wanted;
		
		/// <summary>
		/// override   intensity
		/// </summary>
		public float overrideAd;
		
		/// <summary>
		/// initial   intensity
		/// </summary>
		public float initial = 1;
		
		/// <summary>
		/// The fade speed.
		/// </summary>
		public float changeSpeed = 2;
		
		/// <summary>
		/// Flare intensity change/transition type.
		/// </summary>
		public enum Type{
			Instant,
			Fade
		}
	}
	
	/// <summary>
	/// The animator control.
	/// </summary>
	public bool AnimControlled;
	
	/// <summary>
	/// Set from outside when AnimControlled; off shrinks the visibility range so the glow is
	/// hidden.
	/// </summary>
	[HideInInspector]
	public bool animSwitchOnOff;
	
	/// <summary>
	/// The visibility range of the flare.
	/// </summary>
	public float visibilityRange = 200;
	
	/// <summary>
	/// The zoom control.
	/// </summary>
	public Zooming Zoom;
	
	[System.Serializable]
	public class Zooming{
		public bool 		enable;
		public bool 		lowerIntensity;
		
		public float 		minZoom 			= 0.3f;
		public float 		maxZoom 			= 2f;
		
		public float 		minDist 			= 1f;
		public float 		maxDist 			= 6f;
	}
	
	private GameObject		flare;
	
	private Material		material;
	private Vector2			origScalar;
	
	private bool			autoActiveState		= true;
	private Transform		observer;
	private float			observerDist;
	private float			observerDistClamped;
	
	private bool			lookingForCam;
	private float 			staticZoomFac;
	private float 			storedVisRange;
	private RaycastHit 		detector;
	
	private void Start(){
		flare 												= gameObject;
		material 											= flare.GetComponent<Renderer>().material;
		material.SetColor("_TintColor", 					color);
		origScalar 											= new Vector2(flare.transform.localScale.x, flare.transform.localScale.y);
		
		storedVisRange 										= visibilityRange;
		
		// Starts fully at initial so there is no fade-in on the first frame.
		Intensity.current 									= Intensity.wanted = Intensity.initial;
	}
	/// <summary>
	/// Camera.current can be null outside rendering, so this waits until a camera is known.
	/// </summary>
	private IEnumerator waitForCam(){
		while(Camera.current == null) yield return new WaitForEndOfFrame();
		
		observer 											= Camera.current.transform;
		lookingForCam 										= false;
	}
	
	private void Update(){
		if(observer != null){
			// With Never, intensity, alignment and zoom are left unchanged; only distance and
			// renderer visibility are updated.
			if(DisableType != DisableTypeCollection.Never){
				switch(Intensity.changeType){					
					case IntensityParam.Type.Fade:
						fadeIntensity();
						break;
					case IntensityParam.Type.Instant:
						Intensity.current = Intensity.wanted;
						break;
					default:
						Intensity.changeType = IntensityParam.Type.Instant;
						break;
				}
				
				if(AnimControlled) 
					visibilityRange 							= animSwitchOnOff ? storedVisRange : 0.01f;
				
				Align();
				Disabling();
				ApplyIntensity();
				if(Zoom.enable) zoomCalculation();
			}
			
			// Distance is measured after Disabling, so the raycast and range check use the
			// previous frame's value.
			observerDist 										= Vector3.Distance(flare.transform.position, observer.position);
			
			// The renderer is hidden whenever intensity reaches zero, saving draw cost on faded
			// glows.
			flare.GetComponent<Renderer>().enabled 				= Intensity.current > 0;
		} 
		else if(!lookingForCam){
			StartCoroutine(waitForCam());
			lookingForCam = true;
		}
	}
	
	private void Align(){
		flare.transform.LookAt(observer.transform.position);
	}
	
	/// <summary>
	/// Alpha is zero and brightness comes from scaled RGB, e.g. intensity 0.5 halves each channel.
	/// </summary>
	private void ApplyIntensity(){
		Color fadedCol 										= new Color(color.r * Intensity.current, 
																		color.g * Intensity.current, 
																		color.b * Intensity.current, 0);
		material.SetColor("_TintColor", 					fadedCol);
	}
	
	private void fadeIntensity(){
		// Values are compared at two decimals so the lerp can stop rather than creep forever.
		// A hidden glow (autoActiveState false) fades toward overrideAd, a shown one toward wanted.
		bool cancelFade 									= !autoActiveState 
															? Mathf.Round(Intensity.current * 100) / 100 == Mathf.Round(Intensity.overrideAd * 100) / 100
															: Mathf.Round(Intensity.current * 100) / 100 == Mathf.Round(Intensity.wanted * 100) / 100;
		if(!cancelFade){
			Intensity.current 									= autoActiveState
																? Mathf.Lerp(Intensity.current, Intensity.wanted, 				 Time.deltaTime * Intensity.changeSpeed) 
																: Mathf.Lerp(Intensity.current, Intensity.overrideAd,            Time.deltaTime * Intensity.changeSpeed);
			
			// Snaps near 0 and near 1 so the asymptotic lerp reaches its end values.
			if(Intensity.current < 0.005f) 						Intensity.current = 0;
			if(Intensity.current > 0.995f) 						Intensity.current = 1;
		}
	}
	
	private void Disabling(){
		// The ray goes along forward, which Align pointed at the camera; length is at least 1 so a
		// very close observer still gets a test.
		if(Physics.Raycast(transform.position, transform.forward, out detector, Mathf.Max(observerDist, 1))){				//center ray hits a non-transparent solid
			autoActiveState 									= false;
			switch(DisableType){
				case DisableTypeCollection.Fade:
					Intensity.overrideAd 							= 0;
					break;
				case DisableTypeCollection.Instant:
					// Instant also sets wanted, so both fade modes converge on the same target.
					Intensity.wanted = Intensity.overrideAd 		= 0;
					break;
			}
		}
		else{
			if(observerDist < visibilityRange){ 												//ondemand-camera ist weniger entfernt von der lensflare als visibility range
				autoActiveState 								= true;
				switch(DisableType){
					case DisableTypeCollection.Fade:
						Intensity.overrideAd 						= Intensity.initial;
						break;
					case DisableTypeCollection.Instant:
						Intensity.wanted = Intensity.overrideAd 	= Intensity.initial;
						break;
				}
			}
			else{
				autoActiveState 								= false; 
				switch(DisableType){
					case DisableTypeCollection.Fade:
						Intensity.overrideAd 						= 0;
						break;
					case DisableTypeCollection.Instant:
						Intensity.wanted = Intensity.overrideAd 	= 0;
						break;
				}
			}			
		}
	}
	
	private void zoomCalculation(){
		// Clamping keeps the zoom factor inside minZoom..maxZoom.
		observerDistClamped 						= Mathf.Clamp(observerDist, Zoom.minDist, Zoom.maxDist);
		staticZoomFac 								= getZoomFactor();
		flare.transform.localScale         			= new Vector3(origScalar.x * staticZoomFac, origScalar.y * staticZoomFac, 1);

		// Farther glows get dimmer, floored at 0.3: at maxDist 6 and distance 3 initial becomes
		// 0.5.
		if(Zoom.lowerIntensity) 					Intensity.initial = Mathf.Clamp(1 - Mathf.Clamp01(observerDistClamped / Zoom.maxDist), 0.3f, 1);
	}
	
	private float getZoomFactor(){
		// Linear map from distance to scale: defaults give 0.3 at 1 unit and 2 at 6 units.
		return Zoom.minZoom + (observerDistClamped - Zoom.minDist) * (Zoom.maxZoom - Zoom.minZoom) / (Zoom.maxDist - Zoom.minDist);
	}
}
