/*
 * Shows the player's records, free-ride records and lifetime totals as one vertical list that
 * scrolls by touch, beside an animated credit counter. Start builds the whole list once and starts
 * a coroutine that, two frames later, replaces the default spacing and scroll limits with values
 * measured from the first element. Update counts credits, checks the back button and Escape, then
 * repositions every element each frame. The order is fixed: a caption, four record rows, a
 * caption, four free-ride rows, a caption, seven totals and an empty footer, 19 elements in all.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

using UnityEngine.SceneManagement;

public class StatisticsMenuController : MonoBehaviour {
	public GUITexture ButtonBack;
	public GUIText MoneyField, SeatingField;
	
	private float scrollListAnchor = 0.75f;
	private float scrollElementSpace = 0.225f;
	private Range scrollListRange = new Range { Min = 0.75f, Max = 1.38f };
	private int targetMoney, currentMoney;
	private float moneyCountOffset;
	private UiClickManager cm;
	List<Transform> ScrollList = new List<Transform> ();

	void Start () {
		cm = GetComponent<UiClickManager> ();
		targetMoney = gPlayer.Current.Credits;
		// currentMoney starts at 0, so setting the offset here makes the counter rise to the
		// balance and land on it one second after Start.
		moneyCountOffset = Time.time;
		SeatingField.text = gSys.Info.formattedSeatInfo (Mathf.RoundToInt (SeatingField.fontSize * 0.85f));

		buildList ();
		StartCoroutine (lateStart ());
	}

	IEnumerator lateStart() {
		yield return new WaitForEndOfFrame ();
		yield return new WaitForEndOfFrame ();
		// Spacing is the first element's child texture height plus 2 pixels, as a share of screen
		// height; until this runs, the field defaults are used.
		scrollElementSpace = (ScrollList [0].gameObject.GetComponentInChildren<GUITexture> ().pixelInset.height + 2f) / Screen.height;
		// - - -
		scrollListRange = new Range { Min = 0.8f, Max = scrollElementSpace * 4f + scrollElementSpace * Mathf.Max (0, ScrollList.Count - 4) };
	}

	void Update () {
		// total money float
		if (currentMoney != targetMoney) {
			currentMoney = Mathf.RoundToInt(Mathf.Lerp (currentMoney, targetMoney, Time.time - moneyCountOffset));
			MoneyField.text = currentMoney.ToString ("N0").Replace (",", ".");	
		}

		// Unlike the skill menu, leaving here plays no sound.
		if (cm.Clicked && ButtonBack.HitTest(cm.releasePixel)) {
			gSys.LoadInfo.Caption = gSys.Info.SysLang == "German" ? "HAUPTMENÜ" : "MAIN MENU";
			gSys.LoadInfo.Picture = 0;
			gSys.LoadInfo.Scene = "Menu_Main";
			SceneManager.LoadScene ("Loader");
		}

		if (Input.GetKeyDown (KeyCode.Escape)) {
			gSys.LoadInfo.Caption = gSys.Info.SysLang == "German" ? "HAUPTMENÜ" : "MAIN MENU";
			gSys.LoadInfo.Picture = 0;
			gSys.LoadInfo.Scene = "Menu_Main";
			SceneManager.LoadScene ("Loader");
		}

		// Scrolling runs every frame, moving at most 0.05 per frame, with the anchor clamped to
		// whichever range is current.
		scrollListAnchor = Mathf.Clamp (scrollListAnchor + Mathf.Clamp (cm.accSmV, -0.05f, 0.05f), scrollListRange.Min, scrollListRange.Max);
		scrollingList ();
	}

	/// <summary>
	/// Each row is a StatisticField prefab given a localized caption and a preformatted value, then
	/// added to ScrollList in display order; only the prefab path changes between sections.
	/// </summary>
	private void buildList() {
		bool germanLang = gSys.Info.SysLang == "German";
		#region records elements
		// includes the caption header
		ScrollList.Add (Instantiate (Resources.Load<Transform>("UI/Statistics/caption_records")));
		// best score
		StatisticField bestScore = Instantiate (Resources.Load<StatisticField>("UI/Statistics/field_record"));
		bestScore.setInfo (germanLang ? "höchster Punktestand": "best score", gPlayer.Statistics.BestScore.ToString ());
		ScrollList.Add (bestScore.transform);
		// longest tries
		StatisticField bestTime = Instantiate (Resources.Load<StatisticField>("UI/Statistics/field_record"));
		System.TimeSpan bestTimeSpan = System.TimeSpan.FromSeconds (gPlayer.Statistics.BestTime);
		bestTime.setInfo (germanLang ? "längster Versuch" : "longest run", formattedHMS (bestTimeSpan));
		ScrollList.Add (bestTime.transform);
		// longest distance
		StatisticField bestDistance = Instantiate (Resources.Load<StatisticField>("UI/Statistics/field_record"));
		bestDistance.setInfo (germanLang ? "längste Strecke" : "longest distance", formattedDist(gPlayer.Statistics.BestDistance));
		ScrollList.Add (bestDistance.transform);
		// highest earnings
		StatisticField bestEarnings = Instantiate (Resources.Load<StatisticField>("UI/Statistics/field_record"));
		// Best earnings are appended unformatted, while the totals below are grouped with dots.
		bestEarnings.setInfo (germanLang ? "höchste Einnahmen" : "highest earnings", gPlayer.Statistics.BestEarnings + " Credits");
		ScrollList.Add (bestEarnings.transform);
		#endregion
		
		#region free ride elements
		// includes the caption header
		ScrollList.Add (Instantiate (Resources.Load<Transform>("UI/Statistics/caption_freeRide")));
		// best score
		StatisticField frBestScore = Instantiate (Resources.Load<StatisticField>("UI/Statistics/field_freeRide"));
		frBestScore.setInfo (germanLang ? "höchster Punktestand" : "best score", gPlayer.Statistics.FrBestScore.ToString ());
		ScrollList.Add (frBestScore.transform);
		// longest tries
		StatisticField frBestTime = Instantiate (Resources.Load<StatisticField>("UI/Statistics/field_freeRide"));
		System.TimeSpan frBestTimeSpan = System.TimeSpan.FromSeconds (gPlayer.Statistics.FrBestTime);
		frBestTime.setInfo (germanLang ? "längster Versuch" : "longest run", formattedHMS (frBestTimeSpan));
		ScrollList.Add (frBestTime.transform);
		// longest distance
		StatisticField frBestDistance = Instantiate (Resources.Load<StatisticField>("UI/Statistics/field_freeRide"));
		frBestDistance.setInfo (germanLang ? "längste Strecke" : "longest distance", formattedDist(gPlayer.Statistics.FrBestDistance));
		ScrollList.Add (frBestDistance.transform);
		// highest earnings
		StatisticField frBestEarnings = Instantiate (Resources.Load<StatisticField>("UI/Statistics/field_freeRide"));
		frBestEarnings.setInfo (germanLang ? "höchste Einnahmen" : "highest earnings", gPlayer.Statistics.FrBestEarnings + " Credits");
		ScrollList.Add (frBestEarnings.transform);

		#endregion
		
		#region general elements
		// includes the caption header
		ScrollList.Add (Instantiate (Resources.Load<Transform>("UI/Statistics/caption_general")));
		// total drive time
		StatisticField totalTime = Instantiate (Resources.Load<StatisticField>("UI/Statistics/field_general"));
		System.TimeSpan totalTimeSpan = System.TimeSpan.FromSeconds (gPlayer.Statistics.TotalTimeDriven);
		totalTime.setInfo (germanLang ? "gesamte Fahrzeit" : "total driving time", formattedHMS (totalTimeSpan));
		ScrollList.Add (totalTime.transform);
		// total driving distance
		StatisticField totalDistance = Instantiate (Resources.Load<StatisticField>("UI/Statistics/field_general"));
		totalDistance.setInfo (germanLang ? "insgesamt zurückgelegt" : "total distance covered", formattedDist(gPlayer.Statistics.TotalDistanceDriven));
		ScrollList.Add (totalDistance.transform);
		// total tries
		StatisticField totalTries = Instantiate (Resources.Load<StatisticField>("UI/Statistics/field_general"));
		totalTries.setInfo (germanLang ? "Endlos-Modus gespielt" : "Endless mode played", gPlayer.Statistics.TotalTries.ToString () + "x");
		ScrollList.Add (totalTries.transform);
		// total missions completed
		StatisticField missionsDone = Instantiate (Resources.Load<StatisticField>("UI/Statistics/field_general"));
		missionsDone.setInfo (germanLang ? "absolvierte Missionen" : "missions completed", gPlayer.Statistics.TotalMissionsDone.ToString());
		ScrollList.Add (missionsDone.transform);
		// total score
		StatisticField totalScore = Instantiate (Resources.Load<StatisticField>("UI/Statistics/field_general"));
		// "n0" groups thousands; replacing commas gives dots, e.g. 1234567 becomes 1.234.567 where
		// the culture groups with commas.
		totalScore.setInfo (germanLang ? "gesammelte Punkte" : "total score", gPlayer.Statistics.TotalScore.ToString ("n0").Replace(",", "."));
		ScrollList.Add (totalScore.transform);
		// total earnings for the entire life of the profile
		StatisticField totalEarnings = Instantiate (Resources.Load<StatisticField>("UI/Statistics/field_general"));
		totalEarnings.setInfo (germanLang ? "verdient (Endlos-Modus)" : "earnings (endless mode)", gPlayer.Statistics.TotalEarnings.ToString ("n0").Replace (",", ".") + " Credits");
		ScrollList.Add (totalEarnings.transform);
		// total mission credits earned
		StatisticField missionEarnings = Instantiate (Resources.Load<StatisticField>("UI/Statistics/field_general"));
		missionEarnings.setInfo (germanLang ? "verdient (Missionen)" : "earnings (missions)", gPlayer.Statistics.TotalMissionEarnings.ToString ("n0").Replace(",",".") + " Credits");
		ScrollList.Add (missionEarnings.transform);
		
		// empty list footer
		ScrollList.Add (Instantiate (Resources.Load<Transform>("UI/Statistics/field_empty")));
		#endregion
	}

	/// <summary>
	/// Hours come from TotalHours, so they can exceed 23, while minutes and seconds are the
	/// remaining parts; a zero part is dropped but its space stays, e.g. 3725 s gives "1h 2m 5s"
	/// and 60 s gives " 1m ".
	/// </summary>
	private string formattedHMS(System.TimeSpan span) {
		try {
			int hours = (int)span.TotalHours;
			int minutes = span.Minutes;
			int seconds = span.Seconds;
			// - - -
			return (hours > 0 ? hours + "h" : string.Empty) + " " + (minutes > 0 ? minutes + "m" : string.Empty) + " " + (seconds > 0 ? seconds + "s" : string.Empty);
		}
		catch {
			// Any exception falls back to the TimeSpan's default text.
			return span.ToString ();
		}
	}

	/// <summary>
	/// Values up to 9997 print as metres; from 9998 they print as km with two decimals in the
	/// current culture, so 9998 shows 10.00km and 12345 shows 12.35km.
	/// </summary>
	private string formattedDist(int dist) {
		if (dist < 9998) {
			return dist + "m";
		} else {
			return (dist / 1000f).ToString ("N2") + "km";
		}
	}
	
	/// <summary>
	/// Same rule as the int overload, for long totals.
	/// </summary>
	private string formattedDist(long dist) {
		if (dist < 9998) {
			return dist + "m";
		} else {
			return (dist / 1000f).ToString ("N2") + "km";
		}
	}

	/// <summary>
	/// Element n sits scrollElementSpace * n below the anchor at the horizontal centre, in
	/// screen-relative units.
	/// </summary>
	private void scrollingList() {
		int cnt = 0;
		foreach (Transform t in ScrollList) {
			t.position = new Vector3 (0.5f, scrollListAnchor - scrollElementSpace * cnt, 0f);
			cnt++;
		}
	}
}
