/// <summary>
/// マイページで順に開くダイアログ（チュートリアル・ログインボーナス・お知らせ）の一つ分.
/// </summary>
public delegate void MyPageDiaLogCallBack();
