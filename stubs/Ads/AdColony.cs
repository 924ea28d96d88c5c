// Stands in for the AdColony SDK: configuration completes, but no interstitial is ever filled on this machine.
// Test hook, for tests only: Ads.RaiseOnClosed() raises the SDK's OnClosed, as it does when a shown ad has been watched and closed.
using System;
using System.Collections.Generic;
using System.Linq;

namespace AdColony
{
	public class Zone
	{
	}

	public class InterstitialAd
	{
	}

	public class AppOptions
	{
		public string UserId;
		public AdOrientationType AdOrientation;
	}

	public class AdOptions
	{
		public bool ShowPrePopup;
		public bool ShowPostPopup;
	}

	public static class Ads
	{
		public static event Action<List<Zone>> OnConfigurationCompleted;
		public static event Action<InterstitialAd> OnRequestInterstitial;
		public static event Action OnRequestInterstitialFailed;
		public static event Action<InterstitialAd> OnOpened;
		public static event Action<InterstitialAd> OnClosed;

		public static void Configure(string appId, AppOptions appOptions, string[] zoneIds)
		{
			SdkCallbacks.Post(() => { if (OnConfigurationCompleted != null) OnConfigurationCompleted(zoneIds.Select(id => new Zone()).ToList()); });
		}

		public static void RequestInterstitialAd(string zoneId, AdOptions adOptions)
		{
			SdkCallbacks.Post(() => { if (OnRequestInterstitialFailed != null) OnRequestInterstitialFailed(); });
		}

		public static void ShowAd(InterstitialAd ad)
		{
		}

		public static void RaiseOnClosed()
		{
			if (OnClosed != null) OnClosed(new InterstitialAd());
		}
	}
}
