/*
 * Quit confirmation popup. Start sets the caption for the system language and lays out the buttons
 * relative to the frame, making the popup ready at once with no animation. OnGUI records Quit as 2
 * and Cancel as 1 in respond, and destroys the popup once the owner sets allowDestroy.
 */
using UnityEngine;
using Object = UnityEngine.Object;

public class MissionQuitDialog : MonoBehaviour
{
	public GUITexture Frame;

	public GUITexture Underlay;

	public GUITexture Hint;

	public GUITexture Quit;

	public GUITexture Cancel;

	public GUITexture Lines;

	public GUIText Caption;

	[HideInInspector]
	public int respond;

	[HideInInspector]
	public bool allowDestroy;

	private bool ready;

	private const string CaptionEN = "Do you want to quit the mission?";

	private const string CaptionDE = "Möchten Sie die Mission beenden?";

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
		Caption.text = (gSys.Info.SysLang == "German") ? CaptionDE : CaptionEN;
		arrange();
	}

	/// <summary>
	/// OnGUI can run several times per frame, so repeated hits only rewrite the same respond value.
	/// </summary>
	private void OnGUI()
	{
		if (ready && cm.Clicked)
		{
			if (Quit.HitTest(cm.releasePixel))
			{
				respond = 2;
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

	private void arrange()
	{
		int width = Screen.width;
		int height = Screen.height;
		float frameWidth = Frame.pixelInset.width;
		float frameHeight = Frame.pixelInset.height;
		Quit.transform.localPosition = new Vector3(frameWidth * 0.26f / width, frameHeight * -0.375f / height, 12f);
		Cancel.transform.localPosition = new Vector3(frameWidth * -0.26f / width, frameHeight * -0.375f / height, 12f);
		Caption.transform.localPosition = new Vector3(0f, frameHeight * 0.41f / height, 12f);
		// The hint sits slightly above the frame centre, at 7% of its height.
		Hint.transform.localPosition = new Vector3(0f, frameHeight * 0.07f / height, 12f);
		ready = true;
	}
}
