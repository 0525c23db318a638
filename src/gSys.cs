/*
 * Holds static game-wide helpers and state. It covers an array minimum search, a lookup from a
 * tile name to its position in TileSourceIds, and load and result caches whose values persist
 * between scene loads. It also keeps a policy-consent flag stored as the presence of a PlayerPrefs
 * key, and settings kept in PlayerPrefs as 1/0 integers. Alongside it, the serializable Range
 * struct maps between a float interval and 0..1.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

//Generic Gamesys Functions
public static class gSys
{
	/// <summary>
	/// Returns the first index of the minimum, so ties go to the earliest, e.g. {3,1,1} gives 1;
	/// values needs at least one element for values[0].
	/// </summary>
	public static int IndexOfSmallestValue (float[] values) 
	{  
		float min = values[0];
		
		int index = 0;
		
		for (int i = 1,e = values.Length; i < e; ++i) {
			if (values[i] < min) {
				
				min = values[i];
				
				index = i;
			}
		} 
		
		return index;
	}

	
	
	//----------------------------------------
	//Routines
	//----------------------------------------

	
	public static List<string> TileSourceIds = new List<string>();
	/// <summary>
	/// Returns the Source-Index of any tile name that appears in TileSourceIds list
	/// </summary>
	/// <returns>The source id.</returns>
	/// <param name="name">Name.</param>
	public static int TileNameToSourceId (string name)
	{
		// Returns the position of the first exact, case-sensitive match, or -1 when the name is
		// absent or the list is empty.
		if (TileSourceIds.Count > 0) {
			for (int i = 0, j = TileSourceIds.Count; i < j; ++i) {
				if (name == TileSourceIds [i]) {
					return i;
				}
			}
			return -1;
		}

		return -1;
	}

	//User Structures
	//----------------------------------------
	
	//Load Info
	public static class LoadInfo
	{
		private static string scene = string.Empty;
		private static string missionName = null;
		private static string caption = string.Empty;
		private static int picture = 0;
		
		
		public static string Scene {
			// An unset or empty scene reads as Menu_Main, and that value is stored back.
			get{ if(string.IsNullOrEmpty(scene)) { scene = "Menu_Main"; } return scene; }
			set{ scene = value; }
		}

		public static string MissionName {
			// Empty strings read as null, so callers only need a null check.
			get{ if(string.IsNullOrEmpty(missionName)) { missionName = null; } return missionName; }
			set{ missionName = value; }
		}

		public static string Caption {
			get{ return caption; }
			set{ caption = value; }
		}

		public static int Picture {
			get { return picture; }
			set { picture = value; }
		}
	}
	
	/// <summary>
	///  Cache for Points/Time - Reward/DItems - Medal/Bonus and AlienRacer Display
	/// </summary>
	public static class Cached
  {
    /// <summary>
    /// NV is returned whenever a score value is null or empty.
    /// </summary>
    private static string points = "NV";
		private static string time = "NV";
		private static string dist = "NV";
		
		private static bool endlessFR = false;

    private static int slot = 0;
    
    private static int mainReward = 0;
    /// <summary>
    /// Both arrays start empty rather than null; the setters store whatever array they are given.
    /// </summary>
    private static int[] optionalRewards = new int[0];
    private static bool[] optionalsDone = new bool[0];
    
    private static CarName bonusCarsName = CarName.AlienRacer;
    private static SkillNames relatedSkill = SkillNames.NumberOfSkills;
    
    /// <summary>
    /// Score Related Cache Values [Endless, Mission, ..]
    /// </summary>
    
    public static string Points {
			get{ if(string.IsNullOrEmpty(points)) { points = "NV"; } return points; }
			set{ points = value; }
		}
		
		public static string Time {
			get{ if(string.IsNullOrEmpty(time)) { time = "NV"; } return time; }
			set{ time = value; }
		}
		
		public static string Distance {
			get{ if(string.IsNullOrEmpty(dist)) { dist = "NV"; } return dist; }
			set{ dist = value; }
		}
		
		public static bool EndlessFR {
			get { return endlessFR; }
			set { endlessFR = value; }
		}

    /// <summary>
    ///  ProgressSlot Related Cache Values [Missions]
    /// </summary>
		
		public static int Slot {
			get { return slot; }
			set { slot = value; }
		}
		  
    public static int MainReward {
     get { return mainReward; }
     set { mainReward = value; }
    }
    
    public static int[] OptionalRewards {
     get { return optionalRewards; }
     set { optionalRewards = value; }
    }
    
    public static bool[] OptionalsDone {
     get { return optionalsDone; }
     set { optionalsDone = value; }
    }
    
    /// <summary>
    /// Bonus Item Related Cache Values
    /// </summary>
    
    public static CarName BonusCarsName {
     get { return bonusCarsName; }
     set { bonusCarsName = value; }
    }
    
    public static SkillNames RelatedSkill {
     get { return relatedSkill; }
     set { relatedSkill = value; }
    }
    
  }
  
  /// <summary>
  /// Policy Consent
  /// </summary>
  
  public static bool PolicyConsented
  {
  	get
  	{
  		Debug.Log("[PolicyConsent]: Request: State<" + (PlayerPrefs.HasKey("sysConsent") ? "Accepted>" : "Required>"));
  		// Consent is only the presence of the sysConsent key; the stored 0 is never read.
  		return PlayerPrefs.HasKey("sysConsent");
  	}
  	set
  	{
  		// True writes the key on every call; false deletes it only if it is present and otherwise
  		// just logs.
  		if(value == true) {
  			Debug.Log("[PolicyConsent]: Consent given and stored on device.");
  			PlayerPrefs.SetInt("sysConsent", 0);
  		}
  		else {
  			if(PlayerPrefs.HasKey("sysConsent")) {
  				Debug.Log("[PolicyConsent]: Consent revoked and removed from device!");
    		PlayerPrefs.DeleteKey("sysConsent");
    	    }
  			else {
  				Debug.Log("[PolicyConsent]: Try to revoke consent but there is no consent stored on this device!");
  			}
  		}
  	}
  }

  //Settings/Status Info
  //----------------------------------------
  public class Info
  {
		private static bool blockClicks = false;
		private static bool ads = true;
 		private static int backLink = 0;
 		
 	    public static bool MenuMusic {
		  	// A missing key reads as 0, so music and quality are off until they are set.
		  	get{ return PlayerPrefs.GetInt("sys_MenuMusic")==1; }
		  	set{ PlayerPrefs.SetInt("sys_MenuMusic",(value == true) ? 1 : 0); } 
		  }
		  
		  public static bool GameMusic {
		  	get{ return PlayerPrefs.GetInt("sys_GameMusic")==1; }
		  	set{ PlayerPrefs.SetInt("sys_GameMusic",(value == true) ? 1 : 0); } 
		  }
		
		  public static bool Quality {
		  	get{ return PlayerPrefs.GetInt("sys_HiQuality")==1; }
		  	set{ PlayerPrefs.SetInt("sys_HiQuality",(value == true) ? 1 : 0); } 
		  }
		
		  public static int Steering {
		  	get{ return PlayerPrefs.GetInt("sys_Steer"); }
		  	// Stored clamped to 0..2, e.g. 5 is saved as 2; the getter returns the stored value, 0
		  	// when unset.
		  	set{ PlayerPrefs.SetInt("sys_Steer",Mathf.Clamp(value,0,2)); } 
		  }

		  public static string TutorialState {
		  	 get{ return PlayerPrefs.HasKey("sys_tState") ? PlayerPrefs.GetString("sys_tState") : string.Empty; }
		  	 // A non-empty value is appended to the stored string and an empty or null value
		  	 // clears it, e.g. A then B stores AB.
		  	 set { 
			  	 string tmpState = PlayerPrefs.HasKey("sys_tState") ? PlayerPrefs.GetString("sys_tState") : string.Empty;
				  if(string.IsNullOrEmpty(value)) { tmpState = string.Empty; }
				  else { tmpState+= value; }
			  	 PlayerPrefs.SetString("sys_tState", tmpState); //Just append finished lesson string - avoid js side growing list
			  }
		  }
		
		  //Exported Settings Vars
		  //----------------------------------------
		  
		  public static bool BlockClicks {
		  	get{ return blockClicks; }
		  	set{ blockClicks = value; }
		  }
		  
			public static bool ShowAds {
				get{ return ads; }
				set{ ads = value; }
			}

			//Is Device online?
			public static bool Online {
				// True for any reachability other than NotReachable.
				get { return (Application.internetReachability != NetworkReachability.NotReachable); }
			}
			
			public static int RunningSceneId {
				get { return UnityEngine.SceneManagement.SceneManager.GetActiveScene().buildIndex; }
			}
			
			public static int BackLink {
				get { return backLink; }
				set { backLink = value; }
			}
			
			public static ScreenSizes SizeMode {
			 // Classifies by width plus height: 1280x720 sums to 2000 and gives MD, and sums of
			 // 1130 or less fall through to LD like the low band.
			 get { int sizeSum = (Screen.width+Screen.height);
			   if(sizeSum > 1130 && sizeSum < 1880) { return ScreenSizes.LD; }
			   if(sizeSum >= 1880 && sizeSum < 2650) { return ScreenSizes.MD; }
			   if(sizeSum >= 2650) { return ScreenSizes.HD; }
			   return ScreenSizes.LD; }
			}
			
		  /// <summary>
		  /// Formatted Seat Infobox Value
		  /// </summary>
		  public static string formattedSeatInfo(int fontSize) 
		  {
			  string formattedInfo = string.Empty;
			  	
			  // A German system language picks the AUTO prefix and any other language picks SEAT;
			  // the car name follows, then its upper-cased category as grey italic rich text at
			  // fontSize.
			  if(SysLang == "German") { formattedInfo = "AUTO: "; }
			  else { formattedInfo = "SEAT: ";}
			  	
			  formattedInfo+= gCarReg.CarsByName[gPlayer.Current.Car].Name.ToUpper();
			  formattedInfo+= "<color=#cccccc><size="+fontSize.ToString()+"><i> (" + gCarReg.CarsByName[gPlayer.Current.Car].Category.ToString().ToUpper() + ")</i></size></color>";
				  
			  return formattedInfo;
		  }

		  /// <summary>
		  /// Platform Language
		  /// </summary>
		  private static string language = string.Empty;
		  
		  public static string SysLang 
		  {
		  	// Read again from Application.systemLanguage on every access, overwriting the field
		  	// each time.
		  	get { language = Application.systemLanguage.ToString(); return language; }
		  }

		  private static string uniId;

		  public static string UniqueId
		  {
			  // Likewise fetched from SystemInfo on every access.
			  get { uniId = SystemInfo.deviceUniqueIdentifier; return uniId; }
		  }

  }
}

//Range Struct [Pooling/PD setup]
[System.Serializable]
public struct Range
{
	//Data
	public float Min;
	public float Max;
	
	//Evaluate
	public float Evaluate01 (float bias) { return Min+(Max-Min)*Mathf.Max(0.0f,Mathf.Min(1.0f,bias)); }
	/// <summary>
	/// Evaluate01 clamps its bias to 0..1 first, so with Min 10 and Max 20 a bias of 1.5 gives 20.
	/// EvaluateInv is its clamped inverse: 15 maps to 0.5, and values at or past either end map to
	/// 0 or 1, so Min equal to Max never reaches the division.
	/// </summary>
	public float EvaluateInv (float value) { if(value<=Min) { return 0.0f; } if(value>=Max) { return 1.0f; } return (value-Min)/(RangeSize()); }
	
	//Comparers
	public bool InsideIncl(float value) { return (Min<=value && Max>=value); }
	/// <summary>
	/// InsideIncl counts the endpoints and InsideExcl does not, so Min itself is inside only the
	/// first.
	/// </summary>
	public bool InsideExcl(float value) { return (Min<value && Max>value); }
	
	//Size
	public float RangeSize() { return Max-Min; }
}
