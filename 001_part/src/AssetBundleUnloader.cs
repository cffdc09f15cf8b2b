/*
 * Collects bundles to release and, when its object is destroyed, passes them to
 * AssetBundleControl. That unloads these bundles with their objects and unloads every other loaded
 * bundle while keeping its objects.
 */
using UnityEngine;
using System.Collections.Generic;

public class AssetBundleUnloader : MonoBehaviour {
	private AssetBundleControl assetBundleControl = null;

	private Dictionary<string, AssetBundle> assetBundles = new Dictionary<string, AssetBundle>();

	void Start () {
		assetBundleControl = GameObject.Find("Singleton").GetComponentInChildren<AssetBundleControl>();
	}
	
	// シーンアンロードのタイミングでAssetBundleをアンロードする
	public void Add(string key, AssetBundle assetbundle){
		AssetBundle ab;
		string hash = System.IO.Path.GetFileName(key);
		// Keyed by file name; if the same name is added twice, the first bundle is kept.
		if(!assetBundles.TryGetValue(hash, out ab)){
			assetBundles.Add(hash, assetbundle);
		}
	}

	// 本当のUnload
	void OnDestroy(){
		assetBundleControl.ClearAssetBundles(assetBundles);
		assetBundles.Clear();
		// Cleared so that the next AddUnloadList call creates a new unloader.
		assetBundleControl.assetbundleUnloader = null;
	}
}
