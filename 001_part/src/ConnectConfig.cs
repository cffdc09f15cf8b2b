/*
 * Holds the network settings: apiUrl maps every API kind to the path placed after the server name,
 * and three mutable static fields keep the last response code, a store URL and a maintenance
 * comment for any code to read or overwrite. The dictionary reference is readonly but its contents
 * are not, and m_ResponseCode reads NG until something assigns it.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Connect系の設定データを持っているクラス.
/// </summary>
public static class ConnectConfig {
	/// <summary>APIアドレス(サーバ名の後ろに付与する部分)</summary>
	public static readonly Dictionary<ApiType, string> apiUrl = new Dictionary<ApiType, string>() {
		{ ApiType.NONE				,string.Empty},//NONE
		{ ApiType.TEST_CONNECT		,"Develops/test_json"},//TEST_CONNECT
		{ ApiType.TEST_ERROR		,"Develops/test_error"},//TEST_ERROR	
		{ ApiType.TEST_SESSION		,"Develops/test_session"},//TEST_SESSION
        { ApiType.UESR_CREATE       ,"Members/create_user"},//UESR_CREATE
        { ApiType.UESR_LOGIN        ,"Members/login_user"},//UESR_LOGIN
		{ ApiType.SESSION_CHECK		,"SessionChecks/get_session"},//SESSION_CHECK
		{ ApiType.USER_TRANSFER		,"Members/chuser"},//USER_TRANSFER
		{ ApiType.USER_STATUS		,"Users/status"},//USER_STATUS
        { ApiType.ADMOB             ,"Ads/get_admob_id"}, //ADMOB
		{ ApiType.MYPAGE_DATA		,"Mytops/get_data"},//MYPAGE_DATA
		{ ApiType.MYPAGE_LOGIN_BOUNUS,"Loginbonus/login_bonus"},//MYPAGE_LOGIN_BOUNUS
		{ ApiType.MUSICLIST			,"RhythmGames/get_music_list"},//MUSICLIST
        { ApiType.RHYTHMGAME_START  ,"RhythmGames/set_game_play"},//RHYTHMGAME_START
        { ApiType.RHYTHMGAME_PLAY	,"RhythmGames/get_game_data"},//RHYTHMGAME_PLAY
        { ApiType.RHYTHMGAME_RESULT ,"RhythmGames/set_game_result"},//RHYTHMGAME_RESULT
		{ ApiType.RHYTHMGAME_RETIRE  ,"RhythmGames/set_game_retire"},//RHYTHMGAME_RETIRE
        { ApiType.RHYTHMGAME_GAMEOVER ,"RhythmGames/set_game_over"},//RHYTHMGAME_GAMEOVER
		{ ApiType.ROLETTE_DATA		,"Gachas/get_gacha_data"},//ROLETTE_DATA
		{ ApiType.ROLETTE_EXEC		,"Gachas/exec_gacha"},//ROLETTE_EXEC
		{ ApiType.ROLETTE_UPDATE	,"Gachas/get_next_gacha_data"},//ROLETTE_UPDATE
		{ ApiType.PIECE_DATA		,"Pieces/get_piece_data"},//PIECE_DATA
		{ ApiType.PIECE_USE_PIECE	,"Pieces/use_piece"},//PIECE_USE_PIECE
		{ ApiType.DIARY_DATA		,"Diarys/get_diary_data"},//DIARY_DATA
		{ ApiType.DIARY_ITEM		,"Diarys/get_diary_item"},//DIARY_ITEM
		{ ApiType.DIARY_SET_READ	,"Diarys/set_read"},//DIARY_SET_READ
		{ ApiType.ALBUM_CARDLIST	,"Cards/get_card_list"},//ALBUM_CARDLIST
		{ ApiType.ALBUM_VOICELIST	,"Cards/get_voice_list"},//ALBUM_VOICELIST
		{ ApiType.QUIZ_INFO			,"Quizs/get_quiz_data"},//QUIZ_INFO
		{ ApiType.QUIZ_DATA			,"Quizs/start_quiz"},//QUIZ_DATA
		{ ApiType.QUIZ_RESULT		,"Quizs/set_quiz_data"},//QUIZ_RESULT
		{ ApiType.MENU_PRESENT_LIST	,"Presents/present_list"},//MENU_PRESENT_LIST
		{ ApiType.MENU_GET_PRESENT	,"Presents/get_present"},//MENU_GET_PRESENT
		{ ApiType.USER_LIFE_RECOVERY ,"Members/life_recovery"},//USER_LIFE_RECOVERY
		{ ApiType.USER_DATA ,"Stores/getUserData"}, //USER_DATA
		{ ApiType.URL_SCHEME,		"URL_Schemes/index"},//URL_SCHEME
		{ ApiType.DEBUG_SET_ITEM,	"Develops/set_item"},//DEBUG_SET_ITEM
		{ ApiType.DEBUG_SET_PRESENTS,"Develops/set_presents"},//DEBUG_SET_PRESENTS
		{ ApiType.DEBUG_RESET_LOGIN , "Develops/reset_login"},//DEBUG_RESET_LOGIN
		{ ApiType.DEBUG_RESET_CARD , "Develops/reset_card"},//DEBUG_RESET_CARD
		{ ApiType.DEBUG_RESET_DIARY , "Develops/reset_diary"},//DEBUG_RESET_DIARY
        { ApiType.DeviceToken , "Users/set_device"},//DeviceToken
		{ ApiType.ShopList , "Stores/shop_list"},//ShopList
		{ ApiType.CurrencyCode , "shops/currency_code"},//CurrencyCode
		{ ApiType.AssetVersion , "Downloads/getAssetVersion"},//AssetVersion
		{ ApiType.ErrorLog , "maintenances/client_log"},//ErrorLog
		{ ApiType.UserStatus , "users/status"},//UserStatus
		};
		
	/// <summary>返却されたResponseCode</summary>
	public static Connect.RESPONSE_CODE m_ResponseCode = Connect.RESPONSE_CODE.NG;
	/// <summary>ストアURL</summary>
	public static string m_StoreUrl = string.Empty;
	/// <summary>メンテナンスコメント</summary>
	public static string m_MaintComment = string.Empty;

	/// <summary>
	/// APIタイプ.
	/// </summary>
    public enum ApiType {
        /// <summary>
        /// Only NONE has an explicit number, so each later member is one more than the one before
        /// it. Inserting a member anywhere but just before Max renumbers every member after it, and
        /// any place that keeps these as plain ints would then point at a different API.
        /// </summary>
        NONE = 0,
        TEST_CONNECT,
        TEST_ERROR,
        TEST_SESSION,
        UESR_CREATE,
        UESR_LOGIN,
        SESSION_CHECK,
        USER_TRANSFER,
        USER_STATUS,
        ADMOB,
        MYPAGE_DATA,
        MYPAGE_LOGIN_BOUNUS,

        /// <summary>
        /// MUSICLIST through RHYTHMGAME_GAMEOVER (12 to 17) cover the rhythm game: music list,
        /// start, play data, result, retire and game over.
        /// </summary>
        MUSICLIST,
        RHYTHMGAME_START,
        RHYTHMGAME_PLAY,
        RHYTHMGAME_RESULT,
        RHYTHMGAME_RETIRE,
        RHYTHMGAME_GAMEOVER,

        ROLETTE_DATA,
        ROLETTE_EXEC,
        ROLETTE_UPDATE,
        PIECE_DATA,
        PIECE_USE_PIECE,
        DIARY_DATA,
        DIARY_ITEM,
        DIARY_SET_READ,
        ALBUM_CARDLIST,
        ALBUM_VOICELIST,

        /// <summary>
        /// QUIZ_INFO maps to get_quiz_data, QUIZ_DATA to start_quiz and QUIZ_RESULT to
        /// set_quiz_data, so go by the table, not the member name, when picking one.
        /// </summary>
        QUIZ_INFO,
        QUIZ_DATA,
        QUIZ_RESULT,

        MENU_PRESENT_LIST,
        MENU_GET_PRESENT,
        USER_LIFE_RECOVERY,
        USER_DATA,
        URL_SCHEME,
        /// <summary>
        /// The DEBUG_* members, like the TEST_* ones, map to Develops paths.
        /// </summary>
        DEBUG_SET_ITEM,
        DEBUG_SET_PRESENTS,
        DEBUG_RESET_LOGIN,
        DEBUG_RESET_CARD,
        DEBUG_RESET_DIARY,
        DeviceToken,
        ShopList,
		CurrencyCode,
		AssetVersion,
		ErrorLog,
		/// <summary>
		/// UserStatus (46) and USER_STATUS (8) reach the same status path spelled with different
		/// letter case, users/status versus Users/status.
		/// </summary>
		UserStatus,

        /// <summary>
        /// Max equals 47, the count of real members. apiUrl has an entry for every member except
        /// Max, so apiUrl[ApiType.Max] throws KeyNotFoundException.
        /// </summary>
        Max,
    }
}
