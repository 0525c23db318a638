/*
 * Turns driving against oncoming traffic into a multiplier. Each frame a 50-unit ray forward from
 * the player looks for an object facing roughly opposite. More than 1 s of such contact above 40
 * km/h builds experience that grows with time and speed; otherwise experience drains. Doubling
 * thresholds (250, 500, 1000...) raise or lower a level, and the level sets FinalMultiplier and,
 * when a Pointometer exists, its display.
 */
using UnityEngine;

[RequireComponent(typeof(GamePlayHandler))]
public class MultiplierFromOpposite : MonoBehaviour
{
    [HideInInspector] public float FinalMultiplier = 0f;

    bool oppositeState;
    bool visualize;
    bool freeMode;
    int oppositeLevel;
    /// <summary>
    /// Seconds of continuous oncoming contact; the experience branch needs more than 1.
    /// </summary>
    float oppositeTreshold = 0f;
    float oppositeTime = 0f;
    float oppositeTimeDepth = 0f;
    float oppositeEpFactor = 0f;
    float oppositeEpTotal = 0f;
    float oppositeLastLevelEp = 0f;
    float oppositeLevelPercentage = 0f;

    float oppositeLevelEpRequired = 250f;
    GamePlayHandler gp;
    Pointometer vis;
    
	void Start ()
    {
        gp = GetComponent<GamePlayHandler>();
        freeMode = gp.GameType == GamePlayHandler.GameTypes.EndlessFree;

        if (FindObjectOfType<Pointometer>())
            vis = FindObjectOfType<Pointometer>();

        visualize = vis != null;
    }
	
	void Update ()
    {
        // survive against opposite traffic
        if (gp.lifeOk)
        {
            // recent cache object to determine current oppositeState
            RaycastHit near;

            // ray-cast for sensing usable oncoming traffic
            if (Physics.Raycast(gp.pTrans.position + (Vector3.up * 0.5f), gp.pTrans.forward, out near, 50f))
                oppositeState = near.collider && (Vector3.Angle(near.collider.transform.forward, gp.pTrans.forward) > 89f);
            else
                oppositeState = false;

            // process only when the hit is usable
            if (near.collider && near.collider.tag != "DirCheckKept")
            {
                if (oppositeState)
                    oppositeTreshold += Time.deltaTime;
                else
                    oppositeTreshold = 0f;
            }
        }

        // if there is no success, treshold must be reset
        else
        {
            oppositeState = false;
            oppositeTreshold = 0f;
        }

        // slot depht control
        if (gp.pKmh > 40f && oppositeTreshold > 1f)
        {
            oppositeTimeDepth = 0f;
            oppositeTime += Time.deltaTime;
            oppositeEpFactor = gp.pKmh * 0.01f;
            // Example: 0.5 s into a run at 100 km/h adds 0.5 + 1.0 = 1.5 points this frame, capped
            // at 128001.
            oppositeEpTotal = Mathf.Min(oppositeEpTotal + oppositeTime + oppositeEpFactor, 128001f);
        }

        // decrease
        else
        {
            oppositeTime = 0f;
            oppositeTimeDepth += Time.deltaTime * 2f;
            // Drains at least 10 per frame, or 100 minus the speed when that is larger, plus a
            // term that grows by 2 per second times the level. Example: at 30 km/h, level 2, after
            // 1 s: 70 + 4 = 74.
            oppositeEpTotal = Mathf.Max(oppositeEpTotal - Mathf.Max(100f - gp.pKmh, 10f) - (oppositeTimeDepth * oppositeLevel), 0f);
        }

        // assign oppositeLevels by experie
        if (oppositeEpTotal > oppositeLevelEpRequired)
        {
            // Rises at most one level per frame; for example, passing 250 gives level 1 with 250
            // as the lower bound and 500 as the next threshold.
            oppositeLevel += 1;
            oppositeLastLevelEp = oppositeLevelEpRequired;
            oppositeLevelEpRequired *= 2f;
        }

        else if (oppositeLevel > 0 && oppositeEpTotal < oppositeLastLevelEp)
        {
            oppositeLevel -= 1;
            oppositeLevelEpRequired *= 0.5f;
            // Level 0 starts at nothing.
            oppositeLastLevelEp = oppositeLevel > 0 ? oppositeLevelEpRequired * 0.5f : 0f;
        }

        // Fraction of the way from the current level's lower bound (0) to the next threshold (1).
        oppositeLevelPercentage = (oppositeEpTotal - oppositeLastLevelEp) / (oppositeLevelEpRequired - oppositeLastLevelEp);

        // final scaling
        if (freeMode)
        {
            // Free mode gives 0.25 per level, capped at 1, and the display shows "max" from level
            // 4.
            FinalMultiplier =  Mathf.Clamp(oppositeLevel * 0.25f, 0f, 1f);

            if (visualize)
                vis.setSpeedLevel("Lv. " + (oppositeLevel < 4 ? oppositeLevel.ToString() : "max"), oppositeLevel < 4 ? oppositeLevelPercentage : 0f);
        }

        else
        {
            FinalMultiplier = oppositeLevel * 0.5f;

            if (visualize)
                vis.setOppositeLevel("Lv. " + (oppositeLevel < 10 ? oppositeLevel.ToString() : "max"), oppositeLevelPercentage);
        }
    }
}
