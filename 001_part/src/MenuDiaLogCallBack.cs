/// <summary>
/// メニューのダイアログ（お知らせ・チュートリアル）を閉じた時に呼ばれる.
/// </summary>
public delegate void MenuDiaLogCallBack();
