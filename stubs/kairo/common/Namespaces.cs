// Stand-in for the kairo framework's kairo.common.util, kairo.common.main and kairo.common.system: imported by the game, nothing in them is used.
namespace kairo.common.util
{
	internal class Marker
	{
	}
}

namespace kairo.common.main
{
	internal class Marker
	{
	}
}

namespace kairo.common.system
{
	internal class Marker
	{
	}
}
