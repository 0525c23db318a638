// Stand-in for the ad plug-ins: the ad wrapper's interstitials (InterstitialManager) and Unity Ads
// (UnityEngine.Advertisements). No ad network is reached: they show nothing and log what they would
// show. An interstitial is ready after LoadAd; a video ad reports Finished to its callback.
using System;
using UnityEngine;

public static class InterstitialManager
{
	public enum AdRequestErrorCode { InternalError, InvalidRequest, NetworkError, NoFill }

	/// <summary>What the wrapper tells about its interstitial.</summary>
	public interface IInterstitialAdListener
	{
		void OnAdRequestFailed(AdRequestErrorCode errorCode);
		void OnAdReadyToShow(bool isPersonalized);
		void OnAdShowingInterstitial();
		void OnAdClickedLeavingApp();
		void OnAdClosedReturningToApp();
	}

	static IInterstitialAdListener listener;

	public static bool IsReady { get; private set; }
	public static DateTime LastOpened { get; private set; } = DateTime.MinValue;

	public static void Prepare(string adUnitId, IInterstitialAdListener adListener)
	{
		listener = adListener;
		Debug.Log("[InterstitialManager]: prepared for " + adUnitId);
	}

	public static void LoadAd()
	{
		IsReady = true;
		if (listener != null) listener.OnAdReadyToShow(false);
	}

	public static void OpenInterstitial()
	{
		if (!IsReady) return;
		IsReady = false;
		LastOpened = DateTime.Now;
		Debug.Log("[InterstitialManager]: would show an interstitial ad");
		if (listener != null) { listener.OnAdShowingInterstitial(); listener.OnAdClosedReturningToApp(); }
	}
}

namespace UnityEngine.Advertisements
{
	public enum ShowResult { Failed, Skipped, Finished }

	public class ShowOptions
	{
		public Action<ShowResult> resultCallback { get; set; }
	}

	public static class Advertisement
	{
		public static bool isInitialized { get; private set; }

		public static void Initialize(string gameId, bool testMode)
		{
			isInitialized = true;
			Debug.Log("[Advertisement]: initialized");
		}

		public static bool IsReady() { return isInitialized; }

		public static void Show(string placementId, ShowOptions showOptions)
		{
			Debug.Log("[Advertisement]: would show a video ad");
			if (showOptions != null && showOptions.resultCallback != null) showOptions.resultCallback(ShowResult.Finished);
		}
	}
}
