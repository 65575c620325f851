/*
 * Holds the game's build-wide settings as constants and static fields on a Config subclass: screen
 * sizes, service and ad switches, debug display toggles, timing counters and drop rates, all read
 * directly through the class.
 */
using kairo.common.cfg;
using cfg;

namespace cfg
{
	public class MyConfig : Config
	{
		/// <summary>
		/// Const values are copied into the code that uses them at compile time, so changing one
		/// needs those callers rebuilt, unlike the static fields below.
		/// </summary>
		public const int SCREEN_WIDTH=240;
		public const int SCREEN_HEIGHT=240;
		public const int GAMESCREEN_WIDTH=240;
		public const int GAMESCREEN_HEIGHT=320;
		public const  bool KAIRO_SERVICE=true;
		public const bool LINEUP_FORM = true;
		public const bool ZENGAMEN_KOUKOKU = true;
		
		public MyConfig ()
		{
		}

		public static int APPLI_TYPE = 2;
		public static bool DEBUG = false;
		public static bool PTW = false;
		/// <summary>
		/// Static fields are initialised once in textual order, so these copy DEBUG and PTW as they
		/// stand at that moment; setting DEBUG later at runtime leaves COUNT_ENABLE, PRINT,
		/// USE_UNUSE_CHECK, DEBUG_CMD, SHOW_DEBUG and SHOW_FPS unchanged, and with DEBUG false they
		/// all start false.
		/// </summary>
		public static bool COUNT_ENABLE = DEBUG;
		public static bool PRINT = DEBUG;
		public static bool USE_UNUSE_CHECK = DEBUG && !PTW;
		public static int LANGUAGE = -1;
		public static bool LOWDEPTH_TEST = true;
		public static bool FULLSCREEN = true;
		public static int AD_SIZE = 0;
		public static bool LOCALIZE_FONT_SCALE = false;
		public static bool ICLOUD = true;
		public static string BASE64_PUBLIC_KEY = "YOUR_BASE64_PUBLIC_KEY";
		public static string AD_UNIT_ID = "YOUR_AD_UNIT_ID";
		public static bool TRACE_URL = true;
		public static bool DEBUG_UID = true;
		public static string UID = "NULLGWDOCOMO";
		public static bool REGIST_ENABLE = true;
		public static bool TRIAL_VERSION = false;
		public static bool ADMOB_ENABLE = true;
		public static bool DEBUG_CMD = DEBUG;
		public static bool SHOW_DEBUG = DEBUG && !PTW;
		public static bool SHOW_FPS = DEBUG && !PTW;
		public static bool SHOW_MEM = false;
		public static bool UNITY_EDITOR = false;
		public static int PID = 110;
		public static string APPLI_NAME = "Tatakau";
		public static string OUTPUT_CSV_NAME = "放学后格斗俱乐部";
		public static bool drawBlocks_ = false;
		public static bool drawPos_ = false;
		public static bool drawLine_ = false;
		public static bool drawEnemyGauge_ = false;
		public static bool drawHitEffect_ = true;
		public static bool drawFukidashi_ = true;
		/// <summary>
		/// These timing values start at zero and are public mutable statics shared by all code that
		/// touches them.
		/// </summary>
		public static long timeUpdate_ = 0L;
		public static long timeDraw_ = 0L;
		public static long t0_ = 0L;
		public static long t1_ = 0L;
		public static long t2_ = 0L;
		public static long t3_ = 0L;
		public static int damageHeight_ = 16;
		public static int percentDropCoinEnemy_ = 5;
		public static int percentDropElementEnemy_ = 25;
		public static int percentDropHeartEnemy_ = 0;
		public static int percentDropElementResident_ = 25;
		public static bool PRINT_STAGE_INFO = false;
		public static bool IS_CAPTURE = false;
		public static int FORCE_LEVEL_MAX = 0;
	}
}
