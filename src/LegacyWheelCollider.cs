/*
 * Emulates a wheel collider with a raycast suspension. Awake creates a DummyWheel transform under
 * the same parent that holds the steered but unsuspended wheel pose, and Start finds the Rigidbody
 * on an ancestor and adds a zero-radius SphereCollider. Each FixedUpdate casts a ray down from the
 * dummy to get suspension compression, then spins and places the visual wheel. When the wheel is
 * grounded it turns the dummy's motion between steps into slips, turns the slips into friction and
 * spring forces, and applies their sum to the Rigidbody at the wheel's position. Empower feeds in
 * torque and steering per axle, and setLod swaps the model's mesh and material.
 */
using UnityEngine;

/// <summary>
/// Spring settings whose setters clamp Spring and Damper to zero or more and TargetPosition to
/// 0..1, e.g. a TargetPosition of 1.4 is stored as 1; a default-constructed value has all three at
/// 0.
/// </summary>
public struct LegacyJointSpring
{
	float m_spring;
	float m_damper;
	float m_targetPosition;
	
	public float Spring
	{
		get
		{
			return m_spring;
		}
		set
		{
			m_spring = Mathf.Max(0.0f, value);
		}
	}
	
	public float Damper
	{
		get
		{
			return m_damper;
		}
		set
		{
			m_damper = Mathf.Max(0.0f, value);
		}
	}
	
	public float TargetPosition
	{
		get
		{
			return m_targetPosition;
		}
		set
		{
			m_targetPosition = Mathf.Clamp01(value);
		}
	}
}

public class LegacyWheelCollider : MonoBehaviour
{
	[HideInInspector]public Material matHi, matLo;

    //These values are stored here, because we need them in the inspector
	public float _Mass = 4.0f;
	/// <summary>
	/// _Mass, _Radius and the suspension fields are read only in Awake, so changing them later in
	/// the inspector does not alter the simulation.
	/// </summary>
	public float _Radius = 0.31f;
	public float _SuspensionDistance = 0.2f;
	public float _SuspensionSpring = 27500.0f;
	public float _SuspensionDamper = 2500.0f;
	public float _SuspensionTarget = 0.5f;

	Transform m_dummyWheel;
	Rigidbody m_rigidbody;
	SphereCollider m_collider;
	LegacyWheelFrictionCurve m_forwardFriction;
	LegacyWheelFrictionCurve m_sidewaysFriction;
	float m_forwardSlip;
	float m_sidewaysSlip;
	Vector3 m_totalForce;
	
	public Vector3 Center
	{
		get
		{
			return m_center;
		}
		set
		{
			m_center = value;
			// The dummy is placed relative to this wheel's own local position under the shared
			// parent, so Center is an offset from where the wheel was authored.
			m_dummyWheel.localPosition = transform.localPosition + m_center;
			m_prevPosition = m_dummyWheel.localPosition;	//Just in case someone randomly changes the center of the wheel
		}
	}
	Vector3 m_center;
	
	public float WheelRadius
	{
		get
		{
			return m_wheelRadius;
		}
		set
		{
			m_wheelRadius = value;
			// Uses m_collider, which Start creates, so this setter needs Start to have run first.
			m_collider.center = new Vector3(0.0f, m_wheelRadius, 0.0f);
		}
	}
	
	public float SuspensionDistance
	{
		get
		{
			return m_suspensionDistance;
		}
		set
		{
			m_suspensionDistance = value;
		}
	}
	
	public LegacyJointSpring SuspensionSpring
	{
		get
		{
			return m_suspensionSpring;
		}
		set
		{
			m_suspensionSpring = value;
		}
	}
	
	public float Mass
	{
		get 
		{
			return m_wheelMass;
		}
		set 
		{
			// The floor of 0.0001 keeps the divisions by mass in UpdateWheel finite.
			m_wheelMass = Mathf.Max(value, 0.0001f);
		}
	}
	
	public LegacyWheelFrictionCurve ForwardFriction
	{
		get 
		{
			return m_forwardFriction;
		}
		set 
		{
			m_forwardFriction = value;
		}
	}
	
	public LegacyWheelFrictionCurve SidewaysFriction
	{
		get
		{
			return m_sidewaysFriction;
		}
		set 
		{
			m_sidewaysFriction = value;
		}
	}

	public float MotorTorque
	{
		get
		{
			return m_wheelMotorTorque;
		}
		set
		{
			m_wheelMotorTorque = value;
		}
	}
	
	public float BrakeTorque
	{
		get
		{
			return m_wheelBrakeTorque;
		}
		set
		{
			m_wheelBrakeTorque = value;
		}
	}
	
	public float SteerAngle
	{
		get
		{
			return m_wheelSteerAngle;
		}
		set
		{
			m_wheelSteerAngle = value;
		}
	}
	
	public bool IsGrounded
	{
		get
		{
			return m_isGrounded;
		}
	}
	
	public float RPM
	{
		get 
		{
			// Angular velocity is in degrees per second: 360 degrees a turn, 60 seconds a minute.
			return m_wheelAngularVelocity / 6.0f;
		}
	}
	
	float m_wheelMotorTorque;
	float m_wheelBrakeTorque;
	float m_wheelSteerAngle;
	/// <summary>
	/// Degrees per second; it is integrated into m_wheelRotationAngle to spin the visual wheel.
	/// </summary>
	float m_wheelAngularVelocity;
	float m_wheelRotationAngle;
	float m_wheelRadius;
	float m_wheelMass;
	
	RaycastHit m_raycastHit;
	bool m_isGrounded;
	float m_suspensionDistance;
	/// <summary>
	/// Metres the wheel is pushed up from full extension; 0 while airborne, and larger than
	/// m_suspensionDistance when the hit is closer than the radius.
	/// </summary>
	float m_suspensionCompression;
	float m_suspensionCompressionPrev;
	
	LegacyJointSpring m_suspensionSpring;
	
	/// <summary>
	/// Dummy position from the previous grounded step, used to derive wheel velocity by difference.
	/// </summary>
	Vector3 m_prevPosition;
	
	Color GizmoColor;
	
	public LegacyWheelHit GroundHit
	{
		get 
		{	
			LegacyWheelHit wheelHit = new LegacyWheelHit();

			// When the wheel is airborne the returned hit keeps the defaults of a new
			// LegacyWheelHit.
			GetGroundHit(out wheelHit);

			return wheelHit;
		}
	}
	
	public bool FrontAxle;
	
	/// <summary>
	/// Returns false and only a fresh LegacyWheelHit when not grounded; otherwise it copies the
	/// last raycast hit, the dummy's axes, the summed force and both slips.
	/// </summary>
	public bool GetGroundHit(out LegacyWheelHit wheelHit)
	{
		wheelHit = new LegacyWheelHit();
		
		if(m_isGrounded)
		{
			wheelHit.Collider = m_raycastHit.collider;
			wheelHit.Point = m_raycastHit.point;
			wheelHit.Normal = m_raycastHit.normal;
			wheelHit.ForwardDir = m_dummyWheel.forward;
			wheelHit.SidewaysDir = m_dummyWheel.right;
			wheelHit.Force = m_totalForce;
			wheelHit.ForwardSlip = m_forwardSlip;
			wheelHit.SidewaysSlip = m_sidewaysSlip;
		}
		
		return m_isGrounded;
	}

	public Transform Model;
	public Mesh LodMesh;
	private Mesh origMesh;
    private MeshFilter mInput;

	public void Awake()
	{
		//Create dummy wheel object
		m_dummyWheel = new GameObject("DummyWheel").transform;
		// Parenting to the wheel's parent rather than to the wheel keeps the dummy free of the
		// wheel's spin and suspension offset.
		m_dummyWheel.transform.parent = transform.parent;
		
		//Initialize variables
		Center = Vector3.zero;
		// Set on the field rather than the WheelRadius property, since that setter needs
		// m_collider, which does not exist until Start.
		m_wheelRadius = _Radius;
		m_suspensionDistance = _SuspensionDistance;
		m_suspensionCompression = 0.0f;
		// Goes through the property so the minimum-mass clamp applies.
		Mass = _Mass;
		
		//Create friction curves
		m_forwardFriction = new LegacyWheelFrictionCurve();
		m_sidewaysFriction = new LegacyWheelFrictionCurve();
		
        //Creating Spring
		m_suspensionSpring = new LegacyJointSpring();
		m_suspensionSpring.Spring = _SuspensionSpring;
		m_suspensionSpring.Damper = _SuspensionDamper;
		m_suspensionSpring.TargetPosition = _SuspensionTarget;

        //LOD-Magic
        mInput = Model.GetComponent<MeshFilter>();
        origMesh = mInput.mesh;
        matHi = Model.GetComponent<Renderer>().sharedMaterial;
	}
	
	public void Start()
	{
        //Find rigidbody component in one of the parents
		for(Transform searchTransform = transform.parent; searchTransform != null; searchTransform = searchTransform.parent)
		{
			if(searchTransform.gameObject.GetComponent<Rigidbody>() != null)
			{
				m_rigidbody = searchTransform.gameObject.GetComponent<Rigidbody>();
				break;
			}
		}
	
		if(m_rigidbody == null)
		{
			Debug.LogError("WheelColliderSource: Unable to find associated Rigidbody.");
		}
		
		//Create and attach sphere collider to the wheel object
		m_collider = gameObject.AddComponent<SphereCollider>();
		m_collider.center = new Vector3(0.0f, m_wheelRadius, 0.0f);
		m_collider.radius = 0.0f;
	}

	public void FixedUpdate()
	{
		// Suspension runs first so UpdateWheel places the model from this step's compression and
		// the grounded check below is current.
		UpdateSuspension();
		UpdateWheel();
		
		if(m_isGrounded)
		{
			CalculateSlips();
			CalculateForcesFromSlips();
			
			if (m_rigidbody)
			{
				m_rigidbody.AddForceAtPosition(m_totalForce, transform.position);
			}
		}
	}
	
	private void UpdateSuspension()
	{
		// Ray length is radius plus travel, 0.31 + 0.2 = 0.51 m with the defaults, cast along the
		// dummy's own down axis.
		bool grounded = Physics.Raycast(new Ray(m_dummyWheel.position, -m_dummyWheel.up), out m_raycastHit, m_wheelRadius + m_suspensionDistance);
	
		if(grounded) 
		{
			if(!m_isGrounded)
			{
				//Just landed, so no fake skidding forces need to be applied!
				m_prevPosition = m_dummyWheel.position;	
			}
			
			GizmoColor = Color.green;
			
			m_isGrounded = true;
			
			m_suspensionCompressionPrev = m_suspensionCompression;
			// Compression is reach minus hit distance: with the defaults, a hit 0.41 m below the
			// dummy gives 0.51 - 0.41 = 0.10 m.
			m_suspensionCompression = ((m_suspensionDistance + m_wheelRadius) - (m_raycastHit.point - m_dummyWheel.position).magnitude);
			
			// Red marks a hit nearer than the radius, where compression exceeds the travel.
			if(m_suspensionCompression > m_suspensionDistance)
				GizmoColor = Color.red;
		}
		else 
		{
			// With compression at 0, the first grounded step's damper term is measured from full
			// extension.
			m_suspensionCompression = 0.0f;
			GizmoColor = Color.blue;
			m_isGrounded = false;
		}
	}
	
	public void setLod(bool low)
	{
	  if(LodMesh && mInput) {
	    if(low) { mInput.mesh = LodMesh; Model.GetComponent<Renderer>().sharedMaterial = matLo; }
	    else { mInput.mesh = origMesh; Model.GetComponent<Renderer>().sharedMaterial = matHi; }
	  }
	}
	
	public void Empower(float motor, float brake, float steer)
	{
	  // Front wheels take motor torque, steering and 35 percent of the brake; rear wheels take
	  // only 65 percent of the brake, e.g. a brake of 1000 gives 350 front and 650 rear. Motor and
	  // steer values on rear wheels are left unchanged.
	  if(FrontAxle) {
	    m_wheelMotorTorque = motor;
	    m_wheelBrakeTorque = brake * 0.35f;
	    m_wheelSteerAngle = steer;
	  }
	  else {
	    m_wheelBrakeTorque = brake * 0.65f;
	  }
	}

	private void UpdateWheel()
	{
		// The dummy follows steering only, so the slip axes turn with the wheel but not with its
		// spin.
		m_dummyWheel.localEulerAngles = new Vector3(0.0f, m_wheelSteerAngle, 0.0f);
		
		m_wheelRotationAngle += m_wheelAngularVelocity * Time.deltaTime;
		
		transform.localEulerAngles = new Vector3(m_wheelRotationAngle, m_wheelSteerAngle, 0.0f);
		// The model hangs below the dummy by the uncompressed part of its travel: with travel 0.2
		// and compression 0.05 it sits 0.15 m down.
		transform.localPosition = m_dummyWheel.localPosition - Vector3.up * (m_suspensionDistance - m_suspensionCompression);
		
		// Without motor torque, forward friction slows the spin, and the result is held at no less
		// than -15 degrees per second.
		if(m_isGrounded && m_wheelMotorTorque == 0)
		{
			//Free rotating wheel
			m_wheelAngularVelocity = Mathf.Max(m_wheelAngularVelocity - Mathf.Sign(m_forwardSlip) * m_forwardFriction.Evaluate(m_forwardSlip) / (Mathf.PI * 2.0f * m_wheelRadius) / m_wheelMass * Time.deltaTime, -15.0f);                                                             
		}                                                                                                                                                       
		
		// Motor torque divided by radius and mass is added as angular acceleration for this step.
		m_wheelAngularVelocity += m_wheelMotorTorque / m_wheelRadius / m_wheelMass * Time.deltaTime;
		// The brake step is capped at the current spin magnitude, so it can bring the spin to zero
		// but never reverse it, e.g. 100 deg/s with a 150 deg/s brake step ends at 0.
		m_wheelAngularVelocity -= Mathf.Sign(m_wheelAngularVelocity) * Mathf.Min(Mathf.Abs(m_wheelAngularVelocity), (m_wheelBrakeTorque * m_wheelRadius / m_wheelMass) * Time.deltaTime);
	}
	
	private void CalculateSlips()
	{
		// Velocity comes from the dummy's displacement since the last grounded step, not from the
		// Rigidbody; a landing resets m_prevPosition, so the first step after it sees zero.
		Vector3 velocity = (m_dummyWheel.position - m_prevPosition) / Time.deltaTime;
		m_prevPosition = m_dummyWheel.position;
		
		Vector3 forward = m_dummyWheel.forward;
		Vector3 sideways = -m_dummyWheel.right;
		
		Vector3 forwardVelocity = Vector3.Dot(velocity, forward) * forward;
		Vector3 sidewaysVelocity = Vector3.Dot(velocity, sideways) * sideways;
		
		// Adds the wheel's surface speed (degrees to radians times radius) to the negated ground
		// speed, e.g. 3 m/s forward with a spin of 573 deg/s at 0.31 m gives about -3 + 3.1 = 0.1.
		m_forwardSlip = -Mathf.Sign(Vector3.Dot(forward, forwardVelocity)) * forwardVelocity.magnitude + m_wheelAngularVelocity * Mathf.PI / 180.0f * m_wheelRadius;
		// The sideways axis points left, so a wheel drifting left gets a negative slip.
		m_sidewaysSlip = -Mathf.Sign(Vector3.Dot(sideways, sidewaysVelocity)) * sidewaysVelocity.magnitude;
	}
	
	private void CalculateForcesFromSlips()
	{
		//Tyre friction force
		m_totalForce = m_dummyWheel.forward * Mathf.Sign(m_forwardSlip) * m_forwardFriction.Evaluate(m_forwardSlip); //Longitudal force
		m_totalForce -= m_dummyWheel.right * Mathf.Sign(m_sidewaysSlip) * m_sidewaysFriction.Evaluate(m_sidewaysSlip); //Lateral force

		//Suspension force
		m_totalForce += m_dummyWheel.up * (m_suspensionCompression - m_suspensionDistance * m_suspensionSpring.TargetPosition) * m_suspensionSpring.Spring; //This implementation of spring is quite incorrect (it overcomplicates things), but that's the easiest way (from the code perspective) to give back correct rotational spring force
		// Compression rate times damper, e.g. a 0.01 m rise over a 0.02 s step at 2500 gives 1250
		// upward.
		m_totalForce += m_dummyWheel.up * (m_suspensionCompression - m_suspensionCompressionPrev) / Time.deltaTime * m_suspensionSpring.Damper;
	}
}
