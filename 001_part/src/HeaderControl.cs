/*
 * Shows the three counts passed to HeaderUpdate in the header's labels, skipping any label left
 * unassigned, and passes the active-page lookup on to the MenuControl held in m_HeaderMenuControl.
 */
using UnityEngine;

/// <summary>
/// メニュー画面上部のヘッダー: ダイヤ・スター・ピースの所持数を表示する.
/// </summary>
public class HeaderControl : MonoBehaviour
{
	[SerializeField]
	private UILabel lblDiaNum = null;	// ダイヤ所持数
	[SerializeField]
	private UILabel lblStarNum = null;	// スター所持数
	[SerializeField]
	private UILabel lblPieceNum = null;	// ピース所持数

	[HideInInspector]
	public MenuControl m_HeaderMenuControl = null; //メニューコントロール

	/// <summary>
	/// 表示中のページ（MenuControl のアクティブな画面）.
	/// </summary>
	public GameObject GetActivePage()
	{
		// m_HeaderMenuControl must be assigned before this is called; while it is null this
		// throws.
		return m_HeaderMenuControl.GetPnlActive();
	}

	/// <summary>
	/// 所持数の表示を更新する.
	/// </summary>
	public void HeaderUpdate(int dia, int star, int piece)
	{
		if (lblDiaNum != null) {
			lblDiaNum.text = dia.ToString();
		}
		if (lblStarNum != null) {
			lblStarNum.text = star.ToString();
		}
		if (lblPieceNum != null) {
			lblPieceNum.text = piece.ToString();
		}
	}
}
