using UnityEngine;

public class RecordSyncDestory : MonoBehaviour {
	/// <summary>
	/// The supervisor.
	/// </summary>
	[HideInInspector]
	public Transform supervisor;
	
	// Update is called once per frame
	void Update(){
		// Unity's overloaded null check is true once the supervisor is destroyed, so the trail
		// dies with its owner.
		if(!supervisor) Destroy(gameObject);
	}
}
