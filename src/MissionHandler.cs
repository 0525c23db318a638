/*
 * Runs a mission's objectives in order and keeps the on-screen task panels in step with them.
 * Start unfreezes the first Objective and starts coroutines that slide the objective and optional
 * panels in, build their description fields and spawn the starting navigation hint. Each frame
 * MissionProcessing reads the current objective's done and failed flags and either advances the
 * step or sets TryFailed or TrySucceed on the GamePlayHandler. When the step advances it raises
 * subStepDone, and Update then runs rebuildObjective to swap the panel fields. Every slide
 * animation shares the shwubbling counter, so slides that overlap start one after another.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class MissionHandler : MonoBehaviour
{
    /// <summary>
    /// Configuration plus progress: step indexes Objectives, lastStep is its last index, and
    /// stepDone and subStepDone are per-frame flags that MissionProcessing sets and Update reads.
    /// </summary>
    [System.Serializable]
    public class MissionData
    {
        public NaviPoint.Directions StartingHint;
        public Objective[] Objectives;
        public Optionals[] Optional;
        [HideInInspector] public bool stepDone;
        [HideInInspector] public bool subStepDone;
        [HideInInspector] public int step;
        [HideInInspector] public int lastStep;
    }

    /// <summary>
    /// One on-screen panel. Mover is the transform that slides, Origine is its resting position and
    /// Container holds the fields parented under it; the objective and condition panels only ever
    /// use Container[0].
    /// </summary>
    [System.Serializable]
    public class FieldElementProperties
    {
        public GUITexture Headline;
        public Transform Mover;
        public Vector2 Origine;
        [HideInInspector] public List<TaskDescriptionField> Container;
    }

    public MissionData Mission;

    public FieldElementProperties FieldObjective;
    public FieldElementProperties FieldCondition;
    public FieldElementProperties FieldOptional;

    public TaskDescriptionField EmptyFieldSmall;
    public TaskDescriptionField EmptyFieldExt;

    // flow control provider stuff
    bool objectiveIsActive = false;
    bool conditionIsActive = false;
    bool optionalIsActive = false;
    bool naviHintIsReady = true;
    /// <summary>
    /// nearCheck spawns the overshoot hint only while the distance to the zone passes InsideIncl on
    /// this range.
    /// </summary>
    Range RangeToFinalZone = new Range() { Min = 10f, Max = 60f };
    bool nearFinalZone;
    int optionalCount;
    /// <summary>
    /// Number of shwubble coroutines still waiting or moving; each new one waits 0.25 s for every
    /// other one before it starts.
    /// </summary>
    int shwubbling;
    int lastZoneIndex;
    /// <summary>
    /// Current y of the optional panel, eased each frame toward 0.75 minus optionalHeightAdd, which
    /// rebuildObjective sets to the condition field's height so the optionals sit below it.
    /// </summary>
    float optionalHeight;
    float optionalHeightAdd;
    float distToFinalZone;
    Transform finalZone;
    NaviHint hint;
    Objective currentObjective;
    GamePlayHandler gp;
    GameMusicControl gmc;

    void Start()
    {
        // Needs a scene object named Supervisor that carries a GamePlayHandler, because
        // MissionProcessing and nearCheck read gp every frame.
        gp = GameObject.Find("Supervisor").GetComponent<GamePlayHandler>();
        gmc = FindObjectOfType<GameMusicControl>();

        // Update indexes Objectives[Mission.step] every frame, so a mission needs at least one
        // objective.
        if (Mission.Objectives.Length > 0) {
            Mission.Objectives[0].Unfreeze();
            Mission.step = 0;
            Mission.lastStep = Mission.Objectives.Length - 1;
        }
        
        foreach (var T in Mission.Optional)
            T.Freezed = false;

        // Panels are parked off-screen at x -0.5 at their resting height. The condition panel is
        // slid in later by rebuildObjective, and only for objectives that have a condition.
        FieldObjective.Mover.position = new Vector3(-0.5f, FieldObjective.Origine.y);
        FieldCondition.Mover.position = new Vector3(-0.5f, FieldCondition.Origine.y);
        FieldOptional.Mover.position = new Vector3(-0.5f, FieldOptional.Origine.y);
        optionalHeight = 0.75f;

        // These coroutines run side by side, and the shared counter in shwubble staggers their
        // slides; the starting hint waits 1.5 s because waitBefore is true.
        StartCoroutine(shwubble(FieldObjective.Mover, FieldObjective.Origine, false));
        StartCoroutine(shwubble(FieldOptional.Mover, FieldOptional.Origine, false));
        StartCoroutine(rebuildObjective());
        StartCoroutine(buildOptionals());
        StartCoroutine(shootNaviHintNow(Mission.StartingHint, true));
    }

    void Update()
    {
        // MissionProcessing runs first so that flags it sets this frame are acted on below in the
        // same frame.
        MissionProcessing();

        if (objectiveIsActive)
        {
            // Container[0] exists here because rebuildObjective adds the field before it sets
            // objectiveIsActive.
            FieldObjective.Container[0].SetMessageValue(currentObjective.objectiveValue);

            if (currentObjective.isDone)
                FieldObjective.Container[0].SetAsSuccess();
        }

        if (Mission.subStepDone)
        {
            // Clearing the flags stops Update from writing into fields that rebuildObjective is
            // about to destroy; rebuildObjective sets them again once the new fields exist.
            objectiveIsActive = conditionIsActive = Mission.subStepDone = false;
            StartCoroutine(rebuildObjective());
        }

        if (conditionIsActive)
        {
            if (currentObjective.hasFailed)
                FieldCondition.Container[0].SetAsFail();

            else
            {
                FieldCondition.Container[0].SetPercentage(currentObjective.conditionValue);
                FieldCondition.Container[0].SetMessageValue(currentObjective.conditionMsg);
            }
        }

        if (optionalIsActive)
        {
            updateOptionals();
            // Example: a condition with an XL field sets optionalHeightAdd to 0.22, so the target
            // is 0.53; at 60 fps the Lerp closes about 3% of the remaining gap each frame.
            float newHeightPos = 0.75f - optionalHeightAdd;
            optionalHeight = Mathf.Lerp(optionalHeight, newHeightPos, Time.deltaTime * 2f);
            FieldOptional.Mover.position = new Vector3(0.03f, optionalHeight, 0f);
        }

        // --------------

        if (currentObjective && currentObjective.Zones.Length > 0 && !currentObjective.separateZones)
            nearCheck();
    }

    /// <summary>
    /// Measures the distance from the player to the current objective's active zone. Once the
    /// player has been within 50 units, it spawns an overshoot hint when the zone is no longer
    /// ahead of the player, the distance is inside RangeToFinalZone, and no earlier hint still
    /// exists.
    /// </summary>
    void nearCheck()
    {
        // Keeps the objective's index inside Zones; for example, index 5 with 3 zones reads
        // Zones[2].
        int index = Mathf.Clamp(currentObjective.index, 0, currentObjective.Zones.Length - 1);

        distToFinalZone = Vector3.Distance(gp.pTrans.position, currentObjective.Zones[index].transform.position);

        // Once nearFinalZone is latched true, finalZone stays fixed until it is reset below or by
        // rebuildObjective.
        if (!nearFinalZone)
        {
            nearFinalZone = distToFinalZone < 50f;
            finalZone = currentObjective.Zones[index].transform;
        }

        // Moving on to another zone or finishing the objective unlatches the flag, so the next
        // zone must be approached within 50 units again.
        if (index != lastZoneIndex || currentObjective.isDone)
        {
            lastZoneIndex = index;
            nearFinalZone = false;
        }

        // isInFront is false when the zone lies behind the player's forward direction, meaning the
        // player has driven past it.
        if (nearFinalZone && !isInFront(finalZone.position, gp.pTrans) && RangeToFinalZone.InsideIncl(distToFinalZone) && !hint)
            hint = Instantiate(Resources.Load<NaviHint>("UI/Navi/hint_overshoot"));
    }

    void MissionProcessing()
    {
        // TryFailed is overwritten every frame from the current objective, so it follows that
        // objective's hasFailed.
        gp.TryFailed = Mission.Objectives[Mission.step].hasFailed;

        //try to fail !
        if (gp.TryFailed)
        {
            // While the try is failed, every frame freezes all optionals and marks their fields
            // failed. Clearing optionalIsActive stops updateOptionals from overwriting that state.
            foreach (var T in Mission.Optional)
                T.Freezed = true;

            foreach (var T in FieldOptional.Container)
                T.SetAsFail();

            optionalIsActive = false;
        }

        // if nothing failed till this moment
        if (!gp.TryFailed && !gp.TrySucceed)
        {
            Mission.stepDone = Mission.Objectives[Mission.step].isDone;

            // if a step is done
            if (Mission.stepDone)
            {
                // try to succeed (if health is below 0f, the player is not allowed to have success)
                if (Mission.step < Mission.lastStep)
                {
                    // subStepDone makes Update rebuild the panel for the new step, and each
                    // objective is unfrozen only when it becomes current. With 3 objectives
                    // (lastStep 2), finishing step 0 moves to 1, step 1 moves to 2, and step 2
                    // ends the level.
                    Mission.subStepDone = true;
                    Mission.step += 1;
                    Mission.Objectives[Mission.step].Unfreeze();
                }

                // all level parts done
                else
                {
                    // stop optionals ?
                    foreach (var T in Mission.Optional)
                        T.Stop = true;

                    // end level + ui notification
                    gp.TrySucceed = true;
                    // Sound type 4 is the mission-success sound, which also damps the volume.
                    playOnce(4);

                    if (conditionIsActive)
                        FieldCondition.Container[0].SetAsSuccess();

                    // find opted succeeds
                    try
                    {
                        int k = 0;
                        // Sized to OptionalRewards and filled in Optional order. Any exception in
                        // this block, for example more optionals than rewards, leaves a single
                        // false entry from the catch instead.
                        gSys.Cached.OptionalsDone = new bool[gSys.Cached.OptionalRewards.Length];
                        foreach (var T in Mission.Optional)
                        {
                            // An optional counts as done only when it has succeeded: a goal not
                            // yet reached is marked violated only after it sees Stop.
                            if (!T.Success)
                                gSys.Cached.OptionalsDone[k] = false;
                            else
                                gSys.Cached.OptionalsDone[k] = true;
                            k++;
                        }
                    }
                    catch {
                        gSys.Cached.OptionalsDone = new bool[1];
                    }
                }

                // do this just once
                Mission.stepDone = false;
            }
        }
    }

    /// <summary>
    /// For every step after the first, slides the old condition field and then the objective field
    /// out, waits, and destroys them. It then builds the field for Objectives[step] and, if that
    /// objective has a condition, a condition field. With a condition present, teardown starts
    /// about 1.05 s after the call (0.15 + 0.4 + 0.5 s).
    /// </summary>
    IEnumerator rebuildObjective()
    {
        if (Mission.step > 0)
        {
            // The counts are taken before any wait, so the destroy steps act only on fields that
            // existed when the rebuild began.
            int oCount = FieldObjective.Container.Count;
            int cCount = FieldCondition.Container.Count;
            // Reset so the optional panel rises back to 0.75 unless the new objective brings a
            // condition.
            optionalHeightAdd = 0f;

            // condition stuff
            if (cCount > 0)
            {
                // The field slides to x -0.5 inside its panel first; 0.15 s later the panel itself
                // moves off-screen.
                StartCoroutine(shwubble(FieldCondition.Container[0].transform, new Vector2(-0.5f, -0.03f), true));
                yield return new WaitForSeconds(0.15f);
                StartCoroutine(shwubble(FieldCondition.Mover.transform, new Vector2(-0.5f, FieldCondition.Origine.y), false));
            }

            // wait with objective
            yield return new WaitForSeconds(0.4f);

            // objective stuff
            if (oCount > 0)
                StartCoroutine(shwubble(FieldObjective.Container[0].transform, new Vector2(-0.5f, -0.03f), true));

            // call destroy routine ahead
            yield return new WaitForSeconds(0.5f);

            // destroy all fields
            if (oCount > 0)
            {
                Destroy(FieldObjective.Container[0].gameObject);
                FieldObjective.Container.Clear();
            }

            if (cCount > 0)
            {
                Destroy(FieldCondition.Container[0].gameObject);
                FieldCondition.Container.Clear();
            }
        }

        // start with new objective
        currentObjective = Mission.Objectives[Mission.step];

        // objective stuff
        var newField = Instantiate(EmptyFieldSmall);
        newField.transform.parent = FieldObjective.Mover;
        newField.transform.localPosition = new Vector3(-0.5f, -0.03f, 1f);
        FieldObjective.Container.Add(newField);

        // Uses the German text when SysLang is exactly "German" and the English text otherwise.
        string msg = gSys.Info.SysLang == "German" ? currentObjective.DescriptionDE : currentObjective.DescriptionEN;
        FieldObjective.Container[0].SetMessageDescription(msg, false);

        StartCoroutine(shwubble(FieldObjective.Container[0].transform, new Vector2(0f, -0.03f), true));

        // condition stuff
        if (currentObjective.Condition != Objective.ConditionTypes.None)
        {
            StartCoroutine(shwubble(FieldCondition.Mover.transform, FieldCondition.Origine, false));
            // Example: a small condition field gives 0.18, so Update eases the optional panel
            // toward 0.75 - 0.18 = 0.57.
            optionalHeightAdd = currentObjective.conRequireXlField ? 0.22f : 0.18f;

            // The condition panel has already started sliding in before its field is created after
            // this 0.3 s wait.
            yield return new WaitForSeconds(0.3F);
            TaskDescriptionField newConditionField;

            if (currentObjective.conRequireXlField)
            {
                newConditionField = Instantiate(EmptyFieldExt);
                newConditionField.useColorize = currentObjective.conRequireColor;
            }

            else
            {
                newConditionField = Instantiate(EmptyFieldSmall);
                newConditionField.useColorize = currentObjective.conRequireColor;
            }

            newConditionField.transform.parent = FieldCondition.Mover;
            newConditionField.transform.localPosition = new Vector3(-0.5f, -0.03f, 1f);
            FieldCondition.Container.Add(newConditionField);

            FieldCondition.Container[0].SetMessageDescription(currentObjective.conditionText, false);

            StartCoroutine(shwubble(FieldCondition.Container[0].transform, new Vector2(0f, -0.03f), true));
            // Only set when a condition exists; for a None condition it stays false, because
            // Update cleared it before starting this rebuild.
            conditionIsActive = true;
        }

        objectiveIsActive = true;
        // Resets overshoot tracking so nearCheck starts fresh for the new objective.
        nearFinalZone = false;
    }

    /// <summary>
    /// Builds one field per optional and stacks the fields downward under FieldOptional.Mover,
    /// using the wide field for ColorCapable optionals. Each field slides in to x 0 at its row
    /// height. Per-frame updates are enabled 0.5 s after the last field is placed.
    /// </summary>
    IEnumerator buildOptionals()
    {
        var opt = Mission.Optional;
        float rowOffset = 0.03f;

        yield return new WaitForEndOfFrame();

        for (int i = 0, k = opt.Length; i < k; i++)
        {
            TaskDescriptionField newOptionalField;

            if (opt[i].ColorCapable)
            {
                newOptionalField = Instantiate(EmptyFieldExt);
                newOptionalField.useColorize = true;
            }

            else
                newOptionalField = Instantiate(EmptyFieldSmall);

            bool nextOptionalUsesExt;

            // Each row sits below the previous one by that one's height: 0.135 for the wide field,
            // else 0.12. A wide field then two small ones sit at -0.03, -0.165 and -0.285.
            if (i > 0)
                nextOptionalUsesExt = opt[i - 1].ColorCapable;
            else
                nextOptionalUsesExt = opt[i].ColorCapable;

            newOptionalField.transform.parent = FieldOptional.Mover;
            // The first row is never offset and stays at y -0.03.
            if (i > 0) rowOffset += nextOptionalUsesExt ? 0.135f : 0.12f;
            float newPosition = -rowOffset;
            newOptionalField.transform.localPosition = new Vector3(-0.5f, newPosition, 1f);
            FieldOptional.Container.Add(newOptionalField);

            FieldOptional.Container[i].SetMessageDescription(opt[i].message, false);

            StartCoroutine(shwubble(FieldOptional.Container[i].transform, new Vector2(0f, newPosition), true));
        }

        // optionalCount limits updateOptionals to the fields built here.
        optionalCount = opt.Length;
        yield return new WaitForSeconds(0.5F);
        optionalIsActive = true;
    }

    /// <summary>
    /// Copies each optional's cleanValue and cleanMessage into its field. For fields that are not
    /// Frozen, it shows fail with sound 3 for a violateable optional that is Violated without
    /// Success, and success with sound 2 for a non-violateable one that reached Success.
    /// </summary>
    void updateOptionals()
    {
        for (int i = 0; i < optionalCount; i++)
        {
            FieldOptional.Container[i].SetPercentage(Mission.Optional[i].cleanValue);
            FieldOptional.Container[i].SetMessageValue(Mission.Optional[i].cleanMessage);

            if (!FieldOptional.Container[i].Frozen)
            {
                if (Mission.Optional[i].Violateable && !Mission.Optional[i].Success && Mission.Optional[i].Violated)
                {
                    FieldOptional.Container[i].SetAsFail();
                    playOnce(3);
                }

                else if (!Mission.Optional[i].Violateable && Mission.Optional[i].Success)
                {
                    FieldOptional.Container[i].SetAsSuccess();
                    playOnce(2);
                }

                // Stop is set by MissionProcessing when the last step finishes; from then on the
                // shown result follows Success alone, whatever Violateable is.
                if (Mission.Optional[i].Stop)
                {
                    if (Mission.Optional[i].Success)
                        FieldOptional.Container[i].SetAsSuccess();
                    else
                        FieldOptional.Container[i].SetAsFail();
                }
            }
        }
    }

    void shootNaviHint(NaviPoint.Directions direction)
    {
        // naviHintIsReady is cleared until the started coroutine finishes, 0.5 s after the hint
        // spawns, so calls in between are ignored.
        if (naviHintIsReady)
        {
            StartCoroutine(shootNaviHintNow(direction, false));
            naviHintIsReady = false;
        }
    }

    /// <summary>
    /// With waitBefore true it waits 1.5 s before spawning and not after; with false it waits 0.5 s
    /// after. A direction not listed in the switch spawns nothing.
    /// </summary>
    IEnumerator shootNaviHintNow(NaviPoint.Directions direction, bool waitBefore)
    {
        if (waitBefore)
            yield return new WaitForSeconds(1.5f);

        switch (direction)
        {
            case NaviPoint.Directions.Straigth:
                Instantiate(Resources.Load<NaviHint>("UI/Navi/hint_straight"));
                break;
            case NaviPoint.Directions.TurnLeft:
                Instantiate(Resources.Load<NaviHint>("UI/Navi/hint_left"));
                break;
            case NaviPoint.Directions.TurnRight:
                Instantiate(Resources.Load<NaviHint>("UI/Navi/hint_right"));
                break;
            case NaviPoint.Directions.SlowDown:
                Instantiate(Resources.Load<NaviHint>("UI/Navi/hint_slow"));
                break;
        }

        if (!waitBefore)
            yield return new WaitForSeconds(0.5f);

        naviHintIsReady = true;
    }

    bool isInFront(Vector3 source, Transform dest)
    {
        // Positive dot product means source is in the half-space ahead of dest; a point straight
        // behind gives -1, and a point exactly to the side gives 0, which counts as not in front.
        return Vector3.Dot((source - dest.position).normalized, dest.forward) > 0f;
    }

    /// <summary>
    /// Moves element from its current local or world position to target, with z forced to 1. The
    /// start is delayed by 0.25 s for each other slide in flight; for example, the third
    /// overlapping call waits 0.5 s. If the element is destroyed, the loop ends early but still
    /// decrements the counter.
    /// </summary>
    IEnumerator shwubble(Transform element, Vector2 target, bool local)
    {
        // add up...
        shwubbling += 1;

        if (shwubbling > 1)
            yield return new WaitForSeconds((shwubbling - 1) * 0.25f);

        // statuses
        var timeStamp = Time.time;
        float lerp = 0f;
        Vector3 refVec = local ? element.localPosition : element.position;

        // animating
        while (lerp < 1f && element)
        {
            // lerp reaches 1 after 1 / 2.25 ≈ 0.44 s; Vector3.Lerp clamps values above 1, so the
            // last step lands exactly on the target.
            lerp = (Time.time - timeStamp) * 2.25f;

            if (local)
                element.localPosition = Vector3.Lerp(refVec, new Vector3(target.x, target.y, 1f), lerp);
            else
                element.position = Vector3.Lerp(refVec, new Vector3(target.x, target.y, 1f), lerp);

            yield return new WaitForEndOfFrame();
        }

        // done, subtract !
        shwubbling -= 1;
    }

    /// <summary>
    /// Maps a sound type to a GameMusicControl sound index. Types 0 and 1 damp the volume by 3 and
    /// type 4 by 4 before playing; any other value does nothing.
    /// </summary>
    public void playOnce(int audioType)
    {
        // money
        if (audioType == 0)
        {
            gmc.dampVolumeNow(3f);
            gmc.PlaySound(5);
        }

        // damage
        else if (audioType == 1)
        {
            gmc.dampVolumeNow(3f);
            gmc.PlaySound(6);
        }

        // optional success
        else if (audioType == 2)
        {
            gmc.PlaySound(7);
        }

        // optional fail
        else if (audioType == 3)
        {
            gmc.PlaySound(8);
        }

        // missionSuccess
        else if (audioType == 4)
        {
            gmc.dampVolumeNow(4f);
            gmc.PlaySound(1);
        }
    }
}
