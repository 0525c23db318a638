/*
 * Builds a scrolling list of skill fields, lets the player buy a skill's next level through a
 * popup dialog, and animates the shown credits toward the balance. Start loads the fields and
 * measures scroll spacing and limits from the first element. Update then either waits on an open
 * dialog or, once loading is done, scrolls and checks clicks. While a dialog is open, dialog and
 * selectedField hold the pending purchase until handleDialogRespond clears them.
 */
using UnityEngine;
using System.Collections.Generic;

using UnityEngine.SceneManagement;

public class SkillMenuController : MonoBehaviour {
	public GUIText MoneyField, SeatingField;
	public GUITexture ButtonBack;
	private float scrollElementSpace = 0.21f;
	public List<SkillField> ClickableList;
	public List<Transform> ScrollListElements;
	private float ScrollListAnchor = 0.7f;
	private bool dialogActive = false;
	private bool loadingDone = false;
	private int targetMoney, currentMoney;
	private float moneyCountOffset;
	private SkillField selectedField;
	private UniversalDialog dialog;
	private Range ScrollListRange;
	
	private UiClickManager cm;
	
	
	void Start () {
		cm = GetComponent<UiClickManager> ();
		
		targetMoney = gPlayer.Current.Credits;
		loadSkills();

		scrollElementSpace = ScrollListElements [0].GetComponent<GUITexture> ().pixelInset.height / Screen.height;

		// The anchor is the y of the first element; Max lets it rise one spacing per element
		// beyond five, e.g. spacing 0.2 with 12 elements gives Min 0.9 and Max 2.3.
		ScrollListRange = new Range { Min = scrollElementSpace * 4.5f, Max = scrollElementSpace * 4.5f + scrollElementSpace * Mathf.Max (0, ScrollListElements.Count - 5) };

		SeatingField.text = gSys.Info.formattedSeatInfo (Mathf.RoundToInt (SeatingField.fontSize * 0.85f));
	}

	void Update () {
		// if an dialog is displayed
		if (dialogActive) {
			handleDialogRespond();
		// if no dialog is displayed
		} else if (loadingDone) {

			// Touch movement is capped at 0.05 per frame; the first clamp also pulls the 0.7
			// starting anchor into range.
			ScrollListAnchor = Mathf.Clamp (ScrollListAnchor + Mathf.Clamp (cm.accSmV, -0.05f, 0.05f), ScrollListRange.Min, ScrollListRange.Max);
			ScrollList ();
			
			foreach (SkillField sf in ClickableList) {
				// Passive fields and fields at maxLevel ignore clicks; the dialogActive check
				// stops a second dialog in the same frame once one opens.
				if (cm.Clicked && !sf.Passive && !dialogActive && sf.Field.HitTest (cm.releasePixel) && sf.currentLevel < sf.maxLevel) {
					// Costs is indexed by the current level, so this is the price of the next
					// level.
					int costValue = gSkillReg.Skills[sf.SkillName].Costs[sf.currentLevel];
					int playerMoney = gPlayer.Current.Credits;
					bool validDialog = costValue <= playerMoney ? true : false;

					string skillName = gSys.Info.SysLang == "German" ? gSkillReg.Skills[sf.SkillName].shownNameDE : gSkillReg.Skills[sf.SkillName].shownNameEN;
					string path = validDialog ? "UI/Dialogs/Credits_Purchase" : "UI/Dialogs/Credits_PurchaseInvalid";
					// An unaffordable skill shows the shortfall instead, e.g. cost 1500 with 1000
					// credits shows 500; Replace turns comma group separators into dots.
					string[] infos = new string[] { "'" + skillName + "'", (validDialog ? costValue : (costValue - playerMoney)).ToString("N0").Replace(",", ".") + " Credits", string.Empty };

					dialog = Instantiate (Resources.Load<UniversalDialog>(path), new Vector3 (0.5f, 0.5f, 0f), Quaternion.identity);
					dialog.setInfos (infos);
					dialog.storeValue = costValue;

					selectedField = sf;
					dialogActive = true;
					callSound("popup");
				}
			}
			
			if (cm.Clicked && ButtonBack.HitTest(cm.releasePixel)) {
				callSound("button");
				gSys.LoadInfo.Caption = gSys.Info.SysLang == "German" ? "HAUPTMENÜ" : "MAIN MENU";
				gSys.LoadInfo.Picture = 0;
				gSys.LoadInfo.Scene = "Menu_Main";
				SceneManager.LoadScene ("Loader");
			}

			if (Input.GetKeyDown (KeyCode.Escape)) {
				callSound("button");
				gSys.LoadInfo.Caption = gSys.Info.SysLang == "German" ? "HAUPTMENÜ" : "MAIN MENU";
				gSys.LoadInfo.Picture = 0;
				gSys.LoadInfo.Scene = "Menu_Main";
				SceneManager.LoadScene ("Loader");
			}
		}
			
		// total money float
		if (currentMoney != targetMoney) {
			// Lerp clamps its factor to 0..1, so the counter closes a growing share of the gap and
			// reaches the target one second after moneyCountOffset; from 1000 toward 400 at factor
			// 0.1 it shows 940.
			currentMoney = Mathf.RoundToInt(Mathf.Lerp (currentMoney, targetMoney, Time.time - moneyCountOffset));
			MoneyField.text = currentMoney.ToString ("N0").Replace (",", ".");	
		}
		
	}
	
	/// <summary>
	/// Response 1 closes without changes; response 6 charges the price stored on the dialog, raises
	/// the skill one level, restarts the counter animation and refreshes every field. Both hand
	/// teardown to the dialog through allowDestroy and clear the pending state so Update takes
	/// input again.
	/// </summary>
	private void handleDialogRespond() {
		int respondID = dialog.respond;
		
		if (respondID == 1) {
			callSound("button");
			
			dialog.allowDestroy = true;
			dialog = null;
			selectedField = null;
			dialogActive = false;
		}
		
		if (respondID == 6) {
			gPlayer.MoneySub (dialog.storeValue);
			targetMoney = gPlayer.Current.Credits;
			moneyCountOffset = Time.time;

			gSkillReg.SetSkillLevel (selectedField.SkillName, gPlayer.Current.SkillLevel (selectedField.SkillName) + 1);
			updateAllSkills ();
			
			dialog.allowDestroy = true;
			dialog = null;
			selectedField = null;
			dialogActive = false;
		}
	}

	private void loadSkills() {
		// insert header element into scroll list
		ScrollListElements.Add (Instantiate (Resources.Load<Transform>("UI/Skill/field_empty")));

		int count = gSkillReg.Skills.Count;
		for(int i = 0; i < count; i++) {
			SkillField field = Instantiate (Resources.Load<SkillField>("UI/Skill/SkillBrowserField"));

			// The loop index is cast to SkillNames, so enum values and registry entries must line
			// up from 0 to Count - 1; PrAgent is the only skill not shown as a percentage.
			SkillNames sn = (SkillNames)i;
			bool showPercentageValue = sn != SkillNames.PrAgent;
			field.SkillIsPercentage = showPercentageValue;
			
			field.SetupField(sn, gPlayer.Current.SkillLevel(sn));
			field.name = (i + 1) + "_" + gSkillReg.Skills[sn].shownNameEN;
			
			ClickableList.Add(field);
			ScrollListElements.Add (field.transform);
		}
		
		// insert empty element at tail
		ScrollListElements.Add (Instantiate (Resources.Load<Transform>("UI/Skill/field_empty")));
		
		// kicking off event
		loadingDone = true;
	}
	
	private void updateAllSkills() {
		foreach (SkillField sf in ClickableList) {
			if(sf.Passive) {
				// Passive skills take their level from the registry, the others from the player's
				// levels.
				sf.UpdateField(gSkillReg.GetPassiveSkillLevel(sf.SkillName));
			} else {
				sf.UpdateField (gPlayer.Current.SkillLevel(sf.SkillName));
			}
		}
	}

	private void ScrollList() {
		int cnt = 0;
		foreach (Transform t in ScrollListElements) {
			t.position = new Vector3(0.5f, ScrollListAnchor - scrollElementSpace * cnt, 0f);
			cnt++;
		}
	}



	#region external calls

	// "button" - "popup"
	private void callSound(string type) {
				MenuAudioControl menuAudioControl = null;
		
		// Without a MenuAudioControl in the scene, or with any type other than the two named,
		// nothing plays.
		if (FindObjectOfType<MenuAudioControl> ()) {
			menuAudioControl = FindObjectOfType<MenuAudioControl> ();
		}
		
		if (menuAudioControl) {
			if(type == "button") {
				menuAudioControl.sfxButton ();
			}
			
			if(type == "popup") {
				menuAudioControl.sfxPopup ();
			}
		}
	}
}
#endregion
