/*
 * Holds a rhythm game result between the game and the result screen: ResultData is a plain set of
 * public fields, and RhythmGameResultData keeps one in a static field reached through its self
 * instance.
 */
using UnityEngine;
using LitJson;

/// <summary>
/// Data holder with no behaviour; the result screen reads score, counts, combo flags, difficulty,
/// reward arrays, play cost and msid from it.
/// </summary>
public class ResultData : MonoBehaviour
{
    public string msId; //楽曲ID
    public string musicTitle; //リズムゲームプリズム上での楽曲名
    public string artist; //リズムゲームプリズム上でのアーティスト名

    public int chara_id;
    public int perfectNum; //PerfectNotes数
    public int goodNum; //GoodNotes数
    public int missNum; //missNotes数
    public int comboNum; //ComboNotes数

    public int score; //Score
    public int highScore; //High Score
    public int difficultyId; //楽曲難易度
    public bool full_Combo; //フルコンボ
    public bool perfect_Combo; //パーフェクトコンボ
    public GetItemData[] normal_ItemData; //通常報酬
    public GetItemData[] first_ItemData; //初回報酬
    public GetItemData[] combo_ItemData; //フルコンボ報酬
    public GetItemData[] perfect_ItemData; //パーフェクトコンボ報酬

    public int maxScore; //楽曲最大スコア
    public int LevelS_Line;
    public int LevelA_Line;
    public int LevelB_Line;
    public int LevelC_Line;

    public string new_musicTitle; //次レベル楽曲タイトル
    public int new_difficultyId; //次レベル楽曲難易度
    public string new_music_jacket_asset_name; //次レベル楽曲ジャケット画像アセット名
    public string new_music_music_asset_name; //次レベル楽曲音源パス
    public bool Release_Music; //終了ミュージックか

    public int useDiaNum; //各難易度プレイ時のダイヤ消費量
    public int playerDiaNum;//ユーザーの所持ダイヤ数

    public string msid;
}

public class RhythmGameResultData : MonoBehaviour
{
    public static RhythmGameResultData self;

    /// <summary>
    /// Static, so the stored result outlives any single instance; OnDestroy clears only self, not
    /// this field.
    /// </summary>
    private static ResultData resultData;

    void Awake()
    {
        // The last instance to wake becomes self, and callers reach the data only through it.
        self = this;
    }

    void Start()
    {
    }

    void OnDestroy()
    {
        self = null;
    }

    public void SetResultData(ResultData RhythmGameData)
    {
        // Stores the reference as given; a later call replaces it.
        resultData = RhythmGameData;
    }

    public ResultData GetResultData()
    {
        return resultData;
    }
}
