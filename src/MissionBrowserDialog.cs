/*
 * Confirmation popup for a clicked mission. setInfos fixes its type, and prepare destroys every
 * element that type does not use, keeping one action button, line and reason. arrange then places
 * the remaining elements relative to the frame and starts the blend-in. Clicks count only after
 * the blend-in. The chosen action stays in respond for the owner to poll, and the popup destroys
 * itself once the owner sets allowDestroy.
 */
using System;
using System.Collections;
using UnityEngine;
using Object = UnityEngine.Object;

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

	/// <summary>
	/// Stays 0 until a click; then 1 means Cancel, 2 Play and 3 Garage. It is never reset, so a
	/// later click overwrites it.
	/// </summary>
	[HideInInspector]
	public int respond;

	/// <summary>
	/// Set by the owner; after responding, the popup stays alive until this is true.
	/// </summary>
	[HideInInspector]
	public bool allowDestroy;

	private bool ready;

	private GUITexture line;

	private GUITexture reason;

	/// <summary>
	/// The kept Play or Garage texture, chosen in prepare.
	/// </summary>
	private GUITexture button;

	private const string CaptionPlayEN = "Do you want to start the mission?";

	private const string CaptionPlayDE = "Möchten Sie die Mission starten?";

	private const string CaptionUnableEN = "You can not start this mission.";

	private const string CaptionUnableDE = "Mission nicht spielbar.";

	private UiClickManager cm;

	private void Start()
	{
		if (FindObjectOfType<UiClickManager>())
		{
			cm = FindObjectOfType<UiClickManager>();
		}
		else
		{
			Debug.LogError("[MissionBrowserDialog]: <UiClickManager> not found. Make sure this component is available anywhere.");
			Destroy(gameObject);
		}
	}

	private void Update()
	{
		if (ready && cm.Clicked)
		{
			if (button.HitTest(cm.releasePixel))
			{
				// The single action button is Play or Garage, depending on the type chosen in
				// prepare.
				respond = (Type == Types.CategoryMismatch) ? 3 : 2;
			}
			if (Cancel.HitTest(cm.releasePixel))
			{
				respond = 1;
			}
		}
		if (ready && respond > 0 && allowDestroy)
		{
			Destroy(gameObject);
		}
	}

	public void setInfos(string carsName, Types type, CarCategory cat)
	{
		// A category mismatch shows the required category; the other types show the car name
		// passed in.
		hintCaption.text = ((type == Types.CategoryMismatch) ? cat.ToString().ToUpper() : carsName.ToUpper());
		Type = type;
		// prepare must come first, since arrange positions the button and reason it selects.
		prepare();
		arrange();
	}

	/// <summary>
	/// Collapses the frame and waits half a second. Over the next half second it grows the height
	/// from 0 and moves y from -y to y, then accepts clicks.
	/// </summary>
	private IEnumerator blendIn(Rect reflect)
	{
		Frame.pixelInset = new Rect();
		yield return new WaitForSeconds(0.5f);
		float timeStamp = Time.time;
		float lerp = 0f;
		while (lerp < 1f)
		{
			// Doubling the elapsed time makes the growth last 0.5 s.
			lerp = (Time.time - timeStamp) * 2f;
			Frame.pixelInset = new Rect(reflect.x, Mathf.Lerp(-reflect.y, reflect.y, lerp), reflect.width, Mathf.Lerp(0f, reflect.height, lerp));
			yield return new WaitForEndOfFrame();
		}
		ready = true;
	}

	private void arrange()
	{
		int width = Screen.width;
		int height = Screen.height;
		float frameWidth = Frame.pixelInset.width;
		float frameHeight = Frame.pixelInset.height;
		// Offsets are fractions of the frame size divided by the screen size, which gives viewport
		// units. The action button sits to the right and Cancel to the left, both 37.5% of the
		// frame height below centre.
		button.transform.localPosition = new Vector3(frameWidth * 0.26f / width, frameHeight * -0.375f / height, 12f);
		Cancel.transform.localPosition = new Vector3(frameWidth * -0.26f / width, frameHeight * -0.375f / height, 12f);
		Caption.transform.localPosition = new Vector3(0f, frameHeight * 0.41f / height, 12f);
		Vector3 hintPosition = new Vector3(0f, frameHeight * 0.22f / height, 12f);
		// Hints that prepare destroyed are null and skipped.
		if (HintCar)
		{
			HintCar.transform.localPosition = hintPosition;
		}
		if (HintCarBonus)
		{
			HintCarBonus.transform.localPosition = hintPosition;
		}
		if (HintCategory)
		{
			HintCategory.transform.localPosition = hintPosition;
		}
		hintCaption.transform.localPosition = new Vector3(0f, frameHeight * 0.12f / height, 12f);
		reason.transform.localPosition = new Vector3(0f, frameHeight * -0.1f / height, 12f);
		StartCoroutine(blendIn(Frame.pixelInset));
	}

	private void prepare()
	{
		bool german = gSys.Info.SysLang == "German";
		switch (Type)
		{
		case Types.BonusMatch:
		{
			Destroy(Garage.gameObject);
			// Destroy takes effect only after the current frame. The field is set to null so that
			// arrange's checks skip it at once.
			Garage = null;
			Destroy(HintCarBonus.gameObject);
			HintCarBonus = null;
			Destroy(HintCategory.gameObject);
			HintCategory = null;
			button = Play;
			// Each type keeps one line and one reason by index: BonusMatch keeps Lines[1] and
			// Reasons[0], BonusMismatch keeps Lines[2] and Reasons[1], and CategoryMismatch keeps
			// Lines[0] and Reasons[2].
			for (int i = 0; i < Lines.Length; i++)
			{
				if (i != 1)
				{
					Destroy(Lines[i].gameObject);
					Lines[i] = null;
				}
				else
				{
					line = Lines[i];
				}
			}
			for (int i = 0; i < Reasons.Length; i++)
			{
				if (i != 0)
				{
					Destroy(Reasons[i].gameObject);
					Reasons[i] = null;
				}
				else
				{
					reason = Reasons[i];
				}
			}
			Caption.text = german ? CaptionPlayDE : CaptionPlayEN;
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
			for (int i = 0; i < Lines.Length; i++)
			{
				if (i != 2)
				{
					Destroy(Lines[i].gameObject);
					Lines[i] = null;
				}
				else
				{
					line = Lines[i];
				}
			}
			for (int i = 0; i < Reasons.Length; i++)
			{
				if (i != 1)
				{
					Destroy(Reasons[i].gameObject);
					Reasons[i] = null;
				}
				else
				{
					reason = Reasons[i];
				}
			}
			Caption.text = german ? CaptionPlayDE : CaptionPlayEN;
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
			for (int i = 0; i < Reasons.Length; i++)
			{
				if (i != 2)
				{
					Destroy(Reasons[i].gameObject);
					Reasons[i] = null;
				}
				else
				{
					reason = Reasons[i];
				}
			}
			Caption.text = german ? CaptionUnableDE : CaptionUnableEN;
			break;
		}
		}
	}
}
