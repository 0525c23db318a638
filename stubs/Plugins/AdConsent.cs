// Stand-in for the ad wrapper's consent manager: no consent server is asked. It calls back at once
// with a consent record for the given DebugLocation.
using System;
using UnityEngine;

namespace GoogleMobileAds.Api
{
	public class AdConsentInfo
	{
		public bool HasConsented;
		public bool HasAcceptedPersonalizedAds;
		public bool IsUnderAgeOfConsent;
		public bool UserLocationRequiresConsent;
		public bool MayShowPersonalizedAds;
	}

	public static class AdConsentManager
	{
		/// <summary>The real location counts as one where consent is not required and has been given; the EEA simulation reports no consent.</summary>
		public static void Prepare(string publisherId, Action<AdConsentInfo> onReady, DebugLocation location)
		{
			bool eea = location == DebugLocation.SimulateRequiringConsentEeaUser;
			AdConsentInfo info = new AdConsentInfo {
				HasConsented = !eea,
				HasAcceptedPersonalizedAds = false,
				IsUnderAgeOfConsent = false,
				UserLocationRequiresConsent = eea,
				MayShowPersonalizedAds = false
			};
			Debug.Log("[AdConsentManager]: consent prepared for " + location);
			if (onReady != null) onReady(info);
		}
	}
}
