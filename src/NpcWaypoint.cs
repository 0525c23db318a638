/*
 * Holds the settings for one waypoint in a doubly linked chain of NPC route points: its
 * neighbours, a wait order, a blinker effect and a speed limit in km/h.
 */
using UnityEngine;

public class NpcWaypoint : MonoBehaviour
{
	public bool Vertical = true;
	public NpcWaypoint LastChainLink;
	public NpcWaypoint NextChainLink;

	public Orders Order;
	public bool driveExact;
	public bool minimizeNearCheck;
	
	public FxOrders FxOrder;

	public float KmhLimit = 50;

	[HideInInspector]
	public bool isZoneClear = true;
	
	public enum Orders
	{
		None,
		WaitForTime,
		WaitForFree
	}

	public enum FxOrders
	{
		None,
		BlinkLeft,
		BlinkRight,
		DisableBlinker
	}
}
