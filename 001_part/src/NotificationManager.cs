/*
 * After StartNotificationCheck, polls the GCM object once a second and logs and clears any pending
 * event string; the loop stops once OnDestroy sets the check flag to false.
 */
using UnityEngine;
using System.Collections;

public class NotificationManager : MonoBehaviour
{

	bool checkNotification = false;

	private GCMObject gcmObject;

	void Start()
	{
		gcmObject = GetComponentInChildren<GCMObject>();
		// Start requires a GCMObject among this object's children.
		gcmObject.Init();
	}

	void OnApplicationPause(bool pause)
	{
	}

	void OnDestroy()
	{
		checkNotification = false;
	}

	public void StartNotificationCheck()
	{
		StartCoroutine(_StartNotificationCheck());
	}

	private IEnumerator _StartNotificationCheck()
	{
		checkNotification = true;
		while (checkNotification)
		{
			if (gcmObject != null) {
				string s = gcmObject.GetEvent();
				if (!string.IsNullOrEmpty(s)) {
					Debug.Log("Notification Apsalar: "+s);
					gcmObject.ClearEvent();
				}
			}

			yield return new WaitForSeconds(1.0f);
		}
		yield return null;
	}
}
