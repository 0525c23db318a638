/*
 * Plays a logo intro timed to the Audio clip's length. Update scales the icon and glow up from
 * zero with gShort.RMS added on top, and fades in the type. Once the clip length plus half a
 * second has passed, it hides the logo, fades in the legal elements and sets done three seconds
 * later.
 */
using UnityEngine;

public class WsLogoController : MonoBehaviour 
{
	public GUITexture Icon;
	public GUITexture Glow;
	public GUITexture FxA;
	public GUITexture FxB;
	public GUITexture TypeA;
	public GUITexture TypeB;
	public GUITexture Associate;
	
	public Color GlowColA;
	public Color GlowColB;
		
	public AudioSource Audio;	
	public UiFade[] LegalElements;

	float tTotal = 1f;

	Rect orig;
	Rect origG;	
	Rect origFxB;	
	float tOffset;
	
	[HideInInspector] public bool done;
	[HideInInspector] public bool logoDone;	
	[HideInInspector] public bool startLegal;
	

	
	void Start()
	{
		tTotal = Audio.clip.length;		
		orig = Icon.pixelInset;	
		origG = Glow.pixelInset;
		origFxB = FxB.pixelInset;
		tOffset = Time.time;		
	}


	void Update()
	{
		if (!logoDone) {	
			// Mathf.Lerp clamps t, so slowLerp reaches 1 after one second. Adding RMS lets lerp
			// climb up to 2, and the glow colour and Fx alpha use lerp - 1, so they show only
			// above 1. typeLerp starts half a second in and caps at 0.5.
			float slowLerp = Mathf.Lerp(0f, 1f, Time.time - tOffset);
			float typeLerp = Mathf.Lerp(0f, 0.5f, Time.time - tOffset - 0.5f);
			float lerp = Mathf.Clamp(slowLerp + gShort.RMS, 0f, 2f);
			
			Icon.pixelInset = new Rect(orig.x * lerp, orig.y * lerp, orig.width * lerp, orig.height * lerp);
			Glow.pixelInset = new Rect(origG.x * lerp, origG.y * lerp, origG.width * lerp, origG.height * lerp);
			FxB.pixelInset = new Rect(origFxB.x, origFxB.y * (gShort.RMS * 4 + 0.5f), origFxB.width, origFxB.height * (gShort.RMS * 4 + 0.5f));				
			Glow.color = Color.Lerp(GlowColA, GlowColB, lerp - 1);						
			FxB.color = FxA.color = new Color(0.5f, 0.5f, 0.5f, lerp - 1);
			TypeB.color = TypeA.color = new Color(0.5f, 0.5f, 0.5f, typeLerp - gShort.RMS * .75f);
			
			// With a 2 s clip, the logo phase ends 2.5 s after Start.
			logoDone = Time.time - tOffset >= tTotal + 0.5f;
		} else 
		if (logoDone && !startLegal) {
			// Set before starting the coroutine so it launches only once.
			startLegal = true;
			StartCoroutine(legalNow());
		}
	}


	System.Collections.IEnumerator legalNow()
	{
		Icon.enabled = Glow.enabled = FxA.enabled = FxB.enabled = 
		TypeA.enabled = TypeB.enabled = Associate.enabled = false;

		foreach (UiFade E in LegalElements) E.FadeIn();

		yield return new WaitForSeconds(3);
		done = true;
	}
}
