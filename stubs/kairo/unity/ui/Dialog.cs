// Stand-in for the kairo framework's native Dialog: printed to the console and answered from the host's queue.
using System.Collections.Generic;

namespace kairo.unity.ui
{
	public class Dialog
	{
		public const int ERROR = 2;
		public const int YES_NO = 3;
		public const int BUTTON_OK = 1;
		public const int BUTTON_NO = 8;

		// Answers (button codes) the host queues for the next dialogs; when empty, OK (or No for a yes/no dialog).
		public static readonly Queue<int> Answers = new Queue<int>();
		// Every dialog shown: "title: text".
		public static readonly List<string> Shown = new List<string>();

		private readonly int type_;
		private readonly string title_;
		private string text_ = "";

		public Dialog(int type, string title)
		{
			type_ = type;
			title_ = title;
		}

		public void SetText(string text) { text_ = text; }

		public int Show()
		{
			int answer;
			lock (Answers) answer = Answers.Count > 0 ? Answers.Dequeue() : type_ == YES_NO ? BUTTON_NO : BUTTON_OK;
			lock (Shown) Shown.Add(title_ + ": " + text_);
			System.Console.WriteLine("[dialog] " + title_ + ": " + text_ + " -> " + answer);
			return answer;
		}
	}
}
