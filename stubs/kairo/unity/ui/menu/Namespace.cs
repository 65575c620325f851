// Stand-in for the kairo framework's kairo.unity.ui.menu: imported by the game, nothing in it is used.
namespace kairo.unity.ui.menu
{
	internal class Marker
	{
	}
}
