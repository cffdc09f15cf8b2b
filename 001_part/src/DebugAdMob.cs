/*
 * Debug handler that finds the AdMob component under the object named Singleton, shows an
 * interstitial with a fixed unit ID, then logs AdMob.status every 0.1 seconds until it is Closed
 * or FailedToLoad.
 */
using UnityEngine;

using System.Collections;
public class DebugAdMob : MonoBehaviour
{
	public void OnClicAdMob ()
	{
		AdMob admob = GameObject.Find("Singleton").GetComponentInChildren<AdMob>();
		string unitId = "dummy";

		unitId = "YOUR_ADMOB_INTERSTITIAL_UNIT_ID";
		admob.ShowInterstitial(unitId);
		StartCoroutine( WatchDog() );
	}

	IEnumerator WatchDog()
	{
		while (true) {
			Debug.Log( "AdMob: stat " + AdMob.status );
			if ( AdMob.status == AdMob.STATUS.Closed
			    || AdMob.status == AdMob.STATUS.FailedToLoad ) {
				yield break;
			}

			// check every 0.1 second
			yield return new WaitForSeconds(0.1f);
		}
	}
}
