/*
 * Shows one floor of a school as a grid of rooms taken from apdat_.gakkou_, and lets the player
 * pan, pick a room and open dialogs to unlock, change or level it up. Update runs _update one or
 * more times per frame, using a frame-skip list that CheckFpsBoost tunes from the measured frame
 * rate. _update reads dialog results, pops delayed forms, runs a small command queue and acts on
 * soft keys and touch buttons. RenderGameScreen paints the rooms into an offscreen image, and
 * _draw scales that image into the view and adds names, info panels and buttons. Touches on
 * component 17 go to OnTouchCamera, which pans, records drag deltas for the inertia MoveCursor
 * applies, and hit-tests rooms on tap.
 */
using game;
using java.lang;
using java.util;
using kairo.common.cfg;
using kairo.unity.form;
using kairo.unity.graphics;
using kairo.unity.math;
using kairo.unity.m3d4.util3d;
using kairo.unity.surface;
using kairo.unity.ui;
using kairo.unity.util;
using UnityEngine;

namespace form
{
	/// <summary>
	/// Holds the camera, selection, touch-drag and frame-rate state for the school screen. Camera
	/// and cursor stay in step through SetCameraPosition and SetCursor, which both write the cursor
	/// into apdat_.save_.ints[1] and [2].
	/// </summary>
	public class GakkouForm : MyFormBase
	{
		/// <summary>
		/// Indexed by state: each pair holds indexes into main.AppData.softLabels_ for the left and
		/// right soft labels. The values 30 and 3 are the labels _update tests with
		/// IsPushSoftLabel.
		/// </summary>
		private static readonly int[][] softLabels_ = new int[][]
		{
			new int[] { 30, 3 }
		};

		public const int STATE_MAIN = 0;

		/// <summary>
		/// Static and shared by every instance. Init and Update overwrite these from the view size,
		/// and RenderGameScreen swaps VIEW_W and VIEW_H for the scaled size until its finally
		/// block.
		/// </summary>
		public static int VIEW_X = 0;
		public static int VIEW_Y = 0;
		public static int VIEW_W = 240;
		public static int VIEW_H = 320 - VIEW_Y;

		public const int FEED_IN_OUT_FRAME 					= 60;

		/// <summary>
		/// Command codes stored as element 0 of each int[] in script_; any arguments follow in
		/// elements 1 and up.
		/// </summary>
		public const int SCR_EVENT 							= 0;
		public const int SCR_WAIT							= 1;
		public const int SCR_SCENE							= 2;
		public const int SCR_SPECIAL						= 3;
		
		/// <summary>
		/// Draw clamps scale_ to at most GetScaleMax() plus this padding, so a pinch can leave
		/// scale_ up to 40 above the normal maximum.
		/// </summary>
		public const int PINCH_SACLE_PADDING				= 40;
		
		/// <summary>
		/// When the current dialog has this id, Update removes all forms and opens a browser
		/// instead of running the frame.
		/// </summary>
		public const int DLGID_TESTLIMIT 				= 100;
				
		private const int CURSOR_HIDE_WAIT					= 40;
		
		/// <summary>
		/// Height of the school info panel. Together with the 46-pixel room info strip below it,
		/// this is subtracted from VIEW_H to get the height of the room area.
		/// </summary>
		private const int INFO_HEIGHT						= 58;

		public const int SCALE_MIN_ZENTAI					= 50;
		public const int SCALE_MAX_ZENTAI					= 20;

		public const int SCALE_MIN_DEFFALT					= 50;
		public const int SCALE_MAX_DEFFALT					= 200;

		private main.AppData apdat_;
		private kairo.unity.ui.Canvas canvas_;
		private FormManager formMan_;

		public int state_;
		public int oldState_;
		
		/// <summary>
		/// Last SubForm pushed by this form. _update reads its result_ on the next pass and then
		/// clears it.
		/// </summary>
		private SubForm dialog_;
		public int frame_;
		
		/// <summary>
		/// World coordinates of the view's top-left corner, clamped to the school's view rectangle.
		/// </summary>
		public int camX_;
		public int camY_;
		public int qCamX_;
		public int qCamY_;
		/// <summary>
		/// Fling velocity. The x component carries horizontal motion and z carries vertical motion;
		/// MoveCursor decays it each frame.
		/// </summary>
		internal kairo.unity.m3d4.util3d.Vector3D touchCameraSpeed_ = new kairo.unity.m3d4.util3d.Vector3D();
		/// <summary>
		/// Collects the fractional part of the fling so that sub-pixel motion still adds up to
		/// whole-pixel camera steps.
		/// </summary>
		internal kairo.unity.m3d4.util3d.Vector3D touchCameraDecimal_ = new kairo.unity.m3d4.util3d.Vector3D();
		/// <summary>
		/// The most recent drag deltas, newest at index 0, capped at five entries. OnTouchCamera
		/// uses the newest to compute release velocity and treats an empty list as a tap.
		/// </summary>
		internal kairo.unity.util.FastVector touchCameraPoint_ = new kairo.unity.util.FastVector();

		private Offscreen offGameScreen_;
		private bool resetOffscreen_;
		
		public Vector script_;
		public bool sceneMode_;
		
		public int select_;
		public int select2_;
		public int select3_;
		
		private int errFunc_;
		private int errLine_;
		
		public int result_;

		/// <summary>
		/// Zoom in percent. 100 maps one world pixel to one screen pixel, and GetGameWidth divides
		/// by it, so 200 shows half as much of the world.
		/// </summary>
		public int scale_;
		/// <summary>
		/// Reused on every GetScaleRange call, so callers must read it at once and not keep it.
		/// </summary>
		private int[] getScaleRange_tmp = new int[]{ 0, 0 };
		private int scaleMin_ = 50;
		private int scaleMax_ = 200;
		public int pinchScaleValue_;  //スケールの表示用の値
		
		public bool isBuildTrack_;
		public int buildDownX_;
		public int buildDownY_;
		public bool buildLock_;
		public int touchBuildDragFrame_;
		
		public bool touchSkip_;

		public bool touchCursorRevision_;

		public int loopCounter_;

		/// <summary>
		/// Counts consecutive frames with directional input. MoveCursor picks its speed tier from
		/// it and resets it to 0 when input stops.
		/// </summary>
		private int cursorPressCnt_;
		private int cursorHideWait_;
		
		/// <summary>
		/// Index into apdat_.gakkou_.floor_ for the floor being shown. Touch type 0x110000 reads
		/// and writes it.
		/// </summary>
		public int page_;
		/// <summary>
		/// Screen rectangle of the selected room, in school coordinates, saved on tap. _draw places
		/// the action buttons relative to it.
		/// </summary>
		public int heyaLeft_;
		public int heyaTop_;
		public int heyaWidth_;
		public int heyaHeight_;
		
		private long _time_update = 0L;
		private long _time_draw = 0L;
		private long _time_dynamics_render = 0L;
		private long _time_static_render = 0L;
		internal long updateMillis_ = 0L;
		internal long updateTermMillis_;
		internal long drawMenuMillis_ = 0L;
		internal long drawMillis_ = 0L;
		internal long drawMillis2_;
		internal long zsortMillis_ = 0L;
		internal long zsortMillis2_ = 0L;
		internal long lastKeyTime_ = 0L;
		internal long diffKeyTime_;
		internal bool touchDragCamera_;
		internal bool touchBuildDrag_;
		
		// == 以下、FPS乱高下対策
		private long nextTime_;
		/// <summary>
		/// Frames counted in the current one-second window of CheckFpsBoost.
		/// </summary>
		private int fpsCount_;
		private int skipFps_;
		private int fpsAveFocus_;
		//  フレームスキップ
		private bool frameSkip_ = false;
		//  平均フレームレート
		private int aveFps_;
		/// <summary>
		/// Ring buffer of the last five per-second frame counts. Entries that are zero or less are
		/// left out of the average.
		/// </summary>
		private int[] fpsAve_ = new int[5];
		private int skipCount_;
		/// <summary>
		/// Cycled once per Update. Each entry is the number of logic steps to run in that frame, so
		/// a 2 makes up for a dropped frame.
		/// </summary>
		private int[] frameSkipList_ = new int[]{ 1 };
		private int frameSkipCount_;
		// ==

		public GakkouForm()
		: base(8)
		{
			// Caches the singletons that the rest of the form uses on every call.
			apdat_ = main.AppData.GetInstance();
			canvas_ = kairo.unity.ui.Canvas.GetInstance();
			formMan_ = FormManager.GetInstance();
		}
		
		public override string ToString()
		{
			// Adds the errFunc_/errLine_ breadcrumb, so a logged form shows which function and
			// step last ran.
			return "GakkouForm:"+state_+","+errFunc_+","+errLine_;
		}

		public override bool Init()
		{
			base.Init();

			// The top bar height becomes the view's y origin, and the game area height shrinks by
			// the same amount.
			VIEW_Y = apdat_.GetTopBarHeight();
			VIEW_W = view_.GetGameWidth();
			VIEW_H = view_.GetGameHeight()-VIEW_Y;
			
			// リセット
			canvas_.DecideKeyState();
			// Resets zoom to 1:1 before any camera math, since GetGameWidth and GetGameHeight
			// divide by scale_.
			scale_ = 100;
			pinchScaleValue_ = 120;
			
			// Also sets the soft labels and clears select_ and dialog_.
			ChangeState(STATE_MAIN);

			// 背景作成
			InitOffscreen();
			
			script_ = new java.util.Vector();
			// Type 0x60000 isn't handled by this form's overrides, so both calls go to the base
			// implementations.
			SetTouchValue(0x60000, GetTouchValue(0x60000, 0));

			// InitOffscreen has already set resetOffscreen_, so the first render also runs the
			// static pass.
			offGameScreen_ = Offscreen.CreateOffscreen(
				RenderGameScreen, StaticRender, GameScreenLayout, 0);
			
			// These three calls run in order. The saved cursor is clamped, then replaced by the
			// view centre, and SetCameraPosition finally moves the camera to the school's view
			// origin and rewrites the cursor to the new centre.
			SetCursor(apdat_.save_.ints[1], apdat_.save_.ints[2]);
			ResetCursor();
			SetCameraPosition(apdat_.gakkou_.GetViewX(), apdat_.gakkou_.GetViewY());

			return true;
		}
		
		public void GameScreenLayout(out int width, out int height,
			out kairo.unity.ui.Image.Format format, out kairo.unity.ui.Image.Filter filterMode)
		{
			// The buffer is about 1.67 times the game view plus one pixel. For example, a
			// 240-pixel width gives 240*100/60+1 = 401. Nearest filtering keeps the pixels blocky
			// when _draw scales the buffer.
			width = view_.GetGameWidth() * 100 / 60 + 1;
			height = view_.GetGameHeight() * 100 / 60 + 1;
			format = kairo.unity.ui.Image.Format.RGB;
			filterMode = kairo.unity.ui.Image.Filter.Nearest;
		}

		/// <summary>
		/// The static pass only clears the reset flag. RenderGameScreen calls RenderStatics when
		/// the flag is set.
		/// </summary>
		public bool StaticRender(kairo.unity.ui.Graphics g, Offscreen offscreen)
		{
			resetOffscreen_ = false;
			return true;
		}

		public bool RenderGameScreen(kairo.unity.ui.Graphics g, Offscreen offscreen)
		{
			// While another form is on top, the form returns false without drawing, as long as the
			// buffer already has content, no reset is pending and no capture is running.
			if (!apdat_.IsTopForm(this)) {
				if (!offscreen.IsEmpty && !resetOffscreen_ && !formMan_.IsCapturing()) {
					return false;
				}
			}
			
			long beginTime = java.lang.JSystem.CurrentTimeMillis();
			bool draw = !sceneMode_;
			int viewW = VIEW_W;
			int viewH = VIEW_H;
			// Offset that maps world coordinates to view coordinates. With VIEW_X 0 and camX_ 80,
			// world x 80 lands at screen x 0.
			int offsetX = VIEW_X - camX_;
			int offsetY = VIEW_Y - camY_;
			
			kairo.unity.graphics.MeshManager mm = g.GetMeshManager();

			try {
			
			// The scaled game size stands in for VIEW_W/VIEW_H during the render. The finally
			// block restores the saved values even if drawing throws.
			VIEW_W = GetGameWidth();
			VIEW_H = GetGameHeight();

			offscreen.SetStaticsTransform(offsetX, offsetY, 0, 1, 1);
			offscreen.SetDynamicsTransform(offsetX, offsetY, 0, 1, 1);
			g.SetCameraDepth(0);

			if (resetOffscreen_) {
				offscreen.RenderStatics();
			}
			
			errLine_ = 100;
			apdat_.resInterface_.seb[46].DrawFrame(g, -offsetX, camY_, apdat_.resInterface_.img, 2, -1);

			// Height of the room area above the two bottom panels. For example, VIEW_H 300 with
			// view y 0 gives 300-46-58 = 196.
			int h = VIEW_H - 46 - INFO_HEIGHT + apdat_.gakkou_.GetViewY();
			int x = 0;
			int y = h;
			int value = 1;
			int maximum = apdat_.gakkou_.GetHeight() ;
			
			// The bar sits 12 pixels in from the right edge and is 8 wide. The track height and
			// the visible span both equal h, the position is the camera's offset into the school,
			// and the range is the school height.
			DrawVerticalScroll00(g, -offsetX + VIEW_W - 12, camY_ - apdat_.gakkou_.GetViewY(), 8, y + x, camY_ - apdat_.gakkou_.GetViewY(), maximum, y);
			
			// Clips room drawing to the room area so that rooms under the info panels stay hidden.
			g.PushImageClip(0, camY_ - apdat_.gakkou_.GetViewY(), VIEW_W, h);
			
			apdat_.resGakkou_.seb[0].DrawFrame(g, 0, 0, apdat_.resGakkou_.img, 0, 0);
			
			for (int i=0; i<apdat_.gakkou_.floor_[page_].heya_.Length; i++) {
				game.GakkouFloor.Heya heya = apdat_.gakkou_.floor_[page_].heya_[i];
				if (heya == null) continue;
				
				// Elements 6 and 7 of a sprite entry give the room's top-left, and element 5 gives
				// its height. Both the hit test and the name layout rely on these.
				int[] sprite = apdat_.resGakkou_.seb[0].GetSprite(page_, i);
				data.HeyaData heyaData = apdat_.gakkou_.floor_[page_].heya_[i].data_;

				// Type 0 rooms are empty slots and get no sprite.
				if (heyaData.type_ == 0) continue;
				
				int left = sprite[6];
				int top = sprite[7];
				
				int seb = heyaData.seb_;
				int plus = 0;
				// A room whose dir_ is not 3, unless its type is 4, uses the next sprite set and
				// is shifted 60 pixels right.
				if (heya.dir_ != 3 && heyaData.type_ != 4) {
					seb++;
					plus = 60;
				}
				
				// Frame 0 is the default. Frame 1 marks an enabled room of a type other than 0, 1
				// or 2. Frame 2 marks the selected room and overrides the others.
				int col = 0;
				if (heya.enable_ && heyaData.type_ != 0
					&& heyaData.type_ != 1 
					&& heyaData.type_ != 2) {
					col = 1;
				}
				if (i == select_) col = 2;
				
				apdat_.resGakkou_.seb[seb].DrawFrame(g, left + plus, top, apdat_.resGakkou_.img, col, -1);

				// Rooms larger than one unit get a badge near their top-right corner with the size
				// number.
				if (heyaData.size_ > 1) {
					apdat_.resCom_.seb[175].DrawFrame(g, left + 60 - 14, top + sprite[5] - 9, apdat_.resCom_.img, 0, -1);
					apdat_.DrawNumImage(g, 4, string.Empty, heyaData.size_, string.Empty, left + 60 - 14, top + sprite[5] - 10, 0, 4);
				}
				

				int COLOR_WHITE = main.AppData.COLOR_WHITE;
				int COLOR_BLACK = main.AppData.COLOR_BLACK;
				if (col == 2) {
					COLOR_WHITE = main.AppData.COLOR_BLACK;
					COLOR_BLACK = main.AppData.COLOR_WHITE;
				}
				int floorNo = (page_ + 1);

				// Type 9 shows the next floor's number and, when enabled, an arrow that bobs by
				// one pixel. update_/10%2 switches between 0 and 1 every 10 updates. Type 8 shows
				// the previous floor with its arrow 14 pixels lower. These match the page changes
				// in OnTouchCamera.
				if (heyaData.type_ == 9) {
					apdat_.resNum_.seb[40].DrawFrame(g, left + 1, top + 8 , apdat_.resNum_.img, floorNo+1, -1);
					if (heya.enable_) {
						apdat_.resCom_.seb[83].DrawFrame(g, left + 11, top + 8 - (update_ / 10 % 2), apdat_.resCom_.img, 2, -1);
					}
				}
				else if (heyaData.type_ == 8) {
					apdat_.resNum_.seb[40].DrawFrame(g, left + 1, top + 8 , apdat_.resNum_.img, floorNo-1, -1);
					apdat_.resCom_.seb[83].DrawFrame(g, left + 11, top + 8 + (update_ / 10 % 2) + 14, apdat_.resCom_.img, 3, -1);
				}

				// Type 6 rooms show a marker until event 47 has run.
				if(heyaData.type_ == 6 && !apdat_.CheckAlreadyEvent(47)){
					apdat_.resCom_.seb[0].Draw(g, left + 60, top + 15, apdat_.resCom_.img, -1);
				}

				// Rooms with levelInit_ -1 never draw level stars.
				if (heyaData.levelInit_ == -1) continue;
				if (heya.enable_) {
					apdat_.DrawHeyaStar(g, heyaData, left+1, top);
				}
			}
			
			g.PopImageClip();
			} catch (System.Exception e) { kairo.unity.util.Log.Info(e); } finally {
			VIEW_W = viewW;
			VIEW_H = viewH;
			}
	
			drawMillis2_ = java.lang.JSystem.CurrentTimeMillis() - beginTime;
			
			return true;
		}
		
		/// <summary>
		/// Draws a rounded scrollbar as a shadow, a border and a dark track. The thumb is drawn in
		/// two yellow layers, with a lighter layer clipped to the right half as a highlight.
		/// </summary>
		public void DrawVerticalScroll00(kairo.unity.ui.Graphics g, int x, int y, int w, int h, int value, int maximum, int largeChange)
		{
			// Raises the range so the thumb can never be longer than the track.
			if (maximum < largeChange-1) {
				maximum = largeChange-1;
			}
			
			g.SetColor(30,30,30);
			apdat_.FillArcRectH(g, x+1, y+1, w, h, w/2);

			g.SetColor(kairo.unity.ui.Graphics.GetColorOfRGB(75,57,44));
			apdat_.FillArcRectH(g, x, y, w, h, w/2);
			g.SetColor(30,30,30);
			apdat_.FillArcRectH(g, x+1, y+1, w-2, h-2, w/2-1);
			
			if (maximum < 0) maximum = 0;
			// Thumb position and length are proportional. For h 196, value 0, maximum 400 and
			// largeChange 196: bar = y and len = 196*196/401 = 95.
			int bar = y + (value    ) * h / (maximum + 1);
			int len = ( largeChange ) * h / (maximum + 1);
			// A zero-length thumb leaves only the track drawn.
			if (len <= 0) return;
			
			g.SetColor(kairo.unity.ui.Graphics.GetColorOfRGB(217,190,67));
			apdat_.FillArcRectH(g, x+1, bar+1, w-2, len-2, w/2-1);
			g.SetColor(kairo.unity.ui.Graphics.GetColorOfRGB(255,237,96));
			apdat_.FillArcRectH(g, x+2, bar+2, w-4, len-4, w/2-2);
			g.SetColor(kairo.unity.ui.Graphics.GetColorOfRGB(255,244,161));
			g.PushImageClip(x+w/2, y, w/2, h);
			apdat_.FillArcRectH(g, x+2, bar+2, w-4, len-4, w/2-2);
			g.PopImageClip();
		}

		public void ResetOffscreen()
		{
			// The flag is consumed by the next RenderGameScreen, which runs the static pass whose
			// StaticRender clears it.
			resetOffscreen_ = true;
		}
		
		public void InitOffscreen()
		{
			ResetOffscreen();
		}
		
		public int[] GetFirstScript()
		{
			// Returns null on an empty queue. Script only calls it while the queue has elements.
			if (script_.Size() == 0) return null;
			return (int[])script_.FirstElement();
		}
		
		public void ClearScript()
		{
			script_.RemoveAllElements();
		}
		
		public void AddCommandWait(int wait)
		{
			script_.AddElement(new int[]{SCR_WAIT,wait});
		}
		
		public void AddCommandEvent(int evtId)
		{
			script_.AddElement(new int[]{SCR_EVENT,evtId});
		}
		
		public void AddCommandScene(int on)
		{
			script_.AddElement(new int[]{SCR_SCENE,on});
		}

		/// <summary>
		/// A null argument array becomes an empty one, so the command holds just its code.
		/// </summary>
		public void AddCommandSpecial(int[] arg)
		{
			if (arg == null) arg = new int[0];
			// The code goes in slot 0 and the arguments are copied after it. For example, {5,7}
			// becomes {SCR_SPECIAL,5,7}.
			int[] script = new int[arg.Length+1];
			script[0] = SCR_SPECIAL;
			if (arg.Length > 0) System.Array.Copy(arg, 0, script, 1, arg.Length);
			script_.AddElement(script);
		}

		/// <summary>
		/// Runs queued commands from the front. A scene command is removed and processing
		/// continues. A wait or event command is removed and processing stops for this update, so
		/// anything after a wait runs only on a later update.
		/// </summary>
		public void Script()
		{
			while (script_.Size() > 0)
			{
				int[] script = GetFirstScript();
				int cmd = script[0];

				if (cmd == SCR_WAIT)
				{
					// Pushes a wait sub-form for the given number of frames before the command is
					// dropped from the queue.
					Push(SubForm.MakeWait(script[1]));
					script_.RemoveElementAt(0);
				}
				else if (cmd == SCR_EVENT)
				{
					apdat_.ExecEvent(script[1], (string)apdat_.save_.strs[0], null);
					script_.RemoveElementAt(0);
				}
				else if (cmd == SCR_SCENE)
				{
					// 1 turns scene mode on and any other value turns it off.
					sceneMode_ = (script[1] == 1);
					script_.RemoveElementAt(0);

					continue;
				}
				else if (cmd == SCR_SPECIAL)
				{
					// 特別記述
				}
				
				break;
			}
		}

		private int GetScaleMin()
		{
			return scaleMin_;
		}

		private int GetScaleMax()
		{
			return scaleMax_;
		}

		/// <summary>
		/// Clamps the new zoom and keeps the view centred. For example, from 100 to 200 with a
		/// 240-pixel game width, the width becomes 120, so camX_ moves right by (240-120)/2 = 60.
		/// </summary>
		private void SetScale(int scale)
		{
			int[] range = GetScaleRange();
			scale = main.AppData.Clamp(scale, range[0], range[1]);
			// Returns early when the zoom is unchanged, so the camera and offscreen are left
			// alone.
			if (scale == scale_) return;

			int bw = GetGameWidth();
			int bh = GetGameHeight();
			scale_ = scale;
			SetCameraPosition(camX_ - (GetGameWidth() - bw) / 2, camY_ - (GetGameHeight() - bh) / 2);
			ResetOffscreen();
		}
		
		public int GetGameWidth()
		{
			// Visible world width at the current zoom. For example, 240 screen pixels at scale 120
			// gives 200.
			return (view_.GetGameWidth() - VIEW_X) * 100 / scale_;
		}

		public int GetGameHeight()
		{
			return (view_.GetGameHeight() - VIEW_Y) * 100 / scale_;
		}

		public int GetViewOffsetX()
		{
			return VIEW_X - camX_;
		}

		public int GetViewOffsetY()
		{
			return VIEW_Y - camY_;
		}

		public override bool Update()
		{
			base.Update();
			
			// Refreshes the static view size each frame so that it follows changes in the view.
			VIEW_W = view_.GetGameWidth() - VIEW_X;
			VIEW_H = view_.GetGameHeight() - VIEW_Y;

			// In debug builds, key bit 1 opens the debug form instead of running the frame.
			if (Config.DEBUG_CMD_DEV && canvas_.CheckKeyPulse(1)) {
				return formMan_.Push(new DebugForm());
			}

			if (dialog_ != null && dialog_.dialogId_ == DLGID_TESTLIMIT) {
				formMan_.RemoveAllForms();

				string key = kairo.unity.ui.IApplication.GetCurrentApp().GetPackageName();
				// Drops the package name's last character and puts the result into the URL given
				// to the browser.
				key = key.Substring(0, key.Length-1);
				kairo.unity.ui.Canvas.OpenBrowser("market://details?id=" + key + "&referrer=utm_source%3Dappli%26utm_medium%3Dhouse_ad%26utm_content%3D"+key+"_lite%26utm_campaign%3Dbanner");

				return true;
			}

			int frameCount = 1;
			if (frameCount == 1) {
				// Updates the frame-rate average, then advances through the skip list to choose
				// how many logic steps this frame runs.
				CheckFpsBoost();
				frameSkipCount_ = (frameSkipCount_+1) % frameSkipList_.Length;
				frameCount = frameSkipList_[frameSkipCount_];
			}
			
			// 通常時処理
			if (state_ != STATE_MAIN) {
				// States other than the main one always run a single step.
				frameCount = 1;
			}
			
			// デバッグ
			if (Config.DEBUG_FAST) {
				if (canvas_.CheckKeyState(16)) {
					frameCount = 20;
					if (canvas_.CheckKeyState(32)) {
						frameCount *= 20;
					}
				}
			}
			if (Config.DEBUG_FAST) {
				if (canvas_.CheckKeyState(32)) {
					frameCount = 4;
					if (canvas_.CheckKeyState(32)) {
						frameCount *= 2;
					}
				}
			}
			if (Config.DEBUG_FAST) {
				if (canvas_.CheckKeyState(128) && update_ % 20 != 0) {
					return true;
				}
			}
			
			bool skip = false;
			
			long beginTime = java.lang.JSystem.CurrentTimeMillis();
			// Iteration 0 always runs; later ones run only while Active(). _update gets the
			// iteration index, so per-frame work such as input and animation happens only at index
			// 0.
			for (int i=0; i < frameCount; i++) {
				if (i == 0 || Active()) {
					apdat_.Update(i);
					_update(i, skip);
				}
			}
			
			updateMillis_ = java.lang.JSystem.CurrentTimeMillis() - beginTime;
			
			return true;
		}
		
		private bool _update(int frameCount, bool skip)
		{
			errFunc_ = 1;
			errLine_ = 0;

			// Starts BGM 54 when sound 55 reports state 3, and records 54 as the current BGM
			// either way.
			if (apdat_.resSound_.sound[55].GetState() == 3) {
				apdat_.PlayBgm(54);
			}
			apdat_.bgm_ = 54;
			
			// スクリプトから復帰
			if (dialog_ != null) {
				// A room list dialog that returned a choice installs heyaData_[result_] into the
				// selected room and enables it. Stamina is then clamped to the maximum and the
				// data's script runs.
				if (dialog_.type_ == SubForm.TYPE_HEYA_LIST) {
					if (dialog_.result_ != -1) {
						GakkouFloor.Heya heya = apdat_.gakkou_.floor_[page_].heya_[select_];
						heya.data_ = apdat_.heyaData_[dialog_.result_];
						heya.enable_ = true;
						
						if(apdat_.GetStamina() >= apdat_.GetStaminaMax())
						{
							apdat_.SetStamina(apdat_.GetStaminaMax());
						}

						if (heya.data_.execScript_.Length > 0) {
							apdat_.ExecuteScript(heya.data_.execScript_, false, null, null, 0);
						}
					}
				}
				else if (dialog_.type_ == SubForm.TYPE_HEYA_KAIHOU_CONFIRM) {
					
					// Confirming on a room that is already enabled, or of type 1 or 2, opens the
					// room list dialog instead and returns. Any other room is unlocked by paying
					// its research-point price.
					if (dialog_.result_ != -1) {
						GakkouFloor.Heya heya = apdat_.gakkou_.floor_[page_].heya_[select_];
						if (heya.enable_ || heya.data_.type_ == 1 || heya.data_.type_ == 2) {
							dialog_ = new SubForm(SubForm.TYPE_HEYA_LIST);
							dialog_.value1_ = heya.data_.id_;
							
							return Push(dialog_);
						}
						else {
							apdat_.SubResearchPoint(apdat_.gakkou_.GetHeyaPrice(heya.data_.id_));
							heya.enable_ = true;
						}
						
						if (heya.data_.execScript_.Length > 0) {
							apdat_.ExecuteScript(heya.data_.execScript_, false, null, null, 0);
						}
					}
				}
				// The dialog result is consumed only once.
				dialog_ = null;
			}
			
			// 強制表示系統
			errLine_ = 10;
			// Delayed forms are taken from the end of the list, so the newest is shown first. The
			// form is kept in dialog_ so that its result is checked on a later pass.
			if (apdat_.delayForms_.Size() > 0) {
				dialog_ = (SubForm)apdat_.delayForms_.LastElement();
				apdat_.delayForms_.RemoveElement(dialog_);
				return Push(dialog_);
			}
			
			errLine_ = 30;
			// Wraps to 0 before overflow: int.MaxValue-1 plus 1 gives int.MaxValue % int.MaxValue
			// = 0.
			frame_ = (frame_ + 1) % int.MaxValue;
			errLine_ = 80;
			
			apdat_.UpdatePassiveScript();

			// Extra steps stop once another form has been pushed on top.
			if (frameCount > 0 && formMan_.GetTopForm() != this) {
				return false;
			}
			
			// カーソル移動
			if (frameCount == 0) {
				long nextTime = java.lang.JSystem.CurrentTimeMillis();
				// The time since the previous frame, clamped to between 0 and 1000 ms.
				diffKeyTime_ = main.AppData.Clamp(nextTime - lastKeyTime_, 0L, 1000L);
				lastKeyTime_ = nextTime;
				
				apdat_.drawCounter_ = (apdat_.drawCounter_ + 1) % int.MaxValue;
			}
			
			errLine_ = 130;
			bool result = MoveCursor();
			
			if (state_ == STATE_MAIN) {
				Script();
				
				// Event 46 runs once, the first time this screen updates.
				if (!apdat_.CheckAlreadyEvent(46)) {
					apdat_.ExecEvent(46, null, null);
				}
				
				if (frameCount == 0) {
					apdat_.resCom_.seb[0].Frame();
					apdat_.resCom_.seb[1].Frame();
				}
				
				if (frameCount == 0) {
					// select2_ is written through touch type 0xC0000. Buttons tagged 100 open the
					// unlock dialog for a locked room of a type other than 1 or 2, and the room
					// list dialog for any other room. Buttons tagged 200 open the level-up dialog.
					if (canvas_.CheckKeyPulse(1048576)) {
						if (select2_ == 100) {
							select2_ = 0;
							
							GakkouFloor.Heya heya = apdat_.gakkou_.floor_[page_].heya_[select_];
							if (!heya.enable_ && heya.data_.type_ != 1 && heya.data_.type_ != 2) {
								dialog_ = new SubForm(SubForm.TYPE_HEYA_KAIHOU_CONFIRM);
								dialog_.value1_ = heya.data_.id_;
								
								return Push(dialog_);
							}
							else {
								dialog_ = new SubForm(SubForm.TYPE_HEYA_LIST);
								dialog_.value1_ = heya.data_.id_;

								return Push(dialog_);
							}
						}
						else if (select2_ == 200) {
							GakkouFloor.Heya heya = apdat_.gakkou_.floor_[page_].heya_[select_];
							SubForm form = new SubForm(SubForm.TYPE_HEYA_LEVEL_UP);
							form.value1_ = heya.data_.id_;
							return Push(form);
						}
					}
					
					// Soft label 30 closes every sub-form, and soft label 3 pops this form.
					if (apdat_.IsPushSoftLabel(30)) {
						apdat_.RemoveAllSubForms();
						return true;
					}
					if (apdat_.IsPushSoftLabel(3)) {
						return Pop();
					}
				}
			}
			
			errFunc_ = -1;
			errLine_ = -1;
			
			return true;
		}
		
		public void UpdateOffscreen()
		{
			bool buildMode = (apdat_.save_.ints[7] != 0);
			
			int originX = 0;
			int originY = 0;

			apdat_.ClearZSortObjects(1);
		}

		public override void Draw(kairo.unity.ui.Graphics g)
		{
			base.Draw(g);
			
			bool draw = false;
			// Skips drawing when any form above this one is not id 4, or is a SubForm whose config
			// entry 3 is not -1. Only forms above this one in the form stack are checked.
			int i = FormManager.GetInstance().GetFormIndex(this);
			for (int j=FormManager.GetInstance().GetFormsNum()-1; j>i; j--) {
				FormBase form = FormManager.GetInstance().GetForm(j);
				if (form.GetId() != 4) {
					draw = true;
					break;
				}
				SubForm sform = (SubForm)form;
				if (SubForm.configData_[sform.type_][3] != -1) {
					draw = true;
					break;
				}
			}
			
			if (draw) return;
			
			long beginTime = java.lang.JSystem.CurrentTimeMillis();
			// Pulls a zoom that has gone outside the allowed range back in before drawing. The
			// upper limit includes PINCH_SACLE_PADDING.
			int scale = main.AppData.Clamp(scale_, GetScaleMin(), GetScaleMax() + PINCH_SACLE_PADDING);
			if (scale != scale_) {
				SetScale(scale);
			}
			
			// 描画
			try {
				_draw(g);
			} catch (System.Exception e) {
				// In debug builds, the failing step is logged before the exception is rethrown.
				if (Config.DEBUG) kairo.unity.util.Log.Info("errLine="+errLine_, (System.Exception)null);
				throw e;
			}
			
			apdat_.DrawSoftMenu(g, canvas_.GetSoftLabelL(), canvas_.GetSoftLabelR());
		}
		
		public void _draw(kairo.unity.ui.Graphics g)
		{
			errFunc_ = 2;
			errLine_ = 0;

			bool buildMode = (apdat_.save_.ints[7] != 0);
			bool draw = !sceneMode_;
			int offsetX = VIEW_X - camX_;
			int offsetY = VIEW_Y - camY_;

			if (state_ == STATE_MAIN) {
				// Once a touch has started on component 17, the drag area grows to a 2000-pixel
				// square so that the drag continues off the room area. Otherwise the area covers
				// only the space above the bottom panels.
				if (view_.CheckFirstTouch(17)) {
					surface.GameView.AddTouch(g, 17, -1000, -1000, 2000, 2000, 0, TouchOption.Drag(1, 1).Flag(40));
				}
				else {
					int bottom = VIEW_H - 46 - INFO_HEIGHT;
					surface.GameView.AddTouch(g, 17, VIEW_X, VIEW_Y, VIEW_W, bottom, 0, TouchOption.Drag(1, 1));
				}

				errLine_ = 4;
			}

			// Scales the part of the offscreen that matches the visible world size up or down to
			// fill the view, which is how the zoom is applied.
			g.DrawScaledImage(offGameScreen_.Image, VIEW_X, VIEW_Y, VIEW_W, VIEW_H, VIEW_X, VIEW_Y, GetGameWidth(), GetGameHeight());
			
			int originX = g.GetOriginX();
			int originY = g.GetOriginY();
			try {
			// Drawing below uses view-relative coordinates. The finally block restores the
			// previous origin.
			g.SetOrigin(VIEW_X, VIEW_Y);

			apdat_.resInterface_.seb[46].DrawFrame(g, 0, -1, apdat_.resInterface_.img, 3, -1);
			g.PushFont(10);
			g.SetColor(main.AppData.COLOR_WHITE);
			g.DrawStringBold("扩张学校", 120, 10, kairo.unity.ui.Graphics.GetColorOfRGB(44, 46, 78), 2);
			g.PopFont();

			apdat_.DrawNumResearchPointImage(g, 21, string.Empty, apdat_.GetResearchPoint(), string.Empty, VIEW_W-2, 17, 0, 4);
			apdat_.resNum_.seb[40].DrawFrame(g, 2, 14, apdat_.resNum_.img, page_+1, -1);
			int h = VIEW_H - 46 - INFO_HEIGHT + apdat_.gakkou_.GetViewY();
			// Room names are clipped to the same room area as the offscreen pass.
			g.ClipRect(0, -apdat_.gakkou_.GetViewY(), VIEW_W, h, true);			
				for (int i=1; i<apdat_.gakkou_.floor_[page_].heya_.Length; i++) {
					GakkouFloor.Heya heya = apdat_.gakkou_.floor_[page_].heya_[i];
					if (heya == null) continue;
					
					int[] sprite = apdat_.resGakkou_.seb[0].GetSprite(page_, i);
					data.HeyaData heyaData = apdat_.gakkou_.floor_[page_].heya_[i].data_;
					
					if (heyaData.type_ == 0) continue;
					
					int left = sprite[6] - apdat_.gakkou_.GetViewX();
					int top = sprite[7] - camY_;
					
					int seb = heyaData.seb_;
					if (heya.dir_ != 3) seb++;
					
					int col = 0;
					if (heya.enable_ && heyaData.type_ != 0
						&& heyaData.type_ != 1 
						&& heyaData.type_ != 2) {
						col = 1;
					}
					if (i == select_) col = 2;
					
					int COLOR_WHITE = main.AppData.COLOR_WHITE;
					int COLOR_BLACK = main.AppData.COLOR_BLACK;
					if (col == 2) {
						COLOR_WHITE = main.AppData.COLOR_BLACK;
						COLOR_BLACK = main.AppData.COLOR_WHITE;
					}
					
					int floorNo = (page_ + 1);
					
					// The floor-change rooms, types 8 and 9, get no name label.
					if (heyaData.type_ == 9 || heyaData.type_ == 8) {
						continue;
					}
					else {
						main.AppData.DrawStringShadow(g, heyaData.name_, left + 30, top + sprite[5]/2, COLOR_WHITE, COLOR_BLACK, 34, 10);	
					}
				}
				g.PopClip();

				int bx = VIEW_H - 46-58;
				// FillRect3 returns the panel's inner rectangle, which is used for the label grid.
				// The label grid has two columns, each with a label on the left and a value on the
				// right, and rows 13 pixels apart.
				int[] info = main.AppData.FillRect3(g, 0, bx, VIEW_W, 58, kairo.unity.ui.Graphics.GetColorOfRGB(90,160,193), main.AppData.COLOR_WHITE, kairo.unity.ui.Graphics.GetColorOfRGB(34, 31, 100));
				
				// 学園情報
				g.PushFont(10);
				g.SetColor(main.AppData.COLOR_WHITE);
				g.DrawString("斗士BOX", info[0]+4, info[1]+4);
				
				g.DrawString(StringUtil.Replace("<0>人", JString.ValueOf(apdat_.GetResidentLimitNum())),
					info[0]+info[2]/2-8, info[1]+4, 4);
				g.DrawString("好友最大数", info[0]+info[2]/2+4, info[1]+4);
				g.DrawString(StringUtil.Replace("<0>人", JString.ValueOf(apdat_.GetFriendLimitNum())),
					info[0]+info[2]-8, info[1]+4, 4);
				g.DrawString("体力回复时间", info[0]+4, info[1]+4 + 13);
				g.DrawString(apdat_.GetTimeString3(apdat_.GetStaminaRecoverySecond()),
						info[0]+info[2]/2-8, info[1]+4 + 13, 4);
				g.DrawString("体力最大值", info[0]+info[2]/2+4, info[1]+4 + 13);
				g.DrawString(StringUtil.Replace("<0>个", JString.ValueOf(apdat_.GetStaminaMax())), info[0]+info[2]-8, info[1]+4 + 13, 4);
				g.DrawString("团体战COST", info[0]+4, info[1]+4 + 26);
				g.DrawString(StringUtil.Replace("<0>", JString.ValueOf(apdat_.GetCostMax())), info[0]+info[2]/2-8, info[1]+4 + 26, 4);
				g.DrawString("学费", info[0]+info[2]/2+4, info[1]+4 + 26);
				g.DrawString("/h", info[0]+info[2]-8, info[1]+4 + 26, 4);
				apdat_.DrawNumMoneyImage(g, 21, string.Empty, apdat_.gakkou_.GetJugyouryou(), string.Empty, info[0]+info[2]-8-10, info[1]+4 + 26, 0, 4);
				
				g.DrawString("属性追加", info[0]+4, info[1]+4 + 39);
				// One icon and bonus percentage per element, spaced 42 pixels apart.
				for (int i=0; i<4; i++) {
					int ex = info[0]+70+i*42;
					int ey = info[1]+4 + 39;
					apdat_.DrawSebScale2(g, ex, ey, apdat_.resCom_.seb[170], i, 50, null, null);
					int num = apdat_.GetElementBonusPercent(i);
					apdat_.DrawNumImage(g, 21, string.Empty, num, string.Empty, ex+12, ey, 0, 1);
				}
				
				// 部屋情報
				int x = 45;
				int y = VIEW_H - 46 + 1;
				int[] box = apdat_.DrawBox(g, x, y, VIEW_W-90, 44, kairo.unity.ui.Graphics.GetColorOfRGB(234, 249, 255));
				// Index 0 counts as no selection, so room details and buttons appear only for
				// indexes from 1 up to the last room.
				if (select_ > 0 && select_ < apdat_.gakkou_.floor_[page_].heya_.Length) {
					GakkouFloor.Heya heya = apdat_.gakkou_.floor_[page_].heya_[select_];
					
					if (heya.data_.type_ != 0)
					{
						g.PushFont(8);
						g.SetColor(main.AppData.COLOR_BLUE);
						g.DrawString(heya.data_.name_, box[0]+3, box[1]+3);

						g.DrawString("学费", box[0]+box[2]/2+4, box[1]+3);
						g.DrawString("/h", box[0]+box[2]-8, box[1]+3, 4);
						apdat_.DrawNumMoneyImage(g, 21, string.Empty, heya.data_.GetJugyouryou(), string.Empty, box[0]+box[2]-8-10, box[1]+3-1, 0, 4);

						TextLayout.Draw(g, heya.data_.explain_, box[0]+3, box[1]+3+11, box[2]-6, 22, main.AppData.COLOR_BLACK, 3, 1);

						g.PopFont();
					}

					g.ClipRect(0, -apdat_.gakkou_.GetViewY(), VIEW_W, h, true);
					
					// Locked rooms of type 9 or 6, or of any other type, get a button tagged
					// 0xC0000|100 with their own caption and price. The button sits 5 pixels below
					// the room, or above it when that would fall past the room area height h.
					if (heya.data_.type_ == 9 && !heya.enable_) {
						int rx = heyaLeft_ + heyaWidth_/2 - 60 - apdat_.gakkou_.GetViewX();
						int ry = heyaTop_ + heyaHeight_ + 5 - camY_;
						if (ry > h) {
							ry = heyaTop_ - 30 - 5 - camY_;
						}
						AddCommandButton(g, rx, ry, null, 0, 0xC0000 | 100, TouchOption.Create().Margin(0, 0, 0, 0), true);
						g.PushFont(10);
						g.SetColor(255,255,255);
						g.DrawStringBold("增建", rx+120-8, ry+10, kairo.unity.ui.Graphics.GetColorOfRGB(132, 50, 0), 4);
						g.PopFont();
						
						int numCol = 21;
						// The price uses number style 22 when the player's research points are
						// short, and style 21 otherwise.
						if (apdat_.GetResearchPoint() < apdat_.gakkou_.GetHeyaPrice(heya.data_.id_)) {
							numCol = 22;
						}
						apdat_.DrawNumResearchPointImage(g, numCol, string.Empty, apdat_.gakkou_.GetHeyaPrice(heya.data_.id_), string.Empty, rx+8, ry+10, 0, 1);
					}
					else if (heya.data_.type_ == 6 && !heya.enable_) {
						int rx = heyaLeft_ + heyaWidth_/2 - 60 - apdat_.gakkou_.GetViewX();
						int ry = heyaTop_ + heyaHeight_ + 5 - camY_;
						if (ry > h) {
							ry = heyaTop_ - 30 - 5 - camY_;
						}
						AddCommandButton(g, rx, ry, null, 0, 0xC0000 | 100, TouchOption.Create().Margin(0, 0, 0, 0), true);
						g.PushFont(10);
						g.SetColor(255,255,255);
						g.DrawStringBold("开商店", rx+120-8, ry+10, kairo.unity.ui.Graphics.GetColorOfRGB(132, 50, 0), 4);
						g.PopFont();
						
						int numCol = 21;
						if (apdat_.GetResearchPoint() < apdat_.gakkou_.GetHeyaPrice(heya.data_.id_)) {
							numCol = 22;
						}
						apdat_.DrawNumResearchPointImage(g, numCol, string.Empty, apdat_.gakkou_.GetHeyaPrice(heya.data_.id_), string.Empty, rx+8, ry+10, 0, 1);
					}
					else if (!heya.enable_) {
						int rx = heyaLeft_ + heyaWidth_/2 - 60 - apdat_.gakkou_.GetViewX();
						int ry = heyaTop_ + heyaHeight_ + 5 - camY_;
						if (ry > h) {
							ry = heyaTop_ - 30 - 5 - camY_;
						}
						AddCommandButton(g, rx, ry, null, 0, 0xC0000 | 100, TouchOption.Create().Margin(0, 0, 0, 0), true);
						g.PushFont(10);
						g.SetColor(255,255,255);
						g.DrawStringBold("解放", rx+120-8, ry+10, kairo.unity.ui.Graphics.GetColorOfRGB(132, 50, 0), 4);
						g.PopFont();
						
						int numCol = 21;
						if (apdat_.GetResearchPoint() < apdat_.gakkou_.GetHeyaPrice(heya.data_.id_)) {
							numCol = 22;
						}
						apdat_.DrawNumResearchPointImage(g, numCol, string.Empty, apdat_.gakkou_.GetHeyaPrice(heya.data_.id_), string.Empty, rx+8, ry+10, 0, 1);
					}
					else {
						// Enabled rooms count their possible actions: change when Check(2) passes,
						// and level up while level_ is below levelMax_. No button is drawn when
						// the count is 0.
						int count = 0;
						if (heya.data_.Check(2)) count++;
						if (heya.data_.level_ < heya.data_.levelMax_) count++;
						
						if (count > 0) {
							int addY = heyaTop_ + heyaHeight_ + 5 - camY_;
							if (addY > h) {
								addY = heyaTop_ - 30 - 5 - camY_;
							}
							if (heya.data_.Check(2)) {
								// The change button is centred on the room and shifted left by
								// half the spacing of the other buttons. The level-up button
								// carries tag 200, which _update uses to open the level-up dialog.
								int addX = heyaLeft_ + heyaWidth_/2 - apdat_.gakkou_.GetViewX() - (count - 1) * 60 / 2;
								AddCommandButtonSmallCenter(g, addX, addY, "变更", 0xC0000 | 100, true, 0);
								addX += 60;
							}
							
							if (heya.data_.level_ < heya.data_.levelMax_) {
								int addX = heyaLeft_ + heyaWidth_/2 - 60 - apdat_.gakkou_.GetViewX();
								int[] rect = AddCommandButton(g, addX, addY, null, 0, 0xC0000 | 200, TouchOption.Create().Margin(0, 0, 0, 0), true);
								int numCol = 21;
								if (apdat_.GetResearchPoint() < apdat_.gakkou_.GetHeyaPrice(heya.data_.id_)) {
									numCol = 22;
								}
								apdat_.DrawNumResearchPointImage(g, numCol, string.Empty, apdat_.gakkou_.GetHeyaPrice(heya.data_.id_), string.Empty, rect[0]+10, rect[1]+rect[3]/2, 0, 33);
								g.PushFont(10);
								g.SetColor(255,255,255);
								g.DrawStringBold("升级", addX+120-8, addY+10, kairo.unity.ui.Graphics.GetColorOfRGB(132, 50, 0), 4);
								g.PopFont();
							}
						}
					}
					
					g.PopClip();
				}
			} finally {
			g.SetOrigin(originX, originY);
			}
			
			apdat_.DrawTopInfo(g);
			
			if (apdat_.IsTopForm(this)) {
				apdat_.DrawAutoSaveInfo(g);
			}
			
			errFunc_ = -1;
			errLine_ = -1;
		}

		public override bool Resume()
		{
			base.Resume();
			return true;
		}
		
		public override bool Finish()
		{
			base.Finish();
			// Releases the offscreen buffer and clears the reference.
			if (offGameScreen_ != null) {
				offGameScreen_.Dispose();
			}
			
			offGameScreen_ = null;
			return true;
		}
		
		/// <summary>
		/// Switching state resets the frame counter, selection and pending dialog.
		/// </summary>
		public void ChangeState(int state)
		{
			SetStateSoftLabel(state);
			
			frame_ = 0;
			select_ = 0;
			dialog_ = null;
			
			state_ = state;
		}
		
		public void SetStateSoftLabel(int state)
		{
			// state must be a valid index into softLabels_, which here holds only STATE_MAIN.
			int[] softLabel = softLabels_[state];
			if (softLabel != null) {
				int lm = softLabel[0];
				int rm = softLabel[1];
				SetSoftLabel(main.AppData.softLabels_[lm], main.AppData.softLabels_[rm], null, null);
			}
		}
		
		public override int GetTouchValue(int type, int index)
		{
			// Only the high 16 bits choose the value, so a button id such as 0xC0000|100 maps to
			// the select2_ case. 0x20000 maps to select_ and 0x110000 to page_.
			type = (int)(type & 0xFFFF0000L);
			switch (type) {
			case 0x20000:
				return select_;
			case 0xC0000:
				return select2_;
			case 0x110000:						
				return page_;
			default:
				return base.GetTouchValue(type, index);
			}
		}

		public override void SetTouchValue(int type, int value)
		{
			type = (int)(type & 0xFFFF0000L);
			switch (type) {
			case 0x20000:
				select_ = value;
				break;
			case 0xC0000:
				select2_ = value;
				break;
			case 0x110000:						
				page_ = value;
				break;
			default:
				base.SetTouchValue(type, value);
				break;
			}
		}
		
		public override bool OnTouchEvent(TouchEvent e)
		{
			errFunc_ = 10;
			errLine_ = 0;
			// Touches on component 17 go to the camera and selection handler and return false.
			// Every other component returns true.
			if (e.component.id == 17) {
				OnTouchCamera(e.type, e.component.value, e);
				return false;
			}
			errFunc_ = -1;
			errLine_ = -1;
			return true;
		}
		
		public void OnTouchCamera(int type, int v, TouchEvent e)
		{
			errFunc_ = 11;
			errLine_ = 0;
			
			kairo.unity.surface.TouchComponent tc = e.component;
			
				int[] la = null;
				// Converts the touch to world coordinates. For example, e.x 100 at scale 200 with
				// camX_ 50 gives tx = 50 + 100*100/200 = 100. The drag deltas are converted the
				// same way.
				int tx = camX_ + e.x * 100 / scale_;
				int ty = camY_ + ( e.y - VIEW_Y ) * 100 / scale_;
				float dx = e.dx * 100 / scale_;
				float dy = e.dy * 100 / scale_;
				switch(type)
				{
				// Start of a touch. Clears the drag history and fling, and records the down point
				// for the 4-pixel dead zone.
				case 0:
					errLine_ = 10;
					touchCameraPoint_.RemoveAllElements();
					
					touchCameraSpeed_.Set(0, 0, 0);

					touchDragCamera_ = true;
					touchBuildDrag_ = false;
					
					cursorHideWait_ = 0;
					
					buildDownX_ = e.x;
					buildDownY_ = e.y;
					isBuildTrack_ = false;
					buildLock_ = true;
					touchBuildDragFrame_ = 0;
					break;
				case 8:
					// Moves are ignored while two or more fingers are down.
					if (UnityEngine.Input.touchCount >= 2) break;
					
					errLine_ = 20;
					if (buildLock_) {
						// Until the finger has moved 4 or more pixels on either axis, moves are
						// treated as jitter and ignored.
						if (java.lang.JMath.Abs(buildDownX_ - e.x) < 4 && java.lang.JMath.Abs(buildDownY_ - e.y) < 4) {
							break;
						}
					}
					
					buildLock_ = false;
					
					int moveX = (int)dx;
					int moveY = (int)dy;
					
					if (touchDragCamera_) {
						if (touchCursorRevision_) {
							SetCursor(camX_ + GetGameWidth()/2, camY_ + GetGameHeight()/2);
							touchCursorRevision_ = false;
						}
						
						// A step longer than 25 world pixels (25*25 = 625) sets touchSkip_.
						if (dx * dx + dy * dy > 625) touchSkip_ = true;
						
						cursorHideWait_ = 0;
						//カメラ移動
						SetCameraPosition(camX_ - moveX, camY_ - moveY);
					}
					
					if (touchBuildDrag_) {
						apdat_.save_.ints[1] = tx;
						apdat_.save_.ints[2] = ty;
						touchCursorRevision_ = true;
					}
					
					la = null;
					// Keeps at most five deltas. Once full, the oldest array is reused for the new
					// delta and moved to the front.
					if (touchCameraPoint_.Size() < 5) {
						la = new int[]{ moveX, moveY };
					} else {
						la = (int[])touchCameraPoint_.LastElement();
						la[0] = moveX;
						la[1] = moveY;
						touchCameraPoint_.RemoveElementAt(touchCameraPoint_.Size() - 1);
					}
					touchCameraPoint_.InsertElementAt(la, 0);
					
					break;
				case 5:
					errLine_ = 30;
					
					// A tap counts only when no move was recorded. It first clears the selection,
					// so tapping empty space deselects, and then hit-tests rooms, each 60 world
					// pixels wide.
					if (touchCameraPoint_.Size() == 0 && state_ == STATE_MAIN) {
						select_ = 0;
						for (int i=1; i<apdat_.gakkou_.floor_[page_].heya_.Length; i++) {
							GakkouFloor.Heya heya = apdat_.gakkou_.floor_[page_].heya_[i];
							if (heya == null) continue;
							
							int[] sprite = apdat_.resGakkou_.seb[0].GetSprite(page_, i);
							data.HeyaData heyaData = apdat_.gakkou_.floor_[page_].heya_[i].data_;

							if (heyaData.type_ == 0) continue;
							
							int x = sprite[6];
							int y = sprite[7];
							int width = 60;
							int height = sprite[5];
							if (kairo.unity.math.KairoMath.CheckHitPointRect(tx, ty, x, y, width, height)) {
								// Tapping an enabled type 9 room moves up a floor, stopping at the
								// last one. An enabled type 8 room moves down, stopping at 0.
								if (heyaData.type_ == 9 && heya.enable_) {
									page_ = main.AppData.ClampMax(page_ + 1, apdat_.gakkou_.floor_.Length-1);
								}
								else if (heyaData.type_ == 8 && heya.enable_) {
									page_ = main.AppData.ClampMin(page_ - 1, 0);
								}
								else {
									heyaLeft_ = x;
									heyaTop_ = y;
									heyaWidth_ = width;
									heyaHeight_ = height;
									select_ = i;
								}
								break;
							}
						}
					}
					
					break;
				case 1:
					errLine_ = 40;
					
					// The release velocity is the final delta minus the newest recorded delta. A
					// result with squared length of 9 or less, meaning within 3 pixels, stops the
					// fling.
					if (touchCameraPoint_.Size() > 0 && touchDragCamera_) {
						int[] di = (int[])(touchCameraPoint_.FirstElement());
						int ox = (int)dx - di[0];
						int oy = (int)dy - di[1];
						int ow = ox * ox + oy * oy;
						if (ow <= 9) {
							touchCameraSpeed_.Set(0, 0, 0);
						}
						else {
							touchCameraSpeed_.Set(ox, 0, oy);
						}
						touchCameraDecimal_.Set(0, 0, 0);
					}
					touchDragCamera_ = false;
					
					break;
				case 12:
					errLine_ = 50;
					
					break;
				case 6:
					break;
				}
			errFunc_ = -1;
			errLine_ = -1;
		}
		
		/// <summary>
		/// Clamps the camera inside the school's view rectangle and then centres the saved cursor
		/// in the view. y is clamped to the minimum first and then the maximum, so when the school
		/// is shorter than the view the maximum wins. For example, a bottom of 300 with a game
		/// height of 320 gives camY_ = -20.
		/// </summary>
		public void SetCameraPosition(int x, int y)
		{
			int right = apdat_.gakkou_.GetViewX() + apdat_.gakkou_.GetViewWidth();
			int bottom = apdat_.gakkou_.GetViewY() + apdat_.gakkou_.GetViewHeight();
			camX_ = main.AppData.Clamp(x, apdat_.gakkou_.GetViewX(), right - GetGameWidth());
			camY_ = main.AppData.ClampMin(y, apdat_.gakkou_.GetViewY());
			camY_ = main.AppData.ClampMax(camY_, bottom - GetGameHeight());
			apdat_.save_.ints[1] = camX_ + GetGameWidth()/2;
			apdat_.save_.ints[2] = camY_ + GetGameHeight()/2;
		}

		private int[] GetScaleRange()
		{
			getScaleRange_tmp[0] = GetScaleMin();
			getScaleRange_tmp[1] = GetScaleMax();
			return getScaleRange_tmp;
		}

		public void InitFpsBoost()
		{
			nextTime_ = 0;
			fpsCount_ = 0;
			skipFps_ = 0;
			fpsAveFocus_ = 0;
			// Restores the measurement and skip state to the defaults: no history and one step per
			// frame.
			fpsAve_ = new int[5];
			frameSkip_ = false;
			aveFps_ = 0;
			skipCount_ = 0;
			frameSkipCount_ = 0;
			frameSkipList_ = new int[]{ 1 };
		}
		
		public int GetFpsSkipNum()
		{
			// Advances through the skip list in the same way Update does and returns the step
			// count for the next frame.
			frameSkipCount_ = (frameSkipCount_+1) % frameSkipList_.Length;
			return frameSkipList_[frameSkipCount_];
		}
		
		public bool CheckFpsBoost()
		{
			// Once per second, the past second's frame count is stored in the ring buffer and
			// fpsCount_ restarts at 1 for the current frame.
			if (nextTime_ < java.lang.JSystem.CurrentTimeMillis()) {
				nextTime_ = java.lang.JSystem.CurrentTimeMillis() + 1000;
				skipFps_ = fpsCount_;
				fpsCount_ = 1;
				
				fpsAve_[fpsAveFocus_] = skipFps_;
				fpsAveFocus_ = (fpsAveFocus_+1) % fpsAve_.Length;
				// The average of the nonzero samples starts from 1. For example, samples 14, 16
				// and 15 give (1+45)/3 = 15.
				aveFps_ = 1; // 端数対策で 1 に
				int count = 0;
				for (int i=0; i<fpsAve_.Length; i++) {
					if (fpsAve_[i] <= 0) continue;
					count++;
					aveFps_ += fpsAve_[i];
				}
				if (0 < count) {
					aveFps_ /= count;
					
					frameSkip_ = (aveFps_ < 15);
					// An average of 12 or less runs two steps every frame. 18 and above runs one
					// step.
					if (aveFps_ <= 12) {
						frameSkipList_ = new int[]{ 2 };
					}
					else {
						frameSkipCount_ = 0;
						if (aveFps_ < 18) {
							// For averages from 13 to 17, the list has aveFps_ entries, of which
							// the first (20-aveFps_)/2 are 2. Each index is then swapped with a
							// random one to spread the doubled steps out. For example, 16 gives
							// two 2s among 16 entries, so 18 steps run per second.
							frameSkipList_ = new int[aveFps_];
							for(int i=0; i<frameSkipList_.Length; i++) {
								if (i < (20 - aveFps_)/2) {
									frameSkipList_[i] = 2;
								}
								else {
									frameSkipList_[i] = 1;
								}
							}
							for(int i=0; i<frameSkipList_.Length; i++) {
								ArrayChange(frameSkipList_, i, main.AppData.Random(frameSkipList_.Length));
							}
						}
						else {
							frameSkipList_ = new int[]{ 1 };
						}
					}
				}
				else {
					frameSkip_ = false;
				}
			}
			else {
				fpsCount_++;
			}
			return frameSkip_;
		}
		
		/// <summary>
		/// Swaps two entries in place. Both indexes must be inside the array.
		/// </summary>
		public static void ArrayChange(int[] list, int index1, int index2)
		{
			int temp = list[index1];
			list[index1] = list[index2];
			list[index2] = temp;
		}
		
		public override int GetHashCode() {
			return base.GetHashCode();
		}
		
		public bool MoveCursor()
		{
			return MoveCursor(true);
		}
		
		public bool MoveCursor(bool key)
		{
			int mx = 0;
			int my = 0;
			int speed;
			int slowSpeed;
			
			// Speed grows with how long input has been held. Frames 0 to 3 move 3 pixels, up to
			// frame 20 move 6, and later frames move 12. Diagonal moves use the separate slowSpeed
			// values.
			if (cursorPressCnt_ <= 3) {
				speed = 3;
				slowSpeed = 4;
			}
			else if (cursorPressCnt_ <= 20) {
				speed = 6;
				slowSpeed = 8;
			}
			else {
				speed = 12;
				slowSpeed = 10;
			}
			
			bool upft    = key && canvas_.CheckKeyState(131072);
			bool downft  = key && canvas_.CheckKeyState(524288);
			bool leftft  = key && canvas_.CheckKeyState(65536);
			bool rightft = key && canvas_.CheckKeyState(262144);
			
			bool follow = false;
			// With no keys pressed, a held build drag within 24 pixels of a view edge scrolls
			// toward that edge.
			if (!( upft || downft || leftft || rightft ) && view_.CheckFirstTouch(17) && !isBuildTrack_) {
				if (touchBuildDrag_) {
					int lx = view_.lastTouchX;
					int ly = view_.lastTouchY;
					int vw = VIEW_W;
					int vh = VIEW_H;
					if (ly < VIEW_Y + 24) {
						upft = true;
					}
					if (lx > (VIEW_X + vw - 24)) {
						rightft = true;
					}
					if (ly > (VIEW_Y + vh - 24)) {
						downft = true;
					}
					if (lx < VIEW_X + 24) {
						leftft = true;
					}
					
					follow = upft || rightft || downft || leftft;
				}
			}
			
			// Diagonal moves go the full slowSpeed across and half of it up or down.
			if (rightft && upft) {
				mx = slowSpeed * 1;
				my = - slowSpeed / 2;
			}
			else if (rightft && downft) {
				mx = slowSpeed * 1;
				my = slowSpeed / 2;
			}
			else if (leftft && upft) {
				mx = - ( slowSpeed * 1);
				my = - ( slowSpeed / 2);
			}
			else if (leftft && downft) {
				mx = - ( slowSpeed * 1);
				my = slowSpeed / 2;
			}
			else if (upft)
			{
				my = -speed;
			}
			else if (downft)
			{
				my = speed;
			}
			else if (rightft)
			{
				mx = speed;
			}
			else if (leftft)
			{
				mx = -speed;
			}
			
			int bx = apdat_.save_.ints[1];
			int by = apdat_.save_.ints[2];
			
			if (mx == 0 && my == 0) {
				cursorPressCnt_ = 0;
				
				// With no input, the fling is applied. Its speed is divided by 1.2 each frame, or
				// by 100 once it drops to 3 or less, and components below 0.5 are zeroed. The
				// integer part of the accumulated motion moves the camera and the fraction carries
				// over.
				if (touchCameraSpeed_.GetX() != 0 || touchCameraSpeed_.GetZ() != 0) {
					float div = 1.2f;
					float dist = FastMath.Sqrt(touchCameraSpeed_.x_ * touchCameraSpeed_.x_ + touchCameraSpeed_.y_ * touchCameraSpeed_.y_ + touchCameraSpeed_.z_ * touchCameraSpeed_.z_);
					if (dist <= 3) {
						div = 100;
					}

					touchCameraDecimal_.Add(touchCameraSpeed_);
					touchCameraSpeed_.Set(touchCameraSpeed_.GetX() / div, touchCameraSpeed_.GetY() / div, touchCameraSpeed_.GetZ() / div);
					if (java.lang.JMath.Abs(touchCameraSpeed_.GetX()) < 0.5f) touchCameraSpeed_.SetX(0);
					if (java.lang.JMath.Abs(touchCameraSpeed_.GetZ()) < 0.5f) touchCameraSpeed_.SetZ(0);
					mx = (int)touchCameraDecimal_.GetX();
					my = (int)touchCameraDecimal_.GetZ();
					touchCameraDecimal_.Add(-mx, 0, -my);
					
					SetCameraPosition(camX_+mx, camY_+my);
					
					if (state_ == STATE_MAIN) cursorHideWait_ = 0;
					
					return true;
				}
			}
			else {
				cursorPressCnt_++;
				// Edge-follow moves the cursor and camera together by the same step, each clamped
				// separately. The cursor stays at least 6 pixels inside the right and bottom
				// bounds.
				if (follow) {
					int width = apdat_.gakkou_.GetViewX() + apdat_.gakkou_.GetViewWidth();
					int height = apdat_.gakkou_.GetViewY() + apdat_.gakkou_.GetViewHeight();
					apdat_.save_.ints[1] = main.AppData.Clamp(apdat_.save_.ints[1] + mx, apdat_.gakkou_.GetViewX(), width-6);
					apdat_.save_.ints[2] = main.AppData.Clamp(apdat_.save_.ints[2] + my, apdat_.gakkou_.GetViewY(), height-6);
					
					camX_ = main.AppData.Clamp(camX_ + mx, apdat_.gakkou_.GetViewX(), width - GetGameWidth());
					camY_ = main.AppData.ClampMin(camY_ + my, apdat_.gakkou_.GetViewY());
					camY_ = main.AppData.ClampMax(camY_, height - GetGameHeight());
				}
				else {
					// After a touch build drag, the cursor is moved back to the view centre before
					// the keys move it.
					if (touchCursorRevision_) {
						apdat_.save_.ints[1] = camX_ + GetGameWidth()/2;
						apdat_.save_.ints[2] = camY_ + GetGameHeight()/2;
						touchCursorRevision_ = false;
					}
					
					SetCursor(apdat_.save_.ints[1]+mx, apdat_.save_.ints[2]+my);
				}
				
				// Directional input cancels any fling still in progress.
				touchCameraSpeed_.Set(0, 0, 0);
			}
			
			// Reports whether the saved cursor moved during this call.
			bool result = bx != apdat_.save_.ints[1] || by != apdat_.save_.ints[2];
			
			cursorHideWait_ = main.AppData.ClampMin(cursorHideWait_-1, 0);
			
			return result;
		}
		
		/// <summary>
		/// Clamps the cursor to the school's view rectangle, keeping it 6 pixels from the right and
		/// bottom edges. The camera is then centred on the cursor within the same bounds, and the
		/// last three assignments, which use the scaled game size, fix its final position.
		/// </summary>
		public void SetCursor(int x, int y)
		{
			int right = apdat_.gakkou_.GetViewX() + apdat_.gakkou_.GetViewWidth();
			int bottom = apdat_.gakkou_.GetViewY() + apdat_.gakkou_.GetViewHeight();
			apdat_.save_.ints[1] = main.AppData.Clamp(x, apdat_.gakkou_.GetViewX(), right - 6);
			apdat_.save_.ints[2] = main.AppData.Clamp(y, apdat_.gakkou_.GetViewY(), bottom - 6);
			camX_ = main.AppData.Clamp(apdat_.save_.ints[1] - VIEW_W/2, apdat_.gakkou_.GetViewX(), right - VIEW_W);
			camY_ = main.AppData.Clamp(apdat_.save_.ints[2] - VIEW_H/2, apdat_.gakkou_.GetViewY(), bottom - VIEW_H);
			camX_ = main.AppData.Clamp(apdat_.save_.ints[1] - GetGameWidth()/2, apdat_.gakkou_.GetViewX(), right - GetGameWidth());
			camY_ = main.AppData.ClampMin(apdat_.save_.ints[2] - GetGameHeight()/2, apdat_.gakkou_.GetViewY());
			camY_ = main.AppData.ClampMax(camY_, bottom - GetGameHeight());
		}

		/// <summary>
		/// Puts the saved cursor at the centre of the area currently visible at this zoom.
		/// </summary>
		public void ResetCursor()
		{
			apdat_.save_.ints[1] = camX_ + GetGameWidth()/2;
			apdat_.save_.ints[2] = camY_ + GetGameHeight()/2;
		}
	}
}
