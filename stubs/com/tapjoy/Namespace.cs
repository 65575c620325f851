// Stand-in for the Tapjoy SDK (com.tapjoy): the game imports it; its video ads go through TapjoyForm and the ad stand-in.
namespace com.tapjoy
{
	internal class Marker
	{
	}
}
