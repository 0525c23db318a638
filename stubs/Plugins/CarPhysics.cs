// Stand-in for the vehicle-physics package (CarController, AxisCarController, CarDynamics, Drivetrain,
// Axles and their axle and wheel types): a small working model, not a physics engine. CarController
// polls GetInput each frame and applies throttle, brake, steering and gear to the Drivetrain, which
// turns them into engine rpm, torque, gear changes and a speed velo (m/s) and moves the car's
// transform forward by it; CarController turns the car by its steering. Wheels report ground contact.
using System;
using UnityEngine;

/// <summary>How the car is driven: by the input axes, or by a touch controller.</summary>
public class CarDynamics : MonoBehaviour
{
	public enum controlType { Input, Mobile }

	public controlType controller;
}

/// <summary>
/// Polls GetInput every frame and eases throttle, brake and steering toward it; the drivetrain and
/// the turn are stepped at the fixed rate.
/// </summary>
public abstract class CarController : MonoBehaviour
{
	const float throttleTime = 0.1f, steerSpeed = 4f, maxSteerAngle = 35f, wheelBase = 2.6f, maxSideAccel = 9f;

	protected Drivetrain drivetrain;

	public float throttle, brake, steering;
	public float steerInput, handbrakeInput, clutchInput;
	public bool accelKey, brakeKey;
	/// <summary>Seconds the brake takes from released to full.</summary>
	public float brakesTime = 0.1f;

	protected abstract void GetInput(out float throttleInput, out float brakeInput, out float steerInput, out float handbrakeInput, out float clutchInput, out bool startEngineInput, out int targetGear);

	void Start()
	{
		drivetrain = GetComponent<Drivetrain>();
	}

	void Update()
	{
		float throttleInput, brakeInput;
		bool startEngineInput;
		int targetGear;
		GetInput(out throttleInput, out brakeInput, out steerInput, out handbrakeInput, out clutchInput, out startEngineInput, out targetGear);
		accelKey = throttleInput > 0f;
		brakeKey = brakeInput > 0f;
		float dt = Time.deltaTime;
		throttle = Mathf.MoveTowards(throttle, Mathf.Clamp01(throttleInput), dt / throttleTime);
		brake = Mathf.MoveTowards(brake, Mathf.Clamp01(brakeInput), dt / Mathf.Max(brakesTime, 0.001f));
		steering = Mathf.MoveTowards(steering, Mathf.Clamp(steerInput, -1f, 1f), dt * steerSpeed);
		if (targetGear != drivetrain.gear) drivetrain.ShiftTo(targetGear);
	}

	void FixedUpdate()
	{
		if (!drivetrain) return;
		drivetrain.throttle = throttle;
		drivetrain.Step(brake, handbrakeInput, clutchInput, Time.deltaTime);
		// Bicycle model: the yaw rate follows the steer angle, capped by what the tyres can hold sideways.
		float v = drivetrain.forwardVelo;
		float yaw = v * (float)Math.Tan(steering * maxSteerAngle * Mathf.Deg2Rad) / wheelBase;
		float cap = maxSideAccel / Mathf.Max(Mathf.Abs(v), 1f);
		transform.Rotate(0f, Mathf.Clamp(yaw, -cap, cap) * Mathf.Rad2Deg * Time.deltaTime, 0f);
	}
}

/// <summary>Drives by the "Vertical" and "Horizontal" axes; standing still, pulling back engages reverse.</summary>
public class AxisCarController : CarController
{
	protected override void GetInput(out float throttleInput, out float brakeInput, out float steerInput, out float handbrakeInput, out float clutchInput, out bool startEngineInput, out int targetGear)
	{
		float v = Input.GetAxis("Vertical");
		steerInput = Input.GetAxis("Horizontal");
		handbrakeInput = clutchInput = 0f;
		startEngineInput = false;
		targetGear = drivetrain.gear;
		bool reverse = drivetrain.gear == 0;
		throttleInput = Mathf.Clamp01(reverse ? -v : v);
		brakeInput = Mathf.Clamp01(reverse ? v : -v);
		if (drivetrain.velo < 0.5f)
		{
			if (v > 0f && drivetrain.gear < 2) targetGear = 2;
			if (v < 0f && drivetrain.gear != 0) targetGear = 0;
		}
	}
}

/// <summary>
/// Engine and gearbox: gear 0 is reverse, 1 neutral, 2 first. gearRatios are the overall ratios from
/// engine to wheel. Forward gears shift by themselves at shiftUpRPM and shiftDownRPM.
/// </summary>
public class Drivetrain : MonoBehaviour
{
	const float wheelRadius = 0.32f, rollAccel = 0.15f, airDrag = 0.0005f, brakeAccel = 9f, handbrakeAccel = 6f, engineBrakeAccel = 1f, grip = 9f;

	public float[] gearRatios = { -12f, 0f, 13f, 8.5f, 6f, 4.6f, 3.7f, 3.1f };
	public int gear = 1;
	public float minRPM = 1000f, maxRPM = 6000f;
	public float engageRPM = 1500f, disengageRPM = 1200f;
	public float shiftUpRPM = 5000f, shiftDownRPM = 2000f;
	public float maxTorque = 180f;
	[HideInInspector] public float rpm, torque, throttle;
	/// <summary>Speed in m/s, whichever way the car rolls.</summary>
	[HideInInspector] public float velo;

	/// <summary>Signed speed along the car's forward direction.</summary>
	internal float forwardVelo;
	Axles axles;
	Rigidbody body;

	void Start()
	{
		axles = GetComponent<Axles>();
		body = GetComponent<Rigidbody>();
		rpm = minRPM;
	}

	internal void ShiftTo(int target)
	{
		if (target >= 0 && target < gearRatios.Length) gear = target;
	}

	/// <summary>One fixed step: rpm, torque and shifting from throttle and speed, then the speed and the move.</summary>
	internal void Step(float brake, float handbrake, float clutch, float dt)
	{
		float ratio = gear < gearRatios.Length ? gearRatios[gear] : 0f;
		float wheelRpm = Mathf.Abs(forwardVelo) / (2f * Mathf.PI * wheelRadius) * 60f * Mathf.Abs(ratio);
		bool coupled = ratio != 0f && clutch < 0.5f;
		float idle = minRPM + throttle * ((coupled ? engageRPM : maxRPM) - minRPM);
		// Coupled, the engine turns with the wheels and the clutch slips below engageRPM; free, it revs with the throttle.
		rpm = coupled ? Mathf.Max(wheelRpm, idle) : Mathf.MoveTowards(rpm, idle, dt * 4000f);
		rpm = Mathf.Min(rpm, maxRPM);
		torque = rpm >= maxRPM ? 0f : throttle * maxTorque;

		float mass = body ? Mathf.Max(body.mass, 1f) : 1000f;
		float accel = coupled ? torque * ratio / wheelRadius / mass : 0f;
		float drive = Mathf.Clamp(accel, -grip, grip);
		// Engine braking only while the clutch holds, above disengageRPM.
		float resist = rollAccel + airDrag * forwardVelo * forwardVelo + brake * brakeAccel
			+ (coupled && wheelRpm > disengageRPM ? engineBrakeAccel * (1f - throttle) * rpm / maxRPM : 0f);
		float braking = Mathf.Min(resist, grip);
		// The tyres slide by what the drive or the brakes ask beyond their grip.
		float slip = Mathf.Abs(accel) - Mathf.Abs(drive) + (velo > 0f ? resist - braking : 0f);
		braking += handbrake * handbrakeAccel;
		forwardVelo += drive * dt;
		float stop = braking * dt;
		forwardVelo = Mathf.Abs(forwardVelo) <= stop ? 0f : forwardVelo - Mathf.Sign(forwardVelo) * stop;
		velo = Mathf.Abs(forwardVelo);

		if (gear >= 2)
		{
			if (rpm > shiftUpRPM && gear < gearRatios.Length - 1) gear++;
			else if (rpm < shiftDownRPM && gear > 2) gear--;
		}

		transform.position += transform.forward * forwardVelo * dt;
		if (body) body.velocity = transform.forward * forwardVelo;
		if (axles) axles.Roll(velo, slip, handbrake * velo);
	}
}

/// <summary>The car's two axles and all their wheels.</summary>
public class Axles : MonoBehaviour
{
	public Axle frontAxle = new Axle(), rearAxle = new Axle();
	[HideInInspector] public Wheel[] allWheels = new Wheel[0];

	void Awake()
	{
		allWheels = new[] { frontAxle.leftWheel, frontAxle.rightWheel, rearAxle.leftWheel, rearAxle.rightWheel };
	}

	/// <summary>Every tyre turns at the car's speed; a locked rear axle slides.</summary>
	internal void Roll(float velo, float slip, float rearLock)
	{
		foreach (Wheel w in allWheels)
		{
			w.onGroundDown = true;
			w.wheelTireVelo = velo;
			w.slipVelo = slip;
		}
		rearAxle.leftWheel.slipVelo += rearLock;
		rearAxle.rightWheel.slipVelo += rearLock;
	}
}

[Serializable]
public class Axle
{
	public Wheel leftWheel = new Wheel(), rightWheel = new Wheel();
}

[Serializable]
public class Wheel
{
	public bool onGroundDown = true;
	/// <summary>Speed of the tyre's surface, m/s.</summary>
	public float wheelTireVelo;
	/// <summary>How fast the tyre slides over the ground, m/s.</summary>
	public float slipVelo;
}
