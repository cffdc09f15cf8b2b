/*
 * Runs one scene change behind a full-screen fade, driven by a coroutine on a throwaway object
 * that survives the level load. A static Load overload sets the shared callback, raises the static
 * busy flag and creates the object. Start then fades out, claims the mutex, loads the level by
 * index or name, fades back in and destroys itself. The single static callback gets INIT,
 * FADE_OUT, SCENE_CHANGE, PAUSE, FADE_IN and DONE in that order, with PAUSE repeated each frame
 * while Pause is set. The busy flag is cleared only at the very end, so every Load call made
 * before then returns null.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;

public class LoadTransition : MonoBehaviour
{
    private const string m_name = "LoadTransition";

	private WWWmutex mutex;

	/// <summary>
	/// Set by both Load overloads and cleared only in the last step of Start, so exactly one
	/// Load-driven transition runs at a time.
	/// </summary>
	private static bool isLoadTransition = false;

	public static float FADE_TIME = 0.2f;
	public static float FADE_ERROR_TIME = 0.5f;

	[HideInInspector] public string levelIndexOrName = "0";
	[HideInInspector] public bool isIndex = true;
	[HideInInspector] public float fadeOutSeconds;
	[HideInInspector] public float fadeInSeconds;
	[HideInInspector] public Color imageOpaqueColor = Color.white;

	private Connect connectControl;

	private bool fadeEnd;
	private float percentFadeInOrOut;
	private bool fadingIn = false;

	public static string prevScene = string.Empty;

	/// <summary>
	/// Static, so one callback and one user object are shared by all instances; each Load call
	/// overwrites them, with null when none is given.
	/// </summary>
	private static LoadingCallback	callback_func;
	private static object			callback_object;

	private static bool				is_pause = false;
	public static bool				isPrevSceneWeb = false;

	private float showingPercent
	{
		// Maps progress to visible amount: at percentFadeInOrOut 0.25 this is 0.75 while fading in
		// and 0.25 while fading out.
		get { return (fadingIn)
			? 1.0f - percentFadeInOrOut
			: percentFadeInOrOut;
		}
	}

	/** ポーズ設定のセット */
	public static bool Pause {
		get { return is_pause; }
		set { is_pause = value; }
	}

	public static bool IsLoadTransition {
		get { return isLoadTransition; }
	}

	private void Awake()
	{
		connectControl = GameObject.Find("Singleton").GetComponentInChildren<Connect>();
		mutex = new WWWmutex();
	}

	private IEnumerator WaitOne()
	{
		// Polls once per frame until the mutex no longer reports this name as in use, then claims
		// it.
		while (mutex.IsUse(m_name)) {
			yield return null;
		}
		mutex.Use(m_name);
		yield return null;	// ここ空けておかないと、Release()前に他が処理される可能性がある
	}

	private void Release()
	{
		mutex.Release(m_name);
	}

	private void FadeCallback(float last)
	{
		fadeEnd = true;
	}

	public bool GetFadeEnd()
	{
		return fadeEnd;
	}

	private IEnumerator Fade(bool fade_in, float seconds)
	{
		// Progress goes to the callback as a percent of elapsed time, computed as time / seconds *
		// 100; with seconds 0.2, after 0.1 s it reports 50. The loop ends only when FadeCallback
		// sets fadeEnd, and a final call always passes exactly 100.
		LoadingCallbackStatus stat = (fade_in)
			? LoadingCallbackStatus.FADE_IN
			: LoadingCallbackStatus.FADE_OUT;

		// Reset before FadeOn so that a leftover true from the previous fade cannot end this loop
		// at once.
		fadeEnd = false;
		if (fade_in) {
			Platform.FadeOn(imageOpaqueColor, 1, 0, seconds, FadeCallback);
		}
		else {
			Platform.FadeOn(imageOpaqueColor, 0, 1, seconds, FadeCallback);
		}

		float fade = 0;
		float time = 0;
		while (!fadeEnd) {
			if (callback_func != null) {
				callback_func(stat, ref callback_object, fade);
			}
			yield return null;
			time += Time.deltaTime;
			fade = (time / seconds * 100.0f);
		}

		if (callback_func != null) {
			callback_func(stat, ref callback_object, 100.0f);
		}
		yield break;
	}

	private IEnumerator Start()
	{
		Debug.Log("LoadTransition Start. "+levelIndexOrName);
		// Without this the object and this coroutine would be destroyed by the LoadLevel call
		// below before the fade-in could run.
		DontDestroyOnLoad(gameObject);
        yield return new WaitForEndOfFrame();
		if (callback_func != null) {
			callback_func(LoadingCallbackStatus.INIT, ref callback_object, 0);
		}

		//----------------
		// フェードアウト
		//----------------
		yield return StartCoroutine(Fade(false, fadeOutSeconds));

		// 一フレーム待機
		yield return new WaitForEndOfFrame();
		yield return null;

		// シーン変更
		yield return StartCoroutine(WaitOne());

		if (callback_func != null) {
			callback_func(LoadingCallbackStatus.SCENE_CHANGE, ref callback_object, 0);
		}
		// While paused the mutex is released so other users can proceed, and it is claimed again
		// before loading continues.
		if (is_pause) {
			Release();

			while (is_pause) {
				if (callback_func != null) {
					callback_func(LoadingCallbackStatus.PAUSE, ref callback_object, 0);
				}
				yield return null;
			}
			yield return StartCoroutine(WaitOne());
		}

		// Recorded just before the load, so prevScene names the scene being left.
		prevScene = Application.loadedLevelName;
		if (isIndex) {
			// levelIndexOrName holds an index as text when isIndex is true, as written by the int
			// Load overload, and is parsed back here.
			Application.LoadLevel(int.Parse(levelIndexOrName));
		}
		else {
			Application.LoadLevel(levelIndexOrName);
		}

		System.GC.Collect();

		// Two frames pass after the load before the pause check and fade-in.
		yield return null;
		yield return null;

		if (is_pause) {
			Release();

			while (is_pause) {
				if (callback_func != null) {
					callback_func(LoadingCallbackStatus.PAUSE, ref callback_object, 0);
				}
				yield return null;
			}
			yield return StartCoroutine(WaitOne());
		}

		//----------------
		// フェードイン
		//----------------
		yield return StartCoroutine(Fade(true, fadeInSeconds));

		if (callback_func != null) {
			callback_func(LoadingCallbackStatus.DONE, ref callback_object, 0);
		}
		yield return new WaitForEndOfFrame();
		yield return null;
		// Cleared before teardown so that a later Load starts with no stale callback.
		callback_func = null;
		callback_object = null;

		// Destroy is deferred to the end of the frame, so the release, FadeOff and flag reset
		// below still run in this coroutine.
		Destroy(gameObject);
		Release();
		Platform.FadeOff();
		isLoadTransition = false;
	}

	public static LoadTransition InstantiateManually(float secondsFade, Color color)
	{
		GameObject go = new GameObject("loadTransition", typeof(LoadTransition));
		LoadTransition lt = go.GetComponent<LoadTransition>();
		lt.fadeInSeconds = secondsFade;
		lt.fadeOutSeconds = secondsFade;
		lt.imageOpaqueColor = color;
		// アルファのみ画像側が参照
		lt.imageOpaqueColor.a = 1.0f;
		return lt;
	}

	public static void SetCallback(LoadingCallback func, object obj)
	{
		callback_func = func;
		callback_object = obj;
	}

	public static LoadTransition Load(string levelName, float secondsFade, Color color, LoadingCallback callback=null, object obj=null) {
		Debug.Log("LoadTransition Load: "+levelName+" ("+(!isLoadTransition)+")");

		// A null return means the request was dropped because another transition is running;
		// callers must check for it.
		if (isLoadTransition) {
			return null;
		}

		LoadTransition.SetCallback(callback, obj);
		isLoadTransition = true;
		// Reset on every accepted Load, so a caller that wants it true must set it after this
		// returns.
		isPrevSceneWeb = false;

		LoadTransition lt = InstantiateManually(secondsFade, color);
		lt.isIndex = false;
		lt.levelIndexOrName = levelName;
		return lt;
	}

	/// <summary>
	/// FADE_TIME の白フェードでシーンを切り替える.
	/// </summary>
	public static LoadTransition Load(string levelName) {
		return Load(levelName, FADE_TIME, Color.white);
	}

	/// <summary>
	/// 指定秒数の白フェードでシーンを切り替える.
	/// </summary>
	public static LoadTransition Load(string levelName, float secondsFade) {
		return Load(levelName, secondsFade, Color.white);
	}

	public static LoadTransition Load(int levelIndex, float secondsFade, Color color, LoadingCallback callback=null, object obj=null) {
		Debug.Log("LoadTransition Load: "+levelIndex+" ("+(!isLoadTransition)+")");

		if (isLoadTransition) {
			return null;
		}
		
		LoadTransition.SetCallback(callback, obj);
		isLoadTransition = true;
		isPrevSceneWeb = false;

		LoadTransition lt = InstantiateManually(secondsFade, color);
		lt.isIndex = true;
		lt.levelIndexOrName = levelIndex.ToString();
		return lt;
	}

	private IEnumerator WaitUntilFinishedProc()
	{
		while (true) {
			yield return null;
		}
	}

	public YieldInstruction WaitUntilFinished()
	{
		return StartCoroutine(WaitUntilFinishedProc());
	}

	/// <summary>
	/// Unlike Load, these copy a prefab and neither set the busy flag nor touch the callback.
	/// </summary>
	public static LoadTransition InstantiateWithLevel (LoadTransition prefab, string levelName)
	{
		LoadTransition newPrefab = Instantiate(prefab) as LoadTransition;
		newPrefab.isIndex = false;
		newPrefab.levelIndexOrName = levelName;
		return newPrefab;
	}
	public static LoadTransition InstantiateWithLevel (LoadTransition prefab, int levelIndex)
	{
		LoadTransition newPrefab = Instantiate(prefab) as LoadTransition;
		newPrefab.isIndex = true;
		newPrefab.levelIndexOrName = levelIndex.ToString();
		return newPrefab;
	}
}
