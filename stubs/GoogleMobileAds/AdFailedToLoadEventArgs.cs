// Stand-in for the Google Mobile Ads SDK's AdFailedToLoadEventArgs (no ad network here): the reason a load failed.
using System;

namespace GoogleMobileAds.Api
{
	public class AdFailedToLoadEventArgs : EventArgs
	{
		public string Message { get; set; }
	}
}
