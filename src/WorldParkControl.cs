using UnityEngine;
using System.Collections;

public class WorldParkControl : MonoBehaviour {

	public int Actives;
	public GameObject[] availableCars;
	[HideInInspector] public bool spawningInProgress;	
	Transform player;

	TileProperties requestingTile;

	
	/// <summary>
	/// ignoreProgress clears the busy flag so a request goes through even while another spawn is
	/// pending; null requesters and empty point lists are ignored.
	/// </summary>
	public void requestParkingCar(TileProperties requester, Transform[] points,bool left,bool intersection,bool ignoreProgress){	
		if(ignoreProgress) spawningInProgress = false;
		if(!spawningInProgress && requester != null && points.Length > 0){
			spawningInProgress = true;
			StartCoroutine(spawner(points,requester,left,intersection));
		}
	}
	/// <summary>
	/// Spawner subroutine, gathers data then spawns a parking car
	/// </summary>
	IEnumerator spawner(Transform[] points,TileProperties spawnTile,bool left,bool intersection){
		int rnd = Random.Range(0,points.Length);
		// Horizontal jitter of up to 0.35 units plus ±3° yaw keeps parked cars from lining up
		// exactly.
		Vector3 noise = Random.insideUnitSphere * .35f;
		Vector3 point =  points[rnd].position + new Vector3(noise.x,0,noise.z);
		
		Quaternion dir = points[rnd].rotation * Quaternion.AngleAxis(Random.Range(-3f,3f),Vector3.up);
		int car = Random.Range(0,availableCars.Length);
		// The check uses the unjittered point, so the jittered spawn spot itself is never tested.
		if(pointOk(points[rnd].position)){
			GameObject thisCar = Instantiate(availableCars[car],point,dir);
			
			NpcParker npcParker = thisCar.GetComponent<NpcParker>();
			// Side code passed to the parker: 2 for intersections, 0 for left, 1 for right.
			npcParker.Link(spawnTile, intersection ? 2 : left ? 0 : 1);
		}
		yield return new WaitForEndOfFrame();
		// Cleared one frame later so only one parked car can spawn per frame.
		spawningInProgress = false;
	}
	/// <summary>
	/// spawn position check
	/// </summary>
	bool pointOk(Vector3 pos){
		// Casts down from height 5 for 10 units, so ground between y=5 and y=-5 is found; only a
		// collider named "collider_base" counts.
		Vector3 orig = new Vector3(pos.x,5,pos.z);
		RaycastHit hit;
		if(Physics.Raycast(orig,Vector3.down,out hit,10)){
			if(hit.collider.name == "collider_base")
			return true;else return false;
		}
		return false;
	}
	
}
