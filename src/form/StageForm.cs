/*
 * Runs the battle screen. Init either starts a fresh battle from the edited party and a map chosen
 * by save data, or restores one from a saved blob. Update advances a ten-state machine through one
 * or more _update sub-steps per tick, and Draw composites an offscreen battlefield with the HUD,
 * the bottom command bar and popups. The offscreen's dynamic pass (RenderGameScreen,
 * MakeZSortMain) rebuilds z-sort layers 0, 2 and 3 on every render, while layer 1 holds the stage
 * backgrounds built by UpdateOffscreen in the static pass. Touch components write codes into
 * select_ through SetTouchValue, and the first sub-step of _update reads and clears them.
 * ChangeState zeroes frame_, so each state times itself from its own entry, and Finish records the
 * outcome, frees the stage and saves.
 */
using System;

namespace form{

public partial class StageForm : MyFormBase {
	/// <summary>
	/// State ids kept in state_. Each id also indexes softLabels_ in SetStateSoftLabel, so a new
	/// state needs a matching entry in that table or ChangeState will throw.
	/// </summary>
	public const int STATE_MAIN = 0;
	public const int STATE_NEXT_STAGE = 1;
	public const int STATE_SCROLL_STAGE = 2;
	public const int STATE_FEED_IN = 3;
	public const int STATE_FEED_OUT = 4;
	public const int STATE_CHANGE_BG_PREPARE = 5;
	public const int STATE_CHANGE_BG = 6;
	public const int STATE_CONTINUE = 7;
	public const int STATE_FEED_IN_WAIT = 8;
	public const int STATE_SCROLL_WAIT = 9;
	
	/// <summary>
	/// In STATE_FEED_IN and STATE_CONTINUE the party-ready check starts once frame_ reaches 60, and
	/// in STATE_FEED_OUT the form pops at frame 60.
	/// </summary>
	public const int FEED_IN_OUT_FRAME = 60;
	/// <summary>
	/// STATE_CHANGE_BG_PREPARE advances the map when frame_ reaches 30, and STATE_CHANGE_BG starts
	/// checking whether residents have arrived from frame 30.
	/// </summary>
	public const int CHANGE_BG_FRAME = 30;
	
	/// <summary>
	/// Tags stored in element 0 of each int[] queued in script_. Script consumes WAIT, EVENT and
	/// SCENE entries; a SPECIAL entry, or any other tag, is left at the head of the queue and stops
	/// Script.
	/// </summary>
	public const int SCR_EVENT = 0;
	public const int SCR_WAIT = 1;
	public const int SCR_SCENE = 2;
	public const int SCR_SPECIAL = 3;
	
	public const int PINCH_SACLE_PADDING = 40;
	
	/// <summary>
	/// When dialog_ carries this dialogId_, Update removes every form and opens a browser URL built
	/// from the app's package name.
	/// </summary>
	public const int DLGID_TESTLIMIT = 100;

	// プレイヤー選択パネル
	public const int CHARA_PANEL_WIDTH = 60;
	/// <summary>
	/// Height of the character panel row. The item row starts at VIEW_Y+BG_HEIGHT+42, and
	/// GetBottomBarTop subtracts this value from the bottom of the view.
	/// </summary>
	public const int CHARA_PANEL_HEIGHT = 42;
	
	public const int SAKUSEN_PANEL_HEIGHT = 38;
	public const int ITEM_PANEL_HEIGHT = 38;
	
	/// <summary>
	/// Reload value for the finishStageWait_ countdown. After a loss the continue dialog is pushed
	/// when the countdown reaches 0; after clearing the last stage the result dialog is pushed
	/// instead.
	/// </summary>
	public const int STAGE_WAIT_FRAME = 120;

	// 表示テキスト
	public const int POPUP_TYPE = 0;
	/// <summary>
	/// Slot indices into each object[] stored in popup_, in the order AddPopup builds them: type,
	/// frame, limit, text, values, line, wait.
	/// </summary>
	public const int POPUP_FRAME = 1;
	public const int POPUP_LIMIT = 2;
	public const int POPUP_TEXT = 3;
	public const int POPUP_VALUES = 4;
	public const int POPUP_LINE = 5;
	public const int POPUP_WAIT = 6;

	/// <summary>
	/// Popup layouts chosen in DrawPopup. NORMAL and UNIQUE share the sliding text bar, ELEMENT_V
	/// slides vertically, ELEMENT_H slides horizontally with an element icon, and HUMAN adds
	/// bust-ups.
	/// </summary>
	public const int POPUP_TYPE_NORMAL = 0;
	public const int POPUP_TYPE_ELEMENT_V = 1;
	public const int POPUP_TYPE_HUMAN = 2;
	public const int POPUP_TYPE_ELEMENT_H = 3;
	public const int POPUP_TYPE_UNIQUE = 4;

	/// <summary>
	/// Height of the battlefield area. DrawBottomBar starts its panels at VIEW_Y+180, and the
	/// bottom frame in _draw starts at VIEW_Y+180+42+38+38 = VIEW_Y+298, the same 298 that Init
	/// uses to centre VIEW_Y.
	/// </summary>
	private const int BG_HEIGHT = 180;

	private main.AppData apdat_;
	private kairo.unity.ui.Canvas canvas_;
	private FormManager formMan_;
	
	// 本ゲーム状態
	public int state_;
	/// <summary>
	/// Previous distinct value of state_. ChangeState updates it only when the state really
	/// changes, so re-entering the same state keeps it.
	/// </summary>
	public int oldState_;
	public int nextState_;
	/// <summary>
	/// Dialog pushed by this form. Its result_ is read at the start of the next _update, and the
	/// finally block there, like ChangeState, sets it back to null.
	/// </summary>
	private SubForm dialog_;
	/// <summary>
	/// Frames since the last ChangeState, wrapping at int.MaxValue. State steps compare it with
	/// fixed counts, for example frame_==1 for one-off setup.
	/// </summary>
	public int frame_;
	
	//そのステージの画面位置
	public int camX_;
	/// <summary>
	/// Camera offset in world pixels. The render transform puts world x at VIEW_X-camX_+x, so
	/// anything drawn at camX_+k lands k pixels from the view's left edge.
	/// </summary>
	public int camY_;

	/// <summary>
	/// ResetOffscreen sets both to Int32.MaxValue.
	/// </summary>
	public int qCamX_;
	public int qCamY_;

	private kairo.unity.graphics.Offscreen offGameScreen_;
	
	/// <summary>
	/// When true, RenderGameScreen re-renders the static layer and keeps drawing even when this
	/// form is not on top; StaticRender clears it after rebuilding layer 1.
	/// </summary>
	private bool resetOffscreen_;

	/// <summary>
	/// Format chosen by SetRenderTextureFormat and reported to the offscreen through
	/// GameScreenLayout.
	/// </summary>
	private kairo.unity.ui.Image.Format offscreenImageFormat_;

	//戦闘前のスクリプト
	public java.util.Vector script_;
	/// <summary>
	/// Set by SCR_SCENE script entries (1 means on). While true, MakeZSortMain leaves speech
	/// bubbles out.
	/// </summary>
	public bool sceneMode_;
	
	/// <summary>
	/// Touch selection codes written through SetTouchValue for type 0x20000. The values read by
	/// _update are 100+i for a resident skill, 200 for the tactics list, 300+i for an item slot,
	/// 1000 for the menu and 1100 for fever.
	/// </summary>
	public int select_;
	public int select2_;
	public int select3_;
	/// <summary>
	/// Progress markers set in _update and _draw. ToString reports them, and Draw logs errLine_ in
	/// debug builds when drawing throws.
	/// </summary>
	private int errFunc_;
	private int errLine_;
	
	// Touch result
	public int result_;

	//画像表示拡大率
	public int scale_;
	public int pinchScaleValue_;

	/// <summary>
	/// One-shot flag read and cleared by Update. When it is set, that tick runs a single sub-step
	/// and passes skip=true to _update.
	/// </summary>
	public bool touchSkip_;
	public bool touchCursorRevision_;

	public int loopCounter_;
	/// <summary>
	/// Set when the player quits through the menu or declines a continue. With it set, a loss fades
	/// out at once instead of counting down to the continue dialog, and Finish removes a slot-3
	/// guest that is not in friends_.
	/// </summary>
	public bool confirmLose_;
	/// <summary>
	/// Set once the last stage is finished. It keeps the clear jingle to a single play and gates
	/// the clear banner in _draw and the loss banner's suppression.
	/// </summary>
	public bool clearMap_;
	/// <summary>
	/// Countdown shared by loss and clear, reloaded to STAGE_WAIT_FRAME. The exact value 80
	/// triggers the closing poses in _update, and the loss banner animates while it is below 80.
	/// </summary>
	public int finishStageWait_;
	/// <summary>
	/// Counts STATE_MAIN frames after the current stage is finished with no pending stage scripts.
	/// Above 10 the battle either advances to STATE_NEXT_STAGE (which resets it to 0) or starts the
	/// clear countdown.
	/// </summary>
	public int nextStageWait_;
	/// <summary>
	/// Counts frames spent waiting with all residents arrived on the last stage; scroll and
	/// background changes move on only after it exceeds 40.
	/// </summary>
	public int bossWait_;
	public int scaleFrame_;

	/// <summary>
	/// Frames since the stage map first reported the last enemy dead. It drives the slow-motion
	/// window and the line-up at exactly 80.
	/// </summary>
	public int lastEnemyDieFrameCount_;
	/// <summary>
	/// Enemy marked with the target sprite and preferred for skills. It is set by a touch and
	/// otherwise refilled from the leader's attack target whenever it is null, invisible or at 0
	/// HP.
	/// </summary>
	public game.Human targetEnemy_;

	/// <summary>
	/// One entry per bottom-bar item slot, set when that slot's item is used. A used slot is hidden
	/// once its timer is done, and Finish removes used items from editStageItem_.
	/// </summary>
	public bool[] syouhiItems_;
	/// <summary>
	/// Remaining effect frames for each used item. They count down only in STATE_MAIN, and a slot
	/// stays shown and pulsing while its value is above 0.
	/// </summary>
	public int[] syouhiItemsFrame_;

	public int frameSecond_;
	/// <summary>
	/// Time limit in frames, 20 per displayed second. A value of -1 means no limit: it is never
	/// decremented, hides the digits and never triggers the timeout.
	/// </summary>
	public int nokoriSecondFrame_;

	/// <summary>
	/// Set when the stage result dialog returns a nonzero result; Finish then removes the slot-3
	/// human.
	/// </summary>
	private bool removeFriend_;

	/// <summary>
	/// Frame counter for passive recovery in active STATE_MAIN; abilities 11 and 12 fire on every
	/// multiple of 300.
	/// </summary>
	private int kaihukuFrame_;

	/// <summary>
	/// Millisecond durations of the last update, draw and render passes, shown by the debug overlay
	/// in Draw.
	/// </summary>
	private long _time_update;
	private long _time_draw;
	private long _time_dynamics_render;
	private long _time_static_render;
	
	private kairo.unity.ad.InterstitialAd interstitial_;
	
	/// <summary>
	/// Set on the first sub-step of each _update: diffKeyTime_ is the time since the previous tick,
	/// clamped to 0..1000 ms.
	/// </summary>
	internal long lastKeyTime_;
	internal long diffKeyTime_;
	
	private java.util.Vector<data.StageItemData> itemList_;

	/// <summary>
	/// Reset when a touch starts on the view and incremented by every TouchReward call with a
	/// non-null reward.
	/// </summary>
	internal int touchDragRewardCount_;

	public int dragX_;
	public int dragY_;

	/// <summary>
	/// Touch value for type 0x120000, returned and stored by GetTouchValue and SetTouchValue.
	/// </summary>
	public int selectEnemy_ = -1;

	/// <summary>
	/// Effects owned by this form, in world coordinates; RenderGameScreen draws them with the
	/// camera offset.
	/// </summary>
	public java.util.Vector<int[]> effect_ = new java.util.Vector<int[]>();

	/// <summary>
	/// Popups as object[] records laid out by the POPUP_* indices; UpdatePopup removes expired
	/// entries.
	/// </summary>
	public java.util.Vector<object[]> popup_ = new java.util.Vector<object[]>();

	/// <summary>
	/// Buffer reused by every GetScaleRange call, so its contents must be read before the next
	/// call.
	/// </summary>
	private int[] getScaleRange_tmp = new int[2];

	/// <summary>
	/// Passes 7 to the base form and caches the AppData, Canvas and FormManager singletons that
	/// every other method uses.
	/// </summary>
	public StageForm() : base(7) {
		apdat_ = main.AppData.GetInstance();
		canvas_ = kairo.unity.ui.Canvas.GetInstance();
		formMan_ = FormManager.GetInstance();
	}

	/// <summary>
	/// Soft-key label pairs, indexed by state id, holding left and right indices into
	/// main.AppData.softLabels_. Only STATE_CONTINUE uses {0, 3}; every other state uses {0, 0}.
	/// </summary>
	private static readonly int[][] softLabels_ = {
		new int[2],
		new int[2],
		new int[2],
		new int[2],
		new int[2],
		new int[2],
		new int[2],
		new int[]{0, 3},
		new int[2],
		new int[2],
	};

	/// <summary>
	/// Static view rectangle shared by all code that reads StageForm.VIEW_*. Init overwrites it,
	/// and RenderGameScreen temporarily replaces VIEW_W and VIEW_H with the scaled game size, so
	/// code running inside a render sees different values.
	/// </summary>
	public static int VIEW_X = 0;
	public static int VIEW_Y = 0;
	public static int VIEW_W = 240;
	public static int VIEW_H = 320-VIEW_Y;

	/// <summary>
	/// Indexed by combo level. DrawFeverGauge0 fills the background with [level-1] and the bar with
	/// [level], so level 5 needs the sixth entry.
	/// </summary>
	public static readonly int[] COMBO_GAUGE_COLOR = {
			kairo.unity.ui.Graphics.GetColorOfRGB(119, 232, 38), // 緑
			kairo.unity.ui.Graphics.GetColorOfRGB(91, 204, 238),  // 青
			kairo.unity.ui.Graphics.GetColorOfRGB(111, 101, 239), // 紺
			kairo.unity.ui.Graphics.GetColorOfRGB(217, 90, 236),  // 紫
			kairo.unity.ui.Graphics.GetColorOfRGB(234, 56, 94),   // 赤
			kairo.unity.ui.Graphics.GetColorOfRGB(234, 56, 94),   // 赤
	};

	public override string ToString(){
		return "StageForm:"+state_+","+errFunc_+","+errLine_;
	}

	/// <summary>
	/// Init chooses between two paths. An empty or missing SAVEB_BATTLE blob starts a fresh battle,
	/// and anything else is deserialized into a new StageMap. Both paths then set up the script
	/// queue, save, start audio, pick the render format and create the offscreen.
	/// </summary>
	public override bool Init() {
		base.Init();
		
		// Centres a 298-pixel-tall layout vertically; a game height of 320 gives (320-298)/2 = 11.
		VIEW_Y = (view_.GetGameHeight()-298)/ 2;
		VIEW_W = view_.GetGameWidth();
		VIEW_H = 260;
		
		canvas_.DecideKeyState();

		scale_ = 100;
		pinchScaleValue_ = 120;

		// Called before the item arrays exist. ChangeState only touches labels and state fields,
		// so the order is harmless.
		ChangeState(STATE_FEED_IN);

		// Five slots, matching the five item slots that DrawBottomBar and RenderGameScreen lay
		// out.
		syouhiItems_ = new bool[5];
		syouhiItemsFrame_ = new int[5];

		// バトルフィールド構成データが無い場合は、表示エリアの状態にセットする
		if(apdat_.save_.bins[main.AppData.SAVEB_BATTLE]==null || apdat_.save_.bins[main.AppData.SAVEB_BATTLE].Length==0){
			// Fresh battle: battleHumans_ is rebuilt from the non-null party slots in slot order
			// before the map is built.
			apdat_.battleHumans_.RemoveAllElements();
			for(int i=0;i<apdat_.editResidents_.Length;i++) {
				if(apdat_.editResidents_[i]==null){
					continue;
				}

				game.Human human = apdat_.editResidents_[i];
				apdat_.battleHumans_.AddElement(human);
			}

			// The map index comes from save_.ints[19]. The HP animation frames are zeroed so the
			// gauges start without easing from stale values.
			apdat_.stageMap_ = new game.StageMap();
			apdat_.stageMap_.SetMap(apdat_.mapData_[(int)apdat_.save_.ints[19]], false);
			apdat_.stageMap_.Setup(false);
			apdat_.stageMap_.enemyHpFrame_ = 0;
			apdat_.stageMap_.residentHpFrame_ = 0;

			// Each resident is placed 30 pixels left of its formation cell's centre, then queued
			// to walk to the centre and enter state 16, the state later checks treat as arrived.
			// Bit 1024 stays on until STATE_FEED_IN_WAIT clears it.
			for(int i=0;i<apdat_.editResidents_.Length;i++) {
				if(apdat_.editResidents_[i]==null){
					continue;
				}
				game.Human human = apdat_.editResidents_[i];
				int[] cell = apdat_.stageMap_.GetCellLocation(
					game.StageMap.CHARA_POS[i%game.StageMap.CHARA_POS.Length][0],
				    123 + game.StageMap.CHARA_POS[i][1]	
				);
				int[] screenPos = apdat_.stageMap_.GetCellCenter(cell[0], cell[1]);
				
				human.x_ = screenPos[0]-30;
				human.y_ = screenPos[1];
				human.InitBattle();
				human.ChangeState(0);
				human.AddCommandMove2(screenPos[0], screenPos[1], 0);
				human.AddCommandState(16);

				human.flag_ = kairo.unity.util.BitUtil.On(human.flag_, 1024);
			}

			// The limit is loaded only if the map is not already finished. With second_ = 60 it
			// becomes 60*20+19 = 1219 frames, so the display shows 60 for the first 20 frames.
			if(!IsStageFinish()){
				//制限時間計算
				if(apdat_.stageMap_.mapData_.second_==-1){
					nokoriSecondFrame_ = apdat_.stageMap_.mapData_.second_;
				}else{
					nokoriSecondFrame_ = apdat_.stageMap_.mapData_.second_*20 + 19;
				}
			}

			// Starts the camera at the stage's left edge, clamped between -VIEW_W/2 and the right
			// edge of the map view less one view width.
			camX_ = main.AppData.Clamp(
				-StageForm.VIEW_W/2,
				GetCameraLeft(),
				apdat_.stageMap_.viewX_ + apdat_.stageMap_.viewW_ - StageForm.VIEW_W
			);
			camY_ = apdat_.stageMap_.viewY_;
			
			finishStageWait_ = STAGE_WAIT_FRAME;

			// Each item queued for battle is applied exactly once, through the first non-null
			// resident (the inner loop breaks after one use). The queue is then emptied so the
			// items cannot be applied again.
			for(int i=0;i<apdat_.toBattleItems_.Size();i++){
				data.StageItemData item = apdat_.toBattleItems_.ElementAt(i);
				for(int j=0;j<apdat_.editResidents_.Length;j++){
					if(apdat_.editResidents_[j]==null){
						continue;
					}
					apdat_.stageMap_.UseItem(item, apdat_.editResidents_[j], null, null, true, -1, false);
					break;
				}
			}
			apdat_.toBattleItems_.RemoveAllElements();

			// save_.ints[67] selects the difficulty (0, 1 or 2). The interstitial is considered
			// only when the map was already cleared on that difficulty, and it is skipped if
			// IsSubscriptionBonus is true or throws.
			if((int)apdat_.save_.ints[67]==0 && apdat_.stageMap_.mapData_.clear_
				|| (int)apdat_.save_.ints[67]==1 && apdat_.stageMap_.mapData_.clearHard_
				|| (int)apdat_.save_.ints[67]==2 && apdat_.stageMap_.mapData_.clearVeryHard_
			){
				bool ad = false;
				try{
					if(!apdat_.IsSubscriptionBonus()){
						ad = true;
					}
				}catch(System.Exception e){
					if(kairo.common.cfg.Config.PRINT)
						kairo.unity.util.Log.Info(e);
				}
				if(ad){
					// The ad is loaded, shown and disposed within this block. Exceptions from Show
					// are swallowed, and interstitial_ is always null afterwards.
					interstitial_ = new kairo.unity.ad.InterstitialAd();
					interstitial_.SetAdUnitId("YOUR_INTERSTITIAL_AD_UNIT_ID");
					interstitial_.Load();
					if(interstitial_!=null){
						try{
							interstitial_.Show();
						}catch(System.Exception){
						}finally{
							if(interstitial_!=null){
								interstitial_.Dispose();
							}
							interstitial_ = null;
						}
					}
				}
			}
		}else{
			// Restore path: the blob is deserialized into a new StageMap and then set to null, so
			// a later Init without a new blob starts a fresh battle. The finally block closes the
			// stream even if Deserialize throws.
			kairo.unity.io.RecordStore rs = null;
			java.io.ByteArrayInputStream biStr = null;
			try{
				apdat_.stageMap_ = new game.StageMap();
				biStr = new java.io.ByteArrayInputStream(apdat_.save_.bins[main.AppData.SAVEB_BATTLE]);
				apdat_.stageMap_.Deserialize(biStr);
				biStr.Close();
				apdat_.save_.bins[main.AppData.SAVEB_BATTLE] = null;

				// Runs after the stream is closed and the blob released, as the second phase of
				// restoring the map.
				apdat_.stageMap_.DeserializeFinal();
			}finally{
				if(biStr!=null){
					biStr.Close();
				}
				biStr = null;

				if(rs!=null){
					rs.CloseRecordStore();
				}
				rs = null;
			}
		}

		InitOffscreen();

		script_ = new java.util.Vector();

		// Type 0x60000 is not one of the types this class handles, so both calls go through the
		// base form and write back its current value.
		SetTouchValue(0x60000, GetTouchValue(0x60000, 0));

		// A failed save does not stop Init; it only pushes a dialog showing apdat_.saveLine_.
		try{
			system.BririlinService.GetInstance().SaveAll();
		}catch(System.Exception e){
			if(kairo.common.cfg.Config.PRINT)
				kairo.unity.util.Log.Info(e);
			Push(SubForm.MakeDialog(LT("<0>【<1>】", LT("保存失败")+"\t"+apdat_.saveLine_)));
		}

		// Sound 0 is set with SetLoop(0) and started, and apdat_.bgm_ is set to the stage track.
		// _update calls PlayBgm(apdat_.bgm_) whenever sound 0 reports state 3, which is how the
		// stage track takes over.
		apdat_.resSound_.sound[0].SetLoop(0);
		apdat_.PlayBgm(0);
		
		apdat_.bgm_ = apdat_.stageMap_.GetBGM();

		// save_.ints[7] equal to 0 selects 16-bit RGB565. Across this class a nonzero ints[7] also
		// turns on the translucent render modes and popups.
		if((int)apdat_.save_.ints[7]==0){
			SetRenderTextureFormat(kairo.unity.ui.Image.Format.RGB565);
		}else{
			SetRenderTextureFormat(kairo.unity.ui.Image.Format.ARGB8888);
		}

		// The format is set before this call so GameScreenLayout reports it. RenderGameScreen,
		// StaticRender and GameScreenLayout are passed as the offscreen's callbacks.
		offGameScreen_ = kairo.unity.graphics.Offscreen.CreateOffscreen(new kairo.unity.graphics.Offscreen.RenderMethod(RenderGameScreen), new kairo.unity.graphics.Offscreen.RenderMethod(StaticRender), new kairo.unity.graphics.Offscreen.GetLayoutMethod(GameScreenLayout), 0);

		return true;
	}

	/// <summary>
	/// Reports the full game size, the chosen format and nearest-neighbour filtering.
	/// </summary>
	public void GameScreenLayout(out int width, out int height, out kairo.unity.ui.Image.Format format, out kairo.unity.ui.Image.Filter filterMode){
		width = view_.GetGameWidth();
		height = view_.GetGameHeight();
		format = offscreenImageFormat_;
		filterMode = kairo.unity.ui.Image.Filter.NEAREST;
	}

	/// <summary>
	/// Maps the kairo format to a Unity RenderTextureFormat: ARGB4444 and RGB565 map directly,
	/// while RGBA8888 and everything else use ARGB32. If the device cannot support the mapped
	/// format, ARGB8888 is stored instead and a line is logged; for example, unsupported RGB565
	/// gives ARGB8888.
	/// </summary>
	public void SetRenderTextureFormat(kairo.unity.ui.Image.Format format){
		UnityEngine.RenderTextureFormat rtFormat = (format == kairo.unity.ui.Image.Format.ARGB4444 ? UnityEngine.RenderTextureFormat.ARGB4444 : format == kairo.unity.ui.Image.Format.RGBA8888 ? UnityEngine.RenderTextureFormat.ARGB32 : format == kairo.unity.ui.Image.Format.RGB565 ? UnityEngine.RenderTextureFormat.RGB565 : UnityEngine.RenderTextureFormat.ARGB32);
		if(!UnityEngine.SystemInfo.SupportsRenderTextureFormat(rtFormat)){
			offscreenImageFormat_ = kairo.unity.ui.Image.Format.ARGB8888;
			kairo.unity.util.Log.Println("RenderTextureFormat "+format+" is unsupported.");
		}else{
			offscreenImageFormat_ = format;
		}
		
		if(kairo.common.cfg.Config.DEBUG){
			kairo.unity.native.KairoPlugin.ShowToast("RenderTextureFormat = "+offscreenImageFormat_, 0);
		}
	}
	
	/// <summary>
	/// Rebuilds layer 1 from the stage backgrounds, draws it with every mask bit, clears
	/// resetOffscreen_, and records the elapsed time.
	/// </summary>
	public bool StaticRender(kairo.unity.ui.Graphics g, kairo.unity.graphics.Offscreen offscreen){
		long time = java.lang.JSystem.CurrentTimeMillis();
		UpdateOffscreen();
		apdat_.DrawZSortObjects(g, 1, int.MaxValue);
		resetOffscreen_ = false;
		
		_time_static_render = java.lang.JSystem.CurrentTimeMillis() - time;
		
		return true;
	}

	/// <summary>
	/// Returns false without drawing only when the form is not on top, the offscreen already holds
	/// an image, no reset is pending and no capture is running, so a form under a dialog keeps its
	/// last frame.
	/// </summary>
	public bool RenderGameScreen(kairo.unity.ui.Graphics g, kairo.unity.graphics.Offscreen offscreen){
		if(!apdat_.IsTopForm(this) && !offscreen.IsEmpty && !resetOffscreen_ && !formMan_.IsCapturing()){
			return false;
		}
		long time = java.lang.JSystem.CurrentTimeMillis();

		// The originals are saved so the finally block can restore them. Inside the try, VIEW_W
		// and VIEW_H hold the scale-adjusted size, which MakeZSortMain and the HUD then cull
		// against; at scale_ 200 and VIEW_X 0, a width of 240 becomes 120.
		int v_w_1 = VIEW_W;
		int v_h_1 = VIEW_H;

		int vx = (VIEW_X-camX_);
		int vy = (VIEW_Y-camY_);

		kairo.unity.graphics.MeshManager meshMan = g.GetMeshManager();

		try {
			VIEW_W = GetGameWidth();
			VIEW_H = GetGameHeight();
			
			// Both layers are shifted by VIEW_X-camX_ and VIEW_Y-camY_, so objects are inserted in
			// world coordinates.
			offscreen.SetStaticsTransform(vx, vy, 0, 1.0f, 1.0f);
			offscreen.SetDynamicsTransform(vx, vy, 0, 1.0f, 1.0f);

			g.SetCameraDepth(0);
			
			// The static layer is re-rendered only on request; otherwise the background image from
			// the last StaticRender is reused.
			if(resetOffscreen_){
				offscreen.RenderStatics();
			}
			
			errLine_=100;
			meshMan.SetDepthLayer(0);
			
			MakeZSortMain(g);
			errLine_=500;
			
			errLine_=600;
			
			errLine_=700;
			
			apdat_.DrawZSortObjects(g, 0, 17);
			// HUD drawing goes to depth layer 1 so it sits above the world objects drawn in layer
			// 0.
			meshMan.SetDepthLayer(1);
			
			// Passing -1 during STATE_FEED_IN hides the timer digits in DrawHPGauge.
			DrawHPGauge(g, state_==STATE_FEED_IN ? -1 : nokoriSecondFrame_);
			DrawTopInfo(g);
			
			// Global effects are drawn with no offset and this form's effects with the camera
			// offset, each through its own mask.
			apdat_.DrawEffect(g, 0, 0, 0x7FFDDFFF, apdat_.effect_);
			apdat_.DrawEffect(g, camX_, camY_, 0x22800, effect_);

			// Adding camX_ cancels the dynamic transform's -camX_, so these frames stay fixed on
			// screen while the camera scrolls.
			apdat_.resInterface_.seb[59].DrawFrame(g, 0 + camX_, 180, apdat_.resInterface_.img, 1, -1);
			apdat_.resInterface_.seb[59].DrawFrame(g, 0 + camX_, 222, apdat_.resInterface_.img, 2, -1);

			int baseX = 0;
			int baseY = 222;
			int iconW = 32;
			int iconH = 32;
			int pitch = iconW + 2;
			for(int k=0;k<5;k++){
				// Centres five 32-pixel circles with 2-pixel gaps. For VIEW_W 240 the first sits
				// at (240-160+2)/2 = 41, and each next one is 34 pixels further right.
				int px = baseX + (VIEW_W - iconW * 5 + (pitch - iconW)) / 2 + k * pitch + camX_;
				int py = baseY + (38 - iconH) / 2;
				
				g.SetColor(46, 48, 131);
				g.DrawArc2(px+1, py+1, iconW, iconH, 0, 360);
				g.SetColor(4, 4, 13);
				g.FillArc(px+1+1, py+1+1, iconW-3, iconH-3, 0, 360);
			}
		} catch(System.Exception ex) {
			// Any exception is logged and swallowed; the finally block still restores VIEW_W and
			// VIEW_H, and the render reports success.
			kairo.unity.util.Log.Info(ex);
		} finally {
			VIEW_W = v_w_1;
			VIEW_H = v_h_1;
		}
		
		_time_dynamics_render = java.lang.JSystem.CurrentTimeMillis() - time;
		return true;
	}
	
	/// <summary>
	/// Builds and draws the world. It culls humans and refreshes their paint info, clears layers 3,
	/// 0 and 2, inserts the fever banner, rewards, humans (with target marker, HP bars, overlap
	/// copies and speech bubbles) and bullets, then draws the layers in a fixed order.
	/// </summary>
	public void MakeZSortMain(kairo.unity.ui.Graphics g){
		bool useArrow = !sceneMode_;

		int vx = (VIEW_X-camX_);
		int vy = (VIEW_Y-camY_);
		
		// Enemies (type 1) are drawn only while their x lies within one view width from the
		// stage's left edge; party members only need the on-screen test.
		int paintMidX=apdat_.stageMap_.GetStageLeft();
		int paintWidth=VIEW_W;
		for(int i=0;i<apdat_.battleHumans_.Size();i++){
			game.Human human = apdat_.battleHumans_.ElementAt(i);
			human.draw_ = false;

			// Rough cull box 80 by 85 pixels, standing on the feet and raised by the height z_,
			// tested against the view rectangle in screen space.
			int humanX = (int)human.x_-40;
			int humanY = (int)human.y_ - (int)human.z_ - 80;

			int humanW = 80;
			int humanH = 85;
			
			if(VIEW_X <= vx + humanX + humanW && VIEW_Y <= vy + humanY + humanH
					&& VIEW_X + VIEW_W >= vx + humanX && VIEW_Y + VIEW_H >= vy + humanY){
				if(human.type_ == 0 || (human.type_==1 && paintMidX <= human.x_ && paintMidX + paintWidth >= human.x_)){
					human.draw_ = true;
					human.RecordPosition();
					
					human.UpdatePaintInfo(0, 0);
					continue;
				}
			}
			
			// Culled humans still get UpdatePaintInfo, so their paint data stays current while
			// draw_ stays false.
			human.UpdatePaintInfo(0, 0);
		}

		errLine_ = 100;
		// Layer 1 is not cleared here because it holds the backgrounds that StaticRender rebuilds.
		apdat_.ClearZSortObjects(3);
		apdat_.ClearZSortObjects(0);
		apdat_.ClearZSortObjects(2);
		
		//コンボフィーバーのフレーム処理を更新
		if(apdat_.stageMap_.comboFever_){
			// The banner's alpha is eased from 0 to 255 over the first 20 decrements of
			// BATTLE_COMBO_NUM after fever starts at COMBO_MAX. Once fewer than 20 remain, it is
			// eased by the remaining count instead, so it fades out.
			int comboLevel = (int)apdat_.save_.ints[main.SaveDataManager.BATTLE_COMBO_STEP];
			int frame = kairo.unity.graph.Graph.Easing(0, 255, 20, game.StageMap.COMBO_MAX[comboLevel] - (int)apdat_.save_.ints[main.SaveDataManager.BATTLE_COMBO_NUM], 0);
			if((int)apdat_.save_.ints[main.SaveDataManager.BATTLE_COMBO_NUM] < 20){
				frame = kairo.unity.graph.Graph.Easing(0, 255, 20, (int)apdat_.save_.ints[main.SaveDataManager.BATTLE_COMBO_NUM], 0);
			}
			apdat_.InsertGameObject(0, 2, 0, -9, 129, 0, camX_, 90, 0, -1, frame);
			int w = apdat_.resGame_.seb[130].GetBoundingRect()[2];
			// The second strip scrolls left by 40 pixels a frame and wraps at the sprite width
			// from its bounding rect.
			int x = frame_ * 40 % w;
			apdat_.InsertGameObject(0, 2, 0, -8, 130, 0, camX_ - x, 90, 0, -1, frame);
		}

		//人間以外のオブジェクトの描画
		for(int i=0;i<apdat_.stageMap_.rewards_.Size();i++){
			// Only rewards in states 0, 2 and 4 are drawn; TouchReward moves a collected reward to
			// state 5, which drops it from here.
			kairo.unity.ui.Seb seb = null;
			int sebId = -1;
			int[] rect = null;
			game.Reward reward = apdat_.stageMap_.rewards_.ElementAt(i);
			if(reward.state_!=0 && reward.state_!=2 && reward.state_!=4){
				continue;
			}
			int paintX = (int)reward.x_;
			int paintY = (int)reward.y_ - (int)reward.z_;
			int paintWorldY = (int)(reward.y_);
			int paintAnimFrame = reward.frame_;
			// Depth y+2 sorts a reward just in front of objects at the same y; its ground sprite
			// (seb 33) goes at depth-1 and the rare marker at depth+1.
			int paintDepth = (int)reward.y_ + 2;
			
			int rewardValueMotion = reward.value_;
			int rewardAlph = 255;
			int rewardMatrix = 0;
			// These types share sprite 7, except type 2 (17) and type 4 (21). States 0 and 4 show
			// animation frame 0 and state 2 shows frame 1.
			if(reward.type_==0
				|| reward.type_==7
				|| reward.type_==5
				|| reward.type_==6
				|| reward.type_==2
				|| reward.type_==4
			){
				sebId = 7;
				if(reward.type_==2){
					sebId = 17;
				}
				if(reward.type_==4){
					sebId = 21;
				}
				seb = apdat_.resGame_.seb[sebId];
				if(reward.state_==0){
					paintAnimFrame = 0;
				}else if(reward.state_==4){
					paintAnimFrame = 0;
				}else{
					paintAnimFrame = 1;
				}

				rect = apdat_.GetBRectSeb(seb, paintX, paintY, paintAnimFrame);
				if(VIEW_X <= vx + rect[0] + rect[2] && VIEW_Y <= vy + rect[1] + rect[3]
						&& VIEW_X + VIEW_W >= vx + rect[0] && VIEW_Y + VIEW_H >= vy + rect[1]){
					apdat_.InsertGameObject(0, 2, i, paintDepth, sebId, paintAnimFrame, paintX, paintY, rewardMatrix, -1, rewardAlph);
					apdat_.InsertGameObject(0, 3, i, paintDepth-1, 33, 1, paintX, paintWorldY+3, rewardMatrix, -1, rewardAlph);
					if(reward.IsRare()){
						apdat_.InsertGameObject(0, 3, i, paintDepth+1, 103, 1, paintX, paintY-20, rewardMatrix, -1, rewardAlph);
					}
				}
			
			}else if(reward.type_ == 1){
				if(reward.state_==4){
					// In state 4 the reward blinks: when frame_ is a multiple of alphaInterval its
					// alpha drops to 64. Easing the interval from 10 toward 2 as the reward's
					// frame_ advances makes the blinking faster.
					int alphaInterval = kairo.unity.graph.Graph.Easing(10, 2, 190, paintAnimFrame, 80);
					//Scrollの場合は、点滅で徐々に消える
					if(frame_ % alphaInterval==0){
						rewardAlph = 64;
					}
				}
				sebId = 5;

				seb = apdat_.resGame_.seb[sebId];
				rect = apdat_.GetBRectSeb(seb, paintX, paintY, paintAnimFrame);
				if(VIEW_X <= vx + rect[0] + rect[2] && VIEW_Y <= vy + rect[1] + rect[3]
						&& VIEW_X + VIEW_W >= vx + rect[0] && VIEW_Y + VIEW_H >= vy + rect[1]){
					// Type 1 passes reward.value_ as the z-sort object id and wraps the animation
					// frame by the sprite's frame count.
					apdat_.InsertGameObject(0, 2, rewardValueMotion, paintDepth, sebId, paintAnimFrame%apdat_.resGame_.seb[sebId].GetMaxFrame(), paintX, paintY, rewardMatrix, -1, rewardAlph);
					apdat_.InsertGameObject(0, 3, i, paintDepth-1, 33, 0, paintX, paintWorldY+3, rewardMatrix, -1, rewardAlph);
				}
			}else if(reward.type_ == 8){
				if(reward.state_==4){
					int alphaInterval = kairo.unity.graph.Graph.Easing(10, 2, 190, paintAnimFrame, 80);
					//Scrollの場合は、点滅で徐々に消える
					if(frame_ % alphaInterval==0){
						rewardAlph = 64;
					}
				}
				sebId = 176;
				
				seb = apdat_.resCom_.seb[sebId];
				rect = apdat_.GetBRectSeb(seb, paintX, paintY, paintAnimFrame);
				if(VIEW_X <= vx + rect[0] + rect[2] && VIEW_Y <= vy + rect[1] + rect[3]
						&& VIEW_X + VIEW_W >= vx + rect[0] && VIEW_Y + VIEW_H >= vy + rect[1]){
					apdat_.InsertGameObject(0, 3, rewardValueMotion, paintDepth, sebId, 1, paintX, paintY, rewardMatrix, -1, rewardAlph);
					apdat_.InsertGameObject(0, 3, i, paintDepth-1, 33, 0, paintX, paintWorldY+3, rewardMatrix, -1, rewardAlph);
				}
			}else if(reward.type_ == 3){
				sebId = 102;
				
				seb = apdat_.resCom_.seb[sebId];
				rect = apdat_.GetBRectSeb(seb, paintX, paintY, paintAnimFrame);
				if(VIEW_X <= vx + rect[0] + rect[2] && VIEW_Y <= vy + rect[1] + rect[3]
						&& VIEW_X + VIEW_W >= vx + rect[0] && VIEW_Y + VIEW_H >= vy + rect[1]){
					// Type 3 uses value_ as the animation frame of sprite 102.
					apdat_.InsertGameObject(0, 3, rewardValueMotion, paintDepth, sebId, reward.value_, paintX, paintY, rewardMatrix, -1, rewardAlph);
					apdat_.InsertGameObject(0, 3, i, paintDepth-1, 33, 0, paintX, paintWorldY+3, rewardMatrix, -1, rewardAlph);
				}
			}
		}
		
		for(int i=0;i<apdat_.battleHumans_.Size();i++){
			game.Human human = apdat_.battleHumans_.ElementAt(i);
			data.Character chara = human.GetCharacter();
			
			// UpdateParameter runs for every battle human, including those skipped below.
			human.UpdateParameter();
			
			if(!human.draw_){
				continue;
			}
			// A human is skipped when the sprite id in its first paint entry (element 3, passed as
			// the sprite argument below) is -1.
			if(human.paintInfo_[0][3]==-1){
				continue;
			}
			// Enemies that belong to another stage index, or that stand more than a body width
			// outside the 240-pixel stage span, are not drawn.
			if(human.type_ == 1 && human.stageIndex_ != apdat_.stageMap_.stageIndex_) {
				continue;
			}
			if(human.type_ == 1) {
				if(human.x_ < apdat_.stageMap_.GetStageLeft() - chara.GetBodyWidth()) {
					continue;
				}
				if(human.x_ > apdat_.stageMap_.GetStageLeft() + 240 + chara.GetBodyWidth()) {
					continue;
				}
			}

			int paintY = 120;

			int[] rect = human.GetBoundingRect();
			
			if(kairo.unity.math.KairoMath.CheckHitRect(VIEW_X, VIEW_Y, VIEW_W, VIEW_H, vx+rect[0], vy+rect[1], rect[2], rect[3]) && human.Visible()){
				bool drawHLine = false;
				bool shadow = false;
				
				bool drawHLineFrame = false;
				// HP bars are forced on during the entry, scroll and background-change states;
				// otherwise they show only while hpEffFrame_ is above 0.
				if(state_ == STATE_FEED_IN || state_ == STATE_FEED_IN_WAIT || state_ == STATE_CHANGE_BG_PREPARE || state_ == STATE_CHANGE_BG || state_==STATE_SCROLL_STAGE
					|| state_ == STATE_SCROLL_WAIT
				){
					drawHLineFrame = true;
				}

				// Scans the other humans whose y is not less than this one's, which draw in front
				// of it. An overlap sets shadow. If this human also has a smaller bodySize_ and
				// IsBunshin is false, drawHLine is set and the scan stops.
				for(int j=0;j<apdat_.battleHumans_.Size();j++){
					game.Human other = apdat_.battleHumans_.ElementAt(j);
					if(human == other){
						continue;
					}
					if(!human.Visible()){
						continue;
					}
					if(human.y_ > other.y_){
						continue;
					}
					
					int[] rect1 = other.GetBoundingRect();
					if(kairo.unity.math.KairoMath.CheckHitRect(rect1[0], rect1[1], rect1[2], rect1[3], vx+rect[0], vy+rect[1], rect[2], rect[3])){
						shadow = true;
						if(chara.bodySize_ < other.GetCharacter().bodySize_ && !human.IsBunshin()){
							drawHLine = true;
							break;
						}
					}
				}
			
				for(int j=0;j<human.paintNum_;j++){
					int[] paintInfo = human.paintInfo_[j];
					// An unset object id (-1) is filled with the human's index i before the entry
					// is inserted.
					if(paintInfo[1]==-1){
						paintInfo[1] = i;
					}
					
					int alph = 255;
					int drawMatrix = 0;

					// ターゲット
					if(human==targetEnemy_){
						// The current target gets sprite 136 in layer 3, cycling through the first
						// half of its frames with update_. Other humans get a type-18 entry from
						// the same paint data.
						int animFrame = update_ % (apdat_.resCom_.seb[136].GetMaxFrame()/2);
						apdat_.InsertGameObject(3, 3, 0, paintInfo[2], 136, animFrame, paintInfo[5], paintInfo[6], drawMatrix, -1, alph);
					}else{
						apdat_.InsertGameObject(3, 18, paintInfo[1], paintInfo[2], paintInfo[3], paintInfo[4], paintInfo[5], paintInfo[6], drawMatrix, -1, alph);
					}
					apdat_.InsertGameObject(0, paintInfo[0], paintInfo[1], paintInfo[2], paintInfo[3], paintInfo[4], paintInfo[5], paintInfo[6], 0, -1, 255);
					
					// 体力ゲージ
					if(drawHLineFrame || human.hpEffFrame_ > 0){
						if(human.type_==1){
							apdat_.InsertGameObject(0, 7, human.id_, paintInfo[2]+1, 143, human.GetElement(), paintInfo[5], paintInfo[6] - (int)human.z_, 0, -1, 0);
							if(shadow){
								// When overlapped, the HP bar is also inserted in layer 2 at depth
								// VIEW_H, the layer drawn with the translucent mode.
								apdat_.InsertGameObject(2, 7, human.id_, VIEW_H, 143, human.GetElement(), paintInfo[5], paintInfo[6] - (int)human.z_, 0, -1, 0);
							}
						}
					}

					if(drawHLine){
						// The overlapped smaller human is copied into layer 2 at depth VIEW_H with
						// type 13.
						apdat_.InsertGameObject(2, 13, paintInfo[1], VIEW_H, paintInfo[3], paintInfo[4], paintInfo[5], paintInfo[6], 0);
					}
				}
			}
			
			//吹き出し
			if(human.fukidashiNo_!=-1){
				// Bubbles show only in the interactive states, outside scene mode, with
				// MyConfig.drawFukidashi_ on and a nonzero ints[7]. They sit above the head at
				// depth 180 (paintY+60).
				if(state_==STATE_MAIN || state_ == STATE_FEED_IN_WAIT || state_ == STATE_SCROLL_WAIT){
					if(useArrow && cfg.MyConfig.drawFukidashi_){
						int drawex = human.paintInfo_[0][5];
						int drawey = human.paintInfo_[0][6] - (int)human.z_ - human.GetCharacter().height_;

						if((int)apdat_.save_.ints[7]!=0){
							apdat_.InsertGameObject(0, 0, human.fukidashiTime_, paintY + 60, 0, human.fukidashiNo_, drawex, drawey);
						}
					}
				}
			}
		}
		
		//バレット描画
		for(int i=0;i<apdat_.stageMap_.ballets_.Size();i++){
			// Bullets with sprite -1 are skipped.
			game.Ballet bullet = apdat_.stageMap_.ballets_.ElementAt(i);
			int paintX = (int)bullet.x_;
			int paintY = (int)(bullet.y_ - bullet.z_);
			int paintSeb = bullet.GetSeb(); 
			if(paintSeb==-1){
				continue;
			}
			int animFrame = bullet.GetAnimFrame();

			int alph = 255;
			int matrix = 0;
			
			data.AttackMotionData attackMotion = apdat_.attackMotionData_[bullet.attackId_];
			if(bullet.state_==0){
				// Type-4 bullets use resCom_ sprites in layer 3 at depth y+250; other bullets use
				// resBody_ sprites with object type 14 at depth y+10. Bullets in state 1 draw
				// resGame_ sprite 109 with their own frame_.
				if(attackMotion.balletType_ == 4){
					int[] rect = apdat_.GetBRectSeb(apdat_.resCom_.seb[paintSeb], paintX, paintY, animFrame);
					if(kairo.unity.math.KairoMath.CheckHitRect(VIEW_X, VIEW_Y, VIEW_W, VIEW_H, vx+rect[0], vy+rect[1], rect[2], rect[3])){
						apdat_.InsertGameObject(0, 3, i, (int)bullet.y_ + 240 + 10, paintSeb, animFrame, paintX, paintY, matrix, -1, alph);
					}
				}else{
					int[] rect = apdat_.GetBRectSeb(apdat_.resBody_.seb[paintSeb], paintX, paintY, animFrame);
					if(kairo.unity.math.KairoMath.CheckHitRect(VIEW_X, VIEW_Y, VIEW_W, VIEW_H, vx+rect[0], vy+rect[1], rect[2], rect[3])){
						apdat_.InsertGameObject(0, 14, i, (int)bullet.y_ + 10, paintSeb, animFrame, paintX, paintY, matrix, -1, alph);
					}
				}
			}else if(bullet.state_ == 1){
				int[] rect = apdat_.GetBRectSeb(apdat_.resGame_.seb[109], paintX, paintY, bullet.frame_);
				if(kairo.unity.math.KairoMath.CheckHitRect(VIEW_X, VIEW_Y, VIEW_W, VIEW_H, vx+rect[0], vy+rect[1], rect[2], rect[3])){
					apdat_.InsertGameObject(0, 2, i, (int)bullet.y_ + 10, 109, bullet.frame_, paintX, paintY, matrix, -1, alph);
				}
			}
		}
		
		// Draw order: all of layer 3; layer 0 without bits 0x70 (mask 0x7FFFFF8F); layer 2 with
		// mask 0x2080 under a blend mode, only when ints[7] is nonzero; then layer 0 bits 0x70;
		// and last, except during fade-out, layer 0 bit 1 and this form's effects with mask
		// 0x1000.
		apdat_.DrawZSortObjects(g, 3, int.MaxValue);
		apdat_.DrawZSortObjects(g, 0, kairo.unity.util.BitUtil.Off(int.MaxValue, 0x70));
		if((int)apdat_.save_.ints[7]!=0){
			g.SetRenderMode(1, 96, 159);
			apdat_.DrawZSortObjects(g, 2, 0x2080);
			g.SetRenderMode(0, 255, 0);
		}
		apdat_.DrawZSortObjects(g, 0, 0x70);

		if(state_!=STATE_FEED_OUT){
			apdat_.DrawZSortObjects(g, 0, 0x00000001);
			
			apdat_.DrawEffect(g, 0, 0, 0x1000, effect_);
		}
	}

	/// <summary>
	/// Only sets the qCam fields to Int32.MaxValue.
	/// </summary>
	public void ResetOffscreen(){
		qCamX_ = qCamY_ = Int32.MaxValue;
	}

	public void InitOffscreen(){
		ResetOffscreen();
	}

	/// <summary>
	/// Returns null on an empty queue; callers in this class check Size first.
	/// </summary>
	public int[] GetFirstScript(){
		if(script_.Size() == 0){
		    return null;
		}
		return (int[])script_.FirstElement();
	}

	public void ClearScript(){
		script_.RemoveAllElements();
    }

	public void AddCommandWait(int wait){
		script_.AddElement(new int[]{SCR_WAIT, wait});
	}

	public void AddCommandEvent(int evtId){
		script_.AddElement(new int[]{SCR_EVENT, evtId});
	}

	public void AddCommandScene(int on){
		script_.AddElement(new int[]{SCR_SCENE, on});
	}

	/// <summary>
	/// Prefixes the arguments with SCR_SPECIAL; null is treated as empty, so null gives {3} and {5,
	/// 6} gives {3, 5, 6}.
	/// </summary>
	public void AddCommandSpecial(int[] arg){
		if(arg==null){
			arg = new int[0];
		}
		int[] actionArg = new int[(arg.Length + 1)];
		actionArg[0] = SCR_SPECIAL;
		if(arg.Length > 0){
			java.lang.JSystem.Arraycopy(arg, 0, actionArg, 1, arg.Length);
		}
		script_.AddElement(actionArg);
	}

	/// <summary>
	/// Processes the head of script_. SCENE entries are consumed in a row; a WAIT pushes a wait
	/// form and an EVENT runs its event, and both are removed and end the call. Any other tag stays
	/// queued and ends the call, so at most one WAIT or EVENT runs per call.
	/// </summary>
	public void Script(){
		while(script_.Size() > 0){
			int[] action = GetFirstScript();
			int type = action[0];

			if(type==SCR_WAIT){
				Push(SubForm.MakeWait(action[1]));
				script_.RemoveElementAt(0);
			}else if(type==SCR_EVENT){
				apdat_.ExecEvent(action[1], (string)apdat_.save_.strs[0], (int[])null);
				script_.RemoveElementAt(0);
			}else if(type==SCR_SCENE){
				sceneMode_ = action[1]==1;
				script_.RemoveElementAt(0);
				continue;
			}
			break;
		}
	}

	/// <summary>
	/// Picks the number of sub-steps for this tick, runs apdat_.Update and _update for each, and
	/// records the time taken.
	/// </summary>
	public override bool Update(){
		base.Update();

		if(kairo.common.cfg.Config.DEBUG_CMD_DEV && !kairo.common.cfg.Config.PTW && canvas_.CheckKeyPulse(1)){
			return formMan_.Push(new DebugForm());
		}

		// The finally block in _update and ChangeState both null dialog_, so this matches only
		// while such a dialog is still referenced.
		if(dialog_!=null && dialog_.dialogId_==DLGID_TESTLIMIT){
			formMan_.RemoveAllForms();
			string packageName = kairo.unity.ui.IApplication.GetCurrentApp().GetPackageName();
			packageName = java.lang.StringEx.SubstringJ(packageName, 0, java.lang.StringEx.Length(packageName)-1);
			kairo.unity.ui.Canvas.OpenBrowser("market://details?id="+packageName+"&referrer=utm_source%3Dappli%26utm_medium%3Dhouse_ad%26utm_content%3D"+packageName+"_lite%26utm_campaign%3Dbanner");
			return true;
		}

		loopCounter_ = (loopCounter_+1) % int.MaxValue;

		// save_.ints[8] equal to 1 doubles speed, but only in STATE_MAIN. The debug keys override
		// that: key 16 gives 20 (or 400 with key 32), and key 32 alone, checked last, gives 8.
		int loop = 1;
		if((int)apdat_.save_.ints[8]==1){
			loop = 2;
		}
		if(state_!=STATE_MAIN){
			loop = 1;
		}
		if(kairo.common.cfg.Config.DEBUG_FAST && canvas_.CheckKeyState(16)){
			loop = 20;
			if(canvas_.CheckKeyState(32)){
				loop *= 20;
			}
		}
		if(kairo.common.cfg.Config.DEBUG_FAST && canvas_.CheckKeyState(32)){
			loop = 4;
			if(canvas_.CheckKeyState(32)){
				loop *= 2;
			}
		}

		// While CheckTouch(55) is true (the button DrawBottomBar registers with id 55),
		// subscribers get two sub-steps. Non-subscribers on an uncleared map get a billing form,
		// and the tick ends there.
		if(surface.GameView.GetInstance().CheckTouch(55)){
			if(apdat_.IsSubscriptionBonus()){
				loop = 2;
			}else if(apdat_.stageMap_!=null && !apdat_.stageMap_.IsClearMap()){
				system.form.BillingForm billing = new system.form.BillingForm(2);
				billing.kounyuuMode_ = 1;
				billing.mode_ = 1;
				return Push(billing);
			}
		}

		// A pending skip forces a single sub-step, overriding any speed-up.
		bool skip = touchSkip_;
		touchSkip_ = false;
		if(skip){
			loop = 1;
		}

		long time = java.lang.JSystem.CurrentTimeMillis();
		// The first sub-step always runs; the extra ones run only while Active() is true.
		for(int i=0;i<loop;i++){
			if(i==0 || Active()){
				apdat_.Update(i);
				_update(i, skip);
			}
		}
		_time_update = java.lang.JSystem.CurrentTimeMillis() - time;

		// Play time is updated once per tick, whatever the state.
		system.friend.MyFriend friend = system.friend.MyFriend.GetInstance();
		friend.UpdatePlayTime();
		return true;
	}

	/// <summary>
	/// One simulation step. It restarts the BGM, applies pending dialog results, ticks counters and
	/// passive scripts, runs the state machine and, on the first sub-step only, handles keys and
	/// selections. Returns false when it stops early and the Push or Pop result when it opens or
	/// closes a form.
	/// </summary>
	private bool _update(int frameCount, bool skip){
		errFunc_ = 1;
		errLine_ = 0;

		if(apdat_.resSound_.sound[0].GetState()==3){
			apdat_.PlayBgm(apdat_.bgm_);
		}

		// Dialog outcomes: quitting from the menu (result 0) fades out and marks the loss as
		// confirmed; accepting a continue enters STATE_CONTINUE and saves, and declining confirms
		// the loss. A ticket shortage with at least 150 medals pushes a continue confirmation,
		// otherwise the loss is confirmed; the stage result always fades out.
		if(dialog_!=null){
			try{
				if(dialog_.type_==SubForm.TYPE_MENU_TYUUDAN){
					if(dialog_.result_==0){
						apdat_.PlayJingle(10);
						ChangeState(STATE_FEED_OUT);
						confirmLose_ = true;
					}
				}else if(dialog_.type_==SubForm.TYPE_CONFIRM_CONTINUE){
					if(dialog_.result_==0){
						ChangeState(STATE_CONTINUE);
						try{
							system.BririlinService.GetInstance().SaveAll();
						}catch(System.Exception e){
							if(kairo.common.cfg.Config.PRINT)
								kairo.unity.util.Log.Info(e);
							Push(SubForm.MakeDialog(LT("<0>【<1>】", LT("保存失败")+"\t"+apdat_.saveLine_)));
						}
					}else{
						confirmLose_ = true;
					}
				}else if(dialog_.type_==SubForm.TYPE_TICKET_TARINAI){
					if(apdat_.GetMedal() >= 150){
						dialog_ = new SubForm(SubForm.TYPE_CONFIRM_CONTINUE);
						return Push(dialog_);
					}
					confirmLose_ = true;
				}else if(dialog_.type_==SubForm.TYPE_STAGE_RESULT){
					if(dialog_.result_!=0){
						removeFriend_ = true;
					}
					ChangeState(STATE_FEED_OUT);
				}
			}finally{
				dialog_ = null;
			}
		}

		// Wraps instead of overflowing; states compare frame_ only against small counts.
		frame_ = (frame_+1) % int.MaxValue;

		// These count down from 25 while DrawHPGauge eases the gauges from the old HP to the
		// current HP.
		if(apdat_.stageMap_.enemyHpFrame_ > 0){
			apdat_.stageMap_.enemyHpFrame_--;
		}
		if(apdat_.stageMap_.residentHpFrame_ > 0){
			apdat_.stageMap_.residentHpFrame_--;
		}

		apdat_.UpdatePassiveScript();

		// Extra sub-steps stop here when another form is on top, so speed-ups never advance the
		// battle behind a dialog.
		if(frameCount > 0 && formMan_.GetTopForm()!=this){
			return false;
		}

		int depthMask = int.MaxValue;
		apdat_.UpdateEffect(apdat_.effect_, depthMask);
		apdat_.UpdateEffect(effect_, depthMask);

		// Measured once per tick: the clamp keeps diffKeyTime_ between 0 and 1000 ms even after a
		// pause or a clock jump.
		if(frameCount==0){
			long now = java.lang.JSystem.CurrentTimeMillis();
			diffKeyTime_ = main.AppData.Clamp(now - lastKeyTime_, 0L, 1000L);
			lastKeyTime_ = now;
			apdat_.drawCounter_ = (apdat_.drawCounter_+1) % int.MaxValue;
		}

		// The condition lists all ten states, so the block runs for any state set through
		// ChangeState.
		if(state_==STATE_MAIN || state_==STATE_NEXT_STAGE || state_==STATE_SCROLL_STAGE || state_==STATE_FEED_IN_WAIT || state_==STATE_SCROLL_WAIT
			|| state_==STATE_FEED_IN || state_==STATE_FEED_OUT || state_==STATE_CHANGE_BG_PREPARE || state_==STATE_CHANGE_BG || state_==STATE_CONTINUE
		){
			if(state_==STATE_MAIN || state_==STATE_FEED_IN_WAIT || state_==STATE_SCROLL_WAIT){
				if(!IsLose()){
					// Event ids from 300 up are checked in interactive states while not lost. The
					// first event that has not run and whose terms pass is executed, and the step
					// ends. Finish resets the counts of these events, so they can fire again in
					// the next battle.
					for(int i=300;i<apdat_.eventData_.Length;i++){
						if(apdat_.eventData_[i]==null || apdat_.CheckAlreadyEvent(apdat_.eventData_[i].id_)){
							continue;
						}
						if(apdat_.CheckTermScript(apdat_.eventData_[i].termsScript_, (int[])null)){
							apdat_.ExecEvent(apdat_.eventData_[i].id_, (string)null, (int[])null);
							return false;
						}
					}
				}
			}

			Script();

			// Each delay event loses one wait per step. When it reaches 0 it is removed, with i
			// and count stepped back so the next element is not skipped, and its script runs with
			// save_.ints[5] set to its rideChara_.
			for(int count = apdat_.delayEvents_.Size(), i = 0; i < count; i++){
				game.DelayEvent delay = (game.DelayEvent)apdat_.delayEvents_.ElementAt(i);
				if(delay.hour_ != -1){
					delay.hour_ = -1;
				}
				delay.wait_--;
				if(delay.wait_ <= 0){
					apdat_.delayEvents_.RemoveElementAt(i);
					i--;
					count--;
					apdat_.save_.ints[5] = (kairo.unity.util.SecureInt)delay.rideChara_;
					apdat_.ExecuteScript(apdat_.GetDelayScript(delay.delayId_), true, delay.args_, delay.argi_, delay.line_);
				}
			}

			// Sprites 0 and 1 advance once per tick, not once per sub-step.
			if(frameCount==0){
				apdat_.resCom_.seb[0].Frame();
				apdat_.resCom_.seb[1].Frame();
			}

			// The leader's attack target may be null, in which case the marker and skill targeting
			// fall back as described where they are used.
			if(targetEnemy_==null || !targetEnemy_.Visible() || targetEnemy_.GetHp() <= 0){
				targetEnemy_ = apdat_.stageMap_.GetResidentLeader().GetAttackTarget();
			}

			// Main-only timers: frameSecond_ counts up, and the limit counts down unless the
			// battle is lost or finished or has no limit. Fever counts BATTLE_COMBO_NUM down, and
			// at 0 it ends fever and resets the combo step.
			if(state_==STATE_MAIN){
				frameSecond_++;
				if(!IsLose() && !IsStageFinish() && nokoriSecondFrame_ > 0){
					nokoriSecondFrame_--;
				}

				if(apdat_.stageMap_.comboFever_ && (int)apdat_.save_.ints[main.SaveDataManager.BATTLE_COMBO_NUM] > 0){
					apdat_.save_.ints[main.SaveDataManager.BATTLE_COMBO_NUM]--;
					if((int)apdat_.save_.ints[main.SaveDataManager.BATTLE_COMBO_NUM]==0){
						apdat_.stageMap_.comboFever_ = false;
						apdat_.save_.ints[main.SaveDataManager.BATTLE_COMBO_STEP] = (kairo.unity.util.SecureInt)0;
					}
				}

				for(int i=0;i<syouhiItemsFrame_.Length;i++){
					if(syouhiItemsFrame_[i] > 0){
						syouhiItemsFrame_[i]--;
					}
				}

				// Reaching exactly 0 kills the residents; the -1 of an unlimited map never
				// matches.
				if(state_==STATE_MAIN && nokoriSecondFrame_==0 && !IsLose()){
					apdat_.stageMap_.KillResident();
				}

				// One-time events: 32 on first main frame, 38 and 33 on stage index 1, 36 once the
				// combo step reaches 1, and 37 when party HP falls below half while above 0 (for
				// example hpMax 1000 and hp 499).
				if(!apdat_.CheckAlreadyEvent(32)){
					apdat_.ExecEvent(32, (string)null, (int[])null);
				}
				if(!apdat_.CheckAlreadyEvent(38) && apdat_.stageMap_.stageIndex_==1){
					apdat_.ExecEvent(38, (string)null, (int[])null);
					apdat_.ExecEvent(33, (string)null, (int[])null);
				}
				if(!apdat_.CheckAlreadyEvent(36) && (int)apdat_.save_.ints[main.SaveDataManager.BATTLE_COMBO_STEP] >= 1){
					apdat_.ExecEvent(36, (string)null, (int[])null);
				}
				if(!apdat_.CheckAlreadyEvent(37)){
					int hpMax = apdat_.stageMap_.GetStageResidentsTotalHPMax();
					int hp = apdat_.stageMap_.GetStageResidentsTotalHP();
					if(hp < hpMax/2 && hp > 0){
						apdat_.ExecEvent(37, (string)null, (int[])null);
					}
				}
			}

			// A confirmed loss fades out at once. An unconfirmed one counts finishStageWait_ down
			// and, at 0, reloads it and pushes the continue dialog, 120 frames after a full
			// countdown.
			if(state_==STATE_MAIN || state_==STATE_NEXT_STAGE || state_==STATE_CHANGE_BG_PREPARE){
				bool lose = IsLose();
				if(lose && confirmLose_){
					apdat_.PlayJingle(10);
					ChangeState(STATE_FEED_OUT);
				}else if(lose && !confirmLose_){
					finishStageWait_--;
					if(finishStageWait_ <= 0){
						finishStageWait_ = STAGE_WAIT_FRAME;
						dialog_ = new SubForm(SubForm.TYPE_CONFIRM_CONTINUE);
						return Push(dialog_);
					}
				}
			}

			if(state_==STATE_MAIN){
				// Only stage scripts whose first element is nonzero count as pending;
				// nextStageWait_ grows only when the stage is finished and none are pending.
				bool stageFinish = apdat_.stageMap_.IsStageFinish(apdat_.stageMap_.stageIndex_);
				int scriptCount = 0;
				for(int i=0;i<apdat_.stageMap_.script_.Size();i++){
					int[] script = apdat_.stageMap_.script_.ElementAt(i);
					if(script[0]!=0){
						scriptCount++;
					}
				}
				if(stageFinish && scriptCount==0){
					nextStageWait_++;
				}
				if(stageFinish && nextStageWait_ > 10){
					if(apdat_.stageMap_.IsLastStage()){
						// clearMap_ is set right after, so the clear jingle plays once even though
						// this branch runs every frame.
						if(!clearMap_){
							apdat_.PlayJingle(7);
						}
						clearMap_ = true;
						// The >0 guard stops the countdown at 0, so the result dialog is pushed
						// once.
						if(finishStageWait_ > 0){
							finishStageWait_--;
							if(finishStageWait_ <= 0){
								dialog_ = new SubForm(SubForm.TYPE_STAGE_RESULT);
								return Push(dialog_);
							}
						}
					}else if(state_!=STATE_NEXT_STAGE){
						nextStageWait_ = 0;
						ChangeState(STATE_NEXT_STAGE);
						for(int i=0;i<apdat_.battleHumans_.Size();i++){
							game.Human human = apdat_.battleHumans_.ElementAt(i);
							if(human.type_!=0){
								continue;
							}
							if(human.IsPiyoPiyo()){
								human.RemoveStageItemByItemKouka(20);
							}
						}
						apdat_.stageMap_.ballets_.RemoveAllElements();
					}
				}
			}else if(state_==STATE_SCROLL_STAGE){
				// On the first frame, living party members drop their targets and scripts, then
				// walk to their formation cells in the next stage area. The enemy gauge's old HP
				// and the BGM are refreshed.
				if(frame_==1){
					for(int i=0;i<apdat_.battleHumans_.Size();i++){
						game.Human human = apdat_.battleHumans_.ElementAt(i);
						if(human.type_!=0){
							continue;
						}
						if(!human.Visible() || human.GetHp() <= 0){
							continue;
						}
						human.target_ = null;
						human.lock_ = null;
						human.UpdateAttackMotion(false, false, false, -1);
						human.ClearScript();
						human.ChangeState(0);
						human.AddCommandFlagOn(1);
						int[] cell = apdat_.stageMap_.GetCellLocation(
							apdat_.stageMap_.GetStageLeft() + game.StageMap.CHARA_POS[i%game.StageMap.CHARA_POS.Length][0],
							123 + game.StageMap.CHARA_POS[i%game.StageMap.CHARA_POS.Length][1]
						);
						int[] center = apdat_.stageMap_.GetCellCenter(cell[0], cell[1]);
						// Members beyond the CHARA_POS table reuse its cells, shifted by a
						// DAMAGE_POS offset so they do not stack.
						if(i >= game.StageMap.CHARA_POS.Length){
							center[0] += game.Human.DAMAGE_POS[i%game.Human.DAMAGE_POS.Length][0];
							center[1] += game.Human.DAMAGE_POS[i%game.Human.DAMAGE_POS.Length][1];
						}
						human.AddCommandMove2(center[0], center[1], 0);
						human.AddCommandFlagOff(1);
						human.AddCommandState(16);
					}
					apdat_.stageMap_.enemyOldHp_ = apdat_.stageMap_.GetStageEnemiesTotalHP(apdat_.stageMap_.stageIndex_);
					apdat_.bgm_ = apdat_.stageMap_.GetBGM();
				}else if(frame_ > 2){
					int left = GetCameraLeft();
					if(camX_ < left){
						int max = GetCameraLeft() + VIEW_W;
						camX_ = main.AppData.ClampMax(camX_+8, max);
					}else{
						bool arrived = true;
						for(int i=0;i<apdat_.battleHumans_.Size();i++){
							game.Human human = apdat_.battleHumans_.ElementAt(i);
							if(human.type_!=0){
								continue;
							}
							if(!human.Visible() || human.GetHp() <= 0){
								continue;
							}
							if(human.state_!=16){
								arrived = false;
								break;
							}
						}
						// On the last stage the move to STATE_SCROLL_WAIT waits for bossWait_ to
						// exceed 40.
						if(arrived){
							if(apdat_.stageMap_.IsLastStage()){
								bossWait_++;
							}
							if(!apdat_.stageMap_.IsLastStage() || bossWait_ > 40){
								ChangeState(STATE_SCROLL_WAIT);
							}
						}
					}
				}
			}else if(state_==STATE_CHANGE_BG_PREPARE){
				// First frame: living party members are frozen in state 16 with bit 1024 set while
				// the screen fades to black.
				if(frame_==1){
					for(int i=0;i<apdat_.battleHumans_.Size();i++){
						game.Human human = apdat_.battleHumans_.ElementAt(i);
						if(human.type_!=0){
							continue;
						}
						if(!human.Visible() || human.GetHp() <= 0){
							continue;
						}
						human.target_ = null;
						human.lock_ = null;
						human.UpdateAttackMotion(false, false, false, -1);
						human.ClearScript();
						human.ChangeState(16);
						human.flag_ = kairo.unity.util.BitUtil.On(human.flag_, 1024);
					}
					apdat_.stageMap_.enemyOldHp_ = apdat_.stageMap_.GetStageEnemiesTotalHP(apdat_.stageMap_.stageIndex_);
				}else if(frame_ >= CHANGE_BG_FRAME){
					apdat_.stageMap_.ToNextStage();
					for(int i=0;i<apdat_.battleHumans_.Size();i++){
						game.Human human = apdat_.battleHumans_.ElementAt(i);
						if(human.type_!=0){
							continue;
						}
						if(!human.Visible() || human.GetHp() <= 0){
							continue;
						}
						human.ClearScript();
						int[] cell = apdat_.stageMap_.GetCellLocation(
							apdat_.stageMap_.GetStageLeft() + game.StageMap.CHARA_POS[i%game.StageMap.CHARA_POS.Length][0],
							123 + game.StageMap.CHARA_POS[i%game.StageMap.CHARA_POS.Length][1]
						);
						int[] center = apdat_.stageMap_.GetCellCenter(cell[0], cell[1]);
						human.x_ = center[0] - 30;
						human.y_ = center[1];
						human.flag_ = kairo.unity.util.BitUtil.Off(human.flag_, 1);
						human.ChangeState(0);
						human.ClearScript();
						human.AddCommandMove2(center[0], center[1], 0);
						human.AddCommandState(16);
					}
					int left = GetCameraLeft();
					int max = left + VIEW_W;
					camX_ = main.AppData.ClampMax(left, max);
					ResetOffscreen();
					ChangeState(STATE_CHANGE_BG);
					if(apdat_.stageMap_.IsLastStage()){
						// On the last stage a boss banner effect is added, centred for a 123-pixel
						// width: VIEW_W 240 gives x 58.
						apdat_.AddEffectStrBoss(effect_, (VIEW_W - 123)/2, 73, 20);
					}
				}
			}else if(state_==STATE_CHANGE_BG){
				// First frame: the BGM is switched. Rewards in states 0 and 4 go to state 3, which
				// MakeZSortMain and GetReward ignore.
				if(frame_==1){
					apdat_.bgm_ = apdat_.stageMap_.GetBGM();
					for(int i=0;i<apdat_.stageMap_.rewards_.Size();i++){
						game.Reward reward = apdat_.stageMap_.rewards_.ElementAt(i);
						if(reward.state_==0 || reward.state_==4){
							reward.ChangeState(3);
						}
					}
				}else if(frame_ >= CHANGE_BG_FRAME){
					bool arrived = true;
					for(int i=0;i<apdat_.battleHumans_.Size();i++){
						game.Human human = apdat_.battleHumans_.ElementAt(i);
						if(human.type_!=0){
							continue;
						}
						if(!human.Visible() || human.GetHp() <= 0){
							continue;
						}
						// Arrival here also requires an empty movement script, since the walk-in
						// was queued during the black screen.
						if(human.script_.Size() > 0 || human.state_!=16){
							arrived = false;
							break;
						}
					}
					if(arrived){
						if(apdat_.stageMap_.IsLastStage()){
							bossWait_++;
						}
						if(!apdat_.stageMap_.IsLastStage() || bossWait_ > 40){
							ChangeState(STATE_SCROLL_WAIT);
						}
					}
				}
			}else if(state_==STATE_SCROLL_WAIT){
				// After 4 frames living members are released (bit 1024 cleared, state 0, attack
				// motion restarted with a random flag), the map finishes its stage change, and
				// play resumes.
				if(frame_ >= 4){
					for(int i=0;i<apdat_.battleHumans_.Size();i++){
						game.Human human = apdat_.battleHumans_.ElementAt(i);
						if(human.type_!=0){
							continue;
						}
						if(!human.Visible() || human.GetHp() <= 0){
							continue;
						}
						human.flag_ = kairo.unity.util.BitUtil.Off(human.flag_, 1024);
						human.ChangeState(0);
						human.UpdateAttackMotion(true, true, main.AppData.Random4battle(2)==0, -1);
					}
					apdat_.stageMap_.ToNextStageFinal();
					ChangeState(STATE_MAIN);
				}
			}else if(state_==STATE_FEED_IN_WAIT){
				// After 4 frames the party is released, except clones at 0 HP. Living visible
				// enemies on the current stage are started.
				if(frame_ >= 4){
					for(int i=0;i<apdat_.battleHumans_.Size();i++){
						game.Human human = apdat_.battleHumans_.ElementAt(i);
						if(human.type_==0){
							if(human.IsBunshin() && human.GetHp() <= 0){
								continue;
							}
							human.flag_ = kairo.unity.util.BitUtil.Off(human.flag_, 1024);
							human.ChangeState(0);
						}else{
							if(human.GetHp() <= 0 || !human.Visible()){
								continue;
							}
							if(human.stageIndex_==apdat_.stageMap_.stageIndex_){
								apdat_.stageMap_.StartEnemy(human);
							}
						}
					}
					ChangeState(STATE_MAIN);
				}
			}else if(state_==STATE_FEED_IN || state_==STATE_CONTINUE){
				// After 60 frames the fade-in ends once every party member has an empty script and
				// is in state 16.
				if(frame_ >= FEED_IN_OUT_FRAME){
					bool ready = true;
					for(int i=0;i<apdat_.editResidents_.Length;i++){
						game.Human human = apdat_.editResidents_[i];
						if(human==null){
							continue;
						}
						if(human.script_.Size()!=0 || human.state_!=16){
							ready = false;
							break;
						}
					}
					if(ready){
						ChangeState(STATE_FEED_IN_WAIT);
					}
				}
			}else if(state_==STATE_FEED_OUT && frame_ >= FEED_IN_OUT_FRAME){
				return Pop();
			}

			if(state_==STATE_NEXT_STAGE && !apdat_.CheckAlreadyEvent(51)){
				apdat_.ExecEvent(51, (string)null, (int[])null);
			}

			// The map updates on every sub-step that reaches this point, whatever the state.
			apdat_.stageMap_.Update();

			// When the combo window runs out, the count and the accumulated damage reset.
			if(state_==STATE_MAIN && apdat_.stageMap_.comboFrame_ > 0){
				apdat_.stageMap_.comboFrame_--;
				if(apdat_.stageMap_.comboFrame_==0){
					apdat_.stageMap_.comboNum_ = 0;
					apdat_.stageMap_.comboDamage_ = 0;
				}
			}

			bool lastEnemyDied = apdat_.stageMap_.IsLastEnemyDied();
			if(lastEnemyDied){
				lastEnemyDieFrameCount_++;
			}
			// After the last enemy dies, human updates are held for the first 9 counts. From 10 to
			// 79 they run only when the count mod 5 is 4 (14, 19, … 79), which makes a slow-motion
			// effect; from 81 on they run every frame.
			bool slowMotionWait = lastEnemyDied && (lastEnemyDieFrameCount_ < 10 || lastEnemyDieFrameCount_ % 5 != 4 && lastEnemyDieFrameCount_ < 80);

			// A positive stopUpdateHumanFrame_ freezes all human updates, including the closing
			// poses, and counts down.
			if(apdat_.stageMap_.stopUpdateHumanFrame_ > 0){
				apdat_.stageMap_.stopUpdateHumanFrame_--;
			}else if(!slowMotionWait){
				// At count 80 the living party is sorted by x (ties keep slot order) and lined up
				// facing the centre instead of updating.
				if(lastEnemyDieFrameCount_==80){
					java.util.Vector<game.Human> lineup = new java.util.Vector<game.Human>();
					for(int i=0;i<apdat_.editResidents_.Length;i++){
						if(apdat_.editResidents_[i]==null){
							continue;
						}
						game.Human human = apdat_.editResidents_[i];
						if(!human.Visible() || human.GetHp() <= 0){
							continue;
						}
						bool inserted = false;
						for(int j=0;j<lineup.Size();j++){
							game.Human other = lineup.ElementAt(j);
							if(human.x_ < other.x_){
								lineup.InsertElementAt(human, j);
								inserted = true;
								break;
							}
						}
						if(!inserted){
							lineup.AddElement(human);
						}
					}
					int spacing = 40;
					// Centres the line on the stage's left edge +120 at 40-pixel spacing; 4
					// members give startX = left+120-60, so they stand at left+60, 100, 140 and
					// 180.
					int startX = apdat_.stageMap_.GetStageLeft() + 120 - 40 * (lineup.Size() - 1) / 2;
					int lineY = 155;
					for(int i=0;i<lineup.Size();i++){
						game.Human human = lineup.ElementAt(i);
						human.target_ = null;
						human.lock_ = null;
						human.ClearScript();
						human.ChangeState(0);
						human.AddCommandFlagOn(1);
						human.AddCommandMove2(startX + i * spacing, lineY, 0);
						// Members left of centre get direction 1 and the rest direction 2.
						int dir = 2;
						if(startX + i * spacing < apdat_.stageMap_.GetStageLeft() + 120){
							dir = 1;
						}
						human.AddCommandRotate(dir);
						human.AddCommandFlagOff(1);
						human.AddCommandState(16);
					}
				}else if(finishStageWait_==80){
					java.util.Vector<game.Human> lineup = new java.util.Vector<game.Human>();
					for(int i=0;i<apdat_.editResidents_.Length;i++){
						if(apdat_.editResidents_[i]==null){
							continue;
						}
						game.Human human = apdat_.editResidents_[i];
						if(human.type_!=0){
							continue;
						}
						if(!human.Visible() || human.GetHp() <= 0){
							continue;
						}
						bool inserted = false;
						for(int j=0;j<lineup.Size();j++){
							game.Human other = lineup.ElementAt(j);
							if(human.x_ < other.x_){
								lineup.InsertElementAt(human, j);
								inserted = true;
								break;
							}
						}
						if(!inserted){
							lineup.AddElement(human);
						}
					}
					for(int i=0;i<lineup.Size();i++){
						game.Human human = lineup.ElementAt(i);
						human.AddCommandState(17);
						human.attackId_ = human.GetCharacter().GetAttackMotionArray(false)[0][1];
						human.attackWait_ = 0;
					}
					apdat_.stageMap_.ballets_.RemoveAllElements();
				}else{
					// Normal step: every human runs Control, then every human runs Update. The two
					// phases are timed into MyConfig.t0_ and t1_, and stage items tick only for
					// living humans during an active main stage.
					long time = java.lang.JSystem.CurrentTimeMillis();
					long current = 0L;
					for(int i=0;i<apdat_.battleHumans_.Size();i++){
						game.Human human = apdat_.battleHumans_.ElementAt(i);
						human.Control();
					}
					current = java.lang.JSystem.CurrentTimeMillis();
					cfg.MyConfig.t0_ = current - time;
					time = current;

					for(int i=0;i<apdat_.battleHumans_.Size();i++){
						game.Human human = apdat_.battleHumans_.ElementAt(i);
						human.Update();
						human.UpdateEffect();
						if(!human.Visible() || human.GetHp() <= 0){
							continue;
						}
						if(state_==STATE_MAIN && !apdat_.stageMap_.IsStageFinish(apdat_.stageMap_.stageIndex_)){
							human.UpdateStageItem();
						}
					}

					if(state_==STATE_MAIN && !apdat_.stageMap_.IsStageFinish(apdat_.stageMap_.stageIndex_)){
						// Every 300 frames of an active main stage, passive recovery runs.
						kaihukuFrame_ = (kaihukuFrame_+1) % int.MaxValue;
						if(kaihukuFrame_ % 300==0){
							int hpRecovery = 0;
							int mpRecovery = 0;
							for(int i=0;i<apdat_.editResidents_.Length;i++){
								if(apdat_.editResidents_[i]==null){
									continue;
								}
								game.Human human = apdat_.editResidents_[i];
								// Only party members in states 0, 2 or 25 recover. Abilities 11
								// and 12 apply their linked item at the ability's value, and the
								// totals are shown as numbers.
								if(human.state_==0 || human.state_==2 || human.state_==25){
									if(human.ExistNouryoku(11)){
										data.StageItemData item = apdat_.stageItemData_[human.GetNouryokuByType(11).GetData().item_];
										apdat_.stageMap_.UseItem(item, human, null, null, true, human.GetNouryokuValue(11), false);
										hpRecovery += human.GetNouryokuValue(11);
									}
									if(human.ExistNouryoku(12)){
										data.StageItemData item = apdat_.stageItemData_[human.GetNouryokuByType(12).GetData().item_];
										apdat_.stageMap_.UseItem(item, human, null, null, true, human.GetNouryokuValue(12), false);
										mpRecovery += human.GetNouryokuValue(12);
									}
								}
							}
							if(hpRecovery > 0){
								apdat_.AddEffectNumPlusMinus(apdat_.frmStage_.effect_, hpRecovery, 25, surface.GameView.GetInstance().GetGameWidth()/2 - 20, 2, 4, 10);
							}
							if(mpRecovery > 0){
								apdat_.AddEffectNumPlusMinus(apdat_.frmStage_.effect_, mpRecovery, 25, 81 + main.AppData.GetFig(mpRecovery) * 6, 28, 1, 10);
							}
						}
					}

					current = java.lang.JSystem.CurrentTimeMillis();
					cfg.MyConfig.t1_ = current - time;
					time = current;

					// Bullets update after all humans have moved.
					apdat_.stageMap_.UpdateBallet();
				}
			}

			// Input and popups are handled once per tick, not once per sub-step.
			if(frameCount==0){
				if(state_!=STATE_FEED_IN && state_!=STATE_CONTINUE && popup_.Size() > 0 && formMan_.GetTopForm()==this){
					UpdatePopup(popup_);
				}

				// Keys cycle the tactics index with wraparound: with 5 entries and index 0, the
				// previous key gives (0-1+5)%5 = 4.
				if(canvas_.CheckKeyPulse(0x10000)){
					apdat_.save_.ints[27] = (kairo.unity.util.SecureInt)(((int)apdat_.save_.ints[27] - 1 + apdat_.sakusenData_.Length) % apdat_.sakusenData_.Length);
				}else if(canvas_.CheckKeyPulse(0x40000)){
					apdat_.save_.ints[27] = (kairo.unity.util.SecureInt)(((int)apdat_.save_.ints[27] + 1 + apdat_.sakusenData_.Length) % apdat_.sakusenData_.Length);
				}else if(canvas_.CheckKeyPulse(0x100000) && !IsLose()){
					if(state_==STATE_MAIN || state_==STATE_NEXT_STAGE){
						if(select_==1000){
							dialog_ = new SubForm(SubForm.TYPE_MENU_TYUUDAN);
							return Push(dialog_);
						}
						// Fever needs combo step 1 or more. It fills BATTLE_COMBO_NUM to that
						// step's COMBO_MAX, zeroes every member's attack wait, and removes item
						// effects 20 and 23.
						if(select_==1100){
							if((int)apdat_.save_.ints[main.SaveDataManager.BATTLE_COMBO_STEP] >= 1){
								apdat_.save_.ints[main.SaveDataManager.BATTLE_COMBO_NUM] = (kairo.unity.util.SecureInt)game.StageMap.COMBO_MAX[(int)apdat_.save_.ints[main.SaveDataManager.BATTLE_COMBO_STEP]];
								apdat_.stageMap_.comboFever_ = true;
								for(int i=0;i<apdat_.editResidents_.Length;i++){
									if(apdat_.editResidents_[i]==null){
										continue;
									}
									apdat_.editResidents_[i].attackWait_ = 0;
									apdat_.editResidents_[i].RemoveStageItemByItemKouka(20);
									apdat_.editResidents_[i].RemoveStageItemByItemKouka(23);
								}
							}
						}else{
							if(select_==200){
								select_ = 0;
								return Push(new SubForm(SubForm.TYPE_SAKUSEN_LIST));
							}
							// 300+i selects item slot i. It is used only if that slot exists and
							// has not been used; during fever, items with effect 26 are refused
							// with a message.
							if(select_ >= 300){
								int itemIndex = select_ - 300;
								select_ = 0;
								if(itemIndex < apdat_.editStageItem_.Size() && !syouhiItems_[itemIndex]){
									data.StageItemData item = apdat_.editStageItem_.ElementAt(itemIndex);
									if(apdat_.stageMap_.comboFever_ && item.CheckItemKouka(26)){
										return Push(SubForm.MakeDialog("FEVER时\n无法使用选择的道具。"));
									}
									// Items are applied through the leader. Success marks the slot
									// used and starts its timer. Failure shows a message for items
									// with effect 27 or 28 (no fighter or friend to call) and
									// otherwise does nothing.
									bool used = apdat_.stageMap_.UseItem(item, apdat_.stageMap_.GetResidentLeader(), null, null, true, -1, false);
									if(used){
										syouhiItems_[itemIndex] = true;
										if(item.frame_ > 0){
											syouhiItemsFrame_[itemIndex] = item.frame_;
										}
									}else{
										if(item.CheckItemKouka(27)){
											return Push(SubForm.MakeDialog("没有可叫出的\n斗士。"));
										}
										if(item.CheckItemKouka(28)){
											return Push(SubForm.MakeDialog("没有可叫出的\n好友。"));
										}
									}
								}
							}
						}
					}

					// 100+i selects resident i. Code 1100 also reaches here, since it is not
					// cleared above; its index 1000 fails the bounds check, but select_ is still
					// reset.
					if(state_==STATE_MAIN && select_ >= 100){
						int residentIndex = select_ - 100;
						select_ = 0;
						if(residentIndex < apdat_.editResidents_.Length && apdat_.editResidents_[residentIndex]!=null){
							game.Human resident = apdat_.editResidents_[residentIndex];
							game.Human target = targetEnemy_;
							// The target falls back from targetEnemy_ to the resident's own target
							// and then to GetAttackTarget, and the skill is used only if one is
							// found and no skill is already running.
							if(target==null){
								target = resident.target_;
							}
							if(target==null){
								target = resident.GetAttackTarget();
							}
							if(target!=null && !resident.IsSkill()){
								resident.LockTarget(target);
								resident.SetTarget(target);
								resident.UseSkill(target);
							}
						}
					}
				}
			}
		}

		apdat_.UpdatePopupMessage();

		errFunc_ = -1;
		errLine_ = -1;
		return true;
	}

	/// <summary>
	/// Draws nothing while any form above this one is not a SubForm with id 4, or is a SubForm
	/// whose configData_ entry [3] is not -1. Otherwise it draws inside a GL render pair, logs
	/// errLine_ on failure in debug builds and rethrows.
	/// </summary>
	public override void Draw(kairo.unity.ui.Graphics g){
		base.Draw(g);

		bool covered = false;
		for(int index = FormManager.GetInstance().GetFormIndex(this), i = FormManager.GetInstance().GetFormsNum()-1; i > index; i--){
			kairo.unity.form.FormBase upper = FormManager.GetInstance().GetForm(i);
			if(upper.GetId()!=4){
				covered = true;
				break;
			}
			SubForm dialog = (SubForm)upper;
			if(SubForm.configData_[dialog.type_][3]!=-1){
				covered = true;
				break;
			}
		}
		if(covered){
			return;
		}

		long time = java.lang.JSystem.CurrentTimeMillis();
		g.BeginGLRender(true);
		try{
			_draw(g);
		}catch(System.Exception){
			if(kairo.common.cfg.Config.DEBUG){
				kairo.unity.util.Log.Info("errLine="+errLine_, null);
			}
			throw;
		}
		// Autosave info is drawn only when this form is on top.
		if(apdat_.IsTopForm(this)){
			apdat_.DrawAutoSaveInfo(g);
		}
		g.EndGLRender(false);
		_time_draw = java.lang.JSystem.CurrentTimeMillis() - time;

		if(kairo.common.cfg.Config.SHOW_DEBUG && surface.GamePad.debugButtonMode_==1 && !formMan_.IsCapturing()){
			apdat_.DrawNumImage(g, 30, java.lang.JString.ValueOf(state_), 2, 57);
			apdat_.DrawNumImage(g, 30, java.lang.JString.ValueOf(_time_update), 2, 66);
			apdat_.DrawNumImage(g, 30, java.lang.JString.ValueOf(_time_draw), 2, 75);
			apdat_.DrawNumImage(g, 30, java.lang.JString.ValueOf(_time_dynamics_render), 2, 84);
			apdat_.DrawNumImage(g, 30, java.lang.JString.ValueOf(_time_static_render), 2, 93);
		}
	}

	/// <summary>
	/// Draws the screen in order: the view touch area, the frames and offscreen image, an optional
	/// debug grid, state overlays and banners, the bottom bar, buttons and popups.
	/// </summary>
	public void _draw(kairo.unity.ui.Graphics g){
		errFunc_ = 2;
		errLine_ = 0;

		// Nothing is drawn while frmGame_ is on top.
		if(formMan_.GetTopForm()==apdat_.frmGame_){
			return;
		}

		bool lastEnemyDied = apdat_.stageMap_.IsLastEnemyDied();
		if(state_==STATE_MAIN || state_==STATE_NEXT_STAGE){
			if(state_!=STATE_MAIN || !lastEnemyDied){
				// Touch 17 covers the view while the battle runs, or in STATE_NEXT_STAGE. After
				// the first touch it grows to a 2000-pixel square, so a drag that leaves the view
				// keeps reporting to OnTouchCamera.
				if(view_.CheckFirstTouch(17)){
					surface.GameView.AddTouch(g, 17, -1000, -1000, 2000, 2000, 0, kairo.unity.surface.TouchOption.Drag(1, 1).Flag(40));
				}else{
					surface.GameView.AddTouch(g, 17, VIEW_X, VIEW_Y, VIEW_W, VIEW_H, 0, kairo.unity.surface.TouchOption.Drag(1, 1));
				}
			}
		}

		g.ClearClip();
		kairo.unity.ui.Seb.ClearClip();

		// The same frame sprite is clipped twice: once to the strip above VIEW_Y, and once to the
		// area below VIEW_Y+298, where the bottom bar ends.
		int frameHeight = apdat_.resInterface_.seb[50].GetBoundingRect(6)[3];
		g.ClipRect(VIEW_X, 0, VIEW_W, VIEW_Y, true);
		apdat_.resInterface_.seb[50].DrawFrame(g, VIEW_X, 0, apdat_.resInterface_.img, 6, -1);
		g.PopClip();

		// Copies a 240 by 260 region of the offscreen to the view origin.
		g.DrawImage(offGameScreen_.Image, (float)VIEW_X, (float)VIEW_Y, VIEW_X, VIEW_Y, 240, 260);

		int bottomTop = VIEW_Y + BG_HEIGHT + CHARA_PANEL_HEIGHT + 38 + 38;
		g.ClipRect(VIEW_X, bottomTop, VIEW_W, view_.GetGameHeight() - bottomTop, true);
		apdat_.resInterface_.seb[50].DrawFrame(g, VIEW_X, view_.GetGameHeight() - frameHeight, apdat_.resInterface_.img, 6, -1);
		g.PopClip();

		g.ClearClip();
		kairo.unity.ui.Seb.ClearClip();

		if(surface.GamePad.GetInstance().visibleTouchRange_){
			int vx = VIEW_X - camX_;
			int vy = VIEW_Y - camY_;
			for(int row=0;row<apdat_.stageMap_.mapchips_.Length;row++){
				for(int col=0;col<apdat_.stageMap_.mapchips_[row].Length;col++){
					// Debug grid of 30 by 12 cells, each row shifted 15 pixels right. It starts
					// 240 pixels left of the stage, and cells that CheckLot rejects are outlined
					// in red.
					int cellX = apdat_.stageMap_.GetStageLeft() - 240 + col * 30 + row * 15 + vx;
					int cellY = 123 + row * 12 + vy;
					g.SetColor(main.AppData.COLOR_BLACK);
					if(!apdat_.stageMap_.CheckLot(col, row)){
						g.SetColor(main.AppData.COLOR_RED);
					}
					g.DrawRect(cellX, cellY, 30, 12);
				}
			}

			for(int i=0;i<apdat_.battleHumans_.Size();i++){
				game.Human human = apdat_.battleHumans_.ElementAt(i);
				if(!human.draw_){
					continue;
				}
				if(human.paintInfo_[0][3]==-1){
					continue;
				}
				if(human.type_==1 && human.stageIndex_!=apdat_.stageMap_.stageIndex_){
					continue;
				}
				int[] rect = human.GetBoundingRect();
				if(kairo.unity.math.KairoMath.CheckHitRect(VIEW_X, VIEW_Y, VIEW_W, VIEW_H, rect[0]+vx, rect[1]+vy, rect[2], rect[3])){
					if(human.Visible()){
						g.SetColor(main.AppData.COLOR_LIGHT_YELLOW);
						int[] cell = apdat_.stageMap_.GetCellLocation(human.x_, human.y_);
						// Body cells come from BODY_CELL_LOCATION for the character's body size
						// and are filled half-transparent yellow.
						int[][] bodyCells = main.AppData.BODY_CELL_LOCATION[human.GetCharacter().bodySize_];
						for(int k=0;k<bodyCells.Length;k++){
							int cx = apdat_.stageMap_.GetCellCenter(cell[0] + bodyCells[k][0], cell[1] + bodyCells[k][1])[0] - 15 + vx;
							int cy = apdat_.stageMap_.GetCellCenter(cell[0] + bodyCells[k][0], cell[1] + bodyCells[k][1])[1] - 6 + vy;
							g.SetRenderMode(1, 64, 191);
							g.FillRect(cx, cy, 30, 12);
							g.SetRenderMode(0, 255, 0);
						}
					}
					if(human.Visible()){
						// Attacking humans (states 3 to 5) show the hit cells of the current
						// attack's kind, blue for the party and red for enemies.
						if(human.state_==3 || human.state_==4 || human.state_==5){
							if(human.Visible()){
								g.SetColor(main.AppData.COLOR_BLUE);
								if(human.type_==1){
									g.SetColor(main.AppData.COLOR_RED);
								}
								int[] cell = apdat_.stageMap_.GetCellLocation(human.x_, human.y_);
								int[][] cells = null;
								if(human.IsAttackJump(human.attackId_)){
									cells = human.GetHitJumpAttackCells(human.dir_, human.attackId_);
								}else if(human.IsAttackMoving(human.attackId_)){
									cells = human.GetHitMovingAttackCells(human.dir_, human.attackId_);
								}else if(human.IsAttackBallet(human.attackId_) && human.IsAttackBalletStraight(human.attackId_)){
									cells = human.GetHitBalletAttackCells(human.dir_, human.attackId_, human.target_);
								}else if(human.IsAttackBallet(human.attackId_) && human.IsAttackBalletYamanari(human.attackId_)){
									cells = human.GetHitBalletYamanariAttackCells(human.dir_, human.attackId_, human.target_);
								}else if(human.IsAttackBallet(human.attackId_) && human.IsAttackBalletNone(human.attackId_)){
									cells = human.GetHitBalletNoneAttackCells(human.dir_, human.attackId_, human.target_);
								}else{
									cells = human.GetHitAttackCells(human.dir_, human.attackId_);
								}
								if(cells!=null){
									for(int k=0;k<cells.Length;k++){
										int cx = apdat_.stageMap_.GetCellCenter(cell[0] + cells[k][0], cell[1] + cells[k][1])[0] - 15 + vx;
										int cy = apdat_.stageMap_.GetCellCenter(cell[0] + cells[k][0], cell[1] + cells[k][1])[1] - 6 + vy;
										g.SetRenderMode(1, 128, 127);
										g.FillRect(cx, cy, 30, 12);
										g.SetRenderMode(0, 255, 0);
									}
								}
							}
						}
					}
				}
			}
		}

		if(state_==STATE_MAIN || state_==STATE_FEED_IN_WAIT || state_==STATE_SCROLL_WAIT || state_==STATE_NEXT_STAGE || state_==STATE_SCROLL_STAGE
			|| state_==STATE_FEED_IN || state_==STATE_FEED_OUT || state_==STATE_CHANGE_BG_PREPARE || state_==STATE_CHANGE_BG || state_==STATE_CONTINUE
		){
			if(state_==STATE_NEXT_STAGE){
				int boxX = 0 + VIEW_W - 73;
				int boxY = VIEW_Y + 70 + 30;
				if((int)apdat_.save_.ints[7]!=0){
					g.SetRenderMode(1, 224, 31);
				}
				int[] box = main.AppData.DrawMenuBox(g, boxX, boxY, 64, 40, true, false);
				if((int)apdat_.save_.ints[7]!=0){
					g.SetRenderMode(0, 255, 0);
				}
				apdat_.resInterface_.seb[22].DrawFrame(g, box[0] + box[2] - 4 + update_/10%2, box[1] + box[3]/2, apdat_.resInterface_.img, 1, -1);
				apdat_.resCom_.seb[50].DrawFrame(g, box[0] + box[2]/2, box[1] + 3, apdat_.resCom_.img, 0, -1);
				apdat_.resNum_.seb[20].DrawFrame(g, box[0] + box[2]/2 - 4, box[1] + 26, apdat_.resNum_.img, 23, -1);
				// Shows the next stage as stageIndex_+1 against the stage count.
				apdat_.DrawNumImage(g, 20, "", apdat_.stageMap_.stageIndex_ + 1, "", box[0] + box[2]/2 - 6, box[1] + 26, 0, 4);
				apdat_.DrawNumImage(g, 20, "", apdat_.stageMap_.stageList_.Size(), "", box[0] + box[2]/2 + 6, box[1] + 26, 0, 1);
			}

			// Fade speeds: feed-in 4 per frame (opaque to clear in 64 frames), feed-out 5 (done by
			// frame 51, before the pop at 60), background change 8, and preparation 12 (black by
			// frame 22, before the change at 30). Feed-in and change pass (255-alpha, alpha), the
			// reverse of the other two.
			if(state_==STATE_FEED_IN){
				int alpha = main.AppData.Clamp(4 * frame_, 0, 255);
				g.SetRenderMode(1, 255 - alpha, alpha);
				g.SetColor(kairo.unity.ui.Graphics.GetColorOfRGB(0, 0, 0));
				g.FillRect(VIEW_X, VIEW_Y, VIEW_W, 180);
				g.SetRenderMode(0, 255, 0);
			}else if(state_==STATE_FEED_OUT){
				int alpha = main.AppData.Clamp(5 * frame_, 0, 255);
				g.SetRenderMode(1, alpha, 255 - alpha);
				g.SetColor(kairo.unity.ui.Graphics.GetColorOfRGB(0, 0, 0));
				g.FillRect(VIEW_X, VIEW_Y, VIEW_W, 186);
				g.SetRenderMode(0, 255, 0);
			}else if(state_==STATE_CHANGE_BG){
				int alpha = main.AppData.Clamp(8 * frame_, 0, 255);
				g.SetRenderMode(1, 255 - alpha, alpha);
				g.SetColor(kairo.unity.ui.Graphics.GetColorOfRGB(0, 0, 0));
				g.FillRect(VIEW_X, VIEW_Y, VIEW_W, 186);
				g.SetRenderMode(0, 255, 0);
			}else if(state_==STATE_CHANGE_BG_PREPARE){
				int alpha = main.AppData.Clamp(12 * frame_, 0, 255);
				g.SetRenderMode(1, alpha, 255 - alpha);
				g.SetColor(kairo.unity.ui.Graphics.GetColorOfRGB(0, 0, 0));
				g.FillRect(VIEW_X, VIEW_Y, VIEW_W, 186);
				g.SetRenderMode(0, 255, 0);
			}

			// From frame 20 the title sprites appear in turn, 6 frames apart. Each fades in at 25
			// alpha per frame (255/10*st, capped at 255) while shrinking from 180% (at st 0) to
			// 100% at st 10, kept centred; a 50-pixel-wide sprite starts 90 wide, shifted 20 left.
			if(state_==STATE_FEED_IN && frame_ >= 20){
				int t = frame_ - 20;
				int[][] sprites = apdat_.resGame_.seb[20].GetSprites(0);
				for(int k=0;k<sprites.Length;k++){
					if(t >= k * 6){
						int[] sprite = sprites[k];
						int st = t - k * 6;
						int fadeFrame = 10;
						int alpha = 255 / fadeFrame * st;
						if(alpha > 255){
							alpha = 255;
						}
						int dx = VIEW_X + 32;
						int dy = VIEW_Y + 93 - 20;
						int dw = sprite[4];
						int dh = sprite[5];
						if(st < fadeFrame){
							dw = dw * (100 + 8 * (fadeFrame - st)) / 100;
							dh = dh * (100 + 8 * (fadeFrame - st)) / 100;
							dx -= (dw - sprite[4]) / 2;
							dy -= (dh - sprite[5]) / 2;
						}
						g.SetRenderMode(1, alpha, 255 - alpha);
						apdat_.DrawSebScale(g, dx, dy, dw, dh, apdat_.resGame_.seb[20], 0, k, sprite[2], sprite[3], sprite[4], sprite[5]);
						apdat_.resGame_.seb[20].DrawFrame(g, VIEW_X + 32, VIEW_Y + 93 - 20, apdat_.resGame_.img, 0, k);
						g.SetRenderMode(0, 255, 0);
					}
				}
			}

			// The loss banner starts once finishStageWait_ drops below 80, 40 frames into the
			// countdown, with t = 80 minus the countdown. Each sprite slides in from the side its
			// sprite[6] offset points to, and sprites are drawn last to first.
			if(IsLose() && formMan_.GetTopForm()==this && !clearMap_ && finishStageWait_ < 80){
				int t = 80 - finishStageWait_;
				int[][] sprites = apdat_.resGame_.seb[18].GetSprites(0);
				for(int k=sprites.Length-1;k>=0;k--){
					int[] sprite = sprites[k];
					int dx = VIEW_X + kairo.unity.graph.Graph.Easing(sprite[6], 0, 40, t, 50) * (sprite[6] < 0 ? 1 : -1);
					int dy = VIEW_Y + 93 - 20;
					int alpha = kairo.unity.graph.Graph.Easing(5, 255, 40, t, -80);
					g.SetRenderMode(1, alpha, 255 - alpha);
					apdat_.resGame_.seb[18].DrawFrame(g, dx, dy, apdat_.resGame_.img, 0, k);
					g.SetRenderMode(0, 255, 0);
				}
			}

			// The clear banner shows sprites 4 frames apart. Each fades at 31 per frame and slides
			// in from 80 pixels right over 8 frames, then flashes for 10 frames: the flash alpha
			// starts at 190 (19*10) and drops while the copy grows 10% a frame.
			if(state_==STATE_MAIN && formMan_.GetTopForm()==this && clearMap_ && nextStageWait_ > 10 && !IsLose()){
				int t = nextStageWait_ - 10;
				int[][] sprites = apdat_.resGame_.seb[19].GetSprites(0);
				for(int k=0;k<sprites.Length;k++){
					if(t >= k * 4){
						int[] sprite = sprites[k];
						int st = t - k * 4;
						int fadeFrame = 8;
						int alpha = 255 / fadeFrame * st;
						if(alpha > 255){
							alpha = 255;
						}
						int dx = VIEW_X + 34 + kairo.unity.graph.Graph.Easing(80, 0, fadeFrame, st, 100);
						int dy = VIEW_Y + 93 - 20;
						if(st >= fadeFrame && st < fadeFrame + 10){
							int flash = 19 * (10 - (st - fadeFrame));
							if(flash > 192){
								flash = 192;
							}
							int fw = sprite[4];
							int fh = sprite[5];
							int fx = dx;
							int fy = dy;
							fw = fw * (100 + 10 * (st - fadeFrame)) / 100;
							fh = fh * (100 + 10 * (st - fadeFrame)) / 100;
							fx -= (fw - sprite[4]) / 2;
							fy -= (fh - sprite[5]) / 2;
							g.SetRenderMode(1, flash, 255 - flash);
							apdat_.DrawSebScale(g, fx, fy, fw, fh, apdat_.resGame_.seb[19], 0, k, sprite[2], sprite[3], sprite[4], sprite[5]);
							g.SetRenderMode(0, 255, 0);
						}
						g.SetRenderMode(1, alpha, 255 - alpha);
						apdat_.resGame_.seb[19].DrawFrame(g, dx, dy, apdat_.resGame_.img, 0, k);
						g.SetRenderMode(0, 255, 0);
					}
				}
			}
		}

		// The bottom bar is drawn after the overlays, so fades never cover it.
		DrawBottomBar(g);

		// The menu button reports 0x20000|1000, which _update turns into the quit menu.
		apdat_.resInterface_.seb[77].DrawFrame(g, VIEW_W - 30, VIEW_Y + 67, apdat_.resInterface_.img, 0, -1);
		surface.GameView.AddTouch(g, 54, VIEW_W - 30, VIEW_Y + 67, 30, 30, 0x20000 | 1000, kairo.unity.surface.TouchOption.Create(8).Margin(0, 0, 0, 0));

		// The fever button area is registered only outside fever, with combo step 1 or more, in
		// STATE_MAIN and before the stage finishes; it reports 1100.
		if(!apdat_.stageMap_.comboFever_){
			if((int)apdat_.save_.ints[main.SaveDataManager.BATTLE_COMBO_STEP] >= 1 && state_==STATE_MAIN && !IsStageFinish()){
				surface.GameView.AddTouch(g, 2, 0, VIEW_Y + 30 + 10, 120, 28, 0x20000 | 1100, kairo.unity.surface.TouchOption.Create(8).Margin(0, 0, 0, 0));
			}
		}

		if(kairo.common.cfg.Config.DEBUG && pad_.visibleTouchRange_){
			DrawHumanTouchRect(g, apdat_.battleHumans_);
			DrawRewardTouchRect(g);
			g.SetColor(main.AppData.COLOR_AQUA);
			g.DrawLine(VIEW_X, VIEW_Y + 123, VIEW_W, VIEW_Y + 123, 1f);
			g.DrawLine(VIEW_X, VIEW_Y + 123 + 48, VIEW_W, VIEW_Y + 123 + 48, 1f);
		}

		// Popups are drawn only when ints[7] is nonzero and this form is on top, and never during
		// feed-in or continue.
		if(state_!=STATE_FEED_IN && state_!=STATE_CONTINUE && (int)apdat_.save_.ints[7]!=0 && popup_.Size() > 0 && formMan_.GetTopForm()==this){
			DrawPopup(g, popup_);
		}

		errFunc_ = -1;
		errLine_ = -1;
	}

	/// <summary>
	/// Draws the panel frame for the human's element (frame 5 for an empty slot) and returns x, y
	/// and the sprite's width and height as the touch area.
	/// </summary>
	public int[] DrawCharacterCommand(kairo.unity.ui.Graphics g, int x, int y, game.Human human){
		apdat_.resInterface_.seb[112].DrawFrame(g, x, y, apdat_.resInterface_.img, (human==null ? 5 : human.GetElement()), -1);
		return new int[]{x, y, apdat_.resInterface_.seb[112].GetBoundingRect()[2], apdat_.resInterface_.seb[112].GetBoundingRect()[3]};
	}

	/// <summary>
	/// Same as DrawCharacterCommand; when ints[7] is nonzero, a second blended copy of the frame
	/// marks a running skill.
	/// </summary>
	public int[] DrawCharacterCommandSkill(kairo.unity.ui.Graphics g, int x, int y, game.Human human){
		apdat_.resInterface_.seb[112].DrawFrame(g, x, y, apdat_.resInterface_.img, (human==null ? 5 : human.GetElement()), -1);
		if((int)apdat_.save_.ints[7]!=0){
			g.SetRenderMode(1, 128, 255);
			apdat_.resInterface_.seb[112].DrawFrame(g, x, y, apdat_.resInterface_.img, (human==null ? 5 : human.GetElement()), -1);

			g.SetRenderMode(0, 255, 0);
		}
		return new int[]{x, y, apdat_.resInterface_.seb[112].GetBoundingRect()[2], apdat_.resInterface_.seb[112].GetBoundingRect()[3]};
	}

	/// <summary>
	/// Bar length is val*width/max, reduced to width-1 unless val equals max, so only an exact max
	/// shows a full bar. From level 1 up the track is first filled with the previous level's
	/// colour, so the new level's colour fills over it.
	/// </summary>
	public void DrawFeverGauge0(kairo.unity.ui.Graphics g, int x, int y, int val, int max, int level){
		apdat_.resGame_.seb[34].DrawFrame(g, x, y, apdat_.resGame_.img, 0, 0);
		int[] sprite = apdat_.resGame_.seb[34].GetSprite(0, 1);
		int lenMax = (val * sprite[4]) / max;
		if(val != max && lenMax==sprite[4]){
			lenMax = sprite[4] - 1;
		}

		if(level!=0){
			g.SetColor(COMBO_GAUGE_COLOR[level-1]);
			g.FillRect(x+sprite[6], y+sprite[7], sprite[4], sprite[5]);
		}
		
		if(lenMax > 0){
			g.SetColor(COMBO_GAUGE_COLOR[level]);
			g.FillRect(x+sprite[6], y+sprite[7], lenMax, sprite[5]);
		}

		apdat_.resGame_.seb[34].DrawFrame(g, x-16, y, apdat_.resGame_.img, 0, 2);
		apdat_.resCom_.seb[101].DrawFrame(g, x + 47, y + 9, apdat_.resCom_.img, 0, -1);
		//数値
		apdat_.DrawNumImage(g, 2, "", level, "", x+63, y + 8, 0, 1);
	}

	public void DrawFeverGauge1(kairo.unity.ui.Graphics g, int x, int y, int val, int max, int level){
		// ゲージ
		if(update_/5%2==0){
			// The gauge frame alternates between frame sets 0 and 1 every 5 update_ ticks while
			// fever runs.
			apdat_.resGame_.seb[34].DrawFrame(g, x, y, apdat_.resGame_.img, 0, 0);
		}else{
			apdat_.resGame_.seb[34].DrawFrame(g, x, y, apdat_.resGame_.img, 1, 0);
		}

		int[] sprite = apdat_.resGame_.seb[34].GetSprite(1, 1);
		int lenMax = (val * sprite[4]) / max;
		if(val != max && lenMax==sprite[4]){
			lenMax = sprite[4] - 1;
		}

		// Fever fill is the full sprite clipped to lenMax pixels.
		g.PushImageClip((x+sprite[6]), 0, lenMax, VIEW_H);
		apdat_.resGame_.seb[34].DrawFrame(g, x, y, apdat_.resGame_.img, 1, 1);
		g.PopImageClip();

		apdat_.resGame_.seb[34].DrawFrame(g, x-16, y, apdat_.resGame_.img, 1, 2);
		apdat_.resCom_.seb[101].DrawFrame(g, x + 47, y + 9, apdat_.resCom_.img, 0, -1);
		//数値
		apdat_.DrawNumImage(g, 13, "", level, "", x+63, y + 6, 0, 1);
	}

	/// <summary>
	/// Draws the enemy and party HP bars, the timer, the MP bar, the fever gauge, the combo count
	/// and status icons. x is camX_ so the HUD stays fixed under the camera transform, and y is
	/// forced to 0.
	/// </summary>
	private void DrawHPGauge(kairo.unity.ui.Graphics g, int nokoriSecondFrame){
		int x = camX_;
		int y = VIEW_Y;

		// 背景
		y = 0;
		apdat_.resGame_.seb[32].DrawFrame(g, x, y + 6, apdat_.resGame_.img, 0, 0);

		// 敵残り体力ゲージ
		int stageEnemiesHp = apdat_.stageMap_.GetStageEnemiesTotalHP(apdat_.stageMap_.stageIndex_);
		// The enemy total is for the current stage only; the party totals cover the stage
		// residents.
		int stageEnemiesHpMax = apdat_.stageMap_.GetStageEnemiesTotalHPMax(apdat_.stageMap_.stageIndex_);

		int fieldResidentsHpMax = apdat_.stageMap_.GetStageResidentsTotalHPMax();
		int fieldResidentsHp = apdat_.stageMap_.GetStageResidentsTotalHP();
		
		int gaugeX = 128;

		// 敵のダメージ
		int enemyOldHp = kairo.unity.graph.Graph.Easing(apdat_.stageMap_.enemyOldHp_, stageEnemiesHp, 25, 25-apdat_.stageMap_.enemyHpFrame_, 50);

		// Both bars are 91 pixels wide. Widths are computed as 91*(hp*100)/max/100; hp 300 of 1000
		// gives 2730/100 = 27 pixels, with a minimum of 1 while any HP remains.
		int maxHpRedW = 91;

		if(enemyOldHp > 0){
			int enemyHpRedW = (maxHpRedW * (stageEnemiesHp*100) / stageEnemiesHpMax)/100;
			int enemyOldHpRedW = (maxHpRedW * (apdat_.stageMap_.enemyOldHp_*100) / stageEnemiesHpMax)/100;
			if(enemyHpRedW==0 && stageEnemiesHp>0){
				enemyHpRedW = 1;
			}
			int seq = 3;
			// The bar grows from 0 over 35 frames while scrolling, and from 0 over 40 frames
			// starting at feed-in frame 20. Otherwise it eases from the old width while
			// enemyHpFrame_ runs, and it switches to image 4 below half the maximum.
			if(state_==STATE_SCROLL_STAGE){
				enemyHpRedW = kairo.unity.graph.Graph.Easing(0, enemyHpRedW, 35, frame_, 80);
			}else if(state_==STATE_FEED_IN){
				int frame = frame_ - 20;
				if(frame < 0){
					frame = 0;
				}
				enemyHpRedW = kairo.unity.graph.Graph.Easing(0, enemyHpRedW, 40, frame, 80);
			}else{
				if(apdat_.stageMap_.enemyHpFrame_>0){
					enemyHpRedW = kairo.unity.graph.Graph.Easing(enemyOldHpRedW, enemyHpRedW, 25, 25-apdat_.stageMap_.enemyHpFrame_, 50);
				}

				if((enemyOldHp * 100) / stageEnemiesHpMax < 50){
					seq = 4;
				}
			}
			
			// The enemy bar is revealed from its left edge at x+128.
			g.PushImageClip((x+gaugeX), 0, enemyHpRedW, VIEW_H);
			apdat_.resGame_.seb[32].DrawFrame(g, x, y + 6, apdat_.resGame_.img, 0, seq);
			g.PopImageClip();
		}

		// 味方のダメージ
		int gaugeX2 = 21;
		// The party bar uses the same easing, with residentOldHp_ and residentHpFrame_.
		int residentOldHp = kairo.unity.graph.Graph.Easing(apdat_.stageMap_.residentOldHp_, fieldResidentsHp, 25, 25 - apdat_.stageMap_.residentHpFrame_, 50);
		int hpRedW = (maxHpRedW * (fieldResidentsHp * 100) / fieldResidentsHpMax) / 100;
		int oldHpRedW = (maxHpRedW * (apdat_.stageMap_.residentOldHp_ * 100) / fieldResidentsHpMax) / 100;
		if(hpRedW == 0 && fieldResidentsHp > 0){
			hpRedW = 1;
		}
		
		int seq2 = 1;
		if(state_==STATE_FEED_IN){
			int frame = frame_ - 20;
			if(frame < 0){
				frame = 0;
			}
			hpRedW = kairo.unity.graph.Graph.Easing(0, hpRedW, 40, frame, 80);
		}else{
			if(apdat_.stageMap_.residentHpFrame_>0){
				hpRedW = kairo.unity.graph.Graph.Easing(oldHpRedW, hpRedW, 25, 25 - apdat_.stageMap_.residentHpFrame_, 50);
			}
			
			if((residentOldHp * 100) / fieldResidentsHpMax < 50){
				seq2 = 2;
			}
		}

		if(residentOldHp > 0){
			// The party bar is clipped from 21+91-hpRedW, so it keeps its right end and shrinks
			// from the left; 27 pixels start at x+85.
			g.PushImageClip((x+gaugeX2+maxHpRedW-hpRedW), 0, hpRedW, VIEW_H);
			apdat_.resGame_.seb[32].DrawFrame(g, x, y + 6, apdat_.resGame_.img, 0, seq2);
			g.PopImageClip();
		}

		if(nokoriSecondFrame != -1){
			int transitImg = 7;
			// Shows whole seconds as three zero-padded digits, 1219 frames giving 060; from 30
			// seconds down (620 frames or fewer) it uses image 6.
			if(nokoriSecondFrame/20 <= 30){
				transitImg = 6;
			}
			apdat_.DrawNumImage(g, transitImg, kairo.unity.util.StringUtil.FormatString(java.lang.JString.ValueOf(nokoriSecondFrame/20), 3, '0'), x+gaugeX-20, y + 11);
		}

		// MP内容
		apdat_.resGame_.seb[33].DrawFrame(g, x, y + 26, apdat_.resGame_.img, 0, 0);
		int[] sprite = apdat_.resGame_.seb[33].GetSprite(0, 1);
		// MP fill width is totalMP*spriteWidth/totalMPMax, revealed through a clip.
		int lenMax = (apdat_.stageMap_.GetStageResidentsTotalMP() * sprite[4]) / apdat_.stageMap_.GetStageResidentsTotalMPMax();
		g.PushImageClip((x+sprite[6]), 0, lenMax, VIEW_H);
		apdat_.resGame_.seb[33].DrawFrame(g, x, y + 26, apdat_.resGame_.img, 0, 1);
		g.PopImageClip();

		apdat_.DrawNumImage(g, 8, (long)apdat_.stageMap_.GetStageResidentsTotalMP(), x+
			apdat_.resGame_.seb[33].GetBoundingRect()[2]
		, y+26+3);
		
		int comboKouka = (int)apdat_.save_.ints[main.SaveDataManager.BATTLE_COMBO_STEP];
		if(apdat_.stageMap_.comboFever_){
			DrawFeverGauge1(g, x, y+26+11, (int)apdat_.save_.ints[main.SaveDataManager.BATTLE_COMBO_NUM], game.StageMap.COMBO_MAX[comboKouka], comboKouka);
		}else{
			DrawFeverGauge0(g, x, y+26+11, (int)apdat_.save_.ints[main.SaveDataManager.BATTLE_COMBO_NUM], game.StageMap.COMBO_MAX[comboKouka], comboKouka);

			//フィーバー操作ボタン
			if(comboKouka>0){
				// Outside STATE_MAIN, or after the stage finishes, the fever button is dimmed,
				// which needs a nonzero ints[7].
				if(state_ != STATE_MAIN || IsStageFinish()){
					if((int)apdat_.save_.ints[7]!=0){
						g.SetRenderMode(0, 128, 127);
					}
				}
				apdat_.resGame_.seb[127].DrawFrame(g, x+82, y+30+10+4, apdat_.resGame_.img, 1, -1);
				if(state_ != STATE_MAIN || IsStageFinish()){
					if((int)apdat_.save_.ints[7]!=0){
						g.SetRenderMode(0, 255, 0);
					}
				}
			}
		}

		if(apdat_.stageMap_.comboFrame_ > 0){
			apdat_.DrawNumImageScale(g, 0, "", apdat_.stageMap_.comboNum_, "", x+6+13 + 60 + 1, y + 5 + 27 + 9 - 2 + 8 , 0, 1, 100);
			int keta = main.AppData.GetFig(apdat_.stageMap_.comboNum_);
			// The suffix is placed after the digits: digit count times the width of one digit
			// frame.
			int kugiri = keta * (apdat_.resNum_.seb[0].GetBoundingRect(0)[2]*1);
			apdat_.resCom_.seb[145].DrawFrame(g, x+6+13 + 60 + 1 + kugiri, y + 5 + 27 + 9 + 8, apdat_.resCom_.img, 0, -1);
		}

		// 状態
		bool chiryoku = false;
		bool powerup = false;
		bool powerup_dash = false;
		bool combo_pow = false;
		for(int i=0;i<apdat_.editResidents_.Length;i++){
			if(apdat_.editResidents_[i] == null){
				continue;
			}
			game.Human human = apdat_.editResidents_[i];
			if(!human.Visible() || human.hp_ <= 0){
				continue;
			}
			
			// The else-if chain records at most one status per resident, the first of items 11,
			// 12, 13 and 16 it has; the other residents can still set the rest.
			if(human.GetStageItemValue(11) > 0){
				chiryoku = true;
			}else if(human.GetStageItemValue(12) > 0){
				powerup = true;
			}else if(human.GetStageItemValue(13) > 0){
				powerup_dash = true;
			}else if(human.GetStageItemValue(16) > 0){
				combo_pow = true;
			}
		}
		
		g.SetColor(main.AppData.COLOR_BLACK);

		// Icons are packed 10 pixels apart from the left, each with an arrow bobbing every 10
		// update_ ticks.
		int iw = 10;
		int ih = 16;
		int px = x + 4;
		int py = y + 26 + 17 + 30 + 2;
		if(chiryoku){
			apdat_.resGame_.seb[76].DrawFrame(g, px, py, apdat_.resGame_.img, 0, -1);
			apdat_.resCom_.seb[123].DrawFrame(g, px + ih/2, py - 5 - update_/10 % 2, apdat_.resCom_.img, 2, -1);
			px += iw;
		}

		if(powerup){
			apdat_.resGame_.seb[76].DrawFrame(g, px, py, apdat_.resGame_.img, 1, -1);
			apdat_.resCom_.seb[123].DrawFrame(g, px + ih/2, py - 5 - update_/10 % 2, apdat_.resCom_.img, 2, -1);
			px += iw;
		}

		if(powerup_dash){
			apdat_.resGame_.seb[76].DrawFrame(g, px, py, apdat_.resGame_.img, 2, -1);
			apdat_.resCom_.seb[123].DrawFrame(g, px + ih/2, py - 5 - update_/10 % 2, apdat_.resCom_.img, 2, -1);
			px += iw;
		}

		if(combo_pow){
			apdat_.resGame_.seb[76].DrawFrame(g, px, py, apdat_.resGame_.img, 5, -1);
			apdat_.resCom_.seb[123].DrawFrame(g, px + ih/2, py - 5 - update_/10 % 2, apdat_.resCom_.img, 2, -1);
			px += iw;
		}
	}

	private void DrawTopInfo(kairo.unity.ui.Graphics g){
		// Right edge of the screen under the camera transform; the counts are right-aligned from
		// there.
		int x2 = camX_+VIEW_W;

		int y = VIEW_Y;
		y = 0;

		apdat_.DrawNumResearchPointImage(g, 21, "", apdat_.stageMap_.GetDrawRewardResearchPoint(), "", x2 - 5, y + 45, 0, 4);
		apdat_.DrawNumMoneyImage(g, 21, "", apdat_.stageMap_.GetDrawRewardMoney(), "", x2 - 50, y + 45, 0, 4);

		// tNumN is the rare count and tNumR the remaining total; each DrawNumImage call returns an
		// x that places the separator and icon left of its digits.
		int tNumN = apdat_.stageMap_.GetRewardTakarabakoRareNum();
		int tNumR = apdat_.stageMap_.GetRewardTakarabakoNum() - tNumN;

		int num = apdat_.DrawNumImage(g, 21, "", tNumR, "", x2 - 5, y+2+27, 0, 4);
		apdat_.resNum_.seb[21].DrawFrame(g, num-10,y+2+27, apdat_.resNum_.img, 21, -1);
		num -= 30;
		apdat_.DrawIconReward(g, num, y+2+27-7, 1);
		
		num = apdat_.DrawNumImage(g, 21, "", tNumN, "", x2 - 50, y+2+27, 0, 4);
		apdat_.resNum_.seb[21].DrawFrame(g, num-10,y+2+27, apdat_.resNum_.img, 21, -1);
		num -= 33;
		apdat_.resCom_.seb[103].DrawFrame(g, num, y+2+27, apdat_.resCom_.img, 0, -1);
	}

	/// <summary>
	/// Lays out four 60-pixel character panels at VIEW_Y+180, the five-slot item row below them,
	/// the tactics button row below that, and one more button below the bar or, if it would leave
	/// the screen, above it on the right. It registers their touch areas only when they are usable.
	/// </summary>
	private void DrawBottomBar(kairo.unity.ui.Graphics g){
		int y0 = VIEW_Y+BG_HEIGHT;
		
		bool enableSentaku = (state_== STATE_MAIN);
		bool touchCmdArea = state_== STATE_MAIN || state_== STATE_NEXT_STAGE;
		bool touchItemArea = state_== STATE_MAIN || state_== STATE_NEXT_STAGE;
		bool field_finish=IsStageFinish();
		
		// Slots 0 to 3 are drawn; slot 3 gets sprite 152 unless it holds the leader.
		for(int i=0;i<4;i++){
			int px = i * 60;
			int py = y0;
			
			game.Human human = null;
			game.Skill skill = null;
			human = apdat_.editResidents_[i];
			if(human!=null){
				skill = human.GetSkill();
			}
			
			// A panel is usable only in STATE_MAIN, when the skill's MP cost does not exceed the
			// party's total MP, and when the human is not dazed.
			bool enable = enableSentaku;
			if(human!=null && skill.GetMp() > apdat_.stageMap_.GetStageResidentsTotalMP()){
				enable = false;
			}
			
			if(human!=null && human.IsPiyoPiyo()){
				enable = false;
			}
			
			int[] area;
			// A running skill always uses the highlighted panel; other disabled panels are dimmed
			// when ints[7] is nonzero.
			if(human != null && human.IsSkill()){
				area = DrawCharacterCommandSkill(g, px, py, human);
			}else{
				if(!enable && (int)apdat_.save_.ints[7]!=0){
					g.SetRenderMode(0, 128, 127);
				}
				area = DrawCharacterCommand(g, px, py, human);
			}

			if(!enable && (int)apdat_.save_.ints[7]!=0){
				g.SetRenderMode(0, 255, 0);
			}
			
			if(human == null){
				continue;
			}

			int paintX = area[0] + 12;
			int paintY = area[1] + 15;
			data.Character chara = human.GetCharacter();
			
			chara.DrawBustup(g, paintX, paintY);
			
			if(human == apdat_.stageMap_.GetResidentLeader()){
				apdat_.resCom_.seb[46].DrawFrame(g, area[0]+32, area[1]+3, apdat_.resCom_.img, 0, -1);
			}else if(i == 3){
				apdat_.resCom_.seb[152].DrawFrame(g, area[0]+32, area[1]+3, apdat_.resCom_.img, 0, -1);
			}
			if(!enable && (int)apdat_.save_.ints[7]!=0){
				g.SetRenderMode(0, 128, 127);
			}
			g.PushFont(9);
			g.SetColor(main.AppData.COLOR_BLACK);
			g.DrawString(skill.GetName(), area[0] + area[2] / 2, area[1] + 16, 2);
			g.PopFont();
			int mpImgKind = 21;
			// The cost uses number image 22 when it exceeds the available MP.
			if(skill.GetMp() > apdat_.stageMap_.GetStageResidentsTotalMP()){
				mpImgKind = 22;
			}
			apdat_.DrawNumImage(g, mpImgKind, "", skill.GetMp(), "", area[0] + area[2] / 2 + 1, area[1] + 26, 0, 1);

			main.AppData.DrawStringBold(g, "MP", area[0] + area[2]/2 - 1, area[1]+26, main.AppData.COLOR_BLUE, main.AppData.COLOR_WHITE, 4, 10);
			
			if(!enable && (int)apdat_.save_.ints[7]!=0){
				g.SetRenderMode(0, 255, 0);
			}

			if(human.IsSkill()){
				apdat_.DrawFukidashi(g, area[0] + area[2]/2, area[1], 2);
			}else if(human.IsPiyoPiyo()){
				apdat_.DrawFukidashi(g, area[0] + area[2]/2, area[1], 4);
			}else if(human.IsDoku()){
				apdat_.DrawFukidashi(g, area[0] + area[2]/2, area[1], 5);
			}
			
			// Touch value 0x20000|(100+i) becomes select_ 100+i, read by _update as resident i's
			// skill.
			if(enable && !field_finish && !human.IsSkill() && !human.IsPiyoPiyo()){
				surface.GameView.AddTouch(
					g,
					32,
					area[0], area[1],
					area[2], area[3],
					0x20000 | (100 + i),
					kairo.unity.surface.TouchOption.Create().Margin(0, 0, 0, 0)
				);
			}
		}

		if(!touchItemArea && (int)apdat_.save_.ints[7]!=0){
			g.SetRenderMode(0, 128, 127);
		}

		int sout = 0;
		int sox = y0 + CHARA_PANEL_HEIGHT;
		int swidth = 32;
		int sh = 32;
		int ses = swidth + 2;

		for(int i=0;i<5;i++){
			// Same centring as the circles in RenderGameScreen: for VIEW_W 240 the slots start at
			// 41 and are 34 pixels apart.
			int sx = sout + (VIEW_W - swidth * 5 + (ses-swidth))/2 + i * ses;
			int sy = sox + (38-sh)/2;
			bool sEnable = true;
			if(!touchItemArea){
				sEnable = false;
			}
			
			// A used slot whose timer has run out is hidden entirely.
			if(syouhiItems_[i] && syouhiItemsFrame_[i] <= 0){
				continue;
			}

			if(!sEnable && (int)apdat_.save_.ints[7]!=0){
				g.SetRenderMode(0, 128, 127);
			}
			if(i<apdat_.editStageItem_.Size()){
				data.StageItemData item = apdat_.editStageItem_.ElementAt(i);
				item.Draw(g, sx + 1, sy + 1, 100, true);
				
				// A slot is touchable only while its timer is not running; it reports 300+i.
				if(sEnable && !field_finish && syouhiItemsFrame_[i] <= 0){
					surface.GameView.AddTouch(
						g,
						32,
						sx, sy,
						swidth, sh,
						0x20000 | (300 + i),
						kairo.unity.surface.TouchOption.Create().Margin(0, 0, 0, 0)
					);
				}
			}
			if(!sEnable && (int)apdat_.save_.ints[7]!=0){
				g.SetRenderMode(0, 255, 0);
			}
		}
		
		for(int i=0;i<5;i++){
			int sx = sout + (VIEW_W - swidth * 5 + (ses-swidth))/2 + i * ses;
			int sy = sox + (38-sh)/2;

			if(syouhiItems_[i] && syouhiItemsFrame_[i] <= 0){
				continue;
			}

			// Running items pulse for 10 of every 20 update_ ticks, growing from 100% to 150%
			// while fading and staying centred on the slot.
			if(i<apdat_.editStageItem_.Size() && syouhiItemsFrame_[i] > 0 && update_ % 20 < 10){
				data.StageItemData item = apdat_.editStageItem_.ElementAt(i);

				int scale = kairo.unity.graph.Graph.Easing(100, 150, 10, update_ % 10, 80);
				int tr = kairo.unity.graph.Graph.Easing(255, 127, 10, update_ % 10, 80);
				int w = 30;
				int h = 30;
				float dx = w * scale / 100f;
				float dy = h * scale / 100f;

				g.SetRenderMode(1, tr, 255);
				item.Draw(g, sx + 1 - (dx - w)/2f, sy + 1 - (dy - h)/2f, scale, true);
				g.SetRenderMode(0, 255, 0);
			}
		}
		
		if(!touchItemArea && (int)apdat_.save_.ints[7]!=0){
			g.SetRenderMode(0, 255, 0);
		}

		if(!touchCmdArea && (int)apdat_.save_.ints[7]!=0){
			g.SetRenderMode(0, 128, 127);
		}
		// The tactics button shows the current tactics name; its touch area reports 200, and the
		// two arrow areas report 16 and 18 through id 31.
		int[] buttonArea = main.AppData.DrawCommandButton01(g, (string)null, 0, y0+CHARA_PANEL_HEIGHT+38, VIEW_W, 38, kairo.unity.ui.Graphics.GetColorOfRGB(40, 60, 87), kairo.unity.ui.Graphics.GetColorOfRGB(46, 68, 103), kairo.unity.ui.Graphics.GetColorOfRGB(93, 136, 206), kairo.unity.ui.Graphics.GetColorOfRGB(61, 90, 136), kairo.unity.ui.Graphics.GetColorOfRGB(89, 131, 198));
		kairo.unity.ui.TextLayout.Draw(g, apdat_.GetSakusen().name_, buttonArea[0], buttonArea[1], buttonArea[2], buttonArea[3], main.AppData.COLOR_WHITE, 0, 34);
		apdat_.resInterface_.seb[22].DrawFrame(g, buttonArea[0]+20, buttonArea[1]+buttonArea[3]/2, apdat_.resInterface_.img, 0, -1);
		apdat_.resInterface_.seb[22].DrawFrame(g, buttonArea[0]+buttonArea[2]-20, buttonArea[1]+buttonArea[3]/2, apdat_.resInterface_.img, 1, -1);
		if(!touchCmdArea && (int)apdat_.save_.ints[7]!=0){
			g.SetRenderMode(0, 255, 0);
		}

		if(touchCmdArea && !field_finish){
			surface.GameView.AddTouch(
				g,
				32,
				buttonArea[0], buttonArea[1],
				buttonArea[2], buttonArea[3],
				0x20000 | 200,
				kairo.unity.surface.TouchOption.Create().Margin(0, 0, 0, 0)
			);
			surface.GameView.AddTouch(
				g,
				31,
				buttonArea[0]+20, buttonArea[1],
				20, buttonArea[3],
				16,
				kairo.unity.surface.TouchOption.Create().Margin(10, 10, 0, 0)
			);
			surface.GameView.AddTouch(
				g,
				31,
				buttonArea[0]+buttonArea[2]-20, buttonArea[1], buttonArea[2], buttonArea[3],
				18,
				kairo.unity.surface.TouchOption.Create().Margin(10, 10, 0, 0)
			);
		}
		
		int[] rect = apdat_.resInterface_.seb[139].GetSprite(0, 0);
		
		if((int)apdat_.save_.ints[7]!=0 && surface.GameView.GetInstance().CheckTouch(55)){
			g.SetRenderMode(1, 255, 255);
		}
		
		// If the button under the bar would pass the game height, it is drawn and registered above
		// the bar at the right instead.
		if(buttonArea[1]+buttonArea[3]+4+rect[5] > view_.GetGameHeight()){
			apdat_.resInterface_.seb[139].DrawFrame(g, VIEW_W-rect[4], y0 - rect[5]-2, apdat_.resInterface_.img, 0, -1);
			surface.GameView.AddTouch(
				g,
				55,
				VIEW_W-rect[4], y0 - rect[5]-2,
				rect[4], rect[5],
				18,
				kairo.unity.surface.TouchOption.Create(8).Margin(10, 10, 10, 0)
			);
		}else{
			apdat_.resInterface_.seb[139].DrawFrame(g, (VIEW_W-rect[4])/2, buttonArea[1]+buttonArea[3]+4, apdat_.resInterface_.img, 0, -1);
			surface.GameView.AddTouch(
				g,
				55,
				(VIEW_W-rect[4])/2, buttonArea[1]+buttonArea[3]+4,
				rect[4], rect[5],
				18,
				kairo.unity.surface.TouchOption.Create(8).Margin(10, 10, 4, 10)
			);
		}

		if(surface.GameView.GetInstance().CheckTouch(55)){
			g.SetRenderMode(0, 255, 0);
		}
	}
	
	/// <summary>
	/// Walks backwards so RemoveElementAt does not skip entries. Entries with line -1 are handled
	/// only at index 0, so they run one at a time. A waiting entry only counts its wait down, and
	/// an entry is removed once its frame plus one reaches its limit.
	/// </summary>
	public void UpdatePopup(java.util.Vector<object[]> popups){
		for(int i=popups.Size()-1;i>=0;i--){
			object[] args = popups.ElementAt(i);
			java.lang.JInteger frame = (java.lang.JInteger)args[StageForm.POPUP_FRAME];
			java.lang.JInteger limit = (java.lang.JInteger)args[StageForm.POPUP_LIMIT];
			java.lang.JInteger lineC = (java.lang.JInteger)args[StageForm.POPUP_LINE];
			java.lang.JInteger waitC = (java.lang.JInteger)args[StageForm.POPUP_WAIT];
			
			if(lineC.IntValue() == -1 && i!=0){
				continue;
			}
			
			// The decremented wait is stored as a new JInteger in the record.
			if(waitC.IntValue() > 0){
				args[StageForm.POPUP_WAIT] = new java.lang.JInteger(waitC.IntValue()-1);
				continue;
			}
			
			int popupFrame = frame.IntValue();
			
			popupFrame++;
			if(popupFrame >= limit.IntValue()){
				popups.RemoveElementAt(i);
				continue;
			}
		}
	}

	/// <summary>
	/// Advances each visible popup's frame by one per draw and stores it back. Popups waiting or
	/// queued behind another with line -1 are skipped, and each line stacks 16 pixels lower from
	/// VIEW_Y+40.
	/// </summary>
	public void DrawPopup(kairo.unity.ui.Graphics g, java.util.Vector<object[]> popups){
		for(int i=0;i<popups.Size();i++){
			object[] args = popups.ElementAt(i);
			java.lang.JInteger type = (java.lang.JInteger)args[POPUP_TYPE];
			java.lang.JInteger frame = (java.lang.JInteger)args[POPUP_FRAME];
			java.lang.JInteger limit = (java.lang.JInteger)args[POPUP_LIMIT];
			string text = (string)args[POPUP_TEXT];
			int[] values = (int[])args[POPUP_VALUES];
			java.lang.JInteger lineC = (java.lang.JInteger)args[POPUP_LINE];
			java.lang.JInteger waitC = (java.lang.JInteger)args[POPUP_WAIT];
			
			if(lineC.IntValue() == -1 && i!=0){
				continue;
			}
			
			if(waitC.IntValue() > 0){
				continue;
			}
			
			int line = lineC.IntValue();
			if(line == -1){
				line = 0;
			}
			
			int popupFrame = frame.IntValue();
			popupFrame++;
			args[POPUP_FRAME] = new java.lang.JInteger(popupFrame);
			
			int width = 160;
			int height = 16;
			int x = VIEW_W / 2 - width/2;
			int y = VIEW_Y + 40;

			if(type.IntValue() == POPUP_TYPE_NORMAL || type.IntValue()==POPUP_TYPE_UNIQUE){
				// Slides in from the right over 8 frames and out to the left over the last 8
				// frames before the limit; a 36-frame popup starts leaving at frame 28.
				int lx = (kairo.unity.graph.Graph.Easing(width-2, 0, 8, popupFrame, 100));
				if(popupFrame >= limit.IntValue() - 8){
					lx = -kairo.unity.graph.Graph.Easing(2, width, 8, popupFrame-(limit.IntValue()-8), 100);
				}
				y += height*line;
				g.SetClip(x, VIEW_Y, width, VIEW_H);
				//下地
				g.SetColor(main.AppData.COLOR_BLACK);
				g.SetRenderMode(1, 128, 127);
				g.FillRect(x+lx, y+0, width, height);
				g.SetRenderMode(0, 255, 0);
				kairo.unity.ui.TextLayout.Draw(g, text, VIEW_W / 2 + lx, y+4-2, main.AppData.COLOR_WHITE, 18);
				g.ClearClip();
			}else if(type.IntValue() == POPUP_TYPE_ELEMENT_V){
				y += height*line;
				g.SetClip(x, y, width, height);
				// ELEMENT_V slides vertically inside its own clip and draws element icon
				// 12+values[0] left of the centred text.
				int ly = (kairo.unity.graph.Graph.Easing(height-2, 0, 8, popupFrame, 100));
				if(popupFrame >= limit.IntValue() - 8){
					ly = -kairo.unity.graph.Graph.Easing(2, height, 8, popupFrame-(limit.IntValue()-8), 100);
				}
				g.SetColor(main.AppData.COLOR_BLACK);
				g.SetRenderMode(1, 128, 127);
				g.FillRect(x, y-ly, width, height);
				g.SetRenderMode(0, 255, 0);
				kairo.unity.ui.TextLayout t = new kairo.unity.ui.TextLayout();
				t.SetSize(width, height);
				t.SetLineSpace(0);
				t.SetAnchor(34);
				t.SetColor(main.AppData.COLOR_WHITE);
				t.SetText(text);
				t.Flush();
				
				int wd = t.GetTextWidth();
				apdat_.resCom_.seb[102].DrawFrame(g, VIEW_W / 2 - wd/2 - 2, y+1-ly, apdat_.resCom_.img, 12+values[0], -1);
				
				t.Draw(g, x, y-ly);
				
				g.ClearClip();
			}else if(type.IntValue() == POPUP_TYPE_HUMAN){
				// HUMAN draws bust-ups 16 pixels apart for the human ids in values, between the
				// background and the text.
				int lx = (kairo.unity.graph.Graph.Easing(width-2, 0, 8, popupFrame, 100));
				if(popupFrame >= limit.IntValue() - 8){
					lx = -kairo.unity.graph.Graph.Easing(2, width, 8, popupFrame-(limit.IntValue()-8), 100);
				}
				y += height*line;
				g.SetClip(x, VIEW_Y, width, VIEW_H);
				//下地
				g.SetColor(main.AppData.COLOR_BLACK);
				g.SetRenderMode(1, 128, 127);
				g.FillRect(x+lx, y, width, height);
				g.SetRenderMode(0, 255, 0);
				g.ClearClip();
				for(int j=0;j<values.Length;j++){
					game.Human human = apdat_.GetHuman(values[j]);
					data.Character chara = human.GetCharacter();
					int cx = x + 20 + j * 16;
					int cy = y + height;
					chara.DrawBustup(g, cx, cy);
				}
				g.SetClip(x, VIEW_Y, width, VIEW_H);
				kairo.unity.ui.TextLayout.Draw(g, text, x, y, width, height, main.AppData.COLOR_WHITE, 0, 34);
				g.ClearClip();
			}else if(type.IntValue() == POPUP_TYPE_ELEMENT_H){
				// ELEMENT_H slides horizontally and moves the element icon with the text.
				int lx = (kairo.unity.graph.Graph.Easing(width-2, 0, 8, popupFrame, 100));
				if(popupFrame >= limit.IntValue() - 8){
					lx = -kairo.unity.graph.Graph.Easing(2, width, 8, popupFrame-(limit.IntValue()-8), 100);
				}
				y += height*line;
				g.SetClip(x, y, width, height);
				//下地
				g.SetClip(x, VIEW_Y, width, VIEW_H);
				g.SetColor(main.AppData.COLOR_BLACK);
				g.SetRenderMode(1, 128, 127);
				g.FillRect(x+lx, y, width, height);
				g.SetRenderMode(0, 255, 0);
				kairo.unity.ui.TextLayout t = new kairo.unity.ui.TextLayout();
				t.SetSize(width, height);
				t.SetLineSpace(0);
				t.SetAnchor(34);
				t.SetColor(main.AppData.COLOR_WHITE);
				t.SetText(text);
				t.Flush();
				
				int wd = t.GetTextWidth();
				apdat_.resCom_.seb[102].DrawFrame(g, VIEW_W / 2 - wd/2 - 2 + lx, y+1, apdat_.resCom_.img, 12+values[0], -1);
				
				t.Draw(g, x+lx, y);
				g.ClearClip();
			}
		}
	}

	/// <summary>
	/// Sets the view size to the full game size, without the scale that GetGameWidth applies.
	/// </summary>
	public void ResetViewSize(){
		VIEW_W = view_.GetGameWidth();
		VIEW_H = view_.GetGameHeight();
	}

	//人間の体力を基準にして、クリア条件を満たしているか
	public bool IsLose(){
		// Any party member with HP above 0 means no loss. An empty or fully dead party still
		// counts as not lost while a visible enemy is in state 19 or 20.
		for(int i=0;i<apdat_.editResidents_.Length;i++) {
			game.Human this_human = apdat_.editResidents_[i];
			if(this_human==null){
				continue;
			}
			if(this_human.GetHp() > 0){
				return false;
			}
		}
		
		java.util.Vector<game.Human> visibleEnemies = apdat_.stageMap_.GetVisibleEnemy();
		for(int i=0;i<visibleEnemies.Size();i++){
			game.Human human = visibleEnemies.ElementAt(i);
			if(human.state_==19
				|| human.state_==20
			){
				return false;
			}
		}
		return true;
	}

	/// <summary>
	/// True once the map is cleared or lost; several touch areas and timers stop at that point.
	/// </summary>
	public bool IsStageFinish(){
		return apdat_.stageMap_.IsClearMap() || apdat_.stageMap_.IsStageLose();
	}

	public override int GetHashCode(){
		return base.GetHashCode();
	}

	public int GetSideBarHeight(){
		return VIEW_H;
	}
		
	/// <summary>
	/// Ends the battle. It counts a clear in ints[22] or a non-clear in ints[23] (clamped at
	/// int.MaxValue), frees the map and its saved blob, resets the party and the battle events,
	/// removes enemies, clones, used items and the slot-3 guest, updates health at rank 3 and
	/// above, saves, and disposes the offscreen.
	/// </summary>
	public override bool Finish(){
		base.Finish();
		
		kairo.unity.util.Log.Info("@@ 结束战斗画面 "+apdat_.stageMap_.IsClearMap(), null);
		if(apdat_.stageMap_.IsClearMap()){
			apdat_.save_.ints[22] = (kairo.unity.util.SecureInt)main.AppData.Clamp((int)apdat_.save_.ints[22] + 1, 0, int.MaxValue);
			// A slot-3 friend used in a cleared battle gets a recast time of 1500.
			if(apdat_.editResidents_[3] != null){
				main.AppData.FriendRecastTime recastTime = new main.AppData.FriendRecastTime(apdat_.editResidents_[3].friend_, 1500L);
				apdat_.friendRecastTime_.AddElement(recastTime);
			}
		}else{
			apdat_.save_.ints[23] = (kairo.unity.util.SecureInt)main.AppData.Clamp((int)apdat_.save_.ints[23] + 1, 0, int.MaxValue);
		}

		// After this the map is null, so nothing that reads apdat_.stageMap_ may run for this form
		// again.
		apdat_.stageMap_.Dispose();
		apdat_.stageMap_ = null;
		
		apdat_.save_.bins[main.AppData.SAVEB_BATTLE] = null;
		
		kairo.unity.util.Log.Info("@@ 资源"+kairo.common.cfg.Config.createImageArea_, null);
		for(int i=0;i<apdat_.editResidents_.Length;i++) {
			if(apdat_.editResidents_[i]==null){
				continue;
			}

			apdat_.editResidents_[i].InitBattle();
		}

		// Resets the run counts of battle events 300 and up so the per-frame event scan can fire
		// them in the next battle.
		for(int i=300;i<apdat_.eventData_.Length;i++) {
			if(apdat_.eventData_[i] == null){
				continue;
			}
			apdat_.eventNum_[i] = 0;
		}

		// Walks backwards while removing enemies and clones from the app, then empties
		// battleHumans_.
		for(int i=apdat_.battleHumans_.Size()-1;i>=0;i--){
			game.Human h = apdat_.battleHumans_.ElementAt(i);
			if(h.type_==1 || h.IsBunshin()){
				apdat_.RemoveHuman(h);
			}
		}
		apdat_.battleHumans_.RemoveAllElements();

		if(removeFriend_ && apdat_.editResidents_[3] != null){
			apdat_.RemoveHuman(apdat_.editResidents_[3]);
		}

		// Removes used items from the highest index down, so lower indices stay valid during
		// removal.
		for(int i=syouhiItems_.Length-1;i>=0;i--){
			if(!syouhiItems_[i]){
				continue;
			}
			apdat_.editStageItem_.RemoveElementAt(i);
		}

		if(confirmLose_){
			game.Human f = apdat_.editResidents_[3];
			if(f != null){
				if(!apdat_.friends_.Contains(f)){
					apdat_.RemoveHuman(apdat_.editResidents_[3]);
				}
			}
		}
		// Slot 3 is always emptied after the battle, whether or not its human was removed.
		apdat_.editResidents_[3] = null;
		
		// Each resident's health is updated with whether it was in the battle party.
		if(apdat_.GetRank() >= 3 ){
			for(int i=0;i<apdat_.residents_.Size();i++){
				game.Human human = apdat_.residents_.ElementAt(i);
				bool isEdit = false;
				for(int j=0;j<apdat_.editResidents_.Length;j++){
					if(apdat_.editResidents_[j] == null){
						continue;
					}
					if(human == apdat_.editResidents_[j]){
						isEdit = true;
						break;
					}
				}
				human.UpdateKenkou(isEdit);
			}
		}
		
		// As in Init, a failed save only shows a dialog.
		try{
            system.BririlinService.GetInstance().SaveAll();
        }catch(System.Exception e){
			if(kairo.common.cfg.Config.PRINT)
				kairo.unity.util.Log.Info(e);
            Push(SubForm.MakeDialog(LT("<0>【<1>】", LT("保存失败")+"\t"+apdat_.saveLine_)));
        }

		if(offGameScreen_!=null){
			offGameScreen_.Dispose();
		}
		offGameScreen_ = null;
		
		return true;
	}

	public override bool Resume(){
		base.Resume();
		return true;
	}
	
	/// <summary>
	/// Always zeroes frame_, even when re-entering the same state, and clears dialog_, so any
	/// dialog result not yet read is dropped.
	/// </summary>
	public void ChangeState(int state){
		SetStateSoftLabel(state);
		
		frame_ = 0;
		if(state_!=state){
			oldState_ = state_;
		}
		state_ = state;
		dialog_ = null;
	}
	
	/// <summary>
	/// softLabels_ has one entry per state, so an id outside 0 to 9 throws here.
	/// </summary>
	public void SetStateSoftLabel(int state){
		int[] labels = softLabels_[state];
		if(labels!=null){
			int leftIdx = labels[0];
			int rightIdx = labels[1];
			SetSoftLabel(main.AppData.softLabels_[leftIdx], main.AppData.softLabels_[rightIdx], null, null);
		}
	}
	
	public override int GetTouchValue(int type, int index){
		// Only the upper 16 bits choose the value; 0x20064 is treated as 0x20000 and returns
		// select_.
		type &= unchecked((int)0xffff0000);
		switch(type){
		case 0x20000:
			return select_;
		case 0xC0000:
			return select2_;
		case 0xD0000:
			return select3_;
		case 0x120000:
			return selectEnemy_;
		}
		return base.GetTouchValue(type, index);
	}
	
	/// <summary>
	/// Masks the type the same way before choosing the field; unhandled types go to the base form.
	/// </summary>
	public override void SetTouchValue(int type, int value){
		type &= unchecked((int)0xffff0000);
		switch(type){
		case 0x20000:
			select_ = value;
			break;
		case 0xC0000:
			select2_ = value;
			break;
		case 0xD0000:
			select3_ = value;
			break;
		case 0x120000:
			selectEnemy_ = value;
			break;
		default:
			base.SetTouchValue(type, value);
			break;
		}
	}

	/// <summary>
	/// Only component 17, the view area registered in _draw, is handled here; it goes to
	/// OnTouchCamera.
	/// </summary>
	public override bool OnTouchEvent(kairo.unity.surface.TouchEvent e){
		switch(e.component.id){
		case 17:
			OnTouchCamera(e.type, e.component.value, e);
			return false;
		}
		return true;
	}
	
	//画面外ドラッグ
	public void OnTouchCamera(int type, int v, kairo.unity.surface.TouchEvent e){
		int x = e.x;
		int y = e.y;
		// Converts the touch to world coordinates using the scale: at scale 100 with camX_ 240,
		// touch x 50 becomes 290, and y is taken relative to VIEW_Y.
		int wx = (this.camX_+(e.x)*100/scale_);
		int wy = (this.camY_+((e.y)-VIEW_Y)*100/scale_);

		switch(type){
			// Type 0 records the drag start and resets the reward count. Unless the map is cleared
			// or the battle lost, touching an enemy in STATE_MAIN or STATE_NEXT_STAGE makes it the
			// target with a touch effect.
			case 0:
				dragX_ = x;
				dragY_ = y;
				touchDragRewardCount_ = 0;
				
				if(apdat_.stageMap_.IsClearMap() || IsLose()){
					break;
				}
				if(!IsLose()){
					if(state_ == STATE_MAIN || state_ == STATE_NEXT_STAGE){
						game.Human touchedHuman = GetHuman(wx, wy);
						if(touchedHuman != null){
							itemList_ = null;
							
							if(touchedHuman.type_ == 1 && targetEnemy_!=touchedHuman){
								surface.TouchEffect te = view_.AddEffect(1, 0, 0, -1, null);
								te.arg_ = touchedHuman;
								targetEnemy_ = touchedHuman;
							}
						}
					}
				}
				break;
			case 8:
				dragX_ = x;
				dragY_ = y;
				break;
			// Type 5 in STATE_NEXT_STAGE advances the battle. Residents with ability 15 or 16
			// first apply its linked item, then the map either prepares a background change or
			// scrolls to the next stage.
			case 5:
				if(state_ == STATE_NEXT_STAGE && !IsLose()){
					for(int i=0;i<apdat_.editResidents_.Length;i++){
						if(apdat_.editResidents_[i] == null){
							continue;
						}
						game.Human shibari = apdat_.editResidents_[i];
						
						if(shibari.ExistNouryoku(15)){
							data.StageItemData shibariItem = apdat_.stageItemData_[shibari.GetNouryokuByType(15).GetData().item_];
							apdat_.stageMap_.UseItem(shibariItem, shibari, null,null, true, shibari.GetNouryokuValue(15), false);
						}
						
						if(shibari.ExistNouryoku(16)){
							data.StageItemData shibariItem = apdat_.stageItemData_[shibari.GetNouryokuByType(16).GetData().item_];
							apdat_.stageMap_.UseItem(shibariItem, shibari, null, null, true, shibari.GetNouryokuValue(16), false);
						}
					}
					
					if(apdat_.stageMap_.IsChangeStage()){
						ChangeState(STATE_CHANGE_BG_PREPARE);
						try{
							ResetOffscreen();
						}catch(System.Exception){
						}
					}else{
						ChangeState(STATE_SCROLL_STAGE);
						apdat_.stageMap_.ToNextStage();
					}
				}
				break;
			case 1:
				break;
			case 6:
				break;
			case 12:
				break;
		}
	}

	/// <summary>
	/// Zeroes each battle human's special damage and its effect frame.
	/// </summary>
	public void PrepareSpecialAttack(){
		for(int i=0;i<apdat_.battleHumans_.Size();i++){
			game.Human human = apdat_.battleHumans_.ElementAt(i);
			human.damageSp_ = 0;
			human.hpSpEffFrame_ = 0;
		}
	}

	/// <summary>
	/// For VIEW_Y 11 and VIEW_H 260 this gives 229; TouchReward places its heart effects just above
	/// it.
	/// </summary>
	public int GetBottomBarTop(){
		return VIEW_Y + VIEW_H - CHARA_PANEL_HEIGHT;
	}

	/// <summary>
	/// Horizontal offset that centres a 240-pixel bar: 0 at width 240 and 20 at width 280.
	/// </summary>
	public int GetBottomBarLeft(){
		return (VIEW_W - 240) / 2;
	}

	public void TouchReward(game.Reward reward, bool screen){
		if(reward != null){
			//カメラ移動分だけスクロールの位置を戻す
			int psw = (int)reward.x_ - this.camX_;
			// Screen-relative start of the reward, used as the origin of the type-4 fly effect.
			int ysw = (int)reward.y_ - this.camY_ - (int)reward.z_;
			
			//アイテムの場合
			if(!screen && (reward.type_==0
				|| reward.type_==7
				|| reward.type_==5
				|| reward.type_==6
				|| reward.type_==7)
			){
				// When screen is false, item types 0, 5, 6 and 7 are collected with a sound, plus
				// a rare effect for rare ones. State 5 removes the reward from drawing and from
				// GetReward.
				reward.ChangeState(5);
				apdat_.PlaySe(20);
				if(reward.IsRare()){
					apdat_.AddEffectRareGet((java.util.Vector)effect_, VIEW_W/2, 73, 20);
					apdat_.PlaySe(34);
				}
			}else if(!screen && reward.type_ == 1){
				apdat_.stageMap_.AddRewardMoney(reward.value_);
				reward.ChangeState(5);
				apdat_.PlaySe(9);
			//研究ポイント
			}else if(!screen && reward.type_ == 8){
				apdat_.stageMap_.AddRewardResearchPoint(reward.value_);
				reward.ChangeState(5);
				apdat_.PlaySe(9);
			}else if(!screen && reward.type_ == 2){
				apdat_.stageMap_.AddRewardMoney(reward.value_);
				reward.ChangeState(5);
				apdat_.PlaySe(9);
			}else if(!screen && reward.type_==4){
				surface.TouchEffect te = view_.AddEffect(10, 0, 0, -1, null);
				te.arg_ = new int[]{psw, ysw, VIEW_X+35+6+123, 22};
				
				int heartValue = 0;
				// Type 4 heals: each living resident adds its GetChiryoku to the total and shows a
				// heart at its panel, and the total goes to AddParamsRecovery and is shown as a
				// number.
				for(int j=0; j<apdat_.editResidents_.Length; j++){
					game.Human jibun = apdat_.editResidents_[j];
					if(jibun == null){
						continue;
					}
					if(jibun.GetHp() <= 0){
						continue;
					}
					int pileVal = jibun.GetChiryoku();
					heartValue += pileVal;
					int px = GetBottomBarLeft() + (j+1)*60 - 4;
					int py = GetBottomBarTop() - 2;
					apdat_.AddEffectHeart(effect_, pileVal, 25, px, py, 10);
				}
				apdat_.stageMap_.AddParamsRecovery(heartValue);
				apdat_.AddEffectNumPlusMinus(effect_, heartValue, 25, (view_.GetGameWidth() / 2 - 20), 22, 4, 10);
				reward.ChangeState(5);
				apdat_.PlaySe(9);
			}else if(!screen && reward.type_==3){
				reward.ChangeState(5);
				apdat_.PlaySe(9);
			}
			
			// The count grows for every non-null reward, even when screen is true and nothing is
			// collected.
			touchDragRewardCount_++;
		}
	}

	/// <summary>
	/// Rebuilds layer 1 with one background per stage. vx and vy are forced to 0 because the
	/// offscreen transform already applies the camera, so stage i's background sits at world x
	/// i*240. The inner loop runs once for the 240-pixel width, and stages with sprite -1 get none.
	/// </summary>
	public void UpdateOffscreen(){
		int vx = (VIEW_X-camX_);
		int vy = (VIEW_Y-camY_);
		
		vx = 0;
		vy = 0;
		
		apdat_.ClearZSortObjects(1);
		int idxStageCounter = -240;
		for(int i=0;i<apdat_.stageMap_.stageList_.Size();i++){
			data.MapStageData stage = apdat_.stageMap_.stageList_.ElementAt(i);
			int width = 240;
			int seb = stage.bgSeb_;

			idxStageCounter = i * 240;

			for(int j=idxStageCounter+width;idxStageCounter<j;idxStageCounter+=240){
				int x = idxStageCounter + vx; 
				int y = vy;
				int r = 0;
				//背景アルファ
				int alpha = 255;
				int eventFrame = 0;
				
				if(seb!=-1){
					apdat_.InsertGameObject(1, 8, 0, -10, seb, eventFrame, x, y, r, -1, alpha);
				}
			}
		}
	}

	/// <summary>
	/// Visible world width at the current scale: (game width - VIEW_X)*100/scale_, so 240 at scale
	/// 200 gives 120.
	/// </summary>
	public int GetGameWidth(){
		return (view_.GetGameWidth()-VIEW_X)*100/scale_;
	}

	public int GetGameHeight(){
		return (view_.GetGameHeight()-VIEW_Y)*100/scale_;
	}

	/// <summary>
	/// Returns the shared buffer filled with the current minimum and maximum scale.
	/// </summary>
	private int[] GetScaleRange(){
		getScaleRange_tmp[0] = GetScaleMin();
		getScaleRange_tmp[1] = GetScaleMax();
		return getScaleRange_tmp;
	}
	
	/// <summary>
	/// Screens wider than 240 cannot zoom out as far (75 against 60).
	/// </summary>
	private int GetScaleMin(){
		if(view_.GetGameWidth()>240){
			return 75;
		}else{
			return 60;
		}
	}
	
	private int GetScaleMax(){
		return 200;
	}
	
	/// <summary>
	/// Clamps the scale and does nothing if it is unchanged. Otherwise it moves the camera by half
	/// the change in visible size to keep the centre; going from 100 to 200 at width 240 shrinks
	/// the view to 120 and moves camX_ right by 60.
	/// </summary>
	private void SetScale(int scale){
		int[] minMax = GetScaleRange();
		scale = main.AppData.Clamp(scale, minMax[0], minMax[1]);
		if(scale==this.scale_){
			return;
		}

		int oldViewW = GetGameWidth();
		int oldViewH = GetGameHeight();

		scale_ = scale;
		
		SetCameraPosition(camX_-(GetGameWidth()-oldViewW)/2, camY_-(GetGameHeight()-oldViewH)/2);
		
		ResetOffscreen();
	}
	
	public void SetCameraPosition(int x, int y){
		int stageW = apdat_.stageMap_.viewX_ + apdat_.stageMap_.viewW_;
		// x is clamped between the stage's left edge and the map view's right edge minus the
		// visible width; y always follows the map's viewY_.
		camX_ = main.AppData.Clamp(x, GetCameraLeft(), stageW-GetGameWidth());
		camY_ = apdat_.stageMap_.viewY_;
	}

	internal game.Human GetHuman(int x, int y){
		return GetHuman(x, y, apdat_.battleHumans_);
	}
	
	/// <summary>
	/// Searches only the non-null party slots.
	/// </summary>
	internal game.Human GetResident(int x, int y){
		java.util.Vector<game.Human> humans = new java.util.Vector<game.Human>();
		for(int j=0;j<apdat_.editResidents_.Length;j++){
			if(apdat_.editResidents_[j] == null){
				continue;
			}
			humans.AddElement(apdat_.editResidents_[j]);
		}
		return GetHuman(x, y, humans);
	}
	
	/// <summary>
	/// Returns the living, visible human nearest to the point whose hit box contains it, or null.
	/// The box is 34 by 34 (46 by 46 when shadow_ is 3), scaled by the character's scale (150 gives
	/// 51), standing on the feet and raised by z_. Party clones and humans outside the stage are
	/// skipped.
	/// </summary>
	internal game.Human GetHuman(int x, int y, java.util.Vector<game.Human> list){
		int[][] human_offset = {new int[]{34, 34}, new int[]{34, 34}, new int[]{34, 34}, new int[]{46, 46}};
		
		game.Human target = null;
		int len = Int32.MaxValue;
		for(int i=0;i<list.Size();i++) {
			game.Human h = list.ElementAt(i);
			if(h.type_ == 0 && h.IsBunshin()){
				continue;
			}
			data.Character chara = h.GetCharacter();
			int w = human_offset[chara.shadow_][0] * chara.GetScale() / 100;
			int h_ = human_offset[chara.shadow_][1] * chara.GetScale() / 100;
			
			// Out Of Stage
			if(h.x_ < apdat_.stageMap_.GetStageLeft() || h.x_ > apdat_.stageMap_.GetStageRight()) {
				continue;
			}
			if(h.GetHp() > 0 && h.Visible() && kairo.unity.math.KairoMath.CheckHitPointRect(x, y, (int)h.x_ - w/2, (int)(h.y_ - h_ - h.z_), w, h_)){
				// Distances are squared and measured to a point 15 pixels above the feet, so among
				// overlapping boxes the one whose body is nearest wins.
				int lx = (int)(h.x_ - x);
				int ly = (int)(h.y_ - 15 - y);
				int l = lx * lx + ly * ly;
				if(l < len){
					target = h;
					len = l;
				}
			}
		}
		return target;
	}

	internal void DrawHumanTouchRect(kairo.unity.ui.Graphics g, java.util.Vector<game.Human> list){
		int[][] human_offset = {new int[]{34, 34}, new int[]{34, 34}, new int[]{34, 34}, new int[]{46, 46}};

		for(int i=0;i<list.Size();i++) {
			game.Human h = list.ElementAt(i);
			data.Character chara = h.GetCharacter();
			int w = human_offset[chara.shadow_][0] * chara.GetScale() / 100;
			int h_ = human_offset[chara.shadow_][1] * chara.GetScale() / 100;

			g.SetColor(main.AppData.COLOR_RED);
			// Same boxes as GetHuman, moved into screen coordinates for the debug overlay.
			int px = VIEW_X + (int)h.x_ - w/2 - camX_;
			int py = VIEW_Y + (int)(h.y_ - h_ - h.z_) - camY_;
			g.DrawRect(px, py, w, h_);
		}
	}

	/// <summary>
	/// Returns the collectable reward (state 0 or 4, within the 240-pixel stage span) nearest to
	/// the point, using a 40 by 40 box centred on it, raised 8 pixels for type 3; returns null if
	/// none.
	/// </summary>
	public game.Reward GetReward(int x, int y){
		int touchW = 40;
		int touchH = 40;
		
		int extraW = 0;
		int extraH = 0;
		game.Reward target = null;
		int len = Int32.MaxValue;
		for(int i=0;i<apdat_.stageMap_.rewards_.Size();i++) {
			game.Reward r = apdat_.stageMap_.rewards_.ElementAt(i);
			
			int w = touchW+extraW;
			int h = touchH+extraH;
			
			if(r.state_!=0 && r.state_!=4){
				continue;
			}
			if(r.x_ < apdat_.stageMap_.GetStageLeft() || r.x_ > apdat_.stageMap_.GetStageLeft() + 240){
				continue;
			}
			if(kairo.unity.math.KairoMath.CheckHitPointRect(x, y, (int)r.x_-w/2, (int)(r.y_ - h/2 - r.z_ - (r.type_==3 ? 8 : 0)), w, h)){
				int lx = (int)(r.x_ - x);
				int ly = (int)(r.y_ - 15 - y);
				int l = lx * lx + ly * ly;
				if(l < len) {
					target = r;
					len = l;
				}
			}
		}
		return target;
	}

	/// <summary>
	/// Outlines each collectable reward's 36-pixel debug box, offset by the camera.
	/// </summary>
	public game.Reward DrawRewardTouchRect(kairo.unity.ui.Graphics g){
		int touchW = 36;
		int touchH = 36;
		
		int extraW = 0;
		int extraH = 0;
		game.Reward target = null;
		for(int i=0;i<apdat_.stageMap_.rewards_.Size();i++) {
			game.Reward r = apdat_.stageMap_.rewards_.ElementAt(i);
			
			int w = touchW+extraW;
			int h = touchH+extraH;
			
			if(r.state_!=0 && r.state_!=4){
				continue;
			}
			int px = (int)r.x_-w/2 - camX_;
			int py = (int)(r.y_ - h/2 - r.z_ - (r.type_==3 ? 8 : 0)) - camY_;
			g.SetColor(main.AppData.COLOR_BLUE);
			g.DrawRect(px, py, w, h);
		}
		return target;
	}

	/// <summary>
	/// Offset that converts world coordinates to screen coordinates, the same one the render
	/// transforms use.
	/// </summary>
	public int GetViewOffsetX(){
		return VIEW_X - camX_;
	}

	public int GetViewOffsetY(){
		return VIEW_Y - camY_;
	}

	public int GetCamX(){
		return camX_;
	}
	
	public int GetCamY(){
		return camY_;
	}

	/// <summary>
	/// The camera's left limit is the current stage's left edge.
	/// </summary>
	public int GetCameraLeft(){
		return apdat_.stageMap_.GetStageLeft();
	}

	public int GetCameraTop(){
		return VIEW_Y;
	}

	public void ClearPopup(){
		popup_.RemoveAllElements();
	}

	/// <summary>
	/// True if any queued popup has the given type.
	/// </summary>
	public bool ExistPopup(int type){
		for(int i=0;i<popup_.Size();i++){
			object[] args = popup_.ElementAt(i);
			java.lang.JInteger t = (java.lang.JInteger)args[StageForm.POPUP_TYPE];
			if(t.IntValue() == type){
				return true;
			}
		}
		return false;
	}
	
	/// <summary>
	/// A limit of 0 or less becomes 36 frames. Frame starts at 0, and line and wait are stored as
	/// given.
	/// </summary>
	public void AddPopup(int type, int limit, string text, int[] values, int line, int wait){
		if(limit <= 0){
			limit = 36;
		}
		popup_.AddElement(new object[]{
			new java.lang.JInteger(type),
			new java.lang.JInteger(0), 
			new java.lang.JInteger(limit), 
			text, 
			values,
			new java.lang.JInteger(line),
			new java.lang.JInteger(wait)
		});
	}

	public int GetPopupNullLine(){
		for(int i=0;i<4;i++){
			bool more = false;
			for(int j=0;j<popup_.Size();j++){
				object[] args = popup_.ElementAt(j);
				java.lang.JInteger l = (java.lang.JInteger)args[StageForm.POPUP_LINE];
				if(l.IntValue()==i){
					more = true;
					break;
				}
			}
			if(!more){
				return i;
			}
		}
		// All four lines are taken.
		return -1;
	}
}

}
