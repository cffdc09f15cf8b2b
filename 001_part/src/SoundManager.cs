/*
 * Plays every game sound through four AudioSources: one-shot effects, looping background music,
 * voice clips and a separately looped rhythm track. Clips are registered with AddSoundList and
 * looked up by SE value, or by name through str2se; lookups by value index the sounds list
 * directly. Volumes are read from PlayerPrefs in Awake and written back by SaveSoundVol. Music and
 * voice stops fade out in coroutines, with isPlayBgm and playVoice recording what is playing, and
 * a new BGM waits until the old one's fade clears isPlayBgm.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;


public class SoundManager : MonoBehaviour {
	/// <summary>
	/// Each value is used as an index into sounds, so clips must be added in this order; MAX marks
	/// the end.
	/// </summary>
	public enum SE {
		BTN_OK = 0,
		BTN_CANCEL,
		BGM_COMMON,
		BGM_QUIZ,
		BGM_REZULT,
		BGM_ALBUM,
        MAX,
	}
	public static SoundManager self;
	private float bgmvol = 0;
	private float sevol = 0;
	private float voicevol = 0;

	private AudioListener	mListener;
	public bool isPlayBgm = false;
	private bool playSE = false;
	private bool playVoice = false;
	public bool isLoad = false;
	private AssetBundleControl assetBundleControl;
	[SerializeField]
	public AudioSource bgmSrc;
	[SerializeField]
	private AudioSource seSrc;
	[SerializeField]
	private AudioSource voiceSrc;

	[SerializeField]
	private AudioSource longSeSrc;	//リズムゲーム用。

	private Coroutine voiceCorotine;
	private Coroutine voiceFadeCoroutine;
	
	/// <summary>
	/// Maps a sound name to its SE value for the string overloads; it is filled only by
	/// AddSoundList.
	/// </summary>
	private Dictionary<string, SoundManager.SE> str2se = new Dictionary<string, SoundManager.SE>();
	private Dictionary<SoundManager.SE, string> se2str = new Dictionary<SoundManager.SE, string>();

	/// <summary>
	/// Clips are appended in AddSoundList call order, so the nth clip added answers to SE value n
	/// whatever value was passed with it.
	/// </summary>
	private List<AudioClip> sounds = new  List<AudioClip>(); 

    public float bgmVol{
        get{return bgmvol;}
    }
    public float seVol
    {
        get { return sevol; }
    }
    public float voiceVol
    {
        get { return voicevol; }
    }

	void LoadSoundVol()
	{
		// Each missing key defaults to full volume, 1.
		bgmvol = PlayerPrefs.GetFloat( "SoundManager_bgm", 1f);
		sevol = PlayerPrefs.GetFloat( "SoundManager_se", 1f);
		voicevol = PlayerPrefs.GetFloat( "SoundManager_voice", 1f);
	}
	/// <summary>
	/// Applies the volumes to the BGM, SE and voice sources and stores them; longSeSrc is not
	/// touched.
	/// </summary>
	public void SaveSoundVol( float _bgm = 1f, float _se = 1f, float _voice = 1f )
	{
		bgmvol = _bgm;
		sevol = _se;
		voicevol = _voice;
		bgmSrc.volume = bgmvol;
		seSrc.volume = sevol;
		voiceSrc.volume = voicevol;
		PlayerPrefs.SetFloat( "SoundManager_bgm", bgmvol );
		PlayerPrefs.SetFloat( "SoundManager_se", sevol );
		PlayerPrefs.SetFloat( "SoundManager_voice", voicevol );
	}

	public bool _playVoice
	{
		get{return playVoice;}
		set{playVoice = value;}
	}

	void Awake () {
		// Requires a parent transform, because AssetBundleControl is searched for among the
		// parent's children.
		assetBundleControl = transform.parent.GetComponentInChildren<AssetBundleControl>();
		self = this;
		isLoad = false;
		mListener = GetComponent<AudioListener>();
		LoadSoundVol();
		// Writing the loaded values back pushes the saved volumes onto the sources at startup.
		SaveSoundVol ( bgmvol, sevol, voicevol );
	}

	/// <summary>
	/// AudioCrip取得
	/// </summary>
	/// <returns>AudioCrip</returns>
	/// <param name="se">定義してあるSEのenum</param>
	public AudioClip getAudioClip( string str_se )
	{
        // An unknown name, or an index past the loaded clips, throws inside the try and yields
        // null.
        AudioClip ret = null;
        try
        {
            SoundManager.SE se = str2se[str_se];
            ret = getAudioClip(se);
        }
        catch (System.Exception e)
        {

        }
        return ret;
	}
	public AudioClip getAudioClip( SE se)
	{
		// There is no range check here, so a value beyond the loaded clips throws.
		return sounds[(int)se];
	}

	public AudioSource getBgmAudioSource()
	{
		return bgmSrc;
	}

	public AudioSource getSeAudioSource()
	{
		return seSrc;
	}

	public int GetBgmTimeSamples()
	{
		return bgmSrc.timeSamples;
	}

	public float GetBgmTime()
	{
		return bgmSrc.time;
	}

	/// <summary>
	/// SE再生
	/// </summary>
	/// <param name="se">定義してあるSEのenum</param>
	/// <param name="pitch">再生時の速度</param>
	public void PlaySE( string str_se, float pitch = 1f, bool stopBGM = false ){
		// An unknown name throws here, since this lookup has no try.
		SoundManager.SE se = str2se[str_se];
		PlaySE( sounds[(int)se], pitch, stopBGM );
		Debug.Log( "PlaySE - " + str_se + "(" + sevol + ")");
	}

	public void PlaySE( SoundManager.SE se, float pitch = 1f, bool stopBGM = false){
		// SE values whose clip has not been loaded yet are skipped silently.
		if( sounds.Count <= (int)se) return;
		PlaySE( sounds[(int)se], pitch, stopBGM );
	}
	public void PlaySE( AudioClip clip, float pitch = 1f, bool stopBGM = false){
		float OptionSE = UserConfig.GetOptionSe();
		if (stopBGM) {
			// A fade of 0 stops the music immediately instead of fading it.
			BgmStop (0);
		}

        // PlayOneShot lets effects overlap; sevol only gates playback at the 0.01 threshold, and
        // loudness comes from seSrc.volume.
        _playSound( seSrc, clip, sevol, pitch );
	}
	public void PlayRhythmSE( AudioClip clip, float pitch = 1f, bool stopBGM = true )
	{
		float OptionSE = UserConfig.GetOptionSe();
		if (stopBGM) {
			BgmStop (0);
		}

		// 何故だかClipを入れ替えないと、途中からループ再生が機能しないのでここで毎回入れ替える
		seSrc.clip = clip;
		_playSound( seSrc, clip, sevol, pitch);
	}
	
	/// <summary>
	/// リズムゲーム用のSE再生処理
	/// </summary>
	/// <param name="clip">Clip.</param>
	/// <param name="endClip_">End clip_.</param>
	/// <param name="loopStart_">Loop start_.</param>
	/// <param name="loopEnd_">Loop end_.</param>
	/// <param name="end_">If set to <c>true</c> end_.</param>
	public void PlayRhythmSE( AudioClip clip,  AudioClip endClip_,  float loopStart_, float loopEnd_, bool end_ = false)
	{
		// Called repeatedly. While longSeSrc holds a clip, its time jumps back to loopStart_ once
		// it passes loopEnd_ (for example, 5.1 with an end of 5 returns to a start of 2), and end_
		// clears the clip. A clip is started only when none is held. SE volume 0 skips all of
		// this.
		float OptionSE = UserConfig.GetOptionSe();

		float vol = sevol;
		float pitch = 1f;
		if (vol == 0) {
			return;
		}

		if( longSeSrc.clip != null || longSeSrc.clip == clip)
		{
			if( ! end_)
			{
				if( longSeSrc.time > loopEnd_)
				{
					longSeSrc.time = loopStart_;
				}
			}
			else
			{
				longSeSrc.clip = null;
			}
		}
		else
		{
			if( ! end_)
			{
				longSeSrc.clip = clip;
				longSeSrc.Play();
			}
		}
	}
	/******************************************************
	 * 
	 * BGMの処理もあるのでここに追加
	 * 
	 * ****************************************************/
	public void PlayBGM( string str_bgm, float vol = -1f, float pitch = 1f, float fade = 2.5f ){
		// Resolves the name through str2se, where an unknown name throws, and plays at the stored
		// bgmvol.
		SoundManager.SE se = str2se[str_bgm];
		PlayBGM( sounds[(int)se], bgmvol, pitch, fade );
	}
	public void PlayBGM( SoundManager.SE se, float vol = -1f, float pitch = 1f, float fade = 2.5f){
		if( sounds.Count <= (int)se) return;
		PlayBGM( sounds[(int)se], bgmvol, pitch, fade );
    }
	public void PlayBGM( AudioClip clip, float vol = -1f, float pitch = 1f, float fade = 2.5f ){
        float OptionBGM = UserConfig.GetOptionBgm();
		
		// A null clip, or the clip already loaded in bgmSrc, leaves the music unchanged.
		if( clip == null)
		{
			return;
		}
		if( bgmSrc.clip == clip)
		{
			return;
		}
		// While music plays, it fades out first and the new clip starts once the fade clears
		// isPlayBgm; otherwise it starts at once.
		if( isPlayBgm){
			BgmStop( fade );
			StartCoroutine( _playBgmDelay( bgmSrc, clip, bgmvol, pitch ));
		}
		else{
			_playBgm( bgmSrc, clip, bgmvol, pitch );
		}
	}
	
	/// <summary>
	/// 音声再生
	/// </summary>
	/// <returns>再生時間</returns>
	/// <param name="clip">Clip.</param>
	public float PlayVoice( AudioClip clip, float vol = -1f, float pitch = 1f, float fade = 2.5f ){
		float OptionSE = UserConfig.GetOptionSe();

		// A pending voice fade is cancelled so it cannot stop the voice started here.
		if (voiceFadeCoroutine != null) {
			StopCoroutine ( voiceFadeCoroutine);
			voiceFadeCoroutine = null;
		}
        playVoice = true;
		// Returns the clip length in seconds, or 0 when the clip is null or voicevol is 0.01 or
		// less.
		return _PlayVoice( voiceSrc, clip, voicevol, pitch );
	}

	/// <summary>
	/// BGMボリューム変更
	/// </summary>
	/// <returns><c>true</c>, if volume was set_ ed, <c>false</c> otherwise.</returns>
	/// <param name="vol">ヴォル.</param>
	public bool SetVolumeBGM( float vol){
		// Changes only the source volume, not bgmvol or the saved value, so the next _playBgm sets
		// bgmvol again.
		if (bgmSrc != null) {
			bgmSrc.volume = vol;
			return true;
		}
		return false;
	}

	/// <summary>
	/// SEボリューム変更
	/// </summary>
	/// <returns><c>true</c>, if volume was set_ ed, <c>false</c> otherwise.</returns>
	/// <param name="vol">ヴォル.</param>
	public bool SetVolumeSE( float vol){
		if (seSrc != null) {
			seSrc.volume = vol;
			return true;
		}
		return false;
	}

	/// <summary>
	/// BGM停止
	/// </summary>
	/// <param name="fade">Fade.</param>
	public void BgmStop( float fade = 2f ){
		// Does nothing when no music is marked playing; isPlayBgm is cleared at once for fade 0,
		// or when the fade coroutine ends.
		if( isPlayBgm){
			if( fade == 0)
			{
				bgmSrc.Stop();
				isPlayBgm = false;
			}
			else
			{
				StartCoroutine( _bgmFade( fade ));
			}
		}
	}
	
	/// <summary>
	/// ボイス停止
	/// </summary>
	/// <param name="fade">Fade.</param>
	public void VoiceStop( float fade = 1f ){
		// A new fade replaces any running voice fade; fade 0 stops and clears the voice
		// immediately.
		if( fade != 0 )
		{
			if (voiceFadeCoroutine != null) {
				StopCoroutine ( voiceFadeCoroutine);
			}
			voiceFadeCoroutine = StartCoroutine( _voiceFade( fade ));
		}
		else
		{
			playVoice = false;
			voiceSrc.Stop();
			voiceSrc.clip = null;
		}

		if (voiceCorotine != null) {
			StopCoroutine ( voiceCorotine);
			voiceCorotine = null;
		}
	}

	private IEnumerator _playBgmDelay( AudioSource source, AudioClip clip, float volume, float pitch )
	{
		while( isPlayBgm ){
			yield return null;
		}
		_playBgm( source, clip, volume, pitch );
	}
	
	private IEnumerator _bgmFade( float fade )
	{
		// fvol starts from the user BGM option and falls by deltaTime/fade each frame; the volume
		// is multiplied by fvol every frame, so it drops faster than linearly. If the option is 0
		// or less, the music stops at once.
		float fvol = UserConfig.GetOptionBgm();
		while( fvol > 0)
		{
			yield return null;
			fvol -= Time.deltaTime / fade;
			if( fvol < 0 )
			{
				fvol = 0;
			}
			bgmSrc.volume = bgmSrc.volume * fvol;
		}
		bgmSrc.Stop();
		isPlayBgm = false;
		yield return null;
	}

	private IEnumerator _voiceFade( float fade )
	{
		// Same stepping as _bgmFade, applied to voiceSrc; the clip is cleared at the end so a
		// later PlayVoice starts clean.
		float fvol = UserConfig.GetOptionBgm();
		while( fvol > 0)
		{
			yield return null;
			fvol -= Time.deltaTime / fade;
			if( fvol < 0 )
			{
				fvol = 0;
			}
			voiceSrc.volume = voiceSrc.volume * fvol;
		}
		playVoice = false;
		voiceSrc.Stop();
		voiceSrc.clip = null;
		yield return null;
	}
	private IEnumerator BgmStopDelay( float delay)
	{
		// Waits delay seconds, then stops the music without a fade.
		yield return new WaitForSeconds(delay);
		BgmStop(0);
		yield return null;
	}
	
	private AudioSource _playSound( AudioSource source, AudioClip clip, float volume, float pitch ){
		// Plays only with a clip, volume above 0.01, and an existing, enabled and active listener;
		// otherwise returns null.
		if( clip != null && volume > 0.01f && mListener != null && mListener.enabled && NGUITools.GetActive(mListener.gameObject) )
		{
			source.pitch = pitch;
			source.PlayOneShot( clip, 1);
			return source;
		}
		return null;
	}
	private AudioSource _playBgm( AudioSource source, AudioClip clip, float volume, float pitch ){
		// There is no volume threshold for music; the clip loops and isPlayBgm is set only when it
		// actually starts.
		if( clip != null && mListener != null && mListener.enabled && NGUITools.GetActive(mListener.gameObject))
		{
            source.pitch = pitch;
            source.clip = clip;
			source.volume = volume;
			source.loop = true;
			source.Play();
			isPlayBgm = true;
            return source;
		}
		return null;
	}

	private float _PlayVoice( AudioSource source, AudioClip clip, float volume, float pitch){
		if( clip != null && volume > 0.01f )
		{
			source.pitch = pitch;
			source.clip = clip;
			source.volume = volume;
			source.Play();
			playVoice = true;
			return clip.length;
		}
		return 0;
	}

	public void AddSoundList(string key, SE value, AudioClip audioCrip)
	{
		// A duplicate key throws here, before the clip is appended, so sounds and str2se stay in
		// step.
		str2se.Add(key, value);
		sounds.Add(audioCrip);
	}

	public List<AudioClip> GetSoundSeList()
	{
		return sounds;
	}
}
