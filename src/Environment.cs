using UnityEngine;

/// <summary>
/// Keeps the sky dome under this object on the ground plane with a fixed rotation, so it never
/// tilts or drifts away.
/// </summary>
public class Environment : MonoBehaviour
{
	public Transform Dome;
	[HideInInspector] public Transform reference;

	private Vector3 pos;
	private Quaternion rot;

	void Start()
	{
		// Without a dome the component removes itself. Destroy takes effect after Start, so this
		// Start still finishes, and it is disabled so that Update does not run on the missing dome.
		if (!Dome)
		{
			Destroy(this);
			enabled = false;
		}

		reference = transform;
		rot = Quaternion.identity;

	}
	void Update()
	{
		pos = new Vector3(reference.position.x, 0, reference.position.z);
		Dome.position = pos;
		Dome.rotation = rot;

	}

}
