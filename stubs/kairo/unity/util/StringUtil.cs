// Stand-in for the kairo framework's StringUtil: splitting, <n> placeholders, padding and text tables from a jar.
using kairo.unity.ui;

namespace kairo.unity.util
{
	public class StringUtil
	{
		// Splits at every delimiter, keeping empty fields.
		public static string[] Split(string text, string delim)
		{
			return text.Split(delim);
		}

		public static string[] Split(string text, string delim, bool trim, bool skipEmpty, bool unused)
		{
			string[] items = text.Split(delim);
			if (trim) for (int i = 0; i < items.Length; i++) items[i] = items[i].Trim();
			return skipEmpty ? System.Array.FindAll(items, s => s.Length > 0) : items;
		}

		public static string Replace(string text, string oldStr, string newStr)
		{
			return text.Replace(oldStr, newStr);
		}

		// Puts the tab-separated values of args in place of <0>, <1>, ... (none when args is null: SubForm.MakeEvent from ExecEvent(id, null, null))
		public static string Replace(string text, string args)
		{
			if (args == null) return text;
			string[] values = Split(args, "\t");
			for (int i = 0; i < values.Length; i++) text = text.Replace("<" + i + ">", values[i]);
			return text;
		}

		public static string FormatString(string text, int len)
		{
			return FormatString(text, len, ' ', true);
		}

		public static string FormatString(string text, int len, char padding)
		{
			return FormatString(text, len, padding, true);
		}

		// Pads text with padding up to len characters, at the head or at the tail.
		public static string FormatString(object text, int len, char padding, bool head)
		{
			string s = "" + text;
			return head ? s.PadLeft(len, padding) : s.PadRight(len, padding);
		}

		// The lines of a text file in the jar (UTF-8), without empty lines and lines starting with "#"; null if absent.
		public static string[] LoadStringArray(JarInflater jar, string name)
		{
			byte[] data = jar.GetData(name);
			if (data == null) return null;
			string[] lines = System.Text.Encoding.UTF8.GetString(data).TrimStart('\uFEFF').Replace("\r\n", "\n").Split('\n');
			return System.Array.FindAll(lines, s => s.Length > 0 && !s.StartsWith("#"));
		}
	}
}
