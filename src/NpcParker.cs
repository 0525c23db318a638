/*
 * Keeps a parked car alive only while it stays near the player, and keeps two counts in step. The
 * supervisor's Actives is raised in Start and lowered before each self-destroy. A tile's per-slot
 * parking count is raised by Link and lowered by Unlink. While ExternalControl is true, this
 * script never removes the car.
 */
using UnityEngine;

public class NpcParker : MonoBehaviour {

	public Transform WheelLeft,WheelRight;
	[HideInInspector]public bool ExternalControl = false;
	private Transform player,me;

	private TileProperties LinkedTile = null;
	private WorldParkControl supervisor;
	private int atSlot=-1;

	// Use this for initialization
	void Start () {
		// Both front wheels get the same random turn of up to 15 degrees either way.
		WheelRight.rotation = WheelRight.rotation * Quaternion.AngleAxis ( Random.Range ( -15f, 15f) , Vector3.up);
		WheelLeft.rotation = WheelRight.rotation;
		supervisor = GameObject.Find ( "Supervisor").GetComponent<WorldParkControl>();
		player = GameObject.Find ("Player/Car").transform;
		me = transform;
		supervisor.Actives++;
	}
	
	// Update is called once per frame
	void Update () {
		if ( ExternalControl == false) {
			if ( player) {
				float ptmDist = Vector3.Distance ( me.position, player.position);
				Vector3 dirX = (me.position - player.position).normalized;
				// The dot product is positive when the car lies ahead of where the player faces;
				// there it may stay up to 250 units away, otherwise up to 80.
				bool behind = Vector3.Dot ( dirX, player.forward) > 0;
				if ( (behind == true && ptmDist > 250) || (behind == false && ptmDist > 80) ) {
					supervisor.Actives--;
					Unlink();
					Destroy (gameObject);
				}
			} else {
				supervisor.Actives--;
				Unlink();
				Destroy ( gameObject);
			}
		}
	}
	
	/// <summary>
	/// Slot 0 is left, 1 right and 2 intersection; a negative slot or a null tile changes no count.
	/// </summary>
	public void Link( TileProperties tile, int slot) {
		atSlot=slot;
		LinkedTile = tile;
		if ( LinkedTile && atSlot >= 0) {
			switch ( atSlot) {
				case 0:
					LinkedTile.Parking.activeLeft++;
					break;
				case 1:
					LinkedTile.Parking.activeRight++;
					break;
				case 2:
					LinkedTile.Parking.activeIntersection++;
					break;
			}
		}
	}

	private void Unlink () {
		if (LinkedTile && atSlot >= 0) {
			switch ( atSlot) {
				case 0:
					LinkedTile.Parking.activeLeft--;
					break;
				case 1:
					LinkedTile.Parking.activeRight--;
					break;
				case 2:
					LinkedTile.Parking.activeIntersection--;
					break;
			}
		}
	}
}
