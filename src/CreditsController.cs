/*
 * Counts the shown credits up from zero to the player's current credits within about a second. A
 * back-button release or Escape fills LoadInfo for the main menu and loads the Loader scene.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class CreditsController : MonoBehaviour
{
	public GUITexture ButtonBack;
	public GUIText MoneyField, SeatingField;

	int targetMoney, currentMoney;
	float moneyCountOffset;
	UiClickManager cm;

	void Start()
	{
		cm = GetComponent<UiClickManager>();

		targetMoney = gPlayer.Current.Credits;
		moneyCountOffset = Time.time;

		SeatingField.text = gSys.Info.formattedSeatInfo(Mathf.RoundToInt(SeatingField.fontSize * 0.85f));
	}

	void Update()
	{
		if (currentMoney != targetMoney)
		{
			// Lerp clamps t, so one second after Start the figure equals targetMoney and this
			// update stops.
			currentMoney = Mathf.RoundToInt(Mathf.Lerp(currentMoney, targetMoney, Time.time - moneyCountOffset));
			MoneyField.text = currentMoney.ToString("N0").Replace(",", ".");
		}
		if (cm.Clicked && ButtonBack.HitTest(cm.releasePixel))
		{
			gSys.LoadInfo.Caption = (gSys.Info.SysLang == "German") ? "HAUPTMENÜ" : "MAIN MENU";
			gSys.LoadInfo.Picture = 0;
			gSys.LoadInfo.Scene = "Menu_Main";
			SceneManager.LoadScene("Loader");
		}
		if (Input.GetKeyDown(KeyCode.Escape))
		{
			gSys.LoadInfo.Caption = (gSys.Info.SysLang == "German") ? "HAUPTMENÜ" : "MAIN MENU";
			gSys.LoadInfo.Picture = 0;
			gSys.LoadInfo.Scene = "Menu_Main";
			SceneManager.LoadScene("Loader");
		}
	}
}
