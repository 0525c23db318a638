using UnityEngine;
using System.Collections;

/// <summary>
/// Slides its GUITexture or GUIText out of sight (shwubbleOut) and back to its
/// place (shwubbleIn). StartPosition is the viewport x the element slides out
/// to and comes in from. An element slid out is not enabled, so it takes no click.
/// </summary>
public class UiShwubble : MonoBehaviour
{
	#region Public

	public float StartPosition = -0.5f;
	public float TravelDuration = 0.4f;
	/// <summary>
	/// Starts out of sight and slides in by itself.
	/// </summary>
	public bool AutomaticStart;
	/// <summary>
	/// Starts out of sight and waits for shwubbleIn.
	/// </summary>
	public bool StartHidden;

	#endregion

	#region Private

	Vector3 home;
	bool isIn = true;
	int order;

	#endregion

	void Awake ()
	{
		home = transform.localPosition;
		if (AutomaticStart || StartHidden) {
			placeOut ();
			setVisible (false);
			isIn = false;
		}
	}

	void Start ()
	{
		if (AutomaticStart) {
			shwubbleIn ();
		}
	}

	public void shwubbleIn ()
	{
		if (isIn) return;
		isIn = true;
		StartCoroutine (slide (transform.localPosition, home, true, ++order));
	}

	public void shwubbleOut ()
	{
		if (!isIn) return;
		isIn = false;
		Vector3 target = home;
		target.x += StartPosition - (transform.parent ? transform.parent.TransformPoint (home) : home).x;
		StartCoroutine (slide (transform.localPosition, target, false, ++order));
	}

	void placeOut ()
	{
		Vector3 p = transform.position;
		transform.position = new Vector3 (StartPosition, p.y, p.z);
	}

	void setVisible (bool state)
	{
		if (GetComponent<GUITexture> ()) GetComponent<GUITexture> ().enabled = state;
		if (GetComponent<GUIText> ()) GetComponent<GUIText> ().enabled = state;
	}

	/// <summary>
	/// A newer slide replaces a running one; an element slid in is enabled from the end of
	/// the frame it was called in (a click tested later in that frame misses it), one slid
	/// out is disabled at the end.
	/// </summary>
	IEnumerator slide (Vector3 from, Vector3 to, bool show, int myOrder)
	{
		if (show) {
			yield return new WaitForEndOfFrame ();
			if (myOrder != order) yield break;
			setVisible (true);
		}
		float timeStamp = Time.time;
		float lerp = 0f;
		while (lerp < 1f && myOrder == order) {
			lerp = (Time.time - timeStamp) / Mathf.Max (0.001f, TravelDuration);
			transform.localPosition = Vector3.Lerp (from, to, lerp);
			yield return new WaitForEndOfFrame ();
		}
		if (myOrder != order) yield break;
		transform.localPosition = to;
		if (!show) setVisible (false);
	}
}
