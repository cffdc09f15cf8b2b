/// <summary>
/// Holds one chart's song details, note list, fever windows, per-grade score tables and BPM.
/// NotesManager.Init copies the notes, fever start and end times, both score tables and the BPM
/// from it.
/// </summary>
public class RhythmGameData
{
	/// <summary>リザルトサーバ送信用データ</summary>
	public string msId;				//	楽曲ID
	public string title;			//	楽曲タイトル
	public string artist;			//	楽曲アーティスト
	public string char_asset_name;
	public int char_id;
	public string jacket_asset_name;
	public string music_asset_name;	//	楽曲サウンド名
	public string difficultID;		//	楽曲難易度ＩＤ
	public string difficultNum;		//	難易度（５段階）
	public NotesData[] notesArray;
	public float[] feverStartTime;
	public float[] feverEndTime;
	public string maxComboNum;		//	最大コンボ数
	public int maxScore;			//	最大スコア
	public int[] tapScoreData_normal;	//	各判定時スコア通常
	public int[] tapScoreData_fever;	//	各判定時スコアフィーバー時

	public int BPM;
}
