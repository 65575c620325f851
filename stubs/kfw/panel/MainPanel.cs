// Stand-in for the kfw text input panel: printed to the console and answered with the host's queued texts (none: cancelled, null),
// cut to the maximum length the game passes, as a device's input field does (a full-width character counts two: 名字(全角8字) is 16).
using System.Collections.Generic;
using kairo.unity.ui;

namespace kfw.panel
{
	public class MainPanel
	{
		public delegate void OnFinishMethod(string text);

		// Texts the host queues for the next panels.
		public static readonly Queue<string> Texts = new Queue<string>();

		private readonly string label_;
		private string itemName_;
		private readonly int maxLength_;

		public MainPanel() { }

		public MainPanel(string label, string defaultText, int maxLength, int type, string itemName)
		{
			label_ = label;
			itemName_ = itemName;
			maxLength_ = maxLength;
		}

		public void SetItemName(string name) { itemName_ = name; }

		public virtual string Show(Canvas canvas)
		{
			string text;
			lock (Texts) text = Texts.Count > 0 ? Texts.Dequeue() : null;
			for (int i = 0, w = 0; text != null && maxLength_ > 0 && i < text.Length; i++)
				if ((w += text[i] < 128 ? 1 : 2) > maxLength_) text = text.Substring(0, i);
			System.Console.WriteLine("[input] " + (itemName_ ?? label_) + " -> " + (text ?? "(cancel)"));
			return text;
		}

		public virtual void Show(Canvas canvas, OnFinishMethod onFinishMethod)
		{
			string text = Show(canvas);
			if (onFinishMethod != null) onFinishMethod(text);
		}
	}
}
