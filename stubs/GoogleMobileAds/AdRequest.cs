// Stand-in for the Google Mobile Ads SDK's AdRequest (no ad network here): a request with nothing in it, as no ad ever fills.
namespace GoogleMobileAds.Api
{
	public class AdRequest
	{
		public class Builder
		{
			public Builder AddTestDevice(string deviceId)
			{
				return this;
			}

			public AdRequest Build()
			{
				return new AdRequest();
			}
		}
	}
}
