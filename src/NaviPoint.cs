/*
 * Watches for the player entering and then leaving a trigger area on the XZ plane, either a
 * rectangle or a circle of radius 1. On leaving, it spawns a hint prefab: the Direction hint if
 * the player faces within 100° of this point's forward, otherwise the wrong-way hint when
 * CanPassedWrong allows it. The enter and leave flags then reset, so each pass triggers once.
 */
using UnityEngine;

public class NaviPoint : MonoBehaviour
{
	private Vector2 origin
	{
		get { return new Vector2(transform.position.x, transform.position.z); }
	}
	private Vector2 actor
	{
		get { return gPlayer.ActorPosition2D; }
	}
	public bool Inside
	{
		get
		{
			if (Rectangular)
			{
				rx = TriggerSize.x / 2f;
				ry = TriggerSize.y / 2f;

				// Centering the box on the actor instead of the point gives the same result,
				// because the test is symmetric.
				return (origin.x >= actor.x - rx && origin.x <= actor.x + rx && origin.y >= actor.y - ry && origin.y <= actor.y + ry);
			}
			else
			{
				return (Vector2.Distance(actor, origin) <= radius);
			}
		}
	}

	public Directions Direction;
	public bool CanPassedWrong = true;
	[HideInInspector] public NaviHint hint;
	public bool Rectangular = true;
	public Vector2 TriggerSize = Vector2.one;
	private float radius = 1f;

	private GamePlayHandler gp;
	private bool hasLeft;
	private bool wasInside;
	private float rx;
	private float ry;

	void Start()
	{
		gp = GameObject.Find("Supervisor").GetComponent<GamePlayHandler>();
	}

	private void Update()
	{
		if (!wasInside && Inside)
		{
			wasInside = true;
		}

		if (wasInside && !Inside)
		{
			hasLeft = true;
		}

		// While an earlier hint still exists, no new one spawns. A hint destroys itself, which
		// frees this slot.
		if (!hint && hasLeft)
		{
			if (Vector3.Angle(gp.pTrans.forward, transform.forward) < 100f)
			{
				switch (Direction)
				{
					case Directions.Straigth:
						hint = Instantiate(Resources.Load<NaviHint>("UI/Navi/hint_straight"));
						break;
					case Directions.TurnLeft:
						hint = Instantiate(Resources.Load<NaviHint>("UI/Navi/hint_left"));
						break;
					case Directions.TurnRight:
						hint = Instantiate(Resources.Load<NaviHint>("UI/Navi/hint_right"));
						break;
					case Directions.SlowDown:
						hint = Instantiate(Resources.Load<NaviHint>("UI/Navi/hint_slow"));
						break;
				}
			}
			else
            {
				if (CanPassedWrong)
					hint = Instantiate(Resources.Load<NaviHint>("UI/Navi/hint_wrong"));
			}
		}

		if (hasLeft)
			wasInside = hasLeft = false;
	}

	public enum Directions
    {
		Straigth,
		TurnLeft,
		TurnRight,
		SlowDown
	}
}
