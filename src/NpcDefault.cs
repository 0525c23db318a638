/*
 * Drives one traffic car by turning sensing and waypoint following into gas, brake and steer
 * values written to the sibling NpcEngine. FixedUpdate casts three forward rays and keeps the
 * nearest relevant obstacle distance, and LateUpdate then either reads arrow-key input (Setup) or
 * runs the AI on that last stored distance. Waypoints come from the ground tile under the car
 * through a chain of filters, and when no waypoint matches, the car heads toward the nearest spawn
 * point instead. The car lowers the WorldTrafficControl count and destroys itself when it is too
 * far from the player, overturned, below the world, or flagged from outside. On spawn a coroutine
 * boosts torque and then starts a once-per-second ground check.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

[RequireComponent(typeof(NpcEngine))]
public class NpcDefault : MonoBehaviour
{
    public bool Setup, ShowDebug;

    /// <summary>
    /// Start draws each deviation once from its Range, so inspector values on the deviation fields
    /// are replaced. SpeedDeviation shifts the base speed and any limit above 40. LaneDeviation
    /// shifts the aim sideways on the last point of a chain. EngageDeviation is the free gap a
    /// waiting car needs before it moves off.
    /// </summary>
    [Serializable]
    public class UniquesStats
    {
        public float SpeedDeviation, LaneDeviation, EngageDeviation;
        public Range SpeedOffset = new Range{Min = -10, Max = 10};
        public Range LaneOffset = new Range{Min = -.5f, Max = .5f};
        public Range EngageOffset = new Range{Min = 2, Max = 10};
    }
    public UniquesStats Uniques;

    /// <summary>
    /// Pairs a ray origin with the last hit that Physics.Raycast wrote through its out parameter.
    /// </summary>
    [Serializable]
    public class RayData
    {
        public Transform Origin;
        public RaycastHit Hit;
    }

    [HideInInspector]    
    public RayData ScanFL, ScanFC, ScanFR, ScanCenter;
    /// <summary>
    /// Serves both as the ray length and as the distance that counts as "nothing hit". Each AI
    /// frame recomputes it from speed: 65 at rest, down to 40 at 60 km/h and above.
    /// </summary>
    float frontHitLength = 45;
    
    /// <summary>
    /// Slot 0 holds the left ray, slot 1 the right ray and slot 2 the centre ray. Their minimum
    /// becomes frontHitDistance.
    /// </summary>
    float[] fHitDistMatrix = new float[3];
    float frontHitDistance;

    //DISTANCE ORDERED REMOVE PARAMETERS
    float prDist, prDelta, behindRemoveDist, overturnTime;
    /// <summary>
    /// prDir is true when this car lies ahead of the player's facing. overturned becomes true after
    /// more than 3 s of tilt.
    /// </summary>
    bool prDir, overturned, requestedRemove;
    bool roadCheckable, groundOk = true;

    //WORLD STATE REMOVE PARAMETERS
    public bool externalRemoveImmediate, externalRemoveSmooth;

    /// <summary>
    /// iWaitForLight is set while the centre ray sees an active stopper, and frontManWaitForLight
    /// copies that flag from the car ahead. waitForEngage holds a stopped car at zero target speed
    /// until the gap opens.
    /// </summary>
    [HideInInspector]
    //LIGHTS / TRAFFIC
    public bool iWaitForLight, frontManWaitForLight, waitForEngage;
    
    //Fallback parameters
    public bool shouldFallback;
    /// <summary>
    /// FallbackVector assigns this only while it is null, then keeps steering toward it.
    /// </summary>
    Transform fallbackTarget;

    [HideInInspector]
    public int uid;
    int myLane;

    //NPC CUSTOM INPUT
    float gas, targetSpeed, brake, brakeByOrder, brakeBySpeed;
    /// <summary>
    /// Keeps the random lane offset so that it can be restored after a driveExact waypoint has set
    /// LaneDeviation to 0.
    /// </summary>
    float steer, storedLaneDeviation;
    [HideInInspector]
    public float allowedSpeed, myKmh;
    NpcWaypoint WpActive;
    public LayerMask castAgainst;

    //NPC CONTROLLERS
    NpcEngine myEngine;
    NpcFx myFx;

    //AWARNESS OF SUROUNDING ENTITIES
    NpcDefault frontMan;
    CarBehavior playerInFront;
    TileProperties myTile;
    WorldTrafficControl wtc;
    GamePlayHandler gp;
    Transform my, navi, wpDebugShow;

    TextMesh debugText;
    string debugWpInfo, debugWpLastListDetail, debugFallbackWp;
    string debugSpawnVec, debugBeforeBoostVec, debugAfterBoostVec;

    void Start()
    {
        //GET COMPONENTS REFERENCES
        myEngine = GetComponent<NpcEngine>();
        myFx = GetComponent<NpcFx>();

        //GET TRANSFORMS REFERENCES
        my = transform;
        navi = my.Find("navi");
        wpDebugShow = my.Find("waypoint");

        ScanFL.Origin = my.Find("rayFL");
        ScanFC.Origin = my.Find("rayFM");
        ScanFR.Origin = my.Find("rayFR");
        ScanCenter.Origin = my.Find("rayCenter");
        // RaycastHit is a struct, so each RayData gets its own default copy.
        ScanFL.Hit = ScanFC.Hit = ScanFR.Hit = ScanCenter.Hit = new RaycastHit();

        //SET UI / STATS
        uid = UnityEngine.Random.Range(1000, 9000) + UnityEngine.Random.Range(0, 999);
        my.name = "Npc_" + uid;
        
        //SET VARIABLES
        Uniques.LaneDeviation = storedLaneDeviation = UnityEngine.Random.Range(Uniques.LaneOffset.Min, Uniques.LaneOffset.Max);
        Uniques.SpeedDeviation = UnityEngine.Random.Range(Uniques.SpeedOffset.Min, Uniques.SpeedOffset.Max);
        Uniques.EngageDeviation = UnityEngine.Random.Range(Uniques.EngageOffset.Min, Uniques.EngageOffset.Max);
        // For example, SpeedDeviation -4 gives 36. ai overwrites this every frame.
        targetSpeed = 40 + Uniques.SpeedDeviation;

        // In setup mode no supervisor is looked up, so gp and wtc stay null and neither boost nor
        // ai runs. Otherwise a GameObject named "Supervisor" must exist.
        if (!Setup)
        {
            GameObject supervisor = GameObject.Find("Supervisor");
            gp = supervisor.GetComponent<GamePlayHandler>();
            // Counted up here and down again in ai when the car removes itself.
            wtc = supervisor.GetComponent<WorldTrafficControl>(); wtc.activeNpcs++;

            StartCoroutine(boost());
        }

        debugSpawnVec = "(Start: " + transform.position + ")";
    }
    
    /// <summary>
    /// The boost lasts 6% of the player's km/h, clamped to 2–6 s; at pKmh 50 that is 3 s. After a
    /// 0.2 s wait, torque starts at five times its original value and eases back linearly once per
    /// frame. The ground check starts only after the boost ends.
    /// </summary>
    IEnumerator boost()
    {
        float timeMax = Mathf.Clamp(gp.pKmh * .06f, 2, 6), boostTime = 0;
        float origPower = myEngine.EngineStats.TorqueMultiplier, boostPower = myEngine.EngineStats.TorqueMultiplier * 5;

        yield return new WaitForSeconds(.2f);
        debugBeforeBoostVec = "(BB: " + transform.position + ")";
        
        while (boostTime < timeMax)
        {
            boostTime += Time.deltaTime;
            // The lerp factor is the share of the boost gone by, so the original torque is
            // reached at timeMax.
            myEngine.EngineStats.TorqueMultiplier = Mathf.Lerp(boostPower, origPower, boostTime / timeMax);
            yield return new WaitForEndOfFrame();
        }
        // Sets the stored value explicitly so the multiplier ends exactly where it started.
        myEngine.EngineStats.TorqueMultiplier = origPower;
        debugAfterBoostVec = "(AB: " + transform.position + ")";

        StartCoroutine(checkOnGround());
    }

    /// <summary>
    /// The obstacle scan runs at physics rate, apart from the AI step in LateUpdate.
    /// </summary>
    void FixedUpdate()
    {   
        if (!Setup)
        {
            //CONTINUOSLY UPDATE THE CLOSEST DISTANCE SO ANOTHER NPC CAN UPDATE BASING ITS OWN SPEED
            frontalHitDistanceCalculation();

            myKmh = myEngine.Kmh;
        }
    }

    void LateUpdate()
    {   
        if (Setup)
        {
            //IF MANUAL SETUP IS ENABLED, PLAYER CAN CONTROL THE NPC
            manualInput();
        }
        else
        {
            //ELSE, DEMAND INPUT TO AI
            ai();
        }
    }

    /// <summary>
    /// Each frame it advances or reacquires the waypoint, measures the steering angle, scales
    /// allowedSpeed down for obstacles and turns, applies the engage hold, and then writes brake,
    /// gas and steer.
    /// </summary>
    void ai()
    {
        //RELEASE RESOURCES AND REMOVE GAMEOBJECT IF INVALID
        if (invalid())
        {
            wtc.activeNpcs--;
            Destroy(gameObject);
        }
       
        //IF NO WAYPOINTS ARE AVAILABLE, STOP AN FIND THE CLOSEST TO THIS NPC
        if (WpActive == null)
        {
            getWaypoint();
        }
        else
        {
            //MANAGE THE WAYPOINT
            if (Vector3.Distance(my.position, WpActive.transform.position) < 3)
            {
                if (WpActive.NextChainLink)
                {
                    WpActive = WpActive.NextChainLink;
                    updateWaypointConditions();
                }
                else
                {
                    WpActive = null;
                }
            }
        }
        
        //CALCULATE DEVIATION ANGLE FROM THE WAYPOINT
        float roadAngle = deviationAngle();

        //BASED OM THE FRONT HIT, OVERCAST THE esTarget SPEED OVER THE REGULAR WAYPOINT ALLOWANCE
        frontHitLength = (65) - (25 * Mathf.Clamp01(myKmh / 60));
        // The result equals allowedSpeed times the free fraction of the look-ahead. With a limit
        // of 50 and a hit at 21 of 52.5, that gives 50 - 50 * 0.6 = 20. The turn factor on the
        // next line then cuts the speed by up to half: 33° gives 0.5, and so does any wider angle.
        float brakeVal = allowedSpeed - (allowedSpeed * Mathf.Clamp01(1 - (frontHitDistance / frontHitLength)));

        //BASED ON THE DEVIATION FROM THE WAYPOINT, FURTHER OVERCAST THE esTarget SPEED
        float turnBrakeVal = brakeVal * (Mathf.Clamp((1 - (Mathf.Abs(roadAngle) / 66)), .5f, 1));
        
        //FILTER TO ADD FROM OTHER FACTORS (WAITING FOR LIGHTS)
        targetSpeed = turnBrakeVal;
        
        //WAIT FOR ENGAGE TRIGGER
        //Npcs and Player in front will delay the current vehicle.
        if (myKmh < 2)
        {
            // The hold starts only when the car is nearly stopped behind a nearly stopped NPC or
            // behind the player.
            if ((frontMan && frontMan.myKmh < 2) || (playerInFront)) waitForEngage = true;
        }
        // The hold releases once the gap exceeds this car's own 2–10 m draw, so queued cars move
        // off with staggered gaps.
        if (frontHitDistance > Uniques.EngageDeviation) waitForEngage = false;

        //BRAKE AND GO AT 1km/h BY DEACTIVATING GAS
        if (waitForEngage) targetSpeed = 0;

        // A target below 3 means full brake and no gas. Otherwise the brake rises 0.05 per km/h
        // over target. At 50.5 km/h with a target of 50, brake is 0.025 and gas is clamp01(1 - 0.5
        // - 0.025) = 0.475. At 40 km/h, gas is 1.
        myEngine.Brake = targetSpeed < 3 ? 1 : Mathf.Clamp01((myKmh - targetSpeed) * .05f);
        myEngine.Gas = targetSpeed < 3 ? 0 : Mathf.Clamp01(1 - (myKmh - targetSpeed) - myEngine.Brake);

        // Full lock is reached at 33° of deviation; for example, -16.5° gives -0.5.
        myEngine.Steer = Mathf.Clamp(roadAngle / 33, -1, 1);
    }

    /// <summary>
    /// Turns the helper transform navi toward the aim point and returns the signed yaw difference
    /// in degrees, within -180..180.
    /// </summary>
    float deviationAngle()
    {
        // The lane offset along the waypoint's right axis applies only on the last point of a
        // chain. With no waypoint, the car aims at the fallback or 10 m straight ahead, which
        // gives an angle of 0.
        Vector3 pointOfInterest;

        //IF THE WAYPOINT AVAILABLE IS NOT IN LAST OF THE SEQUENCE, LOOK A LITTLE FORWARD OF THE NEXT POINT
        if (WpActive) pointOfInterest = WpActive.transform.position + (WpActive.NextChainLink ? Vector3.zero : (WpActive.transform.right * Uniques.LaneDeviation));
        else pointOfInterest = shouldFallback ? FallbackVector() : (my.position + my.forward * 10f);

        navi.LookAt(pointOfInterest);
        return Mathf.DeltaAngle(my.rotation.eulerAngles.y, navi.rotation.eulerAngles.y);
    }

    /// <summary>
    /// Casts 10 m down from the centre origin, and only a collider tagged "Ground" whose parent
    /// carries TileProperties supplies waypoints. On a miss WpActive stays null, and ai retries on
    /// the next frame.
    /// </summary>
    void getWaypoint()
    {
        RaycastHit hit;
        if (Physics.Raycast(ScanCenter.Origin.position, -ScanCenter.Origin.up, out hit, 10) && hit.collider.tag == "Ground")
        {
            myTile = hit.collider.transform.parent.GetComponent<TileProperties>();
        
            //CACHE THE CLOSEST AND MATCHING WAYPOINT WHICH NEEDS TO BE REACHED
            WpActive = searchWaypoint(myTile.AllWaypoints);
        
            if (WpActive) updateWaypointConditions();
        }
    }

    /// <summary>
    /// Runs whenever WpActive changes. A KmhLimit of 50 with a deviation of 7 gives 57, while a
    /// limit of 30 stays exactly 30.
    /// </summary>
    void updateWaypointConditions()
    {
        //CHECK FOR SPEED LIMIT
        allowedSpeed = WpActive.KmhLimit + (WpActive.KmhLimit > 40 ? Uniques.SpeedDeviation : 0);

        //BYPASS LANE DEVIATION IF THIS IS NOT DESIRED
        Uniques.LaneDeviation = WpActive.driveExact ? 0 : storedLaneDeviation;

        //CHECK FOR FX
        switch (WpActive.FxOrder)
        {
            // None leaves the blinker in whatever mode it already has.
            case NpcWaypoint.FxOrders.None: break;
            case NpcWaypoint.FxOrders.BlinkLeft: myFx.BlinkMode = NpcFx.BlinkModes.Left; break;
            case NpcWaypoint.FxOrders.BlinkRight: myFx.BlinkMode = NpcFx.BlinkModes.Right; break;
            case NpcWaypoint.FxOrders.DisableBlinker: myFx.BlinkMode = NpcFx.BlinkModes.None; break;
        }
    }

    /// <summary>
    /// A hit counts at its real distance only on a rigidbody whose heading is within ±15° of this
    /// car's. Other bodies and static colliders count double, so a wall at 20 m reads as 40. A miss
    /// reads as frontHitLength. The minimum of the three is clamped to 0.01..frontHitLength, which
    /// keeps the divide in ai positive.
    /// </summary>
    void frontalHitDistanceCalculation()
    {
        //RELEASE PREVIOUS CALC (VARS & TRIGGERS)
        iWaitForLight = frontManWaitForLight = false;

        //CACHE FRONTAL HIT DISTANCE
        if (Physics.Raycast(ScanFL.Origin.position, ScanFL.Origin.forward, out ScanFL.Hit, frontHitLength, castAgainst))
        {
            if (ScanFL.Hit.rigidbody)
            {
                float friDeviation = Mathf.DeltaAngle(my.rotation.eulerAngles.y, ScanFL.Hit.rigidbody.rotation.eulerAngles.y);

                //IF SIMILAR DRIVING ANGLE, HIT HAS SENSE, ELSE AVOID EVALUATION
                if (friDeviation < 15 && friDeviation > -15) fHitDistMatrix[0] = ScanFL.Hit.distance;
                else fHitDistMatrix[0] = ScanFL.Hit.distance * 2;
            }
            else fHitDistMatrix[0] = ScanFL.Hit.distance * 2;
        }
        else fHitDistMatrix[0] = frontHitLength;

        //CACHE FRONTAL RIGHT HIT DISTANCE
        if (Physics.Raycast(ScanFR.Origin.position, ScanFR.Origin.forward, out ScanFR.Hit, frontHitLength, castAgainst))
        {
            if (ScanFR.Hit.rigidbody)
            {
                float friDeviation = Mathf.DeltaAngle(my.rotation.eulerAngles.y, ScanFR.Hit.rigidbody.rotation.eulerAngles.y);

                //IF SIMILAR DRIVING ANGLE, HIT HAS SENSE, ELSE AVOID EVALUATION
                if (friDeviation < 15 && friDeviation > -15) fHitDistMatrix[1] = ScanFR.Hit.distance;
                else fHitDistMatrix[1] = ScanFR.Hit.distance * 2;
            }
            else fHitDistMatrix[1] = ScanFR.Hit.distance * 2;
        }
        else fHitDistMatrix[1] = frontHitLength;

        //CACHE MIDDLE HIT DISTANCE
        // The car ahead is known only while the centre ray still hits it.
        frontMan = null;
        playerInFront = null;
        // Besides giving a distance, the centre ray identifies the NPC or player car directly
        // ahead.
        if (Physics.Raycast(ScanFC.Origin.position, ScanFC.Origin.forward, out ScanFC.Hit, frontHitLength, castAgainst))
        {
            if (ScanFC.Hit.rigidbody)
            {
                float fcrDeviation = Mathf.DeltaAngle(my.rotation.eulerAngles.y, ScanFC.Hit.rigidbody.rotation.eulerAngles.y);
                
                //IF SIMILAR DRIVING ANGLE, HIT HAS SENSE, ELSE AVOID EVALUATION
                if (fcrDeviation < 15 && fcrDeviation > -15) fHitDistMatrix[2] = ScanFC.Hit.distance;
                else fHitDistMatrix[2] = ScanFC.Hit.distance * 2;

                //STORE CURRENT FRONT MAN
                if (ScanFC.Hit.rigidbody.GetComponent<NpcDefault>()) frontMan = ScanFC.Hit.rigidbody.GetComponent<NpcDefault>();
                // Non-null only when the body that was hit carries CarBehavior.
                playerInFront = ScanFC.Hit.rigidbody.GetComponent<CarBehavior>();
                if (!playerInFront) playerInFront = null;

                //DELAY FEATURE
                if (frontMan) { frontManWaitForLight = frontMan.iWaitForLight; }
            }
            else if (ScanFC.Hit.collider.tag == "Stopper" && ScanFC.Hit.collider.transform.parent.GetComponent<TrafficLight>().stop)
            {
                // A stopper counts only while its parent TrafficLight reports stop and its yaw
                // lies within ±15° of the car's. Otherwise the ray reads as clear at
                // frontHitLength.
                float fcrDeviation = Mathf.DeltaAngle(ScanFC.Hit.collider.transform.rotation.eulerAngles.y, my.transform.rotation.eulerAngles.y);

                //IF SIMILAR DRIVING ANGLE, HIT HAS SENSE, ELSE AVOID EVALUATION
                if (fcrDeviation < 15 && fcrDeviation > -15)
                {
                    fHitDistMatrix[2] = ScanFC.Hit.distance;
                    iWaitForLight = true;
                }
                else fHitDistMatrix[2] = frontHitLength;
            }
            else fHitDistMatrix[2] = ScanFC.Hit.distance * 2;
        }
        else fHitDistMatrix[2] = frontHitLength;

        //FETCH THE NEAREST HIT BY EVALUATING THE MATRIX OF THE 3 RAYS
        frontHitDistance = Mathf.Clamp(Mathf.Min(fHitDistMatrix), 0.01f, frontHitLength);
    }

    /// <summary>
    /// The car is released ahead of the player beyond 250 m, or behind beyond 50 m (when the player
    /// is over 50 km/h) or 100 m. It is also released below y = -25, after more than 3 s with a
    /// quaternion x or z component beyond ±0.2, or on external request. externalRemoveSmooth feeds
    /// the same timer, so smooth removal takes over 3 s.
    /// </summary>
    bool invalid()
    {
        //PLAYER DISTANCE CALCULATION
        prDist = Vector3.Distance(my.position, gp.pTrans.position);
        // Dots the unit direction from the player to this car with the player's forward.
        prDir = Vector3.Dot((my.position - gp.pTrans.position).normalized, gp.pTrans.forward) > 0;
        
        //BEHIND BASED ON KMH
        behindRemoveDist = gp.pKmh > 50 ? 50 : 100;

        //UPDATE TIME IF OVERTURNED
        if (my.rotation.x > .2f || my.rotation.x < -.2f || my.rotation.z > .2f || my.rotation.z < -.2f || externalRemoveSmooth) overturnTime += Time.deltaTime;
        else overturnTime = 0;

        //OVERTURNED CALCULATION
        overturned = overturnTime > 3;

        //CHECKPOINT FOR RELEASE
        return (prDir && prDist > 250) || (!prDir && prDist > behindRemoveDist) || transform.position.y < -25 || overturned || externalRemoveImmediate;
    }
    
    #region AdditionalComputingRegardingWaypoints

    /// <summary>
    /// True when source lies ahead of dest's forward plane. If the two positions coincide, the
    /// normalized zero vector gives a dot of 0 and the result is false.
    /// </summary>
    bool isInFront(Vector3 source, Transform dest)
    {
        return Vector3.Dot((source - dest.position).normalized, dest.forward) > 0;
    }

    #endregion

    /// <summary>
    /// Once per second it casts 5 m down from 0.5 m above the pivot. The first miss ends the loop
    /// and sets externalRemoveImmediate, which invalid acts on in the next AI frame.
    /// </summary>
    IEnumerator checkOnGround()
    {
        while (groundOk)
        {
            groundOk = Physics.Raycast(transform.position + (Vector3.up * .5f), Vector3.down, 5);
            yield return new WaitForSeconds(1);
        }
        if (ShowDebug)
        {
            // Leaves an empty marker object, named with the removal position, at that spot.
            GameObject debugger = new GameObject(my.name + " [checkOnGround]: Removed at " + my.position + ".");
            debugger.transform.position = my.position;
        }
        externalRemoveImmediate = true;
    }

    /// <summary>
    /// Each step narrows the previous list. An empty result sets shouldFallback, records the reason
    /// in debugWpInfo and returns null. A lone waypoint is returned unfiltered and leaves
    /// shouldFallback unchanged.
    /// </summary>
    NpcWaypoint searchWaypoint(List<NpcWaypoint> availablePoints)
    {
        debugWpInfo = string.Empty;

        if (availablePoints.Count > 0)
        {
            if (availablePoints.Count == 1) { debugWpInfo = "<Single found>"; return availablePoints[0]; }

            //STEP 1: FILTER BY ORIENTATION
            bool vertical = getDirection();

            List <NpcWaypoint> similar = wpFilterOrientation(availablePoints, vertical);
            if (similar.Count > 0)
            {
                //STEP 2: FILTER BY ANGLE FORWARD
                List <NpcWaypoint> anglematch = wpFilterFwdAngle(similar);
                if (anglematch.Count > 0)
                {
                    //STEP 3: FILTER BY FORWARD
                    List <NpcWaypoint> forwards = wpFilterInFront(anglematch);
                    if (forwards.Count > 0)
                    {
                        //STEP 4: FILTER BY SIDEWAYS
                        List <NpcWaypoint> sideways = wpFilterSideways(forwards, vertical);
                        if (sideways.Count > 0)
                        {
                            //STEP 5: SPREAD
                            shouldFallback = false;
                            if (sideways.Count == 1) return sideways[0];
                            else return wpSelectRandom(sideways);
                        }
                        else { debugWpInfo = "<No sideway match>"; shouldFallback = true; return null; }
                    }
                    else { debugWpInfo = "<No in front>"; shouldFallback = true; return null; }
                }
                else { debugWpInfo = "<No matching fwd>"; shouldFallback = true; return null; }
            }
            else { debugWpInfo = "<No similar found>"; shouldFallback = true; return null; }
        }
        else { debugWpInfo = "<Nothing found>"; shouldFallback = true; return null; }
    }

    /// <summary>
    /// Compares the absolute y component of the rotation quaternion against two thresholds. True
    /// means "vertical", which both matches waypoints' Vertical flag and chooses x as the sideways
    /// axis.
    /// </summary>
    bool getDirection()
    {
        float angle = my.rotation.y;
        if (angle < 0) angle *= -1;

        return (angle <= 0.3826835f || angle >= 0.9238796f);
    }

    List<NpcWaypoint> wpFilterOrientation(List<NpcWaypoint> waypoints, bool vertical)
    {
        List<NpcWaypoint> llResults = new List<NpcWaypoint>();
        foreach (NpcWaypoint point in waypoints) { if (point.Vertical == vertical) llResults.Add(point); } return llResults;
    }

    List<NpcWaypoint> wpFilterFwdAngle(List<NpcWaypoint> waypoints)
    {
        List<NpcWaypoint> llResults = new List<NpcWaypoint>();
        // Keeps waypoints whose forward is within 80° of the car's.
        foreach (NpcWaypoint point in waypoints) { if (Vector3.Angle(point.transform.forward, my.forward) < 80) llResults.Add(point); } return llResults;
    }

    List<NpcWaypoint> wpFilterInFront(List<NpcWaypoint> waypoints)
    {
        List<NpcWaypoint> llResults = new List<NpcWaypoint>();
        foreach (NpcWaypoint point in waypoints) { if (isInFront(point.transform.position, my)) llResults.Add(point); } return llResults;
    }

    /// <summary>
    /// The sideways axis is x when vertical and z otherwise. A point must lie within ±2 m on it and
    /// within ±6 m in height, ends included. With the car at x 10, a point at 11.5 passes and one
    /// at 12.5 fails.
    /// </summary>
    List<NpcWaypoint> wpFilterSideways(List<NpcWaypoint> waypoints, bool vertical)
    {
        List<NpcWaypoint> llResults = new List<NpcWaypoint>();
        foreach (NpcWaypoint point in waypoints)
        {
            float origin = vertical ? my.position.x : my.position.z;
            float target = vertical ? point.transform.position.x : point.transform.position.z;
            Range singleTolerance = new Range { Min = origin - 2, Max = origin + 2 };

            float originY = my.position.y;
            float targetY = point.transform.position.y;
            Range yTolerance = new Range { Min = originY - 6, Max = originY + 6};

            if (singleTolerance.InsideIncl(target) && yTolerance.InsideIncl(targetY)) llResults.Add(point);
        }

        //DEBUG ONLY
        debugWpLastListDetail = string.Empty;
        foreach (NpcWaypoint point in llResults) debugWpLastListDetail += "<" + point.name + ">";

        return llResults;
    }

    NpcWaypoint wpSelectRandom(List<NpcWaypoint> waypoints)
    {
        // The upper bound is exclusive, so every index is valid.
        int randomIndex = UnityEngine.Random.Range(0, waypoints.Count);
        NpcWaypoint slot = waypoints[randomIndex];

        if (slot.LastChainLink || slot.NextChainLink)
        {
            return wpSelectFromChain(slot);
        }
        else return slot;
    }

    /// <summary>
    /// Walks back to the head of the chain and collects every point except the final one. It
    /// returns the first collected point that lies in front, or else the picked point. For a chain
    /// A→B→C with the car between A and B, it returns B.
    /// </summary>
    NpcWaypoint wpSelectFromChain(NpcWaypoint point)
    {
        List<NpcWaypoint> chain = new List<NpcWaypoint>();
        NpcWaypoint tmpPoint = point;

        while (tmpPoint.LastChainLink) tmpPoint = tmpPoint.LastChainLink;
        while (tmpPoint.NextChainLink) //LAST DOESN'T CARRY PROPERTIES SO IS DISCARDED
        {
            chain.Add(tmpPoint);
            tmpPoint = tmpPoint.NextChainLink;
        }

        foreach (NpcWaypoint candidate in chain)
        {
            if (isInFront(candidate.transform.position, my)) return candidate;
        }

        return point;
    }
    
    /// <summary>
    /// While no target exists it switches on hazard lights, tries to pick a spawn point and returns
    /// the car's own position. Once a target exists, it aims 10 m along the target's forward from a
    /// point taking the target's x (vertical) or z and the car's other coordinates. It also lifts a
    /// non-positive allowedSpeed to 40.
    /// </summary>
    Vector3 FallbackVector()
    {
        if (!fallbackTarget)
        {
            List<Transform> garagePoints = new List<Transform>();
            // Without a tile the list stays empty and the target stays null, so the search repeats
            // on each call.
            if (myTile) garagePoints = myTile.AllSpawnPoints;
            myFx.BlinkMode = NpcFx.BlinkModes.Hazard;

            fallbackTarget = garagePoints.Count > 0 ? fallbackFiltering(garagePoints) : null;
            debugFallbackWp = "<>";

            return my.position;
        }
        else
        {
            myFx.BlinkMode = NpcFx.BlinkModes.None;
            if (allowedSpeed <= 0) allowedSpeed = 40;
            debugFallbackWp = "<" + fallbackTarget.name + ">";

            return getDirection()
                ? new Vector3(fallbackTarget.position.x, my.position.y, my.position.z) + (fallbackTarget.forward * 10)
                : new Vector3(my.position.x, my.position.y, fallbackTarget.position.z) + (fallbackTarget.forward * 10);
        }
    }

    Transform fallbackFiltering(List<Transform> points)
    {
        List<Transform> filtered = new List<Transform>();

        // First keeps spawn points facing within 89° of the car. If none qualify, it measures all
        // of them. The distances go to gSys.IndexOfSmallestValue, and the point at that index is
        // returned.
        foreach (Transform point in points) { if (Vector3.Angle(my.forward, point.forward) < 89) { filtered.Add(point); } }
        if (filtered.Count > 0)
        {
            float[] distanceMatrix = new float[filtered.Count];
            for (int i = 0, q = filtered.Count; i < q; i++) distanceMatrix[i] = Vector3.Distance(filtered[i].position, my.position);

            int winnerIndex = gSys.IndexOfSmallestValue(distanceMatrix);
            return filtered[winnerIndex];
        }
        else
        {
            float[] distanceMatrix = new float[points.Count];
            for (int i = 0, q = points.Count; i < q; i++) distanceMatrix[i] = Vector3.Distance(points[i].position, my.position);

            int winnerIndex = gSys.IndexOfSmallestValue(distanceMatrix);
            return points[winnerIndex];
        }
    }

    /// <summary>
    /// Gas rises 3 per second while Up is held and falls 5 per second otherwise, so full gas takes
    /// about 0.33 s. Brake rises 1 per second and releases at 5 per second.
    /// </summary>
    void manualInput()
    {
        if (Input.GetKey(KeyCode.UpArrow)) myEngine.Gas += Time.deltaTime * 3;
        else myEngine.Gas -= Time.deltaTime * 5;
        myEngine.Gas = Mathf.Clamp01(myEngine.Gas);
        
        if (Input.GetKey(KeyCode.DownArrow) && myEngine.Brake < 1) myEngine.Brake += Time.deltaTime * 1;
        else if(myEngine.Brake > 0) myEngine.Brake -= Time.deltaTime * 5;
        myEngine.Brake = Mathf.Clamp01(myEngine.Brake);

        myEngine.Steer = Input.GetAxis("Horizontal");
    }

}
