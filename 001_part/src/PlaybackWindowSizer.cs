/*
 * Runs only in the Windows or macOS editor and shows the current screen size next to whichever of
 * 4:3, 5:3 or 16:9 best matches its height. The label is coloured by how close the match is.
 */
using UnityEngine;
using System.Collections.Generic;

[ExecuteInEditMode]
public class PlaybackWindowSizer : MonoBehaviour {

    private static readonly Dictionary<float, float> resolutions = new Dictionary<float, float> {
		{ 4, 3 },
		{ 5, 3 },
		{ 16, 9 },
	};

    void OnGUI () {
		if (Application.platform != RuntimePlatform.WindowsEditor && Application.platform != RuntimePlatform.OSXEditor) {
			return;
		}
		
        GUI.depth = -200;
		GUIStyle style = new GUIStyle();
		GUIStyleState ss = new GUIStyleState();
		style.alignment = TextAnchor.LowerRight;
        string reso = Screen.width + "x" + Screen.height;
		
		
		Dictionary<float, int> heightDiff = new Dictionary<float, int>();
		foreach (KeyValuePair<float, float> kPair in resolutions) {
			float r1 = kPair.Key;
			float r2 = kPair.Value;
			// Actual height minus the height the ratio gives for the current width; for example,
			// 1280 wide at 16:9 gives 720, so a 1280x720 screen has a difference of 0.
			heightDiff.Add(kPair.Key, Screen.height - (int)(Screen.width/kPair.Key*kPair.Value));
		}

		int minDif = 999999;
		float ratio = 0f;
		foreach (KeyValuePair<float, int> kPair in heightDiff) {
			// The smallest absolute difference wins, and on a tie the first one found is kept; an
			// exact match stops the search.
			if (minDif > Mathf.Abs(kPair.Value)) {
				ratio = kPair.Key;
				minDif = Mathf.Abs(kPair.Value);
			}
			if (kPair.Value == 0) {
				break;
			}
		}

		// An exact match is shown red with a "*" prefix. Under 5 px the colour is reddish, 5 to 29
		// px greenish, and 30 px or more white. For example, a difference of 15 gives wrange 0.5
		// and the colour (0.5, 1, 0.5).
		if (minDif < 30) {
			float wrange = minDif/30f;
			if (minDif == 0) {
				reso = "*" + reso;
				ss.textColor = Color.red;
			} else if (minDif < 5) {
				ss.textColor = new Color(1, wrange, wrange);
			} else {
				 ss.textColor = new Color(wrange, 1, wrange);
			}
		} else {
			ss.textColor = Color.white;
		}
		style.normal = ss;
		// Prints the table's value before its key, for example "1280x720(9:16)".
		reso = string.Format("{0}({1}:{2})", reso, (int)resolutions[ratio], (int)ratio);
		GUI.Label(new Rect(0, Screen.height - 20, 100, 20), reso, style);
    }
}
