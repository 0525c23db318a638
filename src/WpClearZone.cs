using UnityEngine;
/// <summary>
/// aux-component for checking if the environment around path-waypoints is clear of physical objects
/// </summary>
[RequireComponent(typeof(BoxCollider))]
public class WpClearZone : MonoBehaviour {

	public NpcWaypoint connectedWp;
	/// <summary>
	/// Any rigidbody inside blocks the waypoint; any exit clears it, even while another body is
	/// still inside.
	/// </summary>
	void OnTriggerStay(Collider col){
		if(col.attachedRigidbody != null) connectedWp.isZoneClear = false;
	}
	void OnTriggerExit(){
		connectedWp.isZoneClear = true;
	}
}
