// Stand-in for the kairo framework's SoundBase: a silent sound; a sound that does not loop ends as soon as it is played.
namespace kairo.unity.io
{
	public class SoundBase
	{
		public const int STATE_STOP = 0;
		public const int STATE_PLAY = 1;
		public const int STATE_END_OF_MEDIA = 3;

		private int state_;
		private int loop_;

		public void SetLoop(int loop) { loop_ = loop; }
		public void SetSoundType(int type) { }
		public int GetState() { return state_; }
		public void Stop() { state_ = STATE_STOP; }

		internal void Play() { state_ = loop_ != 0 ? STATE_PLAY : STATE_END_OF_MEDIA; }
	}
}
