/*
 * Labels a UiTextureBuilder graphic with a child GUIText and manages up to three extra graphics:
 * an alternative image, a bar whose width shows a fraction, and a glow played by animation clips.
 * Start builds the text, chooses its font size from the screen size mode and the texture's
 * capability, and offsets it from the graphic according to anchor and alignment. Start also copies
 * the main graphic's pixel inset to the extra graphics. The public methods rely on the text, the
 * bar measurements and the flags that Start sets up, so they should only be called after it has
 * run.
 */
using UnityEngine;

[RequireComponent (typeof(UiTextureBuilder))]
public class UiLineInfo : MonoBehaviour
{
	public Vector3 GraphicPosition = new Vector3(0.5f,0.5f,1);
	public UiTextureBuilder AlternativeGraphic;
	public UiTextureBuilder BarEffect;
	public UiTextureBuilder GlowEffect;
	public bool LoadAltAtStart = true;
	public bool AlignTextRight = true;
	public float SizeLD = 1f;
	public float SizeMD = 1.6f;
	public float SizeHD = 2.15f;
	public bool GlowTest;
	public Vector2 GlowExpand;
	public AnimationClip GlowAnimPositive;
	public AnimationClip GlowAnimNegative;
	public AnimationClip GlowAnimLoop;
	public Vector2 OffsetInPercent;
	public string FontName;

	bool hasAlt,
		hasBar = true,
		hasGlow,
		glowCanShot,
		glowCanLoop;

	GUIText myText;
	UiTextureBuilder myRef;

	float	pivotX,
			pivotY,
			texWidth,
			texHeight,
			barFullPx,
			barStaticX,
			barStaticY,
			barStaticHeight,
			timeStamp;


	void Start ()
	{
		// GUI elements are placed by screen fraction, so (0.5, 0.5) centres the graphic; z orders
		// the GUI layers.
		transform.position = new Vector3 (GraphicPosition.x, GraphicPosition.y, GraphicPosition.z);

		GameObject myTextGameObject = new GameObject ("text");
		myTextGameObject.transform.parent = transform;
		// One higher in z than the graphic so the label draws above it; the bar and glow use 2 and
		// 3 for the same reason.
		myTextGameObject.transform.localPosition = new Vector3 (0, 0, GraphicPosition.z+1);
		myTextGameObject.transform.localRotation = Quaternion.identity;
		myTextGameObject.transform.localScale = Vector3.zero;
		
		myText = myTextGameObject.AddComponent<GUIText> ().GetComponent<GUIText> ();
		// Loads the font from the Resources folder under UI/Fonts/ by FontName; Resources.Load
		// returns null when no such font exists.
		myText.font = Resources.Load<Font> ("UI/Fonts/"+FontName);
		
		myRef = GetComponent<UiTextureBuilder> ();
		
		texWidth = myRef.width;
		texHeight = myRef.height;
		hasAlt = AlternativeGraphic != null;
		hasBar = BarEffect != null;
		hasGlow = GlowEffect != null;
		glowCanShot = GlowAnimPositive != null;
		glowCanLoop = GlowAnimLoop != null;
		
		myText.alignment = AlignTextRight ? TextAlignment.Right : TextAlignment.Left;
		// The anchor follows the alignment so the text grows away from its pivot point instead of
		// across it.
		switch (myText.alignment)
		{
			case TextAlignment.Right:
				myText.anchor = TextAnchor.MiddleRight;
				break;
			case TextAlignment.Left:
				myText.anchor = TextAnchor.MiddleLeft;
				break;
			default:
				myText.anchor = TextAnchor.MiddleRight;
				break;
		}

		float size = 1;

		UiTextureBuilder.Capabilities cap = myRef.Capable;

		// MD only uses SizeMD when the texture offers LowMedHigh, and HD falls back to SizeLD for
		// Low-only textures; with default values an HD screen gets 2.15, rounded up to font size
		// 3.
		switch (gSys.Info.SizeMode)
		{
			case ScreenSizes.LD:
				size = SizeLD;
				break;
			case ScreenSizes.MD:
				size = cap == UiTextureBuilder.Capabilities.LowMedHigh ? SizeMD : SizeLD;
				break;
			case ScreenSizes.HD:
				size = cap == UiTextureBuilder.Capabilities.Low ? SizeLD : SizeHD;
				break;
			default:
				size = SizeLD;
				break;
		}
		myText.fontSize = Mathf.CeilToInt (size);

		// The pivot puts the text's anchored edge on a graphic edge or centre; for a 200 px wide
		// graphic anchored Left with right-aligned text, pivotX is 200, so the text ends at the
		// graphic's right edge.
		switch (myRef.AnchorAt)
		{
			case UiTextureBuilder.Anchors.Left:
				switch (myText.alignment)
				{
					case TextAlignment.Right:
						pivotX = myRef.width;
						break;
					case TextAlignment.Left:
						pivotX = 0;
						break;
					default:
						pivotX = 0;
						break;
				}
				break;
			case UiTextureBuilder.Anchors.Right:
				switch (myText.alignment)
				{
					case TextAlignment.Right:
						pivotX = 0;
						break;
					case TextAlignment.Left:
						pivotX = -myRef.width;
						break;
					default:
						pivotX = 0;
						break;
				}
				break;
			case UiTextureBuilder.Anchors.CenterTop:
				switch (myText.alignment)
				{
					case TextAlignment.Right:
						pivotX = myRef.width*0.5f;
						pivotY = -myRef.height*0.5f;
						break;
					case TextAlignment.Left:
						pivotX = -myRef.width*0.5f;
						pivotY = -myRef.height*0.5f;
						break;
					// Only the left and right alignments set pivotY here; any other value leaves
					// pivotY at zero.
					default:
						pivotX = 0;
						break;
				}
				break;
			case UiTextureBuilder.Anchors.CenterBottom:
				switch (myText.alignment)
				{
					case TextAlignment.Right:
						pivotX = myRef.width*0.5f;
						pivotY = myRef.height*0.5f;
						break;
					case TextAlignment.Left:
						pivotX = -myRef.width*0.5f;
						pivotY = myRef.height*0.5f;
						break;
					default:
						pivotX = 0;
						break;
				}
				break;
		}
		
		// OffsetInPercent is a fraction of the texture size, so 0.1 on a 200 px wide graphic moves
		// the text 20 px further right.
		myText.pixelOffset = new Vector2 (pivotX+myRef.width*OffsetInPercent.x, pivotY+myRef.height*OffsetInPercent.y);
		
		
		if (hasAlt)
		{
			AlternativeGraphic.my.pixelInset = myRef.my.pixelInset;
			
			// With LoadAltAtStart true the original is hidden and the alternative shown.
			switchGraphic (!LoadAltAtStart);
		}
		
		if (hasBar)
		{
			BarEffect.transform.localPosition = Vector3.forward*2f;
			BarEffect.my.pixelInset = myRef.my.pixelInset;
			// Remembers the full bar width and position so setBarPercentage can redraw only the
			// width; the bar starts empty.
			barFullPx = BarEffect.my.pixelInset.width;
			barStaticX = BarEffect.my.pixelInset.x;
			barStaticY = BarEffect.my.pixelInset.y;
			barStaticHeight = BarEffect.my.pixelInset.height;
			setBarPercentage (0f, 0f);
		}
		
		if (hasGlow)
		{
			GlowEffect.transform.localPosition = Vector3.forward*3f;
			GlowEffect.my.pixelInset = myRef.my.pixelInset;
			// The glow starts fully transparent; only its animation clips make it visible.
			GlowEffect.my.color = Color.clear;

			// The animation is added when the positive or the loop clip is set, with each clip
			// that is set; the one-shot and loop methods check these flags.
			if (glowCanShot || glowCanLoop)
			{
				GlowEffect.gameObject.AddComponent<Animation>();
				
				GlowEffect.GetComponent<Animation>().playAutomatically = false;
				if (glowCanShot) GlowEffect.GetComponent<Animation>().AddClip (GlowAnimPositive, GlowAnimPositive.name);
				if (GlowAnimNegative) GlowEffect.GetComponent<Animation>().AddClip (GlowAnimNegative, GlowAnimNegative.name);
				if (glowCanLoop) GlowEffect.GetComponent<Animation>().AddClip (GlowAnimLoop, GlowAnimLoop.name);
			}
		}
	}

	public void setText(string message)
	{
		myText.text = message;
	}


	/// <summary>
	/// Requires AlternativeGraphic to be assigned, since both graphics are switched, in opposite
	/// states.
	/// </summary>
	public void switchGraphic(bool original)
	{
		myRef.my.enabled = original;
		AlternativeGraphic.my.enabled = !original;
	}

	public void setBarPercentage(float valueZeroToOne, float minTreshold)
	{
		if (hasBar)
		{
			if (valueZeroToOne < minTreshold)
			{
				valueZeroToOne = 0;
			}
			// Mathf.Lerp clamps to 0..1; with a full width of 300 px, 0.4 draws 120 px, and 0.04
			// under a 0.05 threshold draws nothing.
			float drawWidth = Mathf.Lerp (0,barFullPx,valueZeroToOne);
			
			BarEffect.my.pixelInset = new Rect(barStaticX,barStaticY,drawWidth,barStaticHeight);
		}
	}

	public void glowOncePositive()
	{
		if (glowCanShot)
			GlowEffect.GetComponent<Animation>().Play(GlowAnimPositive.name);
	}

	public void glowOnceNegative()
	{
		// The negative clip plays only when a positive clip is also assigned, because glowCanShot
		// is checked as well.
		if (glowCanShot && GlowAnimNegative)
			GlowEffect.GetComponent<Animation>().Play(GlowAnimNegative.name);
	}

	public void glowLoop()
	{
		if (glowCanLoop)
		{
			// Repeated calls leave a running loop alone instead of restarting it.
			if (!GlowEffect.GetComponent<Animation> ().IsPlaying (GlowAnimLoop.name))
			{
				GlowEffect.GetComponent<Animation> ().Play (GlowAnimLoop.name);
			}
		}
	}
	
	public void glowHideImmediate()
	{
		// The Animation component exists only when a positive or loop clip was set in Start, hence
		// the check.
		if (GlowEffect.GetComponent<Animation>())
			GlowEffect.GetComponent<Animation>().Stop();
	}
}
