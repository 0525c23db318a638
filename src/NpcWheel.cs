/*
 * Places a wheel's visual model each frame from its WheelCollider. It sits one radius above the
 * ground point found by a downward ray, or half the suspension travel below the collider centre
 * when nothing is hit or suspension is off. The model is then spun by the collider's rpm and
 * turned by its steer angle. With suspension on, debug lines show the hit force and the slips.
 */
using UnityEngine;

[RequireComponent (typeof(WheelCollider))]
public class NpcWheel : MonoBehaviour {

	public Transform Model;
	[HideInInspector]public WheelCollider wCollider;
	[HideInInspector]public WheelHit wHit;
	public bool isGrounded;
	private RaycastHit rHit;
	private float fwdAngle;
	private float avgSuspensionDist;
	private Transform wColliderTransform;
	private Vector3 center;

	public bool usingSuspension = true;

	// Use this for initialization
	void Start () {
		wCollider = GetComponent<WheelCollider>();
		wColliderTransform = wCollider.transform;
		// Half the suspension travel is the resting drop used when no ground is found.
		avgSuspensionDist = wCollider.suspensionDistance * .5f;
	}
	
	// Update is called once per frame
	void Update () {
		center = wColliderTransform.TransformPoint (wCollider.center);
		isGrounded = wCollider.GetGroundHit( out wHit);
		if ( usingSuspension ) {
			// The ray reaches suspension travel plus radius, scaled by the object's local y scale.
			if ( Physics.Raycast ( center, -wColliderTransform.up, out rHit, (wCollider.suspensionDistance + wCollider.radius) * transform.localScale.y)) {
				Model.position = rHit.point + wColliderTransform.up * wCollider.radius * transform.localScale.y;
				// Share of the suspension travel in use at the contact point; a value at or below
				// 0 turns the force line magenta.
				float travelDist = (-wColliderTransform.InverseTransformPoint ( wHit.point).y - wCollider.radius) / wCollider.suspensionDistance;
				Debug.DrawLine ( wHit.point, wHit.point + wColliderTransform.up * (wHit.force/8000f),  travelDist <= 0 ? Color.magenta : Color.white);
				Debug.DrawLine ( wHit.point, wHit.point - wColliderTransform.forward * wHit.forwardSlip,  Color.green);
				Debug.DrawLine ( wHit.point, wHit.point - wColliderTransform.right * wHit.sidewaysSlip,  Color.red);
			} else {
				Model.position = center - wColliderTransform.up * avgSuspensionDist * transform.localScale.y;
			}
		} else {
			Model.position = center - wColliderTransform.up * avgSuspensionDist * transform.localScale.y;
		}
		// The angle is reset after it grows large either way, which keeps the float from losing precision.
		if ( Mathf.Abs ( fwdAngle) > 360000) {
			fwdAngle = 0;
		}
		// rpm times 6 gives degrees per second, since one turn is 360 degrees and a minute is 60
		// seconds; the 1500 rpm clamp caps the spin at 9000 degrees per second.
		fwdAngle += Mathf.Clamp( wCollider.rpm, -1500, 1500) * 6 * Time.deltaTime;
		Model.rotation = wColliderTransform.rotation * Quaternion.Euler ( fwdAngle, wCollider.steerAngle, 0);
	
	}
}
