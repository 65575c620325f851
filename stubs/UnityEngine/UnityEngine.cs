// Stand-in for the Unity engine's settings and device queries that the game touches: plain values.
namespace UnityEngine
{
	public class QualitySettings
	{
		public static int vSyncCount;
	}

	public class Application
	{
		public static int targetFrameRate;
	}

	public enum RenderTextureFormat
	{
		ARGB32 = 0,
		RGB565 = 4,
		ARGB4444 = 5,
	}

	public class SystemInfo
	{
		public static bool SupportsRenderTextureFormat(RenderTextureFormat format)
		{
			return true;
		}
	}

	// touches held at once: nothing sets it (the host touches with one finger), so it stays 0
	public class Input
	{
		public static int touchCount;
	}
}
