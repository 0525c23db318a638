/*
 * Runs the results screen after an endless or free-ride run. Start decrypts the cached points,
 * time and distance, adds them to the player's totals and per-mode best values, works out the
 * skill bonus and lays out the rows. After a two-second wait, Update drains each row to zero in
 * turn, while one shared earnings figure counts up toward a target set when each row starts. When
 * every row is empty, it may roll a double-earnings chance and then shows the new balance, which
 * unlocks an optional rewarded ad that reopens the count with a bonus. Earnings reach the player's
 * money only in finish, which runs when Retry or Menu is pressed.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.Advertisements;
using System.Collections;

[RequireComponent(typeof(UiClickManager))]
public class CountEndlessController : MonoBehaviour
{
	public GUITexture ButtonMenu, ButtonRetry, ButtonVAd, Caption, CaptionF;
	public GUIText digPoints, digTime, digDistance, digSkills, digEarnings, vaInfo;
	public GUITexture countingFx, ProccIcon, ProccStreaks;
	public AudioSource countAudio, ProccAudio;

	/// <summary>
	/// The offsetFor flags make each row's start step run once. countNow opens counting and
	/// finishCounting closes it. proccDoubleFx and vaRewarding both clear finishCounting to run
	/// another pass that only counts earnings.
	/// </summary>
	bool offsetForPoints, offsetForTime, offsetForDistance, offsetForSkills, countNow, finishCounting, chanceChecked, allowPulse, vaInit, vaGet;
	int currentEarnings, targetEarnings;
	/// <summary>
	/// lcd holds the credits read in Start. Balance figures add currentEarnings to it, because
	/// money is not added until finish.
	/// </summary>
	int cachedPoints, cachedTime, cachedDistance, cachedSkill, precalculatedSkillEarnings, lcd;
	float offsetTime;
	Rect storeFxRect, rotRect;
	Texture2D rotTex;
	UiClickManager cm;
	ShowResult vaRespond;

	public System.Collections.Generic.List<GUITexture> PosFields;
	public System.Collections.Generic.List<GUIText> PosTexts;
	StatisticField newBalance;

	public float x, y;

	void Awake()
	{
		// The ad offer in Update stays hidden until Advertisement.isInitialized reports true after
		// this call.
		Advertisement.Initialize("UNITY_ADS_GAME_ID", false);
	}
	void Start()
	{
		cm = GetComponent<UiClickManager>();
		storeFxRect = countingFx.pixelInset;
		ProccIcon.enabled = ProccStreaks.enabled = false;
		lcd = gPlayer.Current.Credits;

		// Places the ad hint left of the ad button by 97% of its pixel width and up by 44% of its
		// height. The offsets are converted from pixels to the 0–1 screen units that GUI element
		// positions use.
		vaInfo.transform.position = new Vector3(ButtonVAd.transform.position.x - ButtonVAd.pixelInset.width * 0.97f / Screen.width, ButtonVAd.transform.position.y + ButtonVAd.pixelInset.height * 0.44f / Screen.height, 3.0f);
		// Only the label prefix is set here; Update appends the bonus amount once the offer
		// appears.
		vaInfo.text = gSys.Info.SysLang == "German" ? "Einnahmen: +" : "Earnings: +";

        // -------------------- Build cached points ------------------------
		cachedPoints = gEncrypt.DecryptINT(gSys.Cached.Points);
		// "N0" groups thousands with the current culture's separator, and commas are then turned
		// into dots, so 12345 shows as 12.345 where the culture groups with commas.
		digPoints.text = cachedPoints.ToString("N0").Replace(",", ".");
		// Nesseccary Back-Up for StatisticFiels (HS-List):
		gPlayer.Statistics.TotalScore += cachedPoints;
		// The total is updated in every case; the best value is kept per mode, in the free-ride
		// fields when EndlessFR is set and in the endless fields otherwise. Time and distance
		// below follow the same pattern.
		if(gSys.Cached.EndlessFR)
		{
			if(cachedPoints > gPlayer.Statistics.FrBestScore)
				gPlayer.Statistics.FrBestScore = cachedPoints;
		}
		else
		{
			if(cachedPoints > gPlayer.Statistics.BestScore)
				gPlayer.Statistics.BestScore = cachedPoints;
		}
        // -------------------- Build cached Time --------------------------
		cachedTime = gEncrypt.DecryptINT(gSys.Cached.Time);
		digTime.text = cachedTime.ToString("N0").Replace(",", ".");
		// Nesseccary Back-Up for StatisticFiels (HS-List):
		gPlayer.Statistics.TotalTimeDriven += cachedTime;
		if(gSys.Cached.EndlessFR)
		{
			if(cachedTime > gPlayer.Statistics.FrBestTime)
				gPlayer.Statistics.FrBestTime = cachedTime;
		}
		else
		{
			if(cachedTime > gPlayer.Statistics.BestTime)
				gPlayer.Statistics.BestTime = cachedTime;
		}
        // -------------------- Build cached Distance ----------------------
		cachedDistance = gEncrypt.DecryptINT(gSys.Cached.Distance);
		digDistance.text = cachedDistance.ToString("N0").Replace(",", ".");
		// Nesseccary Back-Up for StatisticFiels (HS-List):
		gPlayer.Statistics.TotalDistanceDriven += cachedDistance;
		if(gSys.Cached.EndlessFR)
		{
			if(cachedDistance > gPlayer.Statistics.FrBestDistance)
				gPlayer.Statistics.FrBestDistance = cachedDistance;
		}
		else
		{
			if(cachedDistance > gPlayer.Statistics.BestDistance)
				gPlayer.Statistics.BestDistance = cachedDistance;
		}
        // -------------------- Build/Precalculate Skill -------------------
		cachedSkill = precalculateSkills();
		digSkills.text	= cachedSkill.ToString("N0").Replace(",", ".");
		// -------------------- Build cached Earnings ----------------------
		digEarnings.text = currentEarnings.ToString();
		// ================================================================
		arrange();
		StartCoroutine(wait());
	}

	int precalculateSkills()
	{
		// Example: if OwnersBenefit and WorkBenefit each give Factor × level of 5, both factors
		// are 0.05, so 200 earned by the rows gives a bonus of round(200 × 0.10) = 20.
		float gainShortTerm = earningFromPoints() + earningsFromTime() + earningsFromDistance();
		float ownerFactor = (gSkillReg.Skills[SkillNames.OwnersBenefit].Factor * gSkillReg.GetPassiveSkillLevel(SkillNames.OwnersBenefit)) * 0.01f;
		float workFactor = (gSkillReg.Skills[SkillNames.WorkBenefit].Factor * gSkillReg.GetPassiveSkillLevel(SkillNames.WorkBenefit)) * 0.01f;

		return Mathf.RoundToInt(gainShortTerm * (ownerFactor + workFactor));
	}

	IEnumerator wait()
	{
		// An empty inset hides the counting glow until countFx starts drawing it.
		countingFx.pixelInset = new Rect();
		// Keeps the caption for the current mode: in free ride Caption is removed and CaptionF
		// stays; otherwise the reverse.
		Destroy(gSys.Cached.EndlessFR ? Caption.gameObject : CaptionF.gameObject);

		yield return new WaitForSeconds(2);
		countNow = true;
	}

	void Update()
	{
		if (ButtonRetry.HitTest(cm.releasePixel))
		{
			// finish runs first so the earnings counted so far are stored before the scene
			// changes. LoadInfo then names the same mode's scene, and the Loader scene is loaded.
			finish();

			if (gSys.Cached.EndlessFR)
			{
				gSys.LoadInfo.Caption = (gSys.Info.SysLang == "German") ? "CENTRAL CITY - FREIE FAHRT" : "CENTRAL CITY - FREE RIDE";
				gSys.LoadInfo.Picture = 4;
				gSys.LoadInfo.Scene = "CC_Endless_Free";
			}
			else
			{
				gSys.LoadInfo.Caption = (gSys.Info.SysLang == "German") ? "CENTRAL CITY - ENDLOS" : "CENTRAL CITY - ENDLESS";
				gSys.LoadInfo.Picture = 4;
				gSys.LoadInfo.Scene = "CC_Endless";
			}
			SceneManager.LoadScene("Loader");	
		}
		if (ButtonMenu.HitTest(cm.releasePixel))
		{
			finish();
			gSys.LoadInfo.Caption = (gSys.Info.SysLang == "German") ? "HAUPTMENÜ" : "MAIN MENU";
			gSys.LoadInfo.Picture = 0;
			gSys.LoadInfo.Scene = "Menu_Main";
			SceneManager.LoadScene("Loader");
		}
		// Unity objects test false after Destroy, so this block stops once the reward is given and
		// the button is removed.
		if (ButtonVAd)
		{
			// The offer waits for cleanUp's balance field, so a double of the earnings is counted first.
			if (!vaInit && finishCounting && newBalance && Advertisement.isInitialized)
			{
				// The amount shown is (earnings + bonus) − earnings, which is just the bonus: 500
				// earnings with 3 cars owned gives 28% and shows +140.
				vaInfo.text += ((currentEarnings + Mathf.RoundToInt(currentEarnings * (vaRewFactor() * 0.01f)) - currentEarnings).ToString());			
				ButtonVAd.GetComponent<UiFade>().FadeIn();
				vaInfo.GetComponent<UiFade>().FadeIn();
				vaInit = true;
			}
			if (ButtonVAd.HitTest(cm.releasePixel) && vaInit && Advertisement.IsReady())
			{
				// The callback only stores the result. The check below reads it in a later frame
				// and grants the reward once, guarded by vaGet.
				Advertisement.Show(string.Empty, new ShowOptions() { resultCallback = result => vaRespond = result });
			}
			if (!vaGet && vaRespond == ShowResult.Finished)
			{
				vaRewarding();
				vaGet = true;
				Destroy(ButtonVAd.gameObject);
				Destroy(vaInfo.gameObject);
			}
		}
	
		// Rows drain in a fixed order: points, time, distance, skills. Each row starts only after
		// the one before it reaches zero.
		if (countNow && !finishCounting)
		{
			// -------------------- Count Points -----------------------------
			if (cachedPoints > 0)
			{
				if (!offsetForPoints)
				{
					offsetForPoints = true;
					offsetTime = Time.time;
					// The target must be taken before the row is lowered on the next line, since
					// earningFromPoints reads cachedPoints.
					targetEarnings = currentEarnings + earningFromPoints();
				}
				// Lerp clamps its t, and t is the seconds since the row started, so each row
				// reaches zero within one second. Lerping from the current value each frame makes
				// it fall faster near the end. Example: 1000 at t 0.5 gives 500, then t 0.6 gives
				// round(500 × 0.4) = 200.
				cachedPoints = Mathf.RoundToInt(Mathf.Lerp(cachedPoints, 0, Time.time - offsetTime));
				digPoints.text = cachedPoints.ToString("N0").Replace(",", ".");
			}
			// -------------------- Count Time -------------------------------
			else if (cachedTime > 0)
			{
				if (!offsetForTime)
				{
					offsetForTime = true;
					offsetTime = Time.time;
					targetEarnings = currentEarnings + earningsFromTime();
				}
				cachedTime = Mathf.RoundToInt(Mathf.Lerp(cachedTime, 0, Time.time - offsetTime));
				digTime.text = cachedTime.ToString("N0").Replace(",", ".");
			}
			// -------------------- Count Distance ---------------------------
			else if (cachedDistance > 0)
			{
				if (!offsetForDistance)
				{
					offsetForDistance = true;
					offsetTime = Time.time;
					targetEarnings = currentEarnings + earningsFromDistance();
				}
				cachedDistance = Mathf.RoundToInt(Mathf.Lerp(cachedDistance, 0, Time.time - offsetTime));
				digDistance.text = cachedDistance.ToString("N0").Replace(",", ".");
			}
			// -------------------- Count Skills -----------------------------
			else if (cachedSkill > 0)
			{
				if (!offsetForSkills)
				{
					offsetForSkills = true;
					offsetTime = Time.time;
					targetEarnings = currentEarnings + cachedSkill;
				}
				cachedSkill = Mathf.RoundToInt(Mathf.Lerp(cachedSkill, 0, Time.time - offsetTime));
				digSkills.text = cachedSkill.ToString("N0").Replace(",", ".");
			}
			// -------------------- Count Earnings ---------------------------
			if (currentEarnings != targetEarnings)
			{
				// Ceiling rounding moves the figure up by at least one whenever a positive t
				// leaves it below a higher target. When t reaches 1 it lands exactly on the
				// target.
				currentEarnings = Mathf.CeilToInt(Mathf.Lerp(currentEarnings, targetEarnings, Time.time - offsetTime));
				digEarnings.text = currentEarnings.ToString("N0").Replace(",", ".");
				if (newBalance)
				{
					// Keeps the balance row current during an ad bonus pass, once cleanUp has
					// created it.
					newBalance.updateValue((lcd + currentEarnings).ToString("n0").Replace(",", "."));
				}
			}

			// Once this is true the outer check skips the whole block, so the branch below runs
			// once per counting pass.
			finishCounting = (cachedPoints <= 0 && cachedTime <= 0 && cachedDistance <= 0 && cachedSkill <= 0 && currentEarnings == targetEarnings);
			if (finishCounting)
			{
				// The chance is rolled at most once per screen. After a double or ad pass,
				// chanceChecked or a zero skill level sends control straight to cleanUp.
				if (!chanceChecked && gPlayer.Current.SkillLevel(SkillNames.ccDouble) > 0)
				{
					chanceChecked = true;
					// procc is tested against a roll between 0 and 100, so it works as a percent
					// chance: Factor 2 at level 5 gives 10.
					float procc = gSkillReg.Skills[SkillNames.ccDouble].Factor * gPlayer.Current.SkillLevel(SkillNames.ccDouble);
					Range ranNorm = new Range();
					ranNorm.Min = 0.0f;
					ranNorm.Max = procc;
					float testNormal = Random.Range(0.0f, 100.0f);
					bool procStatus = ranNorm.InsideIncl(testNormal);
					if(procStatus)
					{
						StartCoroutine(proccDoubleFx());
					}
					else
					{
						cleanUp();
					}
				}
				else
				{
					cleanUp();
				}
			}
		}
		countFx();
	}

	int earningFromPoints()
	{
		float factor = gSkillReg.Skills[SkillNames.Bargainer].Factor * gPlayer.Current.SkillLevel(SkillNames.Bargainer) * 0.01f;
		// Example: 1000 points give ceil(70) = 70. If Bargainer's Factor × level is 10, the result
		// is ceil(70 + 7) = 77.
		float gain = Mathf.CeilToInt(cachedPoints * 0.07f);
		return Mathf.CeilToInt(gain + gain * factor);
	}

	int earningsFromTime()
	{
		// Example: 100 time units give 160 in endless mode and 112 in free ride.
		return Mathf.CeilToInt(cachedTime * (gSys.Cached.EndlessFR ? 1.12f : 1.60f));
	}

	int earningsFromDistance()
	{
		// Example: 1000 distance gives 160 in endless mode and 120 in free ride.
		return Mathf.CeilToInt(cachedDistance * (gSys.Cached.EndlessFR ? 0.12f : 0.16f));
	}

	int vaRewFactor()
	{
		// A percent: 25 plus one per owned car, so 3 cars give 28.
		float factor = 25f + gPlayer.TotalCarsOwned; // Percent
		return Mathf.CeilToInt(factor);
	}

	void countFx()
	{
		if(countNow)
		{
			if(!finishCounting)
			{
				if(!countAudio.isPlaying)
					countAudio.Play();	
				
				// PingPong at 18× speed cycles 0→1→0 every 1/9 second. Width scales by up to 6,
				// and height by up to 2 plus gShort.RMS, which also raises the alpha.
				float val = Mathf.PingPong(Time.time * 18f, 1f);
				countingFx.pixelInset = new Rect(storeFxRect.x * (val * 6), storeFxRect.y * (val * 2 + gShort.RMS), storeFxRect.width * (val * 6), storeFxRect.height * (val * 2 + gShort.RMS));
				countingFx.color = new Color(0.5f, 0.5f, 0.5f, 0.25f + gShort.RMS);
			}

			if(finishCounting && countAudio.isPlaying)
			{
				// Turning loop off lets the current clip end on its own instead of cutting it.
				countAudio.loop = false;
				countingFx.pixelInset = new Rect();
			}
		}
	}

	IEnumerator proccDoubleFx()
	{
		Rect storeIcon = ProccIcon.pixelInset;
		Rect storeStreak = ProccStreaks.pixelInset;
		ProccIcon.enabled = true;
		ProccAudio.Play();

		// The icon's scale falls from 8 to 1 over 0.2 s (t1 × 5) while it fades in from black. The
		// reset to storeIcon afterwards removes any overshoot from the last frame.
		for(float t1 = 0, t1Offset = Time.time; t1 <= 1.0f; )
		{
			t1 = (Time.time - t1Offset) * 5;
			float val = 8 - t1 * 7;
			ProccIcon.pixelInset = new Rect(storeIcon.x * val, storeIcon.y * val, storeIcon.width * val, storeIcon.height * val);
			ProccIcon.color = Color.Lerp(Color.black, new Color(0.5f, 0.5f, 0.5f, 0.5f), t1);
			yield return new WaitForEndOfFrame();
		}
		ProccIcon.pixelInset = storeIcon;
		ProccStreaks.enabled = true;
		// The streaks then grow from zero to full size over 0.25 s.
		for(float t2 = 0, t2Offset = Time.time; t2 <= 1.0f; )
		{
			t2 = (Time.time - t2Offset) * 4;
			ProccStreaks.pixelInset = new Rect(storeStreak.x * t2, storeStreak.y * t2, storeStreak.width * t2, storeStreak.height * t2);
			ProccStreaks.color = Color.Lerp(Color.black, new Color(0.5f, 0.5f, 0.5f, 0.5f), t2);
			yield return new WaitForEndOfFrame();
		}
		// Active Pulse
		allowPulse = true;
		// pulse keeps looping for as long as allowPulse stays true.
		StartCoroutine(pulse(ProccStreaks, 0.9f, 1.4f));
		yield return new WaitForSeconds(0.5f);
		finishCounting = false;
		offsetTime = Time.time;
		// Reopens counting for an earnings-only pass. No row is left above zero, so Update only
		// lerps earnings from the current value to twice that value, then finishes again and goes
		// to cleanUp.
		targetEarnings = currentEarnings * 2;
	}
	void vaRewarding()
	{
		finishCounting = false;
		offsetTime = Time.time;
		// Same reopening as the double effect, with the target raised by vaRewFactor percent.
		targetEarnings = currentEarnings + Mathf.RoundToInt(currentEarnings * (vaRewFactor() * 0.01f));
	}
	IEnumerator pulse(GUITexture element, float min, float max)
	{
		float val = 0;
		while(allowPulse)
		{
			val = Mathf.PingPong(Time.time * 1.0f, 1.0f);
			// Brightness and alpha swing between 0.45 and 0.7, in a cycle two seconds long.
			float factor = 0.5f * Mathf.Lerp(min, max, val);
			element.color = new Color(factor, factor, factor, factor);
			yield return new WaitForEndOfFrame();
		}
	}

	void cleanUp()
	{
		// Zeroing the encrypted cache means a later Start of this screen reads zeros rather than
		// this run.
		gSys.Cached.Points = gEncrypt.EncryptINT(0);
		gSys.Cached.Time = gEncrypt.EncryptINT(0);
		gSys.Cached.Distance = gEncrypt.EncryptINT(0);

		// cleanUp can run again after a bonus pass; this check keeps a single balance row.
		if (!newBalance)
		{
			callBalanceInfo();
		}

		ButtonMenu.GetComponent<UiShwubble>().shwubbleIn();
		ButtonRetry.GetComponent<UiShwubble>().shwubbleIn();
	}
	void finish()
	{
		// Set Statistics
		gPlayer.Statistics.TotalEarnings += currentEarnings;
		// Compare with Statistics
		if(gSys.Cached.EndlessFR)
		{
			if(currentEarnings > gPlayer.Statistics.FrBestEarnings)
				gPlayer.Statistics.FrBestEarnings = currentEarnings;
		}
		else
		{
			if(currentEarnings > gPlayer.Statistics.BestEarnings)
				gPlayer.Statistics.BestEarnings = currentEarnings;
		}
		// -----------------------------------------
		gPlayer.MoneyAdd(currentEarnings);
	}

	void arrange()
	{
		float wF = Screen.width;
		float hF = Screen.height;

		// x is 42% of the first field's width and y is its height plus one pixel, both in 0–1
		// screen units. Every row is spaced by the first field's size.
		float x = (PosFields[0].pixelInset.width * 0.42f) / wF;
		float y = (PosFields[0].pixelInset.height + 1f) / hF;

		float newPos = 0.75f;
		int fieldCount = PosFields.Count;

		// Rows stack down from 0.75 of the screen height, one y step each: a 60-pixel field on a
		// 1080-pixel screen gives y ≈ 0.0565, so row two sits at ≈ 0.6935. PosTexts needs at least
		// as many entries as PosFields.
		for(int i = 0, j = fieldCount; i < j; i++)
		{
			if(i > 0)
				newPos -= y;
			PosFields[i].transform.position = new Vector3(0.5f, newPos, 0.0f);
			PosTexts[i].transform.position = new Vector3(0.5f + x, newPos + y * 0.1f, 1.0f);
		}
		Vector3 target = PosTexts[fieldCount-1].transform.position;
		// The counting glow sits just left of and below the last text, one z step higher.
		countingFx.transform.position = new Vector3(target.x - x * 0.1f, target.y - y * 0.1f, target.z + 1f);
	}
	void callBalanceInfo()
	{
		bool de = gSys.Info.SysLang == "German";
		newBalance = Instantiate(Resources.Load<StatisticField>("UI/CountEndless/tip_balance"));
		newBalance.setInfo(de ? "NEUES GUTHABEN:" : "ACTUAL BALANCE:", (lcd + currentEarnings).ToString("n0").Replace(",", "."));
		// Places the balance one row below the last field: last y plus (last y − previous y),
		// which is a negative step. This needs at least two fields.
		newBalance.transform.position = new Vector3(0.5f,  PosFields[PosFields.Count - 1].transform.position.y + (PosFields[PosFields.Count - 1].transform.position.y - PosFields[PosFields.Count - 2].transform.position.y), 4.0f);
	}
}
