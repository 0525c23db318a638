/*
 * Turns raw mouse or touch input into screen-fraction positions, press and release flags, a
 * one-frame Clicked tap and per-frame drag deltas. OnGUI samples the input and records where and
 * when a press began. Update then reads those fields to decide whether a release counts as a tap
 * and to compute drag deltas. clickTracked ties the two: a new press clears it, and the first
 * Update after release sets it again so each press gives at most one Clicked. While nothing is
 * held, heldVec sits at (-2,-2), outside the 0..1 range of real positions.
 */
using UnityEngine;

public class UiClickManager : MonoBehaviour
{
	public bool TouchAsInput;

	[HideInInspector]
	public Vector2
		initVec,
		heldVec,
		releaseVec,
		releasePixel;

	/// <summary>
	/// Once a smoothed drag value falls inside this band, the decay in Update sets it to exactly
	/// zero instead of stepping past it.
	/// </summary>
	Range CutOff = new Range{Min = -0.001f,Max = 0.001f};
	/// <summary>
	/// Read once when the component is constructed; every position is divided by these, so later
	/// resolution changes are not picked up.
	/// </summary>
	int
	sw = Screen.width,
	sh = Screen.height;
	
	[HideInInspector]
	public float delta,
						lastDelta,
						accM,
						accV,
						accH,
						accSmV,
						accSmH;

	[HideInInspector]
	public bool IsHeldDown,
						Clicked,
						Released;

	bool preventDoubleEvent,
	     clickTracked = true;

	float
		heldDownTime,
		heldDownTimeOffset;

	Vector2 lastHeldVec;
	TutorialController tc;

	void Start ()
	{
		TouchAsInput = false;

		heldVec = releaseVec = new Vector2 (-2, -2);
	}
	
	void Update ()
	{
		if (Released && !clickTracked)
		{
			clickTracked = true;
			// A tap needs the drag distance in screen fractions under 0.1 and the hold under 0.4
			// s; a 0.3 s press that moved 0.05 gives Clicked, a 0.5 s press does not.
			if (lastDelta < 0.1f && heldDownTime < 0.4f)
			{
				Clicked = !gSys.Info.BlockClicks;
				// Converts back to pixels, e.g. releaseVec (0.5, 0.25) on an 800x600 screen gives
				// (400, 150).
				releasePixel = new Vector2 (releaseVec.x*sw, releaseVec.y*sh);
			}
		}
		else
		{
			// Clicked lasts for one Update only, and releasePixel is (-1,-1) whenever no tap
			// happened.
			Clicked = false;
			releasePixel = -Vector2.one;
		}

		if (IsHeldDown)
		{
			delta = Vector2.Distance (initVec, heldVec);
			// accM is how much the drag distance from the press point changed since the previous
			// frame.
			accM = delta - lastDelta;
			lastDelta = delta;

			accH = accSmH = heldVec.x - lastHeldVec.x;
			accV = accSmV = heldVec.y - lastHeldVec.y;
			lastHeldVec = heldVec;
		}
		else
		{
			delta = accM = accH = accV = 0;
			if (accSmH != 0 || accSmV != 0)
			{
				// At 60 fps this is about 0.00042 per frame, so a smoothed value of 0.01 takes
				// roughly 22 frames to reach the cut-off band.
				float reduceSpeed = Time.deltaTime * 0.025f;

				if (!CutOff.InsideIncl (accSmH))
				{
					// Mathf.Sign returns 1 for zero, so the sign test only needs >= 0 to choose
					// the subtracting branch.
					accSmH = Mathf.Sign (accSmH) >= 0 ? accSmH - reduceSpeed : accSmH + reduceSpeed;
				}
				else
				{
					accSmH = 0;
				}
				
				if (!CutOff.InsideIncl (accSmV))
				{
					accSmV = Mathf.Sign (accSmV) >= 0 ? accSmV - reduceSpeed : accSmV + reduceSpeed;
				}
				else
				{
					accSmV = 0;
				}


			}
		}
	}



	void timerWhileHeld ()
	{
		heldDownTime = Time.time - heldDownTimeOffset;
	}

	void OnGUI ()
	{

		if (TouchAsInput)
		{
			IsHeldDown = Input.touchCount > 0;

			if (IsHeldDown)
			{
				Touch t = Input.GetTouch (0);
				if (t.phase == TouchPhase.Began)
				{
					preventDoubleEvent = false;
					initVec = new Vector2 (t.position.x / sw, t.position.y / sh);
					clickTracked = false;
					lastDelta = delta;
					lastHeldVec = heldVec;
					heldDownTimeOffset = Time.time;
				}

				// OnGUI can run several times per frame, so preventDoubleEvent keeps the
				// end-of-touch position from being recorded more than once.
				if (t.phase == TouchPhase.Ended && !preventDoubleEvent)
				{
					preventDoubleEvent = true;
					releaseVec = new Vector2 (t.position.x / sw, t.position.y / sh);
					heldDownTime = 0;
				}
				
				heldVec = new Vector2 (t.position.x / sw, t.position.y / sh);
				Released = false;
				timerWhileHeld ();
			}
			else
			{
				// Released only turns true once no finger touches the screen at all.
				Released = true;
				heldVec = new Vector2 (-2, -2);
			}

		}
		else
		{
			IsHeldDown = Input.GetMouseButton (0);

			if (Input.GetMouseButtonDown (0))
			{
				initVec = new Vector2 (Input.mousePosition.x / sw, Input.mousePosition.y / sh);
				clickTracked = false;
				lastDelta = delta;
				lastHeldVec = heldVec;
				heldDownTimeOffset = Time.time;
			}

			if (Input.GetMouseButtonUp (0))
			{
				releaseVec = new Vector2 (Input.mousePosition.x / sw, Input.mousePosition.y / sh);
				// The whole press is timed here, so that Update's tap test sees how long it was held.
				timerWhileHeld ();
			}

			if (IsHeldDown)
			{
				heldVec = new Vector2 (Input.mousePosition.x / sw, Input.mousePosition.y / sh);
				Released = false;
				timerWhileHeld ();
			}
			else
			{
				Released = true;
				heldVec = new Vector2 (-2, -2);
			}

		}
	}
}
