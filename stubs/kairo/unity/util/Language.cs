// Stand-in for the kairo framework's Language: the soft-key and text tables (column 0 the game's text, column N language N;
// a key that is an identifier, such as hirc_prefix, has language N's text in column N + 1).
using System.Collections.Generic;

namespace kairo.unity.util
{
	public class Language
	{
		public const int JAPANESE = 0;
		public const int ENGLISH = 1;

		// The language in use; the host may change it.
		public static int language_ = JAPANESE;
		private static Dictionary<string, string[]> softLabels_;
		private static Dictionary<string, string[]> texts_;

		public static int Get()
		{
			return language_;
		}

		public static bool Japanese()
		{
			return language_ == JAPANESE;
		}

		public static bool English()
		{
			return language_ == ENGLISH;
		}

		public static void SetSoftLabelTable(string[][] table)
		{
			softLabels_ = ToMap(table);
		}

		public static void SetTextTable(string[][] table)
		{
			texts_ = ToMap(table);
		}

		public static string TranslateText(string text, bool unused)
		{
			return Lookup(texts_, text);
		}

		public static string LT(string text)
		{
			return TranslateText(text, true);
		}

		public static string LT(string text, string args)
		{
			return StringUtil.Replace(TranslateText(text, true), args);
		}

		public static string LT(string text, long arg)
		{
			return StringUtil.Replace(TranslateText(text, true), "" + arg);
		}

		// Rows by their column 0; the first row of a text wins.
		private static Dictionary<string, string[]> ToMap(string[][] table)
		{
			Dictionary<string, string[]> map = new Dictionary<string, string[]>();
			foreach (string[] row in table) if (row.Length > 0) map.TryAdd(row[0], row);
			return map;
		}

		private static string Lookup(Dictionary<string, string[]> table, string text)
		{
			string[] row;
			if (table == null || text == null || !table.TryGetValue(text, out row)) return text;
			int column = System.Text.RegularExpressions.Regex.IsMatch(text, "^[A-Za-z_][A-Za-z0-9_]*$") ? language_ + 1 : language_;
			return column < row.Length && row[column].Length > 0 ? row[column] : text;
		}
	}
}
