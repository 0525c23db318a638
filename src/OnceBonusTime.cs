/*
 * Awards one-time score bonuses when the driven time reaches fixed marks. Update compares
 * gp.RawTimeDriven with seven marks, sets QueuedPoints for the mark reached and shows a German or
 * English message through gp.throwOutMessage. The mode is read once in Start. EndlessFree pays
 * smaller amounts and puts its last two marks at 420 and 540 instead of 360 and 480.
 */
using UnityEngine;

[RequireComponent(typeof(GamePlayHandler))]
public class OnceBonusTime : MonoBehaviour
{

	[HideInInspector]
	public int QueuedPoints;
	/// <summary>
	/// One latch per mark, so each bonus is paid at most once; the same flags serve both modes.
	/// </summary>
	bool tbOne, tbTwo, tbThree, tbFour, tbFive, tbSix, tbSeven;
	bool freeMode;
	GamePlayHandler gp;

	void Start ()
	{
		
		gp = GetComponent<GamePlayHandler> ();
		// Cached once; true selects the EndlessFree amounts and marks.
		freeMode = gp.GameType == GamePlayHandler.GameTypes.EndlessFree;

	}

	void Update ()
	{

		if (freeMode) {
		
			// Marks are matched by equality, so a bonus is given on a frame where RawTimeDriven
			// equals the mark, e.g. 60, not merely while it is above it.
			if (!tbOne && gp.RawTimeDriven == 60) {
				tbOne = true;
				QueuedPoints = 500;
				// The amount in the text is a literal with a dot as thousands separator, kept in
				// step with QueuedPoints by hand.
				gp.throwOutMessage ("+500" + (gSys.Info.SysLang == "German" ? " Zeit" : " Time") + " Bonus", true, false);
			}

			if (!tbTwo && gp.RawTimeDriven == 120) {
				tbTwo = true;
				QueuedPoints = 1000;
				gp.throwOutMessage ("+1.000" + (gSys.Info.SysLang == "German" ? " Zeit" : " Time") + " Bonus", true, false);
			}

			if (!tbThree && gp.RawTimeDriven == 180) {
				tbThree = true;
				QueuedPoints = 2500;
				gp.throwOutMessage ("+2.500" + (gSys.Info.SysLang == "German" ? " Zeit" : " Time") + " Bonus", true, false);
			}

			if (!tbFour && gp.RawTimeDriven == 240) {
				tbFour = true;
				QueuedPoints = 4250;
				gp.throwOutMessage ("+4.250" + (gSys.Info.SysLang == "German" ? " Zeit" : " Time") + " Bonus", true, false);
			}

			if (!tbFive && gp.RawTimeDriven == 300) {
				tbFive = true;
				QueuedPoints = 6000;
				gp.throwOutMessage ("+6.000" + (gSys.Info.SysLang == "German" ? " Zeit" : " Time") + " Bonus", true, false);
			}

			if (!tbSix && gp.RawTimeDriven == 420) {
				tbSix = true;
				QueuedPoints = 9000;
				gp.throwOutMessage ("+9.000" + (gSys.Info.SysLang == "German" ? " Zeit" : " Time") + " Bonus", true, false);
			}

			if (!tbSeven && gp.RawTimeDriven == 540) {
				tbSeven = true;
				QueuedPoints = 12000;
				gp.throwOutMessage ("+12.000" + (gSys.Info.SysLang == "German" ? " Zeit" : " Time") + " Bonus", true, false);
			}

		} else {

			// Other modes pay 1000 at 60 rising to 30000 at 480, each mark paying more than its
			// EndlessFree counterpart.
			if (!tbOne && gp.RawTimeDriven == 60) {
				tbOne = true;
				QueuedPoints = 1000;
				gp.throwOutMessage ("+1.000" + (gSys.Info.SysLang == "German" ? " Zeit" : " Time") + " Bonus", true, false);
			}

			if (!tbTwo && gp.RawTimeDriven == 120) {
				tbTwo = true;
				QueuedPoints = 2500;
				gp.throwOutMessage ("+2.500" + (gSys.Info.SysLang == "German" ? " Zeit" : " Time") + " Bonus", true, false);
			}

			if (!tbThree && gp.RawTimeDriven == 180) {
				tbThree = true;
				QueuedPoints = 4000;
				gp.throwOutMessage ("+4.000" + (gSys.Info.SysLang == "German" ? " Zeit" : " Time") + " Bonus", true, false);
			}
			
			if (!tbFour && gp.RawTimeDriven == 240) {
				tbFour = true;
				QueuedPoints = 9500;
				gp.throwOutMessage ("+9.500" + (gSys.Info.SysLang == "German" ? " Zeit" : " Time") + " Bonus", true, false);
			}

			if (!tbFive && gp.RawTimeDriven == 300) {
				tbFive = true;
				QueuedPoints = 12000;
				gp.throwOutMessage ("+12.000" + (gSys.Info.SysLang == "German" ? " Zeit" : " Time") + " Bonus", true, false);
			}

			if (!tbSix && gp.RawTimeDriven == 360) {
				tbSix = true;
				QueuedPoints = 18000;
				gp.throwOutMessage ("+18.000" + (gSys.Info.SysLang == "German" ? " Zeit" : " Time") + " Bonus", true, false);
			}

			if (!tbSeven && gp.RawTimeDriven == 480) {
				tbSeven = true;
				QueuedPoints = 30000;
				gp.throwOutMessage ("+30.000" + (gSys.Info.SysLang == "German" ? " Zeit" : " Time") + " Bonus", true, false);
			}

		}

	}
}
