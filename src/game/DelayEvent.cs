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
	}
}
