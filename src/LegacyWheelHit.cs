/*
 * Plain value record of one wheel contact: collider, point, directions, force and slips.
 */
using UnityEngine;

public struct LegacyWheelHit {
	public Collider Collider;
	public Vector3 Point;
	public Vector3 Normal;
	public Vector3 ForwardDir;
	public Vector3 SidewaysDir;
	public Vector3 Force;
	public float ForwardSlip;
	public float SidewaysSlip;
}
