/*
 * Serves as the game's single drawing surface and touch router. It draws the form stack, registers
 * touch rectangles while a frame is drawn, and turns touch events into canvas key presses or
 * stored form values. Drawing code calls the static AddTouch overloads, which all lead into
 * _addTouch. That method draws control decorations, widens each rectangle by its TOUCHPARAMS
 * margins, clamps and rescales it, then splits overlaps with colliding neighbours. EndTouchRegist
 * then adjusts scroll lists and bars, adds scroll buttons and a full-screen unmarker, and paints
 * queued cursor markers. OnTouchEvent dispatches by component ID to handlers that share the marker
 * key, the frame counters and the top form's value store.
 */
using System;

using java.lang;

using kairo.common.cfg;
using kairo.unity.form;
using kairo.unity.ui;
using kairo.unity.util;
using kairo.unity.surface;

using form;
using main;

namespace surface
{
	/// <summary>
	/// Keeps one instance in instance_, created lazily by GetInstance. The static AddTouch
	/// overloads dereference instance_ directly, so GetInstance must have run before any of them;
	/// CheckMarker and ClearMarker instead return quietly while it is null.
	/// </summary>
	public class GameView : SurfaceBase
	{
		/*　スプライトの種類とその定義　*/
		internal const int T_IMG = 0;
		/// <summary>
		/// Column indexes into a TEXTURES row: T_IMG picks the images_ entry, T_X/T_Y are drawing
		/// offsets scaled by 0.75, and T_U/T_V/T_W/T_H give the source rectangle in IMAGE_WIDTH
		/// design pixels.
		/// </summary>
		internal const int T_X = 1;
		internal const int T_Y = 2;
		internal const int T_U = 3;
		internal const int T_V = 4;
		internal const int T_W = 5;
		internal const int T_H = 6;
		
		/* グループ：touch */
		public const int ID_TITLEMENU = 0;
		/// <summary>
		/// Touch IDs double as row indexes into TOUCHPARAMS and as the switch keys in OnTouchEvent,
		/// so a new ID needs a matching TOUCHPARAMS row and a dispatch case.
		/// </summary>
		public const int ID_DLGPAGE = 1;
		public const int ID_DLGCMD = 2;
		public const int ID_DLGSEL = 3;
		public const int ID_KEYCLICK = 4;
		public const int ID_KEYPRESS = 5;
		public const int ID_KEYDOWN = 6;
		public const int ID_KEYUP = 7;
		public const int ID_MAINMENU = 8;
		public const int ID_SUBMENU = 9;
		public const int ID_LIST = 10;
		public const int ID_SLIST = 11;
		public const int ID_VSCROLLBAR = 12;
		public const int ID_VSCROLLBTN = 13;
		public const int ID_VSCROLLBAR2 = 14;
		public const int ID_VSCROLLBAR3 = 15;
		public const int ID_UNMARKER = 16;
		public const int ID_CAMERA = 17;
		public const int ID_ARROW = 18;
		public const int ID_TRACKBAR = 19;
		public const int ID_PLUS = 20;
		public const int ID_MINUS = 21;
		public const int ID_OVER = 22;
		public const int ID_ARROWPRESS = 23;
		public const int ID_ARROWPRESS_L = 24;
		public const int ID_ARROWPRESS_R = 25;
		public const int ID_NOTES = 26;
		public const int ID_MENU_COMMAND = 27;
		public const int ID_BACK = 28;
		public const int ID_ARROWSCROLL = 29;
		public const int ID_WEB = 30;
		public const int ID_SCRARROW = 31;
		public const int ID_GRADATION_BOX = 32;
		public const int ID_GRADATION_PAGE = 33;
		public const int ID_DEBUGCMD = 34;
		public const int ID_BOX_ARC = 35;
		public const int ID_GRADATION_BOX_NO_KEYCLICK = 36;
		public const int ID_CAMERA2 = 37;
		public const int ID_SOFTKEY = 38;
		public const int ID_BUTTON11 = 39;
		public const int ID_MENU_COMMAND_DISABLE = 40;
		public const int ID_LIST2 = 41;
		public const int ID_RIREKI = 42;
		public const int ID_BOX_ARC_PRESS = 43;
		public const int ID_DEBUG = 44;
		public const int ID_SKIP = 45;
		public const int ID_DIALOG = 46;
		public const int ID_HITTEST = 47;
		public const int ID_SLOW = 48;
		public const int ID_CAPTCHA = 49;
		public const int ID_HIDE = 50;
		public const int ID_DEBUG_PAGE = 51;
		public const int ID_DLGPAGE2 = 52;
		public const int ID_SAVE = 53;
		public const int ID_BUTTON_ODEKAKE = 54;
		public const int ID_GRADATION_BOX_PRESS2 = 55;
		
		/// <summary>
		/// Column positions in each TOUCHPARAMS row, in the order _addTouch reads them: margins at
		/// 0 to 3, the collision flag at 4, and the screen-clamp flag at 5.
		/// </summary>
		private const int TPARAM_LEFT = 0;
		private const int TPARAM_RIGHT = 1;
		private const int TPARAM_TOP = 2;
		private const int TPARAM_BOTTOM = 3;
		private const int TPARAM_COLLISION = 4;
		private const int TPARAM_SCREEN = 5;
		
		/// <summary>
		/// Value types sit in the upper 16 bits of a touch value. Set and Get mask with 0xffff0000
		/// to recover the type, and Join packs a type with a payload. VALUE_KEY equals 1 &lt;&lt;
		/// KEYID_LEFT and VALUE_SCROLL equals 1 &lt;&lt; KEYID_RIGHT, which the arrow handlers rely
		/// on.
		/// </summary>
		public const int VALUE_KEY = 0x10000;
		public const int VALUE_SELECT = 0x20000;
		public const int VALUE_SELMENU = 0x30000;
		public const int VALUE_SCROLL = 0x40000;
		public const int VALUE_BUILDCATEGORY = 0x50000;
		public const int VALUE_QUALITY = 0x60000;
		public const int VALUE_GAMESPEED = 0x70000;
		public const int VALUE_BGM_VOLUME = 0x80000;
		public const int VALUE_SE_VOLUME = 0x90000;
		public const int VALUE_CURRENCY = 0xA0000;
		public const int VALUE_ORIENTATION = 0xB0000;
		public const int VALUE_SELECT2 = 0xC0000;
		public const int VALUE_SELECT3 = 0xD0000;
		public const int VALUE_SELECT4 = 0xE0000;
		public const int VALUE_PAGE = 0x110000;
		public const int VALUE_SELECT_ENEMY = 0x120000;
		public const int VALUE_SCROLL2 = 0x140000;
		public const int VALUE_SCROLL3 = 0x150000;
		
		/// <summary>
		/// Bit positions, not masks: handlers send 1 &lt;&lt; KEYID_x to the canvas, so
		/// KEYID_SELECT (20) becomes 0x100000.
		/// </summary>
		public const int KEYID_0 = 0;
		public const int KEYID_1 = 1;
		public const int KEYID_2 = 2;
		public const int KEYID_3 = 3;
		public const int KEYID_4 = 4;
		public const int KEYID_5 = 5;
		public const int KEYID_6 = 6;
		public const int KEYID_7 = 7;
		public const int KEYID_8 = 8;
		public const int KEYID_9 = 9;
		public const int KEYID_ASTERISK = 10;
		public const int KEYID_POUND = 11;
		public const int KEYID_LEFT = 16;
		public const int KEYID_UP = 17;
		public const int KEYID_RIGHT = 18;
		public const int KEYID_DOWN = 19;
		public const int KEYID_SELECT = 20;
		public const int KEYID_SOFT1 = 21;
		public const int KEYID_SOFT2 = 22;
		public const int KEYID_SOFT3 = 23;
		public const int KEYID_SOFT4 = 24;
		public const int KEYID_USER1 = 25;
		public const int KEYID_USER2 = 26;
		public const int KEYID_USER3 = 27;
		public const int KEYID_USER4 = 28;
		public const int KEYID_USER5 = 29;
		public const int KEYID_USER6 = 30;
		
		/* Static初期化 */
		internal static GameView instance_;	// このゲーム固有のSurface
		
		/// <summary> アプリケーション </summary>
		internal IApplication app_;
		/// <summary>
		/// Receives the key clicks, presses and releases that the touch handlers synthesize from
		/// components.
		/// </summary>
		internal Canvas canvas_;
		
		/// <summary>
		/// Owns the short-lived visual effects that AddEffect creates after a tap.
		/// </summary>
		internal TouchEffectManager effMan_;
		internal FormManager formMan_;
		/// <summary>
		/// Filled by Load with one slot per FILENAMES entry. DrawScaledImage and AddEffect index it
		/// through TEXTURES without a null check, so the file a texture uses must have loaded.
		/// </summary>
		internal static Image[] images_;	// js用
		internal Image render_;
		internal Graphics g_;
		internal Font font_;
		
		/// <summary>
		/// Queue of deferred paints filled during registration and drained at the end of
		/// EndTouchRegist. Each entry is {kind, x, y, w, h, scale×100}, and only kind 0, the cursor
		/// marker, is drawn.
		/// </summary>
		internal java.util.Vector<int[]> delayPaintBuffer_ = new java.util.Vector<int[]>();
		/// <summary>
		/// Key of the component that carries the cursor marker, or -1 for none; ClearMarker resets
		/// it, and the UNMARKER-aware handlers set it on the first tap.
		/// </summary>
		internal long markComponentKey_;
		
		/// <summary>
		/// Animation counter for the marker pulse. It advances once per drawn marker entry and is
		/// reset to 0 whenever the marker is cleared or a new touch starts.
		/// </summary>
		int markComponentFrame_;
		
		bool capture_;
		string captureFile_;
		int captureScale_;
		
		string toastText_;
		
		/// <summary>
		/// Set while registering a scroll bar whose option carries QUEUE_ANIMATION; scroll-list
		/// rows registered afterwards get 120 extra pixels on the right.
		/// </summary>
		bool addScrollMargin_;
		
		/// <summary>
		/// Zero means idle; once set nonzero elsewhere, Draw advances it every frame.
		/// </summary>
		int notesFrame_;
		public long notesEffect_;
		
		/// <summary>
		/// Frame counter advanced once per EndTouchRegist; it drives the BACK_ANIMATION pulse and
		/// the VIBRATE flicker in _addTouch.
		/// </summary>
		int loopFrame_;
		
		/// <summary>
		/// Private so that GetInstance is the only way to build the surface; it caches the
		/// singletons it forwards work to.
		/// </summary>
		private GameView()
		{
			app_ = IApplication.GetCurrentApp();
			canvas_ = Canvas.GetInstance();
			effMan_ = TouchEffectManager.GetInstance();
			formMan_ = FormManager.GetInstance();
			
			IApplication app = IApplication.GetCurrentApp();
			// Copies the application's scale ratio, a percentage as Draw's later g.Scale(100)
			// reset shows, which all later coordinate conversions divide by.
			SetScaleRatio(app.GetScaleRatio(false));
			
			font_ = new Font();
			
			// スタティック変数初期化
			markComponentKey_ = -1;
			markComponentFrame_ = 0;
		}
		/* スプライトの定義　*/		/* ファイル名、幅、（テクスチャID,x,y,u,v,w,h） */
		internal static readonly string[] FILENAMES = {
			"buttoneffect.png", "notes.png"															
		};
		/// <summary>
		/// Design widths of the FILENAMES images, in the same order. A loaded image wider than this
		/// scales texture source coordinates up by the ratio.
		/// </summary>
		internal static readonly int[] IMAGE_WIDTH = { 
			128, 63																
		};
		/// <summary>
		/// One row per sprite, read through the T_* columns; column 0 indexes images_ and
		/// FILENAMES, so every row must name an existing image slot.
		/// </summary>
		public static readonly int[][] TEXTURES = {
			new int[]{ 0, -5, -8,  0, 57, 15, 20},
			new int[]{ 0, -4, -8, 15, 57, 15, 20},
			new int[]{ 0, -9,-12, 31, 57, 20, 26},
			new int[]{ 0, -6,-12, 52, 57, 20, 26},
			new int[]{ 0,-11,-11,  1, 85, 22, 21},
			new int[]{ 0,-11,-11, 24, 85, 22, 21},
			new int[]{ 0,-14,-14, 47, 85, 28, 28},
			new int[]{ 0,-14,-14, 76, 85, 28, 28},
			new int[]{ 0,  0,  0, 70,  1,  7, 26},
			new int[]{ 0,  0,  0, 78,  1,  8, 26},
			new int[]{ 0,  0,  0, 87,  1,  7, 26},
			new int[]{ 0, -2,-13, 73, 57,  9, 23},
			new int[]{ 1,  0,  0,  0,  0, 63, 22}
		};
		/* 各要素の定義 */		/* 左、右、上、下、あたり判定フラグ、スクリーン座標ならば１ */
		internal static readonly int[][] TOUCHPARAMS = {
			new int[]{10,10,10,10,1,1}, new int[]{120,120,120,20,1,1}, new int[]{31,31,18,18,1,1}, new int[]{16,16,8,8,1,1}, 
			new int[]{0,0,0,0,0,1}, new int[]{0,0,0,0,1,1}, new int[]{0,0,0,0,1,1}, new int[]{0,0,0,0,1,1}, 
			new int[]{40,40,10,10,1,1}, new int[]{40,40,10,10,1,1}, new int[]{240,240,10,10,1,1}, 
			new int[]{80,-10,3,3,1,1},
			new int[]{20,40,0,0,0,1},  new int[6],              new int[]{20,40,0,0,0,1},     new int[]{20,40,0,0,0,1},
			new int[]{0,0,0,0,0,1},   new int[]{0,0,0,0,0,1},    
			new int[]{0,0,0,0,1,1},   new int[6],                new int[]{0,0,0,0,1,1}, new int[]{0,0,0,0,1,1},
			new int[]{0,0,0,0,1,1},  new int[]{0,0,0,0,1,1},  new int[]{0,0,0,0,1,1},  new int[]{0,0,0,0,1,1},
			new int[]{0,0,0,0,1,1},  new int[]{0,0,0,0,1,1},
			new int[6], new int[6], new int[6], new int[6], new int[6], new int[6], new int[6], new int[6], new int[6],
			new int[]{0,0,0,0,0,1}, new int[]{0,0,0,0,1,1},  new int[]{0,0,0,0,1,1},                 
			new int[]{0,0,0,0,1,1}, new int[]{240,240,10,10,1,1},	
			new int[6],  new int[6],  new int[6],  new int[6],  new int[6],  new int[6], new int[6], 
			new int[6],  new int[6],  new int[6],
			new int[]{0, 0, 0, 0, 1, 1},  
			new int[6],  new int[6],  new int[6],
		};

		// GameView.getImageRect用の配列
		static float[] GetImageRect_result = new float[4];
		
		/// <summary>
		/// Must run before any textured drawing. A file whose jar size is -1 is skipped and its
		/// slot stays null; any exception ends the loop silently, leaving later slots null too.
		/// </summary>
		public static void Load(JarInflater jar)
		{
			try {
				images_ = new Image[FILENAMES.Length];
				for (int i=0; i<images_.Length; i++) {
					if (jar.GetSize(FILENAMES[i]) != -1) {
						images_[i] = Image.Load(jar.GetData(FILENAMES[i]));
					}
				}
			}
			catch (System.Exception) {
			}
		}
		/// <summary> インスタンスがなければ作成し、インスタンスを返す </summary>
		public static GameView GetInstance() {
			// Not synchronized; the first caller creates the instance and every later call returns
			// the same one.
			if (instance_ == null) {
				instance_ = new GameView();
			}
			return instance_;
		}
		
		public int GetSideSoftWidth()
		{
			GamePad pad = GamePad.GetInstance();
			// Only the SKS1 pad mode reserves a side area; other modes report 0.
			if (pad.GetMode() == GamePad.SKS1) {
				// UIデザインサイズの幅
				const int w = 82;
				// UIデザインサイズに変換
				return (int) (w * pad.GetScaleRatio() / GetScaleRatio() + 0.01f);
			}
			// Example for the SKS1 branch: pad ratio 150 and surface ratio 100 give 82 × 150 / 100
			// + 0.01 = 123.01, so 123. The 0.01 keeps a float result just below a whole number
			// from truncating one too low.
			return 0;
		}
		
		
		public override bool IsGameSurface() { return true; }
		public override void BeginTouchRegist(Graphics g) {
			base.BeginTouchRegist(g);
		}
		/// <summary>
		/// Runs after the frame's components are registered. It finds the scroll bar and the first
		/// and last scroll-list rows, pads those rows, adds scroll buttons above and below them,
		/// adapts a bar that cannot scroll, adds a full-screen unmarker, and paints the queued
		/// markers before handing over to the base class.
		/// </summary>
		public override  void EndTouchRegist(Graphics g) {
			TouchComponent top0 = null;
			TouchComponent end0 = null;
			TouchComponent bar = null;
			TouchComponent unmarker = null;
			int len = GetComponentLength();
			for (int i = 0; i < len; i++) {
				TouchComponent c = GetComponent(i);
				if (c.id == GameView.ID_VSCROLLBAR
				 || c.id == GameView.ID_VSCROLLBAR3) {
					bar = c;
				}
				else if (c.id == 11) {
					int v0 = BitUtil.Split(c.value)[1];
					// Strict comparisons mean that among rows with equal order values the first
					// one registered wins.
					if (top0 == null || BitUtil.Split(top0.value)[1] > v0) { 
						top0 = c;
					}
					if (end0 == null || BitUtil.Split(end0.value)[1] < v0) { 
						end0 = c;
					}
				}
				if (c.Check(TouchComponent.TCOLLISION_UNMARKER)) {
					unmarker = c;
				}
			}
			System.Collections.Generic.List<TouchComponent> top = new System.Collections.Generic.List<TouchComponent>();
			System.Collections.Generic.List<TouchComponent> end = new System.Collections.Generic.List<TouchComponent>();
			for (int i = 0; i < len; i++) {
				TouchComponent c = GetComponent(i);
				if (c.id == GameView.ID_SLIST) {
					// Collects every scroll-list cell sharing the first row's top edge or the last
					// row's bottom edge, so multi-column lists pad all their cells.
					if (top0 != null && top0.y == c.y) {
						top.Add(c);
					}
					if (end0 != null && end0.y+end0.height == c.y+c.height) {
						end.Add(c);
					}
				}
			}
			// Top cells grow 10 pixels upward and bottom cells 10 pixels downward, which lets
			// touches just past the list edge still hit its outer rows.
			for (int i = 0; i < top.Count; i++) {
				top[i].y -= 10;
				top[i].height += 10;
			}
			for (int i = 0; i < end.Count; i++) {
				end[i].height += 10;
			}
			// Whenever top0 is non-null, top holds top0 itself and end holds end0, so left and
			// right are real bounds by the time the scroll buttons use them.
			int left = int.MaxValue;
			int right = int.MinValue;
			for (int i = 0; i < top.Count; i++) {
				if (top[i].x < left) {
					left = top[i].x;
				}
				if (top[i].x + top[i].width > right) {
					right = top[i].x + top[i].width;
				}
			}
			for (int i = 0; i < end.Count; i++) {
				if (end[i].x < left) {
					left = end[i].x;
				}
				if (end[i].x + end[i].width > right) {
					right = end[i].x + end[i].width;
				}
			}
			// Scroll buttons carry a copy of the bar's option args (max, largeChange, target) that
			// OnTouchVScrollButton reads.
			if (top0 != null && bar != null) {
				int[] barArgs = new int[bar.option.args.Length];
				JSystem.Arraycopy(bar.option.args, 0, barArgs, 0, barArgs.Length);
				bool upUpper = false;
				bool upLower = false;
				for (int i = 0; i < top.Count; i++) {
					if (CheckTouch(GameView.ID_SLIST, top[i].value)) {
						upUpper = true;
					}
				}
				for (int i = 0; i < end.Count; i++) {
					if (CheckTouch(GameView.ID_SLIST, end[i].value)) {
						upLower = true;
					}
				}
				TouchOption opt = TouchOption.Create(barArgs);
				// The up button appears only while an upper row is being touched, or while
				// CheckTouch still reports the up button for that value. Value with low half 0
				// means up and 1 means down in OnTouchVScrollButton.
				if (upUpper || CheckTouch(GameView.ID_VSCROLLBTN, bar.value | 0)) {
					AddTouchComponent(GameView.ID_VSCROLLBTN, left, 0, right - left, top0.y, bar.value | 0, opt);
				}
				if (upLower || CheckTouch(GameView.ID_VSCROLLBTN, bar.value | 1)) {
					// The lower button spans from the last row's bottom edge down for a fixed 240
					// pixels across the list's horizontal extent.
					AddTouchComponent(GameView.ID_VSCROLLBTN, left, end0.y + end0.height, right - left, 240, bar.value | 1, opt);
				}
			}
			if (bar != null) {
				int bar_max = bar.option.args[0];
				int bar_largeChange = bar.option.args[1];
				// When max ≤ largeChange everything fits, so the bar is excluded from marker hits,
				// nudged 20 pixels right, and every scroll-list row widens by 20 into that space.
				if (bar_max <= bar_largeChange) {
					bar.option.flag |= TouchOption.NO_MARKER_HIT;
					bar.x += 20;
					// バーが１つなので、リスト型を調整
					for (int i=0; i<len; i++) {
						TouchComponent c = GetComponent(i);
						if (c.id == GameView.ID_SLIST) {
							c.width += 20;
						}
					}
				}
			}
			// Any component flagged TCOLLISION_UNMARKER adds one full-screen ID_UNMARKER,
			// registered after everything else so OnTouchUnMarker can see which other components
			// the same touch reached.
			if (unmarker != null) {
				AddTouchComponent(GameView.ID_UNMARKER, 0, 0,
					GetGameWidth(), GetGameHeight(), 0, TouchOption.Create (TouchOption.MARGIN0));
			}
			
			int origX = g.GetOriginX();
			int origY = g.GetOriginY();
			float origScale = g.GetScale();
			// Places the origin at the surface position expressed in unscaled units (GetX × 100 /
			// ratio) before drawing queued entries; origin and scale are restored after the loop.
			g.SetOrigin((int)(GetX() * 100 / app_.GetScaleRatio(false) + 0.01f),
						(int)(GetY() * 100 / app_.GetScaleRatio(false) + 0.01f));
			g.Scale(GetScaleRatio() + 1.0f);
			
			for (int i = 0; i < delayPaintBuffer_.Size(); i++) {
				int[] buf = delayPaintBuffer_.ElementAt(i);
				// Restores the scale that was active when the entry was queued, since
				// AddDelayPaintBuffer stored it as scale × 100 in the last slot.
				g.Scale(buf[buf.Length - 1] / 100.0f);
				switch (buf[0]) {
				// ０：カーソル
				case 0: {
					int keepFrameNum = 6;
					int keepFrame = 2;
					int sizeW = 2;
					int sizeH = 3;
					int posX = buf[1];
					int posY = buf[2];
					int width = buf[3];
					int height = buf[4];
					
					// Boxes larger than 30 in both directions get the marker inset by 4 and 3
					// pixels and a slower pulse of three counts per step instead of two.
					if (buf[3] > 30 && buf[4] > 30) {
						sizeW = 2;
						sizeH = 3;
						posX = posX + 4;
						posY = posY + 3;
						
						width  = width  - 8;
						height = height - 6;
						keepFrame = 3;
					}
					// Example: a large box with markComponentFrame_ 10 gives 10 / 3 = 3, so frame
					// 3 and alpha 160; a small box gives 10 / 2 = 5 and alpha 96. A full cycle
					// takes 18 or 12 counts.
					int frame = (markComponentFrame_ / keepFrame) % keepFrameNum;
					int alpha;
					if (frame == 0) { alpha=255; }
					else if (frame == 1) { alpha=224; }
					else if (frame == 2) { alpha=192; }
					else if (frame == 3) { alpha=160; }
					else if (frame == 4) { alpha=128; }
					else { alpha=96; }
					int markX = posX + sizeW;
					int markY = posY - sizeH;
					int markW = width - sizeW * 2;
					int markH = height + sizeH * 2;
					g.SetRenderMode(Graphics.MODE_ALPHA, alpha, 255 - alpha);
					main.AppData.GetInstance().DrawMarker(g, markX - 5, markY, markW + 10, markH);
					// After the first step a second marker is drawn grown by the frame number on
					// every side, giving an expanding ring that fades with the alpha.
					if (frame > 0) {
						main.AppData.GetInstance().DrawMarker(g, markX - 5 - frame, markY - frame, markW + frame * 2 + 10, markH + frame * 2);
					}
					g.SetRenderMode(Graphics.MODE_NORMAL);
					// The modulo wraps the counter to 0 just before int.MaxValue, so it never
					// overflows into negatives.
					markComponentFrame_ = (markComponentFrame_ + 1) % int.MaxValue;
					break;
				}
				default: {
					break;
				}
				}
			}
			// The queue holds exactly one frame's entries; clearing here stops markers from
			// accumulating across frames.
			delayPaintBuffer_.RemoveAllElements();
			loopFrame_ = (loopFrame_ + 1) % int.MaxValue;
			
			g.Scale(origScale);
			g.SetOrigin(origX, origY);
			
			base.EndTouchRegist(g);
		}
		
		public override void DoEnd() {
			base.DoEnd();
		}
		
		///////////////////////////////////////////////////////////////////////////
		//　タッチコンポーネント
		///////////////////////////////////////////////////////////////////////////
		public static TouchComponent AddTouch(int id) {
			// Full-screen overloads: with no Graphics nothing is drawn and the rectangle is the
			// whole game area before margins.
			return instance_._addTouch(null, id, 0, 0, instance_.GetGameWidth(), instance_.GetGameHeight(), 0, null);
		}
		public static TouchComponent AddTouch(int id, int value) {
			return instance_._addTouch(null, id, 0, 0, instance_.GetGameWidth(), instance_.GetGameHeight(), value, null);
		}
		public static TouchComponent AddTouch(int id, TouchOption opt) {
			return instance_._addTouch(null, id, 0, 0, instance_.GetGameWidth(), instance_.GetGameHeight(), 0, opt);
		}
		public static TouchComponent AddTouch(int id, int value, TouchOption opt) {
			return instance_._addTouch(null, id, 0, 0, instance_.GetGameWidth(), instance_.GetGameHeight(), value, opt);
		}
		public static TouchComponent AddTouch(Graphics g, int id, int x, int y, int w, int h) {
			return instance_._addTouch(g, id, x, y, w, h, 0, null);
		}
		public static TouchComponent AddTouch(Graphics g, int id, int x, int y, int w, int h, int value) {
			return instance_._addTouch(g, id, x, y, w, h, value, null);
		}
		public static TouchComponent AddTouch(Graphics g, int id, int x, int y, int w, int h, int value, TouchOption opt) {
			return instance_._addTouch(g, id, x, y, w, h, value, opt);
		}
		public static TouchComponent AddTouch(Graphics g, int id, Image img, int x, int y, int u, int v, int w, int h) {
			return AddTouch(g, id, img, x, y, u, v, w, h, 0);
		}
		public static TouchComponent AddTouch(Graphics g, int id, Image img, int x, int y, int u, int v, int w, int h, int value) {
			return AddTouch(g, id, img, x, y, u, v, w, h, value, null);
		}
		/// <summary>
		/// Draws the image slice first and registers afterwards, so the image still shows when
		/// registration returns null.
		/// </summary>
		public static TouchComponent AddTouch(Graphics g, int id, Image img, int x, int y, int u, int v, int w, int h, int value, TouchOption opt) {
			int x2 = x;
			int y2 = y;
			int w2 = w;
			int h2 = h;
			g.DrawImage(img, x, y, u, v, w, h);
			TouchComponent ret = instance_._addTouch(g, id, x2, y2, w2, h2, value, opt);
			if (ret == null) { return null; }
			// The paint position is stored in absolute coordinates, adding the origin when a
			// Graphics is given, so effects drawn later line up with the image.
			if (g == null) {
				ret.SetPaint(x, y);
			}
			else {
				ret.SetPaint(g.GetOriginX() + x, g.GetOriginY() + y);
			}
			return ret;
		}
		public static TouchComponent AddTouch(Graphics g, int id, int x, int y, Seb seb, int frame) {
			return AddTouch(g, id, x, y, seb, frame, 0, null);
		}
		public static TouchComponent AddTouch(Graphics g, int id, int x, int y, Seb seb, int frame, int value) {
			return AddTouch(g, id, x, y, seb, frame, value, null);
		}
		/// <summary>
		/// Uses the sprite frame's bounding rectangle, offset by x and y, as the touch area unless
		/// the ID is one of the arrow kinds handled below.
		/// </summary>
		public static TouchComponent AddTouch(Graphics g, int id, int x, int y, Seb seb, int frame, int value, TouchOption opt) {
			short[] rect = seb.GetBoundingRect(frame);
			int x2 = x + rect[0];
			int y2 = y + rect[1];
			int w2 = rect[2];
			int h2 = rect[3];
			if (g != null) {
				switch (id) {
				case 18: // 左右キー
				case 23: // 方向キー
				case 24:
				case 25:
				case ID_DLGPAGE:
					// Chooses which side the hit area grows toward: frames 0 and 3 map to 3,
					// others to 1, and IDs 24 and 25 force 3 and 1.
					int curFrame = (frame == 0 || frame == 3) ? 3 : 1;
					if (id == 24) { curFrame = 3; }
					else if (id == 25) { curFrame = 1; }
					AppData app = AppData.GetInstance();
					short[] nr = app.resInterface_.seb[AppData.I_ARROWS2].GetBoundingRect(frame);
					// Moves the drawing position so the I_ARROWS2 frame's centre lands on the
					// centre of the caller's sprite frame; the touch area then uses the I_ARROWS2
					// bounds.
					x += rect[0] + rect[2] / 2 - (nr[0] + nr[2] / 2);
					y += rect[1] + rect[3] / 2 - (nr[1] + nr[3] / 2);
					x2 = x + nr[0];
					y2 = y + nr[1];
					w2 = nr[2];
					h2 = nr[3];
					// For curFrame 3 the area extends 30 left and 10 right; for 1, 10 left and 30
					// right; both gain 10 above and below. ID_DLGPAGE keeps the unpadded bounds.
					if (id == ID_ARROW || id == 23 || id == 24 || id == 25) {
						if (curFrame == 3) {
							x2 -= 30;
							y2 -= 10;
							w2 += 40;
							h2 += 20;
						}
						else if (curFrame == 1) {
							x2 -= 10;
							y2 -= 10;
							w2 += 40;
							h2 += 20;
						}
					}
					
					app.resInterface_.seb[AppData.I_ARROWS2].DrawFrame(g, x, y, app.resInterface_.img, frame);
					break;
				case ID_SCRARROW:
					break;
				}
			}
			TouchComponent ret = instance_._addTouch(g, id, x2, y2, w2, h2, value, opt);
			if (ret == null) { return null; }
			if (g == null) {
				ret.SetPaint(x, y, frame);
			}
			else {
				ret.SetPaint(g.GetOriginX() + x, g.GetOriginY() + y, frame);
			}
			return ret;
		}
		
		/// <summary>
		/// Central registration path. It draws per-ID decorations, refuses registration for a
		/// blocked form or NO_TOUCH, draws option overlays, then builds the final rectangle from
		/// margins, clamps and scale, adds the component, and splits overlaps with colliding
		/// components. It returns null whenever nothing is registered, and the caller's Graphics
		/// origin is always restored.
		/// </summary>
		internal TouchComponent _addTouch(Graphics g, int id,
				int x, int y,
				int w, int h, int value, 
				TouchOption opt) {
			// Dialog commands always get the 0x400 option bit, creating an option when the caller
			// passed none.
			if (id == GameView.ID_DLGCMD) {
				if (opt == null) {
					opt = new TouchOption ();
				}
				opt.Flag(opt.flag | 0x400);
			}
			
			AppData app = AppData.GetInstance();
				
			if (g != null) {
				if (id == GameView.ID_MINUS) {
					// Plus and minus controls draw their arrow glyph but keep the caller's
					// rectangle as the hit area.
					app.resInterface_.seb[AppData.I_UPDOWN].DrawFrame(g, x + w - 20, y + h / 2, app.resInterface_.img, AppData.CURUP);
				}
				else if (id == GameView.ID_PLUS) {
					app.resInterface_.seb[AppData.I_UPDOWN].DrawFrame(g, x, y + h / 2, app.resInterface_.img, AppData.CURDOWN);
				}
				else if (id == GameView.ID_TRACKBAR) {
					int dy = y + h / 2;
					// The track bar needs opt.dragCell[4], a step count; each step is (w − 2) /
					// (steps − 1) pixels, and the hit area shrinks to a 32-wide strip centred on
					// the knob.
					int tmp = (w - 2) / (opt.dragCell[4] - 1);
					app.resInterface_.seb[AppData.I_HBAR].DrawFrame(g, x, dy, app.resInterface_.img, 0);
					app.resInterface_.seb[AppData.I_HBAR].DrawFrame(g, x + Get(value) * tmp, dy, app.resInterface_.img, 1);
					x = x + Get(value) * tmp - 15;
					w = 32;
				}
				else if (id == GameView.ID_VSCROLLBAR || id == GameView.ID_VSCROLLBAR2 || id == GameView.ID_VSCROLLBAR3) {
					int max = opt.args[0];
					int lrg = opt.args[1];
					// A bar that cannot scroll (max ≤ largeChange) is never treated as a first
					// touch, so the marker is cleared only when a real drag starts.
					bool first = CheckFirstTouch (id, value);
					int[] rect = null;
					if (max <= lrg) {
						first = false;
					}
					if (first) {
						ClearMarker ();
					}
					addScrollMargin_ = opt != null && (opt.flag & TouchOption.QUEUE_ANIMATION) != 0;
					if (id == GameView.ID_VSCROLLBAR || id == GameView.ID_VSCROLLBAR2) {
						// Passes max − 1 as maximum, so DrawVerticalScroll divides by max;
						// VSCROLLBAR3 is not drawn here, which leaves rect null.
						rect = DrawVerticalScroll (g, x, y, w, h, Get (value), max - 1, lrg, first, id == GameView.ID_VSCROLLBAR ? 0 : 1);
					}
					if (rect != null) {
						// A first touch on a scrollable bar switches off key clicks and records
						// drag geometry: a dragCell for one-line pages, or a per-step pixel height
						// otherwise.
						if (first && max - lrg > 0) {
							opt.flag |= TouchOption.WITHOUT_KEYCLICK;
							if (id == GameView.ID_VSCROLLBAR3) {
								int cx = x;
								int cy = y;
								int cw = w;
								int ch = h;
								int gx = 0, gy = 0;
								if (g != null) {
									gx = g.GetOriginX ();
									gy = g.GetOriginY ();
									cx += gx;
									cy += gy;
								}
								if (g != null && g.GetScale () != GetScaleRatio ()) {
									double ratio = (double) g.GetScale () / GetScaleRatio ();
									cx = gx + (int) ((cx - gx) * ratio);
									cy = gy + (int) ((cy - gy) * ratio);
									cw = (int) ((cw) * ratio);
									ch = (int) ((ch) * ratio);
									cx += (int) (g.GetRenderRect () [0] * 100 / GetScaleRatio () + 0.01f);
									cy += (int) (g.GetRenderRect () [1] * 100 / GetScaleRatio () + 0.01f);
								}
								opt.dragCell = new int[] { cx, cy, cw, ch, 0, max, Get (value), lrg };
							}
							else {
								int cx = x;
								int cy = y;
								if (g != null) {
									cx += g.GetOriginX ();
									cy += g.GetOriginY ();
								}
								if (lrg == 1) {
									opt.dragCell = new int[] { cx, cy, w, h, 0, max };
								}
								else {
									// パグ対策
									opt.dragGridH = (float) (h - rect [1]) / (max - lrg);
									if (opt.dragGridH <= 0.0f) {
										opt.dragGridH = 1.0f;
									}
								}
							}
							// While dragging, the hit area becomes a tall strip far beyond the
							// screen, so the finger keeps the bar even when it leaves the track;
							// the screen clamp later trims it.
							x -= 30;
							y = -1000;
							w = 125;
							h = 2000;
						}
						else {
							// Outside a drag, the hit area is just the thumb: its top and height
							// from DrawVerticalScroll, 5 wide before margins.
							y = rect[0];
							w = 5;
							h = rect[1];
						}
					}
				}
			}
			// Registration is refused while a form sits above the current one, unless both are the
			// same menu-mode submenu, so controls of covered forms stop responding.
			if (formMan_.GetCurrentForm() != formMan_.GetTopForm()) {
				FormBase topForm = (FormBase) formMan_.GetTopForm();
				FormBase curForm = formMan_.GetCurrentForm();
				if (topForm.GetId () != curForm.GetId () || topForm.GetId () != (int)FormManager.F_SUBMENU 
				 || !((SubForm) topForm).IsMenu () || !((SubForm) curForm).IsMenu ()) {
					return null;
				}
			}
			
			// A NO_TOUCH control has already been drawn above but gets no hit area.
			if (opt != null && (opt.flag & TouchOption.NO_TOUCH) != 0) { return null; }
			// Negative values are rejected only in print builds, where a dialog appears and the
			// application terminates.
			if (value < 0 && Config.PRINT) {
				Dialog dialog = new Dialog(Dialog.ERROR, "GameTouch._addTouch");
				dialog.SetText("valueの値が不正です(value=" + value + ")");
				dialog.Show();
				app_.Terminate();
				return null;
			}
			
			
			
			int origX = 0;
			int origY = 0;
			// Switches to absolute coordinates and zeroes the origin so overlays and rectangles
			// share one space; the finally block restores the origin on every exit.
			if (g != null) {
				origX = g.GetOriginX ();
				origY = g.GetOriginY ();
				x += origX;
				y += origY;
				g.SetOrigin (0, 0);
			}
			int paintX = x;
			int paintY = y;
			try {
				if (g != null && opt != null) {
					// Queues a cursor marker for the marked component unless a touch is in
					// progress; EndTouchRegist draws it later.
					if ((opt.flag & TouchOption.ANIMATION) != 0 && CheckMarker (id, value) && !IsTouch ()) {
						AddDelayPaintBuffer (g, new int[] { 0, x + g.GetOriginX (), y + g.GetOriginY (), w, h });
					}
					int curColor = g.GetColor ();
					int backColor = Graphics.GetColorOfRGB (0xef, 0x9a, 0x16);
					if ((opt.flag & TouchOption.BACK_ANIMATION) != 0) {
						// The pulse shows only while the control is not the selected one, meaning
						// its stored value differs from the low 16 bits, or when the value is 0.
						if (value == 0 || Get (value) != (value & 0xffff)) {
							g.SetColor (backColor);
							// (loopFrame_ % 45) × 4 sweeps 0 to 176 degrees, so alpha rises from 0
							// to about 96 at count 22 and falls back over a 45-frame cycle.
							int cnt = (int) (96.0 * JMath.Sin (JMath.ToRadians ((loopFrame_ % 45) * 4)));
							g.SetRenderMode (Graphics.MODE_ALPHA, cnt, 255 - cnt);
							if (opt.args != null) {
								g.FillRect (opt.args[0] + origX, opt.args[1] + origY, opt.args[2], opt.args[3]);
							}
							else {
								g.FillRect (x, y, w, h);
							}
							g.SetRenderMode ();
						}
					}
					if ((opt.flag & TouchOption.VIBRATE) != 0) {
						g.SetColor (backColor);
						// The outline alternates between the full rectangle and one inset by a
						// pixel on every side, switching every 12 frames.
						int cnt = (loopFrame_ / 12) % 2;
						int cx = x + cnt;
						int cy = y + cnt;
						int cw = w - cnt * 2;
						int ch = h - cnt * 2;
						g.DrawRect(cx, cy, cw, ch);
					}
					if ((opt.flag & TouchOption.COVER) != 0) {
						// A light white cover marks the control while CheckTouch reports it
						// touched; option args, if present, give the covered rectangle instead of
						// the control's.
						if (CheckTouch (id, value)) {
							g.SetColor (255, 255, 255);
							g.PushRenderMode (Graphics.MODE_ALPHA, 64, 255);
							if (opt != null && opt.args != null) {
								g.FillRect (opt.args[0] + origX, opt.args[1] + origY, opt.args[2], opt.args[3]);
							}
							else {
								g.FillRect (x, y, w, h);
							}
							g.PopRenderMode ();
						}
					}
					
					g.SetColor (curColor);
				}
				// With registTouch off, only drawing happens and callers receive null.
				if (!registTouch) { return null; }
				
				// マージン
				int[] par = TOUCHPARAMS[id];
				// The option's margin replaces the table margins, but the collision and clamp
				// flags still come from TOUCHPARAMS.
				if (opt != null && opt.margin != null) {
					par = opt.margin;
				}
				
				// Example for ID_MAINMENU with table margins {40,40,10,10}: x 100, y 50, w 60, h
				// 20 give l 60, r 200, t 40, b 80.
				int l = x - par[0];
				int r = x + w + par[1];
				int t = y - par[2];
				int b = y + h + par[3];
				
				switch (id) {
				case ID_MAINMENU:
					// A main menu covered by another form loses its right margin so it does not
					// reach into the covering form.
					if (formMan_.GetCurrentForm() != formMan_.GetTopForm()) {
						r = x + w;
					}
					break;
				case ID_SUBMENU:
					// Once a main menu exists, submenu items lose their left margin so the two
					// columns do not overlap.
					if (GetComponentId (ID_MAINMENU) != null) {
						l = x;
					}
					break;
				// A scroll button is trimmed against dialog command and selection components: the
				// up button's top moves below any it overlaps, and the down button's bottom moves
				// above them.
				case 13: {
						int len = GetComponentLength ();
						for (int i = 0; i < len; i++) {
							TouchComponent c = GetComponent (i);
							if (c.id != 2 && c.id != 3) {
								continue;
							}
							int val = value & 0xffff;
							if (val == 0 && CheckHitRect (l, t, r - l, b - t, c.x, c.y, c.width, c.height)) {
								t = c.y + c.height;
							}
							if (val == 1 && CheckHitRect (l, t, r - l, b - t, c.x, c.y, c.width, c.height)) {
								b = c.y;
							}
						}
						break;
					}
				case 12:
				case 14:
				case 15:
					// A first touch synchronizes the drag; otherwise the bar gains 20 pixels above
					// and below.
					if (CheckFirstTouch (id, value)) {
						if (opt == null) {
							opt = new TouchOption ();
						}
						opt.flag |= TouchOption.SYNCHRONIZE;
					}
					else {
						t -= 20;
						b += 20;
					}
					break;
				case 19:
					// A first touch on a track bar takes the whole game area so dragging can
					// continue anywhere.
					if (CheckFirstTouch (id, value)) {
						opt.flag |= TouchOption.SYNCHRONIZE;
						l = 0;
						t = 0;
						r = GetGameWidth();
						b = GetGameHeight();
					}
					break;
				case 11:
					// Extra room to the right of scroll-list rows, enabled by the preceding scroll
					// bar's QUEUE_ANIMATION option.
					if (addScrollMargin_) {
						r += 120;
					}
					break;
				}
				
				// Screen-flagged IDs are clamped to the surface size in unscaled units. Example:
				// width 960 at scale 200 gives maxW 480. GRADATION_BACK options skip the clamp.
				if (TOUCHPARAMS[id][5] == 1) {
					if (opt == null || (opt.flag & TouchOption.GRADATION_BACK) == 0) {
						float s = (g != null) ? g.GetScale () : GetScaleRatio ();
						int maxW = (int) (GetWidth () * 100 / s + 0.01f);
						int maxH = (int) (GetHeight () * 100 / s + 0.01f);
						if (l < 0) { l = 0; }
						if (t < 0) { t = 0; }
						if (r > maxW) { r = maxW; }
						if (b > maxH) { b = maxH; }
					}
				}
				
				x = l;
				y = t;
				w = r - l;
				h = b - t;
				
				// When the caller drew with a different scale than the surface, the rectangle is
				// rescaled around the original origin. Example: scale 150 against ratio 100
				// multiplies offsets and sizes by 1.5.
				if (g != null && g.GetScale() != GetScaleRatio()) {
					double ratio = (double) g.GetScale() / GetScaleRatio();
					x = origX + (int) ((x - origX) * ratio);
					y = origY + (int) ((y - origY) * ratio);
					w = (int) ((w) * ratio);
					h = (int) ((h) * ratio);
				}
				
				// The paint position is the absolute position before margins, so effects match the
				// drawn control, not the enlarged hit area.
				TouchComponent ret = AddTouchComponent(id, x, y, w, h, value, opt);
				ret.SetPaint(paintX, paintY);
				
				int targetBits = 0;
				// A component collides with another if either's bits include the other's ID bit,
				// from the table flag or from option collisionBits.
				if (TOUCHPARAMS[id][4] == 1) {
					targetBits |= (1 << (id & 0x1f));
				}
				if (opt != null) {
					targetBits |= opt.collisionBits;
				}
				int len2 = GetComponentLength();
				for (int i = 0; i < len2; i++) {
					TouchComponent ignoreTemp = GetComponent(i);
					if (ignoreTemp == ret) { continue; }
					int tempBits = 0;
					if (TOUCHPARAMS[ignoreTemp.id][4] == 1) {
						tempBits |= (1 << (ignoreTemp.id & 0x1f));
					}
					if (ignoreTemp.option != null) {
						tempBits |= ignoreTemp.option.collisionBits;
					}
					if ((tempBits & (1 << ret.id)) == 0 && (targetBits & (1 << ignoreTemp.id)) == 0) { continue; }
					
					
					// Only components of equal priority are split; different priorities may
					// overlap.
					if (ret.GetPriority() != ignoreTemp.GetPriority()) { continue; }
					
					
					bool hit = CheckHitRect(ret.x, ret.y, ret.width, ret.height,
							ignoreTemp.x, ignoreTemp.y, ignoreTemp.width, ignoreTemp.height);
					if (!hit) { continue; }
					
					// w2 and h2 are the overlap widths along x and y, measured from whichever
					// rectangle starts later.
					int w2 = ret.width - (ignoreTemp.x - ret.x);
					if (ignoreTemp.x < ret.x) {
						w2 = ignoreTemp.width - (ret.x - ignoreTemp.x);
					}
					int h2 = ret.height - (ignoreTemp.y - ret.y);
					if (ignoreTemp.y < ret.y) {
						h2 = ignoreTemp.height - (ret.y - ignoreTemp.y);
					}
					// A narrower horizontal overlap splits along x, and identical rows or columns
					// force the matching direction.
					bool heightPriority = w2 < h2;
					
					if (ret.x == ignoreTemp.x && ret.width == ignoreTemp.width) {
						heightPriority = false;
					}
					if (ret.y == ignoreTemp.y && ret.height == ignoreTemp.height) {
						heightPriority = true;
					}
					
					TouchComponent a = ret;
					TouchComponent b2 = ignoreTemp;
					
					// Example: ret x 0 w 100, other x 80 w 100, same row, overlap 20. ret becomes
					// width 90 and the other x 90 width 90, so the overlap is split at its
					// midpoint.
					if (heightPriority) {
						if (b2.x < a.x) {
							a = ignoreTemp;
							b2 = ret;
						}
						a.width -= w2/2;
						w2 -= w2/2;
						b2.x += w2;
						b2.width -= w2;
					}else{
						if (b2.y < a.y) {
							a = ignoreTemp;
							b2 = ret;
						}
						a.height -= h2/2;
						h2 -= h2/2;
						b2.y += h2;
						b2.height -= h2;
					}
				}
				return ret;
			} finally {
				if (g != null) {
					g.SetOrigin (origX, origY);
				}
			}
		}
		
		/// <summary>
		/// Compares against the key of the marked component; false before the instance exists.
		/// </summary>
		public static bool CheckMarker (long key) {
			if (instance_ == null) { return false; }
			return instance_.markComponentKey_ == key;
		}
		public static bool CheckMarker (int id, int value) {
			if (instance_ == null) { return false; }
			return instance_.markComponentKey_ == TouchComponent.GetKey (id, value);
		}
		public static void ClearMarker () {
			if (instance_ == null) { return; }
			instance_.markComponentKey_ = -1;
			instance_.markComponentFrame_ = 0;
		}
		
		//!@override
		public override void OnKeyDown (int key)
		{
			ClearMarker ();
		}
		
		/// <summary>
		/// The type comes from the upper 16 bits and the payload from index 1 of BitUtil.Split, and
		/// both are stored on the top form.
		/// </summary>
		internal void Set(int value, TouchComponent c) {
			Set(GetTouchValueAccessor(), (int) (value & 0xffff0000L), BitUtil.Split(value)[1], c);
		}
		internal void Set(TouchValueAccessor va, int value, TouchComponent c) {
			Set(va, (int) (value & 0xffff0000L), BitUtil.Split(value)[1], c);
		}
		internal void Set(int type, int value, TouchComponent c) {
			Set(GetTouchValueAccessor(), type, value, c);
		}
		/// <summary>
		/// A type of 0 stores nothing, so plain key IDs only apply the component's extendValues.
		/// Each extend value is split into type and payload the same way.
		/// </summary>
		internal void Set(TouchValueAccessor va, int type, int value, TouchComponent c) {
			type = (int) (type & 0xffff0000L);
			if (type != 0) {
				va.SetTouchValue (type, value);
			}
			if (c != null && c.option != null && c.option.extendValues != null) {
				int[] ext = c.option.extendValues;
				for (int i = 0; i < ext.Length; i++) {
					va.SetTouchValue ((int)(ext[i] & 0xffff0000L), BitUtil.Split (ext[i])[1]);
				}
			}
		}
		internal int Get(int type) {
			return Get(GetTouchValueAccessor(), type);
		}
		/// <summary>
		/// Returns 0 when the form holds no value for the type.
		/// </summary>
		internal int Get(TouchValueAccessor va, int type) {
			type = (int) (type & 0xffff0000L);
			return va.GetTouchValue(type, 0);
		}
		
		/// <summary>
		/// Edges that merely touch count as a hit, for example x1 equal to x2 + w2.
		/// </summary>
		internal bool CheckHitRect(int x1, int y1, int w1, int h1, int x2, int y2, int w2, int h2) {
			return !(x1 > x2 + w2 
					|| y1 > y2 + h2
					|| x1 + w1 < x2
					|| y1 + h1 < y2);
		}
		/// <summary>
		/// Types outside the short range are shifted down: 0x20000 becomes 2, while small types
		/// like 5 stay as they are; both shorts then go to BitUtil.Join.
		/// </summary>
		internal int Join(int type, int v) {
			short lowerData = (short) type;
			if (type < short.MinValue || short.MaxValue < type) { lowerData = (short) (type >> 16); }
			return (int) BitUtil.Join(lowerData, (short) v);
		}
		/// <summary>
		/// Touch values live on the top form, so pushing or popping forms changes where Set and Get
		/// read and write.
		/// </summary>
		internal TouchValueAccessor GetTouchValueAccessor() {
			return formMan_.GetTopForm();
		}

		/// <summary>
		/// Lets the top form veto each event first, then routes by component ID; unknown IDs and
		/// ID_MENU_COMMAND_DISABLE are ignored.
		/// </summary>
		protected override void OnTouchEvent(TouchEvent e)
		{
			TouchComponent c = e.component;
			if (formMan_.GetTopForm() is MyFormBase) 
			{ 
				MyFormBase form = (MyFormBase) formMan_.GetTopForm();
				if (!form.OnTouchEvent(e)) { return; }
			}
			switch (c.id) {
			case GameView.ID_DEBUG: 
				switch (e.type) {
				// キー押す
				case (int)TouchEvent.PRESS:
					// The debug button registers value 1, which is the key bit for KEYID_0.
					canvas_.KeyClick (c.value);
					break;
				}
				break;
			case GameView.ID_SKIP: 
				// 押した
				if (e.type == (int)TouchEvent.DOWN
				 || (e.type == (int)TouchEvent.REPEAT && !canvas_.CheckKeyState (c.value) && CheckFirstTouch (c.id))) {
					// Holds the key while the finger is down: DOWN presses it, as does a REPEAT on
					// the first touch when the key is not yet held; LEAVE or CANCEL releases it.
					canvas_.KeyDown (c.value, true);
				}
				// 離した
				if (e.type == (int)TouchEvent.LEAVE || e.type == (int)TouchEvent.CANCEL) {
					canvas_.KeyUp (c.value);
				}
				break;
			case GameView.ID_DIALOG: 
				// 押した
				if (e.type == (int)TouchEvent.DOWN
				 || (e.type == (int)TouchEvent.REPEAT && !canvas_.CheckKeyState (c.value) && CheckFirstTouch (c.id))) {
					canvas_.KeyDown (c.value, true);
				}
				// 離した
				if (e.type == (int)TouchEvent.LEAVE || e.type == (int)TouchEvent.CANCEL) {
					canvas_.KeyUp (c.value);
				}
				break;
			case GameView.ID_HIDE: 
				switch (e.type) {
				// キー押す
				case (int)TouchEvent.PRESS:
					// Toggles between 0 and 1; a mode of 2 returns to 0.
					GamePad.debugButtonMode_ = (GamePad.debugButtonMode_ != 0) ? 0 : 1;
					break;
				}
				// Runs on every event for this component, so the FPS display follows the mode.
				Config.SHOW_FPS = GamePad.debugButtonMode_ != 0;
				break;
			case GameView.ID_DEBUG_PAGE: 
				switch (e.type) {
				// キー押す
				case (int)TouchEvent.PRESS:
					GamePad.debugButtonPage_ = (GamePad.debugButtonPage_ == 0) ? 1 : 0;
					break;
				}
				break;
			case GameView.ID_SAVE: 
				switch (e.type) {
				// キー押す
				case (int)TouchEvent.PRESS:
					SubForm form = new SubForm(SubForm.SAVE);
					FormManager.GetInstance().Push(form);
					break;
				}
				break;
			case GameView.ID_HITTEST: 
				switch (e.type) {
				// キー押す
				case (int)TouchEvent.PRESS:
					GamePad.GetInstance().visibleTouchRange_ = !GamePad.GetInstance().visibleTouchRange_;
					break;
				}
				break;
			case GameView.ID_CAPTCHA: 
				switch (e.type) {
				// キー押す
				case (int)TouchEvent.PRESS:
					FormManager.GetInstance().Capture(GetInstance(), null, null, false);
					break;
				}
				break;
			case GameView.ID_SLOW: 
				// 押した
				if (e.type == (int)TouchEvent.DOWN
				 || (e.type == (int)TouchEvent.REPEAT && !canvas_.CheckKeyState (c.value) && CheckFirstTouch (c.id))) {
					canvas_.KeyDown (c.value, true);
				}
				// 離した
				if (e.type == (int)TouchEvent.LEAVE || e.type == (int)TouchEvent.CANCEL) {
					canvas_.KeyUp (c.value);
				}
				break;
			case GameView.ID_GRADATION_BOX: 
				OnTouchGradationBox(e.type, c.value, e);
				break;
			case GameView.ID_GRADATION_BOX_NO_KEYCLICK: 
				OnTouchGradationBox2(e.type, c.value, e);
				break;
			case GameView.ID_BUTTON_ODEKAKE: 
				OnTouchButtonOdekake(e.type, c.value, e);
				break;
			case GameView.ID_BOX_ARC: 
				OnTouchBoxArc(e.type, c.value, e);
				break;
			case GameView.ID_BOX_ARC_PRESS: 
				OnTouchBoxArcPress(e.type, c.value, e);
				break;
			case GameView.ID_GRADATION_PAGE: 
				OnTouchGradationPage(e.type, c.value, e);
				break;
			case GameView.ID_BUTTON11: 
				OnTouchButton11(e.type, c.value, e);
				break;
			case GameView.ID_TITLEMENU: 
				OnTouchTitleMenu(e.type, c.value, e);
				break;
			case GameView.ID_DLGPAGE: 
			case GameView.ID_ARROW: 
			case GameView.ID_DLGPAGE2: 
				OnTouchDlgPage(e.type, c.value, e);
				break;
			case GameView.ID_DLGCMD: 
				OnTouchDlgCmd(e.type, c.value, e);
				break;
			case GameView.ID_MENU_COMMAND: 
				OnTouchMenuCommand(e.type, c.value, e);
				break;
			case GameView.ID_RIREKI: 
				OnTouchRireki(e.type, c.value, e);
				break;
			case GameView.ID_MENU_COMMAND_DISABLE: 
				break;
			case GameView.ID_SOFTKEY: 
				OnTouchSoftKey(e.type, c.value, e);
				break;
			case GameView.ID_DLGSEL: 
				OnTouchDlgSel(e.type, c.value, e);
				break;
			case GameView.ID_KEYCLICK: 
				OnTouchKeyClick(e.type, c.value, e);
				break;
			case GameView.ID_KEYPRESS: 
				OnTouchKeyPress(e.type, c.value, e);
				break;
			case GameView.ID_ARROWPRESS: 
			case GameView.ID_ARROWPRESS_L: 
			case GameView.ID_ARROWPRESS_R: 
				OnTouchArrowPress(e.type, c.value, e);
				break;
			case GameView.ID_KEYDOWN: 
				OnTouchKeyDown(e.type, c.value, e);
				break;
			case GameView.ID_KEYUP: 
				OnTouchKeyUp(e.type, c.value, e);
				break;
			case GameView.ID_MAINMENU: 
				OnTouchMainMenu(e.type, c.value, e);
				break;
			case GameView.ID_SUBMENU: 
				OnTouchSubMenu(e.type, c.value, e);
				break;
			case GameView.ID_LIST: 
				OnTouchList(e.type, c.value, e);
				break;
			case GameView.ID_LIST2: 
				OnTouchList2(e.type, c.value, e);
				break;
			case GameView.ID_SLIST: 
				OnTouchScrollList(e.type, c.value, e);
				break;
			case GameView.ID_VSCROLLBAR: 
			case GameView.ID_VSCROLLBAR2: 
			case GameView.ID_VSCROLLBAR3: 
				OnTouchVScrollBar(e.type, c.value, e);
				break;
			case GameView.ID_VSCROLLBTN: 
				OnTouchVScrollButton(e.type, c.value, e);
				break;
			case GameView.ID_UNMARKER: 
				OnTouchUnMarker(e.type, c.value, e);
				break;
			case GameView.ID_CAMERA: 
				OnTouchCamera(e.type, c.value, e);
				break;
			case GameView.ID_TRACKBAR: 
				OnTouchTrackBar(e.type, c.value, e);
				break;
			case GameView.ID_PLUS: 
				OnTouchKeyClick(e.type, c.value, e);
				break;
			case GameView.ID_MINUS: 
				OnTouchKeyClick(e.type, c.value, e);
				break;
			case GameView.ID_OVER: 
				OnTouchOver(e.type, c.value, e);
				break;
			case GameView.ID_BACK: 
				OnTouchBack(e.type, c.value, e);
				break;
			case GameView.ID_ARROWSCROLL: 
				OnTouchArrowScroll(e.type, c.value, e);
				break;
			case GameView.ID_SCRARROW: 
				OnTouchScrollArrow(e.type, c.value, e);
				break;
			case GameView.ID_DEBUGCMD: 
				OnTouchDebugCMD(e.type, c.value, e);
				break;
			case GameView.ID_GRADATION_BOX_PRESS2: 
				OnTouchGradationBoxPress(e.type, c.value, e);
				break;
			}
		}
		internal void OnTouchGradationBoxPress(int type, int v, TouchEvent e) {
		}
		internal void OnTouchButton11(int type, int v, TouchEvent e) {
			TouchComponent c = e.component;
			// When index 0 of BitUtil.Split(v) is 0, v is a key ID and 1 << v is clicked;
			// otherwise v is a typed value that is stored before select is clicked.
			bool dir = BitUtil.Split(v)[0] == 0;
			switch (type) {
			// キー押す
			case (int)TouchEvent.PRESS:
				if (dir) {
					canvas_.KeyClick (1 << v);
				}
				else {
					Set (v, e.component);
					
					canvas_.KeyClick (1 << KEYID_SELECT);
				}
				// Effect ID and imgId −1 mean no texture; arg_ passes the component's paint
				// rectangle for the effect to draw.
				TouchEffect eff = AddEffect (GameView.ID_VSCROLLBAR2, e.component.paintX, e.component.paintY, -1, e.component);
				eff.arg_ = new int[] {e.component.paintX, e.component.paintY, e.component.width, e.component.height};
				break;
			}
		}
		internal void OnTouchGradationPage(int type, int v, TouchEvent e) {
			TouchComponent c = e.component;
			switch (type) {
			// キー押す
			case (int)TouchEvent.PRESS:
				Set (v, e.component);
				
				TouchEffect eff = AddEffect (11, c.paintX, c.paintY, -1, c);
				eff.arg_ = new int[] {c.paintX, c.paintY, c.width, c.height};
				break;
			}
		}
		internal void OnTouchBoxArc(int type, int v, TouchEvent e) {
			TouchComponent c = e.component;
			bool dir = BitUtil.Split(v)[0] == 0;
			switch (type) {
			// キー押す
			case (int)TouchEvent.PRESS:
				if (dir) {
					canvas_.KeyClick (1 << v);
				}
				else {
					Set (v, e.component);
					
					canvas_.KeyClick (1 << KEYID_SELECT);
				}
				TouchEffect eff = AddEffect (GameView.ID_VSCROLLBTN, c.paintX, c.paintY, -1, c);
				if (c.option == null) {
					eff.arg_ = new int[] {c.paintX, c.paintY, c.width, c.height};
				}
				else {
					// Subtracting the option's margins sizes the effect to the drawn box rather
					// than the enlarged hit area.
					eff.arg_ = new int[] {c.paintX, c.paintY, c.width - (c.option.margin[0] + c.option.margin[1]), c.height - (c.option.margin[2] + c.option.margin[3])};
				}
				break;
			}
		}
		internal void OnTouchBoxArcPress(int type, int v, TouchEvent e) {
			// A value of 0 means the select key, since 0x14 is KEYID_SELECT (20).
			if (v == 0) { v = 0x14; }
			bool dir = BitUtil.Split (v)[0] == 0;
			switch (type) {
			// 押した
			case (int)TouchEvent.DOWN:
				if (dir) { canvas_.KeyDown (1 << v, true); }
				else { Set (v, e.component); }
				break;
			// 離した
			case (int)TouchEvent.LEAVE:
			case (int)TouchEvent.CANCEL:
				if (dir) { canvas_.KeyUp (1 << v); }
				break;
			}
		}
		internal void OnTouchMenuCommand(int type, int v, TouchEvent e) {
			bool dir = BitUtil.Split(v)[0] == 0;
			switch (type) {
			// キー押す
			case (int)TouchEvent.PRESS:
				if (dir) { canvas_.KeyClick (1 << v); }
				else { Set (v, e.component); }
				TouchEffect eff = AddEffect (GameView.ID_VSCROLLBTN, e.component.paintX, e.component.paintY, -1, e.component);
				eff.arg_ = new int[] {e.component.paintX, e.component.paintY, e.component.width, e.component.height};
				break;
			}
		}
		internal void OnTouchRireki(int type, int v, TouchEvent e) {
			TouchComponent c = e.component;
			switch (type) {
			// キー押す
			case (int)TouchEvent.PRESS:
				Set (v, e.component);
				TouchEffect eff = AddEffect (GameView.ID_VSCROLLBTN, e.component.paintX, e.component.paintY, -1, e.component);
				eff.arg_ = new int[] {e.component.paintX, e.component.paintY, e.component.width, e.component.height};
				break;
			}
		}
		internal void OnTouchSoftKey(int type, int v, TouchEvent e) {
			bool dir = BitUtil.Split(v)[0] == 0;
			switch (type) {
			// キー押す
			case (int)TouchEvent.PRESS:
				if (dir) { canvas_.KeyClick (1 << v); }
				else { Set (v, e.component); }
				TouchEffect eff = AddEffect (GameView.ID_VSCROLLBTN, e.component.paintX, e.component.paintY, -1, e.component);
				eff.arg_ = new int[] {e.component.paintX, e.component.paintY, e.component.width, e.component.height};
				break;
			}
		}
		internal void OnTouchList2(int type, int v, TouchEvent e) {
			TouchComponent c = e.component;
			switch (type) {
			// 離した cencelled
			case (int)TouchEvent.UP:
			case (int)TouchEvent.RELEASE:
				Set (v, e.component);
				if (type == (int)TouchEvent.UP) {
					// With TCOLLISION_UNMARKER, the first tap only moves the marker to this
					// component; a tap on the already marked one clicks select and plays the
					// effect. The value is stored on both taps.
					if (c.Check (TouchComponent.TCOLLISION_UNMARKER) && markComponentKey_ != c.GetKey ()) {
						markComponentKey_ = e.component.GetKey ();
					}
					else {
						canvas_.KeyClick (1 << KEYID_SELECT);
						TouchEffect eff = AddEffect (11, c.paintX, c.paintY, 0, c);
						eff.arg_ = new int[] {c.paintX, c.paintY, c.width, c.height};
					}
				}
				break;
			}
		}
		internal void OnTouchArrowScroll(int type, int v, TouchEvent e) {
			TouchComponent c = e.component;
			bool dir = BitUtil.Split(v)[0] == 0;
			switch (type) {
			// キー押す
			case (int)TouchEvent.PRESS:
				if (dir) {
					canvas_.KeyClick (1 << v);
				}
				else {
					Set (v, e.component);
					canvas_.KeyClick (1 << KEYID_SELECT);
				}
				break;
			}
		}
		internal void OnTouchBack(int type, int v, TouchEvent e) {
			if (v == 0) { v = 0x14; }
			bool dir = BitUtil.Split(v)[0] == 0;
			switch (type) {
			// キー押す
			case (int)TouchEvent.PRESS:
				if (dir) { canvas_.KeyClick (1 << v); }
				else { Set (v, e.component); }
				
				var comp = e.component;
				var eff = AddEffect (11, comp.paintX, comp.paintY, -1, comp);
				if (comp.option == null) {
					eff.arg_ = new int[] {comp.paintX, comp.paintY, comp.width, comp.height};
				}
				else {
					eff.arg_ = new int[] {comp.paintX, comp.paintY, comp.width - (comp.option.margin[0] + comp.option.margin[1]), comp.height - (comp.option.margin[2] + comp.option.margin[3])};
				}
				break;
			}
		}
		internal void OnTouchScrollArrow(int type, int v, TouchEvent e) {
			TouchComponent c = e.component;
			bool dir = BitUtil.Split(v)[0] == 0;
			switch (type) {
			// キー押す
			case (int)TouchEvent.PRESS:
				if (dir) {
					canvas_.KeyClick (1 << v);
				}
				else {
					Set (v, e.component);
					canvas_.KeyClick (1 << KEYID_SELECT);
				}
				
				TouchEffect eff = AddEffect (8, c.paintX, c.paintY + 12, -1, c);
				// (1 << v) equals VALUE_KEY only when v is 16, KEYID_LEFT, which picks arrow frame
				// 0; every other key uses frame 1.
				if ((1 << v) == VALUE_KEY) {
					eff.arg_ = new object[] {AppData.GetInstance().resInterface_.seb[AppData.I_ARROWS1], new JInteger(0)};
				}
				else {
					eff.arg_ = new object[] {AppData.GetInstance().resInterface_.seb[AppData.I_ARROWS1], new JInteger(1)};
				}
				break;
			}
		}
		internal void OnTouchDebugCMD(int type, int v, TouchEvent e) {
			TouchComponent c = e.component;
			switch (type) {
			// キー押す
			case (int)TouchEvent.PRESS:
				// Cycles the debug mode 0, 1, 2, then back to 0; AddTouchDebugCMD draws a
				// different button set per mode.
				GamePad.debugButtonMode_ = (GamePad.debugButtonMode_ + 1) % 3;
				break;
			}
		}
		internal void OnTouchGradationBox(int type, int v, TouchEvent e) {
			TouchComponent c = e.component;
			switch (type) {
			// キー押す
			case (int)TouchEvent.PRESS:
				// Unlike the list handlers, the first tap on an unmarked component does not store
				// the value; only the confirming tap stores it and clicks select.
				if (c.Check(TouchComponent.TCOLLISION_UNMARKER) && markComponentKey_ != c.GetKey()) {
					markComponentKey_ = e.component.GetKey ();
				}
				else {
					Set(v, e.component);
					
					canvas_.KeyClick(1 << KEYID_SELECT);
					TouchEffect eff = AddEffect(11, c.paintX, c.paintY, -1, c);
					if (c.option == null) {
						eff.arg_ = new int[] {c.paintX, c.paintY, c.width, c.height};
					}
					else {
						eff.arg_ = new int[] {c.paintX, c.paintY, c.width - (c.option.margin[0] + c.option.margin[1]), c.height - (c.option.margin[2] + c.option.margin[3])};
					}
				}
				break;
			}
		}
		internal void OnTouchGradationBox2(int type, int v, TouchEvent e) {
			TouchComponent c = e.component;
			switch (type) {
			// キー押す
			case (int)TouchEvent.PRESS:
				Set(v, e.component);
				
				TouchEffect eff = AddEffect(11, c.paintX, c.paintY, -1, c);
				eff.arg_ = new int[] {c.paintX, c.paintY, c.width, c.height};
				break;
			}
		}
		internal void OnTouchButtonOdekake(int type, int v, TouchEvent e) {
			TouchComponent c = e.component;
			bool dir = BitUtil.Split(v)[0] == 0;
			switch (type) {
			// キー押す
			case (int)TouchEvent.PRESS:
				if (dir) { canvas_.KeyClick (1 << v); }
				else {
					Set (v, e.component);
					
					canvas_.KeyClick(1 << KEYID_SELECT);
				}
				TouchEffect eff = AddEffect (8, c.paintX, c.paintY, 0, c);
				eff.arg_ = new object[] {AppData.GetInstance().resInterface_.seb[AppData.I_WINDOW2], new JInteger(c.paintFrame)};
				break;
			}
		}
		///////////////////////////////////////////////////////////////////////////
		//　（実装）タッチイベント
		///////////////////////////////////////////////////////////////////////////
		//	タイトルメニュー
		internal void OnTouchTitleMenu(int type, int v, TouchEvent e) {
			switch (type) {
			case (int)TouchEvent.RELEASE:
				// RELEASE only records the selection under VALUE_SELMENU; UP then sends the click,
				// using the option's first key when one is given.
				Set(VALUE_SELMENU, v, e.component);
				break;
			// 離した
			case (int)TouchEvent.UP:
				canvas_.KeyClick (GetKey (e.component, 1 << KEYID_SELECT));
				break;
			}
		}
		internal void OnTouchDlgPage(int type, int v, TouchEvent e) {
			TouchComponent c = e.component;
			switch (type) {
			// 押した
			case (int)TouchEvent.DOWN:
				canvas_.KeyDown(GetKey (e.component, 1 << v), true);
				TouchEffect eff = AddEffect (8, c.paintX, c.paintY, -1, c);
				if ((1 << v) == VALUE_KEY) {
					eff.arg_ = new object[] {AppData.GetInstance().resInterface_.seb[AppData.I_ARROWS2], new JInteger(0)};
				}
				else {
					eff.arg_ = new object[] {AppData.GetInstance().resInterface_.seb[AppData.I_ARROWS2], new JInteger(1)};
				}
				// The arrow effect drifts 10 units per step, reversed for the left key.
				eff.vx_ = 10;
				if (v == KEYID_LEFT) {
					eff.vx_ *= -1;
				}
				break;
			// 離した cencelled
			case (int)TouchEvent.LEAVE:
			case (int)TouchEvent.CANCEL:
				canvas_.KeyUp(GetKey (e.component, 1 << v));
				break;
			}
		}
		internal void OnTouchDlgCmd(int type, int v, TouchEvent e) {
			switch (type) {
			// 離した cencelled
			case (int)TouchEvent.UP:
			case (int)TouchEvent.RELEASE:
				Set(v, e.component);
				if (type == (int)TouchEvent.UP) { canvas_.KeyClick (GetKey (e.component, 1 << KEYID_SELECT)); }
				break;
			}
		}
		internal void OnTouchDlgSel(int type, int v, TouchEvent e) {
			TouchComponent c = e.component;
			switch (type) {
			case (int)TouchEvent.UP:
			case (int)TouchEvent.RELEASE:
				Set(v, e.component);
				if (type == (int)TouchEvent.UP) {
					if (c.Check (TouchComponent.TCOLLISION_UNMARKER) && markComponentKey_ != c.GetKey ()) {
						markComponentKey_ = e.component.GetKey ();
					}
					else {
						canvas_.KeyClick(GetKey(e.component, 1 << KEYID_SELECT));
						TouchEffect eff = AddEffect(11, c.paintX, c.paintY, -1, c);
						if (c.option == null) {
							eff.arg_ = new int[] {c.paintX, c.paintY, c.width, c.height};
						}
						else {
							eff.arg_ = new int[] {c.paintX, c.paintY, c.width - (c.option.margin[0] + c.option.margin[1]), c.height - (c.option.margin[2] + c.option.margin[3])};
						}
					}
				}
				break;
			}
		}
		internal void OnTouchKeyClick(int type, int v, TouchEvent e) {
			if (v == 0) { v = 0x14; }
			bool dir = BitUtil.Split (v)[0] == 0;
			switch (type) {
			// キー押す
			case (int)TouchEvent.PRESS:
				if (dir) { canvas_.KeyClick (GetKey (e.component, 1 << v)); }
				else { Set (v, e.component); }
				break;
			}
		}
		internal void OnTouchKeyPress(int type, int v, TouchEvent e) {
			if (v == 0) { v = 0x14; }
			bool dir = BitUtil.Split (v)[0] == 0;
			switch (type) {
			// 押した
			case (int)TouchEvent.DOWN:
				if (dir) { canvas_.KeyDown (GetKey (e.component, 1 << v), false); }
				else { Set (v, e.component); }
				break;
			// 離した
			case (int)TouchEvent.LEAVE:
			case (int)TouchEvent.CANCEL:
				if (dir) { canvas_.KeyUp (GetKey (e.component, 1 << v)); }
				break;
			}
		}
		internal void OnTouchArrowPress(int type, int v, TouchEvent e) {
			TouchComponent c = e.component;
			if (v == 0) { v = 0x14; }
			bool dir = BitUtil.Split (v)[0] == 0;
			switch (type) {
			// 押した
			case (int)TouchEvent.DOWN:
				if (dir) {
					canvas_.KeyDown (GetKey (e.component, 1 << v), true);
				}
				else {
					Set (v, e.component);
					if (e.component.id == GameView.ID_ARROWPRESS_L) {
						// For typed values the L and R variants press VALUE_KEY and VALUE_SCROLL,
						// which are the key bits for left and right.
						canvas_.KeyDown (GetKey (e.component, VALUE_KEY), true);
					}
					else if (e.component.id == GameView.ID_ARROWPRESS_R) {
						canvas_.KeyDown (GetKey (e.component, VALUE_SCROLL), true);
					}
				}
				break;
			// キー押す
			case (int)TouchEvent.PRESS:
				TouchEffect eff = AddEffect (8, c.paintX, c.paintY, -1, c);
				if ((1 << v) == VALUE_KEY) {
					eff.arg_ = new object[] {AppData.GetInstance().resInterface_.seb[AppData.I_ARROWS2], new JInteger(0)};
				}
				else {
					eff.arg_ = new object[] {AppData.GetInstance().resInterface_.seb[AppData.I_ARROWS2], new JInteger(1)};
				}
				eff.vx_ = 10;
				// The slide turns left for the left key and for the L variant alike.
				if (v == KEYID_LEFT || e.component.id == GameView.ID_ARROWPRESS_L) {
					eff.vx_ *= -1;
				}
				break;
			// 離した
			case (int)TouchEvent.LEAVE:
			case (int)TouchEvent.CANCEL:
				if (dir) { canvas_.KeyUp (GetKey (e.component, 1 << v)); }
				else if (e.component.id == GameView.ID_ARROWPRESS_L) {
					canvas_.KeyUp (GetKey (e.component, VALUE_KEY));
				}
				else if (e.component.id == GameView.ID_ARROWPRESS_R) {
					canvas_.KeyUp (GetKey (e.component, VALUE_SCROLL));
				}
				break;
			}
		}
		internal void OnTouchKeyDown(int type, int v, TouchEvent e) {
			if (v == 0) { v = 0x14; }
			bool dir = BitUtil.Split (v)[0] == 0;
			switch (type) {
			// 押した
			case (int)TouchEvent.DOWN:
				if (dir) { canvas_.KeyDown (GetKey (e.component, 1 << v), true); }
				else { Set (v, e.component); }
				break;
			}
		}
		/// <summary>
		/// Acts only on UP; a value of 0 defaults to the select key as in the other key handlers.
		/// </summary>
		internal void OnTouchKeyUp(int type, int v, TouchEvent e) {
			if (v == 0) { v = 0x14; }
			bool dir = BitUtil.Split (v)[0] == 0;
			switch (type) {
			// 離した
			case (int)TouchEvent.UP:
				if (dir) { canvas_.KeyDown (GetKey (e.component, 1 << v), true); }
				else { Set (v, e.component); }
				break;
			}
		}
		internal void OnTouchMainMenu(int type, int v, TouchEvent e) {
			FormBase curForm = null;
			switch (type) {
			case (int)TouchEvent.UP:
			case (int)TouchEvent.RELEASE:
				if (GetComponentId(ID_SUBMENU) == null) {
					Set(v, e.component);
					if (type == (int)TouchEvent.UP) {
						canvas_.KeyClick (1 << KEYID_SELECT);
					}
				}else{
					curForm = formMan_.GetCurrentForm();
					// With a submenu open, choosing a different main-menu item pops the submenu
					// and stores the value on the current form; tapping the already selected item
					// changes nothing.
					if (Get(curForm, v) != (v & 0xffff)) {
						formMan_.Pop (formMan_.GetTopForm ());
						Set(curForm, v, e.component);
					}
				}
				break;
			}
		}
		internal void OnTouchSubMenu(int type, int v, TouchEvent e) {
			switch (type) {
			case (int)TouchEvent.UP:
			case (int)TouchEvent.RELEASE:
				Set(v, e.component);
				if (type == (int)TouchEvent.UP) {
					canvas_.KeyClick (GetKey (e.component, 1 << KEYID_SELECT));
				}
				break;
			}
		}
		internal void OnTouchList(int type, int v, TouchEvent e) {
			TouchComponent c = e.component;
			switch (type) {
			// 離した cencelled
			case (int)TouchEvent.UP:
			case (int)TouchEvent.RELEASE:
				Set(v, e.component);
				if (type == (int)TouchEvent.UP) {
					if (c.Check(TouchComponent.TCOLLISION_UNMARKER) && markComponentKey_ != c.GetKey()) {
						markComponentKey_ = e.component.GetKey();
					}
					else {
						canvas_.KeyClick(GetKey(e.component, 1 << KEYID_SELECT));
					}
				}
				break;
			}
		}
		internal void OnTouchScrollList(int type, int v, TouchEvent e) {
			TouchComponent c = e.component;
			switch (type) {
			// 離した cencelled
			case (int)TouchEvent.UP:
			case (int)TouchEvent.RELEASE:
				Set(v, e.component);
				if (type == (int)TouchEvent.UP) {
					if (c.Check (TouchComponent.TCOLLISION_UNMARKER) && markComponentKey_ != c.GetKey()) {
						markComponentKey_ = e.component.GetKey();
					}
					else {
						canvas_.KeyClick (GetKey (e.component, 1 << KEYID_SELECT));
					}
				}
				break;
			}
		}
		/// <summary>
		/// Maps drag input onto the bar's scroll value, clamped to 0 through max − largeChange, and
		/// moves the optional target value by the same amount.
		/// </summary>
		internal void OnTouchVScrollBar(int type, int v, TouchEvent e) {
			TouchComponent c = e.component;
			int[] args = e.component.option.args;
			int max = args[0];
			int lrg = args[1];
			int target = 2 < args.Length ? args[2] : -1;
			
			int newValue = int.MaxValue;
			switch (type) {
			case (int)TouchEvent.ENTER:
				// ENTER adds dy to the stored value while MOVE treats dy as the absolute position.
				newValue = Get(v) + e.dy;
				break;
			// 移動
			case (int)TouchEvent.MOVE:
				newValue = e.dy;
				break;
			}
			
			if (newValue == int.MaxValue) { return; }
			// Example: max 10 and largeChange 4 allow 0 to 6; a stored 5 plus dy 3 gives 8,
			// clamped to 6.
			if (newValue > max - lrg) {
				newValue = max - lrg;
			}
			if (newValue < 0) { newValue = 0; }
			if (Get(v) != newValue) {
				int diff = newValue - Get(v);
				Set(v, newValue, e.component);
				// The target moves by the change, doubled for VSCROLLBAR2 with only a lower bound;
				// other bars also keep it below max.
				if (target != -1) {
					int prev = Get(target);
					if (c.id == GameView.ID_VSCROLLBAR2) {
						prev += diff * 2;
						if (prev < 0) { prev = 0; }
					}
					else {
						prev += diff;
						if (prev < 0) { prev = 0; }
						if (prev >= max) { prev = max - 1; }
					}
					Set(target, prev, e.component);
				}
			}
		}
		/// <summary>
		/// Each REPEAT moves the target one step within 0 to max − 1, then scrolls the window
		/// stored under v so the target stays visible.
		/// </summary>
		internal void OnTouchVScrollButton(int type, int v, TouchEvent e) {
			TouchOption opt = e.component.option;
			int max = opt.args[0];
			int lrg = opt.args[1];
			int target = 2 < opt.args.Length ? opt.args[2] : -1;
			if (target == -1) { return; }
			
			int dir = v & 0xffff;
			
			switch (type) {
			case (int)TouchEvent.REPEAT:
				if (dir == 0 && Get(target) > 0) {
					Set(target, Get(target) - 1, e.component);
				}
				if (dir == 1 && Get(target) < max - 1) {
					Set(target, Get(target) + 1, e.component);
				}
				// Example: max 10, largeChange 4, top 2, target 5 moving down becomes 6; 6 ≥ 2 +
				// 4, so top becomes 3 and rows 3 to 6 show.
				if (Get(target) >= Get(v) + lrg) {
					Set(v, (Get(target) - (lrg - 1)), e.component);
				}
				if (Get(target) < Get(v)) {
					Set(v, Get(target), e.component);
				}
				// Pulls the window back when it runs past the end: top 8 with largeChange 4 and
				// max 10 steps down to 6.
				while (Get(v) > 0
						&& max < Get(v) + lrg) {
					Set(v, Get(v) - 1, e.component);
				}
				break;
			}
		}
		/// <summary>
		/// The full-screen catch-all for the marker: a new touch keeps the marker only if the same
		/// touch also reached a scroll bar or the marked component, and otherwise clears it.
		/// </summary>
		internal void OnTouchUnMarker(int type, int v, TouchEvent e) {
			TouchEvent e2 = null;
			switch (type) {
			// 押した
			case (int)TouchEvent.DOWN:
				markComponentFrame_ = 0;
				e2 = GetTouchEventId (ID_VSCROLLBAR, (int)TouchEvent.DOWN);
				if (e2 != null) { break; }
				e2 = GetTouchEventId (ID_VSCROLLBAR2, (int)TouchEvent.DOWN);
				if (e2 != null) { break; }
				e2 = GetTouchEventId (ID_VSCROLLBAR3, (int)TouchEvent.DOWN);
				if (e2 != null) { break; }
				if (markComponentKey_ != -1) {
					e2 = GetTouchEventKey (markComponentKey_, (int)TouchEvent.DOWN);
					if (e2 != null) { break; }
				}
				
				ClearMarker ();
				break;
			// 移動
			case (int)TouchEvent.HOLD:
				// During a hold, the marker is dropped once the marked component is no longer
				// being held.
				if (markComponentKey_ != -1) {
					e2 = GetTouchEventKey (markComponentKey_, (int)TouchEvent.HOLD);
					if (e2 == null) {
						ClearMarker ();
					}
				}
				break;
			// 離した
			case (int)TouchEvent.UP:
				// A release with no marker does nothing; otherwise the same checks as on DOWN
				// decide whether it survives.
				if (markComponentKey_ == -1) { break; }
				e2 = GetTouchEventId (ID_VSCROLLBAR, (int)TouchEvent.UP);
				if (e2 != null) { break; }
				e2 = GetTouchEventId (ID_VSCROLLBAR2, (int)TouchEvent.UP);
				if (e2 != null) { break; }
				e2 = GetTouchEventId (ID_VSCROLLBAR3, (int)TouchEvent.UP);
				if (e2 != null) { break; }
				e2 = GetTouchEventKey (markComponentKey_, (int)TouchEvent.UP);
				if (e2 != null) { break; }
				
				ClearMarker ();
				break;
			}
		}
		internal void OnTouchCamera(int type, int v, TouchEvent e) {
		}
		internal void OnTouchTrackBar(int type, int v, TouchEvent e) {
			switch (type) {
			// 押した
			case (int)TouchEvent.DOWN:
				break;
			// 移動
			case (int)TouchEvent.MOVE:
				// Stores e.dx as the bar's new value.
				Set(v, e.dx, e.component);
				break;
			}
		}
		internal void OnTouchOver(int type, int v, TouchEvent e) {
			switch (type) {
			case (int)TouchEvent.REPEAT:
				Set(v, e.component);
				break;
			}
		}

		//!@override
		public override void Draw(Graphics g)
		{
			// Clips and scales to the surface while the form stack draws; the finally block
			// restores font, scale and clip even if drawing throws.
			g.SetRenderRect(GetX(), GetY(), GetWidth(), GetHeight());
			g.Scale(GetScaleRatio());
			Font oldFont = g.GetFont(null);
			try {
				g.SetFont(font_);
				formMan_.Draw(g);
			} finally {
				g.SetFont(oldFont);
				g.Scale(100);
				g.ClearRenderRect();
			}
			
			if (notesFrame_ != 0) {
				notesFrame_++;
			}
			
			// Debug overlays are skipped while paused or while the game pad is hidden.
			if (!formMan_.IsPause() && !GamePad.GetInstance().hide_) {
				if (!GamePad.GetInstance().hideDebugButton_) {
					AddTouchDebugCMD(g);
				}
				
				if (GamePad.GetInstance().visibleTouchRange_) {
					g.SetColor(255, 0, 0);
					// Draws a red crosshair through the last touch point, converted from unscaled
					// units to screen pixels.
					g.DrawLine(GetX(), GetY() + lastTouchY * GetScaleRatio() / 100f, GetX() + GetWidth(), GetY() + lastTouchY * GetScaleRatio() / 100f, 1);
					g.DrawLine(GetX() + lastTouchX * GetScaleRatio() / 100f, GetY(), GetX() + lastTouchX * GetScaleRatio() / 100f, GetY() + GetHeight(), 1);
				}
				
				if (Config.SHOW_FPS) {
					g.SetColor(0, 0, 0);
					g.SetRenderMode(Graphics.MODE_ALPHA, 0x80, 0x80);
					g.FillRect(GetX(), GetY(), 14, 14);
					g.SetRenderMode();
					g.SetColor(255, 255, 255);
					g.DrawString(formMan_.GetFps(), GetX() + 1, GetY() + 1);
				 
					// Free runtime memory is shown beside the FPS on its own dark box sized to the
					// text.
					string msg = JRuntime.GetRuntime().FreeMemory().ToString();
					int w = g.GetFont(null).StringWidth(msg);
					
					g.SetColor(0, 0, 0);
					g.SetRenderMode(Graphics.MODE_ALPHA, 0x80, 0x80);
					g.FillRect(GetX() + 15, GetY(), w + 2, 14);
					g.SetRenderMode();
					g.SetColor(255, 255, 255);
					g.DrawString(msg, GetX() + 15 + 1, GetY() + 1);
				}
			}
		}
		
		/// <summary>
		/// Draws a sprite at three quarters of its design size, for example 20 × 26 as 15 × 19.5.
		/// </summary>
		private void DrawImage(Graphics g, float x, float y, int imgId) {
			int[] t = TEXTURES[imgId];
			float rat = 0.75f;
			DrawScaledImage(g, x, y, t[5] * rat, t[6] * rat, imgId);
		}
		
		private void DrawScaledImage(Graphics g, float x, float y, float w, float h, int imgId) {
			int[] t = TEXTURES[imgId];
			Image img = images_[(int)t[T_IMG]];
			// Source coordinates scale with the loaded image: a 256-wide file for a 128 design
			// width gives a ratio of 2, so u 31 reads from 62, rounded half up.
			float rat = (float) img.GetWidth() / IMAGE_WIDTH[(int)t[T_IMG]];
			float rat2 = 0.75f;
			g.DrawScaledImage(img,
				x + t[T_X] * rat2, y + t[T_Y] * rat2,
				w, h,
				(int) (t[T_U] * rat + 0.5f), (int) (t[T_V] * rat + 0.5f),
				(int) (t[T_W] * rat + 0.5f), (int) (t[T_H] * rat + 0.5f));
		}
		
		/// <summary>
		/// Returns the shared GetImageRect_result array, so each call overwrites the previous
		/// result.
		/// </summary>
		private static float[] GetImageRect(int imgId) {
			int[] t = TEXTURES[imgId];
			float rat = 0.75f;
			float[] ret = GetImageRect_result;
			ret[0] = t[T_X] * rat;
			ret[1] = t[T_Y] * rat;
			ret[2] = t[T_W] * rat;
			ret[3] = t[T_H] * rat;
			return ret;
		}

		/// <summary>
		/// Reused return buffer; _addTouch reads it before the next DrawVerticalScroll call
		/// overwrites it.
		/// </summary>
		int[] drawVerticalScroll_tmp = new int[2];
		public int[] DrawVerticalScroll(Graphics g, int x, int y, int w, int h
				, int value, int maximum, int largeChange, bool touch, int type) {
			// Keeps the scale at least one page long so the thumb never exceeds the track.
			if (maximum < largeChange - 1) {
				maximum = largeChange - 1;
			}
			// The standard style widens the track by one pixel on each side.
			if (type == 0) {
				x--;
				w += 2;
			}
			if (type == 0) { // 標準
				g.SetColor(Graphics.GetColorOfRGB(72, 33, 35));
				g.FillRect(x + w/2, y, 1, h - 2);
				g.SetColor(Graphics.GetColorOfRGB(72, 33, 35));
				g.FillRect(x, y, w, 1);
				g.SetColor(Graphics.GetColorOfRGB(72, 33, 35));
				g.FillRect(x, y + h - 2 - 1, w, 1);
			}
			else { // アイテム
				g.SetColor(Graphics.GetColorOfRGB(168, 95, 80));
				g.FillRect(x, y - 1, w + 2, h + 2);
				g.SetColor(Graphics.GetColorOfRGB(202, 150, 66));
				g.FillRect(x + w/2, y, 1, h - 2);
				g.SetColor(Graphics.GetColorOfRGB(202, 150, 66));
				g.FillRect(x, y, w, 1);
				g.SetColor(Graphics.GetColorOfRGB(202, 150, 66));
				g.FillRect(x, y + h - 2 - 1, w, 1);
			}
			if (maximum < 0) {
				maximum = 0;
			}
			// Example: y 10, h 100, value 2, maximum 9, largeChange 5 give y2 = 10 + 200 / 10 = 30
			// and h2 = 500 / 10 = 50, returned as {30, 50}.
			int y2 = y + value * h/(maximum + 1);
			int h2 = largeChange * (h) / (maximum + 1);
			if (y2 + h2 > y + h) {
				h2 = h - y2;
			}
			// A thumb with no height returns null, and _addTouch then leaves the bar's rectangle
			// unchanged.
			if (h2 <= 0) {
				return null;
			}
			int color1 = 0;
			int color2 = 0;
			if (type == 0) {
				// A touched thumb turns orange; otherwise the standard style uses the track colour
				// and the item style a two-tone fill.
				int c = touch ? Graphics.GetColorOfRGB(240, 130, 0) : Graphics.GetColorOfRGB(72, 33, 35);
				color1 = c;
				color2 = c;
			}
			else if (type == 1) {
				if (touch) {
					color1 = Graphics.GetColorOfRGB(240, 130, 0);
					color2 = Graphics.GetColorOfRGB(240, 130, 0);
				}
				else {
					color1 = Graphics.GetColorOfRGB(243, 210, 114);
					color2 = Graphics.GetColorOfRGB(202, 150, 66);
				}
			}
			g.SetColor(color1);
			g.FillRect(x, y2, w, h2);
			g.SetColor(color2);
			g.FillRect(x, y2, 1, 1);
			g.FillRect(x + w - 1, y2, 1, 1);
			g.FillRect(x, y2 + h2 - 1, 1, 1);
			g.FillRect(x + w - 1, y2 + h2 - 1, 1, 1);
			drawVerticalScroll_tmp[0] = y2;
			drawVerticalScroll_tmp[1] = h2;
			return drawVerticalScroll_tmp;
		}
		
		/// <summary> エフェクトを追加し、それを返す </summary>
		public TouchEffect AddEffect(int id, int x, int y, int imgId, TouchComponent c) {
			// imgId −1 creates an effect with no sprite. Otherwise the effect gets the image plus
			// draw size at 0.75 scale and the source rectangle scaled to the loaded image, with
			// its position shifted by the sprite's offsets.
			if (imgId == -1) {
				TouchEffect e = effMan_.AddEffect(this, id, x, y, c, null);
				return e;
			}
			int[] t = TEXTURES[imgId];
			Image img = images_[t[T_IMG]];
			float rat = (float) img.GetWidth() / IMAGE_WIDTH[t[T_IMG]];
			float rat2 = 0.75f;
			TouchEffect e2 = effMan_.AddEffect(this, id, x + t[T_X] * rat2, y + t[T_Y] * rat2, c,
					new object[] {
						images_[t[T_IMG]],
						new float[] {
							t[T_W] * rat2,
							t[T_H] * rat2,
							t[T_U] * rat,
							t[T_V] * rat,
							t[T_W] * rat,
							t[T_H] * rat
						}
					});
			return e2;
		}
		
		//!@override
		public override void RotateClear()
		{
			ClearMarker ();
		}
		
		//!@override
		public override void OnReceiveTouchEvent(MotionEvent evt)
		{
			base.OnReceiveTouchEvent(evt);
		}
		
		/// <summary>
		/// An option key list overrides the default, and only its first entry is used.
		/// </summary>
		int GetKey(TouchComponent c, int defaultKey) {
			if (c.option != null && c.option.keys != null && c.option.keys.Length > 0) {
				return c.option.keys[0];
			}
			return defaultKey;
		}
		
		/// <summary>
		/// Draws the same pulsing marker as EndTouchRegist's cursor entries, but with a
		/// caller-supplied frame counter instead of markComponentFrame_.
		/// </summary>
		public void DrawMarkerEffect(Graphics g, int x, int y, int w, int h, int drawframe) {
			int keepFrameNum = 6;
			int keepFrame = 2;
			int sizeW = 2;
			int sizeH = 3;
			if (w > 30 && h > 30) {
				sizeW = 2;
				sizeH = 3;
				x = x + 4;
				y = y + 3;
				
				w  = w  - 8;
				h = h - 6;
				keepFrame = 3;
			}
			int frame = (drawframe / keepFrame) % keepFrameNum;
			int alpha;
			if (frame == 0) { alpha=255; }
			else if (frame == 1) { alpha=224; }
			else if (frame == 2) { alpha=192; }
			else if (frame == 3) { alpha=160; }
			else if (frame == 4) { alpha=128; }
			else { alpha=96; }
			int markX = x + sizeW;
			int markY = y - sizeH;
			int markW = w - sizeW * 2;
			int markH = h + sizeH * 2;
			g.SetRenderMode(Graphics.MODE_ALPHA, alpha, 255 - alpha);
			AppData.GetInstance ().DrawMarker (g, markX - 5, markY, markW + 10, markH);
			if (frame > 0) {
				AppData.GetInstance ().DrawMarker (g, markX - 5 - frame, markY - frame, markW + frame * 2 + 10, markH + frame * 2);
			}
			g.SetRenderMode(Graphics.MODE_NORMAL);
		}
		
		/// <summary>
		/// Appends the current scale as a percentage, for example 1.5 as 150, so EndTouchRegist can
		/// redraw at the scale in use when the entry was queued.
		/// </summary>
		void AddDelayPaintBuffer(Graphics g, int[] paint) {
			int[] paint2 = new int[paint.Length + 1];
			System.Array.Copy(paint, 0, paint2, 0, paint.Length);
			paint2[paint2.Length - 1] = (int) (g.GetScale () * 100);
			delayPaintBuffer_.Add(paint2);
		}
		
		/// <summary>
		/// Only in debug builds. Button positions are design units scaled by ratio / 100; for
		/// example ratio 150 gives baseX 327.
		/// </summary>
		public void AddTouchDebugCMD(Graphics g) {
			if (!kairo.common.cfg.Config.DEBUG) {
				return;
			}
			int baseX = (int) (218 * GetScaleRatio()) / 100;
			int bY = 0, bW=0, bH=0;
			// Mode 0 shows no button, only a touch area for ID_HIDE; modes 1 and 2 draw
			// translucent labelled buttons.
			if (GamePad.debugButtonMode_ == 0) {
				int baseY = (int) (120 * GetScaleRatio()) / 100;
				bW = (int) (20 * GetScaleRatio()) / 100;
				bH = (int) (12 * GetScaleRatio()) / 100;
				instance_._addTouch(g, ID_HIDE, baseX, baseY, bW, bH, 0, TouchOption.Create(TouchOption.MARGIN_12).Margin(10, 10, 10, 10));
			}
			else {
				int baseY = 0;
				g.SetRenderMode(Graphics.MODE_ALPHA, 0x80, 0x7f);
				// Mode 1 shows page 0 or page 1 of the tool buttons, with a reduced set when PTW
				// is set; mode 2 shows only the skip button.
				if (GamePad.debugButtonMode_ == 1) {
					if (GamePad.debugButtonPage_ == 0) {
						if (!kairo.common.cfg.Config.PTW) {
							bY = (int) (60 * GetScaleRatio()) / 100;
							bW = (int) (20 * GetScaleRatio()) / 100;
							bH = (int) (12 * GetScaleRatio()) / 100;
							AppData.FillRect2(g, baseX, bY, bW, bH, AppData.COLOR_BLACK, AppData.COLOR_WHITE);
							g.SetColor(AppData.COLOR_BLACK);
							g.PushFont((int) (6 * GetScaleRatio() / 100.0f));
							g.DrawString("debug", baseX + bW / 2, bY + bH / 2, Graphics.TCENTER|Graphics.VCENTER);
							g.PopFont();
							instance_._addTouch(g, ID_DEBUG, baseX, bY + baseY, bW, bH, 1, TouchOption.Create(TouchOption.MARGIN_12).Margin(10, 10, 10, 10));
							
							bY = (int) (80 * GetScaleRatio()) / 100;
							bW = (int) (20 * GetScaleRatio()) / 100;
							bH = (int) (12 * GetScaleRatio()) / 100;
							AppData.FillRect2(g, baseX, bY, bW, bH, AppData.COLOR_BLACK, AppData.COLOR_WHITE);
							g.SetColor(AppData.COLOR_BLACK);
							g.PushFont((int) (6 * GetScaleRatio() / 100.0f));
							g.DrawString("1/2", baseX + bW / 2, bY + bH / 2, Graphics.TCENTER|Graphics.VCENTER);
							g.PopFont();
							instance_._addTouch(g, ID_DEBUG_PAGE, baseX, bY + baseY, bW, bH, 0, TouchOption.Create(TouchOption.MARGIN_12).Margin(10, 10, 10, 10));
							
							bY = (int) (100 * GetScaleRatio()) / 100;
							bW = (int) (20 * GetScaleRatio()) / 100;
							bH = (int) (12 * GetScaleRatio()) / 100;
							AppData.FillRect2(g, baseX, bY, bW, bH, AppData.COLOR_BLACK, AppData.COLOR_WHITE);
							g.SetColor(AppData.COLOR_BLACK);
							g.PushFont((int) (6 * GetScaleRatio() / 100.0f));
							g.DrawString("hittest", baseX + bW / 2, bY + bH / 2, Graphics.TCENTER|Graphics.VCENTER);
							g.PopFont();
							instance_._addTouch(g, ID_HITTEST, baseX, bY + baseY, bW, bH, 0, TouchOption.Create(TouchOption.MARGIN_12).Margin(10, 10, 10, 10));
							
							bY = (int) (140 * GetScaleRatio()) / 100;
							bW = (int) (20 * GetScaleRatio()) / 100;
							bH = (int) (12 * GetScaleRatio()) / 100;
							AppData.FillRect2(g, baseX, bY, bW, bH, AppData.COLOR_BLACK, AppData.COLOR_WHITE);
							g.SetColor(AppData.COLOR_BLACK);
							g.PushFont((int) (6 * GetScaleRatio() / 100.0f));
							g.DrawString("slow", baseX + bW / 2, bY + bH / 2, Graphics.TCENTER|Graphics.VCENTER);
							g.PopFont();
							// Slow, dialog, save and skip carry key bits that OnTouchEvent presses
							// and releases while held.
							instance_._addTouch(g, ID_SLOW, baseX, bY + baseY, bW, bH, 1 << KEYID_7, TouchOption.Create(TouchOption.MARGIN_12).Margin(10, 10, 10, 10));
							
							bY = (int) (180 * GetScaleRatio()) / 100;
							bW = (int) (20 * GetScaleRatio()) / 100;
							bH = (int) (12 * GetScaleRatio()) / 100;
							AppData.FillRect2(g, baseX, bY, bW, bH, AppData.COLOR_BLACK, AppData.COLOR_WHITE);
							g.SetColor(AppData.COLOR_BLACK);
							g.PushFont((int) (6 * GetScaleRatio() / 100.0f));
							g.DrawString("dialog", baseX + bW / 2, bY + bH / 2, Graphics.TCENTER|Graphics.VCENTER);
							g.PopFont();
							instance_._addTouch(g, ID_DIALOG, baseX, bY + baseY, bW, bH, 1 << KEYID_6, TouchOption.Create(TouchOption.MARGIN_12).Margin(10, 10, 10, 10));
							
							bY = (int) (30 * GetScaleRatio()) / 100;
							bW = (int) (20 * GetScaleRatio()) / 100;
							bH = (int) (12 * GetScaleRatio()) / 100;
							AppData.FillRect2(g, baseX, bY, bW, bH, AppData.COLOR_BLACK, AppData.COLOR_WHITE);
							g.SetColor(AppData.COLOR_BLACK);
							g.PushFont((int) (6 * GetScaleRatio() / 100.0f));
							g.DrawString("save", baseX + bW / 2, bY + bH / 2, Graphics.TCENTER|Graphics.VCENTER);
							g.PopFont();
							instance_._addTouch(g, ID_SAVE, baseX, bY + baseY, bW, bH, 1 << KEYID_6, TouchOption.Create(TouchOption.MARGIN_12).Margin(10, 10, 10, 10));
						}
						else {
							bY = (int) (160 * GetScaleRatio()) / 100;
							bW = (int) (20 * GetScaleRatio()) / 100;
							bH = (int) (12 * GetScaleRatio()) / 100;
							AppData.FillRect2(g, baseX, bY, bW, bH, AppData.COLOR_BLACK, AppData.COLOR_WHITE);
							g.SetColor(AppData.COLOR_BLACK);
							g.PushFont((int) (6 * GetScaleRatio() / 100.0f));
							g.DrawString("capture", baseX + bW / 2, bY + bH / 2, Graphics.TCENTER|Graphics.VCENTER);
							g.PopFont();
							instance_._addTouch(g, ID_CAPTCHA, baseX, bY + baseY, bW, bH, 0, TouchOption.Create(TouchOption.MARGIN_12).Margin(10, 10, 10, 10));
						}
					}
					else {
						if (!kairo.common.cfg.Config.PTW) {
							bY = (int) (80 * GetScaleRatio()) / 100;
							bW = (int) (20 * GetScaleRatio()) / 100;
							bH = (int) (12 * GetScaleRatio()) / 100;
							AppData.FillRect2(g, baseX, bY, bW, bH, AppData.COLOR_BLACK, AppData.COLOR_WHITE);
							g.SetColor(AppData.COLOR_BLACK);
							g.PushFont((int) (6 * GetScaleRatio() / 100.0f));
							g.DrawString("2/2", baseX + bW / 2, bY + bH / 2, Graphics.TCENTER|Graphics.VCENTER);
							g.PopFont();
							instance_._addTouch(g, ID_DEBUG_PAGE, baseX, bY + baseY, bW, bH, 0, TouchOption.Create(TouchOption.MARGIN_12).Margin(10, 10, 10, 10));
							
							bY = (int) (120 * GetScaleRatio()) / 100;
							bW = (int) (20 * GetScaleRatio()) / 100;
							bH = (int) (12 * GetScaleRatio()) / 100;
							AppData.FillRect2(g, baseX, bY, bW, bH, AppData.COLOR_BLACK, AppData.COLOR_WHITE);
							g.SetColor(AppData.COLOR_BLACK);
							g.PushFont((int) (6 * GetScaleRatio() / 100.0f));
							g.DrawString("hide", baseX + bW / 2, bY + bH / 2, Graphics.TCENTER|Graphics.VCENTER);
							g.PopFont();
							instance_._addTouch(g, ID_HIDE, baseX, bY + baseY, bW, bH, 0, TouchOption.Create(TouchOption.MARGIN_12).Margin(10, 10, 10, 10));
							
							bY = (int) (160 * GetScaleRatio()) / 100;
							bW = (int) (20 * GetScaleRatio()) / 100;
							bH = (int) (12 * GetScaleRatio()) / 100;
							AppData.FillRect2(g, baseX, bY, bW, bH, AppData.COLOR_BLACK, AppData.COLOR_WHITE);
							g.SetColor(AppData.COLOR_BLACK);
							g.PushFont((int) (6 * GetScaleRatio() / 100.0f));
							g.DrawString("capture", baseX + bW / 2, bY + bH / 2, Graphics.TCENTER|Graphics.VCENTER);
							g.PopFont();
							instance_._addTouch(g, ID_CAPTCHA, baseX, bY + baseY, bW, bH, 0, TouchOption.Create(TouchOption.MARGIN_12).Margin(10, 10, 10, 10));
						}
					}
				}
				// The skip button appears in every nonzero mode, after which normal rendering is
				// restored.
				bY = (int) (200 * GetScaleRatio()) / 100;
				bW = (int) (20 * GetScaleRatio()) / 100;
				bH = (int) (12 * GetScaleRatio()) / 100;
				AppData.FillRect2(g, baseX, bY, bW, bH, AppData.COLOR_BLACK, AppData.COLOR_WHITE);
				g.SetColor(AppData.COLOR_BLACK);
				g.PushFont((int) (6 * GetScaleRatio() / 100.0f));
				g.DrawString("skip", baseX + bW / 2, bY + bH / 2, Graphics.TCENTER|Graphics.VCENTER);
				g.PopFont();
				instance_._addTouch(g, ID_SKIP, baseX, bY + baseY, bW, bH, 1 << KEYID_4, TouchOption.Create(TouchOption.MARGIN_12).Margin(10, 10, 10, 10));
				g.SetRenderMode(Graphics.MODE_NORMAL);
			}
		}
	}
}
