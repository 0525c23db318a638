/*
 * Drives a police car each physics step in one of three tasks. Outside Manual, FixedUpdate first
 * measures the distance to the player and removes the car when it is too far, stuck or fallen. It
 * then switches between Normal and Pursue by the supervisor's Violation flag, counting pursuers on
 * WorldPoliceControl. Normal follows a chain of tile waypoints and slows for obstacles found by
 * frontalDistance; Pursue aims at points around the player and uses raycastAll for reversing and
 * for steering away from walls; Manual reads the keyboard. Every task writes its results to
 * NpcEngine's Gas, Brake, Steer and Reverse.
 */
using UnityEngine;

public class NpcPolice : MonoBehaviour {
	
	[System.Serializable]
	public class NavigationProps{
		public Transform player;
		public Transform me;
		public Transform Point;
		public Transform rayPointF;
		public Transform rayPointFL;
		public Transform rayPointFR;
		public Transform rayPointR;
		public Transform rayPointC;

		/// <summary>
		/// The world point the car steers toward; deviationAngle and doNormal both read it.
		/// </summary>
		[HideInInspector]public Vector3 target =Vector3.zero;
		/// <summary>
		/// Filled by frontalDistance or raycastAll; a ray that missed leaves distance 0 and no
		/// collider.
		/// </summary>
		public RaycastHit hitFront,hitFrontLeft,hitFrontRight;
		public RaycastHit hitRear;
		public RaycastHit hitSideLeft;
		public RaycastHit hitSideRight;
		public RaycastHit hitDown;
		public RaycastHit hitLook;
	}
	
	public enum TaskCollection {
		Normal,
		Pursue,
		Manual
	}

	public TaskCollection Task;

	public NavigationProps Navi;
	
	/// <summary>
	/// Both are in km/h, like engine.Kmh: allowedSpeed is the limit taken from the starting
	/// waypoint, or 200 in pursuit, and wantedSpeed is the goal for the current step.
	/// </summary>
	private float wantedSpeed;
	private float allowedSpeed;

	private float brakeBySpeed;
	private float brakeByAngle;
	
	private float maxFrontalRayLength;
	/// <summary>
	/// Per-ray distances for the left, right and look rays in frontalDistance; 0 marks a ray whose
	/// hit does not count.
	/// </summary>
	private float[] fHitMatrix = new float[3];
	private float stuckTime;
	
	public Transform waypointCheck;
	
	/// <summary>
	/// Set each step outside Manual before the task runs, so doPursuit reads this step's value.
	/// </summary>
	private float ptmDist;
	
	private NpcEngine engine;
	private NpcFx fx;
	private NpcPoliceFx fxExtra;
	private TileProperties currentTile;
	private NpcWaypoint waypoint;
	private WorldPoliceControl policeControl;
	
	// Use this for initialization
	void Start () {
		engine = GetComponent<NpcEngine>();
		fx = GetComponent<NpcFx>();
		fxExtra = GetComponent<NpcPoliceFx>();
		// Manual cars skip the scene lookups, and FixedUpdate never reads Navi.me or Navi.player
		// for them.
		if ( Task != TaskCollection.Manual ) {	
			policeControl = GameObject.Find("Supervisor").GetComponent<WorldPoliceControl>();
			Navi.player = FindObjectOfType<CarBehavior>().transform;
			Navi.me = transform;				
		}
		wantedSpeed = 20;

	}
	
	// Update is called once per frame
	void FixedUpdate () {
		if ( Task != TaskCollection.Manual ) {		
			ptmDist = Vector3.Distance ( Navi.me.position, Navi.player.position);
			Vector3 dirX = (Navi.me.position - Navi.player.position).normalized;
			bool behind = Vector3.Dot ( dirX, Navi.player.forward) > 0;
			// Example: a car 100 units away in the player's facing direction stays, since that
			// side allows 250, but the same car on the other side is past 140 and is removed.
			if ( (behind == true && ptmDist > 250) || (behind == false && ptmDist > 140) || StuckFailCheck() || transform.position.y < -5) {
				if ( Task == TaskCollection.Pursue) {
					policeControl.Pursuer--;
				}
				Destroy ( gameObject);
				// The car stays until the end of the frame; no further physics step may count it
				// off again.
				enabled = false;
			}
			// Pursuit starts only within 80 units of the player. allowedSpeed also goes to 200, so
			// after a return to Normal that limit holds until a new starting waypoint is chosen.
			if ( policeControl.Violation && ptmDist < 80 && Task != TaskCollection.Pursue) {
				Task = TaskCollection.Pursue;
				fxExtra.mode =NpcPoliceFx.Mode.Slow;
				Navi.target = Navi.player.position;
				wantedSpeed = allowedSpeed = 200;
				policeControl.Pursuer++;
			} else if ( !policeControl.Violation && Task != TaskCollection.Normal) {
				Task = TaskCollection.Normal;
			}
		}
		switch ( Task ) {
			case TaskCollection.Normal:
				doNormal();
				break;
			case TaskCollection.Pursue:
				doPursuit();
				break;
			case TaskCollection.Manual:
				setupCarStats();
				break;
		}
	}
	
	/// <summary>
	/// With no waypoint, this only searches for one. Within 3 units of the target it moves to the
	/// next chain link, or clears the waypoint at the chain's end so the next step searches again
	/// from the tile below. A step that changes waypoint leaves Gas, Brake and Steer as they were.
	/// </summary>
	private void doNormal() {
		if ( !waypoint ) {
			setWaypoint();
		} else {
			if ( Vector3.Distance( Navi.me.position, Navi.target) < 3) {
				if ( waypoint.NextChainLink ) {
					waypoint = waypoint.NextChainLink;
					Navi.target = waypoint.transform.position;
				} else {
					waypoint = null;
				}
				return;
			} else {
				// Waypoints flagged minimizeNearCheck shorten the frontal rays from 45 to 15
				// units.
				maxFrontalRayLength = (waypoint && waypoint.minimizeNearCheck) ? 15 : 45;
				float fDist = frontalDistance();
				// Speed drops in proportion to how near the counted obstacle is, measured against
				// 25 units or the current km/h, whichever is larger. Example: allowedSpeed 50, Kmh
				// 40 and fDist 20 give 50 - 50*(1 - 20/40) = 25; fDist 0 means nothing counted, so
				// the goal stays 50.
				wantedSpeed = allowedSpeed - ( fDist > 0 ? allowedSpeed*(1 - Mathf.Clamp01 ( fDist/Mathf.Max ( 25, engine.Kmh))) : 0 );
				// Each km/h over the goal adds 0.05 brake, so 20 km/h over brakes fully; at or
				// below the goal the term is 0.
				brakeBySpeed = Mathf.Clamp01 ( ( engine.Kmh - wantedSpeed) * .05f);
				engine.Brake = wantedSpeed < 3 ? 1 : Mathf.Clamp01 ( brakeBySpeed);
				// Throttle falls as speed nears 1.4 times the goal and is cut by the brake.
				// Example: goal 50, Kmh 20 and no brake give 1 - 20/70, about 0.71.
				engine.Gas = Mathf.Clamp01 ( 1 - engine.Kmh/ (wantedSpeed*1.4f) - engine.Brake);
				// A 33 degree heading error gives full steer, and larger errors are clamped to -1
				// or 1.
				float steerVal = Mathf.Clamp ( deviationAngle () / 33f, -1, 1);
				engine.Steer = steerVal;
			}
		}
	}

	/// <summary>
	/// Chooses a target and a speed from where the car sits relative to the player: dirR is true
	/// when it is on the player's right, and dirF when it is ahead of the player's facing.
	/// </summary>
	private void doPursuit () {
		float kmh = policeControl.player.kmh;
		Vector3 dirX = (Navi.me.position - Navi.player.position).normalized;
		bool dirR =  Vector3.Dot ( dirX, Navi.player.right) > 0;
		bool dirF = Vector3.Dot ( dirX, Navi.player.forward) > 0;		
		// The cars count as heading the same way when the angle between their headings is under
		// 89 degrees, to either side.
		bool angleEqual =  Mathf.Abs ( Mathf.DeltaAngle ( Navi.me.rotation.eulerAngles.y, Navi.player.rotation.eulerAngles.y)) < 89;
		if ( ptmDist > 20) {
			if ( !dirF) {
				// The side offset is 2.5 units from 10 units away and shrinks to 0.5 at contact,
				// on the car's own side of the player. Beyond 30 units the goal is 200; closer, it
				// is twice the player's km/h plus 20, less a share that grows as the gap closes.
				// Example: the player at 50 km/h and 25 units away gives 120.
				float offset = 2.5f - 2*Mathf.Clamp01(1-(ptmDist/10.0f));
				Navi.target = Navi.player.position + (dirR == true ? Navi.player.right * offset : -Navi.player.right * offset);
				wantedSpeed = (ptmDist > 30) ? 200 : ((kmh+10)*2) - kmh*Mathf.Clamp01(1-(ptmDist/10.0f));
			} else {
				if ( angleEqual) {
					// Ahead and facing the same way: drive straight on at 65% of the player's
					// km/h, but never under 15.
					Navi.target = Navi.me.position + Navi.me.forward*10;
					wantedSpeed = Mathf.Max ( 15, kmh*.65f);
				} else {
					Navi.target =Navi.player.position;
					// This branch runs only beyond 20 units, so 30 minus the distance is below 10
					// and the goal is always 10.
					wantedSpeed = Mathf.Max ( 10, 30 - ptmDist);
				}
			}
		} else {
			// Within 20 units the same side target is used, and the 200 case cannot occur.
			// Example: the player at 50 km/h and 5 units away gives 120 - 50*0.5 = 95 km/h, with a
			// 1.5 unit offset.
			float offset = 2.5f - 2*Mathf.Clamp01(1-(ptmDist/10.0f));
			Navi.target = Navi.player.position + (dirR == true ? Navi.player.right * offset : -Navi.player.right * offset);
			wantedSpeed = (ptmDist > 30) ? 200 : ((kmh+10)*2) - kmh*Mathf.Clamp01(1-(ptmDist/10.0f));
		}
		// Refresh all hits before decideReversing and overrideSteer read them this step.
		raycastAll ();
		engine.Reverse = decideReversing();
		
		float dev =  deviationAngle ();
		brakeBySpeed = Mathf.Clamp01 ( ( engine.Kmh - wantedSpeed) *.05f);
		// Brake for the turn, to either side, only when the angle is past full steering lock and
		// speed is above 15 km/h; at twice the lock angle this adds 0.2.
		if ( Mathf.Abs ( dev) > engine.maxSteerAngle && engine.Kmh > 15) {
			brakeByAngle = Mathf.Clamp01 ( Mathf.Abs ( dev)/engine.maxSteerAngle/10.0f);
		} else {
			brakeByAngle = 0;
		}
		// A goal under 3 km/h brakes fully, whatever the other terms are.
		engine.Brake = wantedSpeed < 3 ? 1 : Mathf.Clamp01 ( brakeBySpeed + brakeByAngle);
		// Reversing uses a fixed half throttle.
		engine.Gas = engine.Reverse == false ? Mathf.Clamp01 ( 1 - engine.Kmh/ (wantedSpeed*1.4f) - engine.Brake) : .5f;
		float steerVal = Mathf.Clamp ( dev / 33f, -1, 1);
		// The wall push from overrideSteer is subtracted from the target steer; in reverse the
		// combined value is negated.
		engine.Steer = (engine.Reverse == false) ? steerVal - overrideSteer() : (steerVal-overrideSteer()) * -1;
		
		// Between 50 and 70 km/h the siren keeps its current speed mode, so it does not toggle
		// near a single threshold.
		if ( engine.Kmh > 70 && fxExtra.mode != NpcPoliceFx.Mode.Fast) {
			fxExtra.mode = NpcPoliceFx.Mode.Fast;
		} else if ( engine.Kmh < 50 && fxExtra.mode != NpcPoliceFx.Mode.Slow) {
			fxExtra.mode = NpcPoliceFx.Mode.Slow;
		}
	}
	
	/// <summary>
	/// Turns Point toward the target, moves the waypointCheck marker there, and returns the signed
	/// yaw from the car's heading to that direction, from -180 to 180. Point keeps this aim, so in
	/// doNormal the look ray cast by frontalDistance, which runs first, follows the aim from the
	/// previous step.
	/// </summary>
	private float deviationAngle() {
		Navi.Point.LookAt ( Navi.target);
		waypointCheck.position = Navi.target;
		return Mathf.DeltaAngle(Navi.me.rotation.eulerAngles.y , Navi.Point.rotation.eulerAngles.y );
	}

	private float overrideSteer() {
		// Side hits closer than 3 units and front hits closer than 10 push the steering away from
		// that side; front hits count half. A ray that missed reports distance 0 and pushes nothing.
		float fSteer = ((Navi.hitSideRight.collider ? 1- (Mathf.Clamp01 ( Navi.hitSideRight.distance/3.0f)) : 0) + ((Navi.hitFrontRight.collider ? 1- (Mathf.Clamp01 ( Navi.hitFrontRight.distance/10.0f)) : 0)*.5f) );
		float sternSteer = (((Navi.hitSideLeft.collider ? 1- (Mathf.Clamp01 ( Navi.hitSideLeft.distance/3.0f)) : 0)+((Navi.hitFrontLeft.collider ? 1- (Mathf.Clamp01 ( Navi.hitFrontLeft.distance/10.0f)) : 0)*.5f) )*-1f);

		// Example: a right side hit at 1.5 units gives 0.5, and a front-right hit at 5 units adds
		// 0.25, for 0.75 before any left terms are subtracted.
		return (fSteer + sternSteer);
	}

	/// <summary>
	/// Averages only the front rays that hit, since a miss reports 0. Example: front 4, left missed
	/// and right 5 give 4.5, so the car reverses if the front ray hit something not tagged Player
	/// while it is under 15 km/h.
	/// </summary>
	private bool decideReversing() {
		float distF = Navi.hitFront.distance;
		float distFL = Navi.hitFrontLeft.distance;
		float distFR = Navi.hitFrontRight.distance;
		int cnt = 0;
		if ( distF > 0) {
			cnt++;
		}
		if ( distFL > 0) {
			cnt++;
		}
		if ( distFR > 0) {
			cnt++;
		}
		float sum = cnt > 0 ? (distF + distFL + distFR) / cnt : 0;
		bool front = Navi.hitFront.collider && Navi.hitFront.collider.tag == "Player";
		if ( sum != 0 && sum < 6 && Navi.hitFront.collider && front == false && engine.Kmh < 15) { 
			return true;
		} else if ( sum > 12){
			return false;
		}
		return false;
	}

	private void setWaypoint() {
		// Looks up to 50 units straight down from rayPointC; the tile is the TileProperties on the
		// parent of the collider that was hit.
		if ( Physics.Raycast ( Navi.rayPointC.position, -Navi.rayPointC.up, out Navi.hitDown, 50) && Navi.hitDown.collider && Navi.hitDown.collider.transform.parent && Navi.hitDown.collider.transform.parent.GetComponent<TileProperties>()) {
			currentTile = Navi.hitDown.collider.transform.parent.GetComponent<TileProperties>();
			if ( currentTile) {
				// The route starts at the tile's nearest waypoint that runs the car's way.
				waypoint = null;
				foreach ( NpcWaypoint point in currentTile.AllWaypoints) {
					// Only waypoints within 80 degrees of the car's forward are candidates, and
					// the nearest of them wins. With none, the method returns with waypoint still
					// null, so the search repeats next step.
					if ( Vector3.Angle ( point.transform.forward, Navi.me.forward) < 80 && (!waypoint || Vector3.Distance ( Navi.me.position, point.transform.position) < Vector3.Distance ( Navi.me.position, waypoint.transform.position))) waypoint = point;
				}
				if ( !waypoint) return;
				Navi.target = waypoint.transform.position;
				// The limit and blinker come only from this starting waypoint; later chain steps
				// in doNormal keep them.
				allowedSpeed = waypoint.KmhLimit;
				switch ( waypoint.FxOrder ) {
					case NpcWaypoint.FxOrders.None:
						break;
					case NpcWaypoint.FxOrders.BlinkLeft:
						fx.BlinkMode = NpcFx.BlinkModes.Left;
						break;
					case NpcWaypoint.FxOrders.BlinkRight:
						fx.BlinkMode = NpcFx.BlinkModes.Right;
						break;
					case NpcWaypoint.FxOrders.DisableBlinker:
						fx.BlinkMode = NpcFx.BlinkModes.None;
						break;
				}
			}
		} else {
			// With no tile below, waypoint stays unset and doNormal calls this again next step.
			print (currentTile);
		}
	}

	/// <summary>
	/// Returns the first index of the smallest value, so ties keep the earlier index; an empty
	/// array throws on values[0].
	/// </summary>
	private int smallestIndexByValue ( float[] values) {
		float iSmall = values[0];
		int idx = 0;
		for ( int k=1,l=values.Length; k<l; k++) {
			if ( values[k] < iSmall) {
				iSmall = values[k];
				idx = k;
			}
		}
		return idx;
	}

	/// <summary>
	/// Casts three rays of maxFrontalRayLength from the left, right and Point origins. A hit counts
	/// only beyond 0.1 units, and only for a rigidbody or for a Stopper whose parent TrafficLight
	/// has stop set; anything else stores 0.
	/// </summary>
	private float frontalDistance() {
		if ( Physics.Raycast (Navi.rayPointFL.position, Navi.rayPointFL.forward, out Navi.hitFrontLeft, maxFrontalRayLength)) {
			if ( Navi.hitFrontLeft.distance > .1f) {
				if ( Navi.hitFrontLeft.rigidbody ) {
					fHitMatrix[0] = Navi.hitFrontLeft.distance;
				} else if ( Navi.hitFrontLeft.collider.tag == "Stopper") {
					if ( Navi.hitFrontLeft.collider.transform.parent.GetComponent<TrafficLight>().stop == true) {
						fHitMatrix[0] = Navi.hitFrontLeft.distance;
					} else {
						fHitMatrix[0] = 0;
					}
				} else {
					fHitMatrix[0] = 0;
				}
			} else {
				fHitMatrix[0] = 0;
			}
		} else {
			fHitMatrix[0] = 0;
		}

		if ( Physics.Raycast (Navi.rayPointFR.position, Navi.rayPointFR.forward, out Navi.hitFrontRight, maxFrontalRayLength)) {
			if ( Navi.hitFrontRight.distance > .1f) {
				if ( Navi.hitFrontRight.rigidbody ) {
					fHitMatrix[1] = Navi.hitFrontRight.distance;
				} else if ( Navi.hitFrontRight.collider.tag == "Stopper") {
					if ( Navi.hitFrontRight.collider.transform.parent.GetComponent<TrafficLight>().stop == true) {
						fHitMatrix[1] = Navi.hitFrontRight.distance;
					} else {
						fHitMatrix[1] = 0;
					}
				} else {
					fHitMatrix[1] = 0;
				}
			} else {
				fHitMatrix[1] = 0;
			}
		} else {
			fHitMatrix[1] = 0;
		}

		if ( Physics.Raycast (Navi.Point.position, Navi.Point.forward, out Navi.hitLook, maxFrontalRayLength)) {
			if ( Navi.hitLook.distance > .1f) {
				if ( Navi.hitLook.rigidbody ) {
					fHitMatrix[2] = Navi.hitLook.distance;
				} else if ( Navi.hitLook.collider.tag == "Stopper") {
					if ( Navi.hitLook.collider.transform.parent.GetComponent<TrafficLight>().stop == true) {
						fHitMatrix[2] = Navi.hitLook.distance;
					} else {
						fHitMatrix[2] = 0;
					}
				} else {
					fHitMatrix[2] = 0;
				}
			} else {
				fHitMatrix[2] = 0;
			}
		} else {
			fHitMatrix[2] = 0;
		}

		// When all three rays count, the nearest hit is returned; when some are 0, the farthest
		// counted hit is returned. Example: {0, 12, 30} returns 30, while {8, 12, 30} returns 8.
		float minFront = Mathf.Min ( fHitMatrix);
		
		float maxFront = Mathf.Max ( fHitMatrix);

		if ( minFront > 0) {
			return minFront;
		} else if ( maxFront > 0) {
			return maxFront;
		} else {
			return 0;
		}
	}
	
	private void raycastAll () {
		// Twenty-unit rays forward and to both sides; these overwrite the front-left and
		// front-right hits that frontalDistance also writes.
		Physics.Raycast (Navi.rayPointF.position, Navi.rayPointF.forward, out Navi.hitFront, 20);
		Physics.Raycast (Navi.rayPointFL.position, Navi.rayPointFL.forward, out Navi.hitFrontLeft, 20);
		Physics.Raycast (Navi.rayPointFR.position, Navi.rayPointFR.forward, out Navi.hitFrontRight, 20);
		Physics.Raycast (Navi.rayPointC.position, -Navi.rayPointC.right, out Navi.hitSideLeft, 20);
		Physics.Raycast (Navi.rayPointC.position, Navi.rayPointC.right, out Navi.hitSideRight, 20);
	}
	
	private bool allWheelsOnGround() {
		return true;
	}
	
	private bool StuckFailCheck() {
		// The car counts as stuck once stuckTime passes 6.
		if ( stuckTime > 6 ) {
			return true;
		}
		return false;
	}
	
	private void setupCarStats() {
		// Holding Up raises throttle by 3 per second, so it goes from 0 to full in about a third
		// of a second; releasing it drops throttle by 5 per second.
		if (Input.GetKey(KeyCode.UpArrow)) {
			engine.Gas += Time.deltaTime * 3;
		} else { 
			engine.Gas -= Time.deltaTime * 5;
		}
		engine.Gas = Mathf.Clamp01(engine.Gas);

		// Holding Down raises brake by 1 per second, and releasing it drops brake five times as
		// fast; both values are clamped to 0 to 1.
		if (Input.GetKey(KeyCode.DownArrow) && engine.Brake < 1) {
			engine.Brake += Time.deltaTime;
		} else if ( engine.Brake > 0) {
			engine.Brake -= Time.deltaTime * 5;
		}
		engine.Brake = Mathf.Clamp01(engine.Brake);

		engine.Steer = Input.GetAxis("Horizontal");
	}
}
