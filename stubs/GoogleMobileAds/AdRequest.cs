// Stand-in for the Google Mobile Ads SDK's AdRequest (no ad network here): it keeps the test devices it was built with.
using System.Collections.Generic;

namespace GoogleMobileAds.Api
{
	public class AdRequest
	{
		public List<string> TestDevices { get; private set; }

		AdRequest(List<string> testDevices)
		{
			TestDevices = testDevices;
		}

		public class Builder
		{
			readonly List<string> testDevices = new List<string>();

			public Builder AddTestDevice(string deviceId)
			{
				testDevices.Add(deviceId);
				return this;
			}

			public AdRequest Build()
			{
				return new AdRequest(new List<string>(testDevices));
			}
		}
	}
}
