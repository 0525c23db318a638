/*
 * Records how fast the attached Rigidbody accelerates. Once forward speed passes 1 km/h it samples
 * speed against elapsed time every half second. When speed exceeds MaxKmh it writes the samples
 * into PerformanceCurve and stops for good. Speed is the absolute local z component of velocity,
 * so driving in reverse counts as well.
 */
using UnityEngine;
using System.Collections.Generic;

[RequireComponent (typeof (Rigidbody))]
public class LegacyPerformanceCheck : MonoBehaviour {
    public float MaxKmh = 100f;
	public AnimationCurve PerformanceCurve = new AnimationCurve();
	
	private bool startRecord = false;
	private bool endRecord = false;
	private List<Keyframe> keyRecords = new List<Keyframe>();
	
	private float tOff, lastStamp;
	private Rigidbody rb;

	void Start () {
	  rb = GetComponent ( typeof ( Rigidbody ) ) as Rigidbody;
	}

	void Update () {
	 
	  if(startRecord && !endRecord) 
	  {
	   float elapsed = Time.time - tOff;
	   	
	   // lastStamp is the time the next sample is due; it starts at 0, so the first frame samples
	   // at once and later samples follow at least 0.5 s apart.
	   if(elapsed > lastStamp) 
	   { keyRecords.Add(new Keyframe(elapsed,velo2Kmh,0,0)); lastStamp = elapsed + 0.5f; }
		  
	   if(velo2Kmh > MaxKmh)
	   {
	    PerformanceCurve.keys = keyRecords.ToArray();
		Debug.Log("[PerformanceChart]: Record ended. (" + elapsed.ToString("n2") + "sec)");
	    endRecord = true;
	   }
	  }
	  else if(!endRecord) {
	   startRecord = velo2Kmh > 1.0f;
		if(startRecord) {
		 Debug.Log("[PerformanceChart]: Start recording..");
		 tOff = Time.time; 
		}
	  } 
	}
	
	private float velo2Kmh {
	 // 3.6 converts metres per second to km/h, e.g. 10 m/s gives 36 km/h.
	 get { float absV = Mathf.Abs(transform.InverseTransformDirection (rb.velocity).z);
		return absV * 3.6f;
	 }
	}
}
