// Stand-in for the Google Mobile Ads SDK's InterstitialAd (no ad network here): an ad never fills. LoadAd raises AdFailedToLoad on the next frame, as the SDK answers asynchronously; IsLoaded stays false.
using System;
using UnityEngine;

namespace GoogleMobileAds.Api
{
	public class InterstitialAd
	{
		/// <summary>The reason given with every failed load.</summary>
		public const string NoFillMessage = "No fill";

		readonly string adUnitId;
		bool waitingForFrame;
		bool destroyed;

		public event EventHandler<EventArgs> AdLoaded;
		public event EventHandler<EventArgs> AdOpened;
		public event EventHandler<EventArgs> AdClosed;
		public event EventHandler<AdFailedToLoadEventArgs> AdFailedToLoad;

		public InterstitialAd(string adUnitId)
		{
			this.adUnitId = adUnitId;
		}

		/// <summary>Asks for an ad; the answer (no fill) comes on the next frame.</summary>
		public void LoadAd(AdRequest request)
		{
			if (destroyed || waitingForFrame) {
				return;
			}
			waitingForFrame = true;
			EngineHost.FrameTick += AnswerLoad;
		}

		void AnswerLoad()
		{
			EngineHost.FrameTick -= AnswerLoad;
			waitingForFrame = false;
			if (destroyed) {
				return;
			}
			EventHandler<AdFailedToLoadEventArgs> handler = AdFailedToLoad;
			if (handler != null) {
				handler(this, new AdFailedToLoadEventArgs { Message = NoFillMessage });
			}
		}

		public bool IsLoaded()
		{
			return false;
		}

		/// <summary>Shows the ad if one is loaded; none ever is.</summary>
		public void Show()
		{
			Debug.Log("InterstitialAd " + adUnitId + ": nothing loaded to show");
		}

		public void Destroy()
		{
			destroyed = true;
			if (waitingForFrame) {
				EngineHost.FrameTick -= AnswerLoad;
				waitingForFrame = false;
			}
		}
	}
}
