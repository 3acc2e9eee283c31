/*
 * Loads an interstitial ad at start and shows it only once it has loaded. A random roll decides
 * whether to flag an ad for showing and request a fresh one.
 */
using UnityEngine;

using GoogleMobileAds;
using GoogleMobileAds.Api;

using System;
public class InterstitialScript : MonoBehaviour {

	public InterstitialAd interstitial;
	public AdRequest requestInter;

	public bool showInterstitial;
	
	// Use this for initialization
	void Start () {
		interstitial = new InterstitialAd ("YOUR_AD_UNIT_ID");
		requestInter = new AdRequest.Builder ()
			.AddTestDevice (AdRequest.TestDeviceSimulator)
			.AddTestDevice ("YOUR_TEST_DEVICE_ID")
			.Build ();
		interstitial.LoadAd (requestInter);
	}
	

	public void ShowInterstitialAD()
	{
		if (interstitial.IsLoaded()) {
			interstitial.Show ();
		}
	}

	public void GetReadyToShowIntertitialAd(int possibility)
	{
		// Int Random.Range excludes 20, so roll is 0 to 19 and the chance is possibility/20. For
		// example, 5 gives 25%, 0 never and 20 always.
		int roll = UnityEngine.Random.Range (0, 20);

		if (roll < possibility) {
			showInterstitial = true;
			interstitial.LoadAd (requestInter);
		}
		else
			showInterstitial = false;
	}

	public void StopShowingInterstitialAd()
	{
		showInterstitial = false;
	}
}
