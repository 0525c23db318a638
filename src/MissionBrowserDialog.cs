using System;
using System.Collections;
using UnityEngine;
using Object = UnityEngine.Object;

/// <summary>
/// Confirmation popup for a chosen slot. The owner polls respond, where 1 is cancel, 2 is play and
/// 3 is garage, then sets allowDestroy.
/// </summary>
public class MissionBrowserDialog : MonoBehaviour
{
	public enum Types
	{
		BonusMatch,
		BonusMismatch,
		CategoryMismatch
	}

	[HideInInspector]
	public Types Type;

	public GUITexture Frame;

	public GUITexture Underlay;

	public GUITexture HintCar;

	public GUITexture HintCarBonus;

	public GUITexture HintCategory;

	public GUITexture Play;

	public GUITexture Garage;

	public GUITexture Cancel;

	public GUITexture[] Lines;

	public GUITexture[] Reasons;

	public GUIText Caption;

	public GUIText hintCaption;

	[HideInInspector]
	public int respond;

	[HideInInspector]
	public bool allowDestroy;

	private bool ready;

	private GUITexture line;

	private GUITexture reason;

	private GUITexture button;

	private const string CaptionPlayEN = "Do you want to start the mission?";

	private const string CaptionPlayDE = "Möchten Sie die Mission starten?";

	private const string CaptionUnableEN = "You can not start this mission.";

	private const string CaptionUnableDE = "Mission nicht spielbar.";

	private UiClickManager cm;

	private void Start()
	{
		if ((bool)FindObjectOfType<UiClickManager>())
		{
			cm = FindObjectOfType<UiClickManager>().GetComponent<UiClickManager>();
		}
		else
		{
			Debug.LogError("[MissionBrowserDialog]: <UiClickManager> not found. Make sure this component is available anywhere.");
			Destroy(gameObject);
		}
	}

	private void Update()
	{
		// Clicks are ignored until the blend-in finishes.
		if (ready && cm.Clicked)
		{
			if (button.HitTest(cm.releasePixel))
			{
				// The single action button is Play or Garage, depending on the type chosen in
				// prepair.
				respond = ((Type == Types.CategoryMismatch) ? 3 : 2);
			}
			if (Cancel.HitTest(cm.releasePixel))
			{
				respond = 1;
			}
		}
		// Closing waits for the owner's allowDestroy, so the owner can read respond before the
		// object goes away.
		if (ready && respond > 0 && allowDestroy)
		{
			Destroy(gameObject);
		}
	}

	public void setInfos(string carsName, Types type, CarCategory cat)
	{
		// A category mismatch names the required category. The other types name a car.
		hintCaption.text = ((type == Types.CategoryMismatch) ? cat.ToString().ToUpper() : carsName.ToUpper());
		Type = type;
		// prepair must come first, since arrange positions the button and reason it selects.
		prepair();
		arrange();
	}

	/// <summary>
	/// Starts collapsed, waits 0.5 s, then grows the frame to the given inset over 0.5 s (lerp runs
	/// at twice time speed).
	/// </summary>
	private IEnumerator blendIn(Rect reflect)
	{
		Frame.pixelInset = default(Rect);
		yield return new WaitForSeconds(0.5f);
		float timeStamp = Time.time;
		float lerp = 0f;
		while (lerp < 1f)
		{
			lerp = (Time.time - timeStamp) * 2f;
			Frame.pixelInset = new Rect(reflect.x, Mathf.Lerp(0f - reflect.y, reflect.y, lerp), reflect.width, Mathf.Lerp(0f, reflect.height, lerp));
			yield return new WaitForEndOfFrame();
		}
		ready = true;
	}

	/// <summary>
	/// Offsets are fractions of the frame size turned into viewport units. At a 400 px frame on a
	/// 1600 px screen, 0.26 gives 0.065.
	/// </summary>
	private void arrange()
	{
		int width = Screen.width;
		int height = Screen.height;
		float num = Frame.pixelInset.width;
		float num2 = Frame.pixelInset.height;
		button.transform.localPosition = new Vector3(num * 0.26f / (float)width, num2 * -0.375f / (float)height, 12f);
		Cancel.transform.localPosition = new Vector3(num * -0.26f / (float)width, num2 * -0.375f / (float)height, 12f);
		Caption.transform.localPosition = new Vector3(num * 0f / (float)width, num2 * 0.41f / (float)height, 12f);
		Vector3 localPosition = new Vector3(num * 0f / (float)width, num2 * 0.22f / (float)height, 12f);
		// Hints that prepair destroyed are null and skipped.
		if ((bool)HintCar)
		{
			HintCar.transform.localPosition = localPosition;
		}
		if ((bool)HintCarBonus)
		{
			HintCarBonus.transform.localPosition = localPosition;
		}
		if ((bool)HintCategory)
		{
			HintCategory.transform.localPosition = localPosition;
		}
		hintCaption.transform.localPosition = new Vector3(num * 0f / (float)width, num2 * 0.12f / (float)height, 12f);
		reason.transform.localPosition = new Vector3(num * 0f / (float)width, num2 * -0.1f / (float)height, 12f);
		StartCoroutine(blendIn(Frame.pixelInset));
	}

	/// <summary>
	/// Keeps one button, hint, line and reason for the type and destroys the rest. The Lines and
	/// Reasons arrays must hold at least three entries each, ordered to match these indices.
	/// </summary>
	private void prepair()
	{
		bool flag = gSys.Info.SysLang == "German";
		switch (Type)
		{
		case Types.BonusMatch:
		{
			Destroy(Garage.gameObject);
			Garage = null;
			Destroy(HintCarBonus.gameObject);
			HintCarBonus = null;
			Destroy(HintCategory.gameObject);
			HintCategory = null;
			button = Play;
			for (int j = 0; j < Lines.Length; j++)
			{
				if (j != 1)
				{
					Destroy(Lines[j].gameObject);
					Lines[j] = null;
				}
				else
				{
					line = Lines[j];
				}
			}
			for (int k = 0; k < Reasons.Length; k++)
			{
				if (k != 0)
				{
					Destroy(Reasons[k].gameObject);
					Reasons[k] = null;
				}
				else
				{
					reason = Reasons[k];
				}
			}
			Caption.text = (flag ? "Möchten Sie die Mission starten?" : "Do you want to start the mission?");
			break;
		}
		case Types.BonusMismatch:
		{
			Destroy(Garage.gameObject);
			Garage = null;
			Destroy(HintCar.gameObject);
			HintCar = null;
			Destroy(HintCategory.gameObject);
			HintCategory = null;
			button = Play;
			for (int l = 0; l < Lines.Length; l++)
			{
				if (l != 2)
				{
					Destroy(Lines[l].gameObject);
					Lines[l] = null;
				}
				else
				{
					line = Lines[l];
				}
			}
			for (int m = 0; m < Reasons.Length; m++)
			{
				if (m != 1)
				{
					Destroy(Reasons[m].gameObject);
					Reasons[m] = null;
				}
				else
				{
					reason = Reasons[m];
				}
			}
			Caption.text = (flag ? "Möchten Sie die Mission starten?" : "Do you want to start the mission?");
			break;
		}
		case Types.CategoryMismatch:
		{
			Destroy(Play.gameObject);
			Play = null;
			Destroy(HintCar.gameObject);
			HintCar = null;
			Destroy(HintCarBonus.gameObject);
			HintCarBonus = null;
			button = Garage;
			for (int i = 0; i < Lines.Length; i++)
			{
				if (i != 0)
				{
					Destroy(Lines[i].gameObject);
					Lines[i] = null;
				}
				else
				{
					line = Lines[i];
				}
			}
			for (int n = 0; n < Reasons.Length; n++)
			{
				if (n != 2)
				{
					Destroy(Reasons[n].gameObject);
					Reasons[n] = null;
				}
				else
				{
					reason = Reasons[n];
				}
			}
			Caption.text = (flag ? "Mission nicht spielbar." : "You can not start this mission.");
			break;
		}
		}
	}
}
