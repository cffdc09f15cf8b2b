// Stand-in for NGUI's Localization (NGUI is not available here): texts by key from a CSV TextAsset whose first row is
// "KEY,<language>,<language>...", one key a row; `language` picks the column that Get reads.
using System;
using System.Collections.Generic;
using System.Text;
using UnityEngine;

/// <summary>Localized texts by key, in the selected language.</summary>
public static class Localization
{
	static readonly List<string> s_Languages = new List<string>();
	static readonly Dictionary<string, string[]> s_Texts = new Dictionary<string, string[]>();
	static string s_Language;

	/// <summary>The selected language: a column name of the loaded CSV. Before one is set, the first column.</summary>
	public static string language
	{
		get { return s_Language ?? (s_Languages.Count > 0 ? s_Languages[0] : null); }
		set { s_Language = value; }
	}

	/// <summary>
	/// Reads a CSV: the header "KEY,<language>...", then one key a row. Fields may be quoted ("" for a quote inside,
	/// commas and line breaks allowed), and the two characters \n in a text stand for a line break. Without merge the
	/// texts loaded before are dropped. Returns false when the asset is missing or has no header.
	/// </summary>
	public static bool LoadCSV(TextAsset asset, bool merge = false)
	{
		if (asset == null) return false;
		List<List<string>> rows = ParseCsv(asset.text);
		if (rows.Count == 0 || rows[0].Count < 2) return false;
		if (!merge)
		{
			s_Languages.Clear();
			s_Texts.Clear();
		}

		List<string> header = rows[0];
		var columns = new int[header.Count];
		for (int i = 1; i < header.Count; i++)
		{
			string lang = header[i].Trim();
			int index = s_Languages.IndexOf(lang);
			if (index < 0)
			{
				s_Languages.Add(lang);
				index = s_Languages.Count - 1;
				foreach (string key in new List<string>(s_Texts.Keys)) s_Texts[key] = Widen(s_Texts[key]);
			}
			columns[i] = index;
		}

		for (int r = 1; r < rows.Count; r++)
		{
			List<string> row = rows[r];
			string key = row[0].Trim();
			if (key.Length == 0) continue;
			string[] texts = s_Texts.TryGetValue(key, out string[] old) ? Widen(old) : new string[s_Languages.Count];
			for (int i = 1; i < header.Count && i < row.Count; i++) texts[columns[i]] = row[i].Replace("\\n", "\n");
			s_Texts[key] = texts;
		}
		return true;
	}

	static string[] Widen(string[] texts)
	{
		if (texts.Length >= s_Languages.Count) return texts;
		var wider = new string[s_Languages.Count];
		Array.Copy(texts, wider, texts.Length);
		return wider;
	}

	/// <summary>The text of the key in the selected language; the key itself when there is none.</summary>
	public static string Get(string key)
	{
		if (key == null) return null;
		string lang = language;
		int index = lang != null ? s_Languages.IndexOf(lang) : -1;
		if (index < 0) index = 0;
		if (s_Texts.TryGetValue(key, out string[] texts) && index < texts.Length && texts[index] != null) return texts[index];
		return key;
	}

	static List<List<string>> ParseCsv(string text)
	{
		var rows = new List<List<string>>();
		var row = new List<string>();
		var field = new StringBuilder();
		bool quoted = false;
		bool any = false;
		for (int i = 0; i < text.Length; i++)
		{
			char c = text[i];
			if (quoted)
			{
				if (c == '"')
				{
					if (i + 1 < text.Length && text[i + 1] == '"') { field.Append('"'); i++; }
					else quoted = false;
				}
				else field.Append(c);
				continue;
			}
			switch (c)
			{
				case '"':
					quoted = true;
					any = true;
					break;
				case ',':
					row.Add(field.ToString());
					field.Clear();
					any = true;
					break;
				case '\r':
					break;
				case '\n':
					if (any || field.Length > 0) row.Add(field.ToString());
					if (row.Count > 0) rows.Add(row);
					row = new List<string>();
					field.Clear();
					any = false;
					break;
				default:
					field.Append(c);
					any = true;
					break;
			}
		}
		if (any || field.Length > 0) row.Add(field.ToString());
		if (row.Count > 0) rows.Add(row);
		return rows;
	}
}
