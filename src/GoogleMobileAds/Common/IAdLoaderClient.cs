/*
 * Declares LoadAd, which takes an AdRequest, with events for a loaded custom native template ad
 * and for a failed load.
 */
using System;
using GoogleMobileAds.Api;

namespace GoogleMobileAds.Common
{
	public interface IAdLoaderClient
	{
		event EventHandler<CustomNativeEventArgs> OnCustomNativeTemplateAdLoaded;

		event EventHandler<AdFailedToLoadEventArgs> OnAdFailedToLoad;

		void LoadAd(AdRequest request);
	}
}
