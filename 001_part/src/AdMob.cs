/*
 * Requests one interstitial ad for a given unit, waits in a coroutine until it has loaded, then
 * shows it, and tracks the ad's lifecycle in a static status. ShowInterstitial creates an ad only
 * when none is held. The close and failed-to-load handlers destroy the ad and clear the field,
 * which lets a later call start a new one and also ends the waiting coroutine. The display flag is
 * set on each request and is otherwise changed only through SetAdDisp.
 */
using UnityEngine;
using System.Collections;
using GoogleMobileAds.Api;

public class AdMob : MonoBehaviour {

    /// <summary>
    /// Lifecycle states written by ShowInterstitial and the ad event handlers; MAX is never
    /// assigned in this class.
    /// </summary>
    public enum STATUS : int {
        Init = 0,
        Loaded,
        Opened,
        Closed,
        FailedToLoad,
        MAX,
    };
    /// <summary>
    /// Static, so every AdMob component reads and writes the same status, and the latest event from
    /// any instance wins.
    /// </summary>
    static private STATUS _status;

    static public STATUS status {
        get {
            return _status;
        }
        protected set {
            _status = value;
        }
    }

    /// <summary>
    /// Non-null from the moment an ad is created until it closes or fails to load; while set, new
    /// requests are refused.
    /// </summary>
    private InterstitialAd interstitial = null;
    private bool adMobDisp_flg = false;

    /// <summary>
    /// AdmobLoad
    /// </summary>
    /// <param name="unit">Interstitialのunit</param>
    public void ShowInterstitial(string unit) {

        // A null or empty unit does nothing and logs nothing.
        if (!string.IsNullOrEmpty(unit)) {

            if (interstitial == null) {

                try {
                    Debug.Log("AdMob: InterstitialAd " + unit);
                    // Reset before the new request so anyone polling status no longer sees the
                    // previous ad's Closed or FailedToLoad.
                    _status = STATUS.Init;

                    interstitial = new InterstitialAd(unit);

                    AdRequest request = new AdRequest.Builder()
                    .AddTestDevice("YOUR_TEST_DEVICE_ID") //疑似デバイス
                    .Build();

                    interstitial.LoadAd(request);

                    interstitial.AdLoaded += this.HandleAdLoaded;
                    interstitial.AdOpened += this.HandleAdOpened;
                    interstitial.AdClosed += this.HandleAdClosed;
                    interstitial.AdFailedToLoad += this.HandleAdFailedToLoad;

                    unit = null;

                    adMobDisp_flg = true;

                    // Showing is deferred to a coroutine because loading finishes on later frames.
                    StartCoroutine(InterstitialShow());

                }
                catch (System.Exception e) {

                    // Exceptions are only logged; if one is thrown after the ad was constructed,
                    // the field stays set and later calls take the "Already display" branch.
                    Debug.Log(e.Message);
                }
            }
            else {
                Debug.Log("AdMob: InterstitialAd Already display");
            }
        }
    }

    /// <summary>
    /// Waits every frame until the ad has loaded, with no time limit. Ends quietly once a failed
    /// load has dropped the ad.
    /// </summary>
    private IEnumerator InterstitialShow() {
        if (interstitial != null) {
            // The null test comes first because HandleAdFailedToLoad can clear the field between
            // frames.
            while (interstitial != null && !interstitial.IsLoaded()) {
                yield return null;
            }
            if (interstitial == null) {
                yield break;
            }


            try {
                Debug.Log("AdMob: InterstitialAd Show");
                // A failure to show is only logged; the ad stays held until a close or fail event
                // arrives.
                interstitial.Show();
            }
            catch (System.Exception e) {

                Debug.Log(e.Message);
            }
        }
    }

    #region AdMob Callback
    public void HandleAdLoaded(object sender, System.EventArgs args)
    {
        Debug.Log("AdMob: HandleAdLoaded");
        _status = STATUS.Loaded;
    }

    public void HandleAdOpened(object sender, System.EventArgs args)
    {
        Debug.Log("AdMob: HandleAdOpened");
        _status = STATUS.Opened;
    }

    public void HandleAdClosed(object sender, System.EventArgs args)
    {
        Debug.Log("AdMob: HandleAdClosed");
        _status = STATUS.Closed;

        // Destroyed and cleared so the next ShowInterstitial call can create a fresh ad.
        interstitial.Destroy();
        interstitial = null;

    }

    public void HandleAdFailedToLoad(object sender, System.EventArgs args)
    {
        Debug.Log("AdMob: HandleAdFailedToLoad");
        _status = STATUS.FailedToLoad;

        interstitial.Destroy();
        interstitial = null;
    }
#endregion

    public void SetAdDisp(bool set) {
        adMobDisp_flg = set;
    }

    public bool GetAdDisp() {
        return adMobDisp_flg;
    }

}
