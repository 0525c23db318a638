/*
 * Shows a navigation hint and then removes it. After the fade's travel time plus showingTime, it
 * mirrors the shwubble start position and plays the out animations, then destroys itself once the
 * fade has finished.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class NaviHint : MonoBehaviour
{
	private UiShwubble shwubble;
	private UiFade fade;

	public float showingTime = 1f;

	// Start is called before the first frame update
	void Start()
    {
		shwubble = GetComponent<UiShwubble>();
		fade = GetComponent<UiFade>();

		StartCoroutine(delay(showingTime));
    }
	private IEnumerator delay(float showTime)
    {
		yield return new WaitForSeconds(fade.TravelDuration + showTime);
		shwubble.StartPosition = 1f - shwubble.StartPosition;
		shwubble.shwubbleOut();
		fade.FadeOut();

		yield return new WaitForSeconds(fade.TravelDuration + 0.1f);
		Destroy(gameObject);
	}
}
