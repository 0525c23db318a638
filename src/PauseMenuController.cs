/*
 * Builds and runs an in-game pause or failure menu. Start picks the caption and buttons for the
 * chosen menu type, removes the ones it does not use and records their slide-in and slide-out
 * positions; then a coroutine mutes audio and freezes time shortly after. Every OnGUI pass first
 * handles clicks and then animates the elements, timed by unscaled time so they still move while
 * timeScale is zero. Clicks are read only after the slide-in has finished. Resume plays the
 * animation backwards and calls Unpause when it ends, Restart and the mission-quit confirmation
 * reload through the Loader scene, and the endless Exit hands off to GamePlayHandler.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

[RequireComponent(typeof(UiClickManager))]
public class PauseMenuController : MonoBehaviour
{
    public enum MenuTypes
    {
        EndlessPause,
        MissionPause,
        MissionFail
    }

    /// <summary>
    /// Chosen in the Inspector; both Start and the Exit click branch on it.
    /// </summary>
    public MenuTypes Type;

    public GUITexture Headline;
    public GUITexture Overlay;
    public GUITexture[] Captions;
    private GUITexture caption;
    public GUITexture ButtonResume;
    public GUITexture ButtonRestart;
    public GUITexture ButtonExit;

    /// <summary>
    /// Direction for positioner: true slides the menu in, false slides it out; only a Resume click
    /// sets it to false.
    /// </summary>
    private bool sendIn = true;
    private int shwubbles;
    /// <summary>
    /// timeOffsetted marks that currentTimeOffset holds the start time of the running slide;
    /// interfaceDone marks that the slide has finished, and it gates click handling.
    /// </summary>
    private bool timeOffsetted;
    private bool interfaceDone;

    private float currentTimeOffset;
    private Vector3 posResumeIn;
    private Vector3 posResumeOut;
    private Vector3 posRestartIn;
    private Vector3 posRestartOut;
    private Vector3 posExitIn;
    private Vector3 posExitOut;
    /// <summary>
    /// Headline and caption follow the same path in every menu type: x 1.5 lies off the right edge
    /// in viewport space, x 0.5 is centred, and the z values set their draw order.
    /// </summary>
    private Vector3 posHeadlineIn = new Vector3(0.5f, 0.85f, 6.0f);
    private Vector3 posHeadlineOut = new Vector3(1.5f, 0.85f, 6.0f);
    private Vector3 posCaptionIn = new Vector3(0.5f, 0.85f, 7.0f);
    private Vector3 posCaptionOut = new Vector3(1.5f, 0.85f, 7.0f);

    private GamePlayHandler gp;
    private MissionQuitDialog dialog;
    private UiClickManager cm;

    void Start()
    {
        this.gp = GameObject.Find("Supervisor").GetComponent<GamePlayHandler>();
        this.cm = this.GetComponent<UiClickManager>();

        // Each case keeps one caption, destroys the button that menu cannot use and nulls its
        // field, so the null checks in positioner and functionality skip it. The remaining buttons
        // are stacked in rows: two buttons sit at y 0.5625 and 0.4375, three at 0.625, 0.5 and
        // 0.375.
        switch(this.Type)
        {
            case MenuTypes.EndlessPause:
                this.caption = this.Captions[0];
                this.clearCaptions(0);

                Destroy(this.ButtonRestart.gameObject);
                this.ButtonRestart = null;

                this.posResumeIn = new Vector3(0.5f, 0.5625f, 7.0f);
                this.posResumeOut = new Vector3(-0.5f, 0.5625f, 7.0f);
                this.posExitIn = new Vector3(0.5f, 0.4375f, 7.0f);
                this.posExitOut = new Vector3(1.5f, 0.4375f, 7.0f);
                break;
            case MenuTypes.MissionPause:
                this.caption = this.Captions[0];
                this.clearCaptions(0);

                this.posResumeIn = new Vector3(0.5f, 0.625f, 7.0f);
                // Only this case snaps the buttons to their out positions here; in the others the
                // first positioner pass does it, because a negative Lerp factor clamps to the
                // start point.
                this.ButtonResume.transform.position = this.posResumeOut = new Vector3(-0.5f, 0.625f, 7.0f);
                this.posRestartIn = new Vector3(0.5f, 0.5f, 7.0f);
                this.ButtonRestart.transform.position = this.posRestartOut = new Vector3(1.5f, 0.5f, 7.0f);
                this.posExitIn = new Vector3(0.5f, 0.375f, 7.0f);
                this.ButtonExit.transform.position = this.posExitOut = new Vector3(-0.5f, 0.375f, 7.0f);
                break;
            case MenuTypes.MissionFail:
                this.caption = this.Captions[1];
                this.clearCaptions(1);

                Destroy(this.ButtonResume.gameObject);
                this.ButtonResume = null;

                this.posRestartIn = new Vector3(0.5f, 0.5625f, 7.0f);
                this.posRestartOut = new Vector3(-0.5f, 0.5625f, 7.0f);
                this.posExitIn = new Vector3(0.5f, 0.4375f, 7.0f);
                this.posExitOut = new Vector3(1.5f, 0.4375f, 7.0f);
                break;
        }

        // Headline and caption start off screen, so the first frame shows nothing before the
        // slide-in.
        this.Headline.transform.position = this.posHeadlineOut;
        this.caption.transform.position = this.posCaptionOut;

        StartCoroutine(this.pauseNextFrame());
    }

    /// <summary>
    /// Destroys every caption object except the one at index exclude, then empties the array; the
    /// kept caption stays reachable only through the caption field.
    /// </summary>
    private void clearCaptions(int exclude)
    {
        for (int i = 0, num = this.Captions.Length; i < num; ++i)
        {
            if (i != exclude)
            {
                Destroy(this.Captions[i].gameObject);
            }
        }

        this.Captions = new GUITexture[0];
    }

    /// <summary>
    /// Audio is muted at once, but time is frozen only after 0.15 s of scaled time, so the game
    /// keeps running briefly while the menu appears; positioner uses unscaled time and is not
    /// affected.
    /// </summary>
    System.Collections.IEnumerator pauseNextFrame()
    {
        AudioListener.volume = 0f;
        yield return new WaitForSeconds(0.15f);
        Time.timeScale = 0f;
    }

    void OnGUI()
    {
        // Clicks are handled before the animation step, so in the pass where the slide-in
        // finishes, a click is not yet seen.
        this.functionality();
        this.positioner(this.sendIn);

        // The quit dialog exists only after an Exit click in a mission menu. respond 1 lets the
        // dialog close. respond 2 restores time and audio, records the mission at the cached slot
        // through SaveMissionAtSlotAsDone with false, and goes to the main menu via the Loader
        // scene, with a caption picked by system language.
        if (this.dialog)
        {
            if (this.dialog.respond == 1)
            {
                this.dialog.allowDestroy = true;
            }
            else if (this.dialog.respond == 2)
            {
                Time.timeScale = 1f;
                AudioListener.volume = 1f;
                gMissionReg.SaveMissionAtSlotAsDone(gSys.Cached.Slot, false);
                gSys.LoadInfo.Scene = "Menu_Main";
                gSys.LoadInfo.Caption = gSys.Info.SysLang == "German" ? "HAUPTMENÜ" : "MAIN MENU";
                gSys.LoadInfo.Picture = 0;
                SceneManager.LoadScene("Loader");
            }
        }
    }

    private void functionality()
    {
        if (this.interfaceDone)
        {
            // Resume does not unpause directly: it clears timeOffsetted so positioner takes a
            // fresh start time, and it flips the slide direction; Unpause runs when the slide-out
            // ends.
            if (this.cm.Clicked && this.ButtonResume && this.ButtonResume.HitTest(this.cm.releasePixel))
            {
                this.interfaceDone = false;
                this.timeOffsetted = false;
                this.sendIn = false;
            }

            // Time and audio must be restored before loading, because timeScale and
            // AudioListener.volume are global and would otherwise carry into the reloaded scene.
            if (this.cm.Clicked && this.ButtonRestart && this.ButtonRestart.HitTest(this.cm.releasePixel))
            {
                Time.timeScale = 1f;
                AudioListener.volume = 1f;
                gSys.LoadInfo.Scene = SceneManager.GetActiveScene().name;
                gSys.LoadInfo.Caption = gSys.Info.SysLang == "German" ? "WIEDERHOLEN" : "RESTART";
                gSys.LoadInfo.Picture = 4;
                SceneManager.LoadScene("Loader");
            }

            if (this.cm.Clicked && this.ButtonExit && this.ButtonExit.HitTest(this.cm.releasePixel))
            {
                // Endless mode quits at once; mission menus open the confirmation dialog instead,
                // created only if none is alive.
                switch (this.Type)
                {
                    case MenuTypes.EndlessPause:
                        Time.timeScale = 1f;
                        AudioListener.volume = 1f;
                        this.gp.quitGameEndlessImmediate();
                        break;
                    case MenuTypes.MissionPause:
                    case MenuTypes.MissionFail:
                        if (!this.dialog)
                        {
                            this.dialog = Instantiate(Resources.Load<MissionQuitDialog>("UI/Dialogs/MissionQuitDialog"));
                        }
                        break;
                }
            }
        }
    }

    /// <summary>
    /// Each element lerps between its two positions with a factor of (elapsed unscaled time minus a
    /// delay) times a speed. Lerp clamps that factor to 0..1, so elements start staggered and then
    /// stay put. Slide-in example: the headline arrives at 0.25 s, the caption moves from 0.15 s to
    /// about 0.48 s, and the exit button from 0.45 s to about 0.78 s; interfaceDone turns true once
    /// it sits exactly on posExitIn.
    /// </summary>
    private void positioner(bool shootIn)
    {
        if (!this.interfaceDone)
        {
            // Taken once per slide, on the first pass after timeOffsetted is cleared, so elapsed
            // time counts from the start of that slide.
            if (!this.timeOffsetted)
            {
                this.currentTimeOffset = this.getTimeOffset();
                this.timeOffsetted = true;
            }

            float unscaled = Time.unscaledTime - this.currentTimeOffset;

            if (shootIn)
            {
                this.Headline.transform.position = Vector3.Lerp(this.posHeadlineOut, this.posHeadlineIn, unscaled * 4f);
                this.caption.transform.position = Vector3.Lerp(this.posCaptionOut, this.posCaptionIn, (unscaled - 0.15f) * 3f);
                this.Overlay.color = Color.Lerp(new Color(0.5f, 0.5f, 0.5f, 0.0f), new Color(0.5f, 0.5f, 0.5f, 0.5f), unscaled * 2f);

                if (this.ButtonResume)
                {
                    this.ButtonResume.transform.position = Vector3.Lerp(this.posResumeOut, this.posResumeIn, (unscaled - 0.25f) * 3f);
                }

                if (this.ButtonRestart)
                {
                    this.ButtonRestart.transform.position = Vector3.Lerp(this.posRestartOut, this.posRestartIn, (unscaled - 0.35f) * 3f);
                }

                this.ButtonExit.transform.position = Vector3.Lerp(this.posExitOut, this.posExitIn, (unscaled - 0.45f) * 3f);
                this.interfaceDone = this.ButtonExit.transform.position == this.posExitIn;
            }
            else
            {
                this.Headline.transform.position = Vector3.Lerp(this.posHeadlineIn, this.posHeadlineOut, unscaled * 4f);
                this.caption.transform.position = Vector3.Lerp(this.posCaptionIn, this.posCaptionOut, (unscaled - 0.15f) * 3f);
                // On the way out the overlay starts fading only after 0.4 s, so the dim backdrop
                // stays while the buttons leave.
                this.Overlay.color = Color.Lerp(new Color(0.5f, 0.5f, 0.5f, 0.5f), new Color(0.5f, 0.5f, 0.5f, 0.0f), (unscaled - 0.4f) * 3f);

                if (this.ButtonResume)
                {
                    this.ButtonResume.transform.position = Vector3.Lerp(this.posResumeIn, this.posResumeOut, (unscaled - 0.25f) * 3f);
                }

                if (this.ButtonRestart)
                {
                    this.ButtonRestart.transform.position = Vector3.Lerp(this.posRestartIn, this.posRestartOut, (unscaled - 0.35f) * 3f);
                }

                this.ButtonExit.transform.position = Vector3.Lerp(this.posExitIn, this.posExitOut, (unscaled - 0.45f) * 3f);
                // Exit moves last, so its arrival at the out position marks the end of the
                // slide-out and triggers Unpause, which destroys this object.
                this.interfaceDone = this.ButtonExit.transform.position == this.posExitOut;

                if (this.interfaceDone)
                {
                    this.Unpause();
                }
            }
        }
    }

    private float getTimeOffset()
    {
        return Time.unscaledTime;
    }

    /// <summary>
    /// Restores global time and audio, clears the pause flag on GamePlayHandler and removes the
    /// menu object.
    /// </summary>
    private void Unpause()
    {
        Time.timeScale = 1f;
        AudioListener.volume = 1f;
        this.gp.Paused = false;
        Destroy(this.gameObject);
    }
}
