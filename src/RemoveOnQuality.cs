/*
 * Destroys its object on wake whenever gSys.Info.Quality is false.
 */
using UnityEngine;

public class RemoveOnQuality : MonoBehaviour {
	private void Awake(){
		if(!gSys.Info.Quality) Destroy(gameObject);
	}
}
