/*
 * Accumulates a distance-based score each frame. It sums whichever of the four multipliers are
 * present, adds the distance the player moved scaled by that sum, adds and clears one-time bonuses
 * queued by the bonus components, and writes the floored result to GamePlayHandler and the
 * Pointometer. Bonus components hand over points by setting QueuedPoints, and this class consumes
 * them by resetting the value to zero.
 */
using UnityEngine;

[RequireComponent(typeof(GamePlayHandler))]
public class PointsCalculation : MonoBehaviour
{
    public int finalPoints;
    private bool visualize;
    [HideInInspector]
    public float pointsTotal;
    [HideInInspector]
    public float pointsThisFrame;
    private float finalMultiplier;
    private Vector3 pLastPos;
    private GamePlayHandler gp;
    private MultiplierFromSpeed mulSpeed;
    private MultiplierFromLanes mulLanes;
    private MultiplierFromOpposite mulOpposite;
    private MultiplierFromOvertake mulOvertake;
    private OnceBonusOvertake onceOvertake;
    private OnceBonusDistance onceDistance;
    private OnceBonusTime onceTime;
    private Pointometer vis;

    void Start()
    {
        this.gp = this.GetComponent<GamePlayHandler>();

        if (FindObjectOfType<Pointometer>())
        {
            this.vis = FindObjectOfType<Pointometer>();
        }

        this.visualize = this.vis != null;

        // Each optional component is fetched from this GameObject; one that is not found stays
        // null and contributes 0 in Update.
        if (FindObjectOfType<MultiplierFromSpeed>())
        {
            this.mulSpeed = this.GetComponent<MultiplierFromSpeed>();
        }

        if (FindObjectOfType<MultiplierFromLanes>())
        {
            this.mulLanes = this.GetComponent<MultiplierFromLanes>();
        }

        if (FindObjectOfType<MultiplierFromOpposite>())
        {
            this.mulOpposite = this.GetComponent<MultiplierFromOpposite>();
        }

        if (FindObjectOfType<MultiplierFromOvertake>())
        {
            this.mulOvertake = this.GetComponent<MultiplierFromOvertake>();
        }

        if (FindObjectOfType<OnceBonusOvertake>())
        {
            this.onceOvertake = this.GetComponent<OnceBonusOvertake>();
        }

        if (FindObjectOfType<OnceBonusDistance>())
        {
            this.onceDistance = this.GetComponent<OnceBonusDistance>();
        }

        if (FindObjectOfType<OnceBonusTime>())
        {
            this.onceTime = this.GetComponent<OnceBonusTime>();
        }

        // Seeding the last position here keeps the first Update from counting the distance from
        // the world origin.
        this.pLastPos = this.gp.pTrans.position;
    }

	void Update()
    {
        float factorSpeed = 0f;
        float factorLanes = 0f;
        float factorOpposite = 0f;
        float factorOvertake = 0f;

        if (this.mulSpeed)
        {
            factorSpeed = this.mulSpeed.FinalMultiplier;
        }

        if (this.mulLanes)
        {
            factorLanes = this.mulLanes.FinalMultiplier;
        }

        if (this.mulOpposite)
        {
            factorOpposite = this.mulOpposite.FinalMultiplier;
        }

        if (this.mulOvertake)
        {
            factorOvertake = this.mulOvertake.FinalMultiplier;
        }

        // Driving on the sidewalk zeroes both the multiplier and this frame's gain.
        this.finalMultiplier = this.gp.driveOnSidewalk ? 0f : factorSpeed + factorLanes + factorOpposite + factorOvertake;
        this.pointsThisFrame = Vector3.Distance(this.gp.pTrans.position, this.pLastPos);
        // Gain is distance times (1 + multiplier) times 0.1: moving 2 units with a summed
        // multiplier of 0.5 adds (2 + 1) * 0.1 = 0.3.
        this.pointsTotal += this.gp.driveOnSidewalk ? 0f : ((this.pointsThisFrame + (this.pointsThisFrame * this.finalMultiplier)) * 0.1f);
        this.pLastPos = this.gp.pTrans.position;

        // A queued bonus is consumed once: it is added to the total and reset to 0. The overtake
        // bonus is also passed to the overtake multiplier as InputExperience.
        if (this.onceOvertake && this.onceOvertake.QueuedPoints > 0)
        {
            this.pointsTotal += this.onceOvertake.QueuedPoints;
            if (this.mulOvertake)
            {
                this.mulOvertake.InputExperience = this.onceOvertake.QueuedPoints;
            }
            this.onceOvertake.QueuedPoints = 0;
        }

        if (this.onceDistance && this.onceDistance.QueuedPoints > 0)
        {
            this.pointsTotal += this.onceDistance.QueuedPoints;
            this.onceDistance.QueuedPoints = 0;
        }

        if (this.onceTime && this.onceTime.QueuedPoints > 0)
        {
            this.pointsTotal += this.onceTime.QueuedPoints;
            this.onceTime.QueuedPoints = 0;
        }

        // Flooring turns 12.9 into 12; the same integer is also stored in
        // GamePlayHandler.resultingPoint.
        this.finalPoints = this.gp.resultingPoint = Mathf.FloorToInt(this.pointsTotal);

        if (this.visualize)
        {
            this.vis.setScore(this.finalPoints);
            // Shown as 1 + sum, matching the (1 + multiplier) factor used in the gain.
            this.vis.setMultiplier(1.0f + this.finalMultiplier);
        }
    }
}
