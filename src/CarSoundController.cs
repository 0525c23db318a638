/*
 * Drives a car's engine and effect sounds from drivetrain, input and collision data. Start
 * configures every audio slot through setupAudioNode, mutes and stops all sources, and launches
 * startingDelay, which plays the start clip and then unmutes and starts the loops shortly before
 * that clip ends. Each FixedUpdate copies speed, throttle and two RPM factors into fields, and the
 * CalculateAudio methods turn them into volume and pitch. Update handles brake volume and arms the
 * brake split effect. The collision callbacks trigger crash and scrape sounds, using volumes
 * derived from impact speed and angle.
 */
using UnityEngine;
using System.Collections;

public class CarSoundController : MonoBehaviour
{
	public CarAudioRanged On;

	public IdleTypes IdleType;
	public CarAudioRanged Idle;

	public BlendTypes BlendingType;
	public CarAudioRanged Blend;
	/// <summary>
	/// Holds the runtime pressure and pop-off state shared by the TurboInjection and TurboCharged
	/// blend modes.
	/// </summary>
	public BlendTypeTurboCharge TurboCharge;

	public CarAudioRanged Exhaust;

	public CarAudioSimple StartEngine;
	public CarAudioSimple Brake;
	public CarAudioSimple BrakeSplitFx;
	public CarAudioSimple Skid;
	public CarAudioSimple CrashFast;
	public CarAudioSimple CrashSlow;
	public CarAudioSimple Scrape;
	public CarAudioCurved Rolling;

	/// <summary>
	/// Passed factorRpm through Evaluate01 to get the exhaust volume.
	/// </summary>
	public Range ExhaustVolume = new Range() { Min = 0.8f, Max = 1f };
	/// <summary>
	/// Fraction of the start clip still left when the engine loops begin; with a 2 s clip and 0.2,
	/// the loops start after 1.6 s.
	/// </summary>
	public float StartBlendFactor = 0.2f;

	[HideInInspector] public CarController carController;
	private Drivetrain drivetrain;
	private Axles axles;
	private CarBehavior carBehavior;

	private Range volumeExhaustRange;

	/// <summary>
	/// Raw ratio rpm / maxRPM, so it is above 0 at idle. With max 6800 and rpm 3800 it is about
	/// 0.56.
	/// </summary>
	private float factorRpm;
	/// <summary>
	/// RPM normalised between minRPM and maxRPM. With min 800, max 6800 and rpm 3800 it is 0.5.
	/// </summary>
	[HideInInspector] public float factorRpmAbs;
	private float gas;
	private float velo;

	/// <summary>
	/// Crash loudness from the latest OnCollisionEnter, in 0..1.
	/// </summary>
	private float volumeFactor;
	/// <summary>
	/// Set once drivetrain.velo reaches 4.5 and cleared while the split effect fades, so the effect
	/// fires at most once per speed-up.
	/// </summary>
	private bool brakeSplitCharged;

	public bool blinkerAudioIsUsable = true;
	public BlinkAudio blinker;

	public enum IdleTypes
	{
		Classic,
		Muscle,
		Balanced
	}

	public enum BlendTypes
	{
		None,
		Transmission,
		TransmissionReverseOnly,
		TurboInjection,
		TurboCharged
	}

	/// <summary>
	/// Muted and stopped in Start, then unmuted in startingDelay. The unmute loop skips entries
	/// whose component was destroyed by setupAudioNode, because that destroy only completes at the
	/// end of the frame.
	/// </summary>
	public AudioSource[] allSources;

	private void Start()
	{
		drivetrain = GetComponent<Drivetrain>();
		axles = GetComponent<Axles>();
		carBehavior = GetComponent<CarBehavior>();
		carController = carBehavior.carControl;

		// Each call passes exactly one non-null slot. Mute is true so that nothing sounds before
		// startingDelay unmutes.
		setupAudioNode(null, On, null, true);
		setupAudioNode(null, Idle, null, true);
		setupAudioNode(null, Blend, null, true);
		setupAudioNode(null, TurboCharge.PopOff, null, true);
		setupAudioNode(null, Exhaust, null, true);
		setupAudioNode(StartEngine, null, null, true);
		setupAudioNode(Brake, null, null, true);
		setupAudioNode(BrakeSplitFx, null, null, true);
		setupAudioNode(Skid, null, null, true);
		setupAudioNode(CrashFast, null, null, true);
		setupAudioNode(CrashSlow, null, null, true);
		setupAudioNode(Scrape, null, null, true);
		setupAudioNode(null, null, Rolling, true);

		foreach (var item in allSources)
		{
			item.mute = true;
			item.Stop();
		}

		// Attaches the scrape particle prefab at the car's origin; the collision callbacks move it
		// to the contact point.
		GameObject scrape = Instantiate(Resources.Load<GameObject>("Effects/scrapeFx"));
		scrape.transform.parent = transform;
		scrape.transform.localPosition = Vector3.zero;
		Scrape.Pfx = scrape.GetComponent<ParticleSystem>();

		StartCoroutine(startingDelay());

	}

	/// <summary>
	/// The waits split the start clip: the loops begin while its last StartBlendFactor share still
	/// plays, so the two overlap. After the clip finishes, its source is destroyed and the
	/// references are cleared.
	/// </summary>
	private IEnumerator startingDelay()
	{
		if (!StartEngine.Source.isPlaying)
        {
			StartEngine.Source.mute = false;
			StartEngine.Source.Play();
		}

		yield return new WaitForSeconds(StartEngine.Source.clip.length - StartEngine.Source.clip.length * StartBlendFactor);

		foreach (var item in allSources)
		{
			if (item)
			{
				item.mute = false;
			}
		}

		On.Source.Play();
		Idle.Source.Play();
		if (Brake.enabled)
			Brake.Source.Play();
		if (Skid.enabled)
			Skid.Source.Play();

		if (Rolling.enabled)
			Rolling.Source.Play();

		if (Blend.enabled)
			Blend.Source.Play();

		if (Exhaust.enabled)
			Exhaust.Source.Play();

		// Split effect starts silent; CalculateAudioSplitFx plays it on demand.
		if (BrakeSplitFx.enabled)
			BrakeSplitFx.Source.volume = 0f;

		while (StartEngine.Source.isPlaying)
		{
			yield return new WaitForEndOfFrame();
		}

		Destroy(StartEngine.Source);
		StartEngine.Source = null;
		StartEngine.Clip = null;
	}

	private void Update()
	{
		if (Brake.enabled)
			Brake.Source.volume = Mathf.Clamp01(carController.brake * Mathf.Abs(AverageWheelVelo()) * 0.1f) * Brake.Volume;

		if (drivetrain.velo >= 4.5f) brakeSplitCharged = true;
	}

	/// <summary>
	/// Arithmetic mean of wheelTireVelo over axles.allWheels; with no wheels the division is 0/0.
	/// </summary>
	private float AverageWheelVelo()
	{
		float rv = 0f;

		foreach (var item in axles.allWheels)
        {
			rv += item.wheelTireVelo;
        }

		return rv / axles.allWheels.Length;
	}

	private void FixedUpdate()
	{
		// Time.deltaTime read in the methods called from here returns the fixed step.
		velo = drivetrain.velo;
		gas = drivetrain.throttle;
		factorRpm = drivetrain.rpm / drivetrain.maxRPM;
		factorRpmAbs = (drivetrain.rpm - drivetrain.minRPM) / (drivetrain.maxRPM - drivetrain.minRPM);

		CalculateAudioOn();
		CalculateAudioIdle();
		CalculateAudioBlend();

		if (Exhaust.enabled)
			CalculateAudioExhaust();

		if (BrakeSplitFx.enabled)
			CalculateAudioSplitFx();

		if (Skid.enabled)
			CalculateAudioSkid();

		if (Rolling.enabled)
			CalculateAudioRolling();
	}

	private void CalculateAudioOn()
	{
		// The 0.2 term keeps the On layer audible off throttle. With Volume 1 and factorRpm 0.5 it
		// gives 0.6 at full gas and 0.1 at zero.
		On.Source.volume = Mathf.Clamp01((gas * On.Volume * factorRpm) + (On.Volume * 0.2f * factorRpm));
		On.Source.pitch = Mathf.Clamp((On.Pitch.Evaluate01(factorRpmAbs)), 0f, 5f);
	}

	private void CalculateAudioIdle()
	{
		// Classic fades idle out as gas rises. Muscle subtracts factorRpmAbs and caps at 0.5 (gas
		// 0, Volume 1, abs 0.3 gives 0.7, capped to 0.5) and clamps pitch to the Pitch range.
		// Balanced only halves at full gas.
		switch (IdleType)
		{
			case IdleTypes.Classic:
				Idle.Source.volume = Mathf.Clamp01((1f - gas) * Idle.Volume * factorRpm);
				Idle.Source.pitch = Mathf.Clamp(Idle.Pitch.Evaluate01(factorRpmAbs), 0f, 5f);
				break;
			case IdleTypes.Muscle:
				Idle.Source.volume = Mathf.Clamp((1f - gas) * Idle.Volume - (factorRpmAbs), 0f, 0.5f);
				Idle.Source.pitch = Mathf.Clamp(Idle.Pitch.Evaluate01(factorRpmAbs), Idle.Pitch.Min, Idle.Pitch.Max);
				break;
			case IdleTypes.Balanced:
				Idle.Source.volume = Mathf.Clamp01((1f - (gas * 0.5f)) * Idle.Volume * factorRpm);
				Idle.Source.pitch = Mathf.Clamp(Idle.Pitch.Evaluate01(factorRpmAbs), 0f, 5f);
				break;
		}
	}

	private void CalculateAudioBlend()
	{
		// None has no case, so the Blend source keeps its setup values.
		switch (BlendingType)
		{
			case BlendTypes.TransmissionReverseOnly:
				// Sounds only while drivetrain.gear is 0; in any other gear, volume and pitch are
				// 0.
				Blend.Source.volume = (drivetrain.gear == 0) ? Mathf.Clamp01((gas * Blend.Volume * factorRpm) + (Blend.Volume * 0.2f * factorRpm)) : 0f;
				Blend.Source.pitch = (drivetrain.gear == 0) ? Blend.Pitch.Evaluate01(factorRpm) : 0f;
				break;
			case BlendTypes.Transmission:
				Blend.Source.volume = Mathf.Clamp01((gas * Blend.Volume * factorRpm) + (Blend.Volume * 0.2f * factorRpm));
				Blend.Source.pitch = Mathf.Clamp(Blend.Pitch.Evaluate01(factorRpm), 0f, 5f);
				break;
			case BlendTypes.TurboInjection:
				// Pressure rises by PressureLoadTime per second while the conditions hold, and
				// falls by 4 per second once the key is released or gas drops below 0.5. With a
				// 0.02 s step and load time 1, that is 0.02 up and 0.08 down per step. In other
				// cases it holds.
				if (carController.accelKey && drivetrain.gear > 1 && gas > 0.5f && TurboCharge.pressure < 1f)
                {
					TurboCharge.pressure += Time.deltaTime * TurboCharge.PressureLoadTime;
                }
                else
                {
					if (!carController.accelKey || gas < 0.5f)
                    {
						if (TurboCharge.pressure > 0f)
						{
							TurboCharge.pressure -= Time.deltaTime * 4f;
						}
					}
				}

				Blend.Source.volume = Mathf.Clamp01(Blend.Volume * TurboCharge.pressure);
				Blend.Source.pitch = Blend.Pitch.Evaluate01(factorRpmAbs);
				break;
			case BlendTypes.TurboCharged:
				// Adds an RPM threshold to the spool condition. Above 0.9 pressure the pop-off is
				// armed.
				if (carController.accelKey && drivetrain.gear > 1 && gas > 0.5f && drivetrain.rpm > TurboCharge.EngageRpm && TurboCharge.pressure < 1f)
                {
					TurboCharge.pressure += Time.deltaTime * TurboCharge.PressureLoadTime;
					TurboCharge.canPop = TurboCharge.pressure > 0.9f;
				}
                else
                {
					if (!carController.accelKey || gas < 0.5f)
                    {
						if (TurboCharge.pressure > 0f)
						{
							// Fires once the armed pressure decays below 0.3, with a random pitch
							// in the PopOff range. It zeroes the pressure and disarms, so each
							// spool-up pops at most once.
							if (TurboCharge.canPop && TurboCharge.pressure < 0.3f && TurboCharge.PopOff.Source)
                            {
								TurboCharge.PopOff.Source.pitch = Random.Range(TurboCharge.PopOff.Pitch.Min, TurboCharge.PopOff.Pitch.Max);
								TurboCharge.PopOff.Source.Play();
								TurboCharge.pressure = 0f;
								TurboCharge.canPop = false;
							}
							TurboCharge.pressure -= Time.deltaTime * 4f;
						}
                    }
				}
				
				// Volume and pitch both come from the TurboCharge ranges at the current pressure.
				Blend.Source.volume = TurboCharge.Volume.Evaluate01(TurboCharge.pressure);
				Blend.Source.pitch = TurboCharge.Pitch.Evaluate01(TurboCharge.pressure);
				break;
		}
	}

	private void CalculateAudioExhaust()
	{
		Exhaust.Source.volume = ExhaustVolume.Evaluate01(factorRpm);
		Exhaust.Source.pitch = Exhaust.Pitch.Evaluate01(factorRpmAbs);
	}

	private void CalculateAudioSplitFx()
	{
		// Volume is 0.5 − velo/16, and pitch is 0.5 + velo/5 clamped to 1.25..2.5. At velo 4.5
		// they are about 0.22 and 1.4; from velo 8 up the volume is at or below 0.
		if (velo > 0.45f && brakeSplitCharged && carController.brakeKey)
        {
			if (!BrakeSplitFx.Source.isPlaying)
				BrakeSplitFx.Source.Play();

			BrakeSplitFx.Source.volume = Mathf.Clamp((0.5f - (velo / 16f)), -1f, 0.5f);
			BrakeSplitFx.Source.pitch = Mathf.Clamp((0.5f + (velo / 5f)), 1.25f, 2.5f);
        }
        else
        {
			// Fades out at 0.5 per second and disarms. Update re-arms only when speed again
			// reaches 4.5.
			if (BrakeSplitFx.Source.volume > 0f)
            {
				BrakeSplitFx.Source.volume -= Time.deltaTime * 0.5f;
				brakeSplitCharged = false;
			}
		}
	}

	private void CalculateAudioSkid()
	{
		// Only runs in gears above 0; otherwise the skid volume keeps its last value.
		if (drivetrain.gear > 0)
        {
			float rv = 0f;
			foreach (var item in axles.allWheels)
            {
				rv += item.slipVelo;
			}
			// A fixed quarter of the summed slip. A mean slip of 10 across four wheels gives a
			// volume of 0.3775, capped at Skid.Volume.
			rv *= 0.25f;

			Skid.Source.volume = Mathf.Clamp(rv * 0.03775f, 0f, Skid.Volume);
			Skid.Source.pitch = Skid.Pitch;

			// Volumes at or below 0.01 are forced to 0 to silence faint hiss.
			if (Skid.Source.volume <= 0.01f)
				Skid.Source.volume = 0f;
		}
	}

	private void CalculateAudioRolling()
	{
		// Both curves are evaluated at the car's km/h.
		Rolling.Source.volume = Rolling.Volume.Evaluate(carBehavior.kmh);
		Rolling.Source.pitch = Rolling.Pitch.Evaluate(carBehavior.kmh);
	}

	/// <summary>
	/// Fixed volume and pitch. setupAudioNode sets enabled only when both Source and Clip are
	/// assigned.
	/// </summary>
	[System.Serializable]
	public class CarAudioSimple
	{
		[HideInInspector] public bool enabled;

		public AudioSource Source;
		public AudioClip Clip;
		public ParticleSystem Pfx;

		public float Volume = 1f;
		public float Pitch = 1f;
	}
	/// <summary>
	/// Pitch is a range that the Calculate methods sample with Evaluate01, and setup starts at
	/// Pitch.Min.
	/// </summary>
	[System.Serializable]
	public class CarAudioRanged
	{
		[HideInInspector] public bool enabled;

		public AudioSource Source;
		public AudioClip Clip;

		public float Volume = 1f;
		public Range Pitch = new Range() { Min = 0.8f, Max = 1.2f };
	}
	/// <summary>
	/// Volume and pitch curves keyed by speed in km/h, and setup evaluates them at 0.
	/// </summary>
	[System.Serializable]
	public class CarAudioCurved
	{
		[HideInInspector] public bool enabled;

		public AudioSource Source;
		public AudioClip Clip;

		public AnimationCurve Volume;
		public AnimationCurve Pitch;
	}
	[System.Serializable]
	public class BlendTypeTurboCharge
	{
		public Range Volume;
		public Range Pitch;
		[HideInInspector] public float pressure;
		[HideInInspector] public bool canPop;
		public float EngageRpm = 4000f;
		public float PressureLoadTime = 1f;
		public CarAudioRanged PopOff;
	}
	[System.Serializable]
	public class BlinkAudio
    {
		public AudioSource On;
		public AudioSource Off;
		public AudioSource Loop;
	}

	private void OnCollisionEnter(Collision collInfo)
    {
		// Ignores hits whose first contact collider is on the Wheel layer. Loudness is speed × 0.1
		// times 0.3 + |cos| between the impact direction and the normal, each clamped. At 12 m/s
		// head-on this gives 1.0 and a fast crash; a glancing hit gives at most 0.3.
		if (collInfo.contacts.Length > 0 && collInfo.contacts[0].thisCollider.gameObject.layer != LayerMask.NameToLayer("Wheel"))
        {
			volumeFactor = Mathf.Clamp01(collInfo.relativeVelocity.magnitude * 0.1f);
			volumeFactor *= Mathf.Clamp01(0.3f + Mathf.Abs(Vector3.Dot(collInfo.relativeVelocity.normalized, collInfo.contacts[0].normal)));

			if (volumeFactor > 0.9f)
            {
				if (CrashFast.enabled && !CrashFast.Source.isPlaying)
				{
					CrashFast.Source.volume = Mathf.Clamp01(volumeFactor * CrashFast.Volume);
					CrashFast.Source.Play();

					if (CrashFast.Pfx && !CrashFast.Pfx.isPlaying)
					{
						CrashFast.Pfx.transform.position = collInfo.contacts[0].point;
						CrashFast.Pfx.transform.rotation = Quaternion.LookRotation(collInfo.contacts[0].normal);
						CrashFast.Pfx.Play();
					}
				}
            }

			// Unlike CrashFast, this has no threshold and also plays alongside fast crashes.
			if (CrashSlow.enabled && !CrashSlow.Source.isPlaying)
			{
				CrashSlow.Source.volume = Mathf.Clamp01(volumeFactor * CrashSlow.Volume);
				CrashSlow.Source.Play();

				if (CrashSlow.Pfx && !CrashSlow.Pfx.isPlaying)
				{
					CrashSlow.Pfx.transform.position = collInfo.contacts[0].point;
					CrashSlow.Pfx.transform.rotation = Quaternion.LookRotation(collInfo.contacts[0].normal);
					CrashSlow.Pfx.Play();
				}
			}

			if (Scrape.enabled && !Scrape.Source.isPlaying)
			{
				// On first contact, scrape uses the full speed (factor 1) and does not loop.
				// Particles only appear above 10 km/h.
				Scrape.Source.volume = SetScrapeVolume(collInfo, 1f);
				Scrape.Source.loop = false;
				Scrape.Source.Play();

				if (Scrape.Pfx && !Scrape.Pfx.isPlaying && carBehavior.kmh > 10f)
                {
					Scrape.Pfx.transform.position = collInfo.contacts[0].point;
					Scrape.Pfx.Play(true);
                }
			}
		}
	}

	/// <summary>
	/// Silences the scrape and ends its looping; the source itself is not stopped.
	/// </summary>
	private void OnCollisionExit()
    {
		if (Scrape.enabled)
		{
			Scrape.Source.volume = 0f;
			Scrape.Source.loop = false;
		}

		if (Scrape.Pfx && Scrape.Pfx.isPlaying)
        {
			Scrape.Pfx.Stop();
        }
    }

	private void OnCollisionStay(Collision collInfo)
    {
		if (!Scrape.enabled)
			return;
		// Divides speed by 10 for sustained contact and loops, so ongoing scraping is quieter than
		// the initial hit.
		Scrape.Source.volume = SetScrapeVolume(collInfo, 10f);
		Scrape.Source.loop = true;
		if (!Scrape.Source.isPlaying)
			Scrape.Source.Play();
	}

	/// <summary>
	/// Louder for tangential contact: the result is speed / factor × (1 − |cos|). Relative speed 5,
	/// factor 10 and cos 0.2 give 0.4 × Scrape.Volume. With no contacts it is 0.
	/// </summary>
	private float SetScrapeVolume(Collision collInfo, float factor)
    {
		var speed = collInfo.relativeVelocity.magnitude / factor;
		var dot = 0f;
		if (collInfo.contacts.Length > 0)
		{
			dot = 1f - Mathf.Abs(Vector3.Dot(collInfo.contacts[0].normal, collInfo.relativeVelocity.normalized));
		}

		return Mathf.Clamp01(speed * dot * Scrape.Volume);
	}
	/// <summary>
	/// Configures only the first non-null slot. A slot missing either Source or Clip loses its
	/// source component and clip, so later code must check enabled before touching Source.
	/// </summary>
	private void setupAudioNode(CarAudioSimple simple, CarAudioRanged ranged, CarAudioCurved curved, bool mute)
	{
		if (simple != null)
		{
			simple.enabled = simple.Source != null && simple.Clip != null;
			if (simple.enabled)
            {
				simple.Source.clip = simple.Clip;
				simple.Source.volume = simple.Volume;
				simple.Source.pitch = simple.Pitch;
				simple.Source.mute = mute;
            }
            else
            {
				if (simple.Source)
                {
					Destroy(simple.Source);
				}
				if (simple.Clip)
                {
					simple.Clip = null;
				}
			}
		}
		else if (ranged != null)
		{
			ranged.enabled = ranged.Source != null && ranged.Clip != null;
			if (ranged.enabled)
			{
				ranged.Source.clip = ranged.Clip;
				ranged.Source.volume = ranged.Volume;
				ranged.Source.pitch = ranged.Pitch.Min;
				ranged.Source.mute = mute;
			}
			else
			{
				if (ranged.Source)
				{
					Destroy(ranged.Source);
				}
				if (ranged.Clip)
				{
					ranged.Clip = null;
				}
			}
		}
		else if (curved != null)
		{
			curved.enabled = curved.Source != null && curved.Clip != null;
			if (curved.enabled)
			{
				curved.Source.clip = curved.Clip;
				curved.Source.volume = curved.Volume.Evaluate(0f);
				curved.Source.pitch = curved.Pitch.Evaluate(0f);
				curved.Source.mute = mute;
			}
			else
			{
				if (curved.Source)
                {
					Destroy(curved.Source);
				}
				if (curved.Clip)
				{
					curved.Clip = null;
				}
			}
		}
	}

	private void printStats(float fac, float facAbs)
    {
		// Each value is rounded to two decimals for a single debug log line.
		print("Factor(Abs): " + (Mathf.Round(fac * 100)) / 100 + "(" + (Mathf.Round(facAbs * 100)) / 100 + ")" + " On: [V: " + ((Mathf.Round(On.Source.volume * 100)) / 100) + " / P: " + ((Mathf.Round(On.Source.pitch * 100)) / 100) + "] Idle: [V: " + ((Mathf.Round(Idle.Source.volume * 100)) / 100) + " / P: " + ((Mathf.Round(Idle.Source.pitch * 100)) / 100) + "] Blend: [V: " + ((Mathf.Round(Blend.Source.volume * 100)) / 100) + " / P: " + ((Mathf.Round(Blend.Source.pitch * 100)) / 100) + "]");
	}
}
