/*
 * Volume settings window with BGM, SE and voice sliders that apply changes at once through
 * SoundManager. Enabling the window snapshots the current volumes into static fields and loads
 * them into the sliders. OK keeps the slider values, while close writes the snapshot back, undoing
 * any changes made since opening.
 */
using UnityEngine;

public class WgtSettingWin : MonoBehaviour {
	// インスペクタからセット
	[SerializeField]
	private GameObject wgtSettingWin;
	[SerializeField]
	private WgtGMenu wgtGMenu;
	[SerializeField]
	private GameObject wgtBg;
	[SerializeField]
	private UISlider sldBGM;
	[SerializeField]
	private UISlider sldSE;
	[SerializeField]
	private UISlider sldVoice;

	private static float svBgmVol;
	private static float svSeVol;
	private static float svVoiceVol;

	// Use this for initialization
	void Start () {
	}
	
	// Update is called once per frame
	void Update () {
		// Forces the background on every frame while this window is enabled.
		wgtBg.SetActive(true);
	}

	void OnEnable () {
		svBgmVol = SoundManager.self.bgmVol;
		svSeVol = SoundManager.self.seVol;
		svVoiceVol = SoundManager.self.voiceVol;

		sldBGM.value = svBgmVol;
		sldSE.value = svSeVol;
		sldVoice.value = svVoiceVol;
	}

	public void OnValueChange() {
		 // Runs on each slider change so the new volume is heard at once, before OK or close.
		 SoundManager.self.SaveSoundVol (sldBGM.value, sldSE.value, sldVoice.value);
	}

	public void OnClickSet() {
		SoundManager.self.PlaySE (SoundManager.SE.BTN_OK, 1f, false);
		SoundManager.self.SaveSoundVol (sldBGM.value, sldSE.value, sldVoice.value);
		wgtGMenu.setSubWinClose();
		wgtSettingWin.SetActive(false);
		wgtBg.SetActive(false);
	}

	public void OnClickClose() {
		SoundManager.self.PlaySE (SoundManager.SE.BTN_CANCEL, 1f, false);
		// Restores the volumes captured in OnEnable, discarding the slider changes.
		SoundManager.self.SaveSoundVol (svBgmVol, svSeVol, svVoiceVol);
		wgtGMenu.setSubWinClose();
		wgtSettingWin.SetActive(false);
		wgtBg.SetActive(false);
	}

	public void OnClicksld(UISlider sld) {
		Debug.Log ("*** WgtSettingWin.OnClicksld()");
		// 音量orミュート
		if (sld.value < 0.5f) {
			sld.value = 1f;
		} else {
			sld.value = 0f;
		}
	}
}
