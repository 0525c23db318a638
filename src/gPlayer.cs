/*
 * Keeps player state in static members. Credits, car ownership, the selected car and lifetime
 * statistics are saved in PlayerPrefs, with keys and values passed through gEncrypt, while actor
 * and eye positions live only in memory. Money changes read the balance through Current.Credits,
 * clamp it, and write it back through StoreCredits. Car ownership means the string stored under a
 * car's PPKey matches that car's registry OwnedKey, so setCarOwned, LockAllCars and IsCarOwned all
 * work on that one entry per car. SetCarSeat keeps the saved selection and the cached Current.Car
 * in step, while setting Current.Car alone changes only memory.
 */
using UnityEngine;
using System.Collections.Generic;
using System.ComponentModel;

/// <summary>
/// The main player base.
/// This script store and provide all
/// neccessary data about the player.
/// We have three kinds of player data;
/// One is the Player Preferences. These
/// can easily editet in files.
/// The next data is store via PlayerPrefs
/// which are bad against file-editing...
/// The next ones are stored inside memory.
/// </summary>
public static class gPlayer {

#region global player

	/// <summary>
	/// Caps the new balance at 99999999, so 99999990 plus 20 stores 99999999.
	/// </summary>
	public static void MoneyAdd(int add) {
		int credits = gPlayer.Current.Credits;
		int newCreds = Mathf.Min(credits + add, 99999999);
		StoreCredits(newCreds);
	}



	/// <summary>
	/// Floors the balance at zero, so subtracting 50 from 30 stores 0 rather than a negative
	/// amount.
	/// </summary>
	public static void MoneySub(int sub) {
		int credits = gPlayer.Current.Credits;
		int newCreds = Mathf.Max( credits - sub, 0 );
		StoreCredits(newCreds);
	}

	/// <summary>
	/// Stores the credits encrypted in the PlayerPrefs.
	/// </summary>
	/// <param name="input">Input.</param>
	private static void StoreCredits(int input) {

		// Key and value both go through gEncrypt.ToDB, and GetCredits must read with the same key
		// and reverse the chain with FromDB and then DecryptINT.
		PlayerPrefs.SetString(gEncrypt.ToDB("XC11TC78CC56CC94"), gEncrypt.ToDB(gEncrypt.EncryptINT(input)));
	
	}

	/// <summary>
	/// Returns 0 while no credits entry has been stored; Current.Credits is the public way to read
	/// it.
	/// </summary>
	private static int GetCredits {
		get{
			return PlayerPrefs.HasKey(gEncrypt.ToDB("XC11TC78CC56CC94")) ? gEncrypt.DecryptINT(gEncrypt.FromDB(PlayerPrefs.GetString(gEncrypt.ToDB("XC11TC78CC56CC94")))) : 0;
		}
	}

#endregion

#region Car Ownership and Car changing

	/// <summary>
	/// Writes 12 random characters under every registered car's PPKey in place of its OwnedKey, so
	/// IsCarOwned compares against that string until setCarOwned writes the key again.
	/// </summary>
	public static void LockAllCars(){

		foreach (CarName key in gCarReg.CarsByName.Keys) {
			PlayerPrefs.SetString( gEncrypt.ToDB(gCarReg.CarsByName[key].PPKey), gEncrypt.ToDB( gEncrypt.GetRndChars(12) ) );
		}
	}



	/// <summary>
	/// A car above 0 is selected only if owned. Passing 0 or less loads the stored selection, or
	/// writes Civic86 when none exists yet.
	/// </summary>
	public static void SetCarSeat(CarName car) {

		// Select avabile Car. Set it to PlayerPrefs and make it Global.
		if(car > 0){
			// Ownership is checked first, and an unowned car only logs a warning, leaving both the
			// saved selection and Current.Car unchanged.
			if(IsCarOwned(car)){

				int storeValue = (int)car;
				string storedBufferValue = gEncrypt.ToDB( gEncrypt.EncryptINT(storeValue) );

				// The saved selection is written before the cache is updated, so a later call with
				// 0 or less reloads this car.
				PlayerPrefs.SetString(gEncrypt.ToDB("e5z8e9ss3f2ffe2c0"), storedBufferValue);
				gPlayer.Current.Car = car;

			}else{
				Debug.LogWarning("[gPlayer]: Try to seat in '"+car.ToString()+"'. This is invalid due not owned!");
			}

		}else if(! PlayerPrefs.HasKey(gEncrypt.ToDB("e5z8e9ss3f2ffe2c0"))){

			// Update the global selected value and shares the things also over playerprefs;
			PlayerPrefs.SetString(gEncrypt.ToDB("e5z8e9ss3f2ffe2c0"), gEncrypt.ToDB( gEncrypt.EncryptINT((int)CarName.Civic86) ) );
			// This branch only writes PlayerPrefs and leaves Current.Car as it is; its getter
			// already turns an unset 0 into Civic86.
			Debug.Log("[gPlayer]: Can not find Loading-Car-Key! Using Kiwi '86.");

		}else{

			// Change the loading Process to use playerpref-loaded value...

			string buf = gEncrypt.FromDB( PlayerPrefs.GetString(gEncrypt.ToDB("e5z8e9ss3f2ffe2c0")) );
			// Reverses the write path of the owned branch, FromDB and then DecryptINT, and casts
			// the int back to CarName.
			int carTmp = gEncrypt.DecryptINT(buf);

			gPlayer.Current.Car = (CarName)carTmp;

		}
	}



	/// <summary>
	/// Ownership holds only when the decoded string under the car's PPKey equals the registry
	/// OwnedKey exactly; setCarOwned writes that match and LockAllCars overwrites it.
	/// </summary>
	public static bool IsCarOwned(CarName name) {
		// Get Stored-Code from Dictionary (Key is CarName)

		string hashCode = gCarReg.CarsByName[name].OwnedKey;

		// Compare HashCodes
		string storedHashCode = gEncrypt.FromDB( PlayerPrefs.GetString(gEncrypt.ToDB(gCarReg.CarsByName[name].PPKey)) );

		if(hashCode == storedHashCode){
			return true;
		}else{
			return false;
		}

	}



	/// <summary>
	/// Recomputed on every read by calling IsCarOwned for each registered car, so it costs one
	/// PlayerPrefs lookup per car.
	/// </summary>
	public static int TotalCarsOwned {
		get{
			int carCounter = 0;
			foreach(CarName key in gCarReg.CarsByName.Keys){
				if(IsCarOwned(key)){
					carCounter ++;
				}
			}
			
			return carCounter;
		}
	}



	/// <summary>
	/// Marks a car as owned by storing its registry OwnedKey under its PPKey, the pair that
	/// IsCarOwned later compares.
	/// </summary>
	public static void setCarOwned(CarName name) {
		
		// Store the car's owned key into PlayerPref on the car's key
		PlayerPrefs.SetString(gEncrypt.ToDB(gCarReg.CarsByName[name].PPKey), gEncrypt.ToDB( gCarReg.CarsByName[name].OwnedKey ) );
	}

#endregion

#region Player Actor Destination
	/// <summary>
	/// Memory only: both positions start at the origin and are never written to PlayerPrefs.
	/// </summary>
	private static Vector3 actorPosition = new Vector3(0f, 0f, 0f);
	private static Vector3 eyePosition = new Vector3(0f, 0f, 0f);

	public static Vector3 ActorPosition3D {
		get {
			return actorPosition;
		}
		set {
			actorPosition = value;
		}
	}



	/// <summary>
	/// Projects onto the ground plane by dropping y, so an actor at (3, 5, 7) gives (3, 7).
	/// </summary>
	public static Vector2 ActorPosition2D {
		get { return new Vector2(actorPosition.x, actorPosition.z); }
	}



	public static Vector3 EyePosition3D {
		get { return eyePosition; }
		set { eyePosition = value; }
	}



	/// <summary>
	/// Same x/z projection as ActorPosition2D, applied to the eye position.
	/// </summary>
	public static Vector2 EyePosition2D {
		get { return new Vector2(eyePosition.x, eyePosition.z); }
	}
#endregion

#region Structs

	/*
	 * Stores player global data. This is usefull for submission of 
	 * an actor-script. Tho the script needs no getter or derived 
	 * classes, he only need to submit own data.
	 * 
	 * {slave::car} is synchronized over playerprefs and 
	 * loaded/latest in player-data.
	 */
	public static class Current {
		
		/// <summary>
		/// Cached selection, where 0 means no car has been chosen yet; the Car getter replaces it
		/// with Civic86 on first read.
		/// </summary>
		private static CarName car = 0;

		public static int Credits {
			get{ return gPlayer.GetCredits; }
		}

		/// <summary>
		/// The setter changes only this cache; SetCarSeat is the path that also saves the choice.
		/// </summary>
		public static CarName Car {
			get{ 
				if(car == 0){ car = CarName.Civic86; }
				return car; }
			set{ car = value; }
		}

		/// <summary>
		/// Looks up the registry entry of the current car, so reading it also triggers the Civic86
		/// default.
		/// </summary>
		public static CarCategory Category {
			get{ return gCarReg.CarsByName[Car].Category; }
		}



		public static int SkillLevel(SkillNames skill) {
			return gSkillReg.GetSkillLevel(skill);
		}


		/// <summary>
		/// Recounted on each read by walking every mission slot from 0 to TotalMissionCount and
		/// counting those whose done state reads 2.
		/// </summary>
		public static int MissionsSuccessfulCount {
			get{
				int n = 0;

				for (int i = 0, c = gMissionReg.TotalMissionCount; i < c; i++) {
					if (gMissionReg.ReadSlotDoneState(i) == 2) { n++; }
				}

				return n;
			}
		}
	}

	/// <summary>
	/// Every statistic has its own PlayerPrefs key and returns 0 while that key is missing. Int
	/// values are clamped to 0..int.MaxValue and passed through EncryptINT and ToDB, so writing -5
	/// stores 0. The two long values are instead stored as decimal text through ToB64 and parsed
	/// back with long.Parse.
	/// </summary>
	public static class Statistics {

		public static int TotalTimeDriven {
			get{
				return PlayerPrefs.HasKey(gEncrypt.ToDB("l7CCfmyVpYgz")) ? gEncrypt.DecryptINT(gEncrypt.FromDB(PlayerPrefs.GetString(gEncrypt.ToDB("l7CCfmyVpYgz")))) : 0;
			}
			set{
				PlayerPrefs.SetString(gEncrypt.ToDB("l7CCfmyVpYgz"), gEncrypt.ToDB(gEncrypt.EncryptINT(Mathf.Clamp(value, 0, int.MaxValue))));
			}
		}



		/// <summary>
		/// Uses the ToB64/FromB64 pair instead of EncryptINT because the value is a long; the
		/// getter parses the decoded text, so any other writer to this key must store decimal
		/// digits.
		/// </summary>
		public static long TotalDistanceDriven {
			get{
				return PlayerPrefs.HasKey(gEncrypt.ToDB("CvXajPVJftEt")) ? long.Parse(gEncrypt.FromB64(PlayerPrefs.GetString(gEncrypt.ToDB("CvXajPVJftEt")))) : 0;
			}
			set{
				PlayerPrefs.SetString(gEncrypt.ToDB("CvXajPVJftEt"), gEncrypt.ToB64(value.ToString()));
			}
		}



		public static int TotalTries {
			get{
				return PlayerPrefs.HasKey(gEncrypt.ToDB("dHVEnL4Le9mW")) ? gEncrypt.DecryptINT(gEncrypt.FromDB(PlayerPrefs.GetString(gEncrypt.ToDB("dHVEnL4Le9mW")))) : 0;
			}
			set{
				PlayerPrefs.SetString(gEncrypt.ToDB("dHVEnL4Le9mW"), gEncrypt.ToDB(gEncrypt.EncryptINT(Mathf.Clamp(value, 0, int.MaxValue))));
			}
		}



		/// <summary>
		/// Same text-based storage as TotalDistanceDriven, with no clamp applied, so the value is
		/// kept exactly as written.
		/// </summary>
		public static long TotalScore {
			get{
				return PlayerPrefs.HasKey(gEncrypt.ToDB("R2Gz5MB61y1G")) ? long.Parse(gEncrypt.FromB64(PlayerPrefs.GetString(gEncrypt.ToDB("R2Gz5MB61y1G")))) : 0;
			}
			set{
				PlayerPrefs.SetString(gEncrypt.ToDB("R2Gz5MB61y1G"), gEncrypt.ToB64(value.ToString()));
			}
		}



		public static int TotalEarnings {
			get{
				return PlayerPrefs.HasKey(gEncrypt.ToDB("XDEdz4bbIzC6")) ? gEncrypt.DecryptINT(gEncrypt.FromDB(PlayerPrefs.GetString(gEncrypt.ToDB("XDEdz4bbIzC6")))) : 0;
			}
			set{
				PlayerPrefs.SetString(gEncrypt.ToDB("XDEdz4bbIzC6"), gEncrypt.ToDB(gEncrypt.EncryptINT(Mathf.Clamp(value, 0, int.MaxValue))));
			}
		}



		public static int TotalMissionsDone {
			get{
				return PlayerPrefs.HasKey(gEncrypt.ToDB("Lq7FbHT16CGB")) ? gEncrypt.DecryptINT(gEncrypt.FromDB(PlayerPrefs.GetString(gEncrypt.ToDB("Lq7FbHT16CGB")))) : 0;
			}
			set{
				PlayerPrefs.SetString(gEncrypt.ToDB("Lq7FbHT16CGB"), gEncrypt.ToDB(gEncrypt.EncryptINT(Mathf.Clamp(value, 0, int.MaxValue))));
			}
		}



		public static int TotalMissionEarnings {
			get{
				return PlayerPrefs.HasKey(gEncrypt.ToDB("yEA95H3Bz4I5")) ? gEncrypt.DecryptINT(gEncrypt.FromDB(PlayerPrefs.GetString(gEncrypt.ToDB("yEA95H3Bz4I5")))) : 0;
			}
			set{
				PlayerPrefs.SetString(gEncrypt.ToDB("yEA95H3Bz4I5"), gEncrypt.ToDB(gEncrypt.EncryptINT(Mathf.Clamp(value, 0, int.MaxValue))));
			}
		}



		public static int BestScore {
			get{
				return PlayerPrefs.HasKey(gEncrypt.ToDB("p3WmMXvF2Qtt")) ? gEncrypt.DecryptINT(gEncrypt.FromDB(PlayerPrefs.GetString(gEncrypt.ToDB("p3WmMXvF2Qtt")))) : 0;
			}
			set{
				PlayerPrefs.SetString(gEncrypt.ToDB("p3WmMXvF2Qtt"), gEncrypt.ToDB(gEncrypt.EncryptINT(Mathf.Clamp(value, 0, int.MaxValue))));
			}
		}



		public static int BestTime {
			get{
				return PlayerPrefs.HasKey(gEncrypt.ToDB("Ea5eiFl8zAMA")) ? gEncrypt.DecryptINT(gEncrypt.FromDB(PlayerPrefs.GetString(gEncrypt.ToDB("Ea5eiFl8zAMA")))) : 0;
			}
			set{
				PlayerPrefs.SetString(gEncrypt.ToDB("Ea5eiFl8zAMA"), gEncrypt.ToDB(gEncrypt.EncryptINT(Mathf.Clamp(value, 0, int.MaxValue))));
			}
		}



		public static int BestDistance {
			get{
				return PlayerPrefs.HasKey(gEncrypt.ToDB("cnqCSxsarAo4")) ? gEncrypt.DecryptINT(gEncrypt.FromDB(PlayerPrefs.GetString(gEncrypt.ToDB("cnqCSxsarAo4")))) : 0;
			}
			set{
				PlayerPrefs.SetString(gEncrypt.ToDB("cnqCSxsarAo4"), gEncrypt.ToDB(gEncrypt.EncryptINT(Mathf.Clamp(value, 0, int.MaxValue))));
			}
		}



		public static int BestEarnings {
			get{
				return PlayerPrefs.HasKey(gEncrypt.ToDB("Fiptw5IjXsZ0")) ? gEncrypt.DecryptINT(gEncrypt.FromDB(PlayerPrefs.GetString(gEncrypt.ToDB("Fiptw5IjXsZ0")))) : 0;
			}
			set{
				PlayerPrefs.SetString(gEncrypt.ToDB("Fiptw5IjXsZ0"), gEncrypt.ToDB(gEncrypt.EncryptINT(Mathf.Clamp(value, 0, int.MaxValue))));
			}
		}



		/// <summary>
		/// The Fr-prefixed values use their own keys, separate from BestScore and the other Best
		/// values.
		/// </summary>
		public static int FrBestScore {
			get{
				return PlayerPrefs.HasKey(gEncrypt.ToDB("o2GrawjESXhV")) ? gEncrypt.DecryptINT(gEncrypt.FromDB(PlayerPrefs.GetString(gEncrypt.ToDB("o2GrawjESXhV")))) : 0;
			}
			set{
				PlayerPrefs.SetString(gEncrypt.ToDB("o2GrawjESXhV"), gEncrypt.ToDB(gEncrypt.EncryptINT(Mathf.Clamp(value, 0, int.MaxValue))));
			}
		}



		public static int FrBestTime {
			get{
				return PlayerPrefs.HasKey(gEncrypt.ToDB("GVmwOI0GCxMC")) ? gEncrypt.DecryptINT(gEncrypt.FromDB(PlayerPrefs.GetString(gEncrypt.ToDB("GVmwOI0GCxMC")))) : 0;
			}
			set{
				PlayerPrefs.SetString(gEncrypt.ToDB("GVmwOI0GCxMC"), gEncrypt.ToDB(gEncrypt.EncryptINT(Mathf.Clamp(value, 0, int.MaxValue))));
			}
		}



		public static int FrBestDistance {
			get{
				return PlayerPrefs.HasKey(gEncrypt.ToDB("trOTmEQgm9Cm")) ? gEncrypt.DecryptINT(gEncrypt.FromDB(PlayerPrefs.GetString(gEncrypt.ToDB("trOTmEQgm9Cm")))) : 0;
			}
			set{
				PlayerPrefs.SetString(gEncrypt.ToDB("trOTmEQgm9Cm"), gEncrypt.ToDB(gEncrypt.EncryptINT(Mathf.Clamp(value, 0, int.MaxValue))));
			}
		}



		public static int FrBestEarnings {
			get{
				return PlayerPrefs.HasKey(gEncrypt.ToDB("GtIEYmVoTH5G")) ? gEncrypt.DecryptINT(gEncrypt.FromDB(PlayerPrefs.GetString(gEncrypt.ToDB("GtIEYmVoTH5G")))) : 0;
			}
			set{
				PlayerPrefs.SetString(gEncrypt.ToDB("GtIEYmVoTH5G"), gEncrypt.ToDB(gEncrypt.EncryptINT(Mathf.Clamp(value, 0, int.MaxValue))));
			}
		}
	}

#endregion

}
