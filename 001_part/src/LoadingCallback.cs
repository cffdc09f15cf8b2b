/// <summary>
/// LoadTransition の進行状態.
/// INIT → FADE_OUT → SCENE_CHANGE →（PAUSE）→ FADE_IN → DONE の順に届く.
/// </summary>
public enum LoadingCallbackStatus {
	INIT,
	FADE_OUT,
	FADE_IN,
	SCENE_CHANGE,
	PAUSE,
	DONE,
}

/// <summary>
/// LoadTransition の進行を受け取る. fade はフェードの進み具合（0～100）.
/// </summary>
public delegate void LoadingCallback(LoadingCallbackStatus stat, ref object obj, float fade);
