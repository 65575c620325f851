namespace form
{
	/// <summary>フォームの種類（FormBase(int) に渡す番号）</summary>
	public static class FormId
	{
		public const int GAME		= 2;
		public const int SUBFORM	= 4;
		public const int DANTAISEN	= 6;
		public const int DEBUG		= 5;
	}
}
