using UnityEngine;

/// <summary>
/// Empty component; it has no behaviour.
/// </summary>
public class UiBuilder : MonoBehaviour
{
	// Use this for initialization
	void Start ()
	{
	}

	// Update is called once per frame
	void Update ()
	{

	}
}
