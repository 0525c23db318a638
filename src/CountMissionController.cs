/*
 * Shows the results of a mission. Start sums the main reward, the rewards of completed optionals,
 * a bonus-car award and a skill bonus. After a tag animation, Update drains each row to zero while
 * earnings count up toward a target set when each row starts. When every row is empty and earnings
 * equal the target, finish shows the new balance, credits the player, marks the mission slot done
 * and clears the cached mission data.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using System.Collections;

[RequireComponent(typeof(UiClickManager))]
public class CountMissionController : MonoBehaviour
{
	public GUITexture ButtonMenu, ButtonBrowser;
	public GUITexture TagEffect;
	public GUIText digReward, digOptionals, digCarBonus, digSkills, digEarnings;
	public GUITexture countingFx;
	public AudioSource countAudio;

	bool offsetForReward, offsetForOptionals, offsetForCarBonus, offsetForSkills, countNow, finishCounting, chanceChecked;
	int currentEarnings, targetEarnings;
	int cachedRewards, cachedOptionals, cachedCarBonus, cachedSkill, precalculatedSkillEarnings;
	float offsetTime;
	Rect storeFxRect;
	StatisticField newBalance;
	UiClickManager cm;

	public System.Collections.Generic.List<GUITexture> PosFields;
	public System.Collections.Generic.List<GUIText> PosTexts;

	void Start()
	{
		cm = GetComponent<UiClickManager>();
		storeFxRect = countingFx.pixelInset;

		// -------------------- Build cached Reward ------------------------
		cachedRewards = gSys.Cached.MainReward;
		digReward.text = cachedRewards.ToString("N0").Replace(",", ".");
		// -------------------- Build cached Optionals ---------------------
		cachedOptionals = 0;
		// OptionalRewards is read at OptionalsDone's indexes, so it needs at least as many
		// entries.
		for (int i = 0, j = gSys.Cached.OptionalsDone.Length; i < j; i++)
		{
			// Count extra earnings
			if (gSys.Cached.OptionalsDone[i])
			{
				cachedOptionals += gSys.Cached.OptionalRewards[i];
			}
		}
		digOptionals.text = cachedOptionals.ToString("N0").Replace(",", ".");
		// -------------------- Build cached Car Bonus ---------------------
		cachedCarBonus = (gSys.Cached.BonusCarsName == gPlayer.Current.Car ? Mathf.CeilToInt(cachedRewards * 2f) : 0);
		digCarBonus.text = cachedCarBonus.ToString("N0").Replace(",", ".");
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
		float gainShortTerm = cachedRewards + cachedOptionals + cachedCarBonus;
		float ownerFactor = (gSkillReg.Skills[SkillNames.OwnersBenefit].Factor * gSkillReg.GetPassiveSkillLevel(SkillNames.OwnersBenefit)) * 0.01f;
		float carFactor = 0f;
		// Any exception while reading the related skill leaves carFactor at 0 and logs a warning,
		// so only OwnersBenefit applies.
		try
		{
			carFactor = (gSkillReg.Skills[gSys.Cached.RelatedSkill].Factor * gPlayer.Current.SkillLevel(gSys.Cached.RelatedSkill)) * 0.01f;
		}
		catch
		{
			Debug.LogWarning("[CountMission]: Invalid/Unable to read 'SkillNames' from 'gSys.Cached.RelatedSkill'.");
		}

		// Example: a total of 1500 with factors of 0.05 and 0.10 gives round(1500 × 0.15) = 225.
		return Mathf.RoundToInt(gainShortTerm * (ownerFactor + carFactor));
	}

	IEnumerator wait()
	{
		// The tag animation starts after 0.4 s, and counting opens 1.6 s later, 2 s after Start.
		yield return new WaitForSeconds(0.4f);
		TagEffect.GetComponent<Animation>().Play();
		yield return new WaitForSeconds(1.6f);
		countNow = true;
	}

	void Update()
	{
		// Money is credited only in finish, so these buttons just fill LoadInfo and load the
		// Loader scene.
		if (ButtonBrowser.HitTest(cm.releasePixel))
		{
			gSys.LoadInfo.Caption = (gSys.Info.SysLang == "German") ? "MISSIONSMENÜ" : "MISSION BROWSER";
			gSys.LoadInfo.Picture = 3;
			gSys.LoadInfo.Scene = "Menu_Missions";
			SceneManager.LoadScene("Loader");
		}
		if (ButtonMenu.HitTest(cm.releasePixel))
		{
			gSys.LoadInfo.Caption = (gSys.Info.SysLang == "German") ? "HAUPTMENÜ" : "MAIN MENU";
			gSys.LoadInfo.Picture = 0;
			gSys.LoadInfo.Scene = "Menu_Main";
			SceneManager.LoadScene("Loader");
		}
	
		if (countNow && !finishCounting)
		{
			// -------------------- Count Reward -----------------------------
			if (cachedRewards > 0)
			{
				if (!offsetForReward)
				{
					offsetForReward = true;
					offsetTime = Time.time;
					// The target is set once per row, from the row's full value, before the row is
					// lowered below.
					targetEarnings = currentEarnings + cachedRewards;
				}
				// Lerp clamps t at 1, so each row empties within one second of its start.
				cachedRewards = Mathf.RoundToInt(Mathf.Lerp(cachedRewards, 0, Time.time - offsetTime));
				digReward.text = cachedRewards.ToString("N0").Replace(",", ".");
			}
			// -------------------- Count Optionals --------------------------
			else if (cachedOptionals > 0)
			{
				if (!offsetForOptionals)
				{
					offsetForOptionals = true;
					offsetTime = Time.time;
					targetEarnings = currentEarnings + cachedOptionals;
				}
				cachedOptionals = Mathf.RoundToInt(Mathf.Lerp(cachedOptionals, 0, Time.time - offsetTime));
				digOptionals.text = cachedOptionals.ToString("N0").Replace(",", ".");
			}
			// -------------------- Count Car Bonus --------------------------
			else if (cachedCarBonus > 0)
			{
				if (!offsetForCarBonus)
				{
					offsetForCarBonus = true;
					offsetTime = Time.time;
					targetEarnings = currentEarnings + cachedCarBonus;
				}
				cachedCarBonus = Mathf.RoundToInt(Mathf.Lerp(cachedCarBonus, 0, Time.time - offsetTime));
				digCarBonus.text = cachedCarBonus.ToString("N0").Replace(",", ".");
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
				// Ceiling rounding keeps earnings rising while they are below the target and lands
				// them on it when t reaches 1.
				currentEarnings = Mathf.CeilToInt(Mathf.Lerp(currentEarnings, targetEarnings, Time.time - offsetTime));
				digEarnings.text = currentEarnings.ToString("N0").Replace(",", ".");
			}

			// Once this is true the outer check skips the block, so finish runs once.
			finishCounting = (cachedRewards <= 0 && cachedOptionals <= 0 && cachedCarBonus <= 0 && cachedSkill <= 0 && currentEarnings == targetEarnings);
			if (finishCounting)
			{
				finish();
			}
		}
		countFx();
	}

	void countFx()
	{
		if(countNow)
		{
			if(!finishCounting)
			{
				if(!countAudio.isPlaying)
					countAudio.Play();	
				
				float val = Mathf.PingPong(Time.time * 18f, 1f);
				// Width scales by up to 6, and height by up to 2 plus gShort.RMS, which also
				// raises the alpha.
				countingFx.pixelInset = new Rect(storeFxRect.x * (val * 6), storeFxRect.y * (val * 2 + gShort.RMS), storeFxRect.width * (val * 6), storeFxRect.height * (val * 2 + gShort.RMS));
				countingFx.color = new Color(0.5f, 0.5f, 0.5f, 0.25f + gShort.RMS);
			}

			if(finishCounting && countAudio.isPlaying)
			{
				countAudio.loop = false;
				countingFx.pixelInset = new Rect();
			}
		}
	}

	void finish()
	{
		// The balance is built before MoneyAdd, while Credits does not yet hold these earnings, so
		// adding currentEarnings gives the new total.
		callBalanceInfo();
		gPlayer.Statistics.TotalMissionsDone++;
		gPlayer.Statistics.TotalMissionEarnings += currentEarnings;
		gPlayer.MoneyAdd(currentEarnings);
		gMissionReg.SaveMissionAtSlotAsDone(gSys.Cached.Slot, true);
		// Clears the cached mission data after the slot is saved as done.
		gSys.Cached.MainReward = gSys.Cached.Slot = 0;
		gSys.Cached.OptionalRewards = new int[0];
		gSys.Cached.BonusCarsName = 0;
		gSys.Cached.RelatedSkill = (SkillNames)100;
		ButtonMenu.GetComponent<UiShwubble>().shwubbleIn();
		ButtonBrowser.GetComponent<UiShwubble>().shwubbleIn();
	}

	void arrange()
	{
		float wF = Screen.width;
		float hF = Screen.height;

		float x = (PosFields[0].pixelInset.width * 0.42f) / wF;
		float y = (PosFields[0].pixelInset.height + 1f) / hF;

		float newPos = 0.75f;
		int fieldCount = PosFields.Count;

		for(int i = 0, j = fieldCount; i < j; i++)
		{
			if(i > 0)
				newPos -= y;
			PosFields[i].transform.position = new Vector3(0.5f, newPos, 0.0f);
			PosTexts[i].transform.position = new Vector3(0.5f + x, newPos, 1.0f);
		}
		Vector3 target = PosTexts[fieldCount-1].transform.position;
		// The counting glow sits just left of the last text, one z step higher.
		countingFx.transform.position = new Vector3(target.x - x * 0.1f, target.y, target.z + 1f);
	}
	void callBalanceInfo()
	{
		bool de = gSys.Info.SysLang == "German";
		newBalance = Instantiate(Resources.Load<StatisticField>("UI/CountEndless/tip_balance"));
		newBalance.setInfo(de ? "NEUES GUTHABEN:" : "ACTUAL BALANCE:", (gPlayer.Current.Credits + currentEarnings).ToString("n0").Replace(",", "."));
		// Places the balance one row below the last field, using the spacing between the last two
		// fields; this needs at least two fields.
		newBalance.transform.position = new Vector3(0.5f,  PosFields[PosFields.Count - 1].transform.position.y + (PosFields[PosFields.Count - 1].transform.position.y - PosFields[PosFields.Count - 2].transform.position.y), 4.0f);
	}
}
