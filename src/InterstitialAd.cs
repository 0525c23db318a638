/*
 * Keeps one interstitial ad object alive in a Unity scene. On Awake it removes duplicate
 * instances, registers itself with InterstitialManager as the listener, and starts a load.
 * Listener callbacks queue work through MarshalEventToUnity, and Update drains that queue under
 * the same lock, so the work runs inside Unity's frame loop. IsReady requires both a loaded ad and
 * a minimum gap since the last opening, and the auto-open, the OnGUI button and its label all
 * check it. A failed request is retried after 60 seconds, and closing an ad starts the next load.
 */
using System;
using System.Collections;
using System.Linq;
using UnityEngine;

public class InterstitialAd : MonoBehaviour, InterstitialManager.IInterstitialAdListener
{
	public string MyInterstitialAdUnit = "ca-app-pub-0000000000000000/0000000000";
	public bool OpenAutomaticallyWhenReady = false;
	public bool DoNotDestroy = false;
	public int MinDelayBetweenInterstitials = 60;

	protected System.Collections.Generic.List<System.Action> marshalledEvents = new System.Collections.Generic.List<System.Action>();
	protected bool hasMarshalledEventsWaiting;
	
	private void Awake()
	{
		// The search also finds this object, so the new duplicate is destroyed and the existing
		// instance survives.
		if(FindObjectsOfType<InterstitialAd>().Any(o => o != this)) 
		{
			//Only need one object active..
			Destroy(gameObject);
			return;
		}
		
		if (DoNotDestroy)
		{
			DontDestroyOnLoad(gameObject);
		}
		
		ReInit();
	}
	
	private void Update()
	{
		if (IsReady && OpenAutomaticallyWhenReady)
		{
			InterstitialManager.OpenInterstitial();
		}
		
		if (this.hasMarshalledEventsWaiting)
		{
			Action[] actions;
			// The list is copied and cleared under the lock so the actions run outside it.
			// Callbacks added while they run wait for the next frame.
			lock (this.marshalledEvents)
			{
				actions = this.marshalledEvents.ToArray();
				this.marshalledEvents.Clear();
				this.hasMarshalledEventsWaiting = false;
			}
			foreach (System.Action action in actions)
			{
				// A throwing action is logged and does not stop the actions after it.
				try
				{
					action();
				}
				catch(Exception ex)
				{
					Debug.LogException(ex, this);
				}
			}
		}
	}
	
	private void OnEnable()
	{
		if (this.OpenAutomaticallyWhenReady && IsReady)
		{
			InterstitialManager.OpenInterstitial();
		}
		
		InterstitialManager.LoadAd();
	}
	
	public virtual bool IsReady
	{
		// With the default of 60 and an ad last opened 45 seconds ago, 45 > 60 is false, so
		// IsReady stays false even after loading.
		get { return InterstitialManager.IsReady && DateTime.Now.Subtract(InterstitialManager.LastOpened).TotalSeconds > this.MinDelayBetweenInterstitials; }
	}
	
	public void ReInit()
	{
		InterstitialManager.Prepare(MyInterstitialAdUnit, this);
		InterstitialManager.LoadAd();
	}

	private string info = "Initializing interstitial..";
	
	private void OnGUI()
	{
		if (GUI.Button(new Rect(50, 100, 250, 40), "Open Overlay Banner Scene"))
		{
			Application.LoadLevel(1);
		}
		if (GUI.Button(new Rect(50, 150, 250, 40), "Open Separate Banner Scene"))
		{
			Application.LoadLevel(2);
		}
		if (GUI.Button(new Rect(50, 200, 250, 40), "Open Interstitial Scene"))
		{
			Application.LoadLevel(3);
		}
		
		GUI.enabled = IsReady;
		// The disabled label shows the remaining wait, rounded down. For example, 60 - 45.3 = 14.7
		// gives "Not ready (14sec)".
		if (GUI.Button(new Rect(50, 250, 150, 40), GUI.enabled ? "Show Interstitial" : InterstitialManager.IsReady ? "Not ready (" + Mathf.FloorToInt(this.MinDelayBetweenInterstitials - (float)DateTime.Now.Subtract(InterstitialManager.LastOpened).TotalSeconds) + "sec)" : "Not yet loaded.."))
		{
			InterstitialManager.OpenInterstitial();
		}
		GUI.enabled = true;
		
		GUI.Label(new Rect(50, 300, Screen.width, 200), info);
	}

	protected internal void MarshalEventToUnity(System.Action call)
	{
		lock (this.marshalledEvents)
		{
			marshalledEvents.Add(call);
			this.hasMarshalledEventsWaiting = true;
		}
	}
	
	protected IEnumerator RetryLater_Coroutine(int seconds)
	{
		Debug.Log(string.Format("Retrying to load interstitial ad in {0} sec..", seconds));
		yield return new WaitForSeconds(seconds);
		
		// If the component was disabled during the wait, the retry is dropped.
		if (!enabled)
		{
			yield break;
		}
		
		Debug.Log("Retrying to load interstitial ad now.");
		InterstitialManager.LoadAd();
	}
	
	public virtual void OnAdRequestFailed(InterstitialManager.AdRequestErrorCode errorCode)
	{
		// StartCoroutine is a Unity API call, so it is queued here and runs from Update.
		this.MarshalEventToUnity(() => {
			info = "Ad request failed with error " + errorCode;
			StartCoroutine(RetryLater_Coroutine(60));
		});
	}
	
	public virtual void OnAdReadyToShow(bool isPersonalized)
	{
		info = "Interstitial ready to show (" + (isPersonalized ? "personalized" : "non-personalized") + ").";
		Debug.Log("Interstitial loaded (" + (isPersonalized ? "personalized" : "non-personalized") + ").");
		
		if (this.OpenAutomaticallyWhenReady && !IsReady)
		{
			Debug.Log(string.Format("Next interstitial timeout is {0} seconds..", Mathf.FloorToInt(this.MinDelayBetweenInterstitials - (float)DateTime.Now.Subtract(InterstitialManager.LastOpened).TotalSeconds)));
		}
	}
	
	public virtual void OnAdShowingInterstitial()
	{
		info = "Interstitial opening.";
	}
	
	public virtual void OnAdClickedLeavingApp()
	{
		info = "Interstitial was clicked.";
	}
	
	public virtual void OnAdClosedReturningToApp()
	{
		info = "Returned from interstitial.";

		// The next load is queued for Update and runs only if the component is still enabled then.
		MarshalEventToUnity(() => {
			if (enabled)
			{
				InterstitialManager.LoadAd();
			}
		});
	}
}
