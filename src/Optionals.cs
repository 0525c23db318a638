/*
 * Tracks one optional mission condition chosen by Type and reports its state for display. Awake
 * builds the localized description and unit and sets the Success, ColorCapable and Violateable
 * flags; Start finds the GamePlayHandler on the "Supervisor" object and records the start time.
 * While Freezed is false, Update runs the matching condition method, which updates valueCache,
 * cleanValue and cleanMessage and can end the condition by setting Success or Violated together
 * with Freezed. Freezed starts true, so nothing is evaluated until other code clears it. The
 * public Stop field settles the condition: keep-within types succeed on it, reach types fail.
 */
using UnityEngine;

public class Optionals : MonoBehaviour
{

  public OptionalTypes Type;

	[HideInInspector]
	public bool Freezed = true;
	[HideInInspector]
	public bool Violated;
	/// <summary>
	/// Keep-within types start true and lose it on violation; reach types start false and gain it
	/// on completion.
	/// </summary>
	[HideInInspector]
	public bool Success;
	[HideInInspector]
	public bool ColorCapable;
	[HideInInspector]
	public bool Violateable;
	/// <summary>
	/// Set from outside to close the condition; whether that means success or failure depends on
	/// Type.
	/// </summary>
	[HideInInspector]
	public bool Stop;

	/// <summary>
	/// Marks that timeOffset already holds the start of the current over-limit stretch in
	/// conditionSpeedLimit.
	/// </summary>
	bool timeOffsetUpToDate;
	/// <summary>
	/// timeOffset is the Start time, or in SpeedLimit the start of the current stretch; timeCache
	/// holds the previous frame's elapsed time, so the difference is one frame's duration.
	/// </summary>
	float timeOffset, timeCache;
	/// <summary>
	/// Length in seconds of the current over-limit stretch (SpeedLimit) or of unbroken
	/// opposite-lane driving (oppositeCheck).
	/// </summary>
	float violationThresholdTime;
	/// <summary>
	/// Normalized display value: -1 to 1 for the timer, limit closeness for SpeedLimit, used
	/// fraction for LifeLimit and NotOpposite.
	/// </summary>
	public float cleanValue;
	[HideInInspector]
	public string message, unit, cleanMessage;
	GamePlayHandler gp;

	public float TimersTime = 60;
	public float SpeedLimit = 60;
	public int MaxLifeLost = 18;
	/// <summary>
	/// Configured as a fraction of the car's KmhLimit; Awake replaces it with the resulting kmh.
	/// </summary>
	public float HighspeedSpeed = 0.8f;
	public float HighspeedDistance = 1500;
	public float HighspeedTime = 30;
	public float OppositeDistance = 1500;
	public float OppositeTime= 30;
	/// <summary>
	/// Per-type accumulator: remaining time, peak speed, damage taken, or distance or time driven.
	/// </summary>
	public float valueCache = 0.1f;

	void Awake ()
	{
        string textEN, textDE, unitEN, unitDE;
		// Rounded up, e.g. KmhLimit 245 with 0.8 gives 196.
		float speed = Mathf.Ceil (gCarReg.CarsByName [gPlayer.Current.Car].KmhLimit * HighspeedSpeed);
		HighspeedSpeed = speed;

		switch (Type) {
            case OptionalTypes.Timer:
                // Only minutes and seconds are shown: 90 gives "1m 30s", while 60 gives "1min"
                // because s is empty.
                System.TimeSpan t = System.TimeSpan.FromSeconds(TimersTime);
                string s = t.Seconds > 0 ? t.Seconds.ToString() + "s" : string.Empty;
                string m = t.Minutes > 0 ? t.Minutes.ToString() + (s.Length > 1 ? "m " : "min") : string.Empty;
                textEN = "Finish the mission within \n" + m + s + ".";
                textDE = "Absolviere die Mission in-\nnerhalb von " + m + s + ".";
                unitEN = "sec";
                unitDE = "s";
                Success = ColorCapable = Violateable = true;
                break;
            case OptionalTypes.SpeedLimit:
                textEN = "Do not drive faster than \n" + SpeedLimit + " kmh.";
                textDE = "Fahre nicht schneller als \n" + SpeedLimit + " Kmh.";
                unitEN = "sec";
                unitDE = "s";
                Success = ColorCapable = Violateable = true;
                break;
            case OptionalTypes.ReachSpeedLimit:
                textEN = "Reach and keep driving at \n" + SpeedLimit + " kmh.";
                textDE = "Erreiche und halte für kurze \nZeit " + SpeedLimit + " kmh.";
                unitEN = string.Empty;
                unitDE = string.Empty;
                ColorCapable = false;
                Violateable = false;
                break;
            case OptionalTypes.LifeLimit:
                textEN = "Don't take more than " + MaxLifeLost + "\n damage.";
                textDE = "Vermeide mehr als " + MaxLifeLost + "\n Schadenspunkte.";
                unitEN = string.Empty;
                unitDE = string.Empty;
                Success = ColorCapable = Violateable = true;
                break;
            case OptionalTypes.LifePerfect:
                textEN = "Do not take any damage.";
                textDE = "Vermeide jeglichen Schaden.";
                unitEN = string.Empty;
                unitDE = string.Empty;
                Success = Violateable = true;
                ColorCapable = false;
                break;
            case OptionalTypes.HighspeedOnce:
                textEN = "Reach the car's speed\nmaximum.";
                textDE = "Erreiche die Maximalge-\nschwindigkeit deines Autos.";
                unitEN = string.Empty;
                unitDE = string.Empty;
                ColorCapable = false;
                Violateable = false;
                break;
            case OptionalTypes.HighspeedByDistance:
                // 1500 gives "1.5km" through N1 formatting, while 800 gives "800m".
                string th = HighspeedDistance >= 1000 ? (HighspeedDistance / 1000).ToString("N1") + "km" :
                    HighspeedDistance.ToString() + "m";
                textEN = "Drive faster than " + HighspeedSpeed + " kmh\nfor " + th + ".";
                textDE = "Fahre über " + th + " schneller\nals " + HighspeedSpeed + " kmh.";
                unitEN = "m";
                unitDE = "m";
                ColorCapable = true;
                Violateable = false;
                break;
            case OptionalTypes.HighspeedByTime:
                textEN = "Drive " + HighspeedTime + "sec faster\nthan " + HighspeedSpeed + " kmh.";
                textDE = "Fahre insgesamt " + HighspeedTime + "s\nschneller als " + HighspeedSpeed + " kmh.";
                unitEN = "sec";
                unitDE = "s";
                ColorCapable = true;
                Violateable = false;
                break;
            case OptionalTypes.NotOpposite:
                textEN = "Do not touch the opposite\nlane.";
                textDE = "Fahre nicht auf die\nGegenspur.";
                unitEN = string.Empty;
                unitDE = string.Empty;
                Success = Violateable = true;
                ColorCapable = true;
                break;
            case OptionalTypes.OppositeByDistance:
                textEN = "Drive for " + OppositeDistance + "m on the\nopposite lane.";
                textDE = "Fahre über " + OppositeDistance + "m auf\nder Gegenspur.";
                unitEN = "m";
                unitDE = "m";
                ColorCapable = true;
                Violateable = false;
                break;
            case OptionalTypes.OppositeByTime:
                textEN = "Drive " + OppositeTime + "sec on the\nopposite lane.";
                textDE = "Fahre insgesamt " + OppositeTime + "s auf\nder Gegenspur.";
                unitEN = "sec";
                unitDE = "s";
                ColorCapable = true;
                Violateable = false;
                break;
            default:
                textEN = "Condition text mismatch.";
                textDE = "Ungültige Bedingung.";
                unitEN = string.Empty;
                unitDE = string.Empty;
                ColorCapable = Violateable = false;
                break;
		}

        // Both languages are built first and one is picked here by SysLang.
        message = gSys.Info.SysLang == "German" ? textDE : textEN;
        unit = gSys.Info.SysLang == "German" ? unitDE : unitEN;

	}

	void Start ()
	{
		
		// Every condition method except conditionTimer reads gp.
		gp = GameObject.Find("Supervisor").GetComponent<GamePlayHandler>();
		// Start time for the timer and the time-based conditions, taken at Start rather than when
		// Freezed is cleared.
		timeOffset = Time.time;
			
	}
	
	void Update ()
	{

		if (!Freezed) {
		
			switch (Type) {
				case OptionalTypes.Timer: 
				conditionTimer ();
				break;
				case OptionalTypes.SpeedLimit: 
				conditionSpeedLimit();
				break;
				case OptionalTypes.ReachSpeedLimit: 
				conditionReachSpeedLimit();
				break;
				case OptionalTypes.LifeLimit: 
				conditionLifeLimit();
				break;
				case OptionalTypes.LifePerfect: 
				conditionLifePerfect();
				break;
				case OptionalTypes.HighspeedOnce: 
				conditionHighspeedOnce();
				break;
				case OptionalTypes.HighspeedByDistance: 
				conditionHighspeedByDistance();
				break;
				case OptionalTypes.HighspeedByTime: 
				conditionHighspeedByTime();
				break;
				case OptionalTypes.NotOpposite: 
				conditionNotOpposite();
				break;
				case OptionalTypes.OppositeByDistance: 
				conditionOppositeByDistance();
				break;
				case OptionalTypes.OppositeByTime: 
				conditionOppositeByTime();
				break;
			}
			
		}

	}

	float getTimeOffset ()
	{

		return Time.time;

	}

	void conditionTimer ()
	{

		// Remaining seconds. cleanValue runs from -1 at start through 0 at half time to 1 at
		// expiry; e.g. 60 s with 45 left gives (0.25 - 0.5) * 2 = -0.5.
		valueCache = TimersTime - (Time.time - timeOffset);
        float factoredTime = ((1f - (valueCache / TimersTime)) - 0.5f) * 2f;
        cleanValue = factoredTime;
		System.TimeSpan sTime = System.TimeSpan.FromSeconds (valueCache);
		cleanMessage = sTime.Minutes.ToString () + "m " + sTime.Seconds.ToString () + "s";

		// Running out fails the condition and freezes it.
		if (valueCache <= 0) {
			Success = false;
            cleanMessage = gSys.Info.SysLang == "German" ? "Zeit abgelaufen" : "Timer Failed";
			Violated = Freezed = true;
		}

		if (Stop) {
            cleanMessage = gSys.Info.SysLang == "German" ? "ERFOLGREICH" : "SUCCESS";
			Success = Freezed = true;
		}

	}

	void conditionSpeedLimit ()
	{

		float curKmh = gp.pKmh;

		// The first frame over the limit records the stretch start, and later frames measure its
		// length; dropping back under only clears the flag, so the next stretch restarts the
		// offset.
		if (curKmh > SpeedLimit) {

			if (!timeOffsetUpToDate) {
				timeOffset = getTimeOffset();
				timeOffsetUpToDate = true;
			} else {
				violationThresholdTime = Time.time - timeOffset;
			}

		} else {
			timeOffsetUpToDate = false;
		}

        // 0 at 75 percent of the limit and 1 at the limit; e.g. limit 60 at 57 kmh gives 0.8 and
        // "SLOW DOWN", while at 50 kmh it gives about 0.33 and "MIND THE LIMIT".
        float cVal = ((curKmh / SpeedLimit) - 0.75f) * 4f;
        cleanValue = cVal;
        cleanMessage = cVal < 0.3f ? "SPEED OK" : cVal < 0.6f ? "MIND THE LIMIT" : "SLOW DOWN";

		// A stretch of more than 3 seconds over the limit fails the condition.
		if (violationThresholdTime > 3) {
			Success = false;
            cleanMessage = gSys.Info.SysLang == "German" ? "FEHLGESCHLAGEN" : "FAILED";
			Violated = Freezed = true;
		}

		if (Stop) {
            cleanMessage = gSys.Info.SysLang == "German" ? "ERFOLGREICH" : "SUCCESS";
			Success = Freezed = true;
		}

	}

	void conditionReachSpeedLimit ()
	{

		// Keeps the peak speed, so a single moment above the limit is enough.
		if (valueCache < gp.pKmh) {
			valueCache = gp.pKmh;
		}

		if (valueCache > SpeedLimit) {
            cleanMessage = gSys.Info.SysLang == "German" ? "ERFOLGREICH" : "SUCCESS";
			Success = Freezed = true;
		}

		// Stop before the speed was reached counts as failure.
		if (Stop) {
			Success = false;
            cleanMessage = gSys.Info.SysLang == "German" ? "FEHLGESCHLAGEN" : "FAILED";
			Violated = Freezed = true;
		}

	}

	void conditionLifeLimit ()
	{

		// Damage is moved out of gp.optDamage and zeroed there, so each hit is counted once.
		if (gp.optDamage > 0) {
			valueCache += gp.optDamage;
			gp.optDamage = 0;
		}

        cleanValue = valueCache / MaxLifeLost;
        cleanMessage = Mathf.RoundToInt(MaxLifeLost - valueCache) + (gSys.Info.SysLang == "German" ? " verbleibend" : " remaining");

        // Failing needs damage above MaxLifeLost; exactly equal still passes.
        if (valueCache > MaxLifeLost) {
			Success = false;
            cleanMessage = gSys.Info.SysLang == "German" ? "FEHLGESCHLAGEN" : "FAILED";
			Violated = Freezed = true;
		}

		if (Stop) {
            cleanMessage = gSys.Info.SysLang == "German" ? "ERFOLGREICH" : "SUCCESS";
			Success = Freezed = true;
		}

	}

	void conditionLifePerfect ()
	{

		// Any pending damage fails at once; optDamage is read but not cleared here.
		if (gp.optDamage > 0) {
			Success = false;
            cleanMessage = gSys.Info.SysLang == "German" ? "FEHLGESCHLAGEN" : "FAILED";
			Violated = Freezed = true;
		}

		if (Stop) {
            cleanMessage = gSys.Info.SysLang == "German" ? "ERFOLGREICH" : "SUCCESS";
			Success = Freezed = true;
		}

	}

	void conditionHighspeedOnce ()
	{

		if (valueCache < gp.pKmh) {
			valueCache = gp.pKmh;
		}
		
		// The peak must exceed pGet.maxKmh, not just equal it.
		if (valueCache > gp.pGet.maxKmh) {
            cleanMessage = gSys.Info.SysLang == "German" ? "ERFOLGREICH" : "SUCCESS";
			Success = Freezed = true;
		}
		
		if (Stop) {
			Success = false;
            cleanMessage = gSys.Info.SysLang == "German" ? "FEHLGESCHLAGEN" : "FAILED";
			Violated = Freezed = true;
		}

	}

	void conditionHighspeedByDistance ()
	{

		// HighspeedSpeed holds the kmh value from Awake; only frames above it add their distance.
		valueCache += gp.pKmh > (HighspeedSpeed) ? gp.distThisFrame : 0f;
        cleanMessage = (HighspeedDistance - valueCache).ToString("N0") + " m";

		if (valueCache >= HighspeedDistance) {
            cleanMessage = gSys.Info.SysLang == "German" ? "ERFOLGREICH" : "SUCCESS";
			Success = Freezed = true;
		}
		
		if (Stop) {
			Success = false;
            cleanMessage = gSys.Info.SysLang == "German" ? "FEHLGESCHLAGEN" : "FAILED";
			Violated = Freezed = true;
		}

	}

	void conditionHighspeedByTime ()
	{

		// Elapsed time since Start minus the previous frame's value gives this frame's duration,
		// which is added only while above HighspeedSpeed.
		float rawTime = Time.time - timeOffset;
		valueCache += gp.pKmh > (HighspeedSpeed) ? rawTime - timeCache : 0f;
		timeCache = rawTime;
        cleanMessage = (HighspeedTime - valueCache).ToString("N0") + " sec";

		if (valueCache >= HighspeedTime) {
            cleanMessage = gSys.Info.SysLang == "German" ? "ERFOLGREICH" : "SUCCESS";
			Success = Freezed = true;
		}
		
		if (Stop) {
			Success = false;
            cleanMessage = gSys.Info.SysLang == "German" ? "FEHLGESCHLAGEN" : "FAILED";
			Violated = Freezed = true;
		}

	}

	void conditionNotOpposite ()
	{

		oppositeCheck();

		// cleanValue is this time divided by 1.5, so past 0.45 s it shows a caution and at 1.5 s
		// the condition fails.
		if (violationThresholdTime > 1.5f) {
			Success = false;
			Violated = Freezed = true;
		}

		cleanValue = violationThresholdTime / 1.5f;

		cleanMessage = cleanValue > 0.3f ? gSys.Info.SysLang == "German" ? "ACHTUNG" : "CAUTION" : "OK";

		if (cleanValue >= 1f) {
			Success = false;
            cleanMessage = gSys.Info.SysLang == "German" ? "FEHLGESCHLAGEN" : "FAILED";
			Violated = Freezed = true;
		}

		if (Stop) {
            cleanMessage = gSys.Info.SysLang == "German" ? "ERFOLGREICH" : "SUCCESS";
			Success = Freezed = true;
		}

	}

	void conditionOppositeByDistance ()
	{

		oppositeCheck();
		// A value above 0 means oppositeCheck found the opposite lane this frame.
		valueCache += violationThresholdTime > 0f ? gp.distThisFrame : 0f;
        cleanMessage = (OppositeDistance - valueCache).ToString("N0") + " m";
		
		if (valueCache >= OppositeDistance) {
            cleanMessage = gSys.Info.SysLang == "German" ? "ERFOLGREICH" : "SUCCESS";
			Success = Freezed = true;
		}
		
		if (Stop) {
			Success = false;
            cleanMessage = gSys.Info.SysLang == "German" ? "FEHLGESCHLAGEN" : "FAILED";
			Violated = Freezed = true;
		}

	}

	void conditionOppositeByTime ()
	{

		oppositeCheck();
		float rawTime = Time.time - timeOffset;
		valueCache += violationThresholdTime > 0f ? rawTime - timeCache : 0f;
		timeCache = rawTime;
        cleanMessage = (OppositeTime - valueCache).ToString("N1") + " sec";
		
		// Strictly greater than OppositeTime, unlike the distance variant.
		if (valueCache > OppositeTime) {
            cleanMessage = gSys.Info.SysLang == "German" ? "ERFOLGREICH" : "SUCCESS";
			Success = Freezed = true;
		}
		
		if (Stop) {
			Success = false;
            cleanMessage = gSys.Info.SysLang == "German" ? "FEHLGESCHLAGEN" : "FAILED";
			Violated = Freezed = true;
		}

	}

	void oppositeCheck ()
	{

		bool doesHit;
		RaycastHit hit;

		// Casts 50 units straight up from 1 unit above the player; a collider whose forward
		// differs from the player's by more than 89 degrees counts as opposite lane.
		if (Physics.Raycast (gp.pTrans.position + Vector3.up * 1f, Vector3.up, out hit, 50)) {
			doesHit = hit.collider && Vector3.Angle (hit.collider.transform.forward,
				gp.pTrans.forward) > 89f;
		} else {
			doesHit = false;
		}

		// A hit tagged DirCheckKept or no hit at all resets the timer, so only unbroken
		// opposite-lane time accumulates.
		if (hit.collider && hit.collider.tag != "DirCheckKept") {
			if (doesHit) {
				violationThresholdTime += Time.deltaTime;
			} else {
				violationThresholdTime = 0f;
			}
		} else {
			violationThresholdTime = 0f;
		}

	}

  /// <summary>
  /// Selects the text Awake builds and the method Update runs.
  /// </summary>
  public enum OptionalTypes
  {
    Timer,
    SpeedLimit,
    ReachSpeedLimit,
    LifeLimit,
    LifePerfect,
    HighspeedOnce,
    HighspeedByDistance,
    HighspeedByTime,
    NotOpposite,
    OppositeByDistance,
    OppositeByTime
  }
}
