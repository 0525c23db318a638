using UnityEngine;

/// <summary>
/// The friction curve of the project's own wheel collider: the tyre force for a slip. It rises from
/// nothing to its extremum, falls off to the asymptote and stays there. Only the slip's size counts;
/// the callers apply its sign.
/// </summary>
public class LegacyWheelFrictionCurve
{
	#region Private

	float extremumSlip = 1.0f;
	float extremumValue = 20000.0f;
	float asymptoteSlip = 2.0f;
	float asymptoteValue = 10000.0f;

	#endregion

	/// <summary>
	/// Below the extremum the force eases into its peak; between extremum and asymptote it blends
	/// smoothly down. For example, a slip of 0.5 gives 15000 and 1.5 gives 15000 as well.
	/// </summary>
	public float Evaluate(float slip)
	{
		float s = Mathf.Abs(slip);
		if (s < extremumSlip)
		{
			float t = s / extremumSlip;
			return extremumValue * t * (2.0f - t);
		}
		if (s < asymptoteSlip)
		{
			float t = (s - extremumSlip) / (asymptoteSlip - extremumSlip);
			return Mathf.Lerp(extremumValue, asymptoteValue, t * t * (3.0f - 2.0f * t));
		}
		return asymptoteValue;
	}
}
