/*
 * After the first frame ends, moves the caption to the field texture's left edge and the value to
 * its right edge, inset by padding scaled 1, 1.6 or 2.15 by screen size. A non-zero CustomVertical
 * also lifts both texts.
 */
using UnityEngine;
using System.Collections;

public class StatisticField : MonoBehaviour {
	public GUIText Caption, Value;
	public float CustomVertical = 0f;
	public float CustomPosCap = 12f;
	public float CustomPosVal = 12f;

	void Start () {
		StartCoroutine (delay ());
	}

	IEnumerator delay () {
		yield return new WaitForEndOfFrame();
		
		float ratio = 0;
		
		switch (gSys.Info.SizeMode) {
			case ScreenSizes.LD: ratio = 1f;
				break;

			case ScreenSizes.MD: ratio = 1.6f;
				break;
			
			case ScreenSizes.HD: ratio = 2.15f;
				break;

			default: ratio = 1f;
				break;
		}
		
		// Example: width 400 with padding 12 on HD gives caption x -(400 - 25.8) / 2 = -187.1.
		Caption.pixelOffset = new Vector2 (-((GetComponent<GUITexture> ().pixelInset.width - CustomPosCap * ratio) * 0.5f), 0f);
		Value.pixelOffset = new Vector2 (((GetComponent<GUITexture> ().pixelInset.width - CustomPosVal * ratio) * 0.5f), 0f);
		
		if (CustomVertical != 0f) {
			Caption.pixelOffset = new Vector2 (Caption.pixelOffset.x, CustomVertical * ratio);
			Value.pixelOffset = new Vector2 (Value.pixelOffset.x, CustomVertical * ratio);
		}
	}

	public void setInfo(string caption, string values) {
		Caption.text = caption.ToUpper ();
		Value.text = values;
	}

	public void updateValue(string newValue) {
		Value.text = newValue;
	}
}
