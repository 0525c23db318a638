/*
 * Leaves a trail of arrow meshes along this object's path, one marker every Frequency seconds,
 * collected under a separate holder object.
 */
using UnityEngine;
using System.Collections;

public class RecordPath : MonoBehaviour{
	private Transform myStartPoint;
	public Mesh TraceArrow;
	public Material TraceMat;
	public float Frequency = 0.1f;
	public int Length = 300;

	// Use this for initialization
	void Start(){
		// The holder is unparented, so markers stay where they were dropped; RecordSyncDestory
		// removes it once this transform is gone.
		myStartPoint = new GameObject("_pathTrace_" + name).transform;
		myStartPoint.gameObject.AddComponent<RecordSyncDestory>();
		myStartPoint.GetComponent<RecordSyncDestory>().supervisor = transform;
		
		StartCoroutine(visualize());	
	}
	
	private IEnumerator visualize(){
		// Length 300 at 0.1 seconds spans about 30 seconds, then stops.
		for(int i = 0; i < Length; i++){
			GameObject go = new GameObject(i + "_pos");
			go.transform.position = transform.position;
			go.transform.rotation = transform.rotation;
			go.transform.localScale = new Vector3(0.3f, 0.3f, 0.3f);
			
			go.AddComponent<MeshFilter>();
			go.GetComponent<MeshFilter>().mesh = TraceArrow;
			
			go.AddComponent<MeshRenderer>();
			go.GetComponent<Renderer>().material = TraceMat;
			
			go.transform.parent = myStartPoint;
			
			yield return new WaitForSeconds(Frequency);
		}
	}
}
