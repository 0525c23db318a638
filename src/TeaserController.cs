/*
 * Startup screen that requests ad consent information and seeds default settings and a starter car
 * on first launch. It then leaves for the initial loader or for the policy screen. Start records
 * the start time and looks for a logo component. Update moves on as soon as the logo reports done,
 * no logo exists, or ten seconds pass. The consent callback can only clear gSys.PolicyConsented,
 * and that flag picks the next scene.
 */
using UnityEngine;
using GoogleMobileAds.Api;

using UnityEngine.SceneManagement;

public class TeaserController : MonoBehaviour {
	public SignData SignFor;
	public enum SignData { Unsigned = 0, GooglePlay = 1, SlideMe = 2 }
	public TutorialController tc;
	
	// logo data
	private bool logoUnavailable = false;
	private float tStarted;
	private WsLogoController wl;
	
	// --------------------------------------------------------------------------------------------------------------------------------------------------
	// --------------------------------------------------------------------------------------------------------------------------------------------------
	#region build specific - setting right code 
	
	void Start () {
		AdConsentManager.Prepare("pub-XXXXXXXXXXXXXXXX", onAdConsentInfoReady, DebugLocation.UseRealUserLocation);
		
		
		// The "sys_fs_v1" key marks first-run setup as done; it is written last, so a launch
		// interrupted before then repeats the whole setup.
		if (!PlayerPrefs.HasKey ("sys_fs_v1")) {
			gSys.Info.MenuMusic = true;
			gSys.Info.GameMusic = true;
			gSys.Info.Quality = true;
			gSys.Info.Steering = 0;
			// A new profile gets 50 credits, every car locked except the Civic86, which is owned
			// and seated, and all skills reset.
			gPlayer.MoneyAdd (50);
			gPlayer.LockAllCars ();
			gPlayer.setCarOwned (CarName.Civic86);
			gPlayer.SetCarSeat (CarName.Civic86);
			gSkillReg.ResetAllSkills ();
			
			// system settings
			gSys.LoadInfo.Scene = "Menu_Main";
			gPlayer.SetCarSeat (CarName.Civic86);
			
			PlayerPrefs.SetInt ("sys_fs_v1", 1);
		}
		
		// The tutorial object is removed once the tutorial is complete.
		if (clearTutorial (gSys.Info.TutorialState) && tc) {
			Destroy (tc.gameObject);
		}

		// sign for
		gSys.Info.BackLink = (int)SignFor;
		// This runs on every start, after any first-run seating, and loads the stored seat.
		gPlayer.SetCarSeat (CarName.Default);
		
		// logo present by chance?
		wl = GetComponent<WsLogoController> ();
		// Without a WsLogoController, Update moves on at once and never reads wl.
		if (wl == null) {
			logoUnavailable = true;
		}
		
		// notate time used
		tStarted = Time.time;
	}
	
	void onAdConsentInfoReady(AdConsentInfo info)
	{
		// Consent only ever turns the flag off here; the rest of the callback just logs the
		// consent details.
		if(!info.HasConsented)
		{
			gSys.PolicyConsented = false;
		}
		
		Debug.Log (string.Format ("Current ad consent information: \n" +
		                          "- {0}\n" +
		                          "- {1}\n" +
		                          "- {2}\n" +
		                          "- {3}\n" +
		                          "The ads we will display will be {4}.",
		                          info.HasConsented
		                          ? "You consented before."
		                          : "You have not yet consented.",
		                          info.HasAcceptedPersonalizedAds
		                          ? "You selected personalized ads."
		                          : info.HasConsented
		                          ? "You selected non-personalized ads."
		                          : "You did not opt for personalized ads yet.",
		                          info.IsUnderAgeOfConsent
		                          ? "By our information you are under age and hence we must ignore your consent."
		                          : "We assume you are old enough to consent.",
		                          info.UserLocationRequiresConsent
		                          ? "You need to give your consent for use of any personal data."
		                          : "You are based in a country without regulation of your privacy and use of your personal data does not require consent.",
		                          info.MayShowPersonalizedAds ? "personalized" : "non-personalized"));
	}

	void Update() {
		// step into main menu if logo finished spinning or nothing displayed.. (or an error occured, too)
		if (logoUnavailable || wl.done || (Time.time - tStarted) > 10.0f) {
			// The loader is told to open Menu_Main after initializing; without consent the policy
			// menu loads directly.
			if (gSys.PolicyConsented) {
				gSys.LoadInfo.Caption = gSys.Info.SysLang == "German" ? "INITIALISIERE" : "INITIALIZE";
				gSys.LoadInfo.Picture = 0;
				gSys.LoadInfo.Scene = "Menu_Main";
				SceneManager.LoadScene ("Loader_init");
			} else {
				SceneManager.LoadScene ("Menu_Policy");
			}
		}
	}
	#endregion
	
	// --------------------------------------------------------------------------------------------------------------------------------------------------
	// --------------------------------------------------------------------------------------------------------------------------------------------------
	
	private bool clearTutorial(string state) {
		// True only when all seven letters a to g appear anywhere in state, in any order; an empty
		// state returns false.
		return state.Contains ("a") && state.Contains ("b") && state.Contains ("c") && state.Contains ("d") && state.Contains ("e") && state.Contains ("f") && state.Contains ("g");
	}
}
