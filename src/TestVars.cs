/*
 * Scratch test bench: at start it fills three key arrays with random strings and prints rarity
 * roll results; each frame it simulates throttle, rpm, torque and fuel drain, and a button prints
 * a player statistic.
 */
using UnityEngine;

public class TestVars : MonoBehaviour {
	
	#region Fuel
	public float Fuel = 1f;
	private float idleConsume;
	private float activeConsume;
	private float consumeRate;
	private float fuelTotal;
	private float fuelTime;
	private float rpmConsumeOffset;
	#endregion
	
	#region Keyvar
	private const string _chars = "ABCDEFGHIJKLMNOPQRSTUVWXYZ0123456789abcdefghijklmnopqrstuvwxyz+/";
	
	public string[] CarPPKey = new string[50];
	public string[] CarKeyOwn = new string[50];
	public string[] CarKeyFalse = new string[50];
	#endregion
	
	#region RPM
	public float throttle;
	public float rpm;
	public float torque;
	public AnimationCurve TorqueSim;
	#endregion
	
	private void Start(){
		for (int i = 0, c = CarPPKey.Length; i < c; i++){
			CarPPKey[i] = generatedRndChar(8);	
		}
		for (int i = 0, c = CarKeyOwn.Length; i < c; i++){
			CarKeyOwn[i] = generatedRndChar(12);
		}
		for (int i = 0, c = CarKeyFalse.Length; i < c; i++){
			CarKeyFalse[i] = generatedRndChar(12);
		}
		fuelTotal = Fuel;
		
		// Integer Range excludes 1001, so roll is 0..1000 and the window 100..300 hits 201 of 1001
		// values, about 20%.
		for (int i = 0, c = 1000; i < c; i++){
			float roll = Random.Range(0,1001);
			bool gift = roll >= 100 && roll <= 300;
			if(gift) print("Rar+");
			else print ("Rar-");
		}
		for (int i = 0, c = 1000; i < c; i++){
			// Same test over 0..10000: 2400..2600 covers 201 of 10001 values, about 2%.
			float roll = Random.Range(0,10001);
			bool gift = roll >= 2400 && roll <= 2600;
			if(gift) print("Epic+");
			else print ("Epic-");
		}
		
		gPlayer.Statistics.TotalTimeDriven = 5;
	}
	
	private void Update(){
		if(Fuel > 0) fuelConsumption();
		
		if(Input.GetKey(KeyCode.UpArrow)) throttle = Mathf.Clamp01(throttle + Time.deltaTime);
		else throttle = 0;
		
		// Throttle climbs 1 per second while held and snaps to 0 on release; rpm floors at 1000,
		// so half throttle gives 3000 and the curve is sampled from 1/6 to 1.
		rpm = Mathf.Max(6000 * throttle, 1000);
		torque = TorqueSim.Evaluate(rpm / 6000);
	}
	
	private void OnGUI(){
		if(GUI.Button(new Rect(Screen.width - 120, Screen.height - 240, 110, 60), "Print Stats"))
			print("TotalTimeDriven: " + gPlayer.Statistics.TotalTimeDriven);
	}
	
	#region Fuel
	private void fuelConsumption(){
		idleConsume 	= Time.unscaledTime * 0.0033f;	
		consumeRate 	= rpm * 0.001f + torque * 0.01f;	
		
		if(Time.time - rpmConsumeOffset > 0.1f) {
			rpmConsumeOffset = Time.time;
		}
		
		// Idle drain alone empties a starting Fuel of 1 after about 303 seconds of unscaled time,
		// after which Update stops calling this.
		Fuel = Mathf.Max(fuelTotal - idleConsume - activeConsume, 0);
		
		fuelTime = Time.unscaledTime;
	}
	
	private string timeFormat(float seconds){
		return seconds.ToString("n1") + "s";	
	}
	#endregion
	#region Keyvar
	private string generatedRndChar(int size){
		string output = string.Empty;
		for (int i = 0, c = size; i < c; i++) output += _chars[Random.Range(0, _chars.Length)];
		return output;
	}
	#endregion
	#region Reward
	private bool wRandomChance(float chance){
		float max = 100000;									//100 -> 100000
		float lwrSum = max * (chance / 100);
		float rndStart = Random.Range(0f, max);
		// Example chance 25: window width 25000; a start of 90000 would run past max, so the
		// window becomes 65000..90000 instead of 90000..115000.
		bool sumSign = rndStart + lwrSum < max;
		Range result = new Range{
						Min = sumSign ? rndStart : rndStart - lwrSum,
						Max = sumSign ? rndStart + lwrSum : rndStart
						};
		float rolledChance = Random.Range(0f, max);
		return result.InsideIncl(rolledChance);									//returns true/false if triggered
	}
	#endregion
}
