/*
 * Stores one history entry (a text, a Human, and integer fields) and saves or loads it as a stream
 * record. Serialize writes the fields as text, frame, human id, yuudouId_ and money_. Deserialize
 * reads them back in that same order, but puts the id into hid_ and leaves human_ unset.
 */
using java.io;
using kairo.unity.util;
using main;

namespace game {
	public class TextHistory {
		public const int HISTORY_LIMIT = 4;

		public const int FRAME_FEEDOUT_START = 100;
		public const int FRAME_END = 116;

		/// <summary>
		/// This instance is shared by every entry and is fetched only by the first constructor
		/// call.
		/// </summary>
		private static AppData apdat_;

		public int frame_;
		public string text_;
		public Human human_;

		public int hid_;

		public int yuudouId_;
		public int money_;

		public TextHistory() {
			if (apdat_ == null) {
				apdat_ = AppData.GetInstance();
			}
		}

		public TextHistory(string text, Human human, int yuudouId = -1, int money = 0) {
			if (apdat_ == null) {
				apdat_ = AppData.GetInstance();
			}

			this.text_ = text;
			this.human_ = human;

			this.yuudouId_ = yuudouId;

			this.money_ = money;
		}

		public void Serialize(java.io.OutputStream os) {
			StreamUtil.WriteString(os, text_);
			StreamUtil.WriteInt(os, frame_);

			// A missing human is written as -1.
			int hid = -1;
			if (human_ != null) {
				hid = human_.id_;
			}
			StreamUtil.WriteInt(os, hid);

			StreamUtil.WriteInt(os, yuudouId_);
			StreamUtil.WriteInt(os, money_);
		}

		/// <summary>
		/// The read order must match Serialize field for field, or every value after a mismatch is
		/// read from the wrong bytes.
		/// </summary>
		public void Deserialize(java.io.InputStream stream) {
			this.text_ = StreamUtil.ReadString(stream);
			this.frame_ = StreamUtil.ReadInt(stream);
			this.hid_ = StreamUtil.ReadInt(stream);

			this.yuudouId_ = StreamUtil.ReadInt(stream);
			this.money_ = StreamUtil.ReadInt(stream);
		}

	}

}
