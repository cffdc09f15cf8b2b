/*
 * Downloads asset bundles one at a time from a queue and keeps the loaded ones, keyed by file
 * name. RegisterDownloadQueue hands over an already-loaded bundle at once or enqueues a request.
 * Update starts DownloadAssetBundle whenever the cache is ready and no download is running. That
 * coroutine first makes sure the version table has been fetched, then downloads one bundle. It
 * reports INIT, START, PROGRESS, DONE or ERROR to both the global progress callback and the
 * container's own callback, and re-queues the request after a stall timeout. Downloads are
 * serialised through a named WWWmutex. Bundles are unloaded either at once or later through an
 * AssetBundleUnloader.
 */
using System.Collections.Generic;
using System.Collections;
using UnityEngine;
using System;
using System.IO;
using LitJson;

public class AssetBundleControl : MonoBehaviour {
	public  enum ErrorTypeID {
		None,
		Timeout,
		TotalTimeout,
		Error,
		NULL,
	}

    /// <summary>
    /// Seconds summed across downloads, from when the queue was last empty or the last success,
    /// before giving up; EACH_TIMEOUT is the number of seconds progress may stay unchanged.
    /// </summary>
    const float TOTAL_TIMEOUT = 1000.0f;       // codo見て諦めるまでの時間
    const float EACH_TIMEOUT = 30.0f;          // codo見て諦めるまでの時間

	public AssetBundleUnloader assetbundleUnloader = null;

	private Queue<AssetBundleContainer> assetBundleDownloadQueue = new Queue<AssetBundleContainer>();
    private Dictionary<string, AssetBundle> assetBundles = new Dictionary<string, AssetBundle>();

	const string m_name = "AssetBundle";
	WWWmutex mutex = null;

    float totalElapsedTime = 0.0f;
    /// <summary>
    /// True while a DownloadAssetBundle coroutine is running; it is cleared at the end of that
    /// coroutine so Update can start the next download.
    /// </summary>
    bool IsAssetBundleDownload = false;
	bool assetbundleDownloadAllDone = false;	// 全アセットバンドルのダウンロード完了（携帯に残っているキャッシュも含む）

	private Connect connectControl;

	void Start () {
		connectControl = GameObject.Find("Singleton").GetComponentInChildren<Connect>();
		mutex = new WWWmutex();
    }
	
	void Awake(){
	}
	
	// 排他処理を済ませて、開いたクリティカルセクションを離さない
	private IEnumerator WaitOne(){
		// クリティカルセクション
		while(mutex.IsUse(m_name)){
			yield return null;
		}
		mutex.Use(m_name);	// クリティカルセクションを開く
		yield return null;
	}

	// クリティカルセクションを閉じる
	private void Release(){
		mutex.Release(m_name);
	}

	// Update is called once per frame
	void Update () {
		if (!Caching.ready) {
			return;
		} else {
			// Only one download coroutine runs at a time; each one takes a single item from the
			// queue.
			if(!IsAssetBundleDownload && assetBundleDownloadQueue.Count > 0){
				assetbundleDownloadAllDone = false;
                IsAssetBundleDownload = true;
                StartCoroutine(DownloadAssetBundle());
			}else{
				assetbundleDownloadAllDone = true;
			}
		}
	}

    public void RegisterDownloadQueue(string url, int version, AssetBundleCallback callback=null, System.Object obj=null) {
		string path  = System.IO.Path.GetFileName(url);
		// The version argument is replaced by the version table's entry for the URL's file name.
		version = Common.getAssetBundleVersion(path);

		Debug.Log(string.Format("{0}(ver.{1}) regist download.", url, version));
        AssetBundleContainer container = new AssetBundleContainer(url, version, callback, obj);
        //  キャッシュ確認 ---
        AssetBundle ab;
        // A bundle already loaded under the same file name gets DONE synchronously, without INIT
        // or START, and is not queued.
        if (assetBundles.TryGetValue(path, out ab)) {
            Debug.Log((string.Format("{0}(ver.{1}) is already cached & loaded.", url, version)));
            container.assetBundle = ab;
            if (callback != null) {
                callback(AssetBundleCallbackStatus.DONE, ref container);
            }
        }
        else {
            // The total timer restarts only when a request arrives at an empty queue.
            if (assetBundleDownloadQueue.Count == 0) {
                totalElapsedTime = 0.0f;
            }

            assetBundleDownloadQueue.Enqueue(container);
            assetbundleDownloadAllDone = false;
        }
        //  ------------
    }

	
	// キャッシュされているアセットバージョンをリセットする
	public void ResetVersion(){
		Common.assetBundleVersion = null;
	}

	// AssetBundleVersionの取得
	public ConnectContainer DownloadAssetBundleVersion(){
		ConnectContainer con = null;
		// Requested only while the table is unset. Otherwise null is returned and
		// DownloadAssetBundle skips the wait.
		if(Common.assetBundleVersion == null){
			con = connectControl.Post(ConnectConfig.ApiType.AssetVersion, Connect.ResultType.JSON, true, false,  AssetVersion, null, 10f);
		}
		return con;
	}

    IEnumerator DownloadAssetBundle() {
        float elapsedTime = 0.0f;
        float prev_progress = 0.0f;
		int assetVersion = 0;
		{
			// バージョン取得
			ConnectContainer con = DownloadAssetBundleVersion();
			if(con != null){
				// 取得できるまで待つ
				while(con.isActive){
					yield return null;
				}
				// 取得に失敗したらここで止める
				if(con.errorType != Connect.ErrorTypeID.None){
					while(true){
						yield return null;
					}
				}
			}
		}

		AssetBundle asset = null;
        bool skipDownload = false;
		// The queue is not empty here: Update starts this coroutine only when Count > 0, and only
		// this coroutine dequeues.
		AssetBundleContainer container = assetBundleDownloadQueue.Dequeue();
		if(progressCallback != null) {
			progressCallback(AssetBundleCallbackStatus.INIT, ref container);
		}
		if(container.callback != null) {
			container.callback(AssetBundleCallbackStatus.INIT, ref container);
		}
		
		string url   = container.url;
		string hash  = System.IO.Path.GetFileName(url);
		// Keyed by file name: for ".../abc.unity3d" the key is "abc.unity3d".
		assetVersion = Common.getAssetBundleVersion(hash);
		Debug.Log(string.Format("{0}(ver.{1}) is Download", url, assetVersion));

		if(!skipDownload){
			yield return StartCoroutine(WaitOne());
			
			container.errorMessage = string.Empty;	// エラーメッセージ
			container.errorType = ErrorTypeID.None;	// エラー状態
			while (!Caching.ready) {
				yield return null;
			}
		
            // With the same URL and version, Unity loads the bundle from its cache; with a
            // different version it downloads it again.
            WWW www = WWW.LoadFromCacheOrDownload(url, assetVersion);
	
            if(progressCallback != null) {
				progressCallback(AssetBundleCallbackStatus.START, ref container);
			}
            if(container.callback != null) {
				container.callback(AssetBundleCallbackStatus.START, ref container);
			}
			
            // ダウンロード処理（一定時間動きがなかったらタイムアウト）
            while (!www.isDone) {
				// タイムアウトチェック
				if (prev_progress == www.progress) {
                    elapsedTime += Time.deltaTime;
                } else {
                    prev_progress = www.progress;
                    elapsedTime = 0.0f;
                }
                totalElapsedTime += Time.deltaTime;
				if (elapsedTime >= EACH_TIMEOUT || totalElapsedTime > TOTAL_TIMEOUT){
					string msg = (elapsedTime >= EACH_TIMEOUT) ? "EACH_TIMEOUT" : "TOTAL_TIMEOUT";
					Debug.LogWarning("warning: " + msg);
                	break;
				}
                container.progress = www.progress;
                if (progressCallback != null) {
                    progressCallback(AssetBundleCallbackStatus.PROGRESS, ref container);
                }
                if (container.callback != null) {
                    container.callback(AssetBundleCallbackStatus.PROGRESS, ref container);
                }
                yield return null;
            }
            bool bOK = (www.isDone && www.error == null && www.assetBundle != null) ? true : false;
            // A request abandoned on timeout is disposed while still running.
            if (!bOK && !www.isDone) {
                www.Dispose();
            }
            // If both limits are passed, TotalTimeout takes priority over Timeout.
            if (!bOK && totalElapsedTime > TOTAL_TIMEOUT){
				container.errorMessage = "error: connect total time out";
				container.errorType = ErrorTypeID.TotalTimeout;
            }else if(!bOK && elapsedTime >= EACH_TIMEOUT){
				container.errorMessage = "error: connect time out";
				container.errorType = ErrorTypeID.Timeout;
			}else if(www.error != null){
				container.errorMessage = www.error;
				container.errorType = ErrorTypeID.Error;
			}else if(www.assetBundle == null){
				container.errorMessage = "error: www.assetBundle is null";
				container.errorType = ErrorTypeID.NULL;
			}else{
				asset = www.assetBundle;
				container.assetBundle = asset;
				
				hash = System.IO.Path.GetFileName(url);
				assetBundles.Add(hash, asset);
				
                if(progressCallback != null) {
					progressCallback(AssetBundleCallbackStatus.DONE, ref container);
				}
                if(container.callback != null) {
					container.callback(AssetBundleCallbackStatus.DONE, ref container);
				}
				www.Dispose();
				// A success restarts the total timer for the next bundle.
				totalElapsedTime = 0.0f;
			}

			// エラー発生
			if(container.errorType != ErrorTypeID.None){
				string msg = string.Format("Error: {0}(ver.{1})\n{2}", url, assetVersion, container.errorMessage);
				Debug.LogError(msg);
				// Timeout keeps the retry count, so the request is re-queued with one fewer.
				// TotalTimeout, Error and NULL end the request; Error and NULL also wipe the whole
				// cache and every loaded bundle. With RETRY_COUNT 3, a bundle is re-queued at
				// counts 3, 2 and 1, so ERROR comes on the fourth timeout.
				switch(container.errorType){
				case ErrorTypeID.TotalTimeout:
					container.retry = 0;
					break;
				case ErrorTypeID.Timeout:
					break;
                case ErrorTypeID.Error:
				case ErrorTypeID.NULL:
					container.retry = 0;
					Caching.CleanCache();
					ClearAssetBundles(true);	// AssetBundleの解放
					break;
				}
				if(container.retry == 0){
					if(progressCallback != null){
						progressCallback(AssetBundleCallbackStatus.ERROR, ref container);
					}
					if(container.callback != null){
						container.callback(AssetBundleCallbackStatus.ERROR, ref container);
					}
					// The failure is also reported through Connect under the "asset_error" tag.
					connectControl.PostLog("asset_error", msg);
					www.Dispose();
				}else{
					container.retry -= 1;	// リトライへ
					// Re-queued at the back, behind any other pending bundles.
					assetBundleDownloadQueue.Enqueue(container);
				}
			}
			// Reached on every path that passed WaitOne, so the mutex is always given back.
			Release();
        }

		IsAssetBundleDownload = false;
		
		Debug.Log("queue cont: " + assetBundleDownloadQueue.Count);
	}

	// AssetBundleありの解放
	public void ClearAssetBundles(bool loadObject){
		AssetBundle assetbundle;
        // When loadObject is true, the objects loaded from each bundle are destroyed as well.
        foreach(string key in assetBundles.Keys) {
			if( assetBundles.TryGetValue(key, out assetbundle) ) {
				if( assetbundle != null ) {
					assetbundle.Unload(loadObject);	// すべての適用
				}
				assetbundle = null;
			}			
		}
		assetBundles.Clear();
	}
	
	/// <summary>
	/// AssetBundleの解放
	/// unload に含まれているプレハブは置く
	/// </summary>
	public void ClearAssetBundles(Dictionary<string, AssetBundle> unload){
		// Each loaded bundle that also appears with a non-null value in unload is unloaded with
		// its objects; every other loaded bundle is unloaded but keeps its objects. Keys found
		// only in unload are ignored.
		AssetBundle assetbundle;
        foreach(string key in assetBundles.Keys) {
			bool bSAfe = false;
			if( unload.TryGetValue(key, out assetbundle) ) {
				if( assetbundle != null ) {
					assetbundle.Unload(true);	// Objectを消す
					bSAfe = true;
				}
				assetbundle = null;
			}
			if( assetBundles.TryGetValue(key, out assetbundle) ) {
				if( assetbundle != null && bSAfe == false) {
					assetbundle.Unload(false);	// Objectは残す
				}
				assetbundle = null;
			}
		}
		assetBundles.Clear();
	}

	#region callback
	// アセットバージョン取得が完了した時
	private void AssetVersion(ConnectStatus stat, ref ConnectContainer container){
		// FINISH replaces the version table with the JSON "version_data" object as a map from file
		// name to int. ERROR clears the login flag and loads the Error scene.
		switch(stat){
		case ConnectStatus.INIT:
			break;
		case ConnectStatus.VALIDATE:
			break;
		case ConnectStatus.FINISH:
			string text = container.www.text;
			JsonData jstr = JsonMapper.ToObject(text);
			JsonData data = jstr["version_data"];
            IDictionary dictTmp = data;
			Common.assetBundleVersion = new Dictionary<string, int>(dictTmp.Count);
			foreach(string k in dictTmp.Keys){
				int v = (int)data[k];
				Common.assetBundleVersion.Add(k, v);
			}
			break;
		case ConnectStatus.ERROR:
			UserConfig.login = false;
			LoadTransition.Load("Error", LoadTransition.FADE_ERROR_TIME, Color.white, null, null);
			break;
		}
	}
	#endregion

    #region プログレスバー用
	public void SetProgressCallback(AssetBundleCallback progress){
        progressCallback = progress;
    }

	/// <summary>
	/// A single global callback; each SetProgressCallback call replaces the previous one.
	/// </summary>
	AssetBundleCallback progressCallback = null;
	#endregion

	#region AssetBundleの解放
	public void AddUnloadList(AssetBundleContainer c){
		
		
		AddUnloadList(c.url, c.assetBundle);
	}
	
	public void AddUnloadList(string key, AssetBundle a){
		// The unloader is created from its prefab on demand; it clears this field in OnDestroy, so
		// the next call creates a new one.
		if(assetbundleUnloader == null){
			GameObject prefab = Resources.Load("Prefabs/AssetBundleUnloader") as GameObject;
			GameObject obj = Instantiate(prefab) as GameObject;
			obj.SetActive(true);
			assetbundleUnloader = obj.GetComponent<AssetBundleUnloader>();
		}
		assetbundleUnloader.Add(key, a);
	}
	#endregion
}
