/*
 * Drives the colour, scale and position of the object from the audio loudness that GetAudioData
 * stores in gShort.RMS. Each frame it adds each Range's result for that value to the original
 * colour, scale or position, and each effect runs only while its Using flag is set.
 */
using UnityEngine;

public class GlowPointAnimator : MonoBehaviour {
	/// <summary>
	/// RX, GY and BZ act as red, green and blue for colour and as x, y and z for scale and
	/// position; Alpha is read only for colour.
	/// </summary>
	[System.Serializable]
	public class RangeData{
		public Range RX = new Range { Min = 0, Max = .5f};
		public Range GY = new Range { Min = 0, Max = .5f};
		public Range BZ = new Range { Min = 0, Max = .5f};
		public Range Alpha = new Range { Min = 0,Max = .5f};
	}
	
	public RangeData ColorVariance;
	public Color ColorOriginal = new Color(.5f,.5f,.5f,.5f);
	public bool UsingColorVariance = true;
	
	public bool UsingScaleVariance;
	public RangeData ScaleVariance;
	Vector3 scaleOriginal;
	
	public bool UsingPositionVariance;
	public RangeData PositionVariance;
	Vector3 posOriginal;
	
	void Start () {		
		// Base scale and position are captured once, so each frame's offsets are added to them
		// instead of piling up.
		scaleOriginal = transform.localScale;
		posOriginal = transform.localPosition;
	}
	
	void Update () {
		float s = gShort.RMS;
		if(UsingColorVariance){
			Color newColor = 
				new Color(ColorOriginal.r + ColorVariance.RX.Evaluate01(s), 
				          ColorOriginal.g + ColorVariance.GY.Evaluate01(s),
				          ColorOriginal.b + ColorVariance.BZ.Evaluate01(s),
				          ColorOriginal.a + ColorVariance.Alpha.Evaluate01(s));
		 	GetComponent<Renderer>().material.SetColor("_TintColor",newColor);
		}
		
		if(UsingScaleVariance){	
			Vector3 newScale = 
				new Vector3(scaleOriginal.x + ScaleVariance.RX.Evaluate01(s),
				            scaleOriginal.y + ScaleVariance.GY.Evaluate01(s),
				            scaleOriginal.z + ScaleVariance.BZ.Evaluate01(s));
			transform.localScale = newScale;					
		}
	
		if(UsingPositionVariance){
			Vector3 newPos = 
				new Vector3(posOriginal.x + PositionVariance.RX.Evaluate01(s),
				            posOriginal.y + PositionVariance.GY.Evaluate01(s),
				            posOriginal.z + PositionVariance.BZ.Evaluate01(s));
			transform.localPosition = newPos;					
		}
	}
}
