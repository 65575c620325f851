namespace main
{
	/// <summary>ゲームセーブ（AppData.save_.ints）の添字</summary>
	public static class SaveDataManager
	{
		public const int SAVE_INDEX_CURSOR_X	= 1;	// 画面のカーソル位置
		public const int SAVE_INDEX_CURSOR_Y	= 2;
		public const int SUB_IMAGE_QUALITY		= 7;	// 画質
		public const int BATTLE_COMBO_NUM		= 28;	// コンボゲージ
		public const int SAKUSEN_COST			= 37;	// 団体戦の作戦：コスト優先
		public const int SAKUSEN_LEVEL			= 38;	// 団体戦の作戦：レベル優先
		public const int BATTLE_COMBO_STEP		= 57;	// コンボ段階
		public const int DANTAISEN_MODE_HARD	= 67;	// 難易度 0/1/2
	}
}
