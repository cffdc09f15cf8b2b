using UnityEngine;

/// <summary>
/// One collectible item's data.
/// </summary>
public class GetItemData {

	public	string	name;			// アイテム名称
	public	string	assetName;		// アセット名称
	/// <summary>
	/// Held as a string, not a number.
	/// </summary>
	public	string	num;			// コレクション数
	public	int		getFlag;		// 取得フラグ
	public	int		targetScore;	// 取得対象スコア
}
