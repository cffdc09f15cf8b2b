/// <summary>
/// アセットバンドル読み込みの状態.
/// </summary>
public enum AssetBundleCallbackStatus {
	INIT,
	START,
	PROGRESS,
	DONE,
	ERROR,
}

/// <summary>
/// アセットバンドル読み込みの各段階で呼ばれる.
/// </summary>
public delegate void AssetBundleCallback(AssetBundleCallbackStatus stat, ref AssetBundleContainer container);
