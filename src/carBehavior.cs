/*
 * Runs per-car gameplay on top of a Drivetrain and a car controller. Awake sizes health and fuel
 * from the car registry plus the player's skill levels, and picks the controller from CarDynamics'
 * control type. Start caches sibling components, adjusts the drivetrain's shift RPMs and spawns
 * exhaust particles. Each Update derives km/h and publishes monitoring values, shapes
 * overrideThrottle from the gear-efficiency table or the speed cap, then runs stuck detection,
 * exhaust scaling, brake and shared lights, blinker auto-cancel and shadow placement. Collisions
 * start a delayed damage coroutine and a short immunity window, and blinking runs as a coroutine
 * sharing its flags with Update and SetBlinkMode.
 */
using UnityEngine;
using System.Collections;

public class CarBehavior : MonoBehaviour {
    public CarCategory Classification;
    public CarName MyCarName;
    public bool automaticGas;

    /// <summary>
    /// Chooses how Update applies the GearEfficiency table. Start falls back to ReverseOnly when
    /// Full or ShiftingOnly is set but the table length differs from drivetrain.gearRatios.
    /// </summary>
    public GearEfficiencyModes UsingEfficiency;
    /// <summary>
    /// ReverseOnly shapes throttle only in reverse. ReverseFirst uses the curves of entries 0 to 2.
    /// Full uses per-gear shift RPMs plus a curve read against shiftUpRpm. ShiftingOnly uses
    /// per-gear shift RPMs but applies a curve only in reverse.
    /// </summary>
    public enum GearEfficiencyModes
    {
        ReverseOnly,
        ReverseFirst,
        Full,
        ShiftingOnly
    }
    /// <summary>
    /// Indexed directly by drivetrain.gear, so entry 0 is reverse, 1 neutral and 2 first gear. The
    /// reverse curve falls from 1 at zero RPM to 0.8 at 20% of maxRPM and to 0 at maxRPM, so
    /// reversing near the limiter gives almost no throttle. The other curves are flat at 1.
    /// </summary>
    public GearEfficiencyData[] GearEfficiency = new GearEfficiencyData[] {
        new GearEfficiencyData {
            name = "Reverse",
            shiftDownRpm = 2500,
            shiftUpRpm = 5000,
            accelCurve = new AnimationCurve(new Keyframe(0f, 1f), new Keyframe(0.2f, 0.8f, -3f, -3f), new Keyframe(1f, 0f))
        },
        new GearEfficiencyData {
            name = "Neutral",
            shiftDownRpm = 2500,
            shiftUpRpm = 5000,
            accelCurve = new AnimationCurve(new Keyframe(0f, 1f), new Keyframe(1f, 1f))
        },
        new GearEfficiencyData {
            name = "1st",
            shiftDownRpm = 2500,
            shiftUpRpm = 5000,
            accelCurve = new AnimationCurve(new Keyframe(0f, 1f), new Keyframe(1f, 1f))
        },
        new GearEfficiencyData {
            name = "2nd",
            shiftDownRpm = 2500,
            shiftUpRpm = 5000,
            accelCurve = new AnimationCurve(new Keyframe(0f, 1f), new Keyframe(1f, 1f))
        },
        new GearEfficiencyData {
            name = "3rd",
            shiftDownRpm = 2500,
            shiftUpRpm = 5000,
            accelCurve = new AnimationCurve(new Keyframe(0f, 1f), new Keyframe(1f, 1f))
        },
        new GearEfficiencyData {
            name = "4th",
            shiftDownRpm = 2500,
            shiftUpRpm = 5000,
            accelCurve = new AnimationCurve(new Keyframe(0f, 1f), new Keyframe(1f, 1f))
        },
        new GearEfficiencyData {
            name = "5th",
            shiftDownRpm = 2500,
            shiftUpRpm = 5000,
            accelCurve = new AnimationCurve(new Keyframe(0f, 1f), new Keyframe(1f, 1f))
        },
        new GearEfficiencyData {
            name = "6th",
            shiftDownRpm = 2500,
            shiftUpRpm = 5000,
            accelCurve = new AnimationCurve(new Keyframe(0f, 1f), new Keyframe(1f, 1f))
        }
    };

    // Global booleans
    [HideInInspector]
    public bool touchedPoliceCar;
    /// <summary>
    /// Set for 0.75 s by grantImmunity after a counted hit. While set, OnCollisionEnter starts no
    /// new damage calculation.
    /// </summary>
    [HideInInspector]
    public bool immun;
    /// <summary>
    /// When true, Update forces throttle to zero, full brake, handbrake and a fixed steer, and
    /// calculateExhaustFx stops the exhaust.
    /// </summary>
    [HideInInspector]
    public bool died;
    /// <summary>
    /// When true, Update zeroes throttle and holds a light 0.3 brake.
    /// </summary>
    [HideInInspector]
    public bool outaFuel;
    [HideInInspector]
    public bool useLongBrakeTime;

    // List of Components value to work with
    [HideInInspector]
    public int LifePool = 100;
    /// <summary>
    /// Written by calculateDamage with the latest hit's damage, and by StuckFailCheck with the
    /// whole LifePool after the car has been stuck over 2 s.
    /// </summary>
    [HideInInspector]
    public int incomingDamage;
    [HideInInspector]
    public int FuelPool;
    /// <summary>
    /// Throttle multiplier computed every Update. A value of 1 means no reduction; the speed-cap
    /// branch scales it down towards zero.
    /// </summary>
    [HideInInspector]
    public float overrideThrottle;
    [HideInInspector]
    public float impactStrength;
    [HideInInspector]
    public float impactSpeedDifference;
    //Additionals Float
    [HideInInspector]
    public float maxKmh = 100;
    [HideInInspector]
    public float kmh;
    [HideInInspector]
    public float throttleConverted;
    [HideInInspector]
    public float brakeForceConverted;
    [HideInInspector]
    public float rpmConverted;
    [HideInInspector]
    public float torqueConverted;
    [HideInInspector]
    public Vector3 damagePoint;

    //SHADOW LIGHT
    public LightFx lightFx;

    private float shadowDepth;

    //PFX Exhaust
    public PFXExhaust ExhaustFx;
    
    //Position of force direction for rigidbody (Testing?)
    public Transform[] forcePoints;

    // PRIVATES
    // Gameobject based vars   
    private Transform body;
    private RaycastHit shadowHit;
    // Components configurations
    private Drivetrain drivetrain;
    [HideInInspector]
    public CarController carControl;
    private CarSoundController soundControl;
    [HideInInspector]
    public Tachometer tacho;
    private Environment env;
    private Axles axles;
    [HideInInspector]
    public CameraController cam;
    // Values come from components
    private float rpm;
    // Logic values
    private float failTValue;
    /// <summary>
    /// Loop condition of the blink coroutine. Clearing it ends blinking after the current on/off
    /// cycle.
    /// </summary>
    private bool blinker;
    /// <summary>
    /// True while a blink coroutine runs. SetBlinkMode starts no second one while it is set.
    /// </summary>
    private bool blinking;
    /// <summary>
    /// Armed when steering passes 0.6 towards the blinking side. Once the wheel returns near
    /// centre, the blinker is cancelled.
    /// </summary>
    private bool blinkDisableByAngle;
    /// <summary>
    /// Shared tail lamps are driven only when both sharedLeft and sharedRight are assigned.
    /// </summary>
    private bool useShared;
    private bool blinkLeft;
    private bool blinkRight;
    [HideInInspector]
    public bool BlinkerSounds = true;
    [HideInInspector]
    public BlinkerModes currentBlinkMode;
    [HideInInspector]
    public BlinkerModes lastBlinkMode;

    void Awake()
    {
        // Reinforced Chassie
        maxKmh = gCarReg.CarsByName[MyCarName].KmhLimit;
        // Skill boost is a percentage of base health equal to Factor times skill level. For
        // example, base 100, Factor 5 and level 2 give 100*(10/100)=10, so LifePool is 110.
        // CeilToInt rounds any fractional boost up.
        int CarHealth = gCarReg.CarsByName[MyCarName].LifePool;
        float CarBoost = CarHealth * ((gSkillReg.Skills[SkillNames.ReinforcedChassie].Factor * gPlayer.Current.SkillLevel(SkillNames.ReinforcedChassie))/100f);
        this.LifePool = Mathf.CeilToInt(CarHealth + CarBoost);
        // Large Tank
        int carTank = gCarReg.CarsByName[MyCarName].FuelCapacity;
        // Same percentage scheme for fuel. Base 60, Factor 5 and level 1 give 3 extra, so FuelPool
        // is 63.
        float tankBoost = carTank * ((gSkillReg.Skills[SkillNames.LargeTank].Factor * gPlayer.Current.SkillLevel(SkillNames.LargeTank)) / 100f);
        this.FuelPool = Mathf.CeilToInt(carTank + tankBoost);
        //---

        if(this.GetComponent<CarDynamics>().controller == CarDynamics.controlType.Input)
        {
            this.carControl = this.GetComponent<AxisCarController>();
        }
        else
        {
            this.carControl = this.GetComponent<MobileCarController>();
        }
    }

    void Start ()
    {
        // values setup
        drivetrain = this.GetComponent<Drivetrain>();
        body = this.transform.Find("Body");
        soundControl = this.GetComponent<CarSoundController>() != null ? this.GetComponent<CarSoundController>() : null;
        axles = this.GetComponent<Axles>();
        // Needs a scene object named "cam" carrying a CameraController. If GameObject.Find returns
        // null, GetComponent throws here.
        cam = GameObject.Find("cam").GetComponent<CameraController>();
        env = this.transform.GetComponent<Environment>();
        tacho = FindObjectOfType<Tachometer>();
        if (automaticGas)
        {
            // The clutch engages at idle and disengages below 80% of idle. For example, minRPM
            // 1000 gives engage 1000 and disengage 800.
            this.drivetrain.engageRPM = this.drivetrain.minRPM;
            this.drivetrain.disengageRPM = this.drivetrain.minRPM * 0.8f;
        }
        // Simple check for gear efficiency
        if (UsingEfficiency == GearEfficiencyModes.Full || UsingEfficiency == GearEfficiencyModes.ShiftingOnly)
        {
            // if the gear ratios does not match our initislised efficiency count
            bool checkAndReset = GearEfficiency.Length == drivetrain.gearRatios.Length;
            // Fallback shift points derived from the clutch window. For example, minRPM 1000,
            // engageRPM 1500 and maxRPM 6000 give a difference of 500, so shiftDown is 2000 and
            // shiftUp is 5500.
            if (!checkAndReset)
            {
                UsingEfficiency = GearEfficiencyModes.ReverseOnly;
                var shiftingDifference = drivetrain.engageRPM - drivetrain.minRPM;
                drivetrain.shiftDownRPM = drivetrain.minRPM + (shiftingDifference * 2f);
                drivetrain.shiftUpRPM = drivetrain.maxRPM - shiftingDifference;
                Debug.LogWarning("[CarBehavior]: You try to use 'GearEfficiency' but the efficiency count does not match with drivetrain.gears!");
            }
        }
        else
        {
            // Here the difference is already doubled, and only shift points at or below minRPM are
            // replaced. For example, min 1000 and engage 1500 give shiftDown 2000; shiftUp becomes
            // maxRPM minus minRPM, for instance 6000-1000=5000.
            var shiftingDifference = (drivetrain.engageRPM - drivetrain.minRPM) * 2f;
            if (drivetrain.shiftDownRPM <= drivetrain.minRPM)
                drivetrain.shiftDownRPM = drivetrain.minRPM + shiftingDifference;
            if (drivetrain.shiftUpRPM <= drivetrain.minRPM)
                drivetrain.shiftUpRPM = drivetrain.maxRPM - (drivetrain.minRPM);
        }
        // Internal Blinker Check
        useShared = lightFx.sharedLeft && lightFx.sharedRight;
        // Blinker sounds need a sound controller, so the blink coroutine dereferences soundControl
        // only when this flag is true.
        BlinkerSounds = soundControl != null && soundControl.blinkerAudioIsUsable;
        // end
        // setup lights and blinkers
        if (lightFx.blinkerLeft != null && lightFx.blinkerRight != null)
        {
            // Both blinker lamps start hidden, and the blink coroutine toggles them from here on.
            lightFx.blinkerLeft.GetComponent<Renderer>().enabled = lightFx.blinkerRight.GetComponent<Renderer>().enabled = false;
        }
        // setup headlights
        if (lightFx.headlights != null)
        {
            // Glow targets are reset to their initial intensity only when a headlights object is
            // assigned.
            foreach (wsCarGlow glow in lightFx.headlightGlow)
            {
                glow.Intensity.wanted = glow.Intensity.initial;
            }
        }
        // setup exhaust
        if (ExhaustFx.PosOne)
        {
            // Loads the Effects/exhaustFx prefab and parents it to PosOne at zero local offset and
            // rotation, so the particles follow the exhaust point.
            GameObject exhaust = Instantiate(Resources.Load("Effects/exhaustFx"), Vector3.zero, Quaternion.identity) as GameObject;
            exhaust.transform.parent = ExhaustFx.PosOne;
            exhaust.transform.localPosition = Vector3.zero;
            exhaust.transform.localRotation = Quaternion.identity;
            ExhaustFx.One = exhaust.GetComponent<ParticleSystem>();
        }
        else
        {
            Debug.LogWarning("[" + this.MyCarName + "]: Has no exhaust position!");
        }

        // A second exhaust is created only when the first one produced a ParticleSystem.
        if(ExhaustFx.One && ExhaustFx.PosTwo)
        {
            GameObject exhaust2 = Instantiate(Resources.Load("Effects/exhaustFx"), Vector3.zero, Quaternion.identity) as GameObject;
            exhaust2.transform.parent = ExhaustFx.PosTwo;
            exhaust2.transform.localPosition = Vector3.zero;
            exhaust2.transform.localRotation = Quaternion.identity;
            ExhaustFx.Two = exhaust2.GetComponent<ParticleSystem>();
        }

        // calculate gates calculateExhaustFx in Update. The early return leaves the stored base
        // values unset when there is no first emitter.
        ExhaustFx.calculate = ExhaustFx.One != null;
        if (!ExhaustFx.calculate)
            return;

        // Base particle values captured once. calculateExhaustFx scales from these rather than
        // compounding frame by frame.
        ExhaustFx.oLife = ExhaustFx.One.startLifetime;
        ExhaustFx.oMax = ExhaustFx.One.maxParticles;
        ExhaustFx.oRate = ExhaustFx.One.emissionRate;
        ExhaustFx.oSize = ExhaustFx.One.startSize;
        ExhaustFx.oSpeed = ExhaustFx.One.startSpeed;
    }

    void Update()
    {
        kmh = drivetrain.velo * 3.6f;
        // debug / monitoring dev
        cam.kmh = kmh;
        // Camera fields are refreshed every frame. Reverse is reported when the gear index is 0.
        cam.gas = carControl.accelKey;
        cam.reverse = drivetrain.gear == 0;
        cam.steer = carControl.steerInput;

        // debug / monitoring prod
        throttleConverted = carControl.throttle;
        brakeForceConverted = carControl.brake;
        rpmConverted = soundControl != null ? soundControl.factorRpmAbs : 0f;
        torqueConverted = drivetrain.torque / drivetrain.maxTorque;
        gPlayer.ActorPosition3D = this.transform.position;

        // Gas Control
        if(this.automaticGas && carControl.brakeKey)
            this.carControl.clutchInput = 1f;

        // Under the speed cap and neither dead nor out of fuel, throttle follows the efficiency
        // mode. Otherwise the else branch eases it off, and the died and outaFuel blocks below
        // overwrite it later in the same frame.
        if (kmh < maxKmh && !died && !outaFuel)
        {
            int currentGear = drivetrain.gear;
            switch(UsingEfficiency)
            {
                case GearEfficiencyModes.ReverseOnly:
                    if(currentGear == 0)
                    {
                        // The curve input is rpm as a fraction of maxRPM. For example, 1000 of
                        // 5000 gives 0.2, which evaluates to 0.8.
                        overrideThrottle = GearEfficiency[0].accelCurve.Evaluate(drivetrain.rpm / drivetrain.maxRPM);
                    }
                    else
                    {
                        overrideThrottle = 1f;
                    }
                    break;
                case GearEfficiencyModes.ReverseFirst:
                    if(currentGear <= 2)
                    {
                        // Gears 0, 1 and 2 are reverse, neutral and first, each with its own
                        // curve.
                        overrideThrottle = GearEfficiency[currentGear].accelCurve.Evaluate(drivetrain.rpm / drivetrain.maxRPM);
                    }
                    else
                    {
                        overrideThrottle = 1f;
                    }
                    break;
                case GearEfficiencyModes.Full:
                    // Full mode writes this gear's shift points into the drivetrain every frame
                    // and reads the curve against shiftUpRpm. For example, 4000 rpm with shiftUp
                    // 5000 gives 0.8.
                    drivetrain.shiftUpRPM = GearEfficiency[currentGear].shiftUpRpm;
                    drivetrain.shiftDownRPM = GearEfficiency[currentGear].shiftDownRpm;
                    rpm = (drivetrain.rpm / GearEfficiency[currentGear].shiftUpRpm);
                    overrideThrottle = GearEfficiency[currentGear].accelCurve.Evaluate(rpm);
                    break;
                case GearEfficiencyModes.ShiftingOnly:
                    if (currentGear == 0)
                    {
                        overrideThrottle = GearEfficiency[0].accelCurve.Evaluate(drivetrain.rpm / drivetrain.maxRPM);
                    }
                    else
                    {
                        overrideThrottle = 1f;
                    }
                    // Shift points come from the current gear's entry whatever the curve branch
                    // chose.
                    drivetrain.shiftUpRPM = GearEfficiency[currentGear].shiftUpRpm;
                    drivetrain.shiftDownRPM = GearEfficiency[currentGear].shiftDownRpm;
                break;
            }
        }
        else
        {
            // Tapers throttle around the cap. For example, maxKmh 100 at 105 km/h gives
            // (100-105+10)*0.1 = 0.5, and at 110 km/h it gives 0.
            overrideThrottle = (maxKmh - kmh + 10f) * 0.1f;
        }

        // calculate the several effect
        StuckFailCheck();
        // calculate is cleared by calculateExhaustFx once the car has died, which stops these
        // updates.
        if (ExhaustFx.calculate)
            calculateExhaustFx();

        // Brake lights check
        lightFx.brakeLights.GetComponent<Renderer>().enabled = carControl.brakeKey;
        // Re-written to a hopefully much better stand light usage
        if (useShared)
        {
            // Without blinking, both shared lamps mirror the brake light.
            if (!blinking)
            {
                bool bActive = lightFx.brakeLights.GetComponent<Renderer>().enabled;
                lightFx.sharedRight.GetComponent<Renderer>().enabled = bActive;
                lightFx.sharedLeft.GetComponent<Renderer>().enabled = bActive;
            }
            else if (lightFx.brakeLights.GetComponent<Renderer>().enabled && blinking)
            {
                // While braking and blinking, the blinking side follows its blinker lamp and the
                // other side shows the brake light. Hazard sets neither side flag, so both follow
                // the blinkers.
                if (blinkLeft)
                {
                    lightFx.sharedLeft.GetComponent<Renderer>().enabled = lightFx.blinkerLeft.GetComponent<Renderer>().enabled;
                    lightFx.sharedRight.GetComponent<Renderer>().enabled = lightFx.brakeLights.GetComponent<Renderer>().enabled;
                }
                else if (blinkRight)
                {
                    lightFx.sharedLeft.GetComponent<Renderer>().enabled = lightFx.brakeLights.GetComponent<Renderer>().enabled;
                    lightFx.sharedRight.GetComponent<Renderer>().enabled = lightFx.blinkerRight.GetComponent<Renderer>().enabled;
                }
                else
                {
                    lightFx.sharedLeft.GetComponent<Renderer>().enabled = lightFx.blinkerLeft.GetComponent<Renderer>().enabled;
                    lightFx.sharedRight.GetComponent<Renderer>().enabled = lightFx.blinkerRight.GetComponent<Renderer>().enabled;
                }
            }
            else
            {
                // Blinking without braking lets both shared lamps follow the blinker lamps only.
                lightFx.sharedLeft.GetComponent<Renderer>().enabled = lightFx.blinkerLeft.GetComponent<Renderer>().enabled;
                lightFx.sharedRight.GetComponent<Renderer>().enabled = lightFx.blinkerRight.GetComponent<Renderer>().enabled;
            }
        }

        // Blinker by angle check
        if (blinker)
        {
            // Hazard sets neither side flag, so only left or right blinking is auto-cancelled by
            // steering back to centre.
            if (blinkLeft && carControl.steering < -0.6f)
            {
                blinkDisableByAngle = true;
            }
            if (blinkRight && carControl.steering > 0.6f)
            {
                blinkDisableByAngle = true;
            }
            if (blinkDisableByAngle && carControl.steering < 0.1f && carControl.steering > -0.1f)
            {
                blinkDisableByAngle = blinker = false;
            }
        }

        //Shadow Light positioning
        if (Physics.Raycast(this.transform.position + Vector3.up, -Vector3.up, out shadowHit, 20))
        {
            // Casts from 1 unit above the car straight down for up to 20 units. The shadow keeps
            // the body's x and z, and its height is the hit point plus shadowDepth clamped to
            // [-10, 0.2]; for example, a hit at y 0 gives 0.05.
            Vector3 bodyPosition = body.transform.position;
            Vector3 shadowPosition = new Vector3(bodyPosition.x, Mathf.Clamp(shadowHit.point.y + lightFx.shadowDepth, -10.0f, 0.2f), bodyPosition.z);
            lightFx.shadow.transform.position = shadowPosition;
            bool itsGround = shadowHit.collider.tag == "Ground";
            // Pitch follows the surface normal only on Ground-tagged colliders, and yaw follows
            // the body.
            lightFx.shadow.transform.eulerAngles = new Vector3(itsGround ? shadowHit.normal.x * 90 : 0, body.eulerAngles.y, 0);
            // The shadow is hidden while the body is 2 units or higher, for example mid-jump.
            lightFx.shadow.GetComponent<Renderer>().enabled = body.transform.position.y < 2.0f;
        }
        //died
        if (died)
        {
            // Runs after the throttle logic, so death overrides it for the frame: full brake,
            // handbrake and a fixed -0.5 steer.
            overrideThrottle = 0;
            carControl.brake = 1;
            carControl.handbrakeInput = 1;
            carControl.steering = -0.5f;
        }

        //outta fuel
        if (outaFuel)
        {
            overrideThrottle = 0;
            carControl.brake = 0.3f;
        }
    }

    #region Public Methods
    public void SetBlinkMode(BlinkerModes target)
    {
        // A new mode is accepted only while no blink coroutine runs and the mode differs from the
        // last call. Any other call clears blinker, so pressing Left twice, or any mode while
        // blinking, ends the current blinking.
        currentBlinkMode = target;
        if (!blinking && currentBlinkMode != lastBlinkMode)
        {
            switch (target)
            {
                case BlinkerModes.Hazard:
                    blinker = true;
                    StartCoroutine(blink(target));
                    break;
                case BlinkerModes.Left:
                    blinkLeft = blinker = true;
                    StartCoroutine(blink(target));
                    break;
                case BlinkerModes.Right:
                    blinkRight = blinker = true;
                    StartCoroutine(blink(target));
                    break;
                // Off starts nothing and only clears the blinker flag.
                case BlinkerModes.Off:
                    blinker = false;
                    break;
            }
        }
        else
        {
            blinker = false;
        }
        // Recorded even for rejected calls. The coroutine resets both modes to Off when it ends.
        lastBlinkMode = currentBlinkMode;
    }

    public void forceBrakeSlider(bool force)
    {
        // Requires a MobileCarController on the same object, whichever controller Awake chose.
        this.GetComponent<MobileCarController>().switchBrake(force);
    }
    #endregion

    #region Private Methods
    private void calculateExhaustFx()
    {
        // Speed as a fraction of 100 km/h. At 50 km/h this is 0.5, giving size oSize+0.25,
        // lifetime oLife-0.8, and rate and max particles each +30.
        float percentage = kmh * 0.01f; // one hundred

        if (ExhaustFx.One && ExhaustFx.Two)
        {
            ExhaustFx.One.startSize = ExhaustFx.Two.startSize = ExhaustFx.oSize + ExhaustFx.tSize * percentage;
            ExhaustFx.One.startSpeed = ExhaustFx.Two.startSpeed = ExhaustFx.oSpeed + ExhaustFx.tSpeed * percentage;
            ExhaustFx.One.startLifetime = ExhaustFx.Two.startLifetime = ExhaustFx.oLife + ExhaustFx.tLife * percentage;
            ExhaustFx.One.emissionRate = ExhaustFx.Two.emissionRate = ExhaustFx.oRate + ExhaustFx.tRate * percentage;
            ExhaustFx.One.maxParticles = ExhaustFx.Two.maxParticles = Mathf.RoundToInt(ExhaustFx.oMax + ExhaustFx.tMax * percentage);
        }
        else
        {
            ExhaustFx.One.startSize = ExhaustFx.oSize + ExhaustFx.tSize * percentage;
            ExhaustFx.One.startSpeed = ExhaustFx.oSpeed + ExhaustFx.tSpeed * percentage;
            ExhaustFx.One.startLifetime = ExhaustFx.oLife + ExhaustFx.tLife * percentage;
            ExhaustFx.One.emissionRate = ExhaustFx.oRate + ExhaustFx.tRate * percentage;
            ExhaustFx.One.maxParticles = Mathf.RoundToInt(ExhaustFx.oMax + ExhaustFx.tMax * percentage);
        }

        // On death both emitters stop and calculate is cleared, so Update no longer calls this
        // method.
        if (died)
        {
            if (ExhaustFx.One)
                ExhaustFx.One.Stop();
            if (ExhaustFx.Two)
                ExhaustFx.Two.Stop();
            ExhaustFx.calculate = false;
        }
    }

    private void OnCollisionEnter(Collision collInfo)
    {
        // Only the first contact is checked. Hits whose other collider is tagged Ground or
        // Sidewalk cause no damage.
        if(collInfo.contacts.Length > 0 && collInfo.contacts[0].otherCollider.tag != "Ground" && collInfo.contacts[0].otherCollider.tag != "Sidewalk")
        {
            if (!immun)
            {
                // Base strength is half the relative impact speed, for example 20 gives 10.
                // Immunity then blocks further hits for 0.75 s.
                StartCoroutine(calculateDamage(collInfo.relativeVelocity.magnitude * 0.5f, collInfo.contacts[0].point));
                StartCoroutine(grantImmunity(0.75f));
            }
            // The damage coroutine waits 0.05 s, so this compares LifePool with incomingDamage
            // left by an earlier hit or by StuckFailCheck.
            if ((LifePool - incomingDamage) <= 0)
            {
                damagePoint = collInfo.contacts[0].point;
            }
        }
    }

    IEnumerator calculateDamage(float strength,Vector3 point)
    {
        // Samples kmh before and 0.05 s after the impact. Half of any speed lost is added to the
        // strength, while a speed gain adds nothing. For example, strength 10 and a drop from 60
        // to 40 km/h give FloorToInt(10+10) = 20. The result overwrites incomingDamage rather than
        // adding to it.
        float impactSpeed = kmh;
        yield return new WaitForSeconds(0.05f);
        damagePoint = point;
        incomingDamage = Mathf.FloorToInt(strength + Mathf.Max(0, impactSpeed - kmh) * 0.5f);
    }

    public void fatalImpact()
    {

        // Applies an instant velocity change of 2 along each point's up axis at forcePoints 2 and
        // 3, lifting and tipping the car.
        this.GetComponent<Rigidbody>().AddForceAtPosition((forcePoints[2].up * 2), forcePoints[2].position, ForceMode.VelocityChange);
        this.GetComponent<Rigidbody>().AddForceAtPosition((forcePoints[3].up * 2), forcePoints[3].position, ForceMode.VelocityChange);
    }

    bool isInFront(Vector3 source, Transform dest)
    {
        // True when source lies on dest's forward side, because the direction from dest to source
        // has a positive dot product with dest.forward.
        Vector3 diff = (source - dest.position).normalized;
        float dot = Vector3.Dot(diff, dest.forward);
        return dot > 0f;
    }
    
    void StuckFailCheck()
    {
        // The three clauses together are true exactly when two or more of the four wheels are not
        // on the ground. A single airborne wheel never counts.
        if ((!axles.frontAxle.leftWheel.onGroundDown && (!axles.frontAxle.rightWheel.onGroundDown || !axles.rearAxle.leftWheel.onGroundDown || !axles.rearAxle.rightWheel.onGroundDown))
            || (!axles.frontAxle.rightWheel.onGroundDown && (!axles.rearAxle.leftWheel.onGroundDown || !axles.rearAxle.rightWheel.onGroundDown))
            || (!axles.rearAxle.leftWheel.onGroundDown && !axles.rearAxle.rightWheel.onGroundDown))
        {
            failTValue += Time.deltaTime;
        }
        else
        {
            failTValue = 0;
        }
        // More than 2 s continuously stuck sets incomingDamage to the whole LifePool.
        if (failTValue > 2.0f)
        {
            incomingDamage = LifePool;
        }
    }
    IEnumerator blink(BlinkerModes target)
    {
        blinking = true;
        // The On sound plays once, and the loop starts only after waiting its clip length, so
        // lamps begin flashing after that delay.
        if (BlinkerSounds && !soundControl.blinker.On.isPlaying)
        {
            soundControl.blinker.On.Play();
        }
        if (BlinkerSounds) yield return new WaitForSeconds(soundControl.blinker.On.clip.length);
        // Each pass shows the lamp and matching tachometer icon for 0.4 s, then hides them for 0.4
        // s, giving a 0.8 s cycle. A cleared blinker is seen only after the off phase, so lamps
        // end hidden.
        while (blinker)
        {
            if (BlinkerSounds && soundControl.blinker.On.isPlaying)
            {
                soundControl.blinker.On.Stop();
            }
            if (BlinkerSounds && !soundControl.blinker.Loop.isPlaying)
            {
                soundControl.blinker.Loop.Play();
            }
            switch (target)
            {
                case BlinkerModes.Hazard:
                    lightFx.blinkerLeft.GetComponent<Renderer>().enabled = lightFx.blinkerRight.GetComponent<Renderer>().enabled = true;
                    if (tacho)
                        tacho.BlinkHazard.enabled = true;
                    break;
                case BlinkerModes.Left:
                    lightFx.blinkerLeft.GetComponent<Renderer>().enabled = true;
                    if (tacho)
                        tacho.BlinkLeft.enabled = true;
                    break;
                case BlinkerModes.Right:
                    lightFx.blinkerRight.GetComponent<Renderer>().enabled = true;
                    if (tacho)
                        tacho.BlinkRight.enabled = true;
                    break;
            }
            yield return new WaitForSeconds(0.4f);
            switch (target)
            {
                case BlinkerModes.Hazard:
                    lightFx.blinkerLeft.GetComponent<Renderer>().enabled = lightFx.blinkerRight.GetComponent<Renderer>().enabled = false;
                    if (tacho)
                        tacho.BlinkHazard.enabled = false;
                    break;
                case BlinkerModes.Left:
                    lightFx.blinkerLeft.GetComponent<Renderer>().enabled = false;
                    if (tacho)
                        tacho.BlinkLeft.enabled = false;
                    break;
                case BlinkerModes.Right:
                    lightFx.blinkerRight.GetComponent<Renderer>().enabled = false;
                    if (tacho)
                        tacho.BlinkRight.enabled = false;
                    break;
                case BlinkerModes.Off:
                    blinker = false;
                    break;
            }
            yield return new WaitForSeconds(0.4f);
        }
        // Swaps the loop sound for the Off sound once blinking ends.
        if (BlinkerSounds && soundControl.blinker.Loop.isPlaying)
        {
            soundControl.blinker.Loop.Stop();
        }
        if (BlinkerSounds && !soundControl.blinker.Off.isPlaying)
        {
            soundControl.blinker.Off.Play();
        }
        // Resets both modes to Off and clears the side flags, so the next
        // SetBlinkMode call is accepted.
        lastBlinkMode = currentBlinkMode = BlinkerModes.Off;
        blinkLeft = blinkRight = blinking = false;
    }
    
    IEnumerator grantImmunity(float duration)
    {
        // Overlapping calls each clear immun when their own duration ends.
        immun = true;
        yield return new WaitForSeconds(duration); 
        immun = false;
    }

    #endregion

    #region Experimental functions

    void testForceManual()
    {
        // Keypad 4 kicks forcePoints 0 and 2 upward by velocity changes of 2 and 3, and Keypad 6
        // does the same with points 1 and 3.
        if (Input.GetKeyDown(KeyCode.Keypad4))
        {
            this.GetComponent<Rigidbody>().AddForceAtPosition((forcePoints[0].up * 2), forcePoints[0].position, ForceMode.VelocityChange);
            this.GetComponent<Rigidbody>().AddForceAtPosition((forcePoints[2].up * 3), forcePoints[2].position, ForceMode.VelocityChange);
            print("FrontLeft");
        }

        if (Input.GetKeyDown(KeyCode.Keypad6))
        {
            this.GetComponent<Rigidbody>().AddForceAtPosition((forcePoints[1].up * 2), forcePoints[1].position, ForceMode.VelocityChange);
            this.GetComponent<Rigidbody>().AddForceAtPosition((forcePoints[3].up * 3), forcePoints[3].position, ForceMode.VelocityChange);
            print("FrontRight");
        }
    }

    #endregion

    #region InnerStructService

    [System.Serializable]
    public class GearEfficiencyData
    {
        public string name;
        public float shiftDownRpm;
        public float shiftUpRpm;
        public AnimationCurve accelCurve = new AnimationCurve();
    }

    [System.Serializable]
    public class LightFx
    {
        public GameObject blinkerLeft;
        public GameObject blinkerRight;
        public GameObject brakeLights;
        public GameObject sharedLeft;
        public GameObject sharedRight;
        public GameObject headlights;
        public wsCarGlow[] headlightGlow;
        public GameObject shadow;
        public float shadowDepth = 0.05f;
    }

    [System.Serializable]
    public class PFXExhaust
    {
        //Exhaust Position 1
        public Transform PosOne;

        //Exhaust Position 2
        public Transform PosTwo;

        //The ParticleSystem Component from the First or Second Exhaust
        [HideInInspector]
        public ParticleSystem One;
        [HideInInspector]
        public ParticleSystem Two;

        [HideInInspector]
        public bool calculate;

        //Original Start-Values
        [HideInInspector]
        public float oSize;
        [HideInInspector]
        public float oSpeed;
        /// <summary>
        /// Zero, so start speed stays at its base value at any speed.
        /// </summary>
        public readonly float tSpeed = 0.0f;
        [HideInInspector]
        public float oLife;
        [HideInInspector]
        public float oMax;
        [HideInInspector]
        public float oRate;

        //Extrapolation-Values
        public readonly float tSize = 0.5f;
        public readonly float tLife = -1.6f;
        public readonly float tMax = 60f;
        public readonly float tRate = 60f;
    }
    #endregion
}
