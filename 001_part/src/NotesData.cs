/// <summary>
/// Public fields with a parameterless constructor are what LitJson maps to and from the saved
/// chart.
/// </summary>
public class NotesData
{
	public int id;					// 自身が何番目のノーツか
	public int tapPoint;			// 4終点の何番目を叩くべきか[0, 1, 2, 3]
	public int notesType;			// ノートのタイプ [Normal, Long]
	public int characterType;		// どのキャラが使うべきか
	public float createTime;		// 生成時間

	// コンストラクタ
	public NotesData() {
		this.id = 0;
		this.tapPoint = 0;
		this.notesType = 0;
		this.characterType = 0;
		this.createTime = 0.0f;
	}
}
