/*
 * Runs the loading screen shown between scenes. It reads the target scene, caption and background
 * number from gSys.LoadInfo, then builds the background, tip text and menu music state before
 * loading the scene asynchronously. Start sets the time scale, quality level and icon animation.
 * It begins loading at once unless isInitializer holds; in that case Update waits for initialized
 * to become true and starts the load there, once. Update adds a time-driven share and a
 * load-progress share, each capped at 50, into the percentage text. Scene activation is held back
 * until the coroutine's fixed waits have passed.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;

public class LoaderController : MonoBehaviour
{
    #region Vars

    /// <summary>
    /// One loading tip in both languages; the field defaults are what shows when an entry leaves a
    /// language unset.
    /// </summary>
    [System.Serializable]
    public class LoaderTipData {
        public string Name = string.Empty;	// not used at the moment
        public string EN = "No tip available.";
        public string DE = "Kein Tip verfügbar.";
    }

    #endregion

    #region Public

    /// <summary>
    /// When true, Start leaves loading to Update, which starts it after initialized turns true and
    /// then clears this flag so the coroutine starts only once.
    /// </summary>
    public bool isInitializer = false;
    public Transform Icon;
    public GUIText PercentageText;
    public GUIText LevelNameField;
    public GUIText LoadingTipText;

    [HideInInspector]
    public bool initialized = false;

    #endregion

    #region Private	

    /// <summary>
    /// Empty until setupLoader fills it from LoadTipCollection; the random tip is picked only after
    /// that fill.
    /// </summary>
    private LoaderTipData[] Tips = new LoaderTipData[0];


    private bool playLoop = false;
    /// <summary>
    /// Time.time at Start, used as the base for the timed share of the percentage.
    /// </summary>
    private float tOff = 0.0f;
    private float pCache = 0.0f;
    private int timedPercent = 0;
    private int loadPercent = 0;

    private string loadName;
    /// <summary>
    /// Null until loadNow starts the load, which is why Update checks it before reading progress.
    /// </summary>
    private AsyncOperation async = null;

    #endregion

    #region Standard

    void Start()
    {
        // set timescale to normal
        Time.timeScale = 1.0f;

        // loader icon fade in
        Icon.GetComponent<Animation>()["loader_icon_in"].speed = 2.0f;
        Icon.GetComponent<Animation>().Play("loader_icon_in");

        // init variables
        tOff = Time.time;

        // setup loader window
        setupLoader();

        // set quality
        var desiredQuality = (gSys.Info.Quality) ? 1 : 0;
        if(QualitySettings.GetQualityLevel() != desiredQuality)
            QualitySettings.SetQualityLevel(desiredQuality, true);

        // initiate loading process
        if(!isInitializer)
            StartCoroutine(loadNow(gSys.LoadInfo.Scene));
    }

    void Update()
    {
        // handle initialization
        if(isInitializer && initialized)
        {
            isInitializer = false;
            StartCoroutine(loadNow(gSys.LoadInfo.Scene));
        }

        // handle percentage text
        if(!Icon.GetComponent<Animation>().isPlaying && !playLoop)
            Icon.GetComponent<Animation> ().Play("loader_icon_loop");

        // Time share: 24.334 per second, so 1 s gives 24, and it stops at 50 after about 2.05 s.
        timedPercent = Mathf.Min(Mathf.RoundToInt((Time.time - tOff) * 24.334f), 50);
        // Load share: progress times 60, capped at 50. With activation held back, Unity stops
        // progress at 0.9, which gives 54 and so hits the cap; both shares together then read 100.
        if (async != null)
            loadPercent = Mathf.Min(Mathf.RoundToInt(async.progress * 60.0f), 50);

        PercentageText.text = (timedPercent + loadPercent) + "%";
    }

    IEnumerator loadNow(string load)
    {
        // free memory
        Resources.UnloadUnusedAssets ();
        // Restores full listener volume for the scene about to load.
        AudioListener.volume = 1.0f;

        // load scene asynchronous
        yield return new WaitForSeconds(1.5f);
        async = SceneManager.LoadSceneAsync(load);
        // Keeps the loaded scene from switching in, so the loading screen stays up until the loop
        // below allows it.
        async.allowSceneActivation = false;

        // isDone stays false while activation is held, so the first pass always runs: 1 s, another
        // 1 s, then activation is allowed. With the 1.5 s wait above, the new scene shows no
        // sooner than about 3.5 s after loadNow starts, and later if loading is slower.
        while(!async.isDone) {
            yield return new WaitForSeconds(1.0f);
            pCache = 1.0f;
            yield return new WaitForSeconds(1.0f);
            async.allowSceneActivation = true;
        }
    }

    #endregion

    #region Methods

    /// <summary>
    /// Prepares the screen from gSys.LoadInfo: tip list, caption, a background prefab chosen by
    /// Picture, a random tip and the menu music state.
    /// </summary>
    void setupLoader()
    {
        // load tip collection
        Tips = LoadTipCollection ();

        // set level name field
        LevelNameField.text = gSys.LoadInfo.Caption;

        // create background
        switch(gSys.LoadInfo.Picture)
        {
            // Picture numbers: 1 skills, 2 garage, 3 mission browser, 4 and 5 the same city
            // background; any other value, such as the 0 the main menu passes, takes the default.
            case 1:
                Instantiate(Resources.Load("UI/Loader/bg_skill"));
                break;
            case 2:
                Instantiate(Resources.Load("UI/Loader/bg_garage"));
                break;
            case 3:
                Instantiate(Resources.Load("UI/Loader/bg_missionbrowser"));
                break;
            case 4:
                Instantiate(Resources.Load("UI/Loader/bg_cc"));
                break;
            case 5:
                Instantiate(Resources.Load("UI/Loader/bg_cc"));
                break;
            default:
                Instantiate(Resources.Load("UI/Loader/bg_default"));
                break;

        }

        // set tip
        var nTip = Random.Range(0, Tips.Length);
        // Random.Range with ints excludes the upper bound, so the index runs from 0 to 15 over the
        // 16 tips. A German system language selects DE; every other language gets EN.
        LoadingTipText.text = (gSys.Info.SysLang == "German")	? "<b>Tipp:</b> " + Tips[nTip].DE
            : "<b>Tip:</b> " + Tips[nTip].EN;

        // menu audio
        MenuAudioControl man = null;
        // Looks for a music object that is already alive, for example one kept across scenes.
        if (FindObjectOfType<MenuAudioControl>())
            man = FindObjectOfType<MenuAudioControl>();

        // Pictures 0 to 3 are menu screens, so menu music is created if it is missing. Higher
        // numbers lead to the city, where no music is created and an existing one is faded out by
        // removeMusic.
        if (man == null && gSys.LoadInfo.Picture <= 3)
            Instantiate(Resources.Load("UI/Loader/audioMenu"));

        if (man) {
            // Keeps an existing music object's mute state in line with the menu music setting; a
            // newly created one sets this itself when it wakes.
            man.muteMusic(!gSys.Info.MenuMusic);
            if (gSys.LoadInfo.Picture > 3)
                man.removeMusic();
        }
    }

    /// <summary>
    /// Builds a fresh array on each call; Name is only a label and is never read.
    /// </summary>
    LoaderTipData[] LoadTipCollection()
    {
        // define collection
        return new LoaderTipData[] {
            // Skills	
            new LoaderTipData() { Name = "skills kaufen",
                EN = "Purchase 'Skills' to improve your car and\nraise rewards in missions and endless mode.",
                DE = "Kaufen Sie 'Skills'! Damit steigen sämt-\nliche Gewinne und Ihr Fahrzeug verbessert sich."
            },
            new LoaderTipData() { Name = "skill car owner",
                EN = "The more cars you own the higher your rewards.\nFind out more in the Skill-Menu..",
                DE = "Je mehr Autos Sie besitzen desto höher\nsteigen Ihren Einnahmen. Mehr dazu im Skill-Menü.."
            },
            new LoaderTipData() { Name = "skill worker",
                EN = "Each completed mission raises the rewards\nin the endless mode. This bonus resets daily.",
                DE = "Für jede erfüllte Mission steigen die\nGewinne im Endlos-Modus. Dieser Bonus wird\ntäglich zurückgesetzt."
            },
            new LoaderTipData() { Name = "skill pr agent",
                EN = "The Skill 'PR-Agent' enables you\nto play more than 6 missions a day.",
                DE = "Der Skill 'PR-Agent' ermöglicht Ihnen\nmehr als 6 Missionen pro Tag zu spielen."
            },
            
            // Buy Cars
            new LoaderTipData() { Name = "auto reihenfolge kaufen",
                EN = "All cars are grouped into categories,\nand can only be bought in sequence. You\ncan however freely choose the category.",
                DE = "Fahrzeuge sind in Kategorien aufgeteilt,\nund können nur in Reihenfolge gekauft werden.\nDie Kategorie ist jedoch frei wählbar."
            },
            
            // Missions
            new LoaderTipData() { Name = "mission starten",
                EN = "To begin a mission you need to sit\nin a car from the displayed category.",
                DE = "Um eine Mission starten zu können müssen Sie in einem\nAuto sitzen das der vorgeschriebenen Kategorie angehört."
            },
            new LoaderTipData() { Name = "mission bonus car",
                EN = "You get extra rewards if you complete\na mission using the bonus car",
                DE = "Wenn Sie eine Mission mit dem angezeigten\nBonus-Auto abschliessen, werden Sie extra belohnt."
            },
            new LoaderTipData() { Name = "mission nebenziele",
                EN = "You don't have to complete the optional tasks\nof a mission, but you get rewarded if you do.",
                DE = "Nebenziele einer Mission müssen nicht erfüllt\nwerden, jedoch werden sie extra belohnt."
            },
            new LoaderTipData() { Name = "mission hauptziele",
                EN = "Read the mission objectives carefully. Once you\ncomplete an objective, a new one might appear.",
                DE = "Lesen Sie die Hauptziele einer Mission aufmerksam\ndurch. Nach Abschluss kann ein weiteres Hauptziel auftauchen."
            },
            new LoaderTipData() { Name = "mission condition",
                EN = "Pay attention to instructions displayed during a mission\n('condition'). While active you must not violate it.",
                DE = "Solange in einer Mission eine Vorschrift ('Bedingung')\nangezeigt wird, müssen Sie sich daran halten."
            },
            
            // Sonstiges
            new LoaderTipData() { Name = "free muney",
                EN = "Need more credits? Then use the credits-multiplier\nfeature from the endless count menu.",
                DE = "Brauchen Sie mehr Geld? Machen Sie Gebrauch von der\nEinnahmenerhöhung die nach jedem Endlos-Lauf verfügbar ist."
            },
            new LoaderTipData() { Name = "panzerung",
                EN = "Upgrade the armor of your cars to stay\nalive longer. Visit the skill menu to do so.",
                DE = "Verbessern Sie die Panzerung Ihrer Autos um länger\ndurchzuhalten. Besuchen Sie dazu das Skill-Menü."
            },
            new LoaderTipData() { Name = "skill benzin",
                EN = "Upgrade the fuel tank of your car\nto raise the distance it can cover.",
                DE = "Verbessern Sie den Benzintank Ihres Autos\num mehr Strecke zurück legen zu können."
            },
            new LoaderTipData() { Name = "benzin aufladen",
                EN = "The fuel tank will automatically\nbe refilled when starting a level.",
                DE = "Der Benzintank wird mit jedem\nStart automatisch aufgefüllt."
            },
            new LoaderTipData() { Name = "spuren bonus",
                EN = "The lower the number of lanes the higher\nyour score bonus in the endless mode.",
                DE = "Strassen die weniger als vier Spuren haben\nbieten, einen erheblichen Punktezuwachs-Bonus."
            },
            new LoaderTipData() { Name = "overtake bonus",
                EN = "Overtake other cars to earn an instant point bonus. Visit the\nskill menu to enable a critical effect to improve this bonus even more.",
                DE = "Überholen Sie andere Autos knapp, um einen Bonus zu erhalten.\nDer Bonus kann im Skillmenü noch weiter verbessert werden."
            },
        };
    }

    #endregion
}
