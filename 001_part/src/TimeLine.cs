using UnityEngine;

/// <summary>
/// Song progress bar of the rhythm game, on RhythmGameManager.timeLineObj. RhythmGameManager calls
/// Init as the BGM starts; from then on the bar follows the BGM time.
/// </summary>
public class TimeLine : MonoBehaviour
{
	[SerializeField]
	private UISprite				sprTimeLine;				// 進行バー（fillAmount = 再生位置 / 曲の長さ）

	private SoundManager			soundManager;				// BGMを鳴らしているSoundManager
	private float					length		= 0.0f;			// 曲の長さ（秒）

	//---------------------
	// 初期化
	//---------------------
	/// <summary>
	/// sm plays the song; length is the clip's length in seconds.
	/// </summary>
	public void Init (SoundManager sm, float length_)
	{
		soundManager	= sm;
		length			= length_;
		if (sprTimeLine != null) {
			sprTimeLine.fillAmount = 0.0f;
		}
	}

	//---------------------
	// 更新
	//---------------------
	private void Update ()
	{
		if (soundManager == null || sprTimeLine == null || length <= 0.0f) {
			return;
		}
		// Only while the BGM plays: a stopped source reads time 0, and the bar keeps its last
		// place during a pause and after the end.
		if (soundManager.getBgmAudioSource ().isPlaying == false) {
			return;
		}
		sprTimeLine.fillAmount = Mathf.Min (1.0f, soundManager.GetBgmTime () / length);
	}
}
