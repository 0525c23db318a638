/*
 * Plays a looping base music bed and, after random waits, a mix track chosen by weight, introduced
 * by a short tune clip, faded in, held for its loops and faded out. Start expands each mix's
 * weight into weightToIndex. allowMixTimer then sets itsTimeToMix, Update starts playSpecificMix
 * when no mix is playing, and that coroutine restarts the timer when it ends. dampVolumeNow
 * briefly lowers masterMusicVolume, which every mix volume is multiplied by. PlaySound plays cue
 * sounds by a numeric type.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class GameMusicControl : MonoBehaviour 
{
	[System.Serializable]
	public class AudioNodeData
	{
		public string LoadName = string.Empty;
		[HideInInspector]
		public AudioSource Source;
		public float VolumeMax = 0.5f;
		public float Pitch = 1f;
		public int Weight = 1;
		public bool Loop;
		public int LoopTimes = 2;
		public int FadeTime = 6;
		[HideInInspector]
		public float totalPlayTime;
	}
	
	public AudioNodeData BaseNode;
	AudioSource MusicBed;
	
	public AudioNodeData TryFailed;
	public AudioNodeData ThrowMessage;
	public AudioNodeData Hint;
	public AudioNodeData Warning;
	public AudioNodeData DoneOptional;
	public AudioNodeData DoneMainStep;
	public AudioNodeData DoneSubStep;
	public AudioNodeData FailOptional;
	public AudioNodeData FuelWarning;
	public AudioNodeData VoiceWarning;
	public AudioNodeData FatalCrash;
	
	public AudioNodeData[] MixNodes;
	
	[HideInInspector]
	public AudioNodeData TuneIn;
	GamePlayHandler gp;

	[HideInInspector]
	public List<AudioNodeData> availableMixes;
	[HideInInspector]
	public List<int> weightToIndex;
	
	bool itsTimeToMix = false;
	bool mixIsPlaying = false;
	bool dampingRuns = false;
	int lastMixIndex = -1;
	int collectedWeights = 0;
	int currentMixIndex;
	float masterMusicVolume = 1f;
	
	void Start()
	{
		gp = FindObjectOfType<GamePlayHandler>();
		MusicBed = Instantiate(Resources.Load<AudioSource>("Music/" + BaseNode.LoadName));
		MusicBed.loop = true;
		MusicBed.volume = BaseNode.VolumeMax;
		MusicBed.transform.parent = transform;
		MusicBed.Play();
		
		for(int i = 0, ii = MixNodes.Length; i < ii ; i++)
		{
			// Each value is raised to at least 1, so every mix gets an entry in weightToIndex and
			// the fade-out never divides by zero.
			MixNodes[i].FadeTime = Mathf.Max(MixNodes[i].FadeTime, 1);
			MixNodes[i].Weight = Mathf.Max(MixNodes[i].Weight, 1);
			MixNodes[i].LoopTimes = Mathf.Max(MixNodes[i].LoopTimes, 1);
			
			for(int u = MixNodes[i].Weight; u > 0; u--)
			{
				weightToIndex.Add(i);
			}
			collectedWeights += MixNodes[i].Weight;
			availableMixes.Add(MixNodes[i]);
		}
		MixNodes = new AudioNodeData[]{};
		
		TryFailed.Source = newAudioSource(TryFailed);
		ThrowMessage.Source = newAudioSource(ThrowMessage);
		Hint.Source = newAudioSource(Hint);
		Warning.Source = newAudioSource(Warning);
		FuelWarning.Source = newAudioSource(FuelWarning);
		VoiceWarning.Source = newAudioSource(VoiceWarning);
		FatalCrash.Source = newAudioSource(FatalCrash);
		
		// The four step sounds are created only in missions; in other modes their Source stays
		// unset and PlaySound skips them.
		if(gp.GameType == GamePlayHandler.GameTypes.Mission)
		{
			DoneMainStep.Source = newAudioSource(DoneMainStep);
			DoneSubStep.Source = newAudioSource(DoneSubStep);
			DoneOptional.Source = newAudioSource(DoneOptional);
			FailOptional.Source = newAudioSource(FailOptional);
		}

		// With game music off the timer never starts, itsTimeToMix stays false and no mix is ever
		// played.
		if(gSys.Info.GameMusic)
			StartCoroutine(allowMixTimer());
	}
	
	void Update()
	{
		if(itsTimeToMix && !mixIsPlaying)
		{
			// update last mix
			currentMixIndex = validateIndex(weightToIndex[Random.Range(0, weightToIndex.Count)]);
			StartCoroutine(playSpecificMix(availableMixes[currentMixIndex]));
			lastMixIndex = currentMixIndex;
		}
	}
	
	public void dampVolumeNow(float length)
	{
		// A call while a damp is running is ignored, so it neither restarts nor lengthens it.
		if(!dampingRuns)
		{
			dampingRuns = true;
			StartCoroutine(dampVolume(length));
		}
	}
	
	IEnumerator dampVolume(float length)
	{
		float fade = 0f;
		float tOff = Time.time;
		
		// Lerp clamps, so the final pass leaves the volume at 0.4; the whole damp lasts about 0.5
		// s + length + 1 s.
		while(fade <= 1f)
		{
			// Dips from 1 to 0.4 over half a second; the recovery rises from 0.4 and takes one
			// second.
			fade = (Time.time - tOff) * 2f;
			masterMusicVolume = Mathf.Lerp(1f, 0.4f, fade);
			yield return new WaitForEndOfFrame();
		}
		
		yield return new WaitForSeconds(length);
		fade = 0f;
		tOff = Time.time;
		
		while(fade <= 1f)
		{
			fade = (Time.time - tOff);
			masterMusicVolume = Mathf.Lerp(0.4f, 1f, fade);
			yield return new WaitForEndOfFrame();
		}
		dampingRuns = false;
	}
	
	IEnumerator playSpecificMix(AudioNodeData data)
	{
		mixIsPlaying = true;
		
		float tuneDuration = 0f;
		if(TuneIn.Source == null)
		{
			TuneIn.Source = newTuneSource(0.25f, 1f);
			TuneIn.Source.Play();
			tuneDuration = TuneIn.Source.clip.length;
		}
		
		// Waits two thirds of the tune before starting the mix, so they overlap; a 3 s tune gives
		// a 2 s wait and a 1.5 s fade-in.
		yield return new WaitForSeconds(tuneDuration * 0.667f);
		
		callMixNode(data);
		// callMixNode set the volume to VolumeMax, so it is zeroed before Play to start silent.
		data.Source.volume = 0f;
		data.Source.Play();
		
		float fade = 0f; // in
		float tOff = Time.time;
		while(fade <= 1f) 
		{
			fade = (Time.time - tOff) / (tuneDuration * 0.5f);
			data.Source.volume = Mathf.Lerp(0f, data.VolumeMax, fade) * masterMusicVolume;
			yield return new WaitForEndOfFrame();
		}
		
		// Hold time is the full play time minus two fade times; a 40 s clip looped twice with
		// FadeTime 6 holds 68 s, then fades out over 6 s. A negative result skips the hold.
		float absTime = data.totalPlayTime - (data.FadeTime * 2f);
		fade = absTime; // show
		tOff = Time.time;

		while(fade > 0f) 
		{
			fade = absTime - (Time.time - tOff);
			// Set every frame so a damp started during the hold still takes effect.
			data.Source.volume = data.VolumeMax * masterMusicVolume;
			yield return new WaitForEndOfFrame();
		}
		
		fade = 0f;
		tOff = Time.time;
		while(fade <= 1f)
		{
			fade = (Time.time - tOff) / data.FadeTime;
			data.Source.volume = Mathf.Lerp(data.VolumeMax, 0f, fade) * masterMusicVolume;
			yield return new WaitForEndOfFrame();
		}
		
		clearMixNode(TuneIn);
		clearMixNode(data);
		
		// The timer sets itsTimeToMix false right away, before mixIsPlaying is cleared, so Update
		// cannot start another mix at once.
		StartCoroutine(allowMixTimer());
		mixIsPlaying = false;
	}
	
	IEnumerator allowMixTimer()
	{
		float wait = Random.Range(20f, 50f); // 20 to 50
		itsTimeToMix = false;
		yield return new WaitForSeconds(wait);
		itsTimeToMix = true;
	}
	
	/// <summary>
	/// Each type plays its cue only if that Source exists; type 9 uses PlayOneShot so repeats
	/// overlap, while 10 restarts the same clip. Values without a case do nothing.
	/// </summary>
	public void PlaySound(int type)
	{
		switch(type)
		{
			case 0:
				if(TryFailed.Source)
					TryFailed.Source.Play();
				break;
			case 2:
				if(ThrowMessage.Source)
				{
					ThrowMessage.Source.Play();
				}
				break;
			case 3:
				if(Hint.Source)
					Hint.Source.Play();
				break;
			case 4:
				if(Warning.Source)
					Warning.Source.Play();
				break;
			case 5:
				if(DoneMainStep.Source)
					DoneMainStep.Source.Play();
				break;
			case 6:
				if(DoneSubStep.Source)
					DoneSubStep.Source.Play();
				break;
			case 7:
				if(DoneOptional.Source)
					DoneOptional.Source.Play();
				break;
			case 8:
				if(FailOptional.Source)
					FailOptional.Source.Play();
				break;
			case 9:
				if(FuelWarning.Source)
					FuelWarning.Source.PlayOneShot(FuelWarning.Source.clip);
				break;
			case 10:
				if(FuelWarning.Source)
					FuelWarning.Source.Play();
				break;
			case 11:
				if(VoiceWarning.Source)
					VoiceWarning.Source.Play();
				break;
			case 12:
				if(FatalCrash.Source)
					FatalCrash.Source.Play();
				break;
		}
	}
	
	void callMixNode(AudioNodeData data)
	{
		data.Source = Instantiate(Resources.Load<AudioSource>("Music/" + data.LoadName));
		data.Source.loop = data.Loop;
		data.Source.volume = data.VolumeMax;
		data.Source.bypassEffects = true;
		// Used by playSpecificMix to time the hold and fade-out.
		data.totalPlayTime = (data.Source.clip.length * data.LoopTimes);
		data.Source.transform.parent = transform;
		data.Source.transform.localPosition = Vector3.zero;
	}
	
	void clearMixNode(AudioNodeData data)
	{
		Destroy(data.Source.gameObject);
		data.Source = null;
	}
	
	AudioSource newAudioSource(AudioNodeData data)
	{
		// Copies a template object from Resources and sets its clip from LoadName and its volume,
		// pitch and loop from the node.
		GameObject go = Instantiate(Resources.Load("Music/_empty_node")) as GameObject;
		go.GetComponent<AudioSource>().clip = Resources.Load<AudioClip>("Music/" + data.LoadName);
		go.GetComponent<AudioSource>().volume = data.VolumeMax;
		go.GetComponent<AudioSource>().pitch = data.Pitch;
		go.GetComponent<AudioSource>().loop = data.Loop;
		return go.GetComponent<AudioSource>();
	}
	
	AudioSource newTuneSource(float volume, float pitch)
	{
		string tune = "tune-";
		// The integer Random.Range excludes its upper bound, so this yields tune-0 through tune-7.
		tune += Random.Range(0,8).ToString();
		
		GameObject go = Instantiate(Resources.Load("Music/_empty_node")) as GameObject;
		go.name = "audio_tuneIn";
		go.GetComponent<AudioSource>().clip = Resources.Load<AudioClip>("Music/tuneIn/" + tune);
		go.GetComponent<AudioSource>().volume = volume;
		go.GetComponent<AudioSource>().pitch = pitch;
		return go.GetComponent<AudioSource>();
	}
	
	int validateIndex(int target)
	{
		// Redraws while the pick equals the last mix, but only when more than one mix exists; with
		// a single mix it repeats. The clamp keeps the result a valid index into availableMixes.
		while(target == lastMixIndex && availableMixes.Count > 1)
		{
			target = weightToIndex[Random.Range(0, weightToIndex.Count)];
		}
		return Mathf.Clamp(target, 0, availableMixes.Count - 1);
	}
}
