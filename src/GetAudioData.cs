using UnityEngine;

public class GetAudioData : MonoBehaviour {
	
	public float rmsValue;
	public float dbValue;
	public float pitchValue;
	
	public int qSamples=1024;
	public float refValue=0.1f;
	public float threshold=0.02f; 
	
	float[] samples; 
	float[] spectrum; 
	float fSample;
 
	void Start () {
		samples = new float[qSamples];  
		spectrum = new float[qSamples];
		fSample = AudioSettings.outputSampleRate;
	}
	
	void Update () {
		AnalyzeSound();
	}
	
	void AnalyzeSound(){
		GetComponent<AudioSource>().GetOutputData(samples, 0); // fill array with samples
		int i;
		float sum = 0;
		
		for (i=0; i < qSamples; i++) 
			sum += samples[i]*samples[i]; // sum squared samples
		
		// The RMS level is published to gShort.RMS, which GlowPointAnimator reads for its effects.
		rmsValue = gShort.RMS = Mathf.Sqrt(sum/qSamples); // rms = square root of average
		
		// dB relative to refValue 0.1: an RMS of 0.01 gives -20 dB; silence gives -infinity, hence
		// the -160 clamp.
		dbValue = 20*Mathf.Log10(rmsValue/refValue); // calculate dB
		if (dbValue < -160) dbValue = -160; // clamp it to -160dB min
		
		GetComponent<AudioSource>().GetSpectrumData(spectrum,0,FFTWindow.BlackmanHarris); // get spectrum
		float maxV = 0;
		int maxN = 0;
		
		for (i=0; i < qSamples; i++) // find max 
		{
			// Keeps the strongest bin above threshold; with none, maxN stays 0 and pitch comes out
			// 0.
			if (!(spectrum[i] > maxV) || !(spectrum[i] > threshold))
				continue;
 
			maxV = spectrum[i];
			maxN = i; // maxN is the index of max
		}
		float freqN = maxN; // pass the index to a float variable
		
		if (maxN > 0 && maxN < qSamples-1) { // interpolate index using neighbours
			float dL = spectrum[maxN-1]/spectrum[maxN];
			float dR = spectrum[maxN+1]/spectrum[maxN];
			// Parabolic refinement between neighbouring bins for a sub-bin peak.
			freqN += 0.5f*(dR*dR - dL*dL);
		}
		
		// Each bin spans (sampleRate/2)/qSamples: at 48000 Hz and 1024 bins, bin 10 is about 234
		// Hz.
		pitchValue = freqN*(fSample/2)/qSamples; // convert index to frequency
	}
}
