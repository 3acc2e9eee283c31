/*
 * Stand-in for the mobile ads service: no ad is fetched or shown; each call prints what an ad
 * would do, as `ad: ...`.
 */
using System.Collections.Generic;
using UnityEngine;

namespace GoogleMobileAds.Api
{
	public enum AdPosition { Top }

	public class AdSize
	{
		public static readonly AdSize Banner = new AdSize();
	}

	public class AdRequest
	{
		public const string TestDeviceSimulator = "SIMULATOR";
		public List<string> testDevices = new List<string>();

		public class Builder
		{
			AdRequest request = new AdRequest();
			public Builder AddTestDevice(string deviceId) { request.testDevices.Add(deviceId); return this; }
			public AdRequest Build() { return request; }
		}
	}

	public class BannerView
	{
		string unit;
		AdPosition position;
		bool visible;
		public BannerView(string unitId, AdSize size, AdPosition position) { unit = unitId; this.position = position; }
		public void LoadAd(AdRequest request) { visible = true; Engine.Print("ad: banner " + unit + " loaded and shown at " + position); }
		/// <summary>A banner already shown stays as it is.</summary>
		public void Show() { if (!visible) Engine.Print("ad: banner shown"); visible = true; }
		public void Hide() { visible = false; Engine.Print("ad: banner hidden"); }
		public void Destroy() { Engine.Print("ad: banner destroyed"); }
	}

	public class InterstitialAd
	{
		string unit;
		bool loaded;
		public InterstitialAd(string unitId) { unit = unitId; }
		public void LoadAd(AdRequest request) { loaded = true; Engine.Print("ad: interstitial " + unit + " loaded"); }
		public bool IsLoaded() { return loaded; }
		public void Show() { Engine.Print("ad: interstitial shown"); }
	}
}
