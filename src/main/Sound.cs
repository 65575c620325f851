namespace main
{
	/// <summary>サウンドの番号（resSound_ の sound[]）と再生の定数</summary>
	public static class Sound
	{
		public const int BGM_DANTAISEN		= 3;
		public const int JINGLE_SUCCESS		= 7;
		public const int JINGLE_COMBINATION	= 5;
		public const int LOOP_INFINITE		= -1;
		public const int STATE_END_OF_MEDIA	= kairo.unity.io.SoundBase.STATE_END_OF_MEDIA;
	}
}
