using java.io;
using kairo.unity.util;

namespace game
{
	/// <summary>
	/// 遅れて実行するイベント (スクリプトの DELAY 命令)。wait_ が 0 になると
	/// AppData.ExecuteScript(GetDelayScript(delayId_), true, args_, argi_, line_) で続きを実行する。
	/// </summary>
	public class DelayEvent
	{
		// イベント ID
		public int delayId_;
		// 残りフレーム
		public int wait_;
		// 予約した時刻 (時)。-1 は時刻なし
		public int hour_ = -1;
		// 実行時に save_.ints[5] に戻すキャラ
		public int rideChara_;
		// スクリプトの引数
		public string args_;
		public int[] argi_;
		// 再開する行
		public int line_;

		/// <summary>セーブに書く。</summary>
		public void Serialize(OutputStream os)
		{
			StreamUtil.WriteInt(os, delayId_);
			StreamUtil.WriteInt(os, wait_);
			StreamUtil.WriteInt(os, hour_);
			StreamUtil.WriteInt(os, line_);
			StreamUtil.WriteInt(os, rideChara_);
			StreamUtil.WriteBoolean(os, args_ != null);
			if (args_ != null) StreamUtil.WriteString(os, args_);
			StreamUtil.WriteInt(os, argi_ == null ? -1 : argi_.Length);
			if (argi_ != null) foreach (int v in argi_) StreamUtil.WriteInt(os, v);
		}

		/// <summary>セーブから読む。</summary>
		public void Deserialize(InputStream stream)
		{
			delayId_ = StreamUtil.ReadInt(stream);
			wait_ = StreamUtil.ReadInt(stream);
			hour_ = StreamUtil.ReadInt(stream);
			line_ = StreamUtil.ReadInt(stream);
			rideChara_ = StreamUtil.ReadInt(stream);
			args_ = StreamUtil.ReadBoolean(stream) ? StreamUtil.ReadString(stream) : null;
			int n = StreamUtil.ReadInt(stream);
			argi_ = n == -1 ? null : new int[n];
			for (int i = 0; i < n; i++) argi_[i] = StreamUtil.ReadInt(stream);
		}
	}
}
