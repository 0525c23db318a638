/*
 * Runs one driving session in Unity. Awake spawns the player's car prefab at a start marker and
 * caches the car's transform and CarBehavior. Each frame, Update reads the car's speed, position,
 * damage and engine values. It adds up distance and driving time, tints the fog and tunes the
 * camera's reverb by depth and reverb areas, feeds the tachometer, drains fuel in Endless mode,
 * and checks end conditions. On an end condition, initiateQuitting is set once and a coroutine
 * plays a death or out-of-fuel effect, waits on allowQuitting, stores the results in gSys/gPlayer
 * and loads the "Loader" scene. Floating messages are built as TextMesh objects, queued, and
 * released one per cooldown.
 */
using UnityEngine;
using System;
using System.Linq;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.SceneManagement;

/// <summary>
/// Start and Update use the Tachometer, the GameMusicControl, the first Camera's AudioReverbFilter
/// and the spawned car directly, so the scene must supply all of them.
/// </summary>
public class GamePlayHandler : MonoBehaviour {

	#region Members
	//==================================================================================
	public GameTypes					GameType;
	//==================================================================================
	public int							RawTimeCovered;					// Zeit seit Spielstart (sec)
	/// <summary>
	/// Counts only frames in which the car goes faster than 30 km/h, floored to whole seconds.
	/// </summary>
	public int							RawTimeDriven;					// Fahrtzeit seit Spielstart (sec)
	/// <summary>
	/// The floored value of the float total distTotal, in metres.
	/// </summary>
	public int							RawDistanceCovered;				// Strecke seit Spielstart (m)
	//==================================================================================
	public MessageProperties			Messages;						// Message System
	//==================================================================================
	public string						LoadOverride = string.Empty;	// Name des zu ladenden Presets (überschreibt eigene Auswahl)
	//==================================================================================
	[HideInInspector]
	public bool							driveOnSidewalk;				// Flag: Spieler befindet sich derzeit auf einem Gehweg
	/// <summary>
	/// Compared each frame with driveOnSidewalk so that messages fire only on a change. It starts
	/// false, so the first sidewalk contact announces that points are off.
	/// </summary>
	private bool						lastOnSidewalkState;			// Letztes Streckenselement auf dem der Spieler sich befand war Gehweg
	//==================================================================================
	[HideInInspector]
	public int							tileId;							// Aktueller Straßentyp
	[HideInInspector]
	public int							lastTileId;						// Letzter Straßentyp
	[HideInInspector]
	public int							tileLanes;						// Aktuelle Anzahl Spuren
	//==================================================================================
	[HideInInspector]
	public int							objDamage;						// Letzter kritischer Schadenswert
	[HideInInspector]
	public int							optDamage;						// Letzter nicht kritischer Schadenswert
	[HideInInspector]
	public bool							lifeOk = true;					// Zustand des Fahrzeugs ist ok
	/// <summary>
	/// Set true by the effect coroutines once their effect has finished; the quit coroutines wait
	/// on it.
	/// </summary>
	private bool						allowQuitting;					// Flag: Spielende nach Effekte Abspielen freigeben
	/// <summary>
	/// Ensures checkOnLevelEnd starts only one quit coroutine, and keeps the pause menu from
	/// opening once quitting has begun.
	/// </summary>
	private bool						initiateQuitting;				// Flag: Spielende nach Effekte Abspielen einleiten
	//==================================================================================
	[HideInInspector]
	public float						pKmh;							// Geschwindigkeit des Spielers
	[HideInInspector]
	public float						distThisFrame;					// Strecke des letzten Frames
	//==================================================================================
	[HideInInspector]
	public Transform					pTrans;							// Transform des Spielers
	[HideInInspector]
	public TileProperties				currentTile;					// Aktuelles Straßenelement
	[HideInInspector]
	public CarBehavior					pGet;							// Fahrzeug Komponente
	//==================================================================================
	private bool						fuelOk = true;					// Status des Benzins ist ok
	/// <summary>
	/// Makes the fuel-low warning play once per session.
	/// </summary>
	private bool						fuelWarned = false;				// Benzin in der Reserve
	/// <summary>
	/// Makes the armor-low warning play once per session.
	/// </summary>
	private bool						lifeWarned = false;				// Fahrzeug ist stark beschädigt
	//==================================================================================
	[HideInInspector]
	public bool							TryFailed;						// Mission fehlgeschlagen-Flag (zu weit weg)
	[HideInInspector]
	public bool							TrySucceed;						// Mission bestanden-Flag
	[HideInInspector]
	public bool							Paused;							// Pausen-Flag
	//==================================================================================
	[HideInInspector]
	public int							resultingPoint;					// Ergebniss für Auswertungsphase
	//==================================================================================
	public float						depthFac;						// Fac der Unterwassersichtweite (1 = voll)
	//==================================================================================
	public Color						FogDefault	= new Color(0.60784f,	0.83137f,	1,			1);
	public Color						FogUnderground=new Color(0.2549f,	0.23921f,	0.18039f,	1);
	/// <summary>
	/// Depth window passed to Range.EvaluateInv; updateFog clamps the depth to 0..6 before passing
	/// it in.
	/// </summary>
	public Range						FogDepthTrans=new Range(){Min=1.0f,	Max=6.0f};
	//==================================================================================
	public float						revTranslate;					// Reverb: Uebersetzung Raum -> Reverb
	public float						revFac;							// Reverb: Faktor Unterwasser,Tunnel,...
	//==================================================================================
	public List<ReverbArea>				RevAreas = new List<ReverbArea>();	// Liste der Areale mit Reverb
	//==================================================================================
	private float						distTotal;						// Strecke insgesamt 
	/// <summary>
	/// Time.time at Start, so all session times are measured from that moment.
	/// </summary>
	private float						timeOffset;						// Zeitpunkt des Funktionsaufrufs
	/// <summary>
	/// The previous frame's session-relative time, used to get the per-frame delta for timeDriven.
	/// </summary>
	private float						timeLast;						// Zeitunterschied zum letzten Frame
	private float						timeDriven;						// Fahrzeit insgesamt
	//==================================================================================
	private float						fuelTotal;						// Benzin zu beginn
	private float						fuelCurrent;					// Aktuelles Benzin
	//==================================================================================
	private float						fuelIdleConsume;				// verbrauchtes Benzin pro Zeit
	/// <summary>
	/// Added up in 0.1 s samples; unlike the idle part, it never resets.
	/// </summary>
	private float						fuelActiveConsume;				// verbrauchtes Benzin zusätzlich pro Zeit
	/// <summary>
	/// The Time.time of the last active-consumption sample; it starts at 0, so the first call
	/// samples at once.
	/// </summary>
	private float						fuelConsumeTrigger;				// Auslöser Benzinverbrauch
	private float						fuelTOff;						// Zeitpunkt des Aufrufs
	//==================================================================================
	private Vector3						lastPos;						// Position des letzten Frames
	/// <summary>
	/// Fallback spawn pose, used when the scene has no "_startPos" object.
	/// </summary>
	private Vector3						startPoint	= new Vector3(9.52f,1.9f,52.69f);
	private Quaternion					startRot	= Quaternion.identity;
	//==================================================================================
	private Tachometer					Tacho;							// Tachometer des Spielers
	private GameMusicControl			gmc;							// Verweis Spielmusik Script
	//==================================================================================
	private AudioReverbFilter			revb;							// AudioReverbFilter
	//==================================================================================
	#endregion
	#region Awake, Start, Update
	//==================================================================================
	private void	Awake () {

		Instantiate(Resources.Load("UI/Global/fadeInFx"));
		Resources.UnloadUnusedAssets();
		//----------------------------------------------
		var refSpot = GameObject.Find("_startPos") ? GameObject.Find("_startPos").transform : null;
		// The prefab path uses LoadOverride when it isn't empty, otherwise the registered loading
		// name of the player's current car. A failed lookup or a null prefab makes this throw, and
		// the catch handles it.
		try {
			Instantiate(
			Resources.Load<GameObject>("Player/" + (LoadOverride.Length > 0 ? LoadOverride : gCarReg.CarsByName[gPlayer.Current.Car].loadingName)),
			refSpot ? refSpot.position : startPoint,
			refSpot ? refSpot.rotation : startRot);
		} catch {
			Debug.LogWarning("[GamePlayHandler]: <ArgumentExeption> catched! Unable to load '"+(LoadOverride.Length > 0 ? LoadOverride : gPlayer.Current.Car.ToString())+"'.");
			// Sends the player back to the main menu through the Loader scene and returns before
			// pTrans is set.
			gSys.LoadInfo.Scene = "Menu_Main";
			SceneManager.LoadScene("Loader");
			return;
		}
		//----------------------------------------------
		GameObject.FindGameObjectWithTag("Player").name = "Player";
		pTrans = GameObject.FindGameObjectWithTag("Player").transform.Find("Car");
		pGet = pTrans.GetComponent<CarBehavior>();
		//----------------------------------------------
		if (GameType == GameTypes.Endless)
			gPlayer.Statistics.TotalTries += 1;
		//----------------------------------------------
	}
	//==================================================================================
	private void	Start () {

		// The quit paths set the volume to 0 and the effects change timeScale before a scene
		// change, so both are reset when a session starts.
		AudioListener.volume = 1;
		Time.timeScale = 1;

		RenderSettings.fogStartDistance = 50;
		RenderSettings.fogEndDistance = 245;

		if (gSys.Info.ShowAds == true) {
			InterstitialManager.Prepare("ca-app-pub-0000000000000000/0000000000", null);
			InterstitialManager.LoadAd();
		}

		// Baselines for updateDefaults and fuelConsumption. Fuel starts at the car's FuelPool and
		// only goes down from there.
		lastPos = pTrans.position;
		timeOffset = fuelTOff = Time.time;
		timeLast = Time.time - timeOffset;
		fuelTotal = fuelCurrent = pGet.FuelPool;

		gmc = FindObjectOfType<GameMusicControl>();
		Tacho = FindObjectOfType<Tachometer>();

		// The reverb filter comes from the first Camera found.
		revb = FindObjectOfType<Camera>().GetComponent<AudioReverbFilter>();
	}
	//==================================================================================
	private void	Update () {

		// Order matters. updateDefaults refreshes pKmh and distTotal for the later steps,
		// updateFog sets depthFac before updateReverb reads it, and durability updates lifeOk
		// before checkOnLevelEnd tests it.
		updateDefaults();
		updateFog();
		updateReverb();
		updateTacho();

		durability();

		if (GameType == GameTypes.Endless)
			fuelConsumption();

		checkOnSidewalk();

		checkOnLevelEnd();

		throwMessageManager();

		// Opens the pause menu matching the mode, once. Paused isn't cleared here, and Racing
		// ignores Escape.
		if (Input.GetKeyUp(KeyCode.Escape) == true) {
			switch (GameType) {
			case GameTypes.Endless:
				if (!Paused && !initiateQuitting) {
					Paused = true;
					Instantiate(Resources.Load("UI/Pause/PauseEndless"));
				}
				break;

			case GameTypes.EndlessFree:
				if (!Paused && !initiateQuitting) {
					Paused = true;
					Instantiate(Resources.Load("UI/Pause/PauseEndless"));
				}
				break;

			case GameTypes.Mission:
				if (!Paused && !initiateQuitting) {
					Paused = true;
					Instantiate(Resources.Load("UI/Pause/PauseMission"));
				}
				break;

			case GameTypes.Racing:
				break;
			}
		}
	}
	#endregion
	#region Standard Game Mechanics: Updating, Invokers...
	//==================================================================================
	private void	updateDefaults () {

		pKmh = pGet.kmh;
		// Chained assignment: the distance moved this frame is stored in distThisFrame and added
		// to distTotal. For example, 0.4 m per frame over 100 frames adds 40 m.
		distTotal +=
		distThisFrame = Vector3.Distance(lastPos, pTrans.position);
		lastPos = pTrans.position;
		RawDistanceCovered = Mathf.FloorToInt(distTotal);

		float timeNow = Time.time - timeOffset;
		// Adds the frame delta only above 30 km/h. At 45 km/h with a 0.02 s frame, timeDriven
		// grows by 0.02; at 25 km/h it doesn't grow.
		timeDriven += pKmh > 30 ? timeNow - timeLast : 0;
		timeLast = timeNow;
		RawTimeCovered = Mathf.FloorToInt(timeNow);
		RawTimeDriven = Mathf.FloorToInt(timeDriven);
	}
	//==================================================================================
	private void	updateFog () {
		
		// Depth is -y clamped to 0..6, so y = -3 gives 3 and any height above 0 gives 0.
		// Color.Lerp clamps depthFac to 0..1, so the fog colour stays between the two presets.
		depthFac = FogDepthTrans.EvaluateInv( Mathf.Clamp( pTrans.position.y * -1, 0, 6 ) );
		RenderSettings.fogColor = Color.Lerp(FogDefault, FogUnderground, depthFac);
	}
	//==================================================================================
	private void	updateReverb () {
		
		revFac = reverbOverrideFactor();

		// Hysteresis: the filter turns off at 0 or below and on above 0.1; between those values it
		// keeps its current state.
		if ((revFac <= 0) && (revb.enabled))
			revb.enabled = false;
		else if ((revFac > 0.1f) && (!revb.enabled))
			revb.enabled = true;

		// Maps the factor linearly onto the filter settings. For example, revTranslate = 0.5 gives
		// room = -5500 and decayTime = 1.905.
		if (revFac != revTranslate) {
			
			revTranslate = revFac;
			revb.roomHF		= revb.room	= Mathf.Lerp(-10000, -1000, revTranslate);
			revb.decayTime	= Mathf.Lerp(1, 2.81f, revTranslate);
			revb.decayHFRatio=Mathf.Lerp(1, 0.14f, revTranslate);
			revb.reflectionsLevel=Mathf.Lerp(-2602, 429, revTranslate);
			revb.reverbLevel =Mathf.Lerp(200, 1023, revTranslate);
			revb.reverbDelay=Mathf.Lerp(0.011f, 0.021f, revTranslate);
			revb.diffusion	= Mathf.Lerp(0, 80, revTranslate);
			revb.density	= Mathf.Lerp(0, 60, revTranslate);

		}
	}
	//==================================================================================
	private float	reverbOverrideFactor () {

		// The larger of depthFac and the strongest area factor. An empty list gives 0, because Max
		// would throw on an empty sequence.
		return Mathf.Max(depthFac, RevAreas.Count > 0 ? RevAreas.Max(a => a.fac) : 0);
	}
	//==================================================================================
	public void cleanUpAreas() {

		// Replaces the list with a new one holding only non-null entries, so anyone holding the
		// old list reference won't see the change.
		RevAreas = new List<ReverbArea>(RevAreas.Where(item => item != null));
	}
	//==================================================================================
	private void	updateTacho () {

		Tacho.SetSpeed(pGet.kmh);
		// Converts metres to kilometres for display.
		Tacho.SetDistance(distTotal * 0.001f);
		Tacho.SetLife(pGet.LifePool);
		Tacho.SetFuel(fuelCurrent);
	}
	//==================================================================================
	private void	durability () {
		
		// Applies each hit once, then clears incomingDamage. Hits of 60 or more play an extra
		// sound on top of the damage popup.
		if (pGet.incomingDamage > 0) { 

			optDamage = objDamage = pGet.incomingDamage;
			pGet.LifePool-= pGet.incomingDamage;

			throwOutDamage(pGet.incomingDamage);

			if (pGet.incomingDamage >= 60)
				gmc.PlaySound(12);

			pGet.incomingDamage = 0;
		}

		// Warns once when the armor drops to 10 or below.
		if ((!lifeWarned) && (pGet.LifePool <= 10)) {

			gmc.PlaySound(11);
			throwOutMessage(gSys.Info.SysLang == "German" ? "Panzerung gering!" : "Armor low!", false, false);
			lifeWarned = true;
		}

		// Clamps the armor at 0. lifeOk turns false exactly at 0, which checkOnLevelEnd reads as
		// death.
		pGet.LifePool = Mathf.Max(pGet.LifePool, 0);
		lifeOk = pGet.LifePool > 0;
	}
	//==================================================================================
	private void	fuelConsumption () {

		// Idle use is 0.0033 per second since Start. For example, after 300 s it is 0.99.
		fuelIdleConsume = (((Time.time - fuelTOff) * 0.0033f));

		// Samples at most every 0.1 s, so the active drain doesn't depend on the frame rate. With
		// rpmConverted = 1, torqueConverted = 1 and 100 km/h, each sample adds (0.45 + 0.55 + 0.4)
		// × 0.012 = 0.0168.
		if ((Time.time - fuelConsumeTrigger) > 0.1f) {

			fuelConsumeTrigger = Time.time;

			fuelActiveConsume += 
			(
			(pGet.rpmConverted * 0.45f) +
			(pGet.torqueConverted * 0.55f) + Mathf.Max((pGet.kmh - 60) * 0.01f, 0)
			)
			* 0.012f;
		}
			
		// Never below 0. fuelOk turns false when this reaches 0.
		fuelCurrent = Mathf.Max(fuelTotal - fuelIdleConsume - fuelActiveConsume , 0);

		// Warns once when less than 1 unit of fuel is left.
		if ((!fuelWarned) && (fuelCurrent < 1)) {

			gmc.PlaySound(11);
			throwOutMessage(gSys.Info.SysLang == "German" ? "Benzin knapp!" : "Fuel low!", false, false);
			fuelWarned = true;
		}

		fuelOk = fuelCurrent > 0;
	}
	//==================================================================================
	private void	checkOnSidewalk () { 

		if (lifeOk == true) {

			RaycastHit hit;

			// Casts a ray straight down from 0.5 units above the car, up to 10 units; a hit on a
			// "Sidewalk"-tagged collider marks the car as on the sidewalk.
			if (Physics.Raycast(pTrans.position + (Vector3.up * 0.5f), -Vector3.up, out hit, 10f ))
				driveOnSidewalk = hit.collider && hit.collider.tag == "Sidewalk";
			else
				driveOnSidewalk = false;

			// Acts only on transitions. The points message shows only in the two endless modes,
			// but the state is tracked in every mode.
			if (lastOnSidewalkState != driveOnSidewalk) {

				if (driveOnSidewalk) {
					if (GameType == GameTypes.Endless || GameType == GameTypes.EndlessFree)
						throwOutMessage(gSys.Info.SysLang == "German" ? "Punkte AUS" : "Earn points OFF", false, false);
				} else {
					if (GameType == GameTypes.Endless || GameType == GameTypes.EndlessFree)
						throwOutMessage(gSys.Info.SysLang == "German" ? "Punkte AN" : "Earn points ON", true, false);
				}

				lastOnSidewalkState = driveOnSidewalk;
			}

		} else {
			
			// While the car is dead it is never on the sidewalk; lastOnSidewalkState is left
			// unchanged.
			driveOnSidewalk = false;
		}
	}
	//==================================================================================
	private void	checkOnLevelEnd () {

		// Racing has no end check here.
		switch (GameType) {
		case GameTypes.Endless:

			if (!lifeOk || !fuelOk) {

				if (!initiateQuitting) {

					initiateQuitting = true;
					StartCoroutine(quitGameEndless());
				}
			}
			break;

		case GameTypes.EndlessFree:

			if (!lifeOk || !fuelOk) {

				if (!initiateQuitting) {

					initiateQuitting = true;
					StartCoroutine(quitGameEndless());
				}
			}
			break;

		case GameTypes.Mission:

			if (!initiateQuitting) {

				// TrySucceed picks the success path even when life or fuel also failed in the same
				// frame.
				if (TryFailed || TrySucceed || !lifeOk || !fuelOk) {

					initiateQuitting = true;
					if (TrySucceed)
						StartCoroutine(quitGameMissionSuccess());
					else
						StartCoroutine(quitGameMissionFail());
				}
			}
			break;
		}
	}
	#endregion
	#region Level-Ending stuffs
	//==================================================================================
	private IEnumerator	quitGameEndless () {

		if (!lifeOk)
			StartCoroutine(quitByKilledFx());
		else if (!fuelOk)
			StartCoroutine(quitByFuelFx());
		else
			allowQuitting = true;

		// The effect coroutines set allowQuitting to false before their first yield, and
		// StartCoroutine runs them up to that point straight away, so this loop waits for their
		// end.
		while (!allowQuitting)
			yield return new WaitForEndOfFrame();

		// Scaled wait. After the kill effect leaves timeScale at 0.2, this second lasts about 5
		// real seconds.
		yield return new WaitForSeconds(1f);

		if (gSys.Info.ShowAds)
			InterstitialManager.OpenInterstitial();

		// Points, driving time rounded up, and distance are stored encrypted for the endless score
		// scene.
		gSys.Cached.Points = gEncrypt.EncryptINT(resultingPoint);
		gSys.Cached.Time = gEncrypt.EncryptINT(Mathf.CeilToInt(timeDriven));
		gSys.Cached.Distance = gEncrypt.EncryptINT(Mathf.CeilToInt(RawDistanceCovered));
		gSys.Cached.EndlessFR = GameType == GameTypes.EndlessFree;
		Time.timeScale = 1;
		AudioListener.volume = 0;

		gSys.LoadInfo.Caption = gSys.Info.SysLang == "German" ? "PUNKTE AUSWERTEN" : "COUNTING SCORE";
		gSys.LoadInfo.Picture = 5;
		gSys.LoadInfo.Scene = "Menu_Count_Endless";
		SceneManager.LoadScene("Loader");
	}
	//==================================================================================
	public void			quitGameEndlessImmediate () {
		
		if (gSys.Info.ShowAds)
			InterstitialManager.OpenInterstitial();

		gSys.Cached.Points = gEncrypt.EncryptINT(resultingPoint);
		gSys.Cached.Time = gEncrypt.EncryptINT(Mathf.CeilToInt(timeDriven));
		gSys.Cached.Distance = gEncrypt.EncryptINT(Mathf.CeilToInt(RawDistanceCovered));
		gSys.Cached.EndlessFR = GameType == GameTypes.EndlessFree;
		Time.timeScale = 1;
		AudioListener.volume = 0;

		gSys.LoadInfo.Caption = gSys.Info.SysLang == "German" ? "PUNKTE ZÄHLEN" : "COUNTING POINTS";
		gSys.LoadInfo.Picture = 5;
		gSys.LoadInfo.Scene = "Menu_Count_Endless";
		SceneManager.LoadScene("Loader");
	}
	//==================================================================================
	private IEnumerator	quitGameMissionSuccess () {

		// Eases timeScale from 1 down to 0.3. lerp grows by scaled deltaTime × 0.5, so it needs 2
		// scaled seconds and takes longer in real time as the game slows.
		float lerp = 0;
		while (lerp < 1) {

			lerp += Time.deltaTime * 0.5f;
			Time.timeScale = Mathf.Lerp(1, 0.3f, lerp);
			yield return new WaitForEndOfFrame();
		}

		Time.timeScale = 0.3f;
		// 0.1 scaled seconds at a timeScale of 0.3, about 0.33 s of real time.
		yield return new WaitForSeconds(0.1f);

		if (gSys.Info.ShowAds)
			InterstitialManager.OpenInterstitial();

		Time.timeScale = 1;
		AudioListener.volume = 0;

		// Only mission endings add to the lifetime distance and time statistics.
		gPlayer.Statistics.TotalDistanceDriven += RawDistanceCovered;
		gPlayer.Statistics.TotalTimeDriven += Mathf.CeilToInt(timeDriven);

		gSys.LoadInfo.Scene = "Menu_Count_Missions";
		gSys.LoadInfo.Caption = gSys.Info.SysLang == "German" ? "MISSION ERFOLGREICH" : "MISSION COMPLETE";
		gSys.LoadInfo.Picture = 5;
		SceneManager.LoadScene("Loader");
	}
	//==================================================================================
	private IEnumerator	quitGameMissionFail () {

		// True when the mission failed with the car still intact and fuelled. The car is then
		// stopped through outaFuel, sound 0 plays, and the wait is 3 s instead of 1.
		var byCondition = false;

		if (!lifeOk)
			StartCoroutine(quitByKilledFx());
		else if (!fuelOk) {

			StartCoroutine(quitByFuelFx());

		} else {
			
			allowQuitting = true;
			gmc.PlaySound(0);
			pGet.outaFuel = byCondition = true;
		}

		while (!allowQuitting)
			yield return new WaitForEndOfFrame();

		if (byCondition)
			yield return new WaitForSeconds(3f);
		else
			yield return new WaitForSeconds(1f);

		if (gSys.Info.ShowAds)
			InterstitialManager.OpenInterstitial();

		Time.timeScale = 1;
		AudioListener.volume = 0;

		gPlayer.Statistics.TotalDistanceDriven += RawDistanceCovered;
		gPlayer.Statistics.TotalTimeDriven += Mathf.CeilToInt(timeDriven);

		// No scene is loaded on failure; a fail menu is shown instead and the game is marked
		// paused.
		Paused = true;
		Instantiate(Resources.Load("UI/Pause/PauseMissionFail"));
	}
	//==================================================================================
	private IEnumerator	quitByKilledFx () {
		
		// Cleared before the first yield so that the caller's wait loop holds.
		allowQuitting = false;
		pGet.died = true;
		gmc.dampVolumeNow(3f);

		var cam		= FindObjectOfType<CameraController>();
		var env		= FindObjectOfType<Environment>();

		env.reference= cam.transform;
		// Puts a static camera within ±1.5 of the car: at height -4 if the car is below -3,
		// otherwise at 6.
		cam.switchToStatic(
			new Vector3(pTrans.position.x + UnityEngine.Random.Range(-1.5f, 1.5f), pTrans.position.y < -3 ? -4f : 6f,
			pTrans.position.z + UnityEngine.Random.Range(-1.5f, 1.5f)),
			Vector3.zero, true, 10);

		var		go = Instantiate(Resources.Load("Effects/killFx"), pTrans.position + Vector3.up, pTrans.rotation) as GameObject;
		go.transform.parent = pTrans;

		// Eases timeScale from 1 to 0.2 over one unscaled second. It uses unscaledTime so the
		// slowdown doesn't stretch its own timer, and Lerp clamps the result at 0.2.
		float t = 0;
		float tOffset = Time.unscaledTime;
		while (t <= 1) {
			
			t = Time.unscaledTime - tOffset;
			Time.timeScale = Mathf.Lerp(1f, 0.2f, t);
			yield return new WaitForEndOfFrame();
		}

		allowQuitting = true;
	}
	//==================================================================================
	private IEnumerator	quitByFuelFx () {
		
		allowQuitting = false;
		gmc.dampVolumeNow(3f);

		gmc.PlaySound(10);
		throwOutMessage(gSys.Info.SysLang == "German" ? "Benzin leer!" : "Fuel empty!", false, false);
		pGet.outaFuel = true;

		// Waits until the car drops to 10 km/h or less, or is destroyed.
		while (pKmh > 10 && lifeOk)
			yield return new WaitForEndOfFrame();

		allowQuitting = true;
	}
	#endregion
	#region Result throwout/animation instatiating functions referenced from others
	//==================================================================================
	private void	throwOutDamage (int Value) {

		// Damage popups are shown at pGet.damagePoint, parented to the car, and thrown at once
		// rather than queued.
		GameObject dmgMsg = new GameObject("dmgMsg");

		dmgMsg.transform.position = pGet.damagePoint;
		dmgMsg.transform.localScale = new Vector3(-1,1,1);
		dmgMsg.AddComponent<MeshRenderer>();
		dmgMsg.GetComponent<Renderer>().material = Messages.Font.material;
		dmgMsg.AddComponent<TextMesh>();
		dmgMsg.AddComponent<Animation>();
		dmgMsg.GetComponent<Animation>().playAutomatically = false;
		dmgMsg.GetComponent<Animation>().AddClip(Messages.AnimDamage, Messages.AnimDamage.name);
		dmgMsg.GetComponent<Animation>().clip = Messages.AnimDamage;

		TextMesh dmgTxt = dmgMsg.GetComponent<TextMesh>();

		dmgTxt.characterSize = 0.15f;
		dmgTxt.anchor = TextAnchor.MiddleCenter;
		dmgTxt.alignment = TextAlignment.Center;
		dmgTxt.color = new Color(1,0,0.15f);
		dmgTxt.font = Messages.Font;

		dmgTxt.text = ("-" + Value.ToString() + (gSys.Info.SysLang == "German" ? " Schaden" : " Durability" ));
		dmgTxt.transform.parent = pTrans;

		ThrowMessage tMsg = dmgMsg.AddComponent<ThrowMessage>();
		tMsg.throwNow(false);
		gmc.PlaySound(2);
	}
	//==================================================================================
	public void		throwOutMessage (string msg, bool bonus, bool critical) {
		
		// Regular and critical messages start with their renderer off and are added to a queue;
		// throwMessageManager calls throwNow on them later.
		GameObject sideMsg = new GameObject("msg");
		
		sideMsg.transform.position = pTrans.position;
		sideMsg.transform.localScale = new Vector3(-1,1,1);
		sideMsg.AddComponent<MeshRenderer>();
		sideMsg.GetComponent<Renderer>().material = Messages.Font.material;
		sideMsg.GetComponent<Renderer>().enabled = false;
		sideMsg.AddComponent<TextMesh>() ;
		sideMsg.AddComponent<Animation>();
		sideMsg.GetComponent<Animation>().playAutomatically = false;

		if (critical) {
			sideMsg.GetComponent<Animation>().AddClip(Messages.AnimCritical, Messages.AnimCritical.name);
			sideMsg.GetComponent<Animation>().clip = Messages.AnimCritical;
		} else {
			sideMsg.GetComponent<Animation>().AddClip(Messages.AnimRegular, Messages.AnimRegular.name);
			sideMsg.GetComponent<Animation>().clip = Messages.AnimRegular;
		}

		TextMesh txtMsg = sideMsg.GetComponent<TextMesh>();
		
		txtMsg.characterSize = 0.1f;
		txtMsg.anchor = TextAnchor.MiddleCenter;
		txtMsg.alignment = TextAlignment.Center;
		txtMsg.color = bonus ? Color.green : new Color(1,0,0.15f);
		txtMsg.font = Messages.Font;
		// Critical messages get " Critical" added to the text.
		txtMsg.text = (msg + (critical ? " Critical" : string.Empty));
		txtMsg.transform.parent = pTrans;
		
		ThrowMessage	tMsg = sideMsg.AddComponent<ThrowMessage>();

		if (critical)
			Messages.criticalQueue.Add(tMsg);
		else
			Messages.regularQueue.Add(tMsg);
	}
	//==================================================================================
	private void		throwMessageManager () {
		
		// At most one regular and one critical message leave their queues per frame, oldest first,
		// each gated by its cooldown flag.
		if ((Messages.regularQueue.Count > 0) && Messages.canPostRegular) {

			Messages.regularQueue[0].throwNow(false);
			Messages.regularQueue.RemoveAt(0);
			gmc.PlaySound(2);

			StartCoroutine(messageRgCooldown());
		}
		
		if ((Messages.criticalQueue.Count > 0) && Messages.canPostCritical) {
			
			Messages.criticalQueue[0].throwNow(true);
			Messages.criticalQueue.RemoveAt(0);
			gmc.PlaySound(2);

			StartCoroutine(messageCcCooldown());
		}
	}
	//==================================================================================
	private IEnumerator	messageRgCooldown () {
		
		// Blocks the next regular message for 0.3 s of scaled time.
		Messages.canPostRegular = false;
		yield return new WaitForSeconds(0.3f);
		Messages.canPostRegular = true;
	}
	//==================================================================================
	private IEnumerator	messageCcCooldown () {
		
		// Critical messages wait 0.6 s of scaled time, twice the regular gap.
		Messages.canPostCritical = false;
		yield return new WaitForSeconds(0.6f);
		Messages.canPostCritical = true;
	}
	#endregion
	#region Structs/ Enums
	//==================================================================================
	public enum GameTypes {

		/// <summary>
		/// Only Endless drains fuel and counts tries; EndlessFree shares its pause and end
		/// handling.
		/// </summary>
		Endless,
		Mission,
		/// <summary>
		/// Has no pause or end handling in this class.
		/// </summary>
		Racing,
		EndlessFree,
	}
	//==================================================================================
	[Serializable]
	public class MessageProperties {
		
		/// <summary>
		/// Its material is given to every message renderer.
		/// </summary>
		public Font				Font;
		
		public AnimationClip	AnimDamage;
		public AnimationClip	AnimRegular;
		public AnimationClip	AnimCritical;
		
		/// <summary>
		/// Waiting regular messages; throwMessageManager takes them from index 0.
		/// </summary>
		[HideInInspector]
		public List<ThrowMessage> regularQueue;
		/// <summary>
		/// Waiting critical messages, released on their own cooldown.
		/// </summary>
		[HideInInspector]
		public List<ThrowMessage> criticalQueue;

		/// <summary>
		/// Cleared by messageRgCooldown for 0.3 s after each regular message is released.
		/// </summary>
		[HideInInspector]
		public bool canPostRegular = true;
		/// <summary>
		/// Cleared by messageCcCooldown for 0.6 s after each critical message is released.
		/// </summary>
		[HideInInspector]
		public bool canPostCritical = true;
	}
	#endregion
}
