/*
 * Shows the frame rate and memory use from a FrameCounter on a label that a button toggles, and
 * hides that button outside debug builds.
 */
using UnityEngine;


public class FPSCounter : MonoBehaviour {

    public			UILabel		lblFPS;
	public			UIButton	btnFPS;

	public FrameCounter  frameCounter;

	// FPS表示開始
	void Awake () {
		if( ! UnityEngine.Debug.isDebugBuild) {
			btnFPS.gameObject.SetActive( false);
		}
	}
	public void OnClockFPS() {
		lblFPS.gameObject.SetActive( ! lblFPS.gameObject.activeSelf);
	}
	
	// Use this for initialization
	void Start () {

	}
	// Update is called once per frame
	void Update () {
		if( ! frameCounter) return;
		if( ! frameCounter.isFpsUpdate() ) return;

		float fps = frameCounter.GetFps();
		// The label refreshes only on frames where the counter has just closed its half-second
		// sample; memory shows heap megabytes over the system memory size.
		lblFPS.text = "FPS:" + fps + "\n" + Profiler.usedHeapSize / (1024 * 1024) + " / " + SystemInfo.systemMemorySize + " MB";
		if( frameCounter.IsFast()) {
			lblFPS.color = Color.blue;
		}
		else if( frameCounter.IsSlow()) {
			lblFPS.color = Color.red;
		}
		else {
			lblFPS.color = Color.white;
		}
	}
}
