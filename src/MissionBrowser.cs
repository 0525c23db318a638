/*
 * Builds and runs a scrollable mission list. On start it either generates a random mission for
 * every slot and saves it through gMissionReg, or reloads the saved slots, then sizes the scroll
 * range from the first row's height. Each frame it scrolls the rows from the click manager's drag
 * value and polls an open MissionBrowserDialog for its response. When a mission field is clicked
 * it opens a dialog and fills the target fields, which a Play response copies into gSys before
 * loading the Loader scene. The credit display counts up toward the player's balance.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using Random = UnityEngine.Random;

[RequireComponent(typeof(UiClickManager))]
public class MissionBrowser : MonoBehaviour
{
	/// <summary>
	/// generatePlayableMission overwrites this holder on each call. index is the mission's position
	/// in gMissionReg.Missions, and forceCat is the owned category it was matched with.
	/// </summary>
	[Serializable]
	public class PlayableRandomMissionData
	{
		public int index;

		public MissionProperties data;

		public CarCategory forceCat;
	}

	private bool dialogActive;

	public bool RegenerateOnStartUp;

	public GUITexture ButtonBack;

	public GUITexture ButtonGarage;

	public GUIText MoneyField;

	public GUIText SeatField;

	[HideInInspector]
	public List<Transform> ScrollList;

	[HideInInspector]
	public List<MissionBrowserField> Fields;

	private int targetMoney;

	private int currentMoney;

	private readonly PlayableRandomMissionData pMissionData = new PlayableRandomMissionData();

	private int targetSlot;

	private int targetRarity;

	/// <summary>
	/// capableMissions, capableMissionsIndex and capableMissionsCat are parallel lists filled by
	/// scanCapableMissions, so entry k of each describes the same mission and category pair.
	/// </summary>
	private readonly List<MissionProperties> capableMissions = new List<MissionProperties>();

	private readonly List<int> capableMissionsIndex = new List<int>();

	private readonly List<CarCategory> capableMissionsCat = new List<CarCategory>();

	/// <summary>
	/// When true, buildSingleMission draws slots 0 to 3 from the capable lists, so the first four
	/// generated missions suit an owned car category.
	/// </summary>
	private bool requiresCapableCheck = true;

	private float moneyCountOffset;

	private CarName SeatCar;

	private CarName bonusCarName;

	private SkillNames relatedSkill;

	private CarCategory SeatCat;

	private MissionProperties targetMission;

	private MissionBrowserDialog dialog;

	private UiClickManager cm;

	/// <summary>
	/// Viewport y of the first row. Update clamps it into scrollListRange, so this starting value
	/// only lasts until the first frame.
	/// </summary>
	private float scrollListAnchor = 0.75f;

	private float scrollElementSpace = 0.225f;

	private Range scrollListRange = new Range
	{
		Min = 0.75f,
		Max = 1.38f
	};

	private void Start()
	{
		cm = GetComponent<UiClickManager>();
		SeatField.text = gSys.Info.formattedSeatInfo(Mathf.RoundToInt(SeatField.fontSize * 0.85f));
		SeatCar = gPlayer.Current.Car;
		SeatCat = gPlayer.Current.Category;
		if (gMissionReg.ShouldReGenerate() || RegenerateOnStartUp)
		{
			if (requiresCapableCheck)
			{
				scanCapableMissions();
			}
			// An empty spacer row opens and closes the list, so ScrollList holds two more entries
			// than there are slots.
			ScrollList.Add(Instantiate(Resources.Load<Transform>("UI/MissionBrowser/MissionFieldEmpty")));
			for (int i = 0; i < gMissionReg.TotalMissionCount; i++)
			{
				buildSingleMission(i);
			}
			ScrollList.Add(Instantiate(Resources.Load<Transform>("UI/MissionBrowser/MissionFieldEmpty")));
			gMissionReg.SetGenerateStamp();
		}
		else
		{
			if (requiresCapableCheck)
			{
				// loadMissionList rebuilds unreadable slots through buildSingleMission.
				scanCapableMissions();
			}
			loadMissionList();
		}
		// Row pitch in viewport units is the first row's texture height plus 2 pixels, divided by
		// the screen height. For example, 160 px on a 720 px screen gives 162 / 720 = 0.225.
		scrollElementSpace = (ScrollList[0].gameObject.GetComponentInChildren<GUITexture>().pixelInset.height + 2f) / Screen.height;
		// The range keeps four pitches above the first row and allows one more pitch of scrolling
		// per row beyond four. With pitch 0.225 and 12 rows, Min is 0.9 and Max is 0.9 + 0.225 * 8
		// = 2.7. With four or fewer rows Min equals Max, so the list cannot scroll.
		scrollListRange = new Range
		{
			Min = scrollElementSpace * 4f,
			Max = scrollElementSpace * 4f + scrollElementSpace * Mathf.Max(0f, ScrollList.Count - 4f)
		};
		targetMoney = gPlayer.Current.Credits;
		moneyCountOffset = Time.time;
	}

	private void Update()
	{
		// The drag delta is capped at 0.05 viewport units per frame before the anchor is clamped.
		scrollListAnchor = Mathf.Clamp(scrollListAnchor + Mathf.Clamp(cm.accSmV, -0.05f, 0.05f), scrollListRange.Min, scrollListRange.Max);
		scrollingList();
		if (dialog)
		{
			// Response 1 is Cancel. The dialog may now destroy itself, and dropping the reference
			// re-enables field clicks and the Back, Garage and Escape handling.
			if (dialog.respond == 1)
			{
				callSound("button");
				dialog.allowDestroy = true;
				dialog = null;
				targetMission = null;
			}
			else if (dialog.respond == 2)
			{
				callSound("button");
				// Response 2 is Play. The slot's scene, mission, rarity-scaled main reward and
				// bonus car reach the Loader scene through gSys.
				gSys.LoadInfo.Scene = targetMission.InternalSceneName;
				gSys.LoadInfo.MissionName = targetMission.InternalMissionName;
				gSys.LoadInfo.Caption = "CENTRAL CITY - MISSION";
				gSys.LoadInfo.Picture = 4;
				gSys.Cached.Slot = targetSlot;
				gSys.Cached.MainReward = gMissionReg.getAbsReward(targetMission.RewardMain, targetRarity);
				gSys.Cached.OptionalRewards = targetMission.RewardOptional;
				gSys.Cached.BonusCarsName = bonusCarName;
				gSys.Cached.RelatedSkill = relatedSkill;
				SceneManager.LoadScene("Loader");
			}
			else if (dialog.respond == 3)
			{
				callSound("button");
				gSys.LoadInfo.Caption = "GARAGE";
				gSys.LoadInfo.Picture = 2;
				gSys.LoadInfo.Scene = "Menu_Garage";
				SceneManager.LoadScene("Loader");
			}
		}
		else
		{
			if (cm.Clicked && ButtonBack.HitTest(cm.releasePixel))
			{
				callSound("button");
				gSys.LoadInfo.Caption = (gSys.Info.SysLang == "German") ? "HAUPTMENÜ" : "MAIN MENU";
				gSys.LoadInfo.Picture = 0;
				gSys.LoadInfo.Scene = "Menu_Main";
				SceneManager.LoadScene("Loader");
			}
			if (cm.Clicked && ButtonGarage.HitTest(cm.releasePixel))
			{
				callSound("button");
				gSys.LoadInfo.Caption = "GARAGE";
				gSys.LoadInfo.Picture = 2;
				gSys.LoadInfo.Scene = "Menu_Garage";
				SceneManager.LoadScene("Loader");
			}
			if (Input.GetKeyDown(KeyCode.Escape))
			{
				callSound("button");
				gSys.LoadInfo.Caption = ((gSys.Info.SysLang == "German") ? "HAUPTMENÜ" : "MAIN MENU");
				gSys.LoadInfo.Picture = 0;
				gSys.LoadInfo.Scene = "Menu_Main";
				SceneManager.LoadScene("Loader");
			}
		}
		foreach (MissionBrowserField field in Fields)
		{
			// The !dialog test makes later fields in the same frame ignore the click once one
			// field has opened a dialog.
			if (cm.Clicked && !dialog && field.ClickArea.HitTest(cm.releasePixel))
			{
				callSound("popup");
				int missionIndex = gMissionReg.ReadSlotIndex(field.Slot);
				targetSlot = field.Slot;
				targetRarity = gMissionReg.ReadSlotRarity(field.Slot);
				targetMission = gMissionReg.Missions[missionIndex];
				bonusCarName = gMissionReg.ReadSlotBonusCar(field.Slot);
				relatedSkill = gSkillReg.getMissionRelatedSkill(targetMission.Type);
				// A wrong category gives CategoryMismatch, naming the required category. The right
				// category gives BonusMatch when the seated car is the bonus car, and otherwise
				// BonusMismatch naming the bonus car. The dialog reads the category argument only
				// for CategoryMismatch.
				bool seatedIsBonus = SeatCar == bonusCarName;
				bool categoryMatches = SeatCat == gMissionReg.ReadSlotCategory(field.Slot);
				if (categoryMatches)
				{
					if (seatedIsBonus)
					{
						callDialog(SeatCar, MissionBrowserDialog.Types.BonusMatch, CarCategory.Common);
					}
					else
					{
						callDialog(bonusCarName, MissionBrowserDialog.Types.BonusMismatch, CarCategory.Common);
					}
				}
				else
				{
					callDialog(SeatCar, MissionBrowserDialog.Types.CategoryMismatch, gMissionReg.ReadSlotCategory(field.Slot));
				}
			}
		}
		if (currentMoney != targetMoney)
		{
			// The lerp starts from the value already shown, so the count closes in faster over
			// time. After one second the factor reaches 1, the exact target is shown and updates
			// stop. Comma group separators become dots, so 12,345 shows as 12.345.
			currentMoney = Mathf.RoundToInt(Mathf.Lerp(currentMoney, targetMoney, Time.time - moneyCountOffset));
			MoneyField.text = currentMoney.ToString("N0").Replace(",", ".");
		}
	}

	private void scrollingList()
	{
		int row = 0;
		foreach (Transform scroll in ScrollList)
		{
			scroll.position = new Vector3(0.5f, scrollListAnchor - scrollElementSpace * row, 0f);
			row++;
		}
	}

	private void callDialog(CarName car, MissionBrowserDialog.Types setType, CarCategory cat)
	{
		// Only one dialog exists at a time; setInfos lays it out right after creation.
		if (!dialog)
		{
			dialog = Instantiate(Resources.Load<MissionBrowserDialog>("UI/MissionBrowser/MissionDialog"));
			dialog.setInfos(gCarReg.CarsByName[car].Name, setType, cat);
		}
	}

	/// <summary>
	/// Rows follow slot order: open slots get a field and finished slots a done placeholder. A slot
	/// whose reads throw is regenerated and saved in place.
	/// </summary>
	private void loadMissionList()
	{
		ScrollList.Add(Instantiate(Resources.Load<Transform>("UI/MissionBrowser/MissionFieldEmpty")));
		for (int i = 0; i < gMissionReg.TotalMissionCount; i++)
		{
			try
			{
				if (gMissionReg.ReadSlotDoneState(i) == 0)
				{
					int missionIndex = gMissionReg.ReadSlotIndex(i);
					CarCategory cat = gMissionReg.ReadSlotCategory(i);
					CarName car = gMissionReg.ReadSlotBonusCar(i);
					int rarity = gMissionReg.ReadSlotRarity(i);
					MissionProperties missionProperties = gMissionReg.Missions[missionIndex];
					MissionBrowserField missionBrowserField = Instantiate(Resources.Load<MissionBrowserField>("UI/MissionBrowser/MissionField"));
					setupMissionField(missionBrowserField, i, missionProperties.Type, cat, car, rarity, missionProperties.RewardOptional, missionProperties.RewardMain);
					ScrollList.Add(missionBrowserField.transform);
					Fields.Add(missionBrowserField);
				}
				else
				{
					ScrollList.Add(Instantiate(Resources.Load<Transform>("UI/MissionBrowser/MissionFieldDone")));
				}
			}
			catch
			{
				buildSingleMission(i);
				Debug.LogWarning("[MissionBrowser]: Invalid or empty slot detected. Rebuild a mission at slot ( " + i + " )");
			}
		}
		ScrollList.Add(Instantiate(Resources.Load<Transform>("UI/MissionBrowser/MissionFieldEmpty")));
	}

	private void buildSingleMission(int atSlot)
	{
		bool playable = requiresCapableCheck && atSlot <= 3;
		CarCategory cat;
		CarName car;
		int rarity = 0;
		int randomMissionIndex;
		MissionProperties randomMission;
		MissionBrowserField missionBrowserField = Instantiate(Resources.Load<MissionBrowserField>("UI/MissionBrowser/MissionField"));
		if (playable)
		{
			generatePlayableMission();
			randomMissionIndex = pMissionData.index;
			randomMission = pMissionData.data;
		}
		else
		{
			randomMissionIndex = Random.Range(0, gMissionReg.Missions.Count);
			randomMission = gMissionReg.Missions[randomMissionIndex];
		}
		bool rare = false;
		bool epic = false;
		if (randomMission.RarAble)
		{
			// Rare hits 201 of the values 0 to 1000, about 20%. Epic hits 201 of the values 0 to
			// 10000, about 2%. When both hit, epic wins, so rarity is 2, else 1 if rare, else 0.
			float rareDraw = Random.Range(0, 1001);
			rare = rareDraw >= 100f && rareDraw <= 300f;
			float epicDraw = Random.Range(0, 10001);
			epic = epicDraw >= 2400f && epicDraw <= 2600f;
			rarity = epic ? 2 : (rare ? 1 : 0);
		}
		if (playable)
		{
			cat = pMissionData.forceCat;
		}
		else
		{
			CarCategory[] allowedCategories = gMissionReg.GetAllowedCategories(randomMission.Type);
			cat = allowedCategories[Random.Range(0, allowedCategories.Length)];
		}
		// The bonus car is any car of the chosen category.
		List<CarName> carsOfCategory = gCarReg.CarsByCategory[cat];
		car = carsOfCategory[Random.Range(0, carsOfCategory.Count)];
		setupMissionField(missionBrowserField, atSlot, randomMission.Type, cat, car, rarity, randomMission.RewardOptional, randomMission.RewardMain);
		// Saving the slot lets loadMissionList rebuild the same mission on the next visit.
		gMissionReg.SaveMissionAtSlot(atSlot, randomMissionIndex, cat, car, rarity);
		ScrollList.Add(missionBrowserField.transform);
		Fields.Add(missionBrowserField);
	}

	private void generatePlayableMission()
	{
		// Picks uniformly among the pairs, so a mission allowed in several owned categories is
		// that many times likelier.
		int index = Random.Range(0, capableMissions.Count);
		pMissionData.data = capableMissions[index];
		pMissionData.index = capableMissionsIndex[index];
		pMissionData.forceCat = capableMissionsCat[index];
	}

	private void scanCapableMissions()
	{
		List<CarCategory> ownedCategories = new List<CarCategory>();
		foreach (CarName key in gCarReg.CarsByName.Keys)
		{
			if (gPlayer.IsCarOwned(key) && !ownedCategories.Contains(gCarReg.CarsByName[key].Category))
			{
				ownedCategories.Add(gCarReg.CarsByName[key].Category);
			}
		}
		// Adds one entry for each owned category and each mission that allows it. With two owned
		// categories, a mission allowing both appears twice.
		for (int i = 0; i < ownedCategories.Count; i++)
		{
			for (int j = 0; j < gMissionReg.Missions.Count; j++)
			{
				List<CarCategory> allowedCategories = new List<CarCategory>();
				allowedCategories.AddRange(gMissionReg.GetAllowedCategories(gMissionReg.Missions[j].Type));
				if (allowedCategories.Contains(ownedCategories[i]))
				{
					capableMissions.Add(gMissionReg.Missions[j]);
					capableMissionsIndex.Add(j);
					capableMissionsCat.Add(ownedCategories[i]);
				}
			}
		}
	}

	private void setupMissionField(MissionBrowserField field, int slot, MissionDisplayTypes type, CarCategory category, CarName car, int rarity, int[] rewOptional, int rewMain)
	{
		field.SetupField(category, type, rarity);
		field.SetDescription(gMissionReg.GetMainDescription(type));
		field.SetBonusCar(car);
		field.SetBonusRewards(rewOptional);
		// The shown reward is the base reward scaled by rarity, followed by the skill bonus
		// percentage for the mission type.
		field.SetMainReward(gMissionReg.getAbsReward(rewMain, rarity), gSkillReg.getMissionRewardEnhance(type));
		field.Slot = slot;
	}

	private void callSound(string type)
	{
		MenuAudioControl menuAudioControl = null;
		// Sounds are skipped when no MenuAudioControl exists, and any other type string plays
		// nothing.
		if (FindObjectOfType<MenuAudioControl>())
		{
			menuAudioControl = FindObjectOfType<MenuAudioControl>();
		}
		if (menuAudioControl)
		{
			if (type == "button")
			{
				menuAudioControl.sfxButton();
			}
			if (type == "popup")
			{
				menuAudioControl.sfxPopup();
			}
		}
	}
}
