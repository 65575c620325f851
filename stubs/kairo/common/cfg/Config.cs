// Stand-in for the kairo framework's Config: the settings the game reads as Config.X, with cfg.MyConfig's values.
namespace kairo.common.cfg
{
	public class Config
	{
		public static bool ADMOB_ENABLE = true;
		public static int AD_SIZE = 0;
		public static int APPLI_TYPE = 2;
		public static string BASE64_PUBLIC_KEY = "YOUR_BASE64_PUBLIC_KEY";
		public static bool DEBUG = false;
		public static bool DEBUG_CMD = DEBUG;
		public static bool DEBUG_CMD_DEV = false;
		public static bool DEBUG_FAST = false;
		public static bool DEBUG_SLOW = false;
		public static bool FPS_UNLIMITED = false;
		public static int PID = 110;
		public static bool PRINT = DEBUG;
		public static bool PTW = false;
		public static bool SHOW_DEBUG = DEBUG && !PTW;
		public static bool SHOW_FPS = DEBUG && !PTW;
		public static bool TRIAL_VERSION = false;
		public static bool UNITY_EDITOR = false;
		// The game's web pages and support server are served on this machine.
		public static string URL_SITE = "http://localhost/";
		public static string URL_SP = "http://localhost/sp/sp.php?gm=110";
		public static int createImageArea_ = 0;
	}
}
