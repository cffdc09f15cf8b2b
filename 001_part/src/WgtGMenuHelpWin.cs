/*
 * Help list sub-window of the menu. Each BtnHelpN button opens the shared text window on the
 * matching Help_NN entry through WgtGMenu. Closing hides this window and clears the menu's
 * sub-window flag, so the menu buttons respond again.
 */
using UnityEngine;

public class WgtGMenuHelpWin : MonoBehaviour {

	[SerializeField]
	GameObject wgtWin;
	[SerializeField]
	GameObject btnClose;
	[SerializeField]
	WgtGMenu wgtGMenu;
	[SerializeField]
	UIScrollView scroll;
	
	private void Start () {
	
	}
	
	private void Update () {
	
	}
	
	private void OnEnable()
	{
		// Runs each time the menu activates this window, so the list reopens at its start
		// position.
		this.scroll.ResetPosition();
	}
	
	public void OnClickButton( GameObject btn )
	{
		// Names without a case are ignored.
		switch (btn.name) 
		{
		case "BtnHelp1":
			wgtGMenu.OpenTextSubWin( WgtGMenuTextWin.TexType.Help_01 );
			break;
		case "BtnHelp2":
			wgtGMenu.OpenTextSubWin( WgtGMenuTextWin.TexType.Help_02 );
			break;
		case "BtnHelp3":
			wgtGMenu.OpenTextSubWin( WgtGMenuTextWin.TexType.Help_03 );
			break;
		case "BtnHelp4":
			wgtGMenu.OpenTextSubWin( WgtGMenuTextWin.TexType.Help_04 );
			break;
		case "BtnHelp5":
			wgtGMenu.OpenTextSubWin( WgtGMenuTextWin.TexType.Help_05 );
			break;
		case "BtnHelp6":
			wgtGMenu.OpenTextSubWin( WgtGMenuTextWin.TexType.Help_06 );
			break;
		case "BtnHelp7":
			wgtGMenu.OpenTextSubWin( WgtGMenuTextWin.TexType.Help_07 );
			break;
		case "BtnHelp8":
			wgtGMenu.OpenTextSubWin( WgtGMenuTextWin.TexType.Help_08 );
			break;
		case "BtnHelp9":
			wgtGMenu.OpenTextSubWin( WgtGMenuTextWin.TexType.Help_09 );
			break;
		case "BtnHelp10":
			wgtGMenu.OpenTextSubWin( WgtGMenuTextWin.TexType.Help_10 );
			break;
		case "BtnHelp11":
			wgtGMenu.OpenTextSubWin( WgtGMenuTextWin.TexType.Help_11 );
			break;
		}
	}
	
	//	ヘルプ画面を閉じる処理
	public void OnClickClose()
	{
		SoundManager.self.PlaySE( SoundManager.SE.BTN_CANCEL );
		// Without this call isOpenSubWin stays true and WgtGMenu.OnClickButton ignores every later
		// click.
		wgtGMenu.setSubWinClose();
		wgtWin.SetActive( false );
	}
}
