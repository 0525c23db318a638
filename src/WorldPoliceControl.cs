/*
 * Flags a violation when the player's car exceeds 60 kmh or has touched a police car. A coroutine
 * then checks once a second and clears the violation, cooldown and touch flag once Pursuer is zero
 * or below.
 */
using UnityEngine;
using System.Collections;

public class WorldPoliceControl : MonoBehaviour {

	
	void Start () {
		player = FindObjectOfType<CarBehavior>();
	}
	bool violationCD;
	public bool Violation;
	public Transform ViolationTarget;
	public int Pursuer;
	[HideInInspector]public CarBehavior player;
	
	void Update () {
		if(player.kmh > 60 || player.touchedPoliceCar){
			if(!violationCD){
				Violation = violationCD = true;
				StartCoroutine(ViolationCancel());
			}
		}
	}
	
	IEnumerator ViolationCancel () {
		while(Violation){
			yield return new WaitForSeconds(1);
			if(Pursuer <= 0) Violation = violationCD = player.touchedPoliceCar = false;
		}
	}
	
}
