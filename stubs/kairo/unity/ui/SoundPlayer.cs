// Stand-in for the kairo framework's SoundPlayer: no device; volumes and mutes are kept, playing only marks the sound's state.
using kairo.unity.io;

namespace kairo.unity.ui
{
	public class SoundPlayer
	{
		private static readonly SoundPlayer instance_ = new SoundPlayer();
		private readonly int[] volumes_ = { 255, 255 };
		private readonly bool[] mutes_ = new bool[2];

		public static SoundPlayer GetInstance() { return instance_; }

		public void Play(SoundBase sound)
		{
			if (sound != null) sound.Play();
		}

		public void SetVolume(int channel, int volume) { volumes_[channel] = volume; }
		public void SetMute(int channel, bool mute) { mutes_[channel] = mute; }
		public void ReflectVolumeAndMute() { }
	}
}
