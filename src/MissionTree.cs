/*
 * Steps through Objectives with no UI of its own. Start unfreezes the first objective, unfreezes
 * every optional and spawns the InitialHint prefab after 1.5 s. Each frame Update copies the
 * current objective's failure into hasFailed and advances step when the objective is done. After
 * the last objective it sets hasFinished, stops every optional and records which ones succeeded.
 * Once hasFailed or hasFinished is true, no further steps are taken.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class MissionTree : MonoBehaviour
{
    [System.Serializable]
    public class missionTreeElement
    {
        public bool useNaviHintBefore = true;
        public NaviPoint.Directions NaviHint;
        public Objective[] Objectives;
    }

    public string MissionName = "- type in the 'gMissionReg' name -";
    public NaviPoint.Directions InitialHint;
    public Objective[] Objectives;
    public Optionals[] Optional;
    [HideInInspector] public bool stepDone;
    [HideInInspector] public bool subStepDone;
    [HideInInspector] public bool hasFinished;
    [HideInInspector] public bool hasFailed;
    /// <summary>
    /// Index into Objectives; lastStep is its last index and is set in Start only when Objectives
    /// is not empty.
    /// </summary>
    [HideInInspector] public int step;
    [HideInInspector] public int lastStep;

    void Start()
    {
        if (Objectives.Length > 0)
        {
            Objectives[0].Unfreeze();
            step = 0;
            lastStep = Objectives.Length - 1;
        }

        foreach (var T in Optional)
            T.Freezed = false;

        StartCoroutine(delayedHint());
    }

    IEnumerator delayedHint()
    {
        yield return new WaitForSeconds(1.5f);

        // Only straight, left and right are accepted as a starting hint. Any other direction,
        // SlowDown included, logs a warning and spawns nothing.
        switch (InitialHint)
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
            default:
                Debug.LogWarning("[MissionTree '" + name + "']: Try to shoot a invalid NaviHint case! ('" + InitialHint.ToString() + "' can not be a InitialHint).");
                break;
        }
    }

    void Update()
    {
        // Overwritten every frame from the current objective; because of this indexing, at least
        // one objective is needed.
        hasFailed = Objectives[step].hasFailed;

        // if nothing failed till this moment
        if (!hasFailed && !hasFinished)
        {
            stepDone = Objectives[step].isDone;

            // if a step is done
            if (stepDone)
            {
                // try to Finish (if health is below 0f, the player is not allowed to have success)
                if (step < lastStep)
                {
                    // The next objective is unfrozen only once it becomes the current step.
                    subStepDone = true;
                    step += 1;
                    Objectives[step].Unfreeze();
                }

                // all level parts done
                else
                {
                    // stop optionals ?
                    foreach (var T in Optional)
                        T.Stop = true;

                    // find opted Finishs
                    hasFinished = true;

                    try
                    {
                        int k = 0;
                        // Sized to OptionalRewards and filled in Optional order. Any exception in
                        // the block, for example more optionals than rewards, leaves a single
                        // false entry from the catch.
                        gSys.Cached.OptionalsDone = new bool[gSys.Cached.OptionalRewards.Length];
                        foreach (var T in Optional)
                        {
                            // Counted as done only when it has succeeded; a goal not yet reached
                            // is marked violated only after it sees Stop.
                            if (!T.Success)
                            {
                                gSys.Cached.OptionalsDone[k] = false;
                                Debug.Log("[Optionals]: <" + T.Type.ToString() + "> has been failed.");
                            }
                            else
                            {
                                gSys.Cached.OptionalsDone[k] = true;
                                Debug.Log("[Optionals]: <" + T.Type.ToString() + "> has been successful.");
                            }
                            k++;
                        }
                    }
                    catch
                    {
                        gSys.Cached.OptionalsDone = new bool[1];
                    }
                }

                // do this just once
                stepDone = false;
            }
        }
    }
}
