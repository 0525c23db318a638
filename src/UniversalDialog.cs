/*
 * Shows a modal dialog laid out around the Reference frame texture. Start finds the shared
 * UiClickManager, positions every button and label relative to the frame's pixel size, and can
 * grow the frame open before it accepts clicks. Each frame, Update turns a click release over a
 * button into that button's Respond code in respond. The dialog destroys itself once respond is
 * set and either allowDestroy or Autonomous is true. Callers fill the labels through setInfos and
 * swap button images through applySwitch.
 */
using UnityEngine;

public class UniversalDialog : MonoBehaviour 
{
	[System.Serializable]
	public class UiGraphicData 
	{	
		public GUITexture Graphic;
		public GUITexture SwitchGraphic;
		public Vector2 LocalPlacement;
		public string Name = string.Empty;
		/// <summary>
		/// Copied into respond when this graphic is hit. Update only acts on values above 0, so 0
		/// means no answer. A click outside the frame also produces 1.
		/// </summary>
		public int Respond = 0;
		public bool Clickable = true;
	}

	
	[System.Serializable]
	public class UiTextData 
	{	
		public GUIText Text;
		public Vector2 LocalPlacement;
		public Color color;
		public string Name = string.Empty;
		/// <summary>
		/// Put in front of the info text, not after it. It is only applied when SuffixDE is
		/// non-empty, so an entry with only SuffixEN gets no prefix.
		/// </summary>
		public string SuffixDE = string.Empty;
		public string SuffixEN = string.Empty;
	}

	public bool Animate = true;
	public bool ClickOutsideToClose = false;	
	public bool Autonomous = false;	
	public UiGraphicData[] GraphicElements = new UiGraphicData[2]{
		new UiGraphicData() {
			Name = "ButtonClose",
			Graphic = null,
			SwitchGraphic = null,
			LocalPlacement = new Vector2(-.26f, -.375f),
			Clickable = true,
			Respond = 1
		},	
		new UiGraphicData() {
			Name = "ButtonConfirm",
			Graphic = null,
			SwitchGraphic = null,
			LocalPlacement = new Vector2(.26f, -.375f),
			Clickable = true,
			Respond = 2
		}
	};
		
	public UiTextData[] TextElements = new UiTextData[3]{
		new UiTextData() {
			Name = "ProductName",
			Text = null,
			LocalPlacement = new Vector2(0f, .1f),
			color = Color.white,
			SuffixDE = string.Empty,
			SuffixEN = string.Empty
		},	
		new UiTextData() {
			Name = "Price",
			Text = null,
			LocalPlacement = new Vector2(0f, -.1f),
			color = Color.white,
			SuffixDE = "Preis: ",
			SuffixEN = "Price: "
		},	
		new UiTextData() {
			Name = "Caption",
			Text = null,
			LocalPlacement = new Vector2(0f, .41f),
			color = Color.white,
			SuffixDE = string.Empty,
			SuffixEN = string.Empty
		}	
	};
	
	[HideInInspector] public int respond = 0;
	[HideInInspector] public int storeValue = 0;
	/// <summary>
	/// Unless Autonomous is on, an answered dialog stays alive until this is set, so respond can
	/// still be read.
	/// </summary>
	[HideInInspector] public bool allowDestroy = false;
	
	public GUITexture Reference;
	
	/// <summary>
	/// Stays false during the blend-in, so clicks are ignored and the dialog cannot close yet.
	/// </summary>
	bool ready;
	
	UiClickManager cm;	


	void Awake()
	{
		// Every Text must be assigned, or this throws before Start runs.
		foreach (UiTextData D in TextElements) D.Text.color = D.color;
	}

	void Start () 
	{
		if (FindObjectOfType<UiClickManager>()) {
			cm = FindObjectOfType<UiClickManager>();
		} else {
			Debug.LogError("[UniversalDialog]: <UiClickManager> not found. Make sure this component is available anywhere.");
			Destroy(this.gameObject);
		}
			
		arrange();
		
		// Without the blend-in the dialog takes clicks at once.
		if (Animate) StartCoroutine(blendIn(Reference.pixelInset));
		else ready = true;
	}


	void Update() 
	{
		if (ready && cm.Clicked) {
			// There is no break, so when graphics overlap at the release point, the last match in
			// the array wins.
			foreach (UiGraphicData I in GraphicElements) if (I.Graphic.HitTest(cm.releasePixel)) respond = I.Respond;
			// Runs after the button check, so a hit on a button lying outside the frame still ends
			// as 1.
			if (ClickOutsideToClose && !Reference.HitTest(cm.releasePixel)) respond = 1;
		}
		
		if (ready && respond > 0 && allowDestroy) Destroy(this.gameObject);
		if (Autonomous && ready && respond > 0) Destroy(this.gameObject);
	}	


	public void setInfos(string[] infosByIndex)
	{
		bool de = gSys.Info.SysLang == "German";
		
		// The lengths must match exactly; otherwise nothing is written.
		if (TextElements.Length != infosByIndex.Length) {
			Debug.LogError("[UniversalDialog]: 'setInfo()' overloaded string[].length is not equal to TextElements.Length!");
			return;
		}
		
		for (int i = 0, imax = TextElements.Length; i < imax; i++) {	
			// The German or English prefix is picked by SysLang. For example, the Price entry in
			// English with "12" shows "Price: 12", while ProductName shows the raw string.
			TextElements[i].Text.text = (TextElements[i].SuffixDE.Length > 0 ? (de ? TextElements[i].SuffixDE : TextElements[i].SuffixEN) : string.Empty) + infosByIndex[i];
		}
	}
	
	
	public void applySwitch(int findByResponderIndex, bool state)
	{
		foreach (UiGraphicData I in GraphicElements) {
			// Only entries with a SwitchGraphic toggle. A true state shows Graphic and false shows
			// SwitchGraphic, and every entry sharing the code switches.
			if (I.Respond == findByResponderIndex && I.SwitchGraphic) {
				I.Graphic.enabled = state;
				I.SwitchGraphic.enabled = !state;
			}
		}
	}


	void arrange()
	{
		int width = Screen.width, height = Screen.height;
		float frameWidth = Reference.pixelInset.width, frameHeight = Reference.pixelInset.height;
		float depth = Reference.transform.localPosition.z + 2;
		
		foreach (UiGraphicData I in GraphicElements) {	
			// LocalPlacement is a fraction of the frame's pixel size, which is then divided by the
			// screen size to get viewport units. A 400 px frame on an 800 px screen with x .26
			// gives 0.13. The +2 depth places elements in front of the frame.
			I.Graphic.transform.localPosition = new Vector3(frameWidth * I.LocalPlacement.x / width, frameHeight * I.LocalPlacement.y / height, depth);
			
			if (I.SwitchGraphic) I.SwitchGraphic.transform.localPosition = new Vector3(frameWidth * I.LocalPlacement.x / width, frameHeight * I.LocalPlacement.y / height, depth);
		}		
		
		foreach (UiTextData I in TextElements) {
			I.Text.transform.localPosition = new Vector3(frameWidth * I.LocalPlacement.x / width, frameHeight * I.LocalPlacement.y / height, depth);
		}
	}	


	System.Collections.IEnumerator blendIn(Rect reflect)
	{
		// The frame collapses to an empty rect, waits half a second, then grows. y moves from
		// -reflect.y to reflect.y while the height grows from 0. The lerp rises by 3 per second
		// and Mathf.Lerp clamps it, so after about a third of a second the frame is exactly its
		// original rect.
		Reference.pixelInset = new Rect();
		yield return new WaitForSeconds(0.5f);
		float timeStamp = Time.time;
		float lerp = 0f;
		while (lerp < 1f) {
			lerp = (Time.time - timeStamp) * 3;
			Reference.pixelInset = new Rect(reflect.x, Mathf.Lerp(-reflect.y, reflect.y, lerp), reflect.width, Mathf.Lerp(0f, reflect.height, lerp));												
			yield return new WaitForEndOfFrame();
		}	
		ready = true;
	}
}
