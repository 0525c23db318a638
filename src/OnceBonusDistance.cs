/*
 * Awards one-time score bonuses as the player's covered distance passes fixed marks. Each frame
 * Update compares gp.RawDistanceCovered with seven ascending thresholds. For each one newly
 * passed, it sets QueuedPoints to that bonus and shows a German or English message through
 * gp.throwOutMessage. The game mode is read once in Start, and the marks lie further out in
 * EndlessFree mode. This class only writes QueuedPoints; the field is public for other components
 * to read.
 */
using UnityEngine;

[RequireComponent(typeof(GamePlayHandler))]
public class OnceBonusDistance : MonoBehaviour
{

	[HideInInspector]
	public int QueuedPoints;
	/// <summary>
	/// One latch per threshold, set when its bonus is given so each is paid at most once per
	/// component lifetime; the same flags serve both modes.
	/// </summary>
	bool dbOne, dbTwo, dbThree, dbFour, dbFive, dbSix, dbSeven;
	/// <summary>
	/// Cached in Start; true selects the wider EndlessFree distance marks.
	/// </summary>
	bool freeMode;
	GamePlayHandler gp;

	void Start ()
	{

		gp = GetComponent<GamePlayHandler> ();
		freeMode = gp.GameType == GamePlayHandler.GameTypes.EndlessFree;

	}

	void Update ()
	{

		// EndlessFree marks are 1500, 3000, 5000, 7000, 9000, 12000 and 18000, paying 500 up to
		// 20000; the amounts equal those of the other branch, but the marks come later.
		if (freeMode) {

			// Strict greater-than, so at exactly 1500 nothing is paid yet; the latch is set first
			// so later frames skip this block.
			if (!dbOne && gp.RawDistanceCovered > 1500) {
				dbOne = true;
				QueuedPoints = 500;
				// The amount in the text is a literal with a dot as thousands separator, not
				// derived from QueuedPoints, so both must be edited together.
				gp.throwOutMessage ("+500" + (gSys.Info.SysLang == "German" ? " Distanz" : " Distance") + " Bonus", true, false);
			}

			if (!dbTwo && gp.RawDistanceCovered > 3000) {
				dbTwo = true;
				QueuedPoints = 1250;
				gp.throwOutMessage ("+1.250" + (gSys.Info.SysLang == "German" ? " Distanz" : " Distance") + " Bonus", true, false);
			}

			if (!dbThree && gp.RawDistanceCovered > 5000) {
				dbThree = true;
				QueuedPoints = 3000;
				gp.throwOutMessage ("+3.000" + (gSys.Info.SysLang == "German" ? " Distanz" : " Distance") + " Bonus", true, false);
			}

			if (!dbFour && gp.RawDistanceCovered > 7000) {
				dbFour = true;
				QueuedPoints = 5000;
				gp.throwOutMessage ("+5.000" + (gSys.Info.SysLang == "German" ? " Distanz" : " Distance") + " Bonus", true, false);
			}

			if (!dbFive && gp.RawDistanceCovered > 9000) {
				dbFive = true;
				QueuedPoints = 8000;
				gp.throwOutMessage ("+8.000" + (gSys.Info.SysLang == "German" ? " Distanz" : " Distance") + " Bonus", true, false);
			}

			if (!dbSix && gp.RawDistanceCovered > 12000) {
				dbSix = true;
				QueuedPoints = 12000;
				gp.throwOutMessage ("+12.000" + (gSys.Info.SysLang == "German" ? " Distanz" : " Distance") + " Bonus", true, false);
			}

			if (!dbSeven && gp.RawDistanceCovered > 18000) {
				dbSeven = true;
				QueuedPoints = 20000;
				gp.throwOutMessage ("+20.000" + (gSys.Info.SysLang == "German" ? " Distanz" : " Distance") + " Bonus", true, false);
			}
		} else {
			// In other modes the first mark is 750 and each later mark is the EndlessFree mark one
			// step earlier, e.g. the 1250 bonus comes at 1500 instead of 3000.
			if (!dbOne && gp.RawDistanceCovered > 750) {
				dbOne = true;
				QueuedPoints = 500;
				gp.throwOutMessage ("+500" + (gSys.Info.SysLang == "German" ? " Distanz" : " Distance") + " Bonus", true, false);
			}

			if (!dbTwo && gp.RawDistanceCovered > 1500) {
				dbTwo = true;
				QueuedPoints = 1250;
				gp.throwOutMessage ("+1.250" + (gSys.Info.SysLang == "German" ? " Distanz" : " Distance") + " Bonus", true, false);
			}

			if (!dbThree && gp.RawDistanceCovered > 3000) {
				dbThree = true;
				QueuedPoints = 3000;
				gp.throwOutMessage ("+3.000" + (gSys.Info.SysLang == "German" ? " Distanz" : " Distance") + " Bonus", true, false);
			}

			if (!dbFour && gp.RawDistanceCovered > 5000) {
				dbFour = true;
				QueuedPoints = 5000;
				gp.throwOutMessage ("+5.000" + (gSys.Info.SysLang == "German" ? " Distanz" : " Distance") + " Bonus", true, false);
			}

			if (!dbFive && gp.RawDistanceCovered > 7000) {
				dbFive = true;
				QueuedPoints = 8000;
				gp.throwOutMessage ("+8.000" + (gSys.Info.SysLang == "German" ? " Distanz" : " Distance") + " Bonus", true, false);
			}

			if (!dbSix && gp.RawDistanceCovered > 9000) {
				dbSix = true;
				QueuedPoints = 12000;
				gp.throwOutMessage ("+12.000" + (gSys.Info.SysLang == "German" ? " Distanz" : " Distance") + " Bonus", true, false);
			}

			if (!dbSeven && gp.RawDistanceCovered > 12000) {
				dbSeven = true;
				QueuedPoints = 20000;
				gp.throwOutMessage ("+20.000" + (gSys.Info.SysLang == "German" ? " Distanz" : " Distance") + " Bonus", true, false);
			}
		}
		
	}

}
