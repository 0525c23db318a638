/*
 * Turns touch, tilt and on-screen wheel input into the throttle, brake, steering and gear values
 * that the base CarController requests through GetInput. Awake picks a steering method from
 * gSys.Info.Steering, removes the arrows when they are not needed, sets up the wheel geometry and
 * hides every control. lateInit then waits one second, measures the brake slider, copies blinker
 * rects from the tachometer and fades the controls in. Each GetInput call first derives steering
 * from the chosen method, then checks every touch against the pedals, reverse, arrows, wheel,
 * blinkers and camera button. OnGUI draws the wheel rotated by the same angle that GetInput
 * updates.
 */
using UnityEngine;

public class MobileCarController : CarController
{
	public enum MobileSteeringMethod
	{
		Arrows,
		Tilt,
		Wheel
	}

	/// <summary>
	/// Holds the on-screen wheel's state: a rotation angle in degrees kept within ±maximumAngle,
	/// plus its screen geometry.
	/// </summary>
	[System.Serializable]
	public class MobileSteeringWheel
	{
		/// <summary>
		/// convertedWheelAngle maps ±maximumAngle to ∓1 steering.
		/// </summary>
		public float maximumAngle = 500f;

		/// <summary>
		/// Degrees per second that deturnWheel turns a released wheel back toward zero.
		/// </summary>
		public float freeSpeed = 500f;

		[HideInInspector]
		public bool held;

		[HideInInspector]
		public bool draw;

		[HideInInspector]
		public float size;

		[HideInInspector]
		public float angle;

		[HideInInspector]
		public float convertedAngle;

		/// <summary>
		/// Touch angle from the previous frame; the difference from the current one gives the
		/// rotation for this frame.
		/// </summary>
		[HideInInspector]
		public float tempAngle;

		/// <summary>
		/// -1 means no finger currently holds the wheel.
		/// </summary>
		[HideInInspector]
		public int touchId = -1;

		[HideInInspector]
		public Vector2 cornerOffset = Vector2.zero;

		[HideInInspector]
		public Vector2 deltaPivot = Vector2.zero;

		/// <summary>
		/// texCenter uses bottom-up touch coordinates, while placement and touchArea use top-down
		/// GUI coordinates.
		/// </summary>
		[HideInInspector]
		public Vector2 texCenter;

		[HideInInspector]
		public Rect placement;

		[HideInInspector]
		public Rect touchArea;

		[HideInInspector]
		public Texture2D texture;
	}

	public GUITexture throttleButton;

	public GUITexture brakeButton;

	public GUITexture brakeSlider;

	public GUITexture reverseButton;

	public GUITexture steerArrowLeft;

	public GUITexture steerArrowRight;

	public GUITexture camMode;

	[HideInInspector]
	public Rect blinkLeftRect;

	[HideInInspector]
	public Rect blinkRightRect;

	[HideInInspector]
	public Rect blinkHazardRect;

	private MobileSteeringMethod SteeringMethod;

	public MobileSteeringWheel Wheel;

	public Texture2D dragTouchAreaTex;

	private bool dragInitiate;

	private bool dragStationary;

	private bool brakeAsSlider;

	private float dragDeltaAdditive;

	private float dragDeltaLastFrame;

	private float dragStationTime;

	private Rect dragTouchArea;

	public float DragStrength = 0.1f;

	public Range DragCutoff = new Range
	{
		Min = -1f,
		Max = 1f
	};

	/// <summary>
	/// Overwritten in lateInit with the slider's vertical pixel span.
	/// </summary>
	public Range brakeSliderRange;

	private int inputType;

	private CarBehavior cb;

	/// <summary>
	/// Lets controlVisibilitySmooth skip calls that would not change anything.
	/// </summary>
	private bool visState = true;

	private int dragTouchId = -1;

	private Range steerDampRange = new Range
	{
		Min = 60f,
		Max = 160f
	};

	/// <summary>
	/// Steering gain at standstill; speed lowers it by kmh/50, capped at 2.5, so from 125 km/h
	/// upward the gain is 0.95.
	/// </summary>
	[HideInInspector]
	public float tiltSteerStrength = 3.45f;

	/// <summary>
	/// Gates steering only; the pedal and button checks ignore it.
	/// </summary>
	private bool enableControls = true;

	private void Awake()
	{
		cb = GetComponent<CarBehavior>();
		// Steering value 0 selects Tilt, 1 selects Arrows, and any other value selects Wheel.
		SteeringMethod = (gSys.Info.Steering == 0) ? MobileSteeringMethod.Tilt : ((gSys.Info.Steering == 1) ? MobileSteeringMethod.Arrows : MobileSteeringMethod.Wheel);
		switch (SteeringMethod)
		{
		case MobileSteeringMethod.Tilt:
			Object.Destroy(steerArrowLeft.gameObject);
			Object.Destroy(steerArrowRight.gameObject);
			break;
		case MobileSteeringMethod.Arrows:
			// In Mission games the arrows are shown dimmed at 0.2 alpha.
			if (Object.FindObjectOfType<GamePlayHandler>() && Object.FindObjectOfType<GamePlayHandler>().GameType == GamePlayHandler.GameTypes.Mission)
			{
				steerArrowLeft.color = steerArrowRight.color = new Color(0.5f, 0.5f, 0.5f, 0.2f);
			}
			break;
		case MobileSteeringMethod.Wheel:
			Object.Destroy(steerArrowLeft.gameObject);
			Object.Destroy(steerArrowRight.gameObject);
			mobileWheelInit();
			break;
		}
		// Controls start disabled; lateInit fades them in after one second.
		hideControlsImmediate();
		StartCoroutine(lateInit());
	}

	protected override void GetInput(out float throttleInput, out float brakeInput, out float steerInput, out float handbrakeInput, out float clutchInput, out bool startEngineInput, out int targetGear)
	{
		clutchInput = 0f;
		startEngineInput = false;
		switch (SteeringMethod)
		{
		case MobileSteeringMethod.Tilt:
		{
			if (enableControls)
			{
				float x = Input.acceleration.x;
				// Dead zone of ±0.025: x = 0.01 gives 0, x = 0.3 stays 0.3, and values beyond ±1
				// are clamped.
				float tilt = (x < -0.025f) ? Mathf.Clamp(x, -1f, -0.025f) : ((x > 0.025f) ? Mathf.Clamp(x, 0.025f, 1f) : 0f);
				// Raises the magnitude to the power 1.5 while keeping the sign, so 0.25 becomes
				// 0.125 and -0.25 becomes -0.125.
				float curved = (tilt < 0f) ? -Mathf.Pow(-tilt, 1.5f) : Mathf.Pow(tilt, 1.5f);
				// Example: curved 0.125 at 50 km/h gives 0.125 × (3.45 − 1) ≈ 0.306; the result is
				// not clamped here.
				steerInput = curved * (tiltSteerStrength - Mathf.Clamp(cb.kmh / 50f, 0f, 2.5f));
			}
			else
			{
				steerInput = 0f;
			}
			break;
		}
		case MobileSteeringMethod.Arrows:
			// The touch loop below sets ±1 while an arrow is held.
			steerInput = 0f;
			break;
		case MobileSteeringMethod.Wheel:
			if (enableControls)
			{
				// Runs the return-to-centre step before converting, so a released wheel drifts
				// back. The angle used here comes from earlier frames' touches, because the touch
				// loop runs afterward.
				deturnWheel();
				convertedWheelAngle();
				steerInput = Wheel.convertedAngle;
			}
			else
			{
				steerInput = 0f;
			}
			break;
		default:
			steerInput = 0f;
			break;
		}
		throttleInput = 0f;
		brakeInput = 0f;
		handbrakeInput = 0f;
		bool shiftUp = false;
		bool shiftDown = false;
		int touchCount = Input.touchCount;
		// Each touch is tested against every control, and later touches overwrite values set by
		// earlier ones.
		for (int i = 0; i < touchCount; i++)
		{
			Touch touch = Input.GetTouch(i);
			if (touch.phase != TouchPhase.Ended && throttleButton.enabled && throttleButton.HitTest(touch.position))
			{
				// With gear below 1 and velo above 1 the throttle brakes. Gears below 2 only
				// request an upshift, and throttle comes from cb.overrideThrottle from gear 2
				// upward.
				if (drivetrain.gear < 1 && drivetrain.velo > 1f)
				{
					brakeInput = 1f;
				}
				else if (drivetrain.gear < 2)
				{
					shiftUp = true;
				}
				else
				{
					throttleInput = cb.overrideThrottle;
				}
			}
			if (brakeAsSlider)
			{
				if (touch.phase != TouchPhase.Ended && brakeSlider.enabled && brakeSlider.HitTest(touch.position))
				{
					// Brake amount comes from the touch's y pixel mapped through brakeSliderRange.
					brakeInput = brakeSliderRange.EvaluateInv(touch.position.y);
				}
			}
			else if (touch.phase != TouchPhase.Ended && brakeButton.enabled && brakeButton.HitTest(touch.position))
			{
				brakeInput = 1f;
			}
			if (touch.phase != TouchPhase.Ended && reverseButton.enabled && reverseButton.HitTest(touch.position))
			{
				// With gear 1 or higher, this button brakes while velo exceeds 1 and only shifts
				// down once velo is at most 1. In gear 0 it applies throttle.
				if (drivetrain.gear >= 1 && drivetrain.velo > 1f)
				{
					brakeInput = 1f;
				}
				else if (drivetrain.gear != 0 && drivetrain.velo < 2f)
				{
					shiftDown = true;
				}
				else if (drivetrain.gear == 0)
				{
					throttleInput = cb.overrideThrottle;
				}
			}
			switch (SteeringMethod)
			{
			case MobileSteeringMethod.Arrows:
				if (enableControls && touch.phase != TouchPhase.Ended && steerArrowLeft.enabled && steerArrowLeft.HitTest(touch.position))
				{
					steerInput = -1f;
				}
				if (enableControls && touch.phase != TouchPhase.Ended && steerArrowRight.enabled && steerArrowRight.HitTest(touch.position))
				{
					steerInput = 1f;
				}
				break;
			case MobileSteeringMethod.Wheel:
				// Touch y counts from the bottom and GUI rects from the top, so y is flipped
				// before Contains.
				if (touch.phase == TouchPhase.Began && Wheel.touchArea.Contains(new Vector2(touch.position.x, Screen.height - touch.position.y)))
				{
					// Vector2.Angle is unsigned (0–180° from up), so the side of the centre
					// decides the direction below.
					Wheel.tempAngle = Vector2.Angle(Vector2.up, touch.position - Wheel.texCenter);
					Wheel.touchId = touch.fingerId;
					Wheel.held = true;
				}
				if (Wheel.held && touch.fingerId == Wheel.touchId)
				{
					float touchAngle = Vector2.Angle(Vector2.up, touch.position - Wheel.texCenter);
					// Within 20 pixels of the centre the angle swings sharply, so the wheel is not
					// turned there, but tempAngle is still updated.
					if (Vector2.Distance(touch.position, Wheel.texCenter) > 20f)
					{
						if (touch.position.x > Wheel.texCenter.x)
						{
							// Example: a touch on the right moving from 30° to 40° from up lowers
							// angle by 10; with maximumAngle 500, convertedAngle becomes 0.02,
							// which steers right like the right arrow's +1.
							Wheel.angle -= touchAngle - Wheel.tempAngle;
						}
						else
						{
							Wheel.angle += touchAngle - Wheel.tempAngle;
						}
					}
					if (Wheel.angle > Wheel.maximumAngle)
					{
						Wheel.angle = Wheel.maximumAngle;
					}
					else if (Wheel.angle < -Wheel.maximumAngle)
					{
						Wheel.angle = -Wheel.maximumAngle;
					}
					Wheel.tempAngle = touchAngle;
				}
				// Only the finger that grabbed the wheel can release it.
				if (touch.phase == TouchPhase.Ended && touch.fingerId == Wheel.touchId)
				{
					Wheel.held = false;
					Wheel.touchId = -1;
				}
				break;
			}
			// Blinker and camera buttons act on release, so each tap fires once. Overlapping rects
			// all fire, and the last SetBlinkMode call wins.
			if (touch.phase == TouchPhase.Ended)
			{
				Vector2 position = new Vector2(touch.position.x, Screen.height - touch.position.y);
				if (blinkHazardRect.Contains(position))
				{
					cb.SetBlinkMode(BlinkerModes.Hazard);
				}
				if (blinkLeftRect.Contains(position))
				{
					cb.SetBlinkMode(BlinkerModes.Left);
				}
				if (blinkRightRect.Contains(position))
				{
					cb.SetBlinkMode(BlinkerModes.Right);
				}
				if (camMode.enabled && camMode.HitTest(touch.position))
				{
					// Cycles Far → Near → Wide → Far; any other mode is left unchanged.
					if (cb.cam.ViewMode == CameraController.ViewModes.Far)
					{
						cb.cam.ViewMode = CameraController.ViewModes.Near;
					}
					else if (cb.cam.ViewMode == CameraController.ViewModes.Near)
					{
						cb.cam.ViewMode = CameraController.ViewModes.Wide;
					}
					else if (cb.cam.ViewMode == CameraController.ViewModes.Wide)
					{
						cb.cam.ViewMode = CameraController.ViewModes.Far;
					}
				}
			}
		}
		if (!dragInitiate && !Mathf.Approximately(0f, dragDeltaAdditive))
		{
			// Eases the value toward zero at a frame-rate-scaled rate of 4 per second.
			dragDeltaAdditive = Mathf.Lerp(dragDeltaAdditive, 0f, Time.deltaTime * 4f);
		}
		targetGear = drivetrain.gear;
		// Upshift and downshift requests in the same frame cancel each other out.
		if (shiftUp && !shiftDown)
		{
			targetGear++;
		}
		else if (shiftDown && !shiftUp)
		{
			targetGear--;
		}
	}

	private System.Collections.IEnumerator lateInit()
	{
		yield return new WaitForSeconds(1f);
		// localPosition.y is treated as a fraction of screen height. For example, at height 1080,
		// y 0.3 and inset height 200, the range runs from 224 to 424.
		float sliderCentre = Screen.height * brakeSlider.transform.localPosition.y;
		brakeSliderRange = new Range
		{
			Min = sliderCentre - brakeSlider.pixelInset.height * 0.5f,
			Max = sliderCentre + brakeSlider.pixelInset.height * 0.5f
		};
		// Without a tacho the blinker rects keep their default values.
		if (cb.tacho)
		{
			blinkHazardRect = cb.tacho.hazardRect;
			blinkLeftRect = cb.tacho.leftRect;
			blinkRightRect = cb.tacho.rightRect;
		}
		controlVisibilitySmooth(show: true);
	}

	private void controlVisibilitySmooth(bool show)
	{
		if (show == visState)
		{
			return;
		}
		if (throttleButton)
		{
			if (show)
			{
				throttleButton.GetComponent<UiFade>().FadeIn();
			}
			else
			{
				throttleButton.GetComponent<UiFade>().FadeOut();
			}
		}
		if (brakeButton)
		{
			// The brake button and the slider are mutually exclusive: only the one matching
			// brakeAsSlider fades in.
			if (!brakeAsSlider && show)
			{
				brakeButton.GetComponent<UiFade>().FadeIn();
			}
			else
			{
				brakeButton.GetComponent<UiFade>().FadeOut();
			}
		}
		if (brakeSlider)
		{
			if (brakeAsSlider && show)
			{
				brakeSlider.GetComponent<UiFade>().FadeIn();
			}
			else
			{
				brakeSlider.GetComponent<UiFade>().FadeOut();
			}
		}
		if (reverseButton)
		{
			if (show)
			{
				reverseButton.GetComponent<UiFade>().FadeIn();
			}
			else
			{
				reverseButton.GetComponent<UiFade>().FadeOut();
			}
		}
		if (steerArrowLeft)
		{
			if (show)
			{
				steerArrowLeft.GetComponent<UiFade>().FadeIn();
			}
			else
			{
				steerArrowLeft.GetComponent<UiFade>().FadeOut();
			}
		}
		if (steerArrowRight)
		{
			if (show)
			{
				steerArrowRight.GetComponent<UiFade>().FadeIn();
			}
			else
			{
				steerArrowRight.GetComponent<UiFade>().FadeOut();
			}
		}
		if (camMode)
		{
			if (show)
			{
				camMode.GetComponent<UiFade>().FadeIn();
			}
			else
			{
				camMode.GetComponent<UiFade>().FadeOut();
			}
		}
		// The wheel switches on or off at once through draw rather than fading.
		if (SteeringMethod == MobileSteeringMethod.Wheel)
		{
			Wheel.draw = show;
		}
		visState = show;
	}

	private void hideControlsImmediate()
	{
		if (throttleButton)
		{
			// Every hit test in GetInput requires enabled, so disabled controls ignore touches.
			throttleButton.enabled = false;
		}
		if (brakeButton)
		{
			brakeButton.enabled = false;
		}
		if (brakeSlider)
		{
			brakeSlider.enabled = false;
		}
		if (reverseButton)
		{
			reverseButton.enabled = false;
		}
		if (steerArrowLeft)
		{
			steerArrowLeft.enabled = false;
		}
		if (steerArrowRight)
		{
			steerArrowRight.enabled = false;
		}
		if (camMode)
		{
			camMode.enabled = false;
		}
		if (SteeringMethod == MobileSteeringMethod.Wheel)
		{
			Wheel.draw = false;
		}
		visState = false;
	}

	public void switchBrake(bool slider)
	{
		// Repeating the current mode does nothing, and switching to slider mode is ignored when
		// there is no slider.
		if (slider == brakeAsSlider)
		{
			return;
		}
		if (slider)
		{
			if (brakeSlider)
			{
				brakeSlider.GetComponent<UiFade>().FadeIn();
				brakeButton.GetComponent<UiFade>().FadeOut();
				brakeAsSlider = true;
			}
		}
		else
		{
			brakeButton.GetComponent<UiFade>().FadeIn();
			brakeSlider.GetComponent<UiFade>().FadeOut();
			brakeAsSlider = false;
		}
	}

	private void mobileWheelInit()
	{
		float size;
		Vector2 cornerOffset;
		// leftCorner is fixed true, so the wheel is always placed in the left corner.
		bool leftCorner = true;
		// Mission games use the semi-transparent wheel texture.
		Wheel.texture = (!Object.FindObjectOfType<GamePlayHandler>() || Object.FindObjectOfType<GamePlayHandler>().GameType != GamePlayHandler.GameTypes.Mission) ? Resources.Load<Texture2D>("UI/Controls/steer_wheel") : Resources.Load<Texture2D>("UI/Controls/steer_wheel_opac");
		// Size and corner offset are in pixels per screen size class, and unknown classes fall
		// back to the LD values.
		switch (gSys.Info.SizeMode)
		{
		case ScreenSizes.LD:
			size = 210f;
			cornerOffset = leftCorner ? new Vector2(25f, 25f) : new Vector2(Screen.width - size - 25f, 25f);
			break;
		case ScreenSizes.MD:
			size = 270f;
			cornerOffset = leftCorner ? new Vector2(40f, 40f) : new Vector2(Screen.width - size - 40f, 40f);
			break;
		case ScreenSizes.HD:
			size = 450f;
			cornerOffset = leftCorner ? new Vector2(54f, 54f) : new Vector2(Screen.width - size - 54f, 54f);
			break;
		default:
			size = 210f;
			cornerOffset = leftCorner ? new Vector2(25f, 25f) : new Vector2(Screen.width - size - 25f, 25f);
			break;
		}
		Wheel.size = size;
		Wheel.cornerOffset = cornerOffset;
		Wheel.held = false;
		// GUI y counts from the top, so the wheel's bottom edge sits cornerOffset.y above the
		// screen bottom. For MD at height 1080, y = 1080 − 270 − 40 = 770.
		Wheel.placement = new Rect(Wheel.cornerOffset.x, Screen.height - Wheel.size - Wheel.cornerOffset.y, Wheel.size, Wheel.size);
		// Converts the centre back to bottom-up coordinates: for the MD example, x = 40 + 135 =
		// 175 and y = 1080 − 770 − 135 = 175.
		Wheel.texCenter = new Vector2(Wheel.placement.x + Wheel.placement.width * 0.5f, Screen.height - Wheel.placement.y - Wheel.placement.height * 0.5f);
		Wheel.angle = 0f;
		// The touch area is a centred square 1.4 times the wheel size, so MD gets 378 pixels.
		float touchSize = Wheel.size * 1.4f;
		Wheel.touchArea = new Rect(Wheel.placement.center.x - touchSize * 0.5f, Wheel.placement.center.y - touchSize * 0.5f, touchSize, touchSize);
		Wheel.draw = true;
	}

	private void deturnWheel()
	{
		if (!Wheel.held && !Mathf.Approximately(0f, Wheel.angle))
		{
			// Example: freeSpeed 500 at a deltaTime of 0.02 gives a step of 10, so an angle of 7
			// snaps straight to 0 instead of overshooting.
			float step = Wheel.freeSpeed * Time.deltaTime;
			if (Mathf.Abs(step) > Mathf.Abs(Wheel.angle))
			{
				Wheel.angle = 0f;
				return;
			}
			if (Wheel.angle > 0f)
			{
				Wheel.angle -= step;
			}
			else
			{
				Wheel.angle += step;
			}
		}
	}

	private void convertedWheelAngle()
	{
		// Here range = −2·max and scale = 1/max, so convertedAngle = −angle/max. With max 500, an
		// angle of −250 gives 0.5.
		float range = -Wheel.maximumAngle - Wheel.maximumAngle;
		float scale = -2f / range;
		Wheel.convertedAngle = -Wheel.angle * scale;
	}

	private void OnGUI()
	{
		if (SteeringMethod == MobileSteeringMethod.Wheel && Wheel.draw)
		{
			// Saves the GUI matrix so the rotation does not affect later GUI drawing.
			Matrix4x4 matrix = GUI.matrix;
			GUIUtility.RotateAroundPivot(-Wheel.angle, Wheel.placement.center + Wheel.deltaPivot);
			GUI.DrawTexture(Wheel.placement, Wheel.texture);
			GUI.matrix = matrix;
		}
	}
}
