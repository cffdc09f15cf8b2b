/*
 * Returns UI strings by enum key from a Japanese or an English table, chosen by SetTextLanguage.
 */
using System.Collections.Generic;

public static class TextData
{
	// テキストデータ名
	public enum TEXT_DATA_NAME
	{
		SAMPLE,		//	サンプル
	}
	// テキストデータ
	private static Dictionary<TEXT_DATA_NAME, string> TEXT_DATA;

	// テキストデータ（日本語）
	private static Dictionary<TEXT_DATA_NAME, string> TEXT_DATA_JP = new Dictionary <TEXT_DATA_NAME, string>
	(){
		{ TEXT_DATA_NAME.SAMPLE, "サンプル" },
	};

	// テキストデータ（英語）
	private static Dictionary <TEXT_DATA_NAME, string> TEXT_DATA_EN = new Dictionary <TEXT_DATA_NAME, string>
	(){
		{ TEXT_DATA_NAME.SAMPLE, "SAMPLE" },
	};

	/// <summary>
	/// テキストデータの言語を指定します。
	/// </summary>
	/// <param name="langiage">Langiage.</param>
	public static void SetTextLanguage(string langiage)
	{
		// Only the exact string "English" selects English; any other value, null included, selects
		// Japanese.
		if( langiage == "English" ) 
		{
			TEXT_DATA = TEXT_DATA_EN;
		}
		else
		{
			TEXT_DATA = TEXT_DATA_JP;
		}
	}

	/// <summary>
	/// テキストデータ名からテキストデータを取得します。
	/// </summary>
	/// <returns>The text data.</returns>
	public static string GetTextData( TEXT_DATA_NAME name )
	{
		// SetTextLanguage must run first, because TEXT_DATA is null until then; a key missing from
		// the chosen table throws KeyNotFoundException.
		return ( TEXT_DATA[name] );
	}
}
