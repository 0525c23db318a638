// Stand-in for the ad wrapper's banner: it shows nothing and logs what it would show.
using UnityEngine;

public class BannerAd : MonoBehaviour
{
	public void AwakeManually()
	{
		Debug.Log("[BannerAd]: would show a banner ad");
	}
}
