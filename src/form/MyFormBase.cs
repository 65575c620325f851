/*
 * Shared base for the game's screens: it caches the app, data, canvas, form manager, view and pad
 * singletons in Init and provides the helpers every screen uses to draw windows and buttons and to
 * format numbers and money. Drawing helpers register touch areas on the view while drawing, and
 * touch values pack a setting type in the upper 16 bits and an argument in the lower 16.
 * GetTouchValue and SetTouchValue map each type to the same save slot, so a type read by one is
 * the type written by the other. SetTouchValue applies settings at once, for example volume,
 * resolution, orientation and the currency display read later by YEN.
 */
using System;
using java.lang;
using kairo.common;
using kairo.common.cfg;
using kairo.unity.ui;
using kairo.unity.util;
using kairo.unity.form;
using kairo.unity.surface;
using main;
using surface;
using system;

namespace form {

	public class MyFormBase : FormBase {
		/// <summary>
		/// Form ids compared with GetId(); Init, Finish and PopAllSubForms treat the subform, stage
		/// and school ids differently from other forms.
		/// </summary>
		const int FORM_ID_BOOT = 0;
		const int FORM_ID_SUBFORM = 4;
		const int FORM_ID_DANTAISEN = 6;
		const int FORM_ID_STAGE = 7;
		const int FORM_ID_GAKKOU = 8;
		public const int WINDOW_TITLE_BAR_HEIGHT = 32;
		/// <summary>
		/// Size of the standard window; DrawWindow uses the prebuilt window frame and fixed inner
		/// margins only when both width and height match exactly.
		/// </summary>
		public const int WINDOW_WND_W = 240;
		public const int WINDOW_WND_H = 200;

		public const int BUTTON_SIZE_BIG = 0;
		public const int BUTTON_SIZE_SMALL = 1;
		public const int BUTTON_SIZE_BIG_WIDTH = 120;
		public const int BUTTON_OK_WIDTH = BUTTON_SIZE_BIG_WIDTH;

		/// <summary>
		/// Cached in Init, so every other member assumes Init has already run.
		/// </summary>
		internal IApplication app_;
		internal AppData apdat_;
		internal Canvas canvas_;
		internal FormManager formMan_;
		internal GameView view_;
		internal GamePad pad_;
		/// <summary>
		/// Frame counters advanced by Update and Draw; draw_ also drives the arrow wobble in
		/// DrawWindow.
		/// </summary>
		internal int update_;
		internal int draw_;
		/// <summary>
		/// Set only by the two Push overloads that take commands, so after Push(text) it still
		/// refers to the previous dialog.
		/// </summary>
		internal SubForm dialog_;
		/// <summary>
		/// Reset to -1 in Init and set by Pop(int) before popping.
		/// </summary>
		internal int result_;
		internal int arwFrame_;
		


		
		internal MyFormBase (int id) : base (id) {
		}
		

		/// <summary>
		/// Height subtracted by GetBoxHeaderY to place a header line above a window's inner box.
		/// </summary>
		internal static readonly int TITLE_HEIGHT = 16;

		/** DrawWindown()の引数に指定する定数 */
		internal static readonly int WNDFLAG_LEFT_ARW	= 1 << 0;
		/// <summary>
		/// Bits can be combined; DrawWindow adds both arrow bits on its own when pageMax is greater
		/// than 1.
		/// </summary>
		internal static readonly int WNDFLAG_RIGHT_ARW	= 1 << 1;
		internal static readonly int WNDFLAG_BOX	 = 1 << 2;
		internal static readonly int WNDFLAG_FILL_WINDOW = 1 << 3;
		internal static readonly int WNDFLAG_WINDOW6 = 1 << 4;
		internal static readonly int WNDFLAG_WINDOW7 = 1 << 5;
		internal static readonly int WNDFLAG_WINDOW8 = 1 << 6;
		
		/** DrawWindown()の戻り値からデータを探すためのインデックス定数 */
		internal static readonly int WNDRET_TOP 	= 0x00;
		internal static readonly int WNDRET_RIGHT	 = 0x01;
		internal static readonly int WNDRET_BOTTOM	 = 0x02;
		internal static readonly int WNDRET_LEFT 	 = 0x03;
		internal static readonly int WNDRET_WIDTH	 = 0x04;
		internal static readonly int WNDRET_HEIGHT	 = 0x05;
		internal static readonly int WNDRET_BOX_TOP	 = 0x06;
		internal static readonly int WNDRET_BOX_RIGHT= 0x07;
		internal static readonly int WNDRET_BOX_BOTTOM= 0x08;
		internal static readonly int WNDRET_BOX_LEFT = 0x09;
		internal static readonly int WNDRET_BOX_WIDTH= 0x0a;
		internal static readonly int WNDRET_BOX_HEIGHT= 0x0b;
		/// <summary>
		/// Count of result slots, used as the length of the array DrawWindow returns.
		/// </summary>
		internal static readonly int WNDRET_BOX_END = 0x0c;
		



		public override bool Init() {
			// Every later helper reads these cached references, so a subclass overriding Init must
			// call this first.
			app_ = IApplication.GetCurrentApp ();
			apdat_ = AppData.GetInstance ();
			canvas_ = Canvas.GetInstance ();
			
			formMan_ = FormManager.GetInstance();
			
			view_ = SurfaceManager.view_;
			pad_  = SurfaceManager.gpad_;
			// -1 means no result has been set by Pop(int) yet.
			result_  = -1;
			
			// formの切り替えをまたいで指を押しっぱなしになる不具合の対応
			this.canvas_.DecideKeyState();

			TouchEffectManager touchEffectManager = TouchEffectManager.GetInstance ();
			// The flag is false only for the subform and stage ids; Finish uses a different rule,
			// false only for the subform id.
			touchEffectManager.RemoveSurface (view_, (GetId () != FORM_ID_SUBFORM) && (GetId () != FORM_ID_STAGE)); 



			
			return true;
		}

		public override bool Update() {
			// The modulo wraps the counter back to 0 when it reaches int.MaxValue, so the
			// increment never overflows: int.MaxValue-1 plus 1 gives int.MaxValue, and modulo
			// gives 0.
			update_ = (update_+1) % int.MaxValue;
			



			return true;
		}

		public override void Draw(Graphics g) {
			draw_ = (draw_+1) % int.MaxValue;
			

			
		}
		
		public override bool Resume() {


			return true;
		}

		public override bool Finish() {

			TouchEffectManager touchEffectManager = TouchEffectManager.GetInstance ();
			touchEffectManager.RemoveSurface (view_, !(GetId () == FORM_ID_SUBFORM) ); 

			
			return true;
		}

		
		/// <summary>
		/// Formats the absolute value and puts the sign back at the end; with cs it walks the
		/// digits right to left and inserts a comma before every completed group of three. Example:
		/// -1234567 gives digits 1234567, then 1,234,567, then -1,234,567; 0 gives "0".
		/// </summary>
		public static string Unit(long value, bool cs) {
			bool minus = value < 0L;
			string v = System.String.Empty + JMath.Abs(value);
			if(cs) {
				var tmp = v;
				v = System.String.Empty;
				int keta = 0;
				for(int i=StringEx.Length(tmp)-1; i>=0 ; i--){
					// keta counts the digits already copied, so a comma goes in at 3, 6, 9 and so
					// on but never before the first digit.
					if(keta > 0 && keta % 3 == 0) {
						v = 		","		+ v;
					}
					v = 						 StringEx.CharAt(tmp, i) + v;
					keta++;
				}
			}
			if(minus) {
				v = "-"+v;
			}
			return v;
		}

		/// <summary> 数値を3桁区切り </summary>
		internal static string Comma(long value) {
			// Unit with grouping always on, for example 1000 gives "1,000".
			return Unit(value, true);
		}

		/** 文字列をJp/Enフォントで出力時、文字幅を指定値ピッタリにするためのフォーマット取得 */
		internal string Format(string str, int len) {
			// Thin wrappers; all padding and width rules live in StringUtil.FormatString, and the
			// numeric overloads only turn the number into a string first.
			return StringUtil.FormatString(str, len);
		}
		
		internal string Format(string str, int len, char padding) {
			return StringUtil.FormatString(str, len, padding);
		}
		
		/** 数値をJp/Enフォントで出力時、文字幅を指定値ピッタリにするためのフォーマット取得 */
		internal string Format(int v, int len) {
			return StringUtil.FormatString(JString.ValueOf(v), len);
		}
		internal string Format(int v, int len, char padding) {
			return StringUtil.FormatString(JString.ValueOf(v), len, padding);
		}
		
		/** 数値をJp/Enフォントで出力時、文字幅を指定値ピッタリにするためのフォーマット取得 */
		internal string Format(long v, int len) {
			return StringUtil.FormatString(JString.ValueOf(v), len);
		}
		internal string Format(long v, int len, char padding) {
			return StringUtil.FormatString(JString.ValueOf(v), len, padding);
		}
		
		public static string Replace(string text, string arg) {
			return StringUtil.Replace(text, arg);
		}

		public string Replace(string text, string oldStr, string newStr) {
			return StringUtil.Replace(text, oldStr, newStr);
		}
		
		/// <summary>
		/// True only while this form is on top of the form stack and the application has focus.
		/// </summary>
		internal bool Active(){
			FormManager fm = FormManager.GetInstance();
			return (this == fm.GetTopForm()) && app_.Focus();
		}
		internal bool Push(string text) {
			// The dialog is pushed without being stored in dialog_.
			return base.Push(SubForm.MakeDialog(text));
		}
		internal bool Push(string text, string cmds) {
			dialog_ = SubForm.MakeDialog(text, cmds);
			return base.Push(dialog_);
		}
		internal bool Push(string text, string cmds, int defaultSelect) {
			dialog_ = SubForm.MakeDialog(text, cmds, defaultSelect);
			return base.Push(dialog_);
		}
		internal bool Pop(int result) {
			// The result is stored before popping so the value is already in place when the pop
			// takes effect.
			result_ = result;
			return Pop();
		}
		internal bool Check(int flag, int bit){
			// Bit test, for example Check(5, 4) is true and Check(5, 2) is false.
			return (flag & bit) != 0;
		}

		internal static bool Jp() {
			return Language.Japanese();
		}

		internal static bool En() {
			return Language.English();
		}

		// TouchEventを生成して取得出来るそれぞれの値をここで指定する
		public override int GetTouchValue (int type, int index)
		{
			// Only the upper 16 bits select the setting; the lower 16 bits carry the argument
			// packed by Tv and are ignored here.
			type = type & unchecked((int)0xFFFF0000);
			switch (type) {
			case 0x00010000:
				return 0;//FormId
			case 0x00060000:
				return (int) apdat_.save_.ints[7];
			case 0x00070000:
				return (int) apdat_.save_.ints[8];
			case 0x00080000:
				return (int) apdat_.sysSave_.ints[3];
			case 0x00090000:
				return (int) apdat_.sysSave_.ints[4];
			case 0x000A0000:
				return (int) apdat_.sysSave_.ints[10];
			case 0x000B0000:
				return (int) apdat_.sysSave_.ints[9];
			default:
				// With Config.PRINT an unknown type throws; otherwise it falls through and returns
				// 0.
				if(Config.PRINT) throw new ArgumentException("getTouchValue() : not found value type ("+type+")");
				break;
			}
			return 0;
		}

		// TouchEventで取得出来た情報が入ってくるので、どの型のときにこの値を利用するか切り分け
		public override void SetTouchValue (int type, int value)
		{
			// Types match GetTouchValue, so a slot read there is written here; the mask again
			// drops the argument half of the value.
			SoundPlayer soundPlayer = SoundPlayer.GetInstance ();
			
			type = type & unchecked((int)0xFFFF0000);
			switch (type) {
			case 0x00010000:
				// The value is a bit index, for example value 3 sends key mask 8.
				canvas_.KeyClick(1 << value);
				break;
			case 0x00060000: {
				apdat_.save_.ints[7] = value;
				// The resolution is changed before the offscreens are reset, so the reset buffers
				// take the new resolution.
				AppData.GetInstance().ChangeResolution();

		if( apdat_.frmGame_!=null && value==0)
		{
			// Value 0 selects RGBA32 and any other value RGB565, applied only when the game form
			// exists.
			apdat_.frmGame_.SetRenderTextureFormat(Image.Format.RGBA32);
		}else if(apdat_.frmGame_!=null){
			apdat_.frmGame_.SetRenderTextureFormat(Image.Format.RGB565);
		}
				// Each form that exists gets its offscreen rebuilt; forms that are null are
				// skipped.
				if(apdat_.frmGame_!=null)apdat_.frmGame_.ResetOffscreen();
				if(apdat_.frmStage_!=null)apdat_.frmStage_.ResetOffscreen();
				if(apdat_.frmDantaisen_!=null)apdat_.frmDantaisen_.ResetOffscreen();
				
				formMan_.DrawAllForms();
				break;
			}
			case 0x00070000:
				apdat_.save_.ints[8] = value;
				break;
			case 0x00080000:
				// The early break also skips the sound calls when the value is unchanged.
				if( apdat_.sysSave_.ints[3] == value ) {
					//設定が前回と同じ場合はリターン
					break;
				}
				apdat_.sysSave_.ints[3] = value;
				// The volume is the setting times 51, for example setting 5 gives 255 and setting
				// 0 gives 0 with mute on.
				soundPlayer.SetVolume(0, (int)apdat_.sysSave_.ints[3] * 51);
				soundPlayer.SetMute(0, (apdat_.sysSave_.ints[3] == 0));
				soundPlayer.ReflectVolumeAndMute();
				break;
			case 0x00090000:
				if( apdat_.sysSave_.ints[4] == value ) {
					//設定が前回と同じ場合はリターン
					break;
				}
				apdat_.sysSave_.ints[4] = value;
				// Same rule as channel 0, then a sample sound plays, but only when the setting
				// actually changed.
				soundPlayer.SetVolume(1, (int)apdat_.sysSave_.ints[4] * 51);
				soundPlayer.SetMute(1, (apdat_.sysSave_.ints[4] == 0));
				soundPlayer.ReflectVolumeAndMute();
				soundPlayer.Play(apdat_.resSound_.sound[21]);
				break;
			case 0x000A0000:{
				// This slot is the one YEN reads to choose the dollar format when it equals 1.
				apdat_.sysSave_.ints[10] = value;
				// 表示の書き換えだけ
				formMan_.DrawAllForms();
				break;
			}
			case 0x000B0000:{
				apdat_.sysSave_.ints[9] = value;
				
				if( value == -1 ) {
					// 設定が「Auto」なら自動で回って欲しいので、-1を
					app_.SetOrientation(-1);
				} else {
					// For any value other than -1 the current orientation is set again, which
					// fixes the screen at its present rotation.
					app_.SetOrientation(app_.GetOrientation());
				}

				if(apdat_.frmStage_!=null)apdat_.frmStage_.ResetOffscreen();
				
				formMan_.DrawAllForms();

				// Checked for null because the canvas may not have a surface manager yet.
				if(canvas_.GetSurfaceManager() != null){
					canvas_.GetSurfaceManager().CheckScreenRotation(true);
				}
				
				break;
			}
			default:
				if(Config.PRINT) throw new ArgumentException("setTouchValue() : not found value type ("+type+")");
				break;
			}
		}
		
		
		/// <summary>
		/// Default handler accepts every event; subclasses override it.
		/// </summary>
		public virtual bool OnTouchEvent(TouchEvent e) {
			return true;
		}

		/** TouchEventを生成するためのタイプ+引数結合のヘルパ */
		public int Tv(int type, int value) {
			// Packs a 16-bit argument into the low half; the cast to short keeps negative values,
			// for example Tv(0x00080000, 3) gives 0x00080003 and Tv(t, -1) gives t with 0xFFFF in
			// the low half.
			return type | ((int)(short)value & 0x0000ffff);
		}
		
		// -------------------------------
		// 描画系ユーティリティ
		// -------------------------------
		internal int[] DrawWindow(Graphics g, int width, int height, string title, int sideSpace, int topSpace, int bottomSpace, int flag) {
			// -1 is passed as barArwSpace and pageMax -1 disables paging; the final overload does
			// the drawing.
			return DrawWindow(g, width, height, title, sideSpace, topSpace, bottomSpace, -1, flag, 0, -1);
		}
		
		internal int[] DrawWindow(Graphics g, int width, int height, string title, int sideSpace, int topSpace, int bottomSpace, int flag, int page, int pageMax) {
			return DrawWindow(g, width, height, title, sideSpace, topSpace, bottomSpace, -1, flag, page, pageMax);
		}

		
		/** 横240縦200の標準ウィンドウを描画する */
		public int[] DrawWindow(Graphics g, string title = null, int flag = 0) {
			// Centered standard 240x200 window, optionally with a title.
			return DrawWindow(g, WINDOW_WND_W, WINDOW_WND_H, title, flag);
		}
		
		public int[] DrawWindow(Graphics g, int width, int height) {
			return DrawWindow(g, width, height, (string)null, 0);
		}
		
		public int[] DrawWindow(Graphics g, int width, int height, int flag) {
			return DrawWindow(g, width, height, (string)null, flag);
		}
		
		public int[] DrawWindow(Graphics g, int width, int height, string title, int flag) {
			return DrawWindow(g, width, height, title, 0, 0, 0, 0, flag, 0, -1);
		}
		
		public int[] DrawWindow(Graphics g, int width, int height, string title, int flag, int page, int pageMax) {
			return DrawWindow(g, width, height, title, 0, 0, 0, 0, flag, page, pageMax);
		}
		
		public int[] DrawWindow(Graphics g, int x, int y, int width, int height, int flag) {
			return DrawWindow(g, x, y, width, height, (string)null, 0, 0, 0, 0, flag, 0, -1);
		}

		
		public int[] DrawWindow(Graphics g, int x, int y, int width, int height, string title, int flag) {
			return DrawWindow(g, x, y, width, height, title, 0, 0, 0, 0, flag, 0, -1);
		}
		
		public int[] DrawFillWindow(Graphics g, int x, int y, int width, int height, string title = null, int flag = 0) {
			// Adds the fill flag, which picks frame 4 for the standard size and turns off the
			// fixed inner margins.
			return DrawWindow(g, x, y, width, height, title, BitUtil.On(flag, WNDFLAG_FILL_WINDOW));
		}
		
		/** 横240縦200の標準ウィンドウを描画する */		
		public int[] DrawFillWindow(Graphics g, string title = null, int flag = 0, int page = 0, int pageMax = 0) {
			return DrawWindow(g, WINDOW_WND_W, WINDOW_WND_H, title, BitUtil.On(flag, WNDFLAG_FILL_WINDOW), page, pageMax);
		}
		
		public int[] DrawFillWindow(Graphics g, int width, int height, string title = null, int flag = 0) {
			return DrawWindow(g, width, height, title, BitUtil.On(flag, WNDFLAG_FILL_WINDOW));
		}
		
		public int[] DrawFillWindow(Graphics g, int x, int y, int width, int height, string title, int sideSpace, int topSpace, int bottomSpace, int flag = 0) {
			return DrawWindow(g, x, y, width, height, title, sideSpace, topSpace, bottomSpace, -1, BitUtil.On(flag, WNDFLAG_FILL_WINDOW), 0, -1);
		}
		
		/** 横240縦200の標準ウィンドウを描画する */		
		public int[] DrawWindow7(Graphics g, string title = null, int flag = 0) {
			// Forces the window7 flag so the standard size uses frame 7; other sizes fall back to
			// the plain filled rectangle.
			return DrawWindow(g, WINDOW_WND_W, WINDOW_WND_H, title, BitUtil.On(flag, WNDFLAG_WINDOW7));
		}
		
		public int[] DrawWindow7(Graphics g, int x, int y, int width, int height, string title = null, int flag = 0) {
			return DrawWindow(g, x, y, width, height, title, BitUtil.On(flag, WNDFLAG_WINDOW7));
		}

		/** 横240縦200の標準ウィンドウを描画する */		
		public int[] DrawWindow8(Graphics g, string title = null, int flag = 0) {
			return DrawWindow(g, WINDOW_WND_W, WINDOW_WND_H, title, BitUtil.On(flag, WNDFLAG_WINDOW8));
		}
		
		public int[] DrawWindow8(Graphics g, int x, int y, int width, int height, string title = null, int flag = 0) {
			return DrawWindow(g, x, y, width, height, title, BitUtil.On(flag, WNDFLAG_WINDOW8));
		}
		
		/** 横240縦200の標準ウィンドウを描画する */		
		public int[] DrawWindow6(Graphics g, string title = null, int flag = 0, int page = 0, int pageMax = 0) {
			return DrawWindow(g, WINDOW_WND_W, WINDOW_WND_H, title, BitUtil.On(flag, WNDFLAG_WINDOW6), page, pageMax);
		}
		
		public int[] DrawWindow6(Graphics g, int x, int y, int width, int height, string title = null, int flag = 0) {
			return DrawWindow(g, x, y, width, height, title, BitUtil.On(flag, WNDFLAG_WINDOW6));
		}
		
		/** 横240縦200の標準ウィンドウを描画する */
		public int[] DrawDialog(Graphics g, string title = null, int flag = 0) {
			return DrawWindow(g, WINDOW_WND_W, WINDOW_WND_H, title, flag);
		}
		
		/// <summary>
		/// Centers the window in the game area minus 46 pixels and the current origin Y, then draws
		/// it at that spot. Example: width 320, height 480, origin Y 0 gives viewH 434; a 240x200
		/// window gets x 40 and y 117, or y 133 with a title, since the title bar height 32 is
		/// taken from the free space and added back at the top.
		/// </summary>
		public int[] DrawWindow(Graphics g, int width, int height, string title, int sideSpace, int topSpace, int bottomSpace, int barArwSpace, int flag) {	
			int viewW = view_.GetGameWidth() ;
			int viewH = view_.GetGameHeight() - 46 - g.GetOriginY() ;			

			int x = (viewW - width)  / 2;
			int y = (viewH - height) / 2;
			if( title != null ) {
				y = (viewH - height - WINDOW_TITLE_BAR_HEIGHT) / 2 + WINDOW_TITLE_BAR_HEIGHT;
			}
			
			return DrawWindow(g, x, y, width, height, title, sideSpace, topSpace, bottomSpace, barArwSpace, flag, 0, -1);
		}
		
		/// <summary>
		/// Reused by every DrawWindow call and returned directly, so a caller's result is
		/// overwritten by the next window drawn.
		/// </summary>
		private int[] drawWindow_tmp = null;
		
		/// <summary>
		/// Same centering as the overload without paging, but it passes page and pageMax through.
		/// </summary>
		public int[] DrawWindow(Graphics g, int width, int height, string title, int sideSpace, int topSpace, int bottomSpace, int barArwSpace, int flag, int page, int pageMax) {	
			int viewW = view_.GetGameWidth() ;
			int viewH = view_.GetGameHeight() - 46 - g.GetOriginY() ;			
			
			int x = (viewW - width)  / 2;
			int y = (viewH - height) / 2;
			if( title != null ) {
				y = (viewH - height - WINDOW_TITLE_BAR_HEIGHT) / 2 + WINDOW_TITLE_BAR_HEIGHT;
			}
			
			return DrawWindow(g, x, y, width, height, title, sideSpace, topSpace, bottomSpace, barArwSpace, flag, page, pageMax);
		}
		
		/// <summary>
		/// Fills the shared result array, draws the frame, computes the inner box and then draws
		/// the title and paging arrows with the origin moved to the top bar. Indexes into the
		/// result are the WNDRET constants.
		/// </summary>
		public int[] DrawWindow(Graphics g, int x, int y, int width, int height, string title, int sideSpace, int topSpace, int bottomSpace, int barArwSpace, int flag, int page, int pageMax) {	
			if(drawWindow_tmp == null) drawWindow_tmp = new int[WNDRET_BOX_END];
			
			if(pageMax > 1) {
				// Adds a 1-based page counter, for example page 1 of 3 appends " 2/3"; a null
				// title becomes just the counter and is then drawn.
				title += " "+(page+1)+"/"+pageMax;
				if(!Jp()) barArwSpace += 10;
			}
			// ページが2以上なら
			if(pageMax > 1) {
				// 左右矢印出力
				flag |= WNDFLAG_LEFT_ARW | WNDFLAG_RIGHT_ARW;
			}
			
			drawWindow_tmp[0+WNDRET_LEFT]	 = x;
			drawWindow_tmp[0+WNDRET_RIGHT]	 = x + width;
			drawWindow_tmp[0+WNDRET_TOP]	 = y;
			drawWindow_tmp[0+WNDRET_BOTTOM]	 = y + height;
			// Width and height include both edges, so a 240-wide window reports 241.
			drawWindow_tmp[0+WNDRET_WIDTH]	 = drawWindow_tmp[0+WNDRET_RIGHT]  - drawWindow_tmp[0+WNDRET_LEFT] + 1;
			drawWindow_tmp[0+WNDRET_HEIGHT]	 = drawWindow_tmp[0+WNDRET_BOTTOM] - drawWindow_tmp[0+WNDRET_TOP]  + 1;


			if(width == WINDOW_WND_W && height == WINDOW_WND_H) {
				// Window6 takes priority over window7, window8 and fill, and the plain frame 0 is
				// used when none of them is set.
				if(BitUtil.Check(flag, WNDFLAG_WINDOW6)) {
						apdat_.resInterface_.seb[46].DrawFrame(g, x, y, apdat_.resInterface_.img, 6, -1);
				} else if(BitUtil.Check(flag, WNDFLAG_WINDOW7)) {
						apdat_.resInterface_.seb[46].DrawFrame(g, x, y, apdat_.resInterface_.img, 7, -1);
				} else if(BitUtil.Check(flag, WNDFLAG_WINDOW8)) {
						apdat_.resInterface_.seb[46].DrawFrame(g, x, y, apdat_.resInterface_.img, 8, -1);
				} else if(BitUtil.Check(flag, WNDFLAG_FILL_WINDOW)) {
						apdat_.resInterface_.seb[46].DrawFrame(g, x, y, apdat_.resInterface_.img, 4, -1);
				} else {
						apdat_.resInterface_.seb[46].DrawFrame(g, x, y, apdat_.resInterface_.img, 0, -1);
				}
			} else {
				// Any size other than 240x200 is drawn as a rectangle in three colors instead of
				// the prebuilt frame.
				int[] box = AppData.FillRect3(g, 
						x, y, width, height,
						Graphics.GetColorOfRGB(102,164,193),	// 薄い青
						Graphics.GetColorOfRGB(255,255,255),	// 白
						Graphics.GetColorOfRGB(34,31,100));		// 濃い紺
			}
			
			// ウィンドウ内部の矩形を計算
			if(width == WINDOW_WND_W && height == WINDOW_WND_H && height == WINDOW_WND_H && !BitUtil.Check(flag, WNDFLAG_FILL_WINDOW)) {
				// Fixed margins for the standard frame. Example: at x 40 and y 133 the box runs
				// 53..267 across and 147..291 down, so it is 215 by 145; the side, top and bottom
				// space arguments are ignored here.
				drawWindow_tmp[0+WNDRET_BOX_LEFT] = drawWindow_tmp[0+WNDRET_LEFT] + 13;
				drawWindow_tmp[0+WNDRET_BOX_RIGHT] = drawWindow_tmp[0+WNDRET_RIGHT] - 13;
				drawWindow_tmp[0+WNDRET_BOX_TOP] = drawWindow_tmp[0+WNDRET_TOP] + 14;
				drawWindow_tmp[0+WNDRET_BOX_BOTTOM] = drawWindow_tmp[0+WNDRET_BOTTOM] - 42;
				drawWindow_tmp[0+WNDRET_BOX_WIDTH] = drawWindow_tmp[0+WNDRET_BOX_RIGHT] - drawWindow_tmp[0+WNDRET_BOX_LEFT] + 1;
				drawWindow_tmp[0+WNDRET_BOX_HEIGHT] = drawWindow_tmp[0+WNDRET_BOX_BOTTOM] - drawWindow_tmp[0+WNDRET_BOX_TOP] + 1;
			} else {
				// For other sizes and for the fill flag, the caller's spacing sets the inner box
				// and only here can WNDFLAG_BOX add a white background.
				drawWindow_tmp[0+WNDRET_BOX_LEFT] = drawWindow_tmp[0+WNDRET_LEFT] + sideSpace;
				drawWindow_tmp[0+WNDRET_BOX_RIGHT] = drawWindow_tmp[0+WNDRET_RIGHT] - sideSpace;
				drawWindow_tmp[0+WNDRET_BOX_TOP] = drawWindow_tmp[0+WNDRET_TOP] + topSpace;
				drawWindow_tmp[0+WNDRET_BOX_BOTTOM] = drawWindow_tmp[0+WNDRET_BOTTOM] - bottomSpace;
				drawWindow_tmp[0+WNDRET_BOX_WIDTH] = drawWindow_tmp[0+WNDRET_BOX_RIGHT] - drawWindow_tmp[0+WNDRET_BOX_LEFT] + 1;
				drawWindow_tmp[0+WNDRET_BOX_HEIGHT] = drawWindow_tmp[0+WNDRET_BOX_BOTTOM] - drawWindow_tmp[0+WNDRET_BOX_TOP] + 1;
				
				if(BitUtil.Check(flag, WNDFLAG_BOX)) {
					// 白背景
					apdat_.DrawBox(g, drawWindow_tmp[0+WNDRET_BOX_LEFT], drawWindow_tmp[0+WNDRET_BOX_TOP], drawWindow_tmp[0+WNDRET_BOX_RIGHT], drawWindow_tmp[0+WNDRET_BOX_BOTTOM], 0, Graphics.GetColorOfRGB(255,255,255));
				}
			}
			
			// The origin is moved to the top bar height for the title and arrows and is restored
			// in finally even if drawing throws.
			int ox = g.GetOriginX(), oy = g.GetOriginY();

			try {
				int topBarSize = apdat_.GetTopBarHeight();
				g.SetOrigin( ox, topBarSize );

				if( (title != null) && (StringEx.Length(title) > 0) ) {
					DrawFullScreenTitle(g, title);
				}
			
				// Arrows and their touch areas appear only on the top form, so a window behind a
				// dialog gets none.
				if( apdat_.IsTopForm(this) ) {
					this.arwFrame_ = (arwFrame_ + 1) % int.MaxValue;
					
					// draw_ % 20 / 5 runs 0..3, so the left arrow moves between x 60 and 57 and
					// the right arrow mirrors it from the right edge.
					int arwLeftX = 60 - draw_ % 20/5;
					int arwRightX = view_.GetGameWidth() - 60 + draw_ % 20/5;
									
					if(BitUtil.Check(flag, WNDFLAG_LEFT_ARW)) {
						// Both arrows use touch id 1, with values 16 for the left arrow and 18 for
						// the right arrow and wide touch margins.
						surface.GameView.AddTouch(g, 1, arwLeftX, 9, apdat_.resCom_.seb[42], 3, 16, TouchOption.Create().Margin(20,20,40,40));
					}
					if(BitUtil.Check(flag, WNDFLAG_RIGHT_ARW)) {
						surface.GameView.AddTouch(g, 1, arwRightX, 9, apdat_.resCom_.seb[42], 1, 18, TouchOption.Create().Margin(20,20,40,40));
					}
				}
			} finally {
				g.SetOrigin( ox, oy );
			}
			
			return drawWindow_tmp;
		}
		
		
		public static int GetBoxHeaderY(int boxTop) {
			// Example: a box top of 147 gives a header line at 131.
			return boxTop - TITLE_HEIGHT;
		}
		
		public static int GetBoxFooterY(int boxBottom) {
			return boxBottom + 4;
		}

		public static string LT(string text) {
			// The translated text goes through the single-argument Replace for the arg; the long
			// overload turns the number into a string first.
			return Language.TranslateText(text, true);
		}
		
		public static string LT(string text, string arg) {
			return Replace(Language.TranslateText(text, true), arg);
		}

		public static string LT(string text, long arg) {
			return Replace(Language.TranslateText(text, true), System.String.Empty + arg);
		}
		
		public TextFormat LF(string format) {
			return TextFormat.Create(format);
		}
		
		/// <summary>
		/// Returns null in Japanese. Otherwise it returns the given format if the text fits in
		/// width, and if not it steps the font id down until the text fits, keeping the weight from
		/// the given format.
		/// </summary>
		public TextFormat LF(string format, Graphics g, string text, int width) {
			if(Language.Japanese()) {
				return null;
			}
			
			// ウィンドウ幅を出力文字が超えるようであれば、
			// 同幅に収まるよう自動でフォント、ウェイトを計算する
			Font font = g.GetFont();
			// Starts from the current font height; if the given format names a font, the search
			// starts one below it instead.
			int fontId = font.GetHeight();
			string wait = System.String.Empty;
			
			if(format != null) {
				TextFormat tf = LF(format);
				if(font.StringWidth(tf, text) <= width) {
					return tf;
				} else if(tf.GetFont() != -1) {
					fontId = tf.GetFont()-1;
				}
				
				// ウェイトを引いておく
				int idx = format.IndexOf(',');
				if(idx != -1) {
					idx++;
					int idx2 = format.IndexOf(',', idx);
					if(idx2 == -1) idx2 = StringEx.Length(format);
					if(idx < idx2) {
						wait = StringEx.SubstringJ(format, idx, idx2);
					}
				}
			}
			
			TextFormat ret = null;
			// Each try builds "font,weight,+n" with n = (13-font)/2, for example font 9 gives
			// "9,2,+2". If nothing fits, the font 2 format is returned, and if the start id is 1
			// or less the loop never runs and null is returned.
			for(; fontId>1; fontId--) {
				ret = LF(fontId+","+wait+",+"+(12-fontId+1)/2);
				if(font.StringWidth(ret, text) <= width) {
					break;
				}
			}
			return ret;
		}
		
		/** 数値の1000の位にコンマをつけ、指定文字をつける */
		public static string YEN(string text, long value) {
			// Every YEN overload lands in YEN(text, value, comma); the ones without text use "元".
			return YEN(text, value, true);
		}
		
		public static string YEN(long value, string text) {
			return YEN(text, value, true);
		}
		
		public static string YEN(long value) {
			return YEN("元", value, true);
		}
		
		public static string YEN(long value, bool comma) {
			return YEN("元", value, comma);
		}
		
		public static string YEN(long value, string text, bool comma) {
			return YEN(text, value, comma);
		}
		
		
		public static string YEN(string text, long value, bool comma) {
			// Reads the slot written by SetTouchValue type 0x000A0000; a value of 1 selects the
			// dollar format.
			bool enGlobal = (((AppData.GetInstance()).sysSave_.ints[10]) == 1);

			if( text.Equals("万元") || text.Equals("万") ) {
				if( enGlobal ) {
					// Dollar format shows value/10 with one decimal, for example 1234 gives
					// "$123.4k".
					return "$"+(comma? Comma(value/(10)) : System.String.Empty+(value/(10)))+"."+(value%10)+"k";
				} else if(!Jp()) {
					// Other non-Japanese languages multiply by 10, for example 1234 gives
					// "¥12,340k"; in Japanese the ten-thousand units fall through to number plus
					// text.
					return "¥"+(comma? Comma(value*(10)) : System.String.Empty+(value*(10)))+"k";
				}
			} else if(text.Equals("元")) {
				// "元" and a backslash give the number with a full-width or ASCII G suffix in every
				// language.
				return (comma? Comma(value) : System.String.Empty+value) + "Ｇ";
			} else if(text.Equals("\\")) {
				return (comma? Comma(value) : System.String.Empty+value) + "G";
			}
			if( enGlobal ) {
				return (comma? Comma(value) : System.String.Empty+value) + text;
			}
			return (comma? Comma(value) : System.String.Empty+value) + text;
		}
		
		
		public static string UNI(string text, long value) {
			return UNI(text, value, true);
		}
		
		/// <summary>
		/// In Japanese the number keeps its unit text; otherwise a unit containing "万" becomes
		/// value*10 plus "k", for example 12 gives "120k", and any other unit is dropped.
		/// </summary>
		public static string UNI(string text, long value, bool comma) {
			if(Jp()) {
				return System.String.Empty+(comma? Comma(value) : System.String.Empty+value) + text;
			} else {
				if(text.Contains("万")) {
					return	(comma? Comma(value*(10)) : System.String.Empty+(value*(10)))+"k";
				} else {
					return System.String.Empty+(comma? Comma(value) : System.String.Empty+value);
				}
			}
		}
		// 標準ボタンを追加する
		public int[] AddCommandButton(Graphics g, int x, int y, string cmd, int size_type, int touchValue) {
		
			// No touch options and enabled.
			return AddCommandButton(g, x, y, cmd, size_type, touchValue, null, true);
		}
		
		public int[] AddCommandButton(Graphics g, int x, int y, string cmd, int size_type, int touchValue, TouchOption opt, bool enable) {
			
			// Big buttons use layout 62, or 67 when disabled; small buttons use layout 61 and are
			// dimmed through the render mode instead.
			int buttonLayoutId = 62;
			int tpId = 2;
			
			if(size_type == BUTTON_SIZE_SMALL) {
				buttonLayoutId = 61; // NA小さいボタン（英語幅に対応するために左に伸ばしている）
				tpId = 2;
				if(!enable) {
					g.SetRenderMode(0, 128, 127);
				}
			} else {
				if(!enable) {
					buttonLayoutId = 67;// NA無効大きいボタン
				}
			}
			apdat_.resInterface_.seb[buttonLayoutId].DrawFrame(g, x, y, apdat_.resInterface_.img, 0, -1);
			
			// Entries 4 and 5 of the sprite place the label at half of each, 2 pixels lower, and
			// are returned in the last two slots.
			var frame = apdat_.resInterface_.seb[buttonLayoutId].GetSprite(0,1);
			if(cmd != null) {
				AppData.DrawStringBold(g, cmd, x+frame[4]/2, y+frame[5]/2 + 2, Graphics.GetColorOfRGB(132, 50, 0), Graphics.GetColorOfRGB(255,255,255), 34, 10);
			}
			

			// The touch area comes from the frame's bounding rect offset by x and y, and it is
			// added only when enabled.
			var rect = apdat_.resInterface_.seb[buttonLayoutId].GetBoundingRect(0);
			int touchX = x + rect[0];
			int touchY = y + rect[1];
			int width = rect[2];
			int height = rect[3];
			if(enable) {
				GameView.AddTouch(g, tpId, touchX, touchY, width, height, touchValue, opt);
			}

			if(size_type == BUTTON_SIZE_SMALL && !enable) {
				// The render mode is set back to the one the method restores after each temporary
				// change, so later drawing is not dimmed.
				g.SetRenderMode(0, 255, 0);
			}

			// While the view reports the first touch for this id and value, the frame is drawn a
			// second time in render mode 1.
			if(view_.CheckFirstTouch(tpId, touchValue)) {
				g.SetRenderMode(1, 192, 192);
					apdat_.resInterface_.seb[buttonLayoutId].DrawFrame(g, x, y, apdat_.resInterface_.img, 0, -1);
				g.SetRenderMode(0, 255, 0);
			}
			// Slots 0-3 are the touch rect, 4-5 the draw position and 6-7 the sprite entries 4 and
			// 5.
			int[] ret = new int[]{touchX, touchY, width, height, x, y, frame[4], frame[5]};
			return ret;
		}
		// スキルボタンを追加する
		public int[] AddCommandButtonSkill(Graphics g, int x, int y, string cmd, int touchValue, TouchOption opt, bool enable) {
		
			// Same steps as AddCommandButton but with layout 63 and no small or disabled variants;
			// a disabled button is drawn normally and only skips the touch area.
			int buttonLayoutId = 63;
			int tpId = 2;
			apdat_.resInterface_.seb[buttonLayoutId].DrawFrame(g, x, y, apdat_.resInterface_.img, 0, -1);
			
			var frame = apdat_.resInterface_.seb[buttonLayoutId].GetSprite(0,1);
			if(cmd != null) {
				AppData.DrawStringBold(g, cmd, x+frame[4]/2, y+frame[5]/2 + 2, Graphics.GetColorOfRGB(132, 50, 0), Graphics.GetColorOfRGB(255,255,255), 34, 10);
			}
			var rect = apdat_.resInterface_.seb[buttonLayoutId].GetBoundingRect(0);
			int touchX = x + rect[0];
			int touchY = y + rect[1];
			int width = rect[2];
			int height = rect[3];
			if(enable) {
				GameView.AddTouch(g, tpId, touchX, touchY, width, height, touchValue, opt);
			}


			if(view_.CheckFirstTouch(tpId, touchValue)) {
				g.SetRenderMode(1, 192, 192);
					apdat_.resInterface_.seb[buttonLayoutId].DrawFrame(g, x, y, apdat_.resInterface_.img, 0, -1);
				g.SetRenderMode(0, 255, 0);
			}
			int[] ret = new int[]{touchX, touchY, width, height, x, y, frame[4], frame[5]};
			return ret;
		}
		
		
		
		
		// 標準ボタンを追加する
		public int[] AddCommandButtonSmallCenter(Graphics g, int x, int y, string cmd, int touchValue, bool enable = true, int flag = 0) {
		
			// Uses frame 1 of the small layout; the label is drawn at x itself rather than offset
			// by half the sprite.
			int buttonLayoutId = 61;

			var rect = apdat_.resInterface_.seb[buttonLayoutId].GetBoundingRect(1);
			int touchX = x + rect[0];
			int touchY = y + rect[1];
			int width = rect[2];
			int height = rect[3];
			
			var frame = apdat_.resInterface_.seb[buttonLayoutId].GetSprite(1,0);

			// Returns only a rect, taken from entries 6 and 7 as offsets and 4 and 5 as size of
			// part 0 of frame 1.
			int[] ret = new int[]{x+frame[6], y+frame[7], frame[4], frame[5]};

			if(!enable) {
				g.SetRenderMode(0, 128, 127);
			}
			apdat_.resInterface_.seb[buttonLayoutId].DrawFrame(g, x, y, apdat_.resInterface_.img, 1, -1);
			if(enable) {
				// Touch is registered with id 32 and a 5/10 pixel margin built from flag.
				GameView.AddTouch(g, 32, touchX, touchY, width, height, touchValue, TouchOption.Create(flag).Margin(5,5,10,10));

				if(view_.CheckFirstTouch(2, touchValue)) {
					g.SetRenderMode(1, 192, 192);
						apdat_.resInterface_.seb[buttonLayoutId].DrawFrame(g, x, y, apdat_.resInterface_.img, 1, -1);
					g.SetRenderMode(0, 255, 0);
				}
			}
			frame = apdat_.resInterface_.seb[buttonLayoutId].GetSprite(1,1);
			if(cmd != null) {
				AppData.DrawStringBold(g, cmd, x, y+frame[5]/2 + 2, Graphics.GetColorOfRGB(132, 50, 0), Graphics.GetColorOfRGB(255,255,255), 34, 10);
			}
			// Restores the render mode only if it was changed for the disabled look.
			if(!enable) g.SetRenderMode(0, 255, 0);
			return ret;
		}
		
		// 標準ボタンを追加する
		public int[] AddCommandButtonOK(Graphics g, int x, int y, bool enable, int touchValue) {
			// Uses frame 0.
			return AddCommandButtonOK(g, x, y, 0, enable, touchValue);
		}
		
		public int[] AddCommandButtonOK(Graphics g, int x, int y, int frame, bool enable, int touchValue) {
			// Layout 67 draws the disabled look; the label "OK" is drawn either way, but the touch
			// area is added only when enabled.
			int layoutId = 62;
			
			if(!enable) {
					layoutId = 67;
			}
			int[] sprite;
			sprite = apdat_.resInterface_.seb[layoutId].GetSprite(frame,1);
			var rect = apdat_.resInterface_.seb[layoutId].GetBoundingRect(frame);
			int tx = x + rect[0];
			int ty = y + rect[1];
			int tw = rect[2];
			int th = rect[3];

			apdat_.resInterface_.seb[layoutId].DrawFrame(g, x, y, apdat_.resInterface_.img, frame, -1);
			sprite = apdat_.resInterface_.seb[layoutId].GetSprite(frame,1);
			AppData.DrawStringBold(g, "OK",
				x + sprite[4]/2,
				y + sprite[5]/2 + 2,
				Graphics.GetColorOfRGB(132, 50, 0), Graphics.GetColorOfRGB(255,255,255), 34, 10);
			
			if( enable ) {
				GameView.AddTouch(g, 32, tx, ty, tw, th, touchValue);
			}
			
			// Rect of the label sprite: entries 6 and 7 as offsets from x and y, and 4 and 5 as
			// size.
			int[] ret = new int[4];
			ret[0+0]= x + sprite[6];
			ret[0+1]= y + sprite[7];
			ret[0+2]= sprite[4];
			ret[0+3]= sprite[5];
			return ret;
		}
		
		public void PopAllSubForms() {
			
			// Walks from the top index down to 0 so each index still to be visited stays below any
			// form already popped; both subforms and school forms are popped.
			for(int i=formMan_.GetFormsNum() - 1; 0 <= i; i--) {
				FormBase form = formMan_.GetForm(i);
				if(form.GetId() == FORM_ID_SUBFORM) {
					form.Pop();
				}
				if(form.GetId() == FORM_ID_GAKKOU) {
					form.Pop();
				}
			}
		}
		
		public void DrawSlushNum(Graphics g, int x, int y, int num, int max) {
			// Draws frame 23 of number set 20 at x, then num at x-2 and max at x+8.
			apdat_.resNum_.seb[20].DrawFrame(g, x, y, apdat_.resNum_.img, 23, -1);
			apdat_.DrawNumImage(g, 20, System.String.Empty, num, System.String.Empty, x-2, y, 0, 4);
			apdat_.DrawNumImage(g, 20, System.String.Empty, max,System.String.Empty, x+8, y, 0, 1);
		}
		
		
		/** 通信で不正なフォーマットのデータを受け取った時専用のダイアログを生成 */
		public FormBase MakeErrorDialog() {
			// Uses the default message with no arguments.
			return MakeErrorDialog(null, null);
		}
		
		/** サーバー通信で不正なフォーマットのデータを受け取った時専用のダイアログを生成 */
		public static FormBase MakeErrorDialog(string msg, string args) {
			// A null or empty message falls back to the default translated text, and the "|" line
			// markers are removed after the arguments are substituted.
			if(msg == null || StringEx.Length(msg) == 0) {
				msg = BririlinText.LT("无法通信。|请确认设定，|过一段时间后再挑战。");
			}
			if(args != null) {
				msg = StringUtil.Replace(msg, args);
			}
			msg = StringUtil.Replace(msg, "|", System.String.Empty);
			
			string ulog = LT("版本需要升级");
			// If the message contains the translated marker text, a fixed dialog replaces it.
			if(msg.IndexOf(ulog) != -1) {
				SubForm sf = SubForm.MakeDialog("进行版本升级。");
				return sf;
			}
			
			return SubForm.MakeDialog(msg);
		}
		
			// タイトル描画系

		public void DrawFullScreenTitle(Graphics g, string title) {
			// Centered at x 120, the half of the standard width, at y 10 relative to the origin
			// DrawWindow sets to the top bar height.
			AppData.DrawStringBold(g, title, 240>>1, 10, Graphics.GetColorOfRGB(44,46,78), AppData.COLOR_WHITE, 2, 10);
		}
	}
	
}
