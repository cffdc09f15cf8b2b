/*
 * Maps sound effect, voice and BGM kinds to asset ID strings, and picks which character's voice
 * variant to use. SetCharID sets page_CharID from the character stored in myPage_CharID, and draws
 * a random one when none is chosen. GetVoice then appends a character number to the voice's base
 * ID. SetCharID should run before GetVoice is called with its default character, since the two
 * share these static IDs.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// サウンドの設定データ
/// </summary>
public static class SoundConfig {

	#region サウンド系

	/// <summary>
	/// SE
	/// </summary>
	public enum SE_Type {
		/// <summary>
		/// Values start at 0 and count up by one, matching the numbers in SE_ID's trailing comments
		/// (QZ_INCORRECT_ANSWER is 43). Adding a member anywhere but just before Max shifts every
		/// later number.
		/// </summary>
		NONE=0,
		OK,
		CANCEL,
		ROGIN,
		TAP,
		LONG_TAP,
		GAME_PERFECT_CLEAR,
		GAME_CLEAR,
		GAME_OVER,
		SCORE_COUNT_UP,
		LEVEL_GAGE_UP_S_1,
		LEVEL_GAGE_UP_A_1,
		LEVEL_GAGE_UP_A_2,
		LEVEL_GAGE_UP_A_3,
		LEVEL_GAGE_UP_B_1,
		LEVEL_GAGE_UP_B_2,
		LEVEL_GAGE_UP_B_3,
		LEVEL_GAGE_UP_B_4,
		LEVEL_GAGE_UP_B_5,
		LEVEL_GAGE_UP_B_6,
		LEVEL_GAGE_UP_C_1,
		LEVEL_GAGE_UP_C_2,
		LEVEL_GAGE_UP_C_3,
		LEVEL_GAGE_UP_C_4,
		LEVEL_GAGE_UP_C_5,
		LEVEL_GAGE_UP_C_6,
		LEVEL_GAGE_UP_C_7,
		LEVEL_GAGE_UP_C_8,
		LEVEL_GAGE_UP_C_9,
		LEVEL_GAGE_UP_C_10,
		LEVEL_DISPLAY,
		ROULETTE_ROLL,
		ROULETTE_STOP,
		ROULETTE_RESULT,
		TEN_ROULETTE_RESULT,
		SPECIAL_ROULETTE_RESULT,
		PIECE_EFFECT,
		ITEM_GET,
		RARE_ITEM_GET,
		CALENDER_DIA_GET,
		CALENDER_DIA_BOUNUS,
		QZ_COUNT_DOWN,
		QZ_CORRECT_ANSWER,
		QZ_INCORRECT_ANSWER,


		/// <summary>
		/// Max (44) has no SE_ID entry, so SE_ID[SE_Type.Max] throws KeyNotFoundException.
		/// </summary>
		Max,
	}
	/// <summary>
	/// SEデータ
	/// </summary>
	public static readonly Dictionary<SE_Type, string> SE_ID = new Dictionary<SE_Type, string> {
		{SE_Type.NONE , string.Empty },//NONE SE_Type:0
		{SE_Type.OK , "s_003" },//OK SE_Type:1
		{SE_Type.CANCEL , "s_004" },//CANCEL SE_Type:2
		{SE_Type.ROGIN , "s_009" },//ROGIN SE_Type:3
		{SE_Type.TAP , "s_020" },//TAP SE_Type:4
		{SE_Type.LONG_TAP , "s_023" },//LONG_TAP SE_Type:5
		{SE_Type.GAME_PERFECT_CLEAR , "s_008" },//GAME_PERFECT_CLEAR SE_Type:6
		{SE_Type.GAME_CLEAR , "s_007" },//GAME_CLEAR SE_Type:7
		{SE_Type.GAME_OVER , "s_028" },//GAME_OVER SE_Type:8
		{SE_Type.SCORE_COUNT_UP , "s_029" },//SCORE_COUNT_UP SE_Type:9
		{SE_Type.LEVEL_GAGE_UP_S_1 , "s_051" },//LEVEL_GAGE_UP_S_1 SE_Type:10
		{SE_Type.LEVEL_GAGE_UP_A_1 , "s_050" },//LEVEL_GAGE_UP_A_1 SE_Type:11
		{SE_Type.LEVEL_GAGE_UP_A_2 , "s_049" },//LEVEL_GAGE_UP_A_2 SE_Type:12
		{SE_Type.LEVEL_GAGE_UP_A_3 , "s_048" },//LEVEL_GAGE_UP_A_3 SE_Type:13
		{SE_Type.LEVEL_GAGE_UP_B_1 , "s_047" },//LEVEL_GAGE_UP_B_1 SE_Type:14
		{SE_Type.LEVEL_GAGE_UP_B_2 , "s_046" },//LEVEL_GAGE_UP_B_2 SE_Type:15
		{SE_Type.LEVEL_GAGE_UP_B_3 , "s_045" },//LEVEL_GAGE_UP_B_3 SE_Type:16
		{SE_Type.LEVEL_GAGE_UP_B_4 , "s_044" },//LEVEL_GAGE_UP_B_4 SE_Type:17
		{SE_Type.LEVEL_GAGE_UP_B_5 , "s_043" },//LEVEL_GAGE_UP_B_5 SE_Type:18
		{SE_Type.LEVEL_GAGE_UP_B_6 , "s_042" },//LEVEL_GAGE_UP_B_6 SE_Type:19
		{SE_Type.LEVEL_GAGE_UP_C_1 , "s_041" },//LEVEL_GAGE_UP_C_1 SE_Type:20
		{SE_Type.LEVEL_GAGE_UP_C_2 , "s_040" },//LEVEL_GAGE_UP_C_2 SE_Type:21
		{SE_Type.LEVEL_GAGE_UP_C_3 , "s_039" },//LEVEL_GAGE_UP_C_3 SE_Type:22
		{SE_Type.LEVEL_GAGE_UP_C_4 , "s_038" },//LEVEL_GAGE_UP_C_4 SE_Type:23
		{SE_Type.LEVEL_GAGE_UP_C_5 , "s_037" },//LEVEL_GAGE_UP_C_5 SE_Type:24
		{SE_Type.LEVEL_GAGE_UP_C_6 , "s_036" },//LEVEL_GAGE_UP_C_6 SE_Type:25
		{SE_Type.LEVEL_GAGE_UP_C_7 , "s_035" },//LEVEL_GAGE_UP_C_7 SE_Type:26
		{SE_Type.LEVEL_GAGE_UP_C_8 , "s_034" },//LEVEL_GAGE_UP_C_8 SE_Type:27
		{SE_Type.LEVEL_GAGE_UP_C_9 , "s_033" },//LEVEL_GAGE_UP_C_9 SE_Type:28
		{SE_Type.LEVEL_GAGE_UP_C_10 , "s_032" },//LEVEL_GAGE_UP_C_10 SE_Type:29
		{SE_Type.LEVEL_DISPLAY , "s_052" },//LEVEL_DISPLAY SE_Type:30
		{SE_Type.ROULETTE_ROLL , "s_060" },//ROULETTE_ROLL SE_Type:31
		{SE_Type.ROULETTE_STOP , "s_112" },//ROULETTE_STOP SE_Type:32
		{SE_Type.ROULETTE_RESULT , "s_073" },//ROULETTE_RESULT SE_Type:33
		{SE_Type.TEN_ROULETTE_RESULT , "s_074" },//TEN_ROULETTE_RESULT SE_Type:34
		{SE_Type.SPECIAL_ROULETTE_RESULT, "s_075" },//SPECIAL_ROULETTE_RESULT SE_Type:35
		{SE_Type.PIECE_EFFECT , "s_053" },//PIECE_EFFECT SE_Type:36
		{SE_Type.ITEM_GET , "s_058" },//ITEM_GET SE_Type:37
		{SE_Type.RARE_ITEM_GET , "s_059" },//RARE_ITEM_GET SE_Type:38
		{SE_Type.CALENDER_DIA_GET , "s_078" },//CALENDER_DIA_GET SE_Type:39
		{SE_Type.CALENDER_DIA_BOUNUS , "s_079" },//CALENDER_DIA_BOUNUS SE_Type:40
		{SE_Type.QZ_COUNT_DOWN	, "s_011"},//QZ_COUNT_DOWN SE_Type:41
		{SE_Type.QZ_CORRECT_ANSWER , "s_015" },//QZ_CORRECT_ANSWER SE_Type:42
		{SE_Type.QZ_INCORRECT_ANSWER, "s_018" },//QZ_INCORRECT_ANSWER SE_Type:43
	};

	/// <summary>
	/// ボイス
	/// </summary>
	public enum VOICE_Type {
		/// <summary>
		/// Values 1 to 32 each have a VOICE_ID entry. GetVoice replaces any type absent from
		/// VOICE_ID, such as Max (33), with NONE before indexing.
		/// </summary>
		NONE=0,

		/// <summary>
		/// TITLE_CALL is the only type for which GetVoice sets init. With init, the ALL character
		/// gives suffix 0 and any unlisted character gives 1, instead of a random 1 to 4.
		/// </summary>
		TITLE_CALL,
		ALARM_MOVE,
		SHOP_MOVE,
		QUIZ_STRAT,
		QUIZ_REZULT_NORMAL_CLEAR,
		QUIZ_REZULT_PERFECT_CLEAR,
		QUIZ_REZULT_PERFECT_MISS,

		KARAOKE_MOVE,
		RHYTHMGAME_START,
		RHYTHMGAME_10COMBO,
		RHYTHMGAME_50COMBO,
		RHYTHMGAME_100COMBO,
		RHYTHMGAME_200COMBO,
		RHYTHMGAME_300COMBO,
		RHYTHMGAME_400COMBO,
		RHYTHMGAME_500COMBO,
		RHYTHMGAME_GAMEOVER,
		RESULT_MAXCOMBO,
		RESULT_RANK_S,
		RESULT_RANK_A,
		RESULT_RANK_B,
		RESULT_RANK_C,

		PIECE_MOVE,
		PIECE_CARD_GET_NORMAL,
		PIECE_CARD_GET_RARE,

		ROULETTE_MOVE,
		ROULETTE_NORMAL_START,
		ROULETTE_NORMAL_RESULT,
		ROULETTE_SPECIAL_START,
		ROULETTE_SPECIAL_RESULT,

		CALENDER_MOVE,

		MENU_MOVE,

		Max,
	}

	/// <summary>
	/// キャラクターID選択中
	/// </summary>
	public static int myPage_CharID = 0;
	/// <summary>
	/// 画面に表示しているキャラクターID
	/// </summary>
	public static int page_CharID = 0;

	/// <summary>
	/// キャラCVデータ
	/// </summary>
	public static readonly  Dictionary<VOICE_Type, string> VOICE_ID = new Dictionary<VOICE_Type, string> {
		{VOICE_Type.NONE , string.Empty },
		{VOICE_Type.TITLE_CALL , "s_080" },
		{VOICE_Type.ALARM_MOVE , "s_081" },
		{VOICE_Type.SHOP_MOVE , "s_082" },
		{VOICE_Type.QUIZ_STRAT , "s_083" },
		{VOICE_Type.QUIZ_REZULT_NORMAL_CLEAR , "s_084" },
		{VOICE_Type.QUIZ_REZULT_PERFECT_CLEAR , "s_085" },
		{VOICE_Type.QUIZ_REZULT_PERFECT_MISS , "s_086" },
		{VOICE_Type.KARAOKE_MOVE , "s_087" },
		{VOICE_Type.RHYTHMGAME_START , "s_088" },
		{VOICE_Type.RHYTHMGAME_10COMBO , "s_089" },
		{VOICE_Type.RHYTHMGAME_50COMBO , "s_090" },
		{VOICE_Type.RHYTHMGAME_100COMBO , "s_091" },
		{VOICE_Type.RHYTHMGAME_200COMBO , "s_092" },
		{VOICE_Type.RHYTHMGAME_300COMBO , "s_093" },
		{VOICE_Type.RHYTHMGAME_400COMBO , "s_094" },
		{VOICE_Type.RHYTHMGAME_500COMBO , "s_095" },
		{VOICE_Type.RHYTHMGAME_GAMEOVER , "s_096" },
		{VOICE_Type.RESULT_MAXCOMBO , "s_097" },
		{VOICE_Type.RESULT_RANK_S , "s_098" },
		{VOICE_Type.RESULT_RANK_A , "s_099" },
		{VOICE_Type.RESULT_RANK_B , "s_100" },
		{VOICE_Type.RESULT_RANK_C , "s_101" },
		{VOICE_Type.PIECE_MOVE , "s_102" },
		{VOICE_Type.PIECE_CARD_GET_NORMAL , "s_103" },
		{VOICE_Type.PIECE_CARD_GET_RARE , "s_104" },
		{VOICE_Type.ROULETTE_MOVE , "s_105" },
		{VOICE_Type.ROULETTE_NORMAL_START , "s_106" },
		{VOICE_Type.ROULETTE_NORMAL_RESULT , "s_107" },
		{VOICE_Type.ROULETTE_SPECIAL_START , "s_108" },
		{VOICE_Type.ROULETTE_SPECIAL_RESULT, "s_109" },
		{VOICE_Type.CALENDER_MOVE , "s_110" },
		{VOICE_Type.MENU_MOVE , "s_111" },
	};

	/// <summary>
	/// BGM
	/// </summary>
	public enum BGM_Type {
		NONE=0,
		LOGIN,
		QUIZ,
		COMMON,
		REZULT,
		ALBUM,

		/// <summary>
		/// BGM_ID, unlike SE_ID and VOICE_ID, also lists MAX, so every BGM_Type value can be looked
		/// up without KeyNotFoundException.
		/// </summary>
		MAX,
	}
	/// <summary>
	/// BGMデータ
	/// </summary>
	public static readonly Dictionary<BGM_Type, string> BGM_ID = new Dictionary<BGM_Type, string> {
		{BGM_Type.NONE , string.Empty },
		{BGM_Type.LOGIN , "b_001" },
		{BGM_Type.QUIZ , "b_002" },
		{BGM_Type.COMMON , "b_003" },
		{BGM_Type.REZULT , "b_004" },
		{BGM_Type.ALBUM , "b_005" },
		{BGM_Type.MAX , string.Empty },
	};



	#endregion
	/// <summary>
	/// 使用するキャラクターIDを設定する
	/// </summary>
	/// <param name="id_">キャラクターID選択されていたら代入</param>
	public static void SetCharID( AppConfig.CardCharID id_=AppConfig.CardCharID.MAX,bool init=false){
		
		// The outcome goes to page_CharID, while myPage_CharID keeps the player's choice across
		// calls.
		int useID = 0;
		
		// The default MAX means keep the stored choice; only a real ID overwrites myPage_CharID.
		if ( id_!=AppConfig.CardCharID.MAX ) {
			myPage_CharID = (int)id_;
		}
		
		// 0 means no fixed character. With init, Random.Range(0, 5) yields 0 to 4 because the int
		// upper bound is exclusive; otherwise Random.Range(1, 5) yields 1 to 4.
		if ( myPage_CharID == 0 ) {
			useID = init ? Random.Range(0, 5):Random.Range( 1,5 );
			
			// Outside init the draw repeats until it differs from the character on screen:
			// page_CharID 3 leaves only 1, 2 or 4. With page_CharID 0 the first draw always
			// stands.
			if ( !init ) {
				while ( useID == page_CharID ) {
					useID = Random.Range(1,5);
				}
			}
		} else {
			// A chosen character is reused every time, even if it equals the one already shown.
			useID = myPage_CharID;
		}
		
		page_CharID = useID;
	}

	/// <summary>
	/// Returns the voice ID followed by "_" and a character suffix: RESULT_RANK_S with a character
	/// that the switch maps to 2 gives "s_098_2". Passing -1 uses page_CharID, so the result
	/// depends on the last SetCharID.
	/// </summary>
	public static string GetVoice( VOICE_Type type_,int charID_=-1 ) {
		string ret = string.Empty;
		bool init = false;

		// Unknown types fall back to NONE, so the VOICE_ID lookup below cannot throw.
		type_ = VOICE_ID.ContainsKey(type_) ? type_:VOICE_Type.NONE;
		charID_ = charID_ == -1 ? page_CharID:charID_;

		switch ( type_ ) {
		case VOICE_Type.TITLE_CALL:
			init = true;
			break;
		default:
			break;
		}

		// The switch, not the enum's own numbers, fixes the suffix; each named character yields
		// its own value from 1 to 4.
		switch ( (AppConfig.CardCharID)charID_ ) {
		case AppConfig.CardCharID.ALL:
			// ALL gives 0 for the title call and a fresh random 1 to 4 otherwise, so two calls can
			// pick different characters.
			charID_ = init ? 0:Random.Range(1,5);
			break;
		case AppConfig.CardCharID.HASHIBA_NATUKI:
			charID_ = 1;
			break;
		case AppConfig.CardCharID.MATHUNAGA_TOMOYA:
			charID_ = 2;
			break;
			
		case AppConfig.CardCharID.KATAKURA_KEIICHI:
			charID_ = 3;
			break;
		case AppConfig.CardCharID.NAOE_THUYOSHI:
			charID_ = 4;
			break;
		default:
			// init===trueは0が返るので除外している
			charID_ = init ? 1:Random.Range(1,5);
			break;
		}
		ret = VOICE_ID[type_];
		// For NONE the base ID is string.Empty, so only "_" and the suffix remain.
		ret = ret + "_" + charID_.ToString();
		return ret;
	}
}
