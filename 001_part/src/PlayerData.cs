using UnityEngine;

public class PlayerData {
	public int pieceNum;   // かけら枚数
	public int starNum;    // 星マーク枚数
	public int diaNum;     // ダイヤ
	/// <summary>
	/// Stored as a string.
	/// </summary>
	public string timeNow; // 現在時間
}
