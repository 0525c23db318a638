/*
 * Draws one button per registered mission plus a main-menu button. Clicking a mission stores its
 * scene and name for the loader, saves it in slot 0 with the current car, caches its rewards and
 * related skill, then loads the Loader scene.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class AdvMissionMenu : MonoBehaviour {
	bool hd;int w,h,missionCount;
	void Start () {
		hd = (gSys.Info.SizeMode == ScreenSizes.HD);
		w = Mathf.RoundToInt(120 * ((hd) ? 1 : 1));
		h = Mathf.RoundToInt(32 * ((hd) ? 1 : 1));
		missionCount = gMissionReg.Missions.Count;
	}
	
	void OnGUI(){				
		for(int i = 0;i < missionCount; i ++){
			// Buttons are placed by i+1: the column is (i+1)/8 rounded down and the row is the
			// remainder. The first column therefore holds seven buttons (i=0..6 at y 124..388),
			// and i=7 starts column two at x 162, y 80.
			float xOffset = 132 * Mathf.FloorToInt((i + 1)/8f);
			float yOffset = 44 * (i + 1 - 8 * Mathf.FloorToInt((i + 1)/8f));
			
			if(GUI.Button (new Rect(30 + xOffset,80 + yOffset,w,h),gMissionReg.Missions[i].InternalMissionName)){				
				gSys.LoadInfo.Scene = gMissionReg.Missions[i].InternalSceneName;
				gSys.LoadInfo.MissionName = gMissionReg.Missions[i].InternalMissionName;
				print(gSys.LoadInfo.MissionName);
				gSys.Cached.Slot = 0;
				gMissionReg.SaveMissionAtSlot(
					0,i,
					gPlayer.Current.Category,
					gPlayer.Current.Car,0
				);
				
				gSys.Cached.MainReward = gMissionReg.Missions[i].RewardMain;
				gSys.Cached.OptionalRewards = gMissionReg.Missions[i].RewardOptional;
				gSys.Cached.BonusCarsName = CarName.Civic86;
				gSys.Cached.RelatedSkill = getRelatedSkill(gMissionReg.Missions[i].Type);
				SceneManager.LoadScene("Loader");
			}
		}		
		if (GUI.Button(new Rect (Screen.width - w - 20,Screen.height - h - 20, w, h), "MAINMENU")){
			gSys.LoadInfo.Scene = "Menu_Main";SceneManager.LoadScene("Loader");
		}
	}
	/// <summary>
	/// Types without a listed case fall through to the cast below.
	/// </summary>
	SkillNames getRelatedSkill(MissionDisplayTypes type){
		switch(type){
		case MissionDisplayTypes.Taxi:return SkillNames.mTaxi;
		case MissionDisplayTypes.Pizza:return SkillNames.mPizza;
		case MissionDisplayTypes.Express:return SkillNames.mExpress;
		case MissionDisplayTypes.Chauffeur:return SkillNames.mChauffeur;
		case MissionDisplayTypes.Heavy:return SkillNames.mHeavy;
		case MissionDisplayTypes.Training:return SkillNames.mTraining;
		}
		return (SkillNames)100;
	}
}
