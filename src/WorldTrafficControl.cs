/*
 * Takes offered spawn points and keeps one spawn running at a time. Each point is filtered by lane
 * direction, distance, side and player speed; the car is spawned after a 0.3 s wait and raycast
 * area check, picked by weighted ranges. Update publishes allowedCars and requestReady for
 * callers.
 */
using UnityEngine;
using System.Collections;

public class WorldTrafficControl : MonoBehaviour {
	
	public int allowedCars = 3;
	public int LaneToCountMultiplier = 3;
	public int minCarCount = 4;
	public int maxCarCount = 14;
	public int activeNpcs;
	[System.Serializable]
	public class CarParam{
		public string Name;
		public GameObject[] Prefabs;
		public Vector2 chance = new Vector2(0,1000);
	}
	public CarParam[] availableCars;
	[HideInInspector]public bool requestReady;
	bool spawningInProgress;
	bool filtering;	
	Range defaultRange = new Range {Min = 0,Max = 1};
	float lastDir;
	
	Transform posCheck;
	GamePlayHandler gp;
	Camera cam;
	
	public int requests;
	void Start () {	
		gp = FindObjectOfType<GamePlayHandler>();
		cam = FindObjectOfType<Camera>();
		
		// dev-helper object
		if(GameObject.Find("spawnPos")) posCheck = GameObject.Find("spawnPos").transform;
	}	
	
	void Update () {
		// With the default multiplier of 3, two lanes give 6 cars, while one lane gives 3, which
		// is raised to the minimum of 4.
		allowedCars =  Mathf.Clamp(gp.tileLanes * LaneToCountMultiplier, minCarCount,maxCarCount) ;
		
		requestReady = (activeNpcs < allowedCars && !spawningInProgress);
	}
	
	public void requestCarSpawn (Vector3 point,Quaternion direction,Vector3 fwd){
		requests ++;
		if(spawningInProgress) return;
		
		// opposite lanes should always differ in y angles
		if(!laneDirectionOk(direction.eulerAngles.y))return;
		
		bool spawn = false;		
		bool inFront = (Vector3.Dot((
			point - gp.pTrans.position).normalized, 
			gp.pTrans.forward) > 0);
		float distance = Vector3.Distance(gp.pTrans.position,point);
		// Below 50 kmh, lanes within 80 degrees of the player's heading spawn behind at 20 to 120
		// m and other lanes spawn ahead at 150 to 220 m. At higher speed, only points ahead at 150
		// to 220 m qualify.
		if(gp.pKmh < 50){
			if(inPlayerDir(direction,80)){			
				spawn = (!inFront && (distance > 20 && distance < 120));				
			}else{
				spawn = (inFront && (distance > 150 && distance < 220));			
			}
		}else{
			if(inFront){		
				spawn = (distance > 150 && distance < 220);
			}	
		}
		if(spawn){
				// fetch a reasonable position and create
				spawningInProgress = true;
				lastDir = direction.eulerAngles.y;
				StartCoroutine(spawnCar(point, direction, fwd));
		}
	}
	bool laneDirectionOk(float newY){
		// Away from intersections, a point whose heading exactly equals the last spawn's is
		// rejected; with no current tile, any heading passes.
		if(gp.currentTile && gp.currentTile.type != TileProperties.TileType.Intersection)
			return (newY != lastDir);
		
		return true;
	}
	bool inPlayerDir(Quaternion dir,float treshold){
		// DeltaAngle wraps the difference into -180..180, so headings 350 and 10 differ by 20 and
		// count as the same direction.
		float dot = Mathf.DeltaAngle(gp.pTrans.eulerAngles.y,dir.eulerAngles.y);		
		return (dot > -treshold && dot < treshold);
	}
	IEnumerator spawnCar(Vector3 point,Quaternion direction,Vector3 fwd){		
		GameObject car = randomCar();
		if(posCheck != null){
			posCheck.position = point;posCheck.rotation = direction;
		}
		yield return new WaitForSeconds(0.3f);
		
		if(areaOk(point,fwd)) Instantiate(car,point + Vector3.up * .5f, direction);
		spawningInProgress = false;	
	}
	
	bool areaOk(Vector3 pos,Vector3 forward){
		return (
			!Physics.Raycast(pos + Vector3.up,forward,4) &&
			!Physics.Raycast(pos + Vector3.up,-forward,6) 
			&& !Physics.Raycast(pos + Vector3.up * 4 , Vector3.down, 3));
	}
	
	GameObject randomCar(){
		// The last entry whose [x, y) range holds the roll wins, and index 0 is the fallback; for
		// ranges 0–700 and 700–1000, a roll of 850 picks entry 1.
		int regEntry = Random.Range(0,1000);
		int chartIndex = 0;
		for(int i = 0; i < availableCars.Length; i ++)	
			if(regEntry >= availableCars[i].chance.x && 
				regEntry < availableCars[i].chance.y) chartIndex = i;	
		
		
		if(availableCars[chartIndex].Prefabs.Length > 1){
			int altEntry =  Random.Range(0,availableCars[chartIndex].Prefabs.Length);
			return availableCars[chartIndex].Prefabs[altEntry];
		}
		return availableCars[chartIndex].Prefabs[0];
	}
}
