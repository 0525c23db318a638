/*
 * Floating text popup: throwNow plays its animation, shows the renderer and lifts it while facing
 * the object named cam, with an optional shake, then deletes it one second after the animation
 * ends.
 */
using UnityEngine;
using System.Collections;

public class ThrowMessage : MonoBehaviour{
	private bool							align;
	private float							addHeight;
	private float							frameDelta;
	
	private float							flySpeed		= 0.01f;
	private Transform						cam;
	
	void Start(){
		cam = GameObject.Find("cam").transform;
	}
	
	public void throwNow(bool critical){
		if(critical){
			flySpeed = 0.0025f;
			StartCoroutine(rumblePos(0.2f));
		}
		
		GetComponent<Animation>().Play();
		align = GetComponent<Renderer>().enabled = true;
		StartCoroutine(smoothDelete());
	}
	
	// Update is called once per frame
	void Update(){
		if(align){
			frameDelta = Time.deltaTime;
			
			// addHeight accumulates and is added to y every frame, so the rise speeds up over
			// time.
			addHeight += frameDelta * flySpeed; //fly height
			transform.localPosition = new Vector3(transform.localPosition.x, transform.localPosition.y + addHeight, transform.localPosition.z);
			transform.LookAt(cam.position);
		}
	}
	
	private IEnumerator smoothDelete(){
		while(GetComponent<Animation>().isPlaying) yield return new WaitForEndOfFrame();

		yield return new WaitForSeconds(1);
		Destroy(gameObject);
	}
	
	private IEnumerator rumblePos(float duration){
		Vector3 spherical = Vector3.zero;
		while(duration > 0){
			// frameDelta is set only in Update, so the shake counts down by the last frame's delta.
			duration -= frameDelta;
			spherical = Random.insideUnitSphere * 0.25f;
			// Only x and z jitter, within 0.25 units, leaving y to the climb in Update.
			transform.localPosition = new Vector3(spherical.x, transform.localPosition.y, spherical.z);
			
			yield return new WaitForSeconds(0.01f);
		}
	}
}
