/*
 * Keyboard test rig: arrow keys set a spin speed, the transform rolls about its right axis, and
 * particles emit while spinning.
 */
using UnityEngine;

public class TempSkidControl : MonoBehaviour {
	public ParticleSystem mySys;
	public float speed;
	private Transform my;
	
	// Use this for initialization
	void Start () {
		my = transform;	
	}
	
	// Update is called once per frame
	void Update () {
	
		if(Input.GetKeyDown(KeyCode.UpArrow)) speed += 2;
		// Clamping happens only here, so speeds above 20 drop to 20.
		if(Input.GetKey(KeyCode.DownArrow)) speed = Mathf.Clamp(speed - Time.deltaTime, 0, 20);
		if(Input.GetKeyDown(KeyCode.Space)) speed = 0;
		
		my.RotateAround(my.position, my.right, speed);
		skidProcess();
	}
	
	private void skidProcess(){
		mySys.enableEmission = speed > 0;
	}
}
