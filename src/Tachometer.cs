/*
 * Lays out a legacy GUITexture and GUIText speedometer panel, and updates its readouts and
 * warnings. Start places the root in viewport coordinates, EdgeDistPx pixels in from the top-right
 * corner; with a 1920-wide screen and an x offset of 200, x is about 0.896. The text fields are
 * offset by fractions of the base size, and the base width is split into three equal click rects,
 * for left, hazard and right, in top-origin pixels. SetLife and SetFuel raise warnings below their
 * thresholds and share a single blink coroutine, guarded by blink.
 */
using UnityEngine;
using System.Collections;

public class Tachometer : MonoBehaviour
{
	public Vector2 EdgeDistPx;
	public GUITexture TachoBase;
	public GUITexture WarningLife;
	public GUITexture WarningFuel;
	public GUITexture BlinkHazard;
	public GUITexture BlinkLeft;
	public GUITexture BlinkRight;
	public GUIText Speed;
	public GUIText Distance;
	public GUIText Life;
	public GUIText Fuel;

	[HideInInspector] public Vector2 screenFraction;
	[HideInInspector] public Rect leftRect;
	[HideInInspector] public Rect rightRect;
	[HideInInspector] public Rect hazardRect;

	private bool blink;
	private bool blinking;
	private bool wLife;
	private bool wFuel;

	void Start()
	{
		transform.position = new Vector3(((Screen.width - EdgeDistPx.x) / Screen.width), (Screen.height - EdgeDistPx.y) / Screen.height, 0f);
		WarningLife.enabled = WarningFuel.enabled = BlinkHazard.enabled = BlinkLeft.enabled = BlinkRight.enabled = false;

		Speed.transform.localPosition = new Vector3((TachoBase.pixelInset.width * -0.61f / Screen.width), (TachoBase.pixelInset.height * -0.4f / Screen.height), 1f);
		Speed.text = "0";

		Distance.transform.localPosition = new Vector3((TachoBase.pixelInset.width * -0.55f / Screen.width), (TachoBase.pixelInset.height * -0.64f / Screen.height), 1f);
		Distance.text = "0.00";

		Life.transform.localPosition = new Vector3((TachoBase.pixelInset.width * -0.04f / Screen.width), (TachoBase.pixelInset.height * -0.25f / Screen.height), 1f);
		Life.text = "100";

		Fuel.transform.localPosition = new Vector3((TachoBase.pixelInset.width * -0.04f / Screen.width), (TachoBase.pixelInset.height * -0.55f / Screen.height), 1f);
		Fuel.text = "100";

		float widthStep = TachoBase.pixelInset.width * 0.3334f;
		// The x value converts the root to pixels and steps back one base width. The y value flips
		// to screen-top origin.
		var normRect = new Rect((Screen.width  * transform.position.x) - TachoBase.pixelInset.width, (Screen.height  - (Screen.height * transform.position.y))
			, widthStep, TachoBase.pixelInset.height);

		leftRect = normRect;
		hazardRect = normRect = new Rect(normRect.x + widthStep, normRect.y, normRect.width, normRect.height);
		rightRect = normRect = new Rect(normRect.x + widthStep, normRect.y, normRect.width, normRect.height);
	}

	public void SetSpeed(float factor)
    {
		Speed.text = string.Empty + Mathf.RoundToInt(factor);
    }

	public void SetDistance(float factor)
    {
		// N2 formats to two decimal places, with the separator taken from the current culture.
		Distance.text = factor.ToString("N2");
	}

	public void SetLife(int factor)
    {
		Life.text = string.Empty + factor;
		// Life at or below 14 raises the warning.
		if (factor <= 14)
        {
			wLife = true;
			if (!blink)
			{
				blink = true;
				StartCoroutine(warningBlinkFx());
			}
		}
    }

	public void SetFuel(float factor)
    {
		Fuel.text = factor.ToString("N1");
		// Fuel at or below 5 raises the warning.
		if (factor <= 5f)
		{
			wFuel = true;
			if (!blink)
			{
				blink = true;
				StartCoroutine(warningBlinkFx());
			}
		}
	}

	/// <summary>
	/// While either flag is set, each warning shows for 1 s and then hides for 0.8 s.
	/// </summary>
	private IEnumerator warningBlinkFx()
    {
		while (wLife || wFuel)
        {
			if (wLife)
				WarningLife.enabled = true;

			if (wFuel)
				WarningFuel.enabled = true;

			yield return new WaitForSeconds(1f);

			if (wLife)
				WarningLife.enabled = false;

			if (wFuel)
				WarningFuel.enabled = false;

			yield return new WaitForSeconds(0.8f);
		}
    }

	private void findPosition(Transform element)
    {
		element.localPosition = new Vector3(TachoBase.pixelInset.width * (screenFraction.x / Screen.width), TachoBase.pixelInset.height * (screenFraction.y / Screen.height), 1f);
    }
}
