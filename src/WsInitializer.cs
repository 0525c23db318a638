/*
 * Decides at startup whether the banner ad is shown, using stored purchase info for "remove_ads".
 * Update copies adCheck into LoaderController.initialized every frame, so the loader sees
 * completion once the check has run.
 */
using UnityEngine;


public class WsInitializer : MonoBehaviour 
{	
	public BannerAd Banner;
	LoaderController lc;

	bool adCheck;
	bool carCheck;

	
	void Start()
	{
		lc = FindObjectOfType<LoaderController>().GetComponent<LoaderController>();
		StartCoroutine(checkPD());		
	}


	void Update()
	{
		lc.initialized = adCheck;
	}


	System.Collections.IEnumerator checkPD()
	{
		GoogleIABPurchaseInfo pdRemoveAds = GoogleIAB.Instance().GetPurchaseInfo("remove_ads");
		
		if (pdRemoveAds != null) {
			// Only purchaseState 0 removes the banner and clears ShowAds; any other state, or no
			// info at all, starts the banner.
			if (pdRemoveAds.purchaseState == 0) {
				Destroy(Banner.gameObject);
				gSys.Info.ShowAds = false;
			} else {							
				Banner.AwakeManually();							
			}
		} else {
			Banner.AwakeManually();
		}

		adCheck = true;

		yield break;
	}
}
