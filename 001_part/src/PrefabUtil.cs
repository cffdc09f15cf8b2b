/*
 * Loads a prefab from Resources at "Prefabs/<scene>/<name>", instantiates it under the stored UI
 * camera, and returns it. In debug builds, a scene object that already has that name is returned
 * instead. The camera given to Load stays in a static field and is reused by later calls.
 * PushCamera and PopCamera save and restore one level of it.
 */
using UnityEngine;

public class PrefabUtil : MonoBehaviour {
	/// <summary>
	/// Holds a single saved camera, so a second PushCamera overwrites the first.
	/// </summary>
	private	static	UICamera	uiCameraStack = null;
	private static UICamera uiCamera = null;
	public static bool			isNoCheckDuplicateObject = false;
	
	public	static	void	PushCamera() {
		PrefabUtil.uiCameraStack = PrefabUtil.uiCamera;
	}
	
	public	static	void	PopCamera() {
		PrefabUtil.uiCamera      = PrefabUtil.uiCameraStack;
		PrefabUtil.uiCameraStack = null;
	}
	
	public	static	GameObject	Load( string n, UICamera camera=null, string scnName=null ) {
		if (camera != null) {
			PrefabUtil.uiCamera = camera;
		}
		if (scnName == null) {
			scnName = Application.loadedLevelName;
		}
		
		GameObject	originalObj = null;
		
		// One-shot flag: setting it skips the duplicate lookup for the next Load only, then it
		// resets itself.
		if (PrefabUtil.isNoCheckDuplicateObject == true) {
			PrefabUtil.isNoCheckDuplicateObject = false;
		}
		else if (Debug.isDebugBuild == true) {
			originalObj = GameObject.Find(n);
		}
		if (originalObj == null) {
			// For example, n "Menu" while scene "Title" is loaded gives "Prefabs/Title/Menu".
			string	path = "Prefabs/" + scnName + "/" + n;
			
			originalObj = Resources.Load(path, typeof(GameObject)) as GameObject;
			if (originalObj == null) {
				Debug.LogError("Resources not found: " + path);
			}
			
			originalObj = Instantiate(originalObj, Vector3.zero, Quaternion.identity) as GameObject;
			// Naming the clone n lets a later debug-build Load find and return it.
			originalObj.name                = n;
			originalObj.transform.parent    = PrefabUtil.uiCamera.transform;
			originalObj.transform.localPosition = Vector3.zero;
			originalObj.transform.localScale    = Vector3.one;
		}
		return	originalObj;
	}
}
