using UnityEngine;

/// <summary>
/// Receives the purchases billing completes while its scene is open: a bought
/// vehicle becomes owned and an open garage shows it again; the ad removal
/// switches ads off.
/// </summary>
public class IabReceiver : MonoBehaviour
{
	void OnEnable ()
	{
		GoogleIAB.PurchaseCompleted += purchaseCompleted;
	}

	void OnDisable ()
	{
		GoogleIAB.PurchaseCompleted -= purchaseCompleted;
	}

	void purchaseCompleted (string sku, string tag)
	{
		if (tag == "boughtVehicle") {
			foreach (CarName car in gCarReg.CarsByName.Keys) {
				if (gCarReg.CarsByName [car].Sku == sku) gPlayer.setCarOwned (car);
			}
			GarageController garage = FindObjectOfType<GarageController> ();
			if (garage) garage.forceRefresh ();
		}
		if (tag == "boughtAdR") gSys.Info.ShowAds = false;
	}
}
