/*
 * Keeps a flare turned the same way as the camera and tints its material's _TintColor by an
 * intensity value each frame. In the auto-disabling modes, the flare's yaw is compared with a
 * reference transform that faces opposite the flare's starting orientation, and that difference
 * sets the target intensity or the intensity itself. Zooming can scale the flare with camera
 * distance. The camera is found by polling Camera.current, and nothing is updated until one is
 * found.
 */
using UnityEngine;
using System.Collections;

public class wsCarGlow : MonoBehaviour
{
	public HandlingType handleAs;
	public enum HandlingType
	{
		Shared, // modify original material, for same spots
		Instance // modify own material instance, for unique spots
	}
	public Color color = Color.white;
	public IntensityParam Intensity = new IntensityParam ();
	[System.Serializable]
	public class IntensityParam
	{
		public Type changeType;
		public enum Type
		{
			Instant, // applied straight away
			Fade // applied gradually over time
		}
		public float initial = 1;
		public float changeSpeed = 2;
		public float current;
		public float wanted;
		public float overrideAd;
	}
	public AutoDisablingParam AutoDisabling = new AutoDisablingParam ();
	[System.Serializable]
	public class AutoDisablingParam
	{
		public Type DisableType;
		public enum Type
		{
			Never, // don't automatically disable at all
			Instant, // disable instantly if angle is reached
			Fade, // disable over time given by Intensity.changeSpeed if angle is reached
			Delta // scale by angle dependency
		}
		public float deviationAnge = 60;
		public float lookAtRange = 200;
		[HideInInspector]
		public bool autoActiveState = true;
	}
	public Zooming Zoom = new Zooming ();
	[System.Serializable]
	public class Zooming
	{
		public bool enable;
		public bool lowerIntensity;
		public float minZoom = 0.3f;
		public float maxZoom = 2f;
		public float minDist = 1f;
		public float maxDist = 6f;
	}

	GameObject flare;
	Material material;
	Vector2 origScalar;
	public Transform observer;
	public Transform refPoint;

	float observerDist;
	float observerDistClamped;
	float staticZoomFac;

	RaycastHit detector;

	void Awake ()
	{
		// A random numeric suffix keeps the names of several reference objects apart.
		string suffix = (Random.Range (0, 10000) + Random.Range (0, 10000)).ToString ();
		GameObject refObject = new GameObject ("refPoint" + suffix);
		refPoint = refObject.transform;
		refPoint.transform.parent = transform;
		refPoint.localPosition = Vector3.zero;
		refPoint.localRotation = Quaternion.Euler(new Vector3(0,180,0));
		refPoint.localScale = Vector3.one;
		// Created as a child to copy the flare's pose turned 180 degrees in yaw, then moved to the
		// flare's parent; reparenting keeps the world pose, so the reference stays fixed while the
		// flare rotates.
		refPoint.transform.parent = transform.parent;

		StartCoroutine(waitForCam());
	}

	// Use this for initialization
	void Start ()
	{
		flare = gameObject;
		// Instance uses a per-renderer copy of the material; Shared edits the material every
		// renderer using it sees.
		material = handleAs == HandlingType.Instance ? flare.GetComponent<Renderer>().material : flare.GetComponent<Renderer>().sharedMaterial;
		material.SetColor ("_TintColor", color);
		origScalar = new Vector2 (flare.transform.localScale.x, flare.transform.localScale.y);

		if (AutoDisabling.DisableType == AutoDisablingParam.Type.Never)
		{
			// In Never mode Update never recomputes intensity, so the initial value is applied
			// once here.
			Intensity.current = Intensity.wanted = Intensity.initial;
			ApplyIntensity ();
		}
		else
		{
			// Auto-disabling modes start dark and let Disabling and the fade raise intensity to
			// initial once the camera is in range.
			Intensity.current = 0;
			Intensity.wanted = Intensity.initial;
		}
	}


	/// <summary>
	/// Prevents Update from starting a second polling coroutine while one is already waiting.
	/// </summary>
	bool lookingForCam = false;

	IEnumerator waitForCam ()
	{
		while (Camera.current == null)
		{
			yield return new WaitForEndOfFrame ();
		}
		observer = Camera.current.transform;
	}

	// Update is called once per frame
	void Update ()
	{
		if (observer != null)
		{
			if (AutoDisabling.DisableType != AutoDisablingParam.Type.Never)
			{
				switch (Intensity.changeType)
				{
					case IntensityParam.Type.Fade:
						fadeIntensity ();
						break;
					case IntensityParam.Type.Instant:
						Intensity.current = Intensity.wanted;
						break;
					default:
						Intensity.changeType = IntensityParam.Type.Instant;
						break;
				}

				// Runs after the fade so Delta and Instant can overwrite the faded value before it
				// is applied.
				Disabling ();

				ApplyIntensity ();

				if (Zoom.enable)
				{
					zoomCalculation ();
				}
			}
			Align ();
			// At zero intensity the renderer is switched off rather than drawing a black flare.
			flare.GetComponent<Renderer>().enabled = Intensity.current > 0;
		}
		else
		{
			if (!lookingForCam)
			{
				StartCoroutine (waitForCam ());
				lookingForCam = true;
			}
		}
	}

	void Align ()
	{

		Quaternion lookAt = Quaternion.Euler (observer.eulerAngles.x, observer.eulerAngles.y, observer.eulerAngles.z);
		flare.transform.rotation = lookAt;
	}


	void ApplyIntensity ()
	{
		// Alpha is always 0 and only the RGB is scaled; white at intensity 0.5 gives (0.5, 0.5,
		// 0.5, 0).
		Color clr = new Color(color.r*Intensity.current, color.g*Intensity.current, color.b*Intensity.current,0);
		material.SetColor ("_TintColor", clr);
	}

	void fadeIntensity ()
	{
		// Values are compared at two decimals, so fading stops once the current value rounds to
		// its target; autoActiveState selects overrideAd as the target, otherwise wanted.
		bool doIt = !AutoDisabling.autoActiveState ? Mathf.Round (Intensity.current * 100) / 100 != Mathf.Round (Intensity.wanted * 100) / 100 : Mathf.Round (Intensity.current * 100) / 100 != Mathf.Round (Intensity.overrideAd * 100) / 100;

		if (doIt)
		{
			if (!AutoDisabling.autoActiveState)
			{
				// At 60 fps and changeSpeed 2, each frame closes about 3.3% of the remaining gap.
				Intensity.current = Mathf.Lerp (Intensity.current, Intensity.wanted, Time.deltaTime * Intensity.changeSpeed);
			}
			else
			{
				Intensity.current = Mathf.Lerp (Intensity.current, Intensity.overrideAd, Time.deltaTime * Intensity.changeSpeed);
			}

			// Snaps near the ends, since the eased approach would otherwise only creep toward 0 or
			// 1.
			if (Intensity.current < 0.005f)
			{
				Intensity.current = 0;
			}
			if (Intensity.current > 0.995f)
			{
				Intensity.current = 1;
			}
		}
	}

	void Disabling ()
	{
		// DeltaAngle gives the shortest signed yaw difference in -180..180, made positive below;
		// reference yaw 180 and flare yaw 150 give 30.
		float deviationAngle = Mathf.DeltaAngle (refPoint.transform.rotation.eulerAngles.y, flare.transform.rotation.eulerAngles.y);
		if (Mathf.Sign (deviationAngle) == -1)
			deviationAngle *= -1;

		if (deviationAngle < AutoDisabling.deviationAnge)
		{
			AutoDisabling.autoActiveState = false;
			if (AutoDisabling.DisableType == AutoDisablingParam.Type.Delta)
			{
				// With a 60 degree limit, a 30 degree deviation gives intensity 0.5.
				Intensity.current = Mathf.Clamp01 (1 - deviationAngle / AutoDisabling.deviationAnge);
			}
		}
		else
		{
			AutoDisabling.autoActiveState = true;
			switch (AutoDisabling.DisableType)
			{
				case AutoDisablingParam.Type.Delta:
					// This branch only runs at or above the limit, so the clamp always yields 0
					// here.
					Intensity.current = Mathf.Clamp01 (1 - deviationAngle / AutoDisabling.deviationAnge);
					break;
				case AutoDisablingParam.Type.Fade:
					// Fade only lowers the target; fadeIntensity then eases current toward zero
					// over the next frames.
					Intensity.overrideAd = 0;
					break;
				case AutoDisablingParam.Type.Instant:
					Intensity.current = Intensity.overrideAd = 0;
					break;
				default:
					break;
			}
		}
	}

	void zoomCalculation ()
	{
		observerDist = Vector3.Distance (flare.transform.position, observer.position);
		observerDistClamped = Mathf.Clamp (observerDist, Zoom.minDist, Zoom.maxDist);
		staticZoomFac = getZoomFactor ();
		flare.transform.localScale = new Vector3 (origScalar.x * staticZoomFac, origScalar.y * staticZoomFac, 1);
		if (Zoom.lowerIntensity)
		{
			// Closer flares get more intensity: the clamped distance 3 with maxDist 6 gives 0.5,
			// and values below 0.3 are raised to 0.3.
			Intensity.initial = Mathf.Clamp (1 - Mathf.Clamp01 (observerDistClamped / Zoom.maxDist), 0.3f, 1f);
		}
	}

	float getZoomFactor ()
	{
		// A linear map of clamped distance minDist..maxDist onto minZoom..maxZoom; with the
		// defaults, 3.5 gives 0.3 + 2.5 × 1.7 / 5 = 1.15.
		return Zoom.minZoom + (observerDistClamped - Zoom.minDist) * (Zoom.maxZoom - Zoom.minZoom) / (Zoom.maxDist - Zoom.minDist);
	}
}
