using System.Collections.Generic;

/// <summary>
/// WebViewクラスで使われる定数やコマンドをまとめたクラスです。
/// </summary>
public static class WebViewConfig
{
    public enum URLID
    {
        NONE = 0,
        USER_AGENT,
        MAINTENANCE,
        INFORMATION,
        DEBUG,
        MAIN,
        DEBUG_USER,

        /// <summary>
        /// MAX equals the ID count (7) and has no entry here, so indexing webViewURL with it throws
        /// KeyNotFoundException.
        /// </summary>
        MAX,
    };
    /// <summary>
    /// Each ID before MAX needs an entry here.
    /// </summary>
    public static readonly Dictionary<URLID, string> webViewURL = new Dictionary<URLID, string> {
        { URLID.NONE, string.Empty },               // パス指定なし
        
        { URLID.USER_AGENT, "Members/set_agent" },  // ユーザーエージェントを設定

        { URLID.MAINTENANCE, string.Empty },        // メンテナンス情報取得
        { URLID.INFORMATION, "Informations/index" },// お知らせインデックス
        { URLID.DEBUG, string.Empty },              // デバッグ用。任意のページを表示
        { URLID.MAIN, string.Empty },               // メイン
        { URLID.DEBUG_USER, string.Empty },         // デバッグ用。ページは読み込まない
    };
}
