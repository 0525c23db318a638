/*
 * Fades a GUIText or GUITexture on the same object between StartingColor and TargetColor with a
 * coroutine, optionally after a delay. A FadeIn or FadeOut that arrives during a running fade is
 * queued; later requests overwrite the queued direction, so only the last one runs after the
 * current fade. When FadeEqualActive is set, the component is switched on before a fade in and off
 * after a fade out. At the end of a fade the component or its whole object can be destroyed.
 */
using UnityEngine;
using System.Collections;

public class UiFade : MonoBehaviour
{
	public Color StartingColor = Color.clear;
	public bool UseAcutalColorAsTarget = true;
	public Color TargetColor = Color.grey;

	public float TravelDuration = 1;
	public bool AutomaticStart = true;

	public bool OffsetOnce;
	public float StartingOffset;
	public bool DestroyOnTarget;
	public bool DestroyCompletely;
	public bool FadeEqualActive;

	bool useOffset;
	bool isText;
	bool colorIsShwubbling;

	bool queueOrderDir;
	bool queued;

	void Start ()
	{
		// With neither GUI component present the fader removes itself, since every method writes
		// to one of them.
		isText = GetComponent<GUIText> () != null;
		if (GetComponent<GUIText>() == null && GetComponent<GUITexture>() == null)
		{
			Destroy (this);
			return;
		}

		// Keeps the divisor in shwubbleColor above zero; durations are limited to 0.001..10
		// seconds.
		TravelDuration = Mathf.Clamp (TravelDuration, 0.001f, 10);
		useOffset = StartingOffset > 0;

		if (UseAcutalColorAsTarget)
		{
			// Captures the color set in the editor as the fade-in target before it is overwritten
			// with StartingColor.
			TargetColor = isText ? GetComponent<GUIText> ().color : GetComponent<GUITexture> ().color;
		}

		if (isText)
		{
			GetComponent<GUIText> ().color = StartingColor;
		}
		else
		{
			GetComponent<GUITexture> ().color = StartingColor;
		}

		if (DestroyOnTarget || AutomaticStart || DestroyCompletely)
		{
			StartCoroutine (shwubbleColor (StartingColor, TargetColor, true));
		}
	}

	public void HideImmediate ()
	{
		if (isText)
		{
			GetComponent<GUIText> ().color = StartingColor;
		}
		else
		{
			GetComponent<GUITexture> ().color = StartingColor;
		}
	}

	public void FadeIn ()
	{
		if (!colorIsShwubbling)
		{
			StartCoroutine (shwubbleColor (StartingColor, TargetColor, true));
		}
		else
		{
			// true means fade in; a later FadeOut before the queue runs replaces it.
			queueOrderDir = true;
			if (!queued)
			{
				StartCoroutine (queueLastOrder ());
			}
		}
	}

	public void FadeOut ()
	{
		if (!colorIsShwubbling)
		{
			StartCoroutine (shwubbleColor (TargetColor, StartingColor, false));
		}
		else
		{
			queueOrderDir = false;
			if (!queued)
			{
				StartCoroutine (queueLastOrder ());
			}
		}
	}

	IEnumerator queueLastOrder ()
	{
		queued = true;
		// Polls each frame until the running fade clears colorIsShwubbling, then starts the last
		// requested direction.
		while (colorIsShwubbling)
		{
			yield return new WaitForEndOfFrame ();
		}
		if (queueOrderDir)
		{
			StartCoroutine (shwubbleColor (StartingColor, TargetColor, true));
		}
		else
		{
			StartCoroutine (shwubbleColor (TargetColor, StartingColor, false));
		}
		queued = false;
	}

	IEnumerator shwubbleColor (Color from, Color to, bool state)
	{
		colorIsShwubbling = true;

		// With OffsetOnce the delay applies only to the first fade, because useOffset is cleared
		// at the end of it.
		if (useOffset)
		{
			yield return new WaitForSeconds (StartingOffset);
		}

		if (isText)
		{
			// Only a fade in enables the component here; disabling after a fade out happens once
			// the color arrives.
			if (FadeEqualActive && state)
			{
				GetComponent<GUIText> ().enabled = state;
			}
		}
		else
		{
			if (FadeEqualActive && state)
			{
				GetComponent<GUITexture> ().enabled = state;
			}
		}

		float timeStamp = Time.time;
		float lerp = 0;

		while (lerp < 1)
		{
			// With TravelDuration 2 and 0.5 s elapsed, lerp is 0.25; the loop ends on the first
			// frame lerp reaches 1.
			lerp = (Time.time - timeStamp) / TravelDuration;
			if (isText)
			{
				GetComponent<GUIText> ().color = Color.Lerp (from, to, lerp);
			}
			else
			{
				GetComponent<GUITexture> ().color = Color.Lerp (from, to, lerp);
			}
			yield return new WaitForEndOfFrame ();
		}

		// Writes the exact end color after the loop, then applies the enable state for either
		// direction.
		if (isText)
		{
			GetComponent<GUIText> ().color = to;
			if (FadeEqualActive)
			{
				GetComponent<GUIText> ().enabled = state;
			}
		}
		else
		{
			GetComponent<GUITexture> ().color = to;
			if (FadeEqualActive)
			{
				GetComponent<GUITexture> ().enabled = state;
			}
		}

		if (useOffset && OffsetOnce)
		{
			useOffset = false;
		}
		colorIsShwubbling = false;

		// DestroyCompletely removes the whole object, while DestroyOnTarget removes only this
		// fader and leaves the graphic at its final color.
		if (DestroyCompletely)
		{
			Destroy (gameObject);
		}

		if (DestroyOnTarget)
		{
			Destroy (this);
		}
	}
}
