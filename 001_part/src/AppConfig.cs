/*
 * Holds the app's shared constants and a few static fields for the rhythm game. It defines enums
 * for game modes, dialogs, screens, characters, roulette, tap judging, combos, difficulty, notes,
 * result-screen grades and tutorial screens. It also holds lookup tables from character and
 * tutorial ids to display strings. Nothing here runs logic beyond field initialisers. Several
 * enums end in a Max or MAX member that equals the count of the members before it when numbering
 * starts at 0.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Holds no instance state: every field is static, so one value is shared by all code that uses the
/// type.
/// </summary>
public class AppConfig {
		
		//	ギ?ームモードタイ?プ列挙
		public enum RHYTHMGAMEMODETYPE{
			GAMEMODE_NORMAL,			//	ノ?マル
            GAMEMODE_NORMAL_DEBUG,		//	ノ?マルDEBUG
			GAMEMODE_NORMAL_DEBUG_50000,//	ノ?マルDEBUG50000
			GAMEMODE_MUSIC_CREATE,		//	楽?曲データ作成
			GAMEMODE_PETFECTAUTO,		//	PETFECTAUTO
			GAMEMODE_GOODAUTO,			//	GOODAUTO
		};

		public enum DialogType{
			DIALOG_TYPE_ONE_BUTTON,		//	?OKボ??タン1こだけ
			DIALOG_TYPE_TWO_BUTTON,		//	?OKボ??タンとキ??ンセルボ??タン2こ
		}

		/// <summary>
		/// Has no initialiser, so it stays null until some code assigns a name.
		/// </summary>
		public static string gotoPageName;

        //	ページ切替に使用
        public enum GameModeType {  
			RHYTHMGAME = 0,
			ROULETTE,
			QUIZ,
			PIECE,
			CALENDER,
			ALBUM,
            CARD,
		}

        //	ミュ?ジ?クとユ??ザ?選択画面でつかうキ??ャラクタ?ID
        public enum CardCharID{
            /// <summary>
            /// ALL is 0 and the four characters are 1 to 4, so MAX is 5; nickName has an entry for
            /// every value except MAX.
            /// </summary>
            ALL   = 0 ,
            HASHIBA_NATUKI ,
            MATHUNAGA_TOMOYA ,
            KATAKURA_KEIICHI ,
            NAOE_THUYOSHI ,
            MAX,
        }

        public enum MusicSelectMode{
			SELECT_LIST,
			MUSIC_INFO,
			Max,
		}

		public enum DialogDiaNeedType{
			/// <summary>
			/// All four named members share the value 10, so they compare equal and ToString on 10
			/// yields only one of the names; Max follows the last explicit value and is 11, not a
			/// count.
			/// </summary>
			RHYTHMGAME = 10,				//リ?ズムゲ??ムを始める時に必要なダイ?ヤ
			ROULETTE = 10,					//ルーレ?ットを始める時に必要なダイ?ヤ
			ROULETTE_TEN= 10,				//ルーレ?ットを１０回した時の時に必要なダイ?ヤ
			QUIZ = 10,						//クイ?ズを始める時に必要なダイ?ヤ
			Max,
		}

		public enum RouletteRollType{
			OUTSIDE = 0,
			INSIDE,
			Max,
		}

		public enum RouletteFeverType{
			START = 0,
			END,
			Max,
		}

		public enum RouletteChanceTime{
			/// <summary>
			/// The number is the enum value itself, so it takes an explicit int cast to read 60;
			/// Max becomes 61.
			/// </summary>
			CHANCE_TIME = 60,			//チャ?ンスタイ?ム時間 
			Max,
		}
		
		public enum RhyThmGameTapRankType{
			GAME_TAP_RANK_PERFECT,
			GAME_TAP_RANK_GOOD,
			GAME_TAP_RANK_MISS,
			Max,
		};
		
		public enum RhyThmGameComboType{
			GAME_COMBO_NORMAL,
			GAME_COMBO_FULL,
			GAME_COMBO_PERFECT,
			Max,
		}
		
		public enum RhyThmGameModeType{
			GAME_MODE_NORMAL,		//	通常
			GAME_MODE_FEVER,		//	フ?ィ?バー
			Max,
		}
		
		public enum RhyThmGameOpenType{
			GAME_COMBO_LOCK,		//	?ロ?ッ?ク
			GAME_COMBO_OPEN,		//	?オ?ープン
			Max,
		}
		
		public enum RhyThmGameDifficultyType{
			GAME_DIFFICULTY_EASY,		//	簡単
			GAME_DIFFICULTY_NORMAL,		//	まあまあ
			GAME_DIFFICULTY_HARD,		//	難しい
			Max,
		}
		
		public enum RhyThmGameTapPointType{
			GAME_TAP_POINT_TOP,
			GAME_TAP_POINT_CENTER,
			GAME_TAP_POINT_BOTTOM,
			Max,
		}
		
		public enum RhyThmGameNotesType{
			GAME_TAP_NORMAL,			//ノ?マルノ?ーツ
			GAME_TAP_LONG_TOP,			//ロ?ングノ?ツの始ま?り
			GAME_TAP_LONG_TAIL,			//ロ?ングノ?ツの終わ?り
			Max
		}
		
		public enum RhyThmGameLevelType{
			GAME_LEVEL_S,				//	等級　S
			GAME_LEVEL_A,				//	等級　A
			GAME_LEVEL_B,				//	等級　B
			GAME_LEVEL_C,				//	等級　C
			Max,
		}
		
		//	リ?ザル?ト画面　レ?ベル?バ?の段数1段あたりの増加数	段数
		public enum RhyThmGameResultLevelBarNumType{
			/// <summary>
			/// Values grow as the grade falls, from 1 for S to 10 for C.
			/// </summary>
			RESULT_BAR_NUM_LEVEL_S = 1,
			RESULT_BAR_NUM_LEVEL_A = 3,
			RESULT_BAR_NUM_LEVEL_B	= 6,
			RESULT_BAR_NUM_LEVEL_C	= 10,
		}
		
		public enum RhyThmGameResultComboAwardType{
			PERFECT,
			FULL,
			MAX,
		}

		/// <summary>
		/// Judge of one tap, 0 to 3 in the order NotesManager passes its grades to EffectBase._Init
		/// (PERFECT, GOOD, BAD, NONE); TapEffect switches on these values.
		/// </summary>
		public enum TAP_JUDGE{
			TAP_PERFECT,		//	Perfect
			TAP_GOOD,			//	Good
			TAP_MISS,			//	Bad
			TAP_OUT,			//	判定なし
		}

	/// <summary>
	/// Readonly fixes only the reference; entries can still be added or changed, and looking up
	/// CardCharID.MAX throws KeyNotFoundException.
	/// </summary>
	public static readonly Dictionary<CardCharID, string> nickName = new Dictionary<AppConfig.CardCharID, string>(){
		{CardCharID.ALL, "全員"},
		{CardCharID.HASHIBA_NATUKI, "なっちゃん"},
		{CardCharID.MATHUNAGA_TOMOYA, "まっつん"},
		{CardCharID.KATAKURA_KEIICHI, "恵ちゃん"},
		{CardCharID.NAOE_THUYOSHI, "つよぽん"},
	};

	/// <summary>
	/// A plain int that starts at 0, the value of CardCharID.ALL.
	/// </summary>
	public static int myPage_CharID = 0;
	
	public enum MYPAGE_INFO_ACTIVE{
		ACTIVE,
		NOACTIVE,
	}
	
	public static MYPAGE_INFO_ACTIVE myPage_Info = MYPAGE_INFO_ACTIVE.ACTIVE;
	
	//	情?報吹き出し
	public enum RhyThmGameResultScoreObjType{
		BACKGROUND,		//バ?ック
		PERFECT_COUNT,	//Perfectのカ?ウント
		GOOD_COUNT,		//Goodのカ?ウント
		BAD_COUNT,		//Badのカ?ウント
		COMBO_COUNT,	//コ?ンボ?数
		SCORE_COUNT,	//スコ?ア
		HIGH_SCORE_COUNT,	//ハ?イ?スコ?ア
		MAX
	}

	//	レ?ベル?メ?ータ
	public enum RhyThmGameResultLevelObjType{
		CHARACTER,		//	キ?ャラ
		BAR_BACGROUND,	//	バ?ーの背景
		BAR,			//	バ?ー
		LEVEL,			//	レ?ベル
		SCORE,			//	点数
		FLASH_EFFECT,	//	フ?ラッシュエ?フェクト
	}

	public enum RhyThmGameResultLevelLineBarType{
		/// <summary>
		/// The gaps match RhyThmGameResultLevelBarNumType: C's 10 plus B's 6 gives 16, plus A's 3
		/// gives 19, plus S's 1 gives 20.
		/// </summary>
		RESULT_BAR_LINE_LEVEL_S = 20,			// 段の順番数
		RESULT_BAR_LINE_LEVEL_A = 19,			// 段の順番数
		RESULT_BAR_LINE_LEVEL_B = 16,			// 段の順番数
		RESULT_BAR_LINE_LEVEL_C = 10,			// 段の順番数
	}
	
	//ゲ?ーム画面の大枠モ?ード
	public static RHYTHMGAMEMODETYPE debug_GameMode = RHYTHMGAMEMODETYPE.GAMEMODE_NORMAL;
	
	//	チュ?ートリアル画面番号タ?グ
	public enum TUTORIAL_ID
	{
		/// <summary>
		/// MAX is 7; tutorialDic maps each of the seven screens but not MAX.
		/// </summary>
		MYPAGE,
		MUSICLIST,
		ROULETTE,
		QUIZ,
		PIECE,
		CARENDER,
		ALARM,
		MAX,

	}
	
	
	//	タイ?トル名用辞書
	public static  Dictionary<TUTORIAL_ID, string> tutorialDic = new Dictionary<TUTORIAL_ID, string>(){
		{TUTORIAL_ID.MYPAGE, "MyPage"},
		{TUTORIAL_ID.MUSICLIST, "MusicList"},
		{TUTORIAL_ID.ROULETTE, "Roulette"},
		{TUTORIAL_ID.QUIZ, "Quiz"},
		{TUTORIAL_ID.PIECE, "PIece"},
		{TUTORIAL_ID.CARENDER, "Diary"},
		{TUTORIAL_ID.ALARM, "Alarm"}
	};
}
