/*
 * Shows one-time tutorial panels over the game's menus and driving scenes, surviving scene loads
 * and checking gSys.Info.RunningSceneId every frame. When the id changes, paging state is reset.
 * The active scene name, together with the letters in gSys.Info.TutorialState, then picks which
 * tutDataLib entry to build, and that entry's letter is written back. Building a panel
 * instantiates prefabs from Resources, lays them out in viewport coordinates sized from the
 * frame's pixels, sets gSys.Info.BlockClicks and locks closing for three seconds. A click inside
 * the frame either advances to a chained page (the endless pages, or the game-modes page after the
 * welcome page) or destroys the panel, which then releases BlockClicks and resets state half a
 * second later.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using System.Collections;

public class TutorialController : MonoBehaviour
{
    /// <summary>
    /// closeable is cleared for three seconds after each page appears and only then lets a click
    /// through. multi is true while a multi-page sequence (pages above 0) is running. mmExtend
    /// makes the welcome page chain into entry 9 instead of closing.
    /// </summary>
    private bool closeable, multi, mmExtend;
    /// <summary>
    /// done is true while no panel is on screen; Update ignores clicks until loadGraphics sets it
    /// false.
    /// </summary>
    private bool done = true;
    /// <summary>
    /// lastScene starts at -1 so the first Update that sees any other scene id runs the load path.
    /// page and pages count the endless-mode sequence: page 1 of 3 maps to entry 6, so the entry
    /// shown is 5 + page.
    /// </summary>
    private int lastScene = -1, page, pages;
    /// <summary>
    /// Handles to the parts of the current panel built by loadGraphics. closeNow destroys their
    /// game objects and sets the fields to null.
    /// </summary>
    private GUITexture Line = new GUITexture(), Box = new GUITexture(), Blend = new GUITexture();
    /// <summary>
    /// One marker per PointDepth value of the shown entry. It is reset to an empty array on close,
    /// so the destroy loop in closeNow has nothing left to repeat.
    /// </summary>
    private GUITexture[] Points = new GUITexture[0];
    /// <summary>
    /// Caption and Text are built for every page; Note only for entries that have an English foot
    /// note.
    /// </summary>
    private GUIText Caption = new GUIText(), Text = new GUIText(), Note = new GUIText();
    [HideInInspector]
    public bool Shown;

    /// <summary>
    /// Serializable data for one tutorial page: bilingual caption, body and foot note, the frame
    /// prefab to use, and the vertical positions of its bullet markers.
    /// </summary>
    [System.Serializable]
    public class TutorialContentData
    {
        /// <summary>
        /// Each member's name is used verbatim as a prefab name under UI/Tutorial/Prefabs, so
        /// renaming a member means renaming the matching prefab.
        /// </summary>
        public enum FrameSizeData
        {
            base_normal,
            base_large,
            base_extra_large
        }

        public string CaptionEN = "No Caption";
        public string CaptionDE = "Keine Überschrift";
        public string TextEN = "No tip available.";
        public string TextDE = "Kein Tip verfügbar.";
        /// <summary>
        /// Whether footNoteEN is empty decides if a note object is created at all, even when the
        /// German text is the one displayed.
        /// </summary>
        public string footNoteEN = string.Empty;
        public string footNoteDE = string.Empty;
        public string getCaption;
        public string getText;
        public FrameSizeData FrameSize;
        /// <summary>
        /// Each value places one marker, as a fraction of the frame height measured down from the
        /// frame's top edge. A value above 1 means that value minus 1, with the marker indented to
        /// the right; for example, 1.525 sits at 0.525 of the height, shifted inward.
        /// </summary>
        public float[] PointDepth = new float[0];
    }

    private TutorialContentData[] tContentData = new TutorialContentData[0];
    /// <summary>
    /// Indexed by the numbers in the comments, which OnSceneLoad and Update use directly. Endless
    /// pages 6, 7 and 8 must stay consecutive because Update computes 5 + page, and entry 9 is only
    /// reached as the follow-up to entry 0.
    /// </summary>
    private TutorialContentData[] tutDataLib = new TutorialContentData[]
    {
        //0
        new TutorialContentData
        {
            CaptionEN = "WELCOME",
            TextEN = "<b>Modes</b> - To start the game you can choose between\nthe Advanced, Mission or Free Ride mode by clicking\nthe Start-Button.\n\n<b>Garage</b> - Here you will find a huge selection of unique\ncars. You can buy the cars or take a seat here.\n\n<b>Skills</b> - Are a significant factor to affecting the whole\ngameplay.\n\n<b>Credits</b> - Used as currency in game. You can earn\nthem by playing any mode.",
            CaptionDE = "WILLKOMMEN",
            TextDE = "<b>Spielmodi</b> - Um das Spiel zu starten wählen Sie\nzwischen dem Advanced-, Missions- oder Freie Fahrt\nModus, über den Start-Button, aus.\n\n<b>Garage</b> - Hier finden Sie eine grosse Auswahl an einzi-\ngartigen Fahrzeugen.\n\n<b>Skills</b> - Sie sind ein wichtiger Faktor dieses Spiels und\nverbessern den gesamten Spielverlauf.\n\n<b>Credits</b> - Dienen Ihnen als Währung. Sie können sie\ndurch Spielen der jeweiligen Modi verdienen. Ihr Gut-\nhaben wird oben rechts angezeigt.",
            FrameSize = TutorialContentData.FrameSizeData.base_large,
            PointDepth = new float[]{0.1865f, 0.4119f, 0.5803f, 0.7537f}
        },
        //1
        new TutorialContentData
        {
            CaptionEN = "SKILL MENU",
            TextEN = "<b>Passive Skills</b> - These skills can only be developed by\nplaying the game.\n\n<b>Active Skills</b> - You can choose from numerous types\nof essential skills:\n\n\tIncreasing the rate of points in the Endless mode\n\tIncreasing the earnings in missions\n\tEnhancement of your vehicle\n\tUnlocking further Missions",
            CaptionDE = "SKILLMENÜ",
            TextDE = "<b>Passive Skills</b> - Diese Skills können nur durch den\nSpielverlauf gesteigert werden.\n\n<b>Aktive Skills</b> - Sie können hierbei zwischen ver-\nschiedenen Arten wählen:\n\n\tSteigerung der Punkte im Endlosmodus\n\tErhöhung der Einnahmen aus Missionen\n\tVerbesserung des Fahrzeugs\n\tFreischalten neuer Missionen",
            FrameSize = TutorialContentData.FrameSizeData.base_normal,
            PointDepth = new float[]{0.1865f, 0.3525f, 1.525f, 1.582f, 1.64f, 1.697f}
        },
        //2
        new TutorialContentData
        {
            CaptionEN = "GARAGE",
            TextEN = "<b>Categories</b> - All vehicles are grouped into categories.\nOn the left you can switch between them.\n\n<b>Arrows</b> - Use the arrows to scroll between the vehicles\nin a category.\n\n<b>Info</b> - In the right upper corner you will find informa-\ntion about the car such as speed and price.\n\n<b>Purchase</b> - There are two ways to buy a car, one to\npay with credits (Game Currency) or using In-App\nbilling.",
            CaptionDE = "GARAGE",
            TextDE = "<b>Kategorien</b> - Die Fahrzeuge sind in Kategorien auf-\ngeteilt. Links können Sie eine Kategorie wählen.\n\n<b>Pfeile</b> - Nutzen Sie die Pfeile um durch die Autos einer\nKategorie zu wechseln.\n\n<b>Info</b> - In der rechten oberen Ecke finden Sie Informa-\ntionen und den Preis des ausgewählten Autos.\n\n<b>Kauf</b> - Ein Auto kann mit Credits (Spielwährung) oder\ndurch Echtgeld-Kauf erworben werden.",
            FrameSize = TutorialContentData.FrameSizeData.base_normal,
            PointDepth = new float[]{0.185f, 0.355f, 0.525f, 0.6975f}
        },
        //3
        new TutorialContentData
        {
            CaptionEN = "MISSION BROWSER",
            TextEN = "<b>Starting</b> - To begin a mission it is necessary to take a\nseat in a car in the displayed category.\n\n<b>Earnings</b> - Each mission grants three rewards:\n\n\t<b>Main Reward</b> - You get the full reward if you\n\tfinish the mission successfully.\n\n\t<b>Optional</b> - You will be rewarded for each optional\n\ttask you complete.\n\n\t<b>Bonus Car</b> - Completing the mission using the\n\tbonus car will triple the main reward.",
            CaptionDE = "MISSION BROWSER",
            TextDE = "<b>Starten</b> - Um eine Mission zu starten müssen Sie in\neinem Auto der vorgeschriebenen Kategorie sitzen.\n\n<b>Gewinne</b> - Eine Mission bietet drei Belohnungen:\n\n\t<b>Gewinn</b> - Das Abschliessen einer Mission\n\tstellt die gesamten Haupteinnahmen.\n\n\t<b>Optional</b> - Viele Missionen bieten optionale\n\tNebenziele die zusätzlich belohnt werden.\n\n\t<b>Bonus</b> - Erledigen Sie die Mission mit dem an-\n\tgezeigten Bonus-Auto um die Haupteinnahmen\n\tzu verdreifachen.",
            FrameSize = TutorialContentData.FrameSizeData.base_extra_large,
            PointDepth = new float[]{0.185f, 0.355f, 1.468f, 1.64f, 1.81f}
        },
        //4
        new TutorialContentData
        {
            CaptionEN = "INFORMATION",
            TextEN = "<b>Credits Multiplier</b> - After each run in Advanced- or\nFree Ride-Mode you have the opportunity to increase\nyour earned credits (game currency) by watching a\nvideo ad. The percentage, by which the credits will be\nincreased per video ad, depends on your game\nprogress.\n\n<b>Remove Ads</b> - By clicking ‘Remove Ads’ you can re-\nmove all ads of this game permanently. Additionally\nyou will receive 500.000 credits. The Credits-Multiplier\nfunction remains available.",
            CaptionDE = "INFORMATION",
            TextDE = "<b>Credits Multiplier</b> - Nach jedem Lauf im Advanced-\noder Freie Fahrt-Modus haben Sie die Möglichkeit\nIhre verdienten Credits (Spiel-Währung), durch das An-\nschauen eines Video-Ads, zu steigern. Der Prozent-\nsatz um welche ihre Credits pro Video-Ad erhöht\nwerden steigt mit ihrem Spielfortschritt an.\n\n<b>Werbung entfernen</b> - Klicken Sie ‘Remove Ads’ um\njegliche Werbung aus dem Spiel zu entfernen. Sie er-\nhalten zusätzlich noch 500.000 Credits. Die Credits-\nMultiplier Funktion bleibt weiterhin verfügbar.",
            FrameSize = TutorialContentData.FrameSizeData.base_normal,
            PointDepth = new float[]{0.185f, 0.584f}
        },
        //5
        new TutorialContentData
        {
            CaptionEN = "MISSION MODE",
            TextEN = "<b>Objective</b> - Read the mission objectives carefully.\nComplete all main objectives to finish a mission.\n\n<b>Tasks</b> - Are seperated into three types:\n\n\t<b>Objective</b> - Must be done to finish. Missions mostly\n\tinclude multiple objectives which have to be com-\n\tpleted in order.\n\n\t<b><color=#ff0101>Condition</color></b> - Each objective can activate conditions\n\twhich must not be violated while active.\n\n\t<b>Optionals</b> - You don’t have to complete them, but\n\tthey will increase you rewards significantly.",
            CaptionDE = "MISSIONSMODUS",
            TextDE = "<b>Ziel</b> - Lesen Sie die Aufgaben sorgfältig. Um die Mis-\nsion abzuschliessen absolvieren Sie alle Hauptziele.\n\n<b>Aufgaben</b> - Sind in verschiedene Typen eingeteilt:\n\n\t<b>Hauptziel</b> - Eine Mission besteht meist aus mehr-\n\teren Hauptzielen, die erledigt werden müssen.\n\n\t<b><color=#ff0101>Bedingung</color></b> - Jedes Hauptziel kann eine Bedingung\n\tauslösen, gegen die nicht verstossen werden darf.\n\n\t<b>Nebenziele</b> - Müssen nicht erfüllt werden um die\n\tMission abzuschließen, jedoch steigern sie den\n\tGewinn erheblich.",
            FrameSize = TutorialContentData.FrameSizeData.base_extra_large,
            PointDepth = new float[]{0.185f, 0.355f}
        },
        //6
        new TutorialContentData
        {
            CaptionEN = "ENDLESS MODE 1/3",
            TextEN = "<b>Goal</b> - Get as many points as you can by driving a-\nround. These points will determine your credit reward\nupon completion.\n\n<b>Armor</b> - Your car has a specific amount of armor. You\nlose some of it if you crash. If you are out of armor,\nthe game is over and your points will be counted.\n\n<b>Fuel<color=#ff0015>*</color></b> - Depending on your driving style the car will\nconsume more or less fuel. Once running out of fuel\nthe game is over and the points will be counted. Fuel\nrefills automatically on retry.",
            CaptionDE = "ENDLOSMODUS 1/3",
            TextDE = "<b>Ziel</b> - Erreichen Sie möglichst viele Punkte. Sie be-\nstimmen Ihren Gewinn, den Sie nach Abschluss er-\nhalten.\n\n<b>Panzerung</b> - Ihr Auto verfügt über eine gewisse Menge\nan Panzerung. Sinkt die Panzerung auf Null, so ist das\nSpiel vorbei und die Punkte werden zusammengezählt.\n\n<b>Benzin<color=#ff0015>*</color></b> - Je nach Fahrstil wird mehr oder weniger\nBenzin verbraucht. Ist das Benzin aufgebraucht, wer-\nden die Punkte zusammengezählt. Benzin wird bei\nSpielstart automatisch aufgefüllt.",
            footNoteEN = "<b><i>*ADVANCED MODE ONLY</i></b>",
            footNoteDE = "<b><i>*NUR ADVANCED-MODUS</i></b>",
            FrameSize = TutorialContentData.FrameSizeData.base_large,
            PointDepth = new float[]{0.185f, 0.415f, 0.64f}
        },
        //7
        new TutorialContentData
        {
            CaptionEN = "ENDLESS MODE 2/3",
            TextEN = "<b>Multiplier</b> - There are different ways to increase the\npoint rate:\n\n\t<b>Speed<color=#ff0015>*</color></b>-The faster you drive the more points you\n\tget. The speed multiplier shows the current rate\n\tlevel.\n\n\t<b>Overtake</b> - other cars to earn an instant point bo-\n\tnus. Additionally a multiplier<color=#ff0015>*</color> levels up which also\n\tincreases the point rate.\n\n\t<b>Opposite</b> - Driving on the opposite lane will level up\n\tthe point multiplier.",
            CaptionDE = "ENDLOSMODUS 2/3",
            TextDE = "<b>Multiplikatoren</b> - Es gibt verschiedene Wege um den\nPunktezuwachs zu steigern:\n\n\t<b>Geschwindigkeit<color=#ff0015>*</color></b> - Je schneller Sie fahren desto\n\tmehr Punkte bekommen Sie. Ein Multiplikator zeigt\n\tan um wieviel der Zuwachs gesteigert wird.\n\n\t<b>Überholen</b>- Sie andere Autos indem Sie nah vorbei\n\tsausen. Zusätzlich zu einem Direktpunktgewinn wird\n\tein Multiplikator<color=#ff0015>*</color> erhöht.\n\n\t<b>Gegenspur</b> - Das Fahren auf der Gegenspur lässt\n\teinen weiteren Multiplikator ansteigen.",
            footNoteEN = "<b><i>*ADVANCED MODE ONLY</i></b>",
            footNoteDE = "<b><i>*NUR ADVANCED-MODUS</i></b>",
            FrameSize = TutorialContentData.FrameSizeData.base_large,
            PointDepth = new float[]{0.185f, 1.355f, 1.584f, 1.81f}
        },
        //8
        new TutorialContentData
        {
            CaptionEN = "ENDLESS MODE 3/3",
            TextEN = "<b>Roads<color=#ff0015>*</color></b> - The lower the number of lanes the higher is\nyour point gain. This is the most significant bonus.\n\n<b>Milestones</b> - With each try it is possible to get some\n‘One Time Bonus’:\n\n\t<b>Distance</b> - Seperated into regular sections you get\n\ta huge point bonus for covered distance.\n\n\t<b>Time</b> - The time of continuous driving also grants\n\thuge point rewards in regular intervals.",
            CaptionDE = "ENDLOSMODUS 3/3",
            TextDE = "<b>Straßen<color=#ff0015>*</color></b> - die weniger als vier Spuren haben bieten\neinen erheblichen Punktezuwachs-Bonus.\n\n<b>Meilensteine</b> - Mit jedem Versuch können Sie erneut\ndie ‘Einmal-Boni’ erhalten:\n\n\t<b>Strecke</b> - In verschiedenen Abständen erhalten Sie\n\teinen großen Punktebonus. (Kilometerbonus)\n\n\t<b>Zeit</b> - Ihre Fahrzeit wird in regelmäßigen Abständen\n\tmit einem erheblichen Punktenbonus belohnt. Die\n\tZeit zählt nur solange Sie fahren.",
            footNoteEN = "<b><i>*ADVANCED MODE ONLY</i></b>",
            footNoteDE = "<b><i>*NUR ADVANCED-MODUS</i></b>",
            FrameSize = TutorialContentData.FrameSizeData.base_large,
            PointDepth = new float[]{0.185f, 0.355f, 1.525f, 1.699f}
        },
        //9
        new TutorialContentData
        {
            CaptionEN = "GAME MODES",
            TextEN = "<b>Advanced</b> - This mode yields the highest number of\npoints, but fuel consumption will be counted. After\ncompleting a run points will converted into game cur-\nrency. Gas is refilled automatically with each run.\n\n<b>Missions</b> - Complete missions to get additional credits.\nYou will also get a bonus of 10% per mission complet-\ned on all earnings when playing in other modes.\n\n<b>Free Ride</b> - Unlike in the advanced mode there is no\nfuel consumption here, but earning points takes more\ntime.",
            CaptionDE = "SPIELMODI",
            TextDE = "<b>Advanced</b> - In diesem Modus sind die meisten Punkte\nzu holen, die nach Abschluss in Spielwährung ge-\nwandelt werden. Benzin wird automatisch aufgefüllt.\n\n<b>Mission</b> - Erledigen Sie verschiedene Aufträge um zu-\nsätzliche Credits zu gewinnen. Ausserdem bekommen\nSie pro absolvierter Mission einen Bonus von 10%\nauf jegliche Einnahmen in anderen Spielmodi.\n\n<b>Freie Fahrt</b> - Anders als im Advanced-Modus wird hier\nkein Benzin verbraucht, um Punkte zu erhalten bedarf\nes jedoch mehr Zeit.",
            FrameSize = TutorialContentData.FrameSizeData.base_large,
            PointDepth = new float[]{0.185f, 0.47f, 0.698f}
        }
    };
    void Awake()
    {
        // Keeps the controller alive across scene loads, which the per-frame scene-id check in
        // Update depends on.
        DontDestroyOnLoad(gameObject);
    }
    /// <summary>
    /// Chooses a tutorial entry for the scene just entered. Each branch runs only when its letter
    /// is missing from gSys.Info.TutorialState, and afterwards assigns that letter so the same test
    /// does not pick the page again.
    /// </summary>
    void OnSceneLoad()
    {
        switch (SceneManager.GetActiveScene().name)
        {
            case "Menu_Main":
                // The information page (entry 4) appears on the main menu only once the welcome,
                // skills and garage letters are all present and "e" is not.
                if (gSys.Info.TutorialState.Contains("a") && gSys.Info.TutorialState.Contains("b") && gSys.Info.TutorialState.Contains("c") && !gSys.Info.TutorialState.Contains("e"))
                {
                    loadGraphics(4);
                    gSys.Info.TutorialState = "e";
                }
                if (!gSys.Info.TutorialState.Contains("a"))
                {
                    loadGraphics(0);
                    // mmExtend makes a click on the welcome page move on to the game-modes page
                    // (entry 9) instead of closing.
                    gSys.Info.TutorialState = "a";
                    mmExtend = true;
                }
                break;
            case "Menu_Skills":
                if (!gSys.Info.TutorialState.Contains("b"))
                {
                    loadGraphics(1);
                    gSys.Info.TutorialState = "b";
                }
                break;
            case "Menu_Garage":
                if (!gSys.Info.TutorialState.Contains("c"))
                {
                    loadGraphics(2);
                    gSys.Info.TutorialState = "c";
                }
                break;
            case "Menu_Missions":
                if (!gSys.Info.TutorialState.Contains("d"))
                {
                    loadGraphics(3);
                    gSys.Info.TutorialState = "d";
                }
                break;
            case "CC_Endless":
                if (!gSys.Info.TutorialState.Contains("g"))
                {
                    // Endless mode opens a three-page sequence starting at page 1, which is entry
                    // 6; Update steps on through entries 7 and 8.
                    page = 1;
                    pages = 3;
                    loadGraphics(6);
                    gSys.Info.TutorialState = "g";
                }
                break;
        }
        // Matches any scene whose name contains "CC_W", so this check sits outside the switch and
        // tests a substring rather than an exact name.
        if (SceneManager.GetActiveScene().name.Contains("CC_W") && !gSys.Info.TutorialState.Contains("f"))
        {
            loadGraphics(5);
            gSys.Info.TutorialState = "f";
        }

        // Set after all branches, so only the endless branch, the one that sets pages, turns on
        // paging. resetAll has already zeroed pages before this method runs.
        multi = pages > 0;
    }
    void Update()
    {
        // Scene changes are detected by comparing the id every frame. resetAll must run before
        // OnSceneLoad, because OnSceneLoad sets page, pages and multi, and a later reset would
        // clear them.
        if (gSys.Info.RunningSceneId != lastScene)
        {
            lastScene = gSys.Info.RunningSceneId;
            resetAll();
            //now load
            OnSceneLoad();
        }
        // A click counts only when a panel is shown, the three-second lock has passed, and the
        // left button is released in this frame.
        if (!done && closeable && Input.GetMouseButtonUp(0))
        {
            // Box is checked first because closeNow sets it to null. HitTest takes the
            // screen-space mouse position, so clicks outside the frame are ignored.
            if (Box && Box.HitTest(Input.mousePosition))
            {
                // Example: on endless page 1 (entry 6), 1 < 3, so the panel is torn down without
                // finishing, page becomes 2 and entry 7 is built. At page 3 this test fails and
                // the panel closes.
                if (multi && page < pages)
                {
                    closeNow(false);
                    page++;
                    loadGraphics(5 + page);
                    StartCoroutine(waitToBeforeClose());
                }
                else if (mmExtend)
                {
                    // closeNow(false) keeps done false and starts no unlock, so BlockClicks stays
                    // set while the next page is built.
                    closeNow(false);
                    loadGraphics(9);
                    StartCoroutine(waitToBeforeClose());
                    // Cleared so the game-modes page closes on its own next click instead of
                    // chaining again.
                    mmExtend = false;
                }
                else
                    closeNow(true);
            }
        }
    }
    /// <summary>
    /// Holds closeable false for three seconds of scaled game time (WaitForSeconds follows
    /// Time.timeScale), so a page cannot be dismissed the moment it appears.
    /// </summary>
    IEnumerator waitToBeforeClose()
    {
        closeable = false;
        yield return new WaitForSeconds(3.0f);
        closeable = true;
    }
    /// <summary>
    /// Runs after the final close: gSys.Info.BlockClicks stays set for another half second before
    /// it is released, and then paging state is reset.
    /// </summary>
    IEnumerator waitToBeforeUnlock()
    {
        yield return new WaitForSeconds(0.5f);
        gSys.Info.BlockClicks = false;
        resetAll();
    }
    /// <summary>
    /// Builds the panel for tutDataLib[id]. Every part is placed in viewport coordinates (0 to 1)
    /// as an offset from the screen centre, turning the frame's pixelInset size into viewport
    /// fractions by dividing by Screen.width or Screen.height. The frame is therefore created
    /// first, since each later position reads Box.pixelInset.
    /// </summary>
    void loadGraphics(int id)
    {
        // INIT   
        GameObject line = Instantiate(Resources.Load("UI/Tutorial/Prefabs/line")) as GameObject;
        this.Line = line.GetComponent<GUITexture>();
        // The frame prefab is chosen by the entry's FrameSize name, so each size has its own
        // prefab and its own pixelInset.
        GameObject box = Instantiate(Resources.Load("UI/Tutorial/Prefabs/" + (tutDataLib[id].FrameSize).ToString())) as GameObject;
        this.Box = box.GetComponent<GUITexture>();
        GameObject blend = Instantiate(Resources.Load("UI/Tutorial/Prefabs/blend")) as GameObject;
        this.Blend = blend.GetComponent<GUITexture>();
        this.Points = new GUITexture[tutDataLib[id].PointDepth.Length];
        for (int i = 0, length = tutDataLib[id].PointDepth.Length; i < length; i++)
        {
            GameObject point = Instantiate(Resources.Load("UI/Tutorial/Prefabs/point")) as GameObject;
            Points[i] = point.GetComponent<GUITexture>();
            //echter punkt ziel
            if (tutDataLib[id].PointDepth[i] > 1)
            {
                // Values above 1 mark an indented marker: the 1 is removed and the result is
                // written back into the library entry, then used as the depth.
                tutDataLib[id].PointDepth[i] = tutDataLib[id].PointDepth[i] - 1;
                // The indented marker's centre sits 0.3955 frame widths left of centre, against
                // 0.4325 for normal ones. Example: an 800x600 px frame on a 1600x1200 screen with
                // a 20 px marker gives x = 0.5 - (316.4 + 10) / 1600 ≈ 0.296, and depth 0.525
                // gives y = 0.5 + 0.25 - 0.2625 = 0.4875. A z of 22 sets the drawing order among
                // GUI elements.
                Points[i].transform.position = new Vector3(0.5f - ((Box.pixelInset.width * 0.3955f) + (Points[i].pixelInset.width * 0.5f)) / Screen.width, 0.5f + Box.pixelInset.height * 0.5f / Screen.height - (Box.pixelInset.height * tutDataLib[id].PointDepth[i] / Screen.height), 22);
            }
            else
            {
                // Same frame: x = 0.5 - (346 + 10) / 1600 = 0.2775, and depth 0.185 gives y = 0.75
                // - 0.0925 = 0.6575, just below the frame's top edge at 0.75.
                Points[i].transform.position = new Vector3(0.5f - ((Box.pixelInset.width * 0.4325f) + (Points[i].pixelInset.width * 0.5f)) / Screen.width, 0.5f + Box.pixelInset.height * 0.5f / Screen.height - (Box.pixelInset.height * tutDataLib[id].PointDepth[i] / Screen.height), 22);
            }
        }
        GameObject Caption = Instantiate(Resources.Load("UI/Tutorial/Prefabs/caption")) as GameObject;
        this.Caption = Caption.GetComponent<GUIText>();
        // German text is used only when gSys.Info.SysLang is exactly "German"; any other value
        // falls back to English.
        this.Caption.text = gSys.Info.SysLang == "German" ? tutDataLib[id].CaptionDE : tutDataLib[id].CaptionEN;
        // The caption is centred horizontally, 0.455 frame heights above centre, just inside the
        // top edge.
        this.Caption.transform.position = new Vector3(0.5f, 0.5f + Box.pixelInset.height * 0.455f / Screen.height, 22);
        GameObject Text = Instantiate(Resources.Load("UI/Tutorial/Prefabs/content")) as GameObject;
        this.Text = Text.GetComponent<GUIText>();
        this.Text.text = gSys.Info.SysLang == "German" ? tutDataLib[id].TextDE : tutDataLib[id].TextEN;
        // The body text is anchored 0.4225 frame widths left of centre and 0.338 frame heights
        // above it.
        this.Text.transform.position = new Vector3(0.5f - Box.pixelInset.width * 0.4225f / Screen.width, 0.5f + Box.pixelInset.height * 0.338f / Screen.height, 22);
        // NOTE
        if (!string.IsNullOrEmpty(tutDataLib[id].footNoteEN))
        {
            GameObject Note = Instantiate(Resources.Load("UI/Tutorial/Prefabs/note")) as GameObject;
            this.Note = Note.GetComponent<GUIText>();
            this.Note.text = gSys.Info.SysLang == "German" ? tutDataLib[id].footNoteDE : tutDataLib[id].footNoteEN;
            // The note is placed near the lower right corner, 0.48 widths right of centre and 0.44
            // heights below it.
            this.Note.transform.position = new Vector3(0.5f + Box.pixelInset.width * 0.48f / Screen.width, 0.5f - Box.pixelInset.height * 0.44f / Screen.height, 22);
        }
        //BEGIN
        gSys.Info.BlockClicks = true;
        // Setting done to false enables click handling in Update, while the coroutine holds
        // closeable false for three seconds.
        done = false;
        StartCoroutine(waitToBeforeClose());
    }
    /// <summary>
    /// Destroys every part of the current panel. With isDone false it only clears the screen for
    /// the next chained page; with true it marks the sequence finished and starts the delayed
    /// unlock.
    /// </summary>
    void closeNow(bool isDone)
    {
        Destroy(Line.gameObject);
        this.Line = null;
        Destroy(Box.gameObject);
        this.Box = null;
        Destroy(Blend.gameObject);
        this.Blend = null;
        Destroy(Caption.gameObject);
        this.Caption = null;
        Destroy(Text.gameObject);
        this.Text = null;
        // Note exists only for pages with a foot note; Unity's bool conversion treats a missing or
        // destroyed component as false.
        if (Note)
        {
            Destroy(Note.gameObject);
            this.Note = null;
        }
        if (Points.Length > 0)
        {
            foreach (GUITexture g in Points)
                Destroy(g.gameObject);

            this.Points = new GUITexture[0];
        }
        done = isDone;
        if (done) StartCoroutine(waitToBeforeUnlock());
    }
    /// <summary>
    /// Returns paging state to its idle defaults. It is called on every scene change and after the
    /// final unlock, and it leaves mmExtend unchanged.
    /// </summary>
    void resetAll()
    {
        done = true;
        closeable = multi = false;
        page = pages = 0;
    }
    /// <summary>
    /// Moves target to w frame widths left of screen centre and h frame heights below the frame's
    /// top edge, using the same layout math as the markers. It does nothing when target is null,
    /// and it reads Box, so a panel must already be built.
    /// </summary>
    void findPalatsche(Transform target, float w, float h)
    {
        if (target)
            target.position = new Vector3(0.5f - ((Box.pixelInset.width * w)) / Screen.width, 0.5f + Box.pixelInset.height * 0.5f / Screen.height - ((Box.pixelInset.height * h) / Screen.height), 22);
    }
}
