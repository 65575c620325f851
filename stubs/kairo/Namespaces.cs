// Stand-in for the kairo framework's namespaces that the game imports but uses nothing of: each holds only a marker type.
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

namespace kairo.csharp.app
{
	internal class Marker
	{
	}
}

namespace kairo.csharp.framework
{
	internal class Marker
	{
	}
}

namespace kairo.csharp.loader
{
	internal class Marker
	{
	}
}

namespace kairo.studio
{
	internal class Marker
	{
	}
}

namespace kairo.util
{
	internal class Marker
	{
	}
}

namespace kairo.unity.sound
{
	internal class Marker
	{
	}
}

namespace kairo.unity.ui.menu
{
	internal class Marker
	{
	}
}

namespace kairo.unity.view
{
	internal class Marker
	{
	}
}

namespace kairo.unity.scene
{
	internal class Marker
	{
	}
}

namespace kairo.unity.notuse
{
	internal class Marker
	{
	}
}

namespace kairo.unity.net
{
	internal class Marker
	{
	}
}

namespace kairo.unity.metrics
{
	internal class Marker
	{
	}
}

namespace kairo.unity.kmap
{
	internal class Marker
	{
	}
}

namespace kairo.unity.key
{
	internal class Marker
	{
	}
}

namespace kairo.unity.json
{
	internal class Marker
	{
	}
}

namespace kairo.unity.http
{
	internal class Marker
	{
	}
}

namespace kairo.unity.app
{
	internal class Marker
	{
	}
}

namespace kairo.unity.android.app
{
	internal class Marker
	{
	}
}
