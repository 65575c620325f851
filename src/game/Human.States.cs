namespace game
{
	public partial class Human
	{
		// 団体戦の状態 (他の STATE_* は Human.cs)
		public const int STATE_SLEEP = 29;
		public const int STATE_WALK = 30;
		public const int STATE_HIT = 31;
		public const int STATE_BREAK = 32;
	}
}
