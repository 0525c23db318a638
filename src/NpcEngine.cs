/*
 * Turns the Gas, Brake and Steer inputs set by NpcDefault into wheel commands on each physics
 * step, and publishes Kmh for the AI to read back. Forward torque comes from a speed curve scaled
 * by TorqueMultiplier, or a fixed power in reverse, and brake torque scales with Brake. Steering
 * is smoothed and scaled by a speed-dependent maximum angle, and all three go to each
 * LegacyWheelCollider through Empower. Start must run before the first step, because it sets the
 * centre of mass and negates ReversePower.
 */
using System;
using UnityEngine;

[RequireComponent(typeof(Rigidbody))]
public class NpcEngine : MonoBehaviour
{
    [Serializable]
    public class NpcStatsCollection
    {
        /// <summary>
        /// Both curves take speed in km/h as their x value.
        /// </summary>
        public AnimationCurve TorqueAtVelo, SpeedAngle;
        public float BrakePower = 300, SteerSpeed = 3, DesteerSpeed = 6;
        public float ReversePower = 300, TorqueMultiplier = 1;
        public Vector3 CenterOfMass = new Vector3(0, -0.36f, 0);
    }
    public NpcStatsCollection EngineStats;

    [HideInInspector]
    public float Gas, Brake, Steer, Kmh;
    [HideInInspector]
    public float currentPower, currentBrake, currentSteer, maxSteerAngle;
    [HideInInspector]
    public bool Reverse = false;

    Rigidbody rb;
    public LegacyWheelCollider[] AllWheels = new LegacyWheelCollider[0];
    public float AntiRollBarForce = 12000;
    #region AntiRollBar
    private bool wSuspensionState = true;
    #endregion
    
    void Start()
    {
        //GET COMPONENTS
        rb = GetComponent<Rigidbody>();
        rb.centerOfMass = EngineStats.CenterOfMass;
        // Entered as a positive number and negated once, so reverse torque comes out negative.
        EngineStats.ReversePower *= -1;
    }

    void FixedUpdate()
    {
        Kmh = velo2Kmh();
        wheelOrder();
    }

    void wheelOrder()
    {
        currentPower = !Reverse ? EngineStats.TorqueAtVelo.Evaluate(Kmh) * EngineStats.TorqueMultiplier * Gas : EngineStats.ReversePower * Gas;
        // With Gas plus Brake under 0.1, an idle car still gets a brake of 20. Otherwise Brake 0.5
        // gives 150 at the default power.
        currentBrake = (Gas + Brake < 0.1f) ? 20: EngineStats.BrakePower * Mathf.Clamp01(Brake);
        maxSteerAngle = EngineStats.SpeedAngle.Evaluate(Kmh);

        //ACTS ONLY ON CURRENT STEER (= THE DIRECTION IS ALREADY CHOSEN WHEN REQUESTED STEER EXCEEDS THE LIMIT)
        if (Mathf.Sign(Steer) >= 0)
        {
            // Turning further onto the same side eases in by SteerSpeed times deltaTime of the
            // gap, for example 0 to 0.06 at 3 and 0.02 s. Moving back toward zero or across snaps
            // at once.
            if (currentSteer < Steer) currentSteer = Mathf.Lerp(currentSteer, Steer, Time.deltaTime * EngineStats.SteerSpeed);
            else currentSteer = Steer;
        }
        else
        {
            if (currentSteer > Steer) currentSteer = Mathf.Lerp(currentSteer, Steer, Time.deltaTime * EngineStats.SteerSpeed);
            else currentSteer = Steer;
        }

        //SET VALUES
        foreach (LegacyWheelCollider wheel in AllWheels) wheel.Empower(currentPower, currentBrake, maxSteerAngle * Mathf.Clamp(currentSteer, -1, 1));
    }

    /// <summary>
    /// Needs four wheels ordered left-front, right-front, left-back, right-back. Per axle it
    /// computes each grounded wheel's suspension travel fraction (1 when airborne) and pushes the
    /// pair with equal and opposite forces. A travel of 0.8 against 0.5 gives 0.3 × 12000 = 3600.
    /// </summary>
    void antiRollBarCalc()
    {
        float travelLF = 1, travelRF = 1, travelLB = 1, travelRB = 1;

        if (AllWheels[0].IsGrounded) travelLF = (-AllWheels[0].transform.InverseTransformPoint(AllWheels[0].GroundHit.Point).y - AllWheels[0].WheelRadius) / AllWheels[0].SuspensionDistance;
        if (AllWheels[1].IsGrounded) travelRF = (-AllWheels[1].transform.InverseTransformPoint(AllWheels[1].GroundHit.Point).y - AllWheels[1].WheelRadius) / AllWheels[1].SuspensionDistance;
        float fArbForce = (travelLF - travelRF) * AntiRollBarForce;
        if (AllWheels[0].IsGrounded) rb.AddForceAtPosition(AllWheels[0].transform.up * -fArbForce, AllWheels[0].transform.position);
        if (AllWheels[1].IsGrounded) rb.AddForceAtPosition(AllWheels[1].transform.up * fArbForce, AllWheels[1].transform.position);

        if (AllWheels[2].IsGrounded) travelLB = (-AllWheels[2].transform.InverseTransformPoint(AllWheels[2].GroundHit.Point).y - AllWheels[2].WheelRadius) / AllWheels[2].SuspensionDistance;
        if (AllWheels[3].IsGrounded) travelRB = (-AllWheels[3].transform.InverseTransformPoint(AllWheels[3].GroundHit.Point).y - AllWheels[3].WheelRadius) / AllWheels[3].SuspensionDistance;

        float rArbForce = (travelLB - travelRB) * AntiRollBarForce;
        if (AllWheels[2].IsGrounded) rb.AddForceAtPosition(AllWheels[2].transform.up * -rArbForce, AllWheels[2].transform.position);
        if (AllWheels[3].IsGrounded) rb.AddForceAtPosition(AllWheels[3].transform.up * rArbForce, AllWheels[3].transform.position);
    }

    #region Utils

    /// <summary>
    /// Takes only the local forward component, as an absolute value so that reversing reads
    /// positive. 10 m/s gives 36.
    /// </summary>
    float velo2Kmh()
    {
        float velo = Mathf.Abs(transform.InverseTransformDirection(rb.velocity).z);
        return velo * 3.6f;
    }

    #endregion
}
