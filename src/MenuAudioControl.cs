using System.Collections;
using UnityEngine;

public class MenuAudioControl : MonoBehaviour {

    #region Standard Stuff

    // get some stuff
    public AudioSource ButtonClick;
    public AudioSource Popup;
    AudioSource music;
    
    // nice functions
    public void sfxButton()
    {
        if(!ButtonClick.isPlaying)
            ButtonClick.Play();
    }

    // nice functions
    public void sfxPopup()
    {
        if(!Popup.isPlaying)
            Popup.Play();
    }

    // silence the background music
    public void muteMusic(bool mute)
    {
        music.mute = mute;
    }

    // turn background music off if cutting to no-menu
    public void removeMusic()
    {
        // Sets the flag so the coroutine destroys this object once the fade to silence ends.
        StartCoroutine (fadeBackgroundMusic(3.0f, 0.0f));
        remove = true;
    }

    // do fade fade fade fade stuff
    private IEnumerator fadeBackgroundMusic(float time, float to)
    {
        float fade = 0.0f;
        float tOff = Time.time;
        float curVolume = music.volume;

        // fade can pass 1 by a frame, and Lerp clamps it, so the last volume set is exactly the
        // target.
        while(fade <= 1.0f)
        {
            fade = (Time.time - tOff) / time;
            music.volume = Mathf.Lerp(curVolume, to, fade);
            yield return new WaitForEndOfFrame();
        }

        if(remove)
            Destroy(gameObject);
    }

    #endregion

    #region Special Stuff

    bool remove = false;

    #endregion


    #region Awake/TImer

    // never destroy
    void Awake()
    {
        // keep alive across scenes
        DontDestroyOnLoad(gameObject);
        music = GetComponent<AudioSource>();

        // turn the music on or off
        if(gSys.Info.MenuMusic)
            StartCoroutine (fadeBackgroundMusic(6.0f, 0.2f));
        else
            muteMusic(true);
    }

    #endregion
}
