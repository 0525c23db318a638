/*
 * Runs the garage screen. Start fills per-category indices, and Update reacts to clicks by moving
 * through the cars of the selected category, switching categories, buying a car with credits or
 * in-app billing, and seating the player. Any change sets refreshCar. The next Update outside
 * presentation mode and dialogs then calls LoadCar, which spawns the prefab on the rotating
 * platform and starts UpdateMaterials to stream its textures. isLoading blocks click handling
 * until that coroutine ends, and dialogActive sends Update into handleDialogRespond instead of the
 * normal input path.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class GarageController : MonoBehaviour {
	
	
	// PUBLIC REFERENCES *****************************************************************
	
/* Preparings */	public Transform 	Platform;
/* Preparings */	public Transform 	CamTarget;
/* Preparings */	public GameObject 	LoadingIndicator;

/* Shading */		public Material 	MatBody;
/* Shading */		public Material 	MatWheel;
/* Shading */		public Material 	MatLight;
/* Shading */		public Material 	MatShadow;
/* Shading */		public Cubemap 		HighGloss;
/* Shading */		public Cubemap 		Gloss;
/* Shading */		public Cubemap 		Matte;

/* Currency */		public GUIText 		MoneyField;
/* Currency */		public GUIText 		SeatField;
/* IAB-Price */		public GUIText 		IabInfoText;

/* Buttons */		public GUITexture 	ButtonFwd;
/* Buttons */		public GUITexture 	ButtonRvs;
/* Buttons */		public GUITexture 	ButtonMenu;
/* Buttons */		public GUITexture 	ButtonBrowser;

/* Buttons */		public GUITexture 	ButtonBuyCredits;
/* Buttons */		public GUITexture 	ButtonBuyIab;
/* Buttons */		public UiSwitchButton ButtonSeat;
/* Camera */		public UiSwitchButton ButtonView;

/* Categories */	public UiSwitchButton CatCommon;
/* Categories */	public UiSwitchButton CatMuscle;
/* Categories */	public UiSwitchButton CatWide;
/* Categories */	public UiSwitchButton CatSport;
/* Categories */	public UiSwitchButton CatLuxus;
/* Categories */	public UiSwitchButton CatCargo;
	
/* Info field */	public GarageInfoField InfoField;
	
/* Show/hide */		public UiShwubble[] ButtonHidePresentation;
/* Show/hide */		public UiSwitchButton[] SwitchHidePresention;

	// LIGHT-LEAK EFFECT -----------------------------------------------------------------

	[System.Serializable]
	public class LightLeakData {
		public Material Mat;
		/// <summary>
		/// The light-leak tint drifts between random brightness targets picked inside this range,
		/// and Speed scales how fast each drift progresses per second.
		/// </summary>
		public Range 	Transition = new Range(){Min = 0.03f, Max = 0.12f};
		public float 	Speed = 0.1f;
		/// <summary>
		/// offset is the Time.time when the current drift began, and last is the value it started
		/// from; doFx lerps from last toward target.
		/// </summary>
		[HideInInspector] public float offset;
		[HideInInspector] public float current = 0.06f;
		[HideInInspector] public float target = 0.12f;
		[HideInInspector] public float last = 0.06f;
	}
	public LightLeakData LightLeak;
	/*------------------------------------------------------------------------------------*/
	
	
	// PRIVATE ***************************************************************************
	
	private int[] 		ccIndex = new int[6];
	/// <summary>
	/// ccLength stores the last valid index of each category in the order Common, Muscle, Wide,
	/// Sport, Luxury, Cargo, matching selectedCatIndex. ccIndex above keeps each category's current
	/// position, so returning to a category shows the car last viewed there.
	/// </summary>
	private int[] 		ccLength = new int[6];
	/// <summary>
	/// When set, the next eligible Update calls LoadCar and clears it again, so several requests in
	/// one frame cause a single load.
	/// </summary>
	private bool 		refreshCar;
	private int 		selectedCatIndex;
	private bool 		shownCarIsOwned;
	/// <summary>
	/// Buying is offered only when the car before the shown one in its category is owned; the first
	/// car of a category counts as owned here.
	/// </summary>
	private bool 		previousOwned;
	/// <summary>
	/// Counts car loads; once it exceeds six, UpdateMaterials unloads unused assets and resets it
	/// to zero.
	/// </summary>
	private int 		unloadThreshold;
	private int 		purchasePrice;
	
	/// <summary>
	/// The money display eases currentMoney toward targetMoney, and moneyCountOffset is the
	/// Time.time at which the current count began.
	/// </summary>
	private int 		targetMoney;
	private int 		currentMoney;
	private float 		moneyCountOffset;
	
	private bool 		presentationMode;
	private bool 		dialogActive;
	private bool 		refreshInteractions;
	/// <summary>
	/// True from LoadCar until the frame after UpdateMaterials finishes, and clicks are ignored
	/// while it is set.
	/// </summary>
	private bool 		isLoading;
	private bool 		processReceipt;
	
	/// <summary>
	/// The registry's loading name of the shown car, used as the resource path and compared with
	/// the player's seated car to sync the seat button.
	/// </summary>
	private string 		loadCarName;
	private string 		showCarName;
	private string 		showCarPrice;
	private string 		showCarFuel;
	private string 		showCarLife;
	private string 		showOwned;
	
	/// <summary>
	/// This object's transform, which is turned to face CamTarget every frame.
	/// </summary>
	private Transform 	my;
	private GameObject 	loadedCar;
	private CarCategory curCat;
	private GarageCar 	loadedGarageCar;
	
	/// <summary>
	/// Click manager on the same object; its Clicked flag and releasePixel drive every hit test in
	/// Update.
	/// </summary>
	private UiClickManager cm;
	/// <summary>
	/// The category switch that is currently on; switchState turns it off when another one is
	/// chosen.
	/// </summary>
	private UiSwitchButton lastSwitch;

	private UiShwubble  buyButtonShwubble;
	private UiShwubble  iabButtonShwubble;
	private UniversalDialog dialog;

	// INIT ------------------------------------------------------------------------------
	void Start () {
		my = transform;
		cm = GetComponent<UiClickManager>();
		
		// currentMoney starts at zero, so Update counts the display up to the player's credits.
		targetMoney = gPlayer.Current.Credits;
		lastSwitch = CatCommon;
		buyButtonShwubble = ButtonBuyCredits.GetComponent<UiShwubble>();
		iabButtonShwubble = ButtonBuyIab.GetComponent<UiShwubble>();
		
		// Text Scale
		float textSize = 4.25f;
		// Vertical text offset is 4.25 scaled by screen size, for example 4.25 × 2.15 = 9.1375
		// pixels on HD.
		float scaleFactor = 0f;
		switch(gSys.Info.SizeMode) {
			case ScreenSizes.LD: scaleFactor = 1f; break;
			case ScreenSizes.MD: scaleFactor = 1.6f; break;
			case ScreenSizes.HD: scaleFactor = 2.15f; break;
			default: scaleFactor = 1f; break;
		}
		IabInfoText.pixelOffset = new Vector2(0f,textSize*scaleFactor);
		// Seat info is formatted at 85 percent of the field's font size, for example 17 for a font
		// size of 20.
		SeatField.text = gSys.Info.formattedSeatInfo( Mathf.RoundToInt( SeatField.fontSize*0.85f ) );
		
		// Optimization
		for (int i = 0, j=ccIndex.Length; i < j ; i++)
			ccIndex [i] = 0;

		// Settings
		ccLength [0] = gCarReg.CarsByCategory [CarCategory.Common].Count-1;
		// Each entry is the category's car count minus one, the last valid index, so a category of
		// five cars stores 4.
		ccLength [1] = gCarReg.CarsByCategory [CarCategory.Muscle].Count-1;
		ccLength [2] = gCarReg.CarsByCategory [CarCategory.Wide].Count-1;
		ccLength [3] = gCarReg.CarsByCategory [CarCategory.Sport].Count-1;
		ccLength [4] = gCarReg.CarsByCategory [CarCategory.Luxury].Count-1;
		ccLength [5] = gCarReg.CarsByCategory [CarCategory.Cargo].Count-1;
		
		// Start on Common with refreshCar set, so the first Update loads that category's first
		// car.
		selectedCatIndex 	= 0;
		curCat 				= CarCategory.Common;
		refreshCar 			= true;
	}

	// UPDATE ----------------------------------------------------------------------------
	void Update () {
		if(!presentationMode)
		{
			// Outside presentation mode the platform turns 4 degrees per second on its own;
			// presentationCam takes over rotation when that mode is on.
			Platform.Rotate(Vector3.up, Time.deltaTime*4, Space.World);
			my.LookAt (CamTarget.position);
		}else{ presentationCam(); }
		
		// Lerp is fed its own previous result, so the count eases in: from 0 toward 1000 with 0.25
		// s elapsed it shows 250, and at 0.3 s it shows 250 + 0.3 × 750 = 475. Once a second has
		// passed the clamped factor reaches 1 and the target shows. Thousands separators become
		// dots.
		if( currentMoney != targetMoney )
			MoneyField.text = (currentMoney = Mathf.RoundToInt( Mathf.Lerp(currentMoney,targetMoney, Time.time - moneyCountOffset) )).ToString("N0").Replace(",",".");
		
		// Show/hide garage UI elements -------
		
		if( dialogActive )
			handleDialogRespond();
		else
		{
			// Button: Show
			if(cm.Clicked && ButtonView.StateOff.enabled && ButtonView.StateOff.HitTest(cm.releasePixel))
			{
				// The off state of ButtonView enters presentation mode and hides the garage UI,
				// and the on state below reverses this.
				callSound("button");
				ButtonView.SetState(last_state_On:true);
				blendAll(show:false);
				presentationMode = true;
			}
			
			// Button: Hide
			if(cm.Clicked && ButtonView.StateOn.enabled && ButtonView.StateOn.HitTest(cm.releasePixel))
			{
				callSound("button");
				ButtonView.SetState(last_state_On:false);
				blendAll(show:true);
				presentationMode = false;
			}
		}
		
		
		// Loading, purchase, seat and navigation handling run only outside presentation mode and
		// dialogs, so a pending refreshCar waits until both end.
		if( !presentationMode && !dialogActive )
		{
				// Update garage car and reappear what was blinded out ------------------ 

				if (refreshCar)
				{
					LoadCar( curCat, ccIndex[selectedCatIndex] );
					refreshCar = false;
				}

			// The credit and in-app buy buttons and the price text are enabled under the same
			// condition the click handling below checks.
			ButtonBuyCredits.enabled = ButtonBuyIab.enabled = IabInfoText.enabled = (!shownCarIsOwned && previousOwned);
			
				// Show up --------------------------
				
				if( refreshInteractions )
				{
					// refreshInteractions is set once per LoadCar, so these show and hide
					// animations play once for each loaded car rather than every frame.
					if( !shownCarIsOwned )
					{
						ButtonSeat.HideSmooth(false); 		// Disable seat button
						buyButtonShwubble.shwubbleIn();		// Show buy button
						iabButtonShwubble.shwubbleIn();		// Show buy button
					}
					else {
						ButtonSeat.HideSmooth(true);		// Enable seat button
						buyButtonShwubble.shwubbleOut();	// Hide buy button
						iabButtonShwubble.shwubbleOut();	// Hide buy button
					}
					
					refreshInteractions = false;
				}
				
				// Set car seat ----------------
				
				if(gCarReg.CarsByName[gPlayer.Current.Car].loadingName == loadCarName && !ButtonSeat.IsOn)		ButtonSeat.SetState(last_state_On:true);
				else if(gCarReg.CarsByName[gPlayer.Current.Car].loadingName != loadCarName && ButtonSeat.IsOn)	ButtonSeat.SetState(last_state_On:false);
			
				// User interactions -----------
				if(!isLoading && cm.Clicked)
				{
					// Each scene exit fills gSys.LoadInfo with the target scene, a caption in the
					// system language and a picture index, then loads the Loader scene.
					if( ButtonMenu.HitTest(cm.releasePixel) ) {
						callSound("button");
						
						gSys.LoadInfo.Scene 	= "Menu_Main";
						gSys.LoadInfo.Caption 	= gSys.Info.SysLang == "German" ? "HAUPTMENÜ":"MAIN MENU";
						gSys.LoadInfo.Picture 	= 0;
						Application.LoadLevel("Loader");
					}
					
					if( ButtonBrowser.HitTest(cm.releasePixel) ) {
						callSound("button");
					
						gSys.LoadInfo.Caption 	= gSys.Info.SysLang == "German" ? "MISSIONSMENÜ":"MISSION BROWSER";
						gSys.LoadInfo.Picture 	= 3;
						gSys.LoadInfo.Scene 	= "Menu_Missions";
						Application.LoadLevel("Loader");
					}
				
					if( ButtonRvs.HitTest(cm.releasePixel) ) { 
						callSound("button");
					
						// Stepping back from index 0 wraps to the last index, for example 0 to 4
						// in a category with ccLength 4.
						ccIndex[selectedCatIndex] = (ccIndex[selectedCatIndex]-1>=0) ? ccIndex[selectedCatIndex]-1 : ccLength[selectedCatIndex];
						refreshCar 				  = true;
					}
				
					if( ButtonFwd.HitTest(cm.releasePixel) ) { 
						callSound("button");
					
						// Stepping forward past the last index wraps to 0, for example 4 to 0 when
						// ccLength is 4.
						ccIndex[selectedCatIndex] = (ccIndex[selectedCatIndex]+1<=ccLength[selectedCatIndex]) ? ccIndex[selectedCatIndex]+1 : 0;
						refreshCar 				  = true;
					}

					if (!shownCarIsOwned && previousOwned)
					{

						if (ButtonBuyCredits.HitTest(cm.releasePixel))
						{ 
							callSound ("popup");


							// Opens the purchase dialog; Update then polls it through
							// handleDialogRespond until it closes.
							callDialogPayCredits ();
						}
						

						if (ButtonBuyIab.HitTest (cm.releasePixel))
						{ 
							callSound ("popup");
							// Starts an in-app purchase with the registry's Sku for the shown car
							// and the "boughtVehicle" tag.
							GoogleIAB.Instance ().Purchase (gCarReg.CarsByName [loadedGarageCar.CarsName].Sku,
							                                GoogleIAB.PurchaseType.InApp, "boughtVehicle");
						}
					}
					
					// Seat placement
					if( ButtonSeat.StateOff.enabled && ButtonSeat.StateOff.HitTest(cm.releasePixel) ) {
						callSound("button");
						
						// Seats the player in the shown car and reformats the seat info text at 85
						// percent of the font size.
						gPlayer.SetCarSeat(loadedGarageCar.CarsName);
						SeatField.text = gSys.Info.formattedSeatInfo( Mathf.RoundToInt( SeatField.fontSize*0.85f ) );
					}

					// Category switches
					if( !CatCommon.IsOn && CatCommon.StateOff.HitTest(cm.releasePixel) )
					{
						// Each category switch reacts only while it is off. It sets the index that
						// matches ccLength's order and the enum, requests a load of the car last
						// shown in that category, and moves the on state away from the previous
						// switch.
						callSound("button");
						selectedCatIndex 	= 0;
						curCat 				= CarCategory.Common;
						refreshCar 			= true;
						switchState(CatCommon);
					}
					
					if( !CatMuscle.IsOn && CatMuscle.StateOff.HitTest(cm.releasePixel) )
					{
						callSound("button");
						selectedCatIndex 	= 1;
						curCat 				= CarCategory.Muscle;
						refreshCar 			= true;
						switchState(CatMuscle);
					}
					
					if( !CatWide.IsOn && CatWide.StateOff.HitTest(cm.releasePixel) )
					{
						callSound("button");
						selectedCatIndex 	= 2;
						curCat 				= CarCategory.Wide;
						refreshCar 			= true;
						switchState(CatWide);
					}
					
					if( !CatSport.IsOn && CatSport.StateOff.HitTest(cm.releasePixel) )
					{
						callSound("button");
						selectedCatIndex 	= 3;
						curCat 				= CarCategory.Sport;
						refreshCar 			= true;
						switchState(CatSport);
					}
					
					if( !CatLuxus.IsOn && CatLuxus.StateOff.HitTest(cm.releasePixel) ) 
					{
						callSound("button");
						selectedCatIndex 	= 4;
						curCat 				= CarCategory.Luxury;
						refreshCar 			= true;
						switchState(CatLuxus);
					}
					
					if( !CatCargo.IsOn && CatCargo.StateOff.HitTest(cm.releasePixel) ) 
					{
						callSound("button");
						selectedCatIndex 	= 5;
						curCat 				= CarCategory.Cargo;
						refreshCar 			= true;
						switchState(CatCargo);
					}
				}
			
			// Input
			if(Input.GetKeyDown(KeyCode.Escape))
			{
				// Escape leaves for the main menu like ButtonMenu does, but it is checked even
				// while a car is still loading.
				callSound("button");
				gSys.LoadInfo.Scene 	= "Menu_Main";
				gSys.LoadInfo.Caption 	= gSys.Info.SysLang == "German" ? "HAUPTMENÜ":"MAIN MENU";
				gSys.LoadInfo.Picture 	= 0;
				Application.LoadLevel("Loader");
			}
		}

		// Misc --------
		doFx();
	}
	
		// NESTED METHODS -----------------------
		private void handleDialogRespond() {
			// Polls the dialog's respond value every frame. 1 releases the dialog and ends dialog
			// mode. 6 completes the credit purchase and then sets respond to 1, so the following
			// frame closes the dialog. Any other value leaves the dialog active.
			int r = dialog.respond;

			if(r == 1) // Positive
			{
				callSound("button");
				
				dialog.allowDestroy = true;
				dialog = null;
				
				dialogActive = false;
			}
			
			if(r == 6) // Success
			{
				callSound("button");
				// The purchase subtracts the price, marks the car owned, restarts the money count
				// animation from Time.time, seats the player in the new car and requests a reload.
				// The reload runs once dialogActive is cleared, so the UI then shows the car as
				// owned.
				gPlayer.MoneySub( purchasePrice );
				gPlayer.setCarOwned( loadedGarageCar.CarsName );
				targetMoney = gPlayer.Current.Credits;
				moneyCountOffset = Time.time;
				refreshCar = true;
				gPlayer.SetCarSeat( loadedGarageCar.CarsName );
				SeatField.text = gSys.Info.formattedSeatInfo( Mathf.RoundToInt( SeatField.fontSize*0.85f ) );
				
				dialog.respond = 1;
			}
		}
		
		private void callDialogPayCredits() {
			int pc = gPlayer.Current.Credits;
			
			// If credits cover the price, the normal dialog shows the price; otherwise the invalid
			// preset shows the shortfall. With a price of 5000 and 3200 credits it shows "1.800
			// Credits".
			bool positive = purchasePrice <= pc;
			string preset = positive ? "UI/Dialogs/Credits_Purchase" : "UI/Dialogs/Credits_PurchaseInvalid";
			string carName = gCarReg.CarsByName[ loadedGarageCar.CarsName ].Name.ToUpper();
			
			string[] infos 	= { "'"+carName+"'", (positive?purchasePrice:purchasePrice-pc).ToString("N0").Replace(",",".")+" Credits", string.Empty };
			
			dialog = Instantiate(Resources.Load<UniversalDialog>(preset), new Vector3(0.5f,0.5f,0f), Quaternion.identity);
			dialog.setInfos(infos);
			// From the next Update on, input is routed to handleDialogRespond instead of the
			// garage buttons.
			dialogActive = true;
		}
		
		/// <summary>
		/// Lets other code request a reload of the shown car on the next eligible Update.
		/// </summary>
		public void forceRefresh () {
			refreshCar =  true;
		}
		
		private void blendAll (bool show) {
			// Both ButtonView states blend out before the UI toggles and blend back in afterward,
			// so the view button animates on every switch.
			ButtonView.StateOn.GetComponent<UiShwubble>().shwubbleOut ();
			ButtonView.StateOff.GetComponent<UiShwubble>().shwubbleOut ();
			if(show)
			{
				InfoField.show(true);
				foreach( UiShwubble button in ButtonHidePresentation ) {
					button.shwubbleIn ();
				}
				foreach( UiSwitchButton button in SwitchHidePresention )
				{
					button.HideSmooth(true);
				}
			}else{
				InfoField.show(false);
				foreach( UiShwubble button in ButtonHidePresentation ) {
					button.shwubbleOut ();
				}
				foreach( UiSwitchButton button in SwitchHidePresention )
				{
					button.HideSmooth(false);
				}
			}
			ButtonView.StateOn.GetComponent<UiShwubble>().shwubbleIn ();
			ButtonView.StateOff.GetComponent<UiShwubble>().shwubbleIn ();

			// Car seat special
			if( show && shownCarIsOwned )
				ButtonSeat.HideSmooth(true);
			else if( !show && shownCarIsOwned )
				ButtonSeat.HideSmooth(false);
		}

		private void switchState(UiSwitchButton element) {
			element.SetState(last_state_On:true);
			// lastSwitch is tested before use, so the first call works even without a previous
			// switch.
			if(lastSwitch)
				lastSwitch.SetState(last_state_On:false);
			lastSwitch = element;
		}
		
		private void LoadCar (CarCategory Category, int Index) {
			
			// Blocks click handling until UpdateMaterials finishes with this car.
			isLoading = true;
				
			loadCarName = gCarReg.CarsByName[ gCarReg.CarsByCategory[Category][Index] ].loadingName;
			
			Destroy(loadedCar); // Destroy as soon as possible, to get some performance freedom at the beginning
			// Clearing the shared materials' textures keeps the previous car's maps off the new
			// model until its own textures have loaded.
			MatLight.mainTexture 	= 
			MatShadow.mainTexture 	= 
			MatWheel.mainTexture 	= 
			MatBody.mainTexture 	= null;
			
			GameObject car = Instantiate( Resources.Load<GameObject>("PlayerMenu/"+loadCarName), Vector3.zero, Quaternion.identity );
			
			car.transform.parent 			= Platform;
			car.transform.localPosition 	= Vector3.zero;
			car.transform.localRotation 	= Quaternion.identity;
			car.name 						= loadCarName;
			
			loadedCar 						= car;
			
			// Resetting the platform makes every newly loaded car start from the same orientation.
			Platform.rotation				= Quaternion.identity;
			
			// Optimize
			unloadThreshold++;
			
			// The spawned prefab is expected to carry a GarageCar, which supplies the car's name,
			// shading type and meshes.
			loadedGarageCar 				= car.GetComponent<GarageCar>();
			
			purchasePrice = gCarReg.CarsByName[ gCarReg.CarsByCategory[Category][Index] ].PurchasePrice;
			IabInfoText.text = gCarReg.CarsByName[ gCarReg.CarsByCategory[Category][Index] ].FormattedPrice;
			// An empty formatted price falls back to a generic in-app label in the system
			// language.
			if (string.IsNullOrEmpty(IabInfoText.text))
			{
				IabInfoText.text = gSys.Info.SysLang == "German" ? "In-App Kauf" : "In-App Billing";
			}

			shownCarIsOwned 				= gPlayer.IsCarOwned( loadedGarageCar.CarsName );
			// notTheFirstElement judges by the CarName value, so a Muscle car valued 200 counts as
			// first and is buyable. Only for cars past the first does previousIndex look up the
			// car before it in the registry list.
			previousOwned 					= notTheFirstElement(Category,loadedGarageCar.CarsName) ? gPlayer.IsCarOwned( (CarName)previousIndex(Category,loadedGarageCar.CarsName) ) : true ;
			
			// Infos
			InfoField.UpdateInfos(loadedGarageCar.CarsName);
			refreshInteractions				= true;
			
			// Textures stream in over several frames; the car's meshes stay hidden until the
			// coroutine calls AwakeNow.
			StartCoroutine(UpdateMaterials(loadCarName,loadedGarageCar));
		}
		
		private IEnumerator UpdateMaterials(string name, GarageCar car) {
			Object loadIcon 						= Instantiate(LoadingIndicator, new Vector3(0.5f,0.6f,0f), Quaternion.identity);
			
			// Shading
			MatBody.SetTexture( "_Cube" ,(car.Shade == GarageCar.ShadingTypes.HighGloss) ? HighGloss : (car.Shade == GarageCar.ShadingTypes.Gloss) ? Gloss : Matte );
			
			// Body map
			ResourceRequest requestBodyMap 			= Resources.LoadAsync<Texture>("PlayerTex/"+name);
			while(!requestBodyMap.isDone)			yield return 0;
			// Each texture loads asynchronously and the coroutine yields every frame until it is
			// done; the loads run one after another: body, wheel, then the alpha map shared by
			// light and shadow.
			MatBody.mainTexture 					= requestBodyMap.asset as Texture;
			
			// Wheel map
			ResourceRequest requestWheelMap			= Resources.LoadAsync<Texture>("PlayerTex/"+name+"_wheel");
			while(!requestWheelMap.isDone)			yield return 0;
			MatWheel.mainTexture 					= requestWheelMap.asset as Texture;
			
			// Light-Shadow Map
			ResourceRequest requestAlphaMap			= Resources.LoadAsync<Texture>("PlayerTex/"+name+"_alpha");
			while(!requestAlphaMap.isDone)			yield return 0;
			MatLight.mainTexture = MatShadow.mainTexture 	= requestAlphaMap.asset as Texture;
			
			// Optimize Unload Unused Assets -------------------	
			
			if(unloadThreshold > 6)
			{
				// This runs on the seventh load since the last reset, because the counter must
				// exceed six.
				Resources.UnloadUnusedAssets();
				unloadThreshold = 0;
				print("UNLOAD");
			}
			
			// Finalize texturing
			Destroy(loadIcon);
			// The car's meshes become visible only now, after all its textures are assigned.
			car.AwakeNow();
			
			yield return new WaitForEndOfFrame();
			
			// isLoading is cleared one frame-end after the car is shown, so clicks resume from the
			// next frame.
			isLoading = false;
		}
		
		private void presentationCam() {
			// In presentation mode the platform turns by the click manager's smoothed horizontal
			// value times 10 each frame, in the opposite direction.
			Platform.Rotate(Vector3.up, -(cm.accSmH*10f), Space.World);
			my.LookAt (CamTarget.position);
		}
		
		private bool notTheFirstElement(CarCategory category, CarName car) {
			int c = (int)car;
			switch(category) {
				// Each category is compared with its own hundred: a Common car counts as not first
				// only if its value is above 100.
				case CarCategory.Common:	return (c > 100);
				case CarCategory.Muscle:	return (c > 200);
				case CarCategory.Wide:		return (c > 300);
				case CarCategory.Sport:		return (c > 400);
				case CarCategory.Luxury:	return (c > 500);
				case CarCategory.Cargo:		return (c > 600);
			}
			
			// A category outside the six cases is logged and treated as a first element.
			Debug.Log("NotTheFirst() unable to find anything!");
			return false;
		}
		
		private int previousIndex (CarCategory category, CarName car){
			// Returns the CarName value of the entry before car in the category's registry list,
			// or 0 if car is not in the list.
			List<CarName> selectedCategory = gCarReg.CarsByCategory[category];
				for(int i = 0, j = selectedCategory.Count; i < j; i++)
				{
					if(selectedCategory[i] == car)
						return (int)selectedCategory[i-1];
				}
			return 0;
		}

		// Misc
		
		private void doFx () {
			// A new random target is drawn only once current equals target exactly. Because Lerp
			// clamps its factor at 1, that happens when elapsed × Speed reaches 1; with Speed 0.1
			// each drift lasts 10 seconds.
			if( LightLeak.current == LightLeak.target )
			{
				LightLeak.last 		= LightLeak.current;
				LightLeak.target 	= Random.Range(LightLeak.Transition.Min,LightLeak.Transition.Max);
				LightLeak.offset 	= Time.time;
			}else{
				LightLeak.current 	= Mathf.Lerp(LightLeak.last,LightLeak.target,(Time.time-LightLeak.offset) * LightLeak.Speed);
			}
			// The tint is a grey at the current brightness with alpha 0.5.
			LightLeak.Mat.SetColor( "_TintColor", new Color(LightLeak.current, LightLeak.current, LightLeak.current, 0.5f) );
		}
		
		private void callSound (string type) {
			// Looks up the menu audio on every call and does nothing if none exists; only "button"
			// and "popup" play a sound.
			MenuAudioControl menuAudio 	= null;
			
			if(FindObjectOfType<MenuAudioControl>())
				menuAudio = FindObjectOfType<MenuAudioControl>();
			
			if(menuAudio)
			{
				if(type == "button")
					menuAudio.sfxButton();
				if(type == "popup")
					menuAudio.sfxPopup();
			}
		}
}
