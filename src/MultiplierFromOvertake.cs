/*
 * Converts overtake experience, pushed in through InputExperience, into a level-based multiplier.
 * Each positive input adds 1.5 × points × (level + 1) and restarts the idle timer. After 4 s with
 * no input, experience drains each frame by (idle - 3.9) × (level + 1). Levels follow doubling
 * thresholds starting at 250.
 */
using UnityEngine;

[RequireComponent(typeof(GamePlayHandler))]
public class MultiplierFromOvertake : MonoBehaviour
{
    [HideInInspector] public float FinalMultiplier = 0f;
    /// <summary>
    /// Consumed and reset to 0 in the next Update.
    /// </summary>
    [HideInInspector] public int InputExperience = 0;

    bool visualize;
    int Level;
    float experiencePointsTotal;
    float timeWithoutOvertake;
    float timeOffset;
    float experienceRequiredLast = 0f;
    float experienceAsPercentage = 0f;

    float experienceRequired = 250f;
    Pointometer vis;

	void Start ()
    {
        timeOffset = Time.time;

        if (FindObjectOfType<Pointometer>())
            vis = FindObjectOfType<Pointometer>();

        visualize = vis != null;
	}
	
	void Update ()
    {
	    if (InputExperience > 0)
        {
            experiencePointsTotal = Mathf.Min(experiencePointsTotal + (InputExperience * 1.5f * (Level + 1)), 128001f);
            InputExperience = 0;

            // time is reseted - refresh offset for reset counter
            timeOffset = Time.time;
        }

        // time measurement for disappearing rate
        else
            timeWithoutOvertake = Time.time - timeOffset;

        // Example: 5 s idle at level 1 removes (5 - 3.9) × 2 = 2.2 per frame.
        if (timeWithoutOvertake > 4f)
            experiencePointsTotal = Mathf.Max(experiencePointsTotal - ((timeWithoutOvertake - 3.9f) * (Level + 1)), 0f);
        
        // assign levels by experie + update threshold vars
        if (experiencePointsTotal > experienceRequired)
        {
            Level += 1;
            experienceRequiredLast = experienceRequired;
            experienceRequired *= 2f;
        }

        else if (Level > 0 && experiencePointsTotal < experienceRequiredLast)
        {
            Level -= 1;
            experienceRequired *= 0.5f;
            // Level 0 starts at nothing.
            experienceRequiredLast = Level > 0 ? experienceRequired * 0.5f : 0f;
        }

        // Fraction of progress from the current level's lower bound toward the next threshold.
        experienceAsPercentage = (experiencePointsTotal - experienceRequiredLast) / (experienceRequired - experienceRequiredLast);

        // final levelsetup: change while affect multiplier
        FinalMultiplier = Level * 0.5f;

        // visualize
        if (visualize)
            vis.setOvertakeLevel("Lv. " + (Level < 10 ? Level.ToString() : "max"), experienceAsPercentage);
    }
}
