using UnityEngine;

// This container carries all of the information associated with the asset we're trying to import.
public class AssetBundleContainer {
	/// <summary>
	/// A failed download can be retried up to 3 more times before ERROR is reported.
	/// </summary>
	const int RETRY_COUNT = 3;
	public AssetBundle assetBundle;
	public string url;
	public int version;
	public object userObject;
	public AssetBundleCallback callback;
	public int retry;	// リトライ回数
	public string errorMessage;
	public AssetBundleControl.ErrorTypeID errorType;
	public float progress;
    
	/// <summary>
	/// The constructor leaves assetBundle unset; it is filled only when a bundle is found or
	/// loaded.
	/// </summary>
	public AssetBundleContainer(string url, int version, AssetBundleCallback callback, System.Object obj) {
		this.url = url;
		this.version = version;
		this.userObject = obj;
		this.callback = callback;
		this.retry = RETRY_COUNT;
		errorType = AssetBundleControl.ErrorTypeID.None;
	}
}
