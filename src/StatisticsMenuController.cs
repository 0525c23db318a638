using UnityEngine;
using System.Collections;
using System.Collections.Generic;

using UnityEngine.SceneManagement;

public class StatisticsMenuController : MonoBehaviour {
	public GUITexture ButtonBack;
	public GUIText MoneyField, SeatingField;
	
	private float scrollListAnchor = 0.75f;
	private float scrollElementSpace = 0.225f;
	/// <summary>
	/// These are only starting limits; lateStart replaces them once element heights are known.
	/// </summary>
	private Range scrollListRange = new Range { Min = 0.75f, Max = 1.38f };
	private int targetMoney, currentMoney;
	private float moneyCountOffset;
	private UiClickManager cm;
	List<Transform> ScrollList = new List<Transform> ();

	void Start () {
		cm = GetComponent<UiClickManager> ();
		targetMoney = gPlayer.Current.Credits;
		moneyCountOffset = Time.time;
		SeatingField.text = gSys.Info.formattedSeatInfo (Mathf.RoundToInt (SeatingField.fontSize * 0.85f));

		buildList ();
		StartCoroutine (lateStart ());
	}

	IEnumerator lateStart() {
		// Two frames are waited so the fields' own end-of-frame layout has run before height is
		// measured.
		yield return new WaitForEndOfFrame ();
		yield return new WaitForEndOfFrame ();
		// A 2-pixel gap is added to each element's height.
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

		// Scroll speed is clamped to 0.05 per frame, as in the skill menu.
		scrollListAnchor = Mathf.Clamp (scrollListAnchor + Mathf.Clamp (cm.accSmV, -0.05f, 0.05f), scrollListRange.Min, scrollListRange.Max);
		scrollingList ();
	}

	private void buildList() {
		bool germanLang = gSys.Info.SysLang == "German" ? true : false;
		#region records elements
		// includes the caption header
		ScrollList.Add (Instantiate (Resources.Load<Transform>("UI/Statistics/caption_records")));
		// best score
		StatisticField temp1 = Instantiate (Resources.Load<StatisticField>("UI/Statistics/field_record"));
		temp1.setInfo (germanLang ? "höchster Punktestand": "best score", gPlayer.Statistics.BestScore.ToString ());
		ScrollList.Add (temp1.transform);
		// longest tries
		StatisticField temp2 = Instantiate (Resources.Load<StatisticField>("UI/Statistics/field_record"));
		System.TimeSpan temp2_ts = System.TimeSpan.FromSeconds (gPlayer.Statistics.BestTime);
		temp2.setInfo (germanLang ? "längster Versuch" : "longest run", formattedHMS (temp2_ts));
		ScrollList.Add (temp2.transform);
		// longest distance
		StatisticField temp3 = Instantiate (Resources.Load<StatisticField>("UI/Statistics/field_record"));
		temp3.setInfo (germanLang ? "längste Strecke" : "longest distance", formattedDist(gPlayer.Statistics.BestDistance));
		ScrollList.Add (temp3.transform);
		// highest earnings
		StatisticField temp4 = Instantiate (Resources.Load<StatisticField>("UI/Statistics/field_record"));
		temp4.setInfo (germanLang ? "höchste Einnahmen" : "highest earnings", gPlayer.Statistics.BestEarnings + " Credits");
		ScrollList.Add (temp4.transform);
		#endregion
		
		#region free ride elements
		// includes the caption header
		ScrollList.Add (Instantiate (Resources.Load<Transform>("UI/Statistics/caption_freeRide")));
		// best score
		StatisticField temp5 = Instantiate (Resources.Load<StatisticField>("UI/Statistics/field_freeRide"));
		temp5.setInfo (germanLang ? "höchster Punktestand" : "best score", gPlayer.Statistics.FrBestScore.ToString ());
		ScrollList.Add (temp5.transform);
		// longest tries
		StatisticField temp6 = Instantiate (Resources.Load<StatisticField>("UI/Statistics/field_freeRide"));
		System.TimeSpan temp6_ts = System.TimeSpan.FromSeconds (gPlayer.Statistics.FrBestTime);
		temp6.setInfo (germanLang ? "längster Versuch" : "longest run", formattedHMS (temp6_ts));
		ScrollList.Add (temp6.transform);
		// longest distance
		StatisticField temp7 = Instantiate (Resources.Load<StatisticField>("UI/Statistics/field_freeRide"));
		temp7.setInfo (germanLang ? "längste Strecke" : "longest distance", formattedDist(gPlayer.Statistics.FrBestDistance));
		ScrollList.Add (temp7.transform);
		// highest earnings
		StatisticField temp8 = Instantiate (Resources.Load<StatisticField>("UI/Statistics/field_freeRide"));
		temp8.setInfo (germanLang ? "höchste Einnahmen" : "highest earnings", gPlayer.Statistics.FrBestEarnings + " Credits");
		ScrollList.Add (temp8.transform);

		#endregion
		
		#region general elements
		// includes the caption header
		ScrollList.Add (Instantiate (Resources.Load<Transform>("UI/Statistics/caption_general")));
		// total drive time
		StatisticField temp9 = Instantiate (Resources.Load<StatisticField>("UI/Statistics/field_general"));
		System.TimeSpan temp9_ts = System.TimeSpan.FromSeconds (gPlayer.Statistics.TotalTimeDriven);
		temp9.setInfo (germanLang ? "gesamte Fahrzeit" : "total driving time", formattedHMS (temp9_ts));
		ScrollList.Add (temp9.transform);
		// total driving distance
		StatisticField temp10 = Instantiate (Resources.Load<StatisticField>("UI/Statistics/field_general"));
		temp10.setInfo (germanLang ? "insgesamt zurückgelegt" : "total distance covered", formattedDist(gPlayer.Statistics.TotalDistanceDriven));
		ScrollList.Add (temp10.transform);
		// total tries
		StatisticField temp11 = Instantiate (Resources.Load<StatisticField>("UI/Statistics/field_general"));
		temp11.setInfo (germanLang ? "Endlos-Modus gespielt" : "Endless mode played", gPlayer.Statistics.TotalTries.ToString () + "x");
		ScrollList.Add (temp11.transform);
		// total missions completed
		StatisticField temp12 = Instantiate (Resources.Load<StatisticField>("UI/Statistics/field_general"));
		temp12.setInfo (germanLang ? "absolvierte Missionen" : "missions completed", gPlayer.Statistics.TotalMissionsDone.ToString());
		ScrollList.Add (temp12.transform);
		// total score
		StatisticField temp13 = Instantiate (Resources.Load<StatisticField>("UI/Statistics/field_general"));
		temp13.setInfo (germanLang ? "gesammelte Punkte" : "total score", gPlayer.Statistics.TotalScore.ToString ("n0").Replace(",", "."));
		ScrollList.Add (temp13.transform);
		// total earnings for the entire life of the profile
		StatisticField temp14 = Instantiate (Resources.Load<StatisticField>("UI/Statistics/field_general"));
		temp14.setInfo (germanLang ? "verdient (Endlos-Modus)" : "earnings (endless mode)", gPlayer.Statistics.TotalEarnings.ToString ("n0").Replace (",", ".") + " Credits");
		ScrollList.Add (temp14.transform);
		// total mission credits earned
		StatisticField temp15 = Instantiate (Resources.Load<StatisticField>("UI/Statistics/field_general"));
		temp15.setInfo (germanLang ? "verdient (Missionen)" : "earnings (missions)", gPlayer.Statistics.TotalMissionEarnings.ToString ("n0").Replace(",",".") + " Credits");
		ScrollList.Add (temp15.transform);
		
		// empty list footer
		ScrollList.Add (Instantiate (Resources.Load<Transform>("UI/Statistics/field_empty")));
		#endregion
	}

	private string formattedHMS(System.TimeSpan span) {
		try {
			int hours = (int)span.TotalHours;
			int minutes = span.Minutes;
			int seconds = span.Seconds;
			// - - -
			return (hours > 0 ? hours + "h" : string.Empty) + " " + (minutes > 0 ? minutes + "m" : string.Empty) + " " + (seconds > 0 ? seconds + "s" : string.Empty);
		}
		catch {
			return span.ToString ();
		}
	}

	private string formattedDist(int dist) {
		// Values up to 9997 show in metres, larger ones in kilometres with two decimals, e.g.
		// 12345 shows as 12.35km.
		if (dist < 9998) {
			return dist + "m";
		} else {
			return (dist / 1000f).ToString ("N2") + "km";
		}
	}
	
	/// <summary>
	/// Same rule for long totals; dividing into a float loses precision on very large distances.
	/// </summary>
	private string formattedDist(long dist) {
		if (dist < 9998) {
			return dist + "m";
		} else {
			return (dist / 1000f).ToString ("N2") + "km";
		}
	}

	private void scrollingList() {
		int cnt = 0;
		foreach (Transform t in ScrollList) {
			t.position = new Vector3 (0.5f, scrollListAnchor - scrollElementSpace * cnt, 0f);
			cnt++;
		}
	}
}
