/*
 * Defines a zone that tests whether the player's ground-plane position lies inside it, as either
 * an axis-aligned rectangle or a circle, and can spawn a delayed navigation hint once. Positions
 * are compared on x and z and are read fresh on each Inside call.
 */
using UnityEngine;
using System.Collections;

public class PlayerTriggerCheck : MonoBehaviour
{
    public enum IconTypes
    {
        None,
        Default,
        Checkpoint,
        Timer,
        Briefcase,
        Vegetables,
        WoodnBox
    }

    public enum BorderTypes
    {
        None,
        Automatic,
        Parking,
        Line,
        Point
    }

    public IconTypes Icon = IconTypes.Default;
    public BorderTypes Border = BorderTypes.Automatic;
    public float TimeToPass = 30f;
    public NaviPoint.Directions FinishHint;
    public bool AllowFinishHint = true;

    public bool Rectangular = true;
    public Vector2 TriggerSize = Vector2.one;
    private float rx;
    private float ry;
    /// <summary>
    /// Radius for the circular test; Start multiplies it once, so after Start the test uses 1.5.
    /// </summary>
    private float radius = 1f;

    private Vector2 origin
    {
        get
        {
            return new Vector2(this.transform.position.x, this.transform.position.z);
        }
    }

    private Vector2 actor
    {
        get
        {
            return gPlayer.ActorPosition2D;
        }
    }

    public bool Inside
    {
        get
        {
            // Rectangle test: the zone centre must lie within half of TriggerSize of the actor on
            // each axis, which is the same as the actor lying within that distance of the centre.
            // For example, size (4, 2) accepts offsets up to 2 on x and 1 on z, edges included.
            if (this.Rectangular)
            {
                this.rx = this.TriggerSize.x / 2f;
                this.ry = this.TriggerSize.y / 2f;
                return (this.origin.x >= this.actor.x - this.rx && this.origin.x <= this.actor.x + this.rx)
                    && (this.origin.y >= this.actor.y - this.ry && this.origin.y <= this.actor.y + this.ry);
            }
            else
            {
                return Vector2.Distance(this.actor, this.origin) <= this.radius;
            }
        }
    }

    void Start()
    {
        this.radius *= 1.5f;
    }

    public void ShootFinishHint()
    {
        if (this.AllowFinishHint)
        {
            StartCoroutine(this.delayedHint());          
        }
    }

    /// <summary>
    /// Waits 0.8 s of scaled time, spawns the hint prefab that matches FinishHint, then clears
    /// AllowFinishHint so later ShootFinishHint calls do nothing. Any other direction only logs a
    /// warning, but the flag is still cleared.
    /// </summary>
    IEnumerator delayedHint()
    {
        yield return new WaitForSeconds(0.8f);

        switch (this.FinishHint)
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
                Debug.LogWarning("[Zone '" + this.name + "']: Try to shoot a invalid NaviHint case! ('"+FinishHint.ToString()+"' can not be a FinishHint).");
                break;
        }

        this.AllowFinishHint = false;
    }
}
