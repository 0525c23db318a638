/*
 * Holds a shared RMS value and uses it to scale rectangles.
 */
using UnityEngine;

public static class gShort {

	private static float rms = 0;

	public static float RMS {
		get { return rms; }
		set { rms = value; }
	}

	public static Rect RmsRect(Rect source, float smallest, float widthOverdrive, float heightOverdrive){
		// With b = clamp(smallest + RMS, 0, 2), x and width scale by b*(1+widthOverdrive); b 0.75
		// with overdrive 1 gives 1.5.
		float bufferRms = Mathf.Clamp(smallest+RMS, 0f, 2f);
		return new Rect(
			source.x * ( bufferRms + bufferRms * widthOverdrive ),
			source.y * ( bufferRms + bufferRms * heightOverdrive ),
			source.width * ( bufferRms + bufferRms * widthOverdrive ),
			source.height * ( bufferRms + bufferRms * heightOverdrive )
		);
	}
}
