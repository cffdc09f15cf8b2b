/*
 * Runs the replay dialog on the result screen. OpenRePlayDialog grows the dialog from zero to full
 * size, and the button lock in BtnManager is released only when that animation ends. The OK and
 * Cancel handlers each check and take the same lock, so presses made before the animation ends are
 * ignored, and so are any presses after the first. Both then hand control to the parent
 * PnlResultControl.
 */
using UnityEngine;

public class PnlRePlayDialog : MonoBehaviour {


	//////////////
	// property //
	//////////////
	[SerializeField]
	private GameObject sprRePlayDialogObj;


	////////////////////
	// public methods //
	////////////////////
	public void OpenRePlayDialog()
	{
		// アニメーション開始
		this.sprRePlayDialogObj.SetActive(true);
		this.sprRePlayDialogObj.transform.localScale = Vector3.zero;
		// Scale starts at zero on the line above, so each open plays the full 0.2 second grow to
		// normal size.
		TweenScale.Begin(this.sprRePlayDialogObj, 0.2f, Vector3.one);
		// Set replaces any callbacks already on onFinished, so repeated opens do not stack the
		// handler.
		EventDelegate.Set(this.GetComponentInChildren<TweenScale>().onFinished, this.OnTweenFinishedRePlayDialog);
	}

	// ダイアログの開始アニメーション終了時に呼ばれる
	private void OnTweenFinishedRePlayDialog()
	{
		// Clears the lock that OK and Cancel check, so the buttons only respond once the dialog
		// has fully appeared.
		BtnManager.self.SetUsedBtn(false);
	}

	// 演奏開始ボタンが押された時に呼ばれる
	public void OnClickRePlayOK()
	{
		if (!BtnManager.self.GetUsedBtn())
		{
			// Taking the lock before leaving makes a second tap, or a tap on the other button, do
			// nothing.
			BtnManager.self.SetUsedBtn(true);

			PnlResultControl panelResult = this.GetComponentInParent<PnlResultControl>();
			panelResult.GotoRhythmGame();
		}
	}
	

	public void OnClickRePlayCancel()
	{
		if (!BtnManager.self.GetUsedBtn())
		{
			BtnManager.self.SetUsedBtn(true);

			//  ダイアログを閉じる
			this.sprRePlayDialogObj.SetActive(false);

			// 曲選択画面に戻る
			PnlResultControl panelResult = this.GetComponentInParent<PnlResultControl>();
			panelResult.GotoMusicSelect();
		}
	}
}
