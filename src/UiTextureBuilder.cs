using UnityEngine;

/// <summary>
/// Builds its GUITexture element for the screen size: the texture's size
/// for the current size mode, as far as the element is capable of it,
/// anchored at its position as AnchorAt says.
/// </summary>
[RequireComponent (typeof(GUITexture))]
public class UiTextureBuilder : MonoBehaviour
{
	#region Public

	/// <summary>
	/// The size modes the element has art for.
	/// </summary>
	public enum Capabilities { Low, LowMedHigh }

	/// <summary>
	/// Where the element's position sits on the element.
	/// </summary>
	public enum Anchors { Left, Right, CenterTop, CenterBottom }

	public Capabilities Capable;
	public Anchors AnchorAt;
	public float ScaleMD = 1.6f;
	public float ScaleHD = 2.15f;

	[HideInInspector] public GUITexture my;
	[HideInInspector] public float width, height;

	#endregion

	void Awake ()
	{
		my = GetComponent<GUITexture> ();

		// Only a capable element grows with the screen; the low size is kept otherwise.
		float scale = 1f;
		if (Capable == Capabilities.LowMedHigh) {
			switch (gSys.Info.SizeMode) {
				case ScreenSizes.MD: scale = ScaleMD; break;
				case ScreenSizes.HD: scale = ScaleHD; break;
			}
		}

		width = (my.texture ? my.texture.width : my.pixelInset.width) * scale;
		height = (my.texture ? my.texture.height : my.pixelInset.height) * scale;

		switch (AnchorAt) {
			case Anchors.Left:			my.pixelInset = new Rect (0f, -height * 0.5f, width, height); break;
			case Anchors.Right:			my.pixelInset = new Rect (-width, -height * 0.5f, width, height); break;
			case Anchors.CenterTop:		my.pixelInset = new Rect (-width * 0.5f, -height, width, height); break;
			case Anchors.CenterBottom:	my.pixelInset = new Rect (-width * 0.5f, 0f, width, height); break;
		}
	}
}
