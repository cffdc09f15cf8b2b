/*
 * Watches network reachability every frame between GetReachabilityStatusStart and
 * GetReachabilityStatusStop, and calls the registered callback once each time the status drops to
 * NotReachable. Update reads Application.internetReachability unless SetDebugReachability has
 * pinned a status, which then stays pinned because nothing clears isDebugReachability. Start and
 * Stop both reset the notified flag, so a fresh watch reports a drop that is already under way.
 */
using UnityEngine;
using System.Collections;

/// <summary>
/// ネットワークへの接続状態.
/// </summary>
public enum ReachabilityStatus {
	NotReachable,	// 接続なし
	WIFI,			// 無線LAN
}

/// <summary>
/// 監視中にネットワークが切れた時に呼ばれる.
/// </summary>
public delegate void ReachabilityErrorCallback();

/// <summary>
/// ネットワーク接続状態の監視.
/// GetReachabilityStatusStart から GetReachabilityStatusStop までの間、毎フレーム状態を見て、
/// 接続なしになった時にコールバックを呼ぶ.
/// </summary>
public class NetworkStatusObject : MonoBehaviour {

	private ReachabilityStatus reachabilityStatus = ReachabilityStatus.WIFI;
	private bool isDebugReachability = false;
	private ReachabilityErrorCallback errorCallback = null;
	private bool isWatching = false;
	private bool isErrorNotified = false;

	/// <summary>
	/// 現在の接続状態.
	/// </summary>
	public ReachabilityStatus currentReachabilityStatus {
		get { return reachabilityStatus; }
	}

	/// <summary>
	/// 初期化.
	/// </summary>
	public void Init() {
		GetReachabilityStatusStop();
	}

	/// <summary>
	/// 監視を開始する. 接続なしになったら cb を呼ぶ.
	/// </summary>
	public void GetReachabilityStatusStart(ReachabilityErrorCallback cb) {
		errorCallback = cb;
		isWatching = true;
		isErrorNotified = false;
	}

	/// <summary>
	/// 監視を停止する.
	/// </summary>
	public void GetReachabilityStatusStop() {
		isWatching = false;
		errorCallback = null;
		isErrorNotified = false;
	}

	/// <summary>
	/// デバッグ用に接続状態を変更する. 以後は端末の接続状態より優先する.
	/// </summary>
	public void SetDebugReachability(ReachabilityStatus stat) {
		reachabilityStatus = stat;
		isDebugReachability = true;
	}

	void Update() {
		if (!isWatching) {
			return;
		}
		// Carrier data and local area network both map to WIFI here; only NotReachable is treated
		// as a drop.
		if (!isDebugReachability) {
			// 端末の接続状態を読む
			reachabilityStatus = (Application.internetReachability == NetworkReachability.NotReachable) ? ReachabilityStatus.NotReachable : ReachabilityStatus.WIFI;
		}
		if (reachabilityStatus == ReachabilityStatus.NotReachable) {
			// 切れた時に一度だけ知らせる（つながり直したらまた知らせる）
			if (!isErrorNotified) {
				isErrorNotified = true;
				Debug.Log("NetworkStatusObject: not reachable");
				if (errorCallback != null) {
					errorCallback();
				}
			}
		} else {
			// Any reachable frame rearms the notice, so after a reconnect the next drop calls the
			// callback again.
			isErrorNotified = false;
		}
	}
}
