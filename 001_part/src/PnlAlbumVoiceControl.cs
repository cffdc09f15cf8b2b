/*
 * Full-screen view of an album card that grows its image toward 1.2 scale in Update and, when
 * clips are given, plays them one after another through SoundManager while lowering the BGM.
 * Destroying the panel, as OnClickThis does, restores the BGM volume and stops playback.
 */
using UnityEngine;
using System.Collections;

public class PnlAlbumVoiceControl : MonoBehaviour {


	[SerializeField]
	private GameObject MainTexture;		//メイン
	[SerializeField]
	private UISprite BackGround;		//バックグラウンド
	private SoundManager Sound;
	private AudioClip[] clip;

	private Vector3 toScale;	//目的地

	private Coroutine _voice;

	public void Init(Texture maintex, AudioClip[] voiceclip = null)
	{
		MainTexture.GetComponent<UITexture> ().mainTexture = maintex;
		if (voiceclip != null) {
			Sound = SoundManager.self;
			clip = voiceclip;
			// clip[0] is read here, so a non-null array must hold at least one clip.
			Debug.Log (clip [0].name);
			_voice = StartCoroutine (VoicePlay(voiceclip));
		}
		toScale = MainTextureScale ();
	}
	void Update()
	{
		// Lerp with deltaTime*7 closes a share of the remaining gap each frame, so the scale nears
		// 1.2 ever more slowly; the check stops once x reaches it.
		if (MainTexture.transform.localScale.x < toScale.x) {
			MainTexture.transform.localScale = Vector3.Lerp (MainTexture.transform.localScale, toScale, 
			                                                      Time.deltaTime * 7f);
		}
	}
	/// <summary>
	/// With two clips: clip 0 plays, i becomes 1, wait its returned time, clear _playVoice; clip 1
	/// plays, i becomes 2, wait, clear; now i &gt;= 2, so the BGM is restored and the loop ends.
	/// </summary>
	IEnumerator VoicePlay(AudioClip[] _clip)
	{
		int i = 0;
		float time = 0f;
		while (true) {
			if(!Sound._playVoice && i < _clip.Length) {
				time = Sound.PlayVoice (_clip[i],1f,1f,2.5f);
				// A muted BGM at 0 stays muted; otherwise it is lowered to 0.1.
				if(Sound.bgmSrc.volume != 0)
				{
					Sound.bgmSrc.volume = 0.1f;
				}
				i++;
				Debug.Log("start");
				Debug.Log(time);
			}
			
			yield return new WaitForSeconds(time);

			if(Sound._playVoice && i <= _clip.Length) {
				Sound._playVoice = false;
				time = 0f;
				Debug.Log ("reset");
			}
			if(!Sound._playVoice && i >= _clip.Length)
			{
				Sound.bgmSrc.volume = Sound.bgmVol;
				Debug.Log("end");
				Sound.VoiceStop(0f);
				yield break;
			}
		}
	}

	private Vector3 MainTextureScale()
	{
		float setheight,width;
		setheight = 980f;
		width = MainTexture.GetComponent<UITexture> ().width;
		
		// The ratio is only logged; the target is fixed at 1.2 in x and y.
		float a = (setheight / width);

		Debug.Log (setheight);
		Debug.Log (width);
		Debug.Log (a);
		return new Vector3(1.2f, 1.2f, 0f);
	}

	void OnDestroy()
	{
		if(Sound != null)
		{
			Sound.bgmSrc.volume = Sound.bgmVol;
			Sound.VoiceStop(0f);
			if(_voice != null)
			{
				StopCoroutine(_voice);
				_voice = null;
			}
		}
	}

	public void OnClickThis()
	{
		Destroy (gameObject);
	}
}
