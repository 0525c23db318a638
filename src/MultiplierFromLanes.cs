using UnityEngine;

[RequireComponent(typeof(GamePlayHandler))]
public class MultiplierFromLanes : MonoBehaviour
{
    public float FinalMultiplier = 0f;

    GamePlayHandler gp;
    int actualLaneCount = 100;
    bool keepActualLanes;

    void Start()
    {
        gp = GetComponent<GamePlayHandler>();
    }

    /// <summary>
    /// Below 60 km/h the lane count falls to 100, giving multiplier 0; at intersections the last
    /// lane count is kept.
    /// </summary>
    void Update()
    {
        // switch laneCount based on current speed + call method for value conversion
        // lanes are important to switch - i.e. don't kick in if we are on traffic or drifting
        if (gp.pKmh > 60f)
        {
            if (gp.currentTile && gp.currentTile.type == TileProperties.TileType.Intersection)
                keepActualLanes = true;
            else
                keepActualLanes = false;

            if (!keepActualLanes)
                actualLaneCount = gp.tileLanes;
        }
        else
        {
            keepActualLanes = false;
            actualLaneCount = 100;
        }

        // result i.e. amnesty level
        FinalMultiplier = conversionTable(actualLaneCount);
    }

    /// <summary>
    /// Fewer lanes give a higher multiplier: 4 or more gives 0, 3 gives 3, 2 gives 6, 1 or fewer
    /// gives 10.
    /// </summary>
    int conversionTable(int laneCount)
    {
        if (laneCount >= 4)
            return 0;
        if (laneCount == 3)
            return 3;
        if (laneCount == 2)
            return 6;
        return 10;
    }
}
