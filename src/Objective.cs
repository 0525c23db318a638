/*
 * Drives one mission objective each frame: after unfreezing it checks a goal chosen by Type
 * (parking, collecting through trigger zones, reaching a speed, or gathering points), then a side
 * rule chosen by Condition (brake use, chain timers, speed limits, lane, damage). It publishes
 * progress as text and a gauge value in its public fields. Start looks up the mission and gameplay
 * handlers and calls initialize, which scales the targets to the current car, adds scoring
 * components to the supervisor and builds the zone markers. Nothing runs until Unfreeze is called;
 * its prepare coroutine waits for Initialized, starts the condition timers and clears Freezed.
 * Success sets isDone and failure sets hasFailed, and either one sets Freezed, which stops all
 * further checks.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Objective : MonoBehaviour {

    #region Vars
    /// <summary>
    /// Selects which objective method Update calls each frame and, in initialize, which scoring
    /// components are added and how the targets are scaled.
    /// </summary>
    public ObjectiveTypes
        Type;
    /// <summary>
    /// Selects the side rule Update checks after the objective; Awake picks its hint text from it,
    /// and initialize may scale a limit or set the timer factor from it.
    /// </summary>
    public ConditionTypes
        Condition;
    /// <summary>
    /// When IgnoreVisuals is set, initialize builds no markers, so the icon and border lists get no
    /// entries from here; Initialized turns true only at the end of initialize and releases
    /// prepare's wait.
    /// </summary>
    public bool
        IgnoreVisuals,
        Initialized;
    /// <summary>
    /// Starts true so Update does nothing until prepare has run after initialize.
    /// </summary>
    [HideInInspector]
    public bool
        Freezed = true;
    /// <summary>
    /// Trigger zones in visit order; index points into this array, and for chain objectives the
    /// element at length is the final goal. ParkingOnce, CollectOnce and Accelerate only use
    /// element 0.
    /// </summary>
    public PlayerTriggerCheck[]
        Zones;
    public string
        DescriptionEN,
            DescriptionDE;

    private GamePlayHandler gp;
    private MissionHandler mh;
    /// <summary>
    /// Outcome flags: isDone on success, hasFailed on any failure. The two conRequire flags are set
    /// only in Awake from the condition, and None leaves conRequireXlField at its default false.
    /// </summary>
    [HideInInspector]
    public bool
        isDone,
        hasFailed,
        conRequireColor,
        conRequireXlField;
    /// <summary>
    /// Gauge for the condition, mostly 0 to 1 and rising toward failure; BrakeForce scales it up to
    /// 1.5, and LifePerfect sets it to 1 on failure.
    /// </summary>
    [HideInInspector]
    public float conditionValue;
    /// <summary>
    /// conditionText is the localized hint from Awake, conditionMsg the live condition readout, and
    /// objectiveValue the live progress text that becomes DONE on success.
    /// </summary>
    [HideInInspector]
    public string
        conditionText,
        conditionMsg = string.Empty,
        objectiveValue;

    /// <summary>
    /// ZeroFirst stays true until the first chain step, so the first ChainTime leg uses
    /// ChainInitTime; the two UpToDate flags mark that a start time was taken for the parking and
    /// condition timers; subStepDone carries a chain step from the objective to the condition
    /// within the same frame.
    /// </summary>
    private bool
        ZeroFirst = true,
        timeOffsetUpToDate,
        cTimeOffsetUpToDate,
        subStepDone,
        unfreezing;
    /// <summary>
    /// Overwritten in initialize: true only for a chain-time condition on a points objective, where
    /// the zones serve as looping timer checkpoints instead of objective steps.
    /// </summary>
    public bool
        separateZones;
    /// <summary>
    /// Zone currently targeted; also used as the position in the icon and border lists, and bumped
    /// once when the non-zone objectives finish.
    /// </summary>
    [HideInInspector]
    public int
        index;
    /// <summary>
    /// length is the last valid zone index (Zones.Length - 1), so progress shows index out of
    /// length + 1; validPoints is the counted total for the opposite and overtake objectives.
    /// </summary>
    private int
        length,
        validPoints;
    /// <summary>
    /// timeOffset and duration time the parking stop; cTimeOffset is the condition timer's start
    /// and cTimeCache its current value (elapsed seconds for the limit checks, seconds left for
    /// chain timers); cTimeAdd is the cumulative ChainTimeAdd budget; timerFactor is the car's time
    /// rating applied to the chain budgets.
    /// </summary>
    private float
        timeOffset,
        timeCache,
        duration,
        cTimeOffset,
        cTimeCache,
        cTimeAdd,
        timerFactor;
    private PointsCalculation pc;
    private MultiplierFromOpposite op;
    /// <summary>
    /// Set only for PointsOvertake; its queued points are drained every frame.
    /// </summary>
    private OnceBonusOvertake overtakeBonus;
    /// <summary>
    /// Markers built by LoadVisuals in zone order; a list position matches a zone index only while
    /// every earlier zone added an entry.
    /// </summary>
    public List<GameObject>
        borders,
        icons;
    #endregion

    #region Inspector Vars
    /// <summary>
    /// Fraction of the car's KmhLimit until initialize replaces it with km/h for Accelerate; with a
    /// limit of 180, 0.5 becomes 90.
    /// </summary>
    public float TargetSpeed = 0.5f;
    /// <summary>
    /// Base goal, raised in initialize by the car's RatingPoints: 5000 with a rating of 0.2 becomes
    /// floor(5000 + 1000) = 6000.
    /// </summary>
    public int TargetPoints = 5000;
    /// <summary>
    /// Seconds the car must stay under 1 km/h inside the target zone.
    /// </summary>
    public float ParkingTime = 3.0f;
    /// <summary>
    /// Seconds, before timerFactor scaling, for the first ChainTime leg, or the starting budget for
    /// ChainTimeAdd.
    /// </summary>
    public float ChainInitTime = 30.0f;
    /// <summary>
    /// Replaced in initialize by ceil(KmhLimit × fraction); with a limit of 150, 0.4 gives a 60
    /// km/h minimum.
    /// </summary>
    public float FasterAsSpeed = 0.4f; // 40%
    /// <summary>
    /// Used as km/h directly, with no car scaling.
    /// </summary>
    public float SlowerAsKmh = 60.0f;
    #endregion

    #region Types
    public enum ObjectiveTypes {
        ParkingOnce,            // Parking at one place, stay alive
        ParkingChain,           // Parking at various places, stay alive
        CollectOnce,            // Collect a specific (sized) object, stay alive
        CollectChain,           // Collect multiple (sized) objects, stay alive
        Accelerate,             // Have to reach a specific speed at one Point, stay alive
        PointsDefault,          // Collect X-Points without time limit, stay alive
        PointsOpposite,         // Collect X-Points without time limit, stay alive
        PointsOvertake,         // Collect X-Points without time limit, stay alive
    };

    public enum ConditionTypes {
        None,                   // No special care required, show nothing
        BrakeForce,             // Show brake indicator
        ChainTime,              // Has to pass the next one within a time limit, must be reseted when fail
        ChainTimeAdd,           // Has to pass the next one within a time limit, adds additional time
        FasterAs,               // Have to go not under a specific speed
        SlowerAs,               // Have to go not over a specific speed
        NotOpposite,            // Not allowed to touch the opposite lane
        LifePerfect             // Not allowed to take any damage
    };
    #endregion

    #region Main
    /// <summary>
    /// Picks the localized hint and the two conRequire flags for Condition; any SysLang value other
    /// than German gets the English text.
    /// </summary>
    private void Awake () {
        string
            textEN = string.Empty,
            textDE = string.Empty;
        switch (Condition) {
            case ConditionTypes.None:
                textEN = string.Empty;
                textDE = string.Empty;
                conRequireColor = false;
                break;
            case ConditionTypes.BrakeForce:
                textEN = "Use the brakes carefully.";
                textDE = "Bremse nicht zu stark ab.";
                conRequireColor = true;
                conRequireXlField = false;
                break;
            case ConditionTypes.ChainTime:
                textEN = "Reach the next checkpoint\nbefore the time expires.";
                textDE = "Erreiche den nächsten Check-\npunkt innerhalb der Zeit.";
                conRequireColor = true;
                conRequireXlField = true;
                break;
            case ConditionTypes.ChainTimeAdd:
                textEN = "Reach the next checkpoint\nbefore the time expires.";
                textDE = "Erreiche den nächsten Check-\npunkt innerhalb der Zeit.";
                conRequireColor = true;
                conRequireXlField = true;
                break;
            case ConditionTypes.FasterAs:
                textEN = "Do not drive slower than\n the limit below.";
                textDE = "Fahre nicht langsamer\nals unten angezeigt.";
                conRequireColor = true;
                conRequireXlField = true;
                break;
            case ConditionTypes.SlowerAs:
                textEN = "Stay within the below\n speed limit.";
                textDE = "Überschreite nicht das vor-\ngegebene Tempolimit.";
                conRequireColor = true;
                conRequireXlField = true;
                break;
            case ConditionTypes.NotOpposite:
                textEN = "Do not touch the\nopposite lane.";
                textDE = "Fahre nicht auf die\nGegenspur.";
                conRequireColor = true;
                conRequireXlField = false;
                break;
            case ConditionTypes.LifePerfect:
                textEN = "Do not take any\ndamage.";
                textDE = "Vermeide jeglichen\nSchaden.";
                conRequireColor = true;
                conRequireXlField = false;
                break;
        }
        conditionText = gSys.Info.SysLang == "German" ? textDE : textEN;
    }
    /// <summary>
    /// Both handlers are found by object name, so the scene needs objects named Mission and
    /// Supervisor carrying these components.
    /// </summary>
    private void Start () {
        // Get Handlers
        mh = GameObject.Find("Mission").GetComponent<MissionHandler>();
        gp = GameObject.Find("Supervisor").GetComponent<GamePlayHandler>();
        initialize();
    }
    /// <summary>
    /// The unfreezing flag keeps a second call from starting a second prepare coroutine.
    /// </summary>
    public void Unfreeze () {
        if (!unfreezing)
            StartCoroutine(prepare());
    }
    /// <summary>
    /// Runs once per object: waits for initialize, sets up the starting state for the condition,
    /// and clears Freezed last so Update never sees a partly prepared state.
    /// </summary>
    private IEnumerator prepare () {
        unfreezing = true;
        // wait for initializations
        while (!Initialized)
            yield return new WaitForEndOfFrame();

        #region On condition 'ChainTimeAdd'
        // Wait & add 'some' time before the 'main' timer starts
        if (Condition == ConditionTypes.ChainTimeAdd) {
            // Seeds the cumulative budget: ChainInitTime 30 with a time rating of 1.2 gives 36
            // seconds before the first checkpoint adds more.
            cTimeAdd += ChainInitTime * timerFactor;
            //Provide the initial checkpoint
            if (separateZones) {
                // Only the first checkpoint stays visible, because the separated ChainTimeAdd rule
                // shows just the current target.
                HideAllVisuals();
                UnhideVisual(0);
            }
        }
        #endregion
        // Stamps the start time for the chain timers; ChainTimeAdd never restamps it, so its time
        // left is measured from this moment.
        if (!cTimeOffsetUpToDate) {
            cTimeOffset = getTimeOffset();
            cTimeOffsetUpToDate = true;
        }
        #region Condition setup
        // Seems that force-brake-slider is not having any effect after some changes,
        // so seperate and triggered once.        
        if (Condition == ConditionTypes.BrakeForce)
            gp.pGet.forceBrakeSlider(true);
        else
            gp.pGet.forceBrakeSlider(false);
        #endregion
        #region 'ResetAll'
        // Clears damage so LifePerfect judges only what happens after the start; pc exists only
        // for the two points types that add it.
        gp.objDamage = 0; // Reset on mission start
        if (pc)
            pc.pointsTotal = 0f; // Could figured out just during runtime        
        #endregion
        Freezed = false;
    }
    /// <summary>
    /// Runs the objective for Type first and the condition second, so a step the objective takes
    /// (subStepDone, an index change) is seen by the condition in the same frame.
    /// </summary>
    private void Update () {
        if (!Freezed) {
            #region Types
            switch (Type) {
                case ObjectiveTypes.ParkingOnce:
                    objectiveParkingOnce();
                    break;
                case ObjectiveTypes.ParkingChain:
                    objectiveParkingChain();
                    break;
                case ObjectiveTypes.CollectOnce:
                    objectiveCollectOnce();
                    break;
                case ObjectiveTypes.CollectChain:
                    objectiveCollectChain();
                    break;
                case ObjectiveTypes.Accelerate:
                    objectiveAccelerate();
                    break;
                case ObjectiveTypes.PointsDefault:
                    objectivePointsDefault();
                    break;
                case ObjectiveTypes.PointsOpposite:
                    objectivePointsOpposite();
                    break;
                case ObjectiveTypes.PointsOvertake:
                    objectivePointsOvertake();
                    break;
            }
            #endregion
            #region Conditions
            //Info: Trigger Checkpoint before! changing 'index'
            // An objective that finished this frame has its verdict; the condition no longer runs.
            if (!Freezed)
            switch (Condition) {
                case ConditionTypes.BrakeForce:
                    conditionBrakeForce();
                    break;
                // Chain objectives drive this timer through subStepDone; with separateZones the
                // condition watches the zones itself.
                case ConditionTypes.ChainTime:
                    if (!separateZones)
                        conditionChainTime();
                    else
                        conditionChainTimeSeperated();
                    break;
                case ConditionTypes.ChainTimeAdd:
                    if (!separateZones)
                        conditionChainTimeAdd();
                    else
                        conditionChainTimeAddSeperated();
                    break;
                case ConditionTypes.FasterAs:
                    conditionFasterAs();
                    break;
                case ConditionTypes.SlowerAs:
                    conditionSlowerAs();
                    break;
                case ConditionTypes.NotOpposite:
                    conditionNotOpposite();
                    break;
                case ConditionTypes.LifePerfect:
                    conditionLifePerfect();
                    break;
            }
            #endregion
        }
    }

    #region General
    /// <summary>
    /// Seconds since the game started, as Time.time; every timer here stores such a stamp and
    /// subtracts it from the current time.
    /// </summary>
    private float getTimeOffset () {
        return Time.time;
    }
    #endregion

    #region Objectives
    /// <summary>
    /// Counts how long the car has stood under 1 km/h in zone 0; leaving or moving resets the
    /// count. With ParkingTime 3, stopping at t=10 finishes at t=13.
    /// </summary>
    private void objectiveParkingOnce () {
        if (Zones[0].Inside && gp.pKmh < 1f) {
            // The first frame only stamps the start, so duration still holds the 0 set by the
            // reset branch.
            if (!timeOffsetUpToDate) {
                timeOffset = getTimeOffset();
                timeOffsetUpToDate = true;
            } else {
                duration = Time.time - timeOffset;
            }
            objectiveValue = "Park for: " + (ParkingTime - duration).ToString("N1") + "sec";
        } else {
            timeOffsetUpToDate = false;
            duration = 0;
            // Idle text shows progress, e.g. 0/1 for a single zone.
            objectiveValue = index + "/" + (length + 1);
        }
        // ClearVisuals runs before any index change because it removes the markers at the current
        // index.
        if (duration >= ParkingTime) {
            ClearVisuals();
            shootHint(0);
            mh.playOnce(0);
            Freezed = isDone = true;
            objectiveValue = "DONE";
        }
    }
    /// <summary>
    /// Applies the same stop rule to Zones[index]; each finished stop either advances to the next
    /// zone or, at the last index, completes the objective. With three zones length is 2, so the
    /// text reads 0/3 up to 2/3.
    /// </summary>
    private void objectiveParkingChain () {
        if (Zones[index].Inside && gp.pKmh < 1f) {
            if (!timeOffsetUpToDate) {
                timeOffset = getTimeOffset();
                timeOffsetUpToDate = true;
            } else {
                duration = Time.time - timeOffset;
            }
            objectiveValue = "Park for: " + (ParkingTime - duration).ToString("N1") + "sec";
        } else {
            timeOffsetUpToDate = false;
            duration = 0;
            objectiveValue = index + "/" + (length + 1);
        }
        if (duration >= ParkingTime) {
            // Advancing sets subStepDone so a ChainTime or ChainTimeAdd condition restarts or
            // extends its timer this frame, and only the new target's markers stay visible.
            if (index < length) {
                shootHint(index);
                mh.playOnce(1);
                index++;
                subStepDone = true;
                HideAllVisuals();
                UnhideVisual(index);
            } else {
                ClearVisuals();
                shootHint(index);
                mh.playOnce(0);
                Freezed = isDone = true;
                objectiveValue = "DONE";
            }
        }
    }
    /// <summary>
    /// Finishes the moment the car is inside zone 0, with no speed or time requirement.
    /// </summary>
    private void objectiveCollectOnce () {
        objectiveValue = index + "/" + (length + 1);
        if (Zones[0].Inside) {
            ClearVisuals();
            shootHint(0);
            mh.playOnce(0);
            Freezed = isDone = true;
            objectiveValue = "DONE";
        }
    }
    /// <summary>
    /// Steps through the zones in order by touching each; only Zones[index] is checked, so touching
    /// a later zone early does nothing.
    /// </summary>
    private void objectiveCollectChain () {
        objectiveValue = index + "/" + (length + 1);
        if (Zones[index].Inside) {
            if (index < length) {
                shootHint(index);
                mh.playOnce(1);
                index++;
                HideAllVisuals();
                UnhideVisual(index);
                subStepDone = true;
            } else {
                ClearVisuals();
                shootHint(index);
                mh.playOnce(0);
                Freezed = isDone = true;
                objectiveValue = "DONE";
            }
        }
    }
    /// <summary>
    /// TargetSpeed is already in km/h here. Entering zone 0 decides the result: at or above the
    /// target it succeeds, below it fails at once.
    /// </summary>
    private void objectiveAccelerate () {
        float
            current = gp.pKmh,
            target = TargetSpeed;
        bool
            targetReached = (current >= target);
        if (targetReached) {
            objectiveValue = (gSys.Info.SysLang == "German" ? "Erreiche die Zielzone." : "Drive thru the checkpoint.");
        } else {
            objectiveValue = Mathf.RoundToInt(current) + " / " + target + " kmh";
        }
        if (Zones[0].Inside) {
            if (targetReached) {
                ClearVisuals();
                shootHint(0);
                mh.playOnce(0);
                index++;
                Freezed = isDone = true;
                objectiveValue = "DONE";
            } else {
                ClearVisuals();
                index++;
                Freezed = hasFailed = true;
                objectiveValue = (gSys.Info.SysLang == "German" ? "FEHLGESCHLAGEN" : "FAILED");
            }
        }
    }
    /// <summary>
    /// Reads the running total from the added PointsCalculation and clamps the shown value to the
    /// goal. N0 groups thousands with the culture's separator and any comma becomes a period, so
    /// 12345 can show as 12.345.
    /// </summary>
    private void objectivePointsDefault () {
        int
            points = pc.finalPoints;
        objectiveValue = Mathf.Clamp(points, 0, TargetPoints).ToString("N0").Replace(",", ".") + " / " + TargetPoints.ToString("N0").Replace(",", ".");
        if (points >= TargetPoints) {
            ClearVisuals();
            mh.playOnce(0);
            index++;
            Freezed = isDone = true;
            objectiveValue = "DONE";
        }
    }
    /// <summary>
    /// Moves the points earned this frame into validPoints only while the opposite multiplier is
    /// above zero; otherwise they are dropped, since pointsTotal is zeroed every frame either way.
    /// Flooring drops fractions each frame, so 2.7 points count as 2.
    /// </summary>
    private void objectivePointsOpposite () {
        if (op.FinalMultiplier > 0)
            validPoints += Mathf.FloorToInt(pc.pointsTotal);
        pc.pointsTotal = 0;
        objectiveValue = Mathf.Clamp(validPoints, 0, TargetPoints).ToString("N0").Replace(",", ".") + " / " + TargetPoints.ToString("N0").Replace(",", ".");
        if (validPoints >= TargetPoints) {
            ClearVisuals();
            mh.playOnce(0);
            index++;
            Freezed = isDone = true;
            objectiveValue = "DONE";
        }
    }
    /// <summary>
    /// Drains the overtake bonus queue into validPoints each frame, zeroing it so no bonus counts
    /// twice.
    /// </summary>
    private void objectivePointsOvertake () {
        int
            queuedPoints = overtakeBonus.QueuedPoints;
        if (queuedPoints > 0) {
            validPoints += queuedPoints;
            overtakeBonus.QueuedPoints = 0;
        }
        objectiveValue = Mathf.Clamp(validPoints, 0, TargetPoints).ToString("N0").Replace(",", ".") + " / " + TargetPoints.ToString("N0").Replace(",", ".");
        if (validPoints >= TargetPoints) {
            ClearVisuals();
            mh.playOnce(0);
            index++;
            Freezed = isDone = true;
            objectiveValue = "DONE";
        }
    }
    #endregion

    #region Conditions
    /// <summary>
    /// Times continuous hard braking (converted force above 0.4 while faster than 5 km/h); letting
    /// off resets the time. It fails when braking time plus current force exceeds 2, e.g. force 0.8
    /// held for 1.3 s gives 2.1.
    /// </summary>
    private void conditionBrakeForce () {
        float brakeSum = 0;
        if (gp.pGet.brakeForceConverted > 0.4f && gp.pKmh > 5) {
            #region If some brakeforce is applied
            if (!cTimeOffsetUpToDate) {
                cTimeOffset = getTimeOffset();
                cTimeOffsetUpToDate = true;
            } else {
                cTimeCache = Time.time - cTimeOffset;
            }
            #endregion
        } else {
            cTimeOffsetUpToDate = false;
            cTimeCache = 0;
        }
        #region Visual update
        // The gauge reaches its cap of 1.5 after one second of steady braking.
        conditionValue = Mathf.Clamp01(cTimeCache / 1f) * 1.5f; // Braking steady time
        #endregion
        brakeSum = cTimeCache + gp.pGet.brakeForceConverted;
        if (brakeSum > 2f) {
            // Releases the brake slider that prepare forced on for this condition before freezing.
            gp.pGet.forceBrakeSlider(false);
            Freezed = hasFailed = true;
        }
    }
    /// <summary>
    /// Counts down per leg: the first leg gets ChainInitTime, each later leg the TimeToPass of the
    /// zone now targeted, both scaled by timerFactor. subStepDone from the objective restarts the
    /// clock.
    /// </summary>
    private void conditionChainTime () {
        if (subStepDone) {
            subStepDone = cTimeOffsetUpToDate = ZeroFirst = false;
        }
        if (!cTimeOffsetUpToDate) {
            cTimeOffset = getTimeOffset();
            cTimeOffsetUpToDate = true;
        }
        cTimeCache = (ZeroFirst ? ChainInitTime * timerFactor : Zones[index].TimeToPass * timerFactor) - (Time.time - cTimeOffset); // How much time we have left?
        #region Visual update
        // The gauge stays 0 while more than half of TimeToPass remains and rises to 1 at zero:
        // with TimeToPass 10, 5 s left gives 0 and 2.5 s left gives 0.5. It uses the unscaled
        // TimeToPass.
        conditionValue = Mathf.Clamp01((1f - cTimeCache / Zones[index].TimeToPass - 0.5f) * 2f);
        conditionMsg = cTimeCache.ToString("N1") + " s";
        #endregion
        if (cTimeCache <= 0f) {
            Freezed = hasFailed = true;
        }
    }
    /// <summary>
    /// Used with points objectives: the condition itself watches Zones[index], restarts the clock
    /// on each touch and wraps to zone 0 after the last, so the checkpoints loop until the
    /// objective ends.
    /// </summary>
    private void conditionChainTimeSeperated () {
        if (Zones[index].Inside) {
            if (index < length) {
                // Next timer/checkpoint
                cTimeOffsetUpToDate = ZeroFirst = false;                
                shootHint(index);
                index++;
            } else {
                // Last timer done
                cTimeOffsetUpToDate = ZeroFirst = false;
                shootHint(index);
                index = 0;
            }
        }
        if (!cTimeOffsetUpToDate) {
            cTimeOffset = getTimeOffset();
            cTimeOffsetUpToDate = true;
        }
        cTimeCache = (ZeroFirst ? ChainInitTime * timerFactor : Zones[index].TimeToPass * timerFactor) - (Time.time - cTimeOffset); // How much time we have left?
        #region Visual update
        conditionValue = Mathf.Clamp01((1f - cTimeCache / Zones[index].TimeToPass - 0.5f) * 2f);
        conditionMsg = cTimeCache.ToString("N1") + " s";
        #endregion
        if (cTimeCache <= 0f) {
            Freezed = hasFailed = true;
        }
    }
    /// <summary>
    /// Keeps one clock from prepare's stamp; each chain step adds the new target's TimeToPass ×
    /// timerFactor to the budget. With 36 s seeded and a step 20 s in toward a zone with TimeToPass
    /// 15 and factor 1.2, the budget is 54 and 34 s remain.
    /// </summary>
    private void conditionChainTimeAdd () {
        if (subStepDone) {
            subStepDone = false;
            cTimeAdd += Zones[index].TimeToPass * timerFactor; // Time extension calculation when completed checkpoint and received more time
        }
        cTimeCache = cTimeAdd - (Time.time - cTimeOffset); // How much time we have left?
        #region Visual update
        conditionValue = Mathf.Clamp01((1f - cTimeCache / Zones[index].TimeToPass - 0.5f) * 2f);
        conditionMsg = cTimeCache.ToString("N1") + " s";
        #endregion
        if (cTimeCache <= 0f) {
            Freezed = hasFailed = true;
        }
    }
    /// <summary>
    /// On touching the target it adds time, then moves on: before the last zone it adds the reached
    /// zone's TimeToPass, after the last it wraps to 0 and adds zone 0's. Only the new target's
    /// markers are then shown.
    /// </summary>
    private void conditionChainTimeAddSeperated () {
        if (Zones[index].Inside) {
            if (index < length) {
                // Next timer/checkpoint
                cTimeAdd += Zones[index].TimeToPass * timerFactor;
                shootHint(index);
                index++;
            } else {
                // Last timer done
                shootHint(index);
                index = 0;
                cTimeAdd += Zones[index].TimeToPass * timerFactor;
            }
            HideAllVisuals();
            UnhideVisual(index);
        }
        cTimeCache = cTimeAdd - (Time.time - cTimeOffset); // How much time we have left?
        #region Visual update
        conditionValue = Mathf.Clamp01((1f - cTimeCache / Zones[index].TimeToPass - 0.5f) * 2f);
        conditionMsg = cTimeCache.ToString("N1") + " s";
        #endregion
        if (cTimeCache <= 0f) {
            Freezed = hasFailed = true;
        }
    }
    /// <summary>
    /// Times how long speed stays under the scaled minimum; the gauge fills over 3 s and the
    /// condition fails after more than 4 s in a row. Any frame at or above the minimum resets it.
    /// </summary>
    private void conditionFasterAs () {
        float
            speed = gp.pKmh,
            speedMin = FasterAsSpeed;
        if (speed < speedMin) {
            if (!cTimeOffsetUpToDate) {
                cTimeOffset = getTimeOffset();
                cTimeOffsetUpToDate = true;
            } else {
                cTimeCache = Time.time - cTimeOffset;
            }
        } else {
            cTimeOffsetUpToDate = false;
            cTimeCache = 0;
        }
        #region Visual update
        conditionValue = Mathf.Clamp01(cTimeCache / 3f);
        conditionMsg = (gSys.Info.SysLang == "German" ? "Min. Kmh: " : "Min. Speed: ") + speedMin + " kmh";
        #endregion
        if (cTimeCache > 4) {
            Freezed = hasFailed = true;
        }
    }
    /// <summary>
    /// Mirrors FasterAs for going above SlowerAsKmh: 3 s fills the gauge, and more than 4 s in a
    /// row fails.
    /// </summary>
    private void conditionSlowerAs () {
        float
            speed = gp.pKmh,
            speedMax = SlowerAsKmh;
        if (speed > speedMax) {
            if (!cTimeOffsetUpToDate) {
                cTimeOffset = getTimeOffset();
                cTimeOffsetUpToDate = true;
            } else {
                cTimeCache = Time.time - cTimeOffset;
            }
        } else {
            cTimeOffsetUpToDate = false;
            cTimeCache = 0;
        }
        #region Visual update
        conditionValue = Mathf.Clamp01(cTimeCache / 3f);
        conditionMsg = (gSys.Info.SysLang == "German" ? "Fahre unter: " : "Slower as: ") + speedMax + " kmh";
        #endregion
        if (cTimeCache > 4) {
            Freezed = hasFailed = true;
        }
    }
    /// <summary>
    /// Times continuous contact with an opposite-direction lane; the message turns to CAUTION past
    /// 0.3 of the gauge (0.45 s), and the condition fails after 1.5 s.
    /// </summary>
    private void conditionNotOpposite () {
        if (oppositeCheck()) {
            if (!cTimeOffsetUpToDate) {
                cTimeOffset = getTimeOffset();
                cTimeOffsetUpToDate = true;
            } else {
                cTimeCache = Time.time - cTimeOffset;
            }
        } else {
            cTimeOffsetUpToDate = false;
            cTimeCache = 0;
        }
        #region Visual update
        conditionValue = Mathf.Clamp01(cTimeCache / 1.5f);
        conditionMsg = conditionValue > 0.3f ? gSys.Info.SysLang == "German" ? "ACHTUNG" : "CAUTION" : "OK";
        #endregion
        if (cTimeCache > 1.5f) {
            Freezed = hasFailed = true;
        }
    }
    /// <summary>
    /// Casts 50 units straight up from 1 unit above the player and treats the collider hit as
    /// opposite when its forward axis differs from the player's by more than 89 degrees. A collider
    /// tagged DirCheckKept never counts, and no hit gives false.
    /// </summary>
    private bool oppositeCheck () {
        RaycastHit
            hit;
        bool
            ifFound;
        if (Physics.Raycast(gp.pTrans.position + Vector3.up * 1f, Vector3.up, out hit, 50f)) {
            ifFound = hit.collider && Vector3.Angle(hit.collider.transform.forward, gp.pTrans.forward) > 89f;
        } else {
            ifFound = false;
        }
        return hit.collider && hit.collider.tag != "DirCheckKept" ? ifFound : false;
    }
    /// <summary>
    /// Fails on the first frame any damage is recorded after prepare reset objDamage.
    /// </summary>
    private void conditionLifePerfect () {
        if (gp.objDamage > 0) {
            conditionValue = 1f;
            Freezed = hasFailed = true;
        }
    }
    #endregion

    #region Various
    /// <summary>
    /// Converts the inspector fractions into car-specific targets and adds the scoring components
    /// each points goal needs. It must finish before prepare proceeds.
    /// </summary>
    private void initialize () {
        // The supervisor is found here by type, not by name, and the scoring components are added
        // to it.
        GameObject
            supervisor = FindObjectOfType<GamePlayHandler>().gameObject;
        #region Points Objectives
        switch (Type) {
            case ObjectiveTypes.Accelerate:
                // Car values come from the registry entry for the player's current car.
                TargetSpeed = Mathf.Ceil(gCarReg.CarsByName[gPlayer.Current.Car].KmhLimit * TargetSpeed);
                break;
            case ObjectiveTypes.PointsDefault:
                TargetPoints = Mathf.FloorToInt(TargetPoints + (TargetPoints * gCarReg.CarsByName[gPlayer.Current.Car].RatingPoints));
                supervisor.AddComponent<MultiplierFromSpeed>();
                supervisor.AddComponent<MultiplierFromOpposite>();
                supervisor.AddComponent<MultiplierFromOvertake>();
                supervisor.AddComponent<MultiplierFromLanes>();
                supervisor.AddComponent<OnceBonusOvertake>();
                pc = supervisor.AddComponent<PointsCalculation>();
                break;
            case ObjectiveTypes.PointsOpposite:
                TargetPoints = Mathf.FloorToInt(TargetPoints + (TargetPoints * gCarReg.CarsByName[gPlayer.Current.Car].RatingPoints));
                supervisor.AddComponent<MultiplierFromSpeed>();
                op = supervisor.AddComponent<MultiplierFromOpposite>();
                supervisor.AddComponent<MultiplierFromLanes>();
                pc = supervisor.AddComponent<PointsCalculation>();
                break;
            case ObjectiveTypes.PointsOvertake:
                TargetPoints = Mathf.FloorToInt(TargetPoints + (TargetPoints * gCarReg.CarsByName[gPlayer.Current.Car].RatingPoints));
                overtakeBonus = supervisor.AddComponent<OnceBonusOvertake>();
                break;
        }
        #endregion
        #region Condition Values
        switch (Condition) {
            case ConditionTypes.ChainTime:
            case ConditionTypes.ChainTimeAdd:
                // Only chain conditions set timerFactor; it stays 0 otherwise, and only the chain
                // methods read it.
                timerFactor = gCarReg.CarsByName[gPlayer.Current.Car].RatingTime;
                break;
            case ConditionTypes.FasterAs:
                FasterAsSpeed = Mathf.Ceil(gCarReg.CarsByName[gPlayer.Current.Car].KmhLimit * FasterAsSpeed);
                break;
        }
        #endregion
        // This replaces any value of separateZones set in the inspector.
        separateZones = ((Condition == ConditionTypes.ChainTime || Condition == ConditionTypes.ChainTimeAdd) &&
            (Type == ObjectiveTypes.PointsDefault || Type == ObjectiveTypes.PointsOpposite || Type == ObjectiveTypes.PointsOvertake));
        #region Length Variables
        // With an empty Zones array length is -1.
        length = Zones.Length - 1;
        #endregion
        #region Load Visuals
        if (!IgnoreVisuals && Zones.Length > 0) {
            LoadVisuals();
        }
        #endregion
        Initialized = true;
    }
    /// <summary>
    /// For each zone it builds an icon from Zones[i].Icon and a border from Zones[i].Border using
    /// prefabs under Resources/Marker, parents them at the zone's origin and records them in icons
    /// and borders. A parking blocker is added to every zone but never recorded.
    /// </summary>
    private void LoadVisuals () {
        for (int i = 0, i_max = Zones.Length; i < i_max; i++) {
            GameObject
                icon = null,
                border = null;
            #region Type-Switch
            switch (Zones[i].Icon) {
                case PlayerTriggerCheck.IconTypes.Default:
                    #region try/catch
                    // For the Default icon the mission's display type is read from the cached
                    // slot; any exception there falls back to the taxi icon. The local index in
                    // this block is the registry position and hides the index field.
                    MissionDisplayTypes
                        type;
                    try {
                        int slot = gSys.Cached.Slot;
                        int
                            index = gMissionReg.ReadSlotIndex(slot);
                        type = gMissionReg.Missions[index].Type;
                    } catch {
                        type = MissionDisplayTypes.Taxi;
                        Debug.LogWarning("<Argument-Exception> catched @Objective.LoadVisual(). (Unable to read Mission-Cache)");
                    }
                    #endregion
                    switch (type) {
                        case MissionDisplayTypes.Taxi:
                            icon = Instantiate(Resources.Load<GameObject>("Marker/icon_taxi"));
                            break;
                        case MissionDisplayTypes.Pizza:
                            icon = Instantiate(Resources.Load<GameObject>("Marker/icon_pizza"));
                            break;
                        case MissionDisplayTypes.Express:
                            icon = Instantiate(Resources.Load<GameObject>("Marker/icon_express"));
                            break;
                        case MissionDisplayTypes.Chauffeur:
                            icon = Instantiate(Resources.Load<GameObject>("Marker/icon_chauffeur"));
                            break;
                        case MissionDisplayTypes.Heavy:
                            icon = Instantiate(Resources.Load<GameObject>("Marker/icon_heavy"));
                            break;
                        case MissionDisplayTypes.Training:
                            icon = Instantiate(Resources.Load<GameObject>("Marker/icon_repair"));
                            break;
                        default:
                            icon = Instantiate(Resources.Load<GameObject>("Marker/icon_taxi"));
                            break;
                    }
                    break;
                case PlayerTriggerCheck.IconTypes.Checkpoint:
                    icon = Instantiate(Resources.Load<GameObject>("Marker/icon_checkpoint"));
                    break;
                case PlayerTriggerCheck.IconTypes.Timer:
                    icon = Instantiate(Resources.Load<GameObject>("Marker/icon_timer"));
                    break;
                case PlayerTriggerCheck.IconTypes.Briefcase:
                    icon = Instantiate(Resources.Load<GameObject>("Marker/icon_briefcase"));
                    break;
                case PlayerTriggerCheck.IconTypes.Vegetables:
                    icon = Instantiate(Resources.Load<GameObject>("Marker/icon_vegetables"));
                    break;
                case PlayerTriggerCheck.IconTypes.WoodnBox:
                    icon = Instantiate(Resources.Load<GameObject>("Marker/icon_woodenbox"));
                    break;
            }
            if (icon) {
                icon.transform.parent = Zones[i].transform;
                icon.transform.localPosition = Vector3.zero;
                icon.transform.localRotation = Quaternion.identity;
                icons.Add(icon);
            }
            #endregion
            #region Type-Switch            
            // Automatic borders exist only for parking and collect objectives; other types get no
            // border from it.
            switch (Zones[i].Border) {
                case PlayerTriggerCheck.BorderTypes.Automatic:
                    #region Set Auto-Border depending on Objective-Type
                    if (Type == ObjectiveTypes.ParkingOnce || Type == ObjectiveTypes.ParkingChain) {
                        border = Instantiate(Resources.Load<GameObject>("Marker/border_parking"));
                    } else if (Type == ObjectiveTypes.CollectOnce || Type == ObjectiveTypes.CollectChain) {
                        border = Instantiate(Resources.Load<GameObject>("Marker/border_checkLong"));
                    }
                    #endregion
                    break;
                case PlayerTriggerCheck.BorderTypes.Parking:
                    border = Instantiate(Resources.Load<GameObject>("Marker/border_parking"));
                    break;
                case PlayerTriggerCheck.BorderTypes.Line:
                    border = Instantiate(Resources.Load<GameObject>("Marker/border_checkLong"));
                    break;
                case PlayerTriggerCheck.BorderTypes.Point:
                    border = Instantiate(Resources.Load<GameObject>("Marker/border_checkpoint"));
                    break;
            }
            #endregion
            if (border) {
                border.transform.parent = Zones[i].transform;
                border.transform.localPosition = Vector3.zero;
                border.transform.localRotation = Quaternion.identity;
                borders.Add(border);
            }
            #region Blocking Visuals
            GameObject blocker = Instantiate(Resources.Load<GameObject>("Marker/BlockParking"));
            blocker.transform.parent = Zones[i].transform;
            blocker.transform.localPosition = Vector3.zero;
            blocker.transform.localRotation = Quaternion.identity;
            #endregion
        }
    }
    /// <summary>
    /// Triggers the zone's finish hint; an ArgumentOutOfRangeException thrown during the call is
    /// logged as a warning instead of stopping Update.
    /// </summary>
    private void shootHint (int atIndex) {
        try {
            Zones[atIndex].ShootFinishHint();
        } catch (System.ArgumentOutOfRangeException) {
            Debug.LogWarning("[Objective]: 'shootHint' <IndexOutOfRangeException> catched!");
        }
    }
    /// <summary>
    /// Destroys the border and icon at the current index, so callers run it before changing index.
    /// For BrakeForce it also sets the car's brakesTime to 0.1 when the objective ends.
    /// </summary>
    private void ClearVisuals () {
        try {
            // A zone may have an icon and no border.
            if (index < borders.Count) Destroy(borders[index]);
            Destroy(icons[index]);
        } catch (System.ArgumentOutOfRangeException) {
            Debug.LogWarning("[Objective]: 'ClearVisuals' <IndexOutOfRangeException> catched!");
        }
        if (Condition == ConditionTypes.BrakeForce) {
            gp.pGet.carControl.brakesTime = 0.1f;
        }
    }
    /// <summary>
    /// Disables renderers instead of destroying, so UnhideVisual can show a marker again; each
    /// marker needs a Renderer on its root object.
    /// </summary>
    private void HideAllVisuals () {
        if (borders.Count > 0) {
            foreach (GameObject border in borders) {
                border.GetComponent<Renderer>().enabled = false;
            }
        }
        if (icons.Count > 0) {
            foreach (GameObject icon in icons) {
                icon.GetComponent<Renderer>().enabled = false;
            }
        }
    }
    /// <summary>
    /// Shows the markers at atIndex; an index past the end of either list is ignored for that list.
    /// </summary>
    private void UnhideVisual (int atIndex) {
        if (borders.Count > 0 && borders.Count - 1 >= atIndex) {
            borders[atIndex].GetComponent<Renderer>().enabled = true;
        }
        if (icons.Count > 0 && icons.Count - 1 >= atIndex) {
            icons[atIndex].GetComponent<Renderer>().enabled = true;
        }
    }
    #endregion
    #endregion
}
