/*
 * Drives a Unity camera that follows a car's target object in one of five view modes. Each
 * LateUpdate first settles the mode, switching to Reverse while the reverse flag is set and
 * forcing Static while a shot placed by switchToStatic is held. It then positions the camera: a
 * damped chase in Far, Wide and Reverse, a mount that moves with the target in Near, and a fixed
 * placed shot in Static. A shared factor, translateFac, rises with speed while gas is held and
 * falls at low speed, and it blends each mode's rest values toward its speed values. Coroutines
 * run field-of-view transitions, the slow drift of a static shot and its timed release.
 */
using UnityEngine;
using System.Collections;

public class CameraController : MonoBehaviour {

    public Transform camTarget; // Player Object
	public ViewModes ViewMode;
    /// <summary>
    /// Holds the mode to return to once reverse or a static shot ends.
    /// </summary>
    private ViewModes cacheMode; // Cache default view mode for temporary reverse cam
    /// <summary>
    /// Rate per second for applyFov; 0.8 makes a transition take 1.25 seconds.
    /// </summary>
    public float fovApplySpeed = 0.8f;
    /// <summary>
    /// Speed in the same units as kmh; translateFac only rises above it and only falls at or below
    /// it.
    /// </summary>
    public float TransitionSpeed = 60f;
    
    public CamValues DefaultValues,SpeedValues,ReverseValues;

    [System.Serializable]
    public class CamValues
    {
        public float Distance = 6f;
        public float Height = 1.6f;
        /// <summary>
        /// This is a height offset added to the look-at point, not an angle: with Height 1.6 and
        /// Pitch -1.65 the camera looks 0.05 below the target's height.
        /// </summary>
        public float Pitch = -1.65f;
        public float Fov = 35f;
    }

    public CamValues WideValues = new CamValues() { Distance = 10.5f, Height = 4f, Pitch = -2.95f, Fov = 30f };
    public CamValues WideSpeedValues = new CamValues() { Distance = 10.5f, Height = 5f, Pitch = -3.75f, Fov = 35f };
    /// <summary>
    /// Start overwrites this from the target's own local position.
    /// </summary>
    public Vector3 WideTarget = new Vector3(0f, 1.75f, 0.55f);
    
    /// <summary>
    /// In Near the target, and the camera with it, slides from NearCam at rest toward NearTarget at
    /// full translateFac.
    /// </summary>
    public Vector3 NearCam = new Vector3(0f, 1.5f, 0.28f), NearTarget = new Vector3(0f, 1.75f, 0.55f);
    public Range NearPitchRange = new Range() { Min = 13.5f, Max = 21.5f }, NearFovRange = new Range() { Min = 30f, Max = 40f };

    [HideInInspector]
    public float distance = 6.0f, height = 1.6f, yawAngle, pitchAngle = -1.65f, fov = 35f;
    /// <summary>
    /// The damping values are per-second rates for the lerps in LateUpdate; translateFac stays
    /// within 0 to 1 and is shared by Far, Near and Wide, so a mode switch keeps the speed blend.
    /// </summary>
    private float rotationDamping = 4.5f, heightDamping = 6.0f, translateFac;

    private bool releaseStatic = false; // Release static view if true
    private bool fovIsLerping = false;
    [HideInInspector]
    public float x = 0, y=0;
    
	private  float currentYawRotationAngle = 0, wantedYawRotationAngle=0, currentHeight=0, wantedHeight=0;
	[HideInInspector]
	public Transform myTransform,myStaticTransform;
	private Quaternion rotation;
    private bool useStaticTarget = true; // Camera will look at set target

    [HideInInspector]
	public float kmh,steer, steerFac;
	[HideInInspector]
	public bool reverse,gas;

    private float lastFov;
    /// <summary>
    /// storeVec is the current drift destination, storeRef the anchor of the static shot, and
    /// cacheTarget the target's local position before any mode moves it.
    /// </summary>
    private Vector3 storeVec,storeRef,cacheTarget;
    private Range steerCutoff = new Range() { Min = -0.3f, Max = 0.3f };

    private void Start () {
		myTransform = transform;
		myStaticTransform = transform;
        // Near mounts the camera inside the car, and anything closer than one unit is not drawn.
        GetComponent<Camera>().nearClipPlane = 1;
        GetComponent<Camera>().farClipPlane = 250;
        GetComponent<Camera>().backgroundColor = Color.black;
        releaseStatic=true;
        // The player's car is spawned at runtime, so its target is looked up the way LateUpdate does.
        if (!camTarget) camTarget = GameObject.Find("camTarget").transform;
        // Captured before any mode moves the target, so Far and Reverse can put it back.
        cacheTarget = camTarget.localPosition;
        // For example, a cached position of (0, 2, 4) gives (0, 1, 1).
        WideTarget = new Vector3(0, cacheTarget.y * 0.5f, cacheTarget.z * 0.25f); //Inside cockpit
        distance = DefaultValues.Distance;
        height = DefaultValues.Height;
        yawAngle = 0;
        pitchAngle = DefaultValues.Pitch;
        fov = DefaultValues.Fov;
    }


    public void overrideFov(float fov)
    {
        StartCoroutine(applyFov(fov));
    }
    /// <summary>
    /// Lerps from the camera's current field of view to newFov over 1/fovApplySpeed seconds, while
    /// fovIsLerping stops LateUpdate from overwriting it.
    /// </summary>
    IEnumerator applyFov(float newFov)
    {
        fovIsLerping = true;
        float lerp = 0;
        float oldFov = GetComponent<Camera>().fieldOfView;
        
        while (lerp < 1)
        {
            lerp += Time.deltaTime * fovApplySpeed;
            GetComponent<Camera>().fieldOfView = Mathf.Lerp(oldFov, newFov, lerp);
            yield return new WaitForEndOfFrame();
        }
        fovIsLerping = false;
    }
    
    IEnumerator staticTimer(float duration)
    {
        yield return new WaitForSeconds(duration);
        releaseStatic = true;
    }
    
    /// <summary>
    /// Runs after Update, so the car's movement for this frame is already applied when the camera
    /// follows it.
    /// </summary>
    void LateUpdate() {
        if (camTarget) {

            if (releaseStatic)
            {
                // A released static shot gives back the mode it replaced.
                if (ViewMode == ViewModes.Static)
                    ViewMode = cacheMode;

                // cacheMode is written on entering reverse or the static shot, so releasing either
                // restores whatever mode was active before.
                if (reverse && ViewMode != ViewModes.Reverse)
                {
                    cacheMode = ViewMode;
                    ViewMode = ViewModes.Reverse;
                }

                if (!reverse && ViewMode == ViewModes.Reverse)
                {
                    ViewMode = cacheMode;
                }
            }
            else
            {
                // Until releaseStatic is set again, Static is forced every frame and reverse
                // switching is suspended. Reverse already holds the mode to go back to.
                if (ViewMode != ViewModes.Static && ViewMode != ViewModes.Reverse)
                    cacheMode = ViewMode;
                ViewMode = ViewModes.Static;
            }


            switch (ViewMode)
            {
                case ViewModes.Far:
                    camTarget.localPosition = cacheTarget;
                    translateFarValues();

                    // Keeps the steering offset below 180 degrees; for example 200 becomes -160.
                    if (yawAngle >= 180)
                        yawAngle -= 360;
                    wantedYawRotationAngle = camTarget.eulerAngles.y + yawAngle;
                    currentYawRotationAngle = myTransform.eulerAngles.y;

                    wantedHeight = camTarget.position.y + height;
                    currentHeight = myTransform.position.y;

                    // LerpAngle takes the short way across 0/360; at 60 fps the factor is about
                    // 0.075, closing roughly 7.5% of the gap each frame.
                    currentYawRotationAngle = Mathf.LerpAngle(currentYawRotationAngle, wantedYawRotationAngle, rotationDamping * Time.deltaTime);
                    currentHeight = Mathf.Lerp(currentHeight, wantedHeight, heightDamping * Time.deltaTime);
                    rotation = Quaternion.Euler(0, currentYawRotationAngle, 0);
                    myTransform.position = camTarget.position;
                    myTransform.position -= rotation * Vector3.forward * distance;
                    // Replacing only y lets height lag with its own damping, separate from the
                    // horizontal swing.
                    myTransform.position = new Vector3(myTransform.position.x, currentHeight, myTransform.position.z);
                    myTransform.LookAt(new Vector3(camTarget.position.x, camTarget.position.y + height + pitchAngle, camTarget.position.z));
                    // Once an overrideFov transition ends, the next frame sets the mode's fov
                    // again, so the override only lasts while it runs.
                    if (GetComponent<Camera>().fieldOfView != fov && !fovIsLerping)
                        GetComponent<Camera>().fieldOfView = fov;
                    break;

                case ViewModes.Reverse:
                    camTarget.localPosition = cacheTarget;
                    // Adding 180 puts the camera ahead of the car, looking back at it.
                    wantedYawRotationAngle = camTarget.eulerAngles.y + 180f;
                    currentYawRotationAngle = myTransform.eulerAngles.y;

                    wantedHeight = camTarget.position.y + ReverseValues.Height;
                    currentHeight = myTransform.position.y;

                    currentYawRotationAngle = Mathf.LerpAngle(currentYawRotationAngle, wantedYawRotationAngle, rotationDamping * Time.deltaTime);
                    currentHeight = Mathf.Lerp(currentHeight, wantedHeight, heightDamping * Time.deltaTime);
                    rotation = Quaternion.Euler(0, currentYawRotationAngle, 0);
                    myTransform.position = camTarget.position;
                    myTransform.position -= rotation * Vector3.forward * ReverseValues.Distance;
                    myTransform.position = new Vector3(myTransform.position.x, currentHeight, myTransform.position.z);
                    myTransform.LookAt(new Vector3(camTarget.position.x, camTarget.position.y + ReverseValues.Height + ReverseValues.Pitch, camTarget.position.z));
                    if (GetComponent<Camera>().fieldOfView != ReverseValues.Fov && !fovIsLerping)
                        GetComponent<Camera>().fieldOfView = ReverseValues.Fov;
                    break;
                	
                case ViewModes.Wide:
                    // Moving the target also changes the point the chase follows and looks at.
                    camTarget.localPosition = WideTarget;
                    translateWideValues();

                    if (yawAngle >= 180)
                        yawAngle -= 360;
                    wantedYawRotationAngle = camTarget.eulerAngles.y + yawAngle;
                    currentYawRotationAngle = myTransform.eulerAngles.y;

                    wantedHeight = camTarget.position.y + height;
                    currentHeight = myTransform.position.y;

                    currentYawRotationAngle = Mathf.LerpAngle(currentYawRotationAngle, wantedYawRotationAngle, rotationDamping * Time.deltaTime);
                    currentHeight = Mathf.Lerp(currentHeight, wantedHeight, heightDamping * Time.deltaTime);
                    rotation = Quaternion.Euler(0, currentYawRotationAngle, 0);
                    myTransform.position = camTarget.position;
                    myTransform.position -= rotation * Vector3.forward * distance;
                    myTransform.position = new Vector3(myTransform.position.x, currentHeight, myTransform.position.z);
                    myTransform.LookAt(new Vector3(camTarget.position.x, camTarget.position.y + height + pitchAngle, camTarget.position.z));
                    if (GetComponent<Camera>().fieldOfView != fov && !fovIsLerping)
                        GetComponent<Camera>().fieldOfView = fov;
                    break;

                case ViewModes.Near:
                    translateNearValues();
                    camTarget.localPosition = Vector3.Lerp(NearCam, NearTarget, translateFac);
                    myTransform.position = camTarget.position;
                    // The pitch comes from NearPitchRange at translateFac, and rotating the target
                    // gives the camera its goal orientation.
                    camTarget.localEulerAngles = new Vector3(NearPitchRange.Evaluate01(translateFac), 0, 0);
                    // From 20 kmh up, the factor reaches 1 and the camera snaps to the target's
                    // rotation; when stopped it eases in at 12 per second.
                    myTransform.rotation = Quaternion.Lerp(myTransform.rotation, camTarget.rotation, Mathf.Max(kmh * 0.05f, Time.deltaTime * 12f));
                    // This ignores fovIsLerping, so in Near an overrideFov transition is
                    // overwritten every frame.
                    GetComponent<Camera>().fieldOfView = NearFovRange.Evaluate01(translateFac);
                    break;

                case ViewModes.Static:
                    // With a set target the camera keeps the direction chosen in switchToStatic;
                    // with Vector3.zero it turns to follow the car each frame.
                    if (!useStaticTarget)
                        myTransform.LookAt(camTarget.position);
                    break;
            }
        }
        else if(GameObject.Find("camTarget"))
        {
            // The target is searched for by name each frame until one exists.
            camTarget = GameObject.Find("camTarget").transform;
        }
    }
	
	public void switchToStatic(Vector3 camPos, Vector3 targetPos, bool releaseByTime, float releaseTime){
		// True when a static shot is already held, meaning a drift coroutine is running.
		bool drifting = !releaseStatic;
		releaseStatic=false;
        storeRef = camPos;
        myTransform.position = storeRef;
        // Passing Vector3.zero as targetPos makes the static camera follow the car instead of a
        // fixed point.
        if(targetPos !=Vector3.zero)
            useStaticTarget = true;
        else useStaticTarget = false;
        myTransform.LookAt(targetPos);
        // A drift still running from an earlier call goes on around the new storeRef.
        if (!drifting) StartCoroutine(smoothRepositioning(storeRef));
        // WaitForSeconds uses scaled time, while the drift uses unscaled time. In this class only
        // this timer and Start set releaseStatic back to true, so without releaseByTime the shot
        // stays held.
        if(releaseByTime) StartCoroutine(staticTimer(releaseTime));
	}

    private void translateFarValues()
    {
        if (kmh > TransitionSpeed)
        {
            if (gas)
            {
                // At 120 kmh the factor rises 0.12 per second and reaches 1 after about 8.3
                // seconds; above TransitionSpeed without gas it holds.
                translateFac += Time.deltaTime * (kmh / 1000);
            }
        }
        else
        {
            // Falling at 0.25 per second, a full blend returns to rest values in 4 seconds.
            translateFac -= Time.deltaTime * 0.25f;
        }

        translateFac = Mathf.Clamp01(translateFac);
        distance = Mathf.Lerp(DefaultValues.Distance, SpeedValues.Distance, translateFac);
        height = Mathf.Lerp(DefaultValues.Height, SpeedValues.Height, translateFac);
        pitchAngle = Mathf.Lerp(DefaultValues.Pitch, SpeedValues.Pitch, translateFac);
        fov = Mathf.Lerp(DefaultValues.Fov, SpeedValues.Fov, translateFac);
    }

    /// <summary>
    /// Only advances the shared factor; the Near case turns it into position, pitch and fov.
    /// </summary>
    private void translateNearValues()
    {
        if (kmh > TransitionSpeed)
        {
            if (gas)
            {
                translateFac += Time.deltaTime * (kmh / 1000);
            }
        }
        else
        {
            translateFac -= Time.deltaTime * 0.25f;
        }
        translateFac = Mathf.Clamp01(translateFac);
       
       
    }
    /// <summary>
    /// Same factor rule as translateFarValues, blending WideValues toward WideSpeedValues.
    /// </summary>
    private void translateWideValues()
    {
        if (kmh > TransitionSpeed)
        {
            if (gas)
            {
                translateFac += Time.deltaTime * (kmh / 1000);
            }
        }
        else
        {
            translateFac -= Time.deltaTime * 0.25f;
        }
        translateFac = Mathf.Clamp01(translateFac);
        distance = Mathf.Lerp(WideValues.Distance, WideSpeedValues.Distance, translateFac);
        height = Mathf.Lerp(WideValues.Height, WideSpeedValues.Height, translateFac);
        pitchAngle = Mathf.Lerp(WideValues.Pitch, WideSpeedValues.Pitch, translateFac);
        fov = Mathf.Lerp(WideValues.Fov, WideSpeedValues.Fov, translateFac);
    }

    //Static Camera to produce a kind of fly around without moving the vehicle
    IEnumerator smoothRepositioning(Vector3 reference)
    {
        //Reposition to random origin near camera
        
        storeVec = randomVector3(reference, 8f);
        // LateUpdate leaves fov alone in Static, so the drift's fov change shows.
        lastFov = GetComponent<Camera>().fieldOfView;
        float genFov = Random.Range(10f, 20f);
        // Unscaled time keeps the drift moving even when the game's time scale is slowed or zero.
        float offset = Time.unscaledTime;
        while (!releaseStatic && Vector3.Distance(transform.position, storeVec) > 0.2f)
        {
            // The factor grows with elapsed time: 10 seconds in, each frame closes only 1% of the
            // remaining distance.
            transform.position = Vector3.Lerp(transform.position, storeVec, (Time.unscaledTime - offset) * 0.001f);
            // Reaches the random 10–20 degree fov after 4 seconds, then holds it.
            GetComponent<Camera>().fieldOfView = Mathf.Lerp(lastFov, genFov, (Time.unscaledTime - offset) * 0.25f);
            yield return new WaitForEndOfFrame();
        }
        // The loop ends within 0.2 units of the goal or on release.
        yield return new WaitForEndOfFrame();
        // Each pass picks a new point around the original storeRef rather than around the last
        // point, so the drift stays within 8 units of where the shot was placed. It ends once
        // the static shot is released.
        if (!releaseStatic)
            StartCoroutine(smoothRepositioning(storeRef));
    }

    private Vector3 randomVector3(Vector3 reference, float range)
    {
        // Dropping y from a unit-sphere sample leaves a point in the horizontal disc of radius
        // range, at the reference's height.
        Vector3 randomPoint = Random.insideUnitSphere;
        Vector3 store = new Vector3(randomPoint.x, 0, randomPoint.z) * range;
        return reference + store;
    }

    private void smoothLookInSteerAngle()
    {
        // Inside steerCutoff (-0.3 to 0.3) steerFac decays toward zero at rate 4; outside it, it
        // follows steer slowly at 0.25.
        if (steerCutoff.InsideIncl(steer))
            steerFac = Mathf.Lerp(steerFac, 0, Time.deltaTime * 4);
        else
            steerFac = Mathf.Lerp(steerFac, steer, Time.deltaTime * 0.25f);

        // Full steer of 1, once steerFac catches up, gives a 33 degree yaw offset for Far and
        // Wide.
        yawAngle = 33 * steerFac;
    }

    /// <summary>
    /// LateUpdate itself enters Reverse from the reverse flag and Static from switchToStatic.
    /// </summary>
    public enum ViewModes
    {
        Far, Near, Wide, Reverse, Static
    }
}
