// Stand-in for the kairo framework's kairo.unity.sound: imported by the game, nothing in it is used (the sound stand-ins are SoundBase and SoundPlayer).
namespace kairo.unity.sound
{
	internal class Marker
	{
	}
}
