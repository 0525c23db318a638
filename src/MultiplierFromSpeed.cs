/*
 * Builds a level-based multiplier from driving fast with the throttle open. The target rate comes
 * from getSpeedBonusFactor, or is a small negative share of the total when the throttle is below
 * 0.15 or the speed is under 60 km/h. The rate is smoothed 90/10 each frame and added to the total
 * at 100 times its value per second. Levels follow doubling thresholds from 250, at 0.5 multiplier
 * per level.
 */
using UnityEngine;

[RequireComponent(typeof(GamePlayHandler))]
public class MultiplierFromSpeed : MonoBehaviour
{
    [HideInInspector] public float FinalMultiplier = 0f;

    bool visualize;
    int Level;
    float experiencePoints;
    float experiencePointsTotal;
    float experienceRequiredLast = 0f;
    float experienceAsPercentage = 0f;

    float experienceRequired = 250f;
    GamePlayHandler gp;
    Pointometer vis;

    void Start()
    {
        gp = GetComponent<GamePlayHandler>();

        if (FindObjectOfType<Pointometer>())
            vis = FindObjectOfType<Pointometer>();

        visualize = vis != null;
    }

    void Update()
    {
        float newExperiencePoints = gp.pGet.throttleConverted < 0.15f ? -1f : getSpeedBonusFactor(gp.pKmh);

        // if player is scaring set to negative e/pts
        if (newExperiencePoints < 0)
            newExperiencePoints = experiencePointsTotal * -0.001f * (Level + 1);

        // lerp a bit + set vars
        experiencePoints = experiencePoints * 0.9f + newExperiencePoints * 0.1f;
        // The clamp below keeps the total between 0 and 128001.
        float expRequired = experiencePoints * 100f * Time.deltaTime;
        experiencePointsTotal = Mathf.Clamp(experiencePointsTotal + expRequired, 0f, 128001f);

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

        experienceAsPercentage = (experiencePointsTotal - experienceRequiredLast) / (experienceRequired - experienceRequiredLast);

        // final levelsetup: change while affect multiplier
        FinalMultiplier = Level * 0.5f;

        // visualize
        if (visualize)
            vis.setSpeedLevel("Lv. " + (Level < 10 ? Level.ToString() : "max"), experienceAsPercentage);
    }

    /// <summary>
    /// At 60 km/h or more this returns (kmh / 60)^4, so 120 km/h gives 16. Below 60 it returns a
    /// negative value, from -1 at standstill rising toward 0.
    /// </summary>
    public static float getSpeedBonusFactor(float kmh)
    {
        if (kmh < 60f)
            return -1f + ((kmh / 60) * 1f);
        else
            return Mathf.Pow(kmh / 60f, 4);
    }
}
