/*
 * Spawns one car, picked at random from WorldParkControl's list, at this spot once the transform
 * GamePlayHandler holds as pTrans comes within 150 units, and destroys it once that distance
 * passes 160. The 10-unit gap keeps the car from being spawned and destroyed over and over near
 * the edge, and ExternalControl marks it as owned by this spot.
 */
using UnityEngine;

public class ForceParkingNpc : MonoBehaviour 
{
	Transform my;
	GamePlayHandler gp;

	NpcParker ParkingCar = null;
	WorldParkControl wpc;
	
	void Start()
	{
		gp = FindObjectOfType<GamePlayHandler>();
		wpc = FindObjectOfType<WorldParkControl>();
		my = transform;
	}
	
	void Update() 
	{
		float distance = Vector3.Distance(my.position, gp.pTrans.position);
		
		if(ParkingCar == null)
		{
			if(distance <= 150f)
			{
				callParkingCar();
			}
		}
		else if(distance > 160f)
		{
			// The parked car counted itself in at Start but is under this spot's control, so its
			// count is given back here.
			wpc.Actives--;
			Destroy(ParkingCar.gameObject);
			ParkingCar = null;
		}
	}
	
	void callParkingCar()
	{
		
		// Jitters the spawn point by at most 0.35 units horizontally and the heading by up to 3
		// degrees either way.
		Vector3 fwdhit = Random.insideUnitSphere * 0.35f;
		Vector3 spawnPos = my.position + new Vector3(fwdhit.x, 0f, fwdhit.z);
		Quaternion spawnRot = my.rotation * Quaternion.AngleAxis(Random.Range(-3f, 3f), Vector3.up);
		
		int carNumber = Random.Range(0, wpc.availableCars.Length);
		GameObject instance = Instantiate(wpc.availableCars[carNumber], spawnPos, spawnRot);
		ParkingCar = instance.GetComponent<NpcParker>();
		ParkingCar.ExternalControl = true;
	}
}
