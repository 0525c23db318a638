using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// The policy screen of the first start: a short consent text and an accept
/// button. Accepting stores the consent and goes on as the teaser does.
/// </summary>
[RequireComponent(typeof(UiClickManager))]
public class PolicyController : MonoBehaviour
{
	#region Public

	public GUIText ConsentText;
	public GUITexture ButtonAccept;

	#endregion

	#region Private

	private UiClickManager cm;

	#endregion

	#region Standard

	void Start ()
	{
		cm = GetComponent<UiClickManager> ();
		ConsentText.text = (gSys.Info.SysLang == "German")
			? "Dieses Spiel speichert Spielstände auf dem Gerät und zeigt Werbung.\nBitte stimmen Sie der Datenschutzerklärung zu."
			: "This game stores its progress on the device and shows ads.\nPlease accept the privacy policy to continue.";
	}

	void Update ()
	{
		if (cm.Clicked && ButtonAccept.HitTest (cm.releasePixel)) {
			gSys.PolicyConsented = true;
			gSys.LoadInfo.Caption = gSys.Info.SysLang == "German" ? "INITIALISIERE" : "INITIALIZE";
			gSys.LoadInfo.Picture = 0;
			gSys.LoadInfo.Scene = "Menu_Main";
			SceneManager.LoadScene ("Loader_init");
		}
	}

	#endregion
}
