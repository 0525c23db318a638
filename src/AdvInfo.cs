/*
 * Shows a running timer followed by the active scene's name in angle brackets, centred at the
 * bottom of the screen, and refreshes it each frame until the player object reports death.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class AdvInfo : MonoBehaviour
{
	float tOffset;
	GUIText outText;
	string mName = string.Empty;
	GamePlayHandler gp;
	MissionHandler mh;
	
	void Start() {
		gp = FindObjectOfType<GamePlayHandler>();		
		mName = " <"+SceneManager.GetActiveScene().name+">";
		BuildTextField();
		// Starting the clock five seconds ahead makes the display begin at -5.0sec and read 0.0sec
		// five seconds after Start.
		tOffset = Time.time + 5;		
	}

	void Update() {
		if (outText != null && !gp.pGet.died) 
			outText.text = (Time.time - tOffset).ToString("N1")+"sec"+mName;
	}
	void BuildTextField() {
		GameObject go = new GameObject ("debugText");
		go.transform.position = new Vector3(.5f,0,0);
		go.AddComponent<GUIText>();
		outText = go.GetComponent<GUIText>();
		outText.fontSize = 20;
		outText.anchor = TextAnchor.LowerCenter;
		outText.alignment = TextAlignment.Center;
		outText.tabSize = 1;
		outText.font = Resources.Load<Font>("UI/Fonts/DebugFont");
		outText.material = outText.font.material;
	}
}
