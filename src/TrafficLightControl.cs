using UnityEngine;
using System.Collections;

public class TrafficLightControl : MonoBehaviour {
	
	public TrafficLight[] hLight;
	public TrafficLight[] vLight;
	public TrafficLight[] tLight;
	
	bool useThirdDirection;
	
	/// <summary>
	/// With no third direction the two axes are paired in random order; with three, each ordering
	/// gets roughly 30/30/40 percent of the 0..99 roll.
	/// </summary>
	void Start () {
		useThirdDirection = (tLight.Length > 0);
		
		if(!useThirdDirection){
			int rnd = Random.Range(0,100);
			StartCoroutine((rnd < 50)
				? dualDirectionControl(vLight,hLight)
				: dualDirectionControl(hLight, vLight));
		}else{
			int rnd = Random.Range(0,100);
			if(rnd < 30) StartCoroutine(threeDirectionControl(vLight,hLight,tLight));
			if(rnd >= 30 && rnd <60) StartCoroutine(threeDirectionControl(hLight,vLight,tLight));
			if(rnd >= 60) StartCoroutine(threeDirectionControl(tLight,hLight,vLight));
		}
	}
	
	IEnumerator dualDirectionControl(TrafficLight[] dirA,TrafficLight[] dirB){
		/// red
		foreach (TrafficLight tl in dirA)  tl.State = TrafficLight.States.Stop;
		// 3 s all-red gap before the other axis turns green.
		yield return new WaitForSeconds(3);// let others go
		/// green
		foreach (TrafficLight tl in dirB)  tl.State = TrafficLight.States.Go;
		// One full cycle is 3 + 17 + 3 + 17 = 40 s for two directions.
		yield return new WaitForSeconds(17); // wait until other traffic cleared intersection
		/// red
		foreach (TrafficLight tl in dirB)  tl.State = TrafficLight.States.Stop;
		yield return new WaitForSeconds(3);// let others go
		/// green
		foreach (TrafficLight tl in dirA)  tl.State = TrafficLight.States.Go;
		yield return new WaitForSeconds(17); // wait until other traffic cleared intersection
		
		// reiteration
		StartCoroutine(dualDirectionControl(dirA,dirB));
	}
	
	
	IEnumerator threeDirectionControl(TrafficLight[] dirA,TrafficLight[] dirB,TrafficLight[] dirC){
		//red
		foreach (TrafficLight tl in dirA)  tl.State = TrafficLight.States.Stop;
		foreach (TrafficLight tl in dirC)  tl.State = TrafficLight.States.Stop;
		yield return new WaitForSeconds(3); // let others pass
		//green
		foreach (TrafficLight tl in dirB)  tl.State = TrafficLight.States.Go;
		yield return new WaitForSeconds(17); // wait until traffic passed
		// red
		foreach (TrafficLight tl in dirB)  tl.State = TrafficLight.States.Stop;
		foreach (TrafficLight tl in dirC)  tl.State = TrafficLight.States.Stop;		
		yield return new WaitForSeconds(3); // let others pass
		//green
		foreach (TrafficLight tl in dirA)  tl.State = TrafficLight.States.Go;
		yield return new WaitForSeconds(17); // wait until traffic passed
		// red
		foreach (TrafficLight tl in dirA)  tl.State = TrafficLight.States.Stop;
		foreach (TrafficLight tl in dirB)  tl.State = TrafficLight.States.Stop;
		yield return new WaitForSeconds(3); // let others pass
		//green
		foreach (TrafficLight tl in dirC)  tl.State = TrafficLight.States.Go;		
		yield return new WaitForSeconds(17); // wait until traffic passed		
		
		// reiteration
		StartCoroutine(threeDirectionControl(dirA,dirB,dirC));
	}
}
