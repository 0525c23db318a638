using UnityEngine;

/// <summary>
/// A two-state button: StateOn shows while IsOn, StateOff otherwise; the visible
/// one is the enabled one. A change shows from the end of the frame it was made
/// in, so a click tested again in that frame still meets the old state.
/// </summary>
public class UiSwitchButton : MonoBehaviour
{
	#region Public

	public GUITexture StateOn;
	public GUITexture StateOff;
	public bool IsOn;

	#endregion

	#region Private

	bool shown = true;

	#endregion

	public void SetState (bool last_state_On)
	{
		IsOn = last_state_On;
	}

	/// <summary>
	/// True shows the button again, false hides both states.
	/// </summary>
	public void HideSmooth (bool show)
	{
		shown = show;
	}

	void LateUpdate ()
	{
		StateOn.enabled = shown && IsOn;
		StateOff.enabled = shown && !IsOn;
	}
}
