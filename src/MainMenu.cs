/*
 * Drives the main menu: it counts the credit display up to the player's balance, animates a
 * light-leak tint, shows the current car with textures loaded in the background, and turns button
 * releases into scene changes. Scene changes go through the Loader scene: each writes a caption,
 * background number and target scene into gSys.LoadInfo and then loads Loader, whose controller
 * reads them. The start and settings buttons instead spawn a dialog. While a dialog exists, menu
 * clicks are ignored and handleDialogRespond polls its respond value each frame. Settings are
 * tracked as a short string, so closing the dialog after a change reloads the main menu through
 * the loader.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;

[RequireComponent(typeof(UiClickManager))]
public class MainMenu : MonoBehaviour
{
    #region Vars

    /// <summary>
    /// State for a randomly drifting brightness: current moves from last toward target over time,
    /// and a new target is drawn once current equals target.
    /// </summary>
    [System.Serializable]
    public class LightLeakData
    {
        public Material Mat;

        [HideInInspector]
        public float offset;
        /// <summary>
        /// Range that each new target is drawn from.
        /// </summary>
        public Range Transition = new Range() {Min = 0.03f, Max = 0.12f};
        /// <summary>
        /// Fraction of a transition covered per second; 0.1 means a full move takes 10 seconds.
        /// </summary>
        public float Speed = 0.1f;

        [HideInInspector]
        public float current = 0.06f;

        [HideInInspector] // 0.0-1.0
        public float target = 0.12f;

        [HideInInspector]
        public float last = 0.06f;
    }

    /// <summary>
    /// Shared materials for the displayed car, plus the three cubemaps chosen by the car's shading
    /// type.
    /// </summary>
    [System.Serializable]
    public class DisplayCarData
    {
        public Material MatBody;
        public Material MatWheel;
        public Material MatLight;
        public Material MatShadow;
        public Cubemap HighGloss;
        public Cubemap Gloss;
        public Cubemap Matte;
    }

    #endregion

    #region Public

    public string VersionCode;

    public GUITexture ButtonStart;
    public GUITexture ButtonSkilltable;
    public GUITexture ButtonGarage;
    public GUITexture ButtonRemoveAds;
    public GUITexture InfoRemoveAds;
    public GUITexture ButtonAbout;
    public GUITexture ButtonSettings;
    public GUITexture ButtonStatistics;
    public GUITexture ButtonMoreGames;
    public GUITexture ButtonAdSet;
    public GUITexture TipEarnings;

    public GUIText MoneyField;
    public GUIText SeatingField;
    public GUIText Version;
    public GUIText TipEarningsText;
    public GameObject LoadingIndicator;

    public LightLeakData LightLeak;
    public DisplayCarData DisplayCar;

    #endregion

    #region Private

    /// <summary>
    /// Settings snapshots from translateSettings; a difference between them when the settings
    /// dialog closes triggers a reload.
    /// </summary>
    private string settingsNow;
    private string settingsLast;

    /// <summary>
    /// Starts at -1 so the first Update differs from the target and writes the text.
    /// </summary>
    private int currentMoney = -1;
    private int targetMoney;
    private float blendACount;
    /// <summary>
    /// Time of Start; the time elapsed since then drives the count-up.
    /// </summary>
    private float moneyCountOffset;

    private UniversalDialog dialog;	// dialog which shows up when pressing start
    private UiClickManager cm; 				// third-gen of pseudo ui-system

    #endregion

    #region Standard

    // use this for initialization
    void Start()
    {
        // grab click manager
        cm = GetComponent<UiClickManager>();

        // set money
        targetMoney = gPlayer.Current.Credits;
        moneyCountOffset = Time.time;

        // init light leak
        LightLeak.current = 0.06f;
        LightLeak.target = 0.12f;

        // set appropriate seat
        settingsLast = settingsNow = this.translateSettings();
        gPlayer.SetCarSeat(CarName.Default);

        // load car
        LoadCar();
        // Without ads, the remove-ads button and its info are destroyed, so the click check later
        // has to test that the button still exists.
        if(!gSys.Info.ShowAds) {
            Destroy(ButtonRemoveAds.gameObject);
            Destroy(InfoRemoveAds.gameObject);
        }

        // show seating
        SeatingField.text = gSys.Info.formattedSeatInfo(Mathf.RoundToInt(SeatingField.fontSize * 0.85f));
        Version.text = "(C) 2016-2019 QUASAVIO STUDIOS | VERSION " + VersionCode.ToUpper();
    }
    
    // update is called once per frame
    void Update()
    {
        // count up money
        if(currentMoney != targetMoney)
        {
            // The interpolation factor is the time since Start, so it reaches 1 after one second
            // and the value lands on the target. Before that, each frame covers part of the
            // remaining gap from the current value; for example, at 0.5 s going from 0 toward 1000
            // gives 500.
            currentMoney = Mathf.RoundToInt(Mathf.Lerp(currentMoney, targetMoney, Time.time - moneyCountOffset));
            // N0 groups thousands with the current culture's separator, and commas are then turned
            // into dots, so 12,345 becomes 12.345.
            MoneyField.text = (currentMoney).ToString("N0").Replace(",", ".");
        }

        // dialog resposes
        if (dialog)
            this.handleDialogRespond();

        // catch release clicks
        if (cm.Clicked && !dialog)
        {
            // button start
            if(ButtonStart.HitTest(cm.releasePixel))
            {
                // Opens the mode dialog, whose answers 1 to 4 are handled in handleDialogRespond,
                // and shows the earnings tip beside it.
                dialog = Instantiate(Resources.Load<UniversalDialog>("UI/Dialogs/ModeDialog"));
                this.showEarningTip(true);
                this.callSound("popup");
            }

            // button skill
            if(ButtonSkilltable.HitTest(cm.releasePixel))
            {
                // Picture 1 gives the loader its skill background and keeps the menu music.
                this.callSound("button");
                gSys.LoadInfo.Caption = (gSys.Info.SysLang == "German")	? "SKILL MENÜ" : "SKILL MENU";
                gSys.LoadInfo.Picture = 1;
                gSys.LoadInfo.Scene = "Menu_Skills";
                SceneManager.LoadScene("Loader");					// go to loader scene
            }

            // button garage
            if(ButtonGarage.HitTest(cm.releasePixel))
            {
                this.callSound("button");
                gSys.LoadInfo.Caption = "GARAGE";
                gSys.LoadInfo.Picture = 2;
                gSys.LoadInfo.Scene = "Menu_Garage";
                SceneManager.LoadScene("Loader");					// go to loader scene
            }

            // button credits
            if(ButtonAbout.HitTest(cm.releasePixel))
            {
                this.callSound("button");
                gSys.LoadInfo.Caption = (gSys.Info.SysLang == "German")	? "MITWIRKENDE" : "CREDITS";
                gSys.LoadInfo.Picture = 0;
                gSys.LoadInfo.Scene = "Menu_Credits";
                SceneManager.LoadScene("Loader");					// go to loader scene
            }
            
            // button settings
            if(ButtonSettings.HitTest(cm.releasePixel))
            {
                // refreshSettings must follow the spawn so the switches show the current values
                // and the snapshot is retaken.
                dialog = Instantiate(Resources.Load<UniversalDialog>("UI/Dialogs/Settings"));
                this.refreshSettings();
                this.callSound("popup");
            }
            
            // button statistics
            if(ButtonStatistics.HitTest(cm.releasePixel))
            {
                this.callSound("button");
                gSys.LoadInfo.Caption = (gSys.Info.SysLang == "German")	? "STATISTIKEN" : "STATISTICS";
                gSys.LoadInfo.Picture = 0;
                gSys.LoadInfo.Scene = "Menu_Statistics";
                SceneManager.LoadScene("Loader");					// go to loader scene
            }
            
            // button buyable addon remove ads

            if(ButtonRemoveAds && ButtonRemoveAds.HitTest(cm.releasePixel))
            {
                this.callSound("popup");
                GoogleIAB.Instance().Purchase("remove_ads", GoogleIAB.PurchaseType.purchasetypesub, "boughtAdR");
            }
            
            // more games
            if(ButtonMoreGames.HitTest(cm.releasePixel))
                switch(gSys.Info.BackLink)
            {
                // The page to open depends on gSys.Info.BackLink compared with
                // TeaserController.SignData values; any unmatched value opens the same page as
                // Unsigned.
                case (int)TeaserController.SignData.Unsigned:
                    Application.OpenURL("http://www.studio.example");
                    break;
                
                case (int)TeaserController.SignData.GooglePlay:
                    Application.OpenURL("https://play.google.com/store/apps/developer?id=Quasavio+Studios");
                    break;
                
                case (int)TeaserController.SignData.SlideMe:
                    Application.OpenURL("http://slideme.org/user/quasaviostudios");
                    break;
                
                default:
                    Application.OpenURL("http://www.studio.example");
                    break;
            }
        }

        // android back button exit
        if(Input.GetKeyUp(KeyCode.Escape))
            Application.Quit();

        // The light-leak effect runs every frame, whether or not a dialog is open.
        this.doFx();
    }

    #endregion

    #region Methods

    // do post effects
    void doFx()
    {
        // light leak fx
        if(LightLeak.current == LightLeak.target)
        {
            // pre
            LightLeak.last = LightLeak.current;
            // Picks a new target and restarts the timing; last keeps the reached value as the
            // start of the next move.
            LightLeak.target = Random.Range(LightLeak.Transition.Min, LightLeak.Transition.Max);
            LightLeak.offset = Time.time;
        }
        else
        {
            // The factor is elapsed time times Speed; with Speed 0.1, a move from 0.06 to 0.12 is
            // at 0.09 after 5 s.
            LightLeak.current = Mathf.Lerp(LightLeak.last, LightLeak.target, (Time.time - LightLeak.offset) * LightLeak.Speed);
        }

        // set material
        LightLeak.Mat.SetColor("_TintColor", new Color(LightLeak.current, LightLeak.current, LightLeak.current, 0.5f));
    }

    // start dialog opened; check user input
    void handleDialogRespond()
    {
        // Answer codes: 1 back, 2 endless, 3 missions, 4 free ride, 9 to 15 settings switches; the
        // settings branches reset it to 0.
        var res = dialog.respond;
        // pressed "back"
        if(res == 1)
        {
            // Instantiate adds (Clone) to the prefab name, so this tells the mode dialog apart
            // from the settings one; only the mode dialog showed the earnings tip.
            if(dialog.name == "ModeDialog(Clone)") {
                this.showEarningTip(false);
            }
            this.callSound("button");
            // The dialog is told it may go away and the reference is dropped, which re-enables
            // menu clicks.
            dialog.allowDestroy = true;
            dialog = null;
            // Only the settings dialog changes settingsNow, so a changed snapshot means settings
            // were switched. Reloading Menu_Main through the loader lets the loader's Start apply
            // the quality level.
            if(settingsNow != settingsLast)
            {
                gSys.LoadInfo.Caption = (gSys.Info.SysLang == "German")	? "ÜBERNEHMEN" : "APPLY SETTINGS";
                gSys.LoadInfo.Picture = 0;
                gSys.LoadInfo.Scene = "Menu_Main";
                SceneManager.LoadScene("Loader");					// go to loader scene
            }
        }

        // pressed endless
        if(res == 2)
        {
            this.callSound("button");
            gSys.LoadInfo.Caption = (gSys.Info.SysLang == "German")	? "CENTRAL CITY - ENDLOS" : "CENTRAL CITY - ENDLESS";
            // Picture 4 gives the city background, and for values above 3 the loader fades out any
            // existing menu music.
            gSys.LoadInfo.Picture = 4;
            gSys.LoadInfo.Scene = "CC_Endless";
            SceneManager.LoadScene("Loader");					// go to loader scene
        }
        
        // pressed missions
        if(res == 3)
        {
            this.callSound("button");
            gSys.LoadInfo.Caption = (gSys.Info.SysLang == "German")	? "MISSIONSMENÜ" : "MISSION BROWSER";
            // Picture 3 keeps the menu music and uses the mission-browser background.
            gSys.LoadInfo.Picture = 3;
            gSys.LoadInfo.Scene = "Menu_Missions";
            SceneManager.LoadScene("Loader");					// go to loader scene
        }

        // pressed free ride
        if(res == 4)
        {
            this.callSound("button");
            gSys.LoadInfo.Caption = (gSys.Info.SysLang == "German")	? "CENTRAL CITY - FREIE FAHRT" : "CENTRAL CITY - FREE RIDE";
            gSys.LoadInfo.Picture = 4;
            gSys.LoadInfo.Scene = "CC_Endless_Free";
            SceneManager.LoadScene("Loader");					// go to loader scene
        }
        
        // settings switch one
        if(res == 9)
        {
            this.callSound("button");
            gSys.Info.MenuMusic = !gSys.Info.MenuMusic;
            // Mutes when the music is now off, as the loader does.
            this.switchMusic(!gSys.Info.MenuMusic);
            this.refreshSettings();
            // Clearing the answer makes a switch act once per press while the dialog stays open;
            // settings answers never change scenes.
            dialog.respond = 0;
        }
        
        // settings switch one
        if(res == 10)
        {
            this.callSound("button");
            gSys.Info.GameMusic = !gSys.Info.GameMusic;
            this.refreshSettings();
            dialog.respond = 0;
        }
        
        // settings switch two
        if(res == 11)
        {
            this.callSound("button");
            // Switch 11 selects low quality and 12 high, and refreshSettings shows them as a pair,
            // 11 on when Quality is off.
            gSys.Info.Quality = false;
            this.refreshSettings();
            dialog.respond = 0;
        }
        
        // settings switch two
        if(res == 12)
        {
            this.callSound("button");
            gSys.Info.Quality = true;
            this.refreshSettings();
            dialog.respond = 0;
        }
        
        // settings steering one
        if(res == 13)
        {
            this.callSound("button");
            gSys.Info.Steering = 0;
            this.refreshSettings();
            dialog.respond = 0;
        }
        
        // settings steering two
        if(res == 14)
        {
            this.callSound("button");
            gSys.Info.Steering = 1;
            this.refreshSettings();
            dialog.respond = 0;
        }
        
        // settings steering three
        if(res == 15)
        {
            this.callSound("button");
            gSys.Info.Steering = 2;
            this.refreshSettings();
            dialog.respond = 0;
        }
    }
    
    /// <summary>
    /// Shows the player's current car on the menu, or only the loading indicator when the car's
    /// loading name is empty.
    /// </summary>
    void LoadCar()
    {
        // get car name
        string name = gCarReg.CarsByName[gPlayer.Current.Car].loadingName; 
        if(name != string.Empty)
        {
            // reset materials
            DisplayCar.MatBody.mainTexture =
                DisplayCar.MatWheel.mainTexture =
                    DisplayCar.MatShadow.mainTexture =
                        DisplayCar.MatLight.mainTexture = null;
            
            // display car
            GameObject car = Instantiate(
                Resources.Load<GameObject>("PlayerMenu/" + name),
                Vector3.zero,
                Quaternion.identity
            );
            car.transform.position = Vector3.zero;
            // Fixed display pose of 62 degrees about the vertical axis.
            car.transform.rotation = Quaternion.Euler(new Vector3(0, 62.0f, 0));
            car.name = name;
            
            // update materials
            StartCoroutine(UpdateMaterials(name, car.GetComponent<GarageCar>()));
        }
        else
        {
            // show loading indicator
            Instantiate(LoadingIndicator, new Vector3(0.78f, 0.32f, 0f), Quaternion.identity);
        }
    }

    /// <summary>
    /// Sets the body cubemap by shading type, then loads the body, wheel and alpha textures one
    /// after another, yielding a frame while each is pending. Finally it removes the indicator and
    /// calls AwakeNow on the car.
    /// </summary>
    IEnumerator UpdateMaterials(string name, GarageCar car)
    {
        // show loading indicator
        Object loadIcon = Instantiate(LoadingIndicator, new Vector3(0.78f, 0.32f, 0f), Quaternion.identity);

        // apply cubemap
        DisplayCar.MatBody.SetTexture("_Cube",   (Texture)(car.Shade == GarageCar.ShadingTypes.HighGloss	? DisplayCar.HighGloss
            : car.Shade == GarageCar.ShadingTypes.Gloss	? DisplayCar.Gloss
                : DisplayCar.Matte));

        // find raw texture requests
        ResourceRequest requestBodyMap = Resources.LoadAsync<Texture>("PlayerTex/" + name);
        while(!requestBodyMap.isDone)
            yield return 0;
        // A texture that cannot be found leaves the material without one, since asset is then
        // null.
        DisplayCar.MatBody.mainTexture = requestBodyMap.asset as Texture;

        // wait...
        ResourceRequest requestWheelMap = Resources.LoadAsync<Texture>("PlayerTex/" + name + "_wheel");
        while(!requestWheelMap.isDone)
            yield return 0;

        DisplayCar.MatWheel.mainTexture = requestWheelMap.asset as Texture;

        // wait...
        ResourceRequest requestAlphaMap = Resources.LoadAsync<Texture>("PlayerTex/" + name + "_alpha");
        while(!requestAlphaMap.isDone)
            yield return 0;

        Texture alphaMap;
        // The alpha map serves both the light and the shadow materials.
        DisplayCar.MatLight.mainTexture =
            alphaMap = requestAlphaMap.asset as Texture;
        DisplayCar.MatShadow.mainTexture = alphaMap;

        // call indicator
        Destroy(loadIcon);
        // Called only once all textures are in place.
        car.AwakeNow();
    }

    // raise sounds
    void callSound(string type)
    {
        // find audio control script
        MenuAudioControl man = null;
        // With no audio control in the scene no sound plays, and any type other than button or
        // popup is ignored.
        if (FindObjectOfType<MenuAudioControl>())
            man = FindObjectOfType<MenuAudioControl>();
        if (man)
        {
            if(type == "button")
                man.sfxButton();
            if(type == "popup")
                man.sfxPopup();
        }
    }

    // turn music on or off
    void switchMusic(bool state)
    {
        // find audio control script
        MenuAudioControl man = null;
        // True mutes; nothing happens if no audio control exists.
        if (FindObjectOfType<MenuAudioControl>())
        {
            man = FindObjectOfType<MenuAudioControl>();
            man.muteMusic(state);
        }
    }

    // sets on/off
    void refreshSettings()
    {
        // Switches 11 and 12 always mirror each other, and of 13 to 15 only the one matching
        // Steering lights up.
        dialog.applySwitch(9, gSys.Info.MenuMusic);
        dialog.applySwitch(10, gSys.Info.GameMusic);
        dialog.applySwitch(11, !gSys.Info.Quality);
        dialog.applySwitch(12, gSys.Info.Quality);
        dialog.applySwitch(13, gSys.Info.Steering == 0);
        dialog.applySwitch(14, gSys.Info.Steering == 1);
        dialog.applySwitch(15, gSys.Info.Steering == 2);

        // The snapshot is retaken after every change, for the comparison when the dialog closes.
        this.settingsNow = this.translateSettings();
    }

    // converts settings information into string
    string translateSettings()
    {
        // Order is menu music, game music, quality, steering; for example, menu music on, game
        // music off, quality on and steering 2 give 1012.
        return	((gSys.Info.MenuMusic) ? "1" : "0") +
            ((gSys.Info.GameMusic) ? "1" : "0") +
            ((gSys.Info.Quality) ? "1" : "0") +
            gSys.Info.Steering;
    }

    // show tip on advanced mode
    void showEarningTip(bool on)
    {
        // Shows the earnings bonus from three skills beside the mode dialog, or fades it out.
        if(on)
        {
            // get value
            float earningsBonus = gSkillReg.GetPassiveSkillLevel(SkillNames.WorkBenefit) * gSkillReg.Skills[SkillNames.WorkBenefit].Factor;
            // Each skill adds its level times its factor; Bargainer uses its plain level and the
            // other two their passive level. For example, levels 2 and 4 with factor 1.5 add up to
            // 9, shown as +9%.
            earningsBonus += gSkillReg.GetSkillLevel(SkillNames.Bargainer) * gSkillReg.Skills[SkillNames.Bargainer].Factor;
            earningsBonus += gSkillReg.GetPassiveSkillLevel(SkillNames.OwnersBenefit) * gSkillReg.Skills[SkillNames.OwnersBenefit].Factor;
            
            // adjust text
            TipEarningsText.pixelOffset = new Vector2(0.0f, (gSys.Info.SizeMode == ScreenSizes.HD)	? -2.15f
                : (gSys.Info.SizeMode == ScreenSizes.MD)	? -1.6f
                : -1.0f);
            // The offset above moves the text lower on larger screen modes (-2.15 for HD, -1.6 for
            // MD, -1.0 otherwise), and the percent is rounded to a whole number.
            TipEarningsText.text = (gSys.Info.SysLang == "German")	? "ADVANCED-MODUS GEWINN +" + Mathf.RoundToInt(earningsBonus) + "% (STEIGERE DEN GEWINN DURCH MISSIONEN)"
                : "ADVANCED MODE EARNINGS +" + Mathf.RoundToInt(earningsBonus) + "% (COMPLETE MISSION TO GET MORE)";
            
            // display
            TipEarnings.GetComponent<UiFade>().FadeIn();
            TipEarningsText.GetComponent<UiFade>().FadeIn();
        }
        else
        {
            TipEarnings.GetComponent<UiFade>().FadeOut();
            TipEarningsText.GetComponent<UiFade>().FadeOut();
        }
    }

    #endregion
}
