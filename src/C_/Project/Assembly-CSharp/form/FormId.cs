namespace form
{
	/// <summary>フォームの種類（FormBase(int) に渡す番号）</summary>
	public static class FormId
	{
		public const int BOOT		= 0;
		public const int TITLE		= 1;
		public const int GAME		= 2;
		public const int SP			= 3;
		public const int RANK		= 3;
		public const int SUBFORM	= 4;
		public const int DANTAISEN	= 6;
		public const int STAGE		= 7;
		public const int DEBUG		= 5;
		public const int GAKKOU		= 8;
	}
}
