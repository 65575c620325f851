/*
 * Runs the title screen. Init loads the title graphics, restores sound settings from the system
 * save and picks up to two characters to show. Update runs once per frame: it handles closed
 * dialogs, picks up results from a background worker thread, moves the clouds and handles keys for
 * the main menu and the save-migration menu. Draw paints the background, clouds, characters, the
 * dropping title logo and the menus. Network work runs on a JThread that ThreadStart sets up
 * through thMode_ and thArguments_; Run writes thResult_ and thState_, which the next Update reads
 * and resets. The migration state in system-save int slot 15 (0 while waiting to be received, 1
 * once moved) replaces the normal menu in Update, Draw and SetSoftlabel.
 */
using System;
using System.Collections.Generic;
using kairo.common.cfg;
using kairo.unity.form;
using kairo.unity.graph;
using kairo.unity.io;
using kairo.unity.ui;
using kairo.unity.util;
using kfw.panel;
using main;
using surface;
using system;
using system.form;
using system.panel;
using game;
using kairo.unity.surface;
using system.friend.ui;
using system.friend;
using java.util;
using java.io;

namespace form {
	public class TitleForm : MyFormBase, java.lang.JRunnable {
		// -------- 状態ごとのソフトラベル --------
		private static readonly int[][] softLabels_ = new int[][]{
			new int[]{9,2},
			new int[]{0,3},
		};

		private const int RESTITLE_SEB_TITLE = 1;
		private const int RESTITLE_SEB_TITLE_BACK = 2;
		private const int RESTITLE_SEB_TITLE_BACK01 = 3;

		// -------- 状態 --------
		private const int STATE_MENU = 0;
		private const int STATE_MIGRATION = 1;

		/// <summary>
		/// Text for the single start button; Draw only reads the MENU_START entry.
		/// </summary>
		private string[] title = new string[]{ "开始" };
		// カーソル[0-3]
		private const int MENU_START = 0;
		private const int MENU_DATA = 1;
		private const int MENU_DELETE = 2;
		private const int MENU_END = 3;

		/// <summary>
		/// The exit id is set on the connection-failure dialog that Run pushes, and Update closes
		/// every form when a dialog with this id is seen.
		/// </summary>
		public const int DLGID_EXIT = 101;
		public const int DLGID_MIG_CANCEL = 999;

		// -------- スレッドモード --------
		private const int THMODE_GAME = 0;
		private const int THMODE_MIG_START = 1;
		private const int THMODE_MIG_READ = 2;
		private const int THMODE_MIG_CANCEL = 3;
		private const int THMODE_MIG_STATE = 4;

		/// <summary>
		/// NONE means no result is pending. RUN means the worker is active. Run sets SUCCEED or
		/// FAILURE, and Update handles that result exactly once before going back to NONE.
		/// </summary>
		private const int THSTATE_NONE = -1;
		private const int THSTATE_RUN = 0;
		private const int THSTATE_SUCCEED = 1;
		private const int THSTATE_FAILURE = 2;

		// -------- システムセーブ --------
		private const int SYS_INT_TUTORIAL = 1;
		private const int SYS_INT_TUTORIAL_STEP = 2;
		private const int SYS_INT_SOUND1 = 3;
		private const int SYS_INT_SOUND2 = 4;
		private const int SYS_INT_META = 6;
		private const int SYS_INT_SAVE = 7;
		private const int SYS_INT_MIG_STATE = 15;
		private const int SYS_STR_MIG_ID = 6;
		private const int FLAG_TUTORIAL_COMPLETE = 1;
		private const int RECORD_SAVE_BACKUP = 3;

		// -------- サウンド --------
		private const int CH_BGM = 0;
		private const int CH_SE = 1;
		private const int SOUND_STATE_STOP = 3;

		// -------- キー --------
		private const int KEY_POUND = 2048;
		private const int KEY_UP = 131072;
		private const int KEY_DOWN = 524288;
		private const int KEY_ENTER = 1048576;
		private const int MENU_KEYS = 198608;

		// -------- ソフトラベル --------
		private const int SLABEL_NONE = 0;
		private const int SLABEL_EXIT = 2;
		private const int SLABEL_BACK = 3;
		private const int SLABEL_SITE = 9;
		private const int SLABEL_MIG_CANCEL = 24;

		// -------- タッチ --------
		private const int TOUCH_KIND_LIST = 3;
		private const int TOUCH_KIND_BUTTON = 32;
		private const int TOUCH_KEY_DECIDE = 2;
		/// <summary>
		/// Touch ids carry a kind in the upper 16 bits and an item index in the lower bits;
		/// GetTouchValue and SetTouchValue mask the index off to find the kind.
		/// </summary>
		private const int TOUCH_MIGRATION_SELECT = 0x20000;
		private const int TOUCH_MENU_SELECT = 0x30000;
		private const int TOUCH_ID_WEB = 30;
		private const int TOUCH_LIMIT_DRAG_START = 4;
		private const int TOUCH_TYPE_DOWN = 0;
		private const int TOUCH_TYPE_BEGIN = 5;
		private const int TOUCH_TYPE_OUT = 6;
		private const int TOUCH_TYPE_MOVE = 10;
		private const int TOUCH_TYPE_UP = 13;

		// -------- 描画 --------
		private const int PAINT_MODE_COPY = 0;
		private const int PAINT_MODE_ALPHA = 1;
		private const int ANCHOR_RIGHT = 4;
		private const int ANCHOR_CENTER = 34;
		private const int FONT_MENU = 10;
		private const int RECT_WIDTH = 2;
		private const int RECT_HEIGHT = 3;

		private const int HUMAN_KIND_RESIDENT = 0;
		private const int HUMAN_CHECK_NEWGAME = 2;
		private const int FRIEND_TYPE_READY = 16;
		private const int FORM_ID_TITLE = 1;

		private const int SOFT_VERSION_MAJOR = 1;
		private const int SOFT_VERSION_MINOR = 1;
		private const string BUILD_DATE = "2017/04/10 21:41:56";

		AppData apdat_;
		Canvas canvas_;
		FormManager formMan_;
		ResourceManager resTitle_;

		int state_;
		int selMenu_;
		SubForm dialog_;
		FriendForm friendForm_;

		int titleFrame_;
		int poundPressCnt_;
		bool star_ = false;
		int selectSave_;
		int currentSave_;
		public int frame_;
		public string newGameName_;
		public int newGameFrame1_;
		public int newGameFrame2_;
		Human[] humans_;
		java.lang.JThread thread_;
		int thMode_;
		int thState_ = THSTATE_NONE;
		object thArguments_;
		object thResult_;
		Exception thException_;
		int migrationSelect_;
		/// <summary>
		/// Time in milliseconds of the last migration status request; 0 means polling has not
		/// started yet.
		/// </summary>
		long migrationCheckTime_;
		int showMenuFrame_;
		Vector<int[]> cloud_;

		/// <summary>
		/// Set when Enter skips the intro or when Draw sees the logo reach its resting height; menu
		/// input and the menu buttons wait for it.
		/// </summary>
		protected bool _finishTitleAnim = false;
		int bgScrollFrame_;
		
		/// <summary>
		/// Time the web label was pressed down, used for the long-press check; 0 cancels a pending
		/// long press.
		/// </summary>
		long webTouchBegin_;
		
		public TitleForm() : base(1) {
		}

		public override string ToString() {
			return "TitleForm:"+state_;
		}
		
		public override bool Init() {
			base.Init();
			
			apdat_ = AppData.GetInstance();

			canvas_ = Canvas.GetInstance();
			formMan_ = FormManager.GetInstance();
			canvas_.DecideKeyState();
			resTitle_ = new ResourceManager();
			// Title graphics come from record 2 of store 1 and are released again in Finish.
			resTitle_.Load(RecordStore.ReadRecord(1,2),3);

			newGameName_ = LT("宁静农园")+"\u0008";

			// ゲーム選択メニュー移行
			ChangeState(STATE_MENU);
			selMenu_ = 0;

			// 最後に使っていたセーブデータ
			selectSave_ = (int)apdat_.sysSave_.ints[SYS_INT_SAVE];
			currentSave_ = (int)apdat_.sysSave_.ints[SYS_INT_SAVE];
			if (selectSave_ < 0 || currentSave_ < 0) {
				selectSave_ = 0;
				currentSave_ = 0;
			}
			
			SoundPlayer sper = SoundPlayer.GetInstance();
			// BGM
			sper.SetVolume(CH_BGM, (int)apdat_.sysSave_.ints[SYS_INT_SOUND1] * 51);
			sper.SetMute(CH_BGM, ((int)apdat_.sysSave_.ints[SYS_INT_SOUND1] == 0));
			// SE
			sper.SetVolume(CH_SE, (int)apdat_.sysSave_.ints[SYS_INT_SOUND2] * 51);
			sper.SetMute(CH_SE, ((int)apdat_.sysSave_.ints[SYS_INT_SOUND2] == 0));

			// Track 55 plays first; Update switches to track 54 once track 55 reports the stopped
			// state.
			apdat_.resSound_.sound[55].SetLoop(0);
			apdat_.PlayBgm(55);

			poundPressCnt_ = 0;
			star_ = false;
					
			if( Config.PRINT )Log.Info("total:"+ java.lang.JRuntime.GetRuntime().TotalMemory());
			if( Config.PRINT )Log.Info("free:"+ java.lang.JRuntime.GetRuntime().FreeMemory());

			// Fills the two humans_ entries in character-index order with the first characters
			// that pass the new-game check; later matches find no free entry and are dropped.
			// Entries stay null if fewer than two match.
			humans_ = new Human[2];
			for (int i = 0; i < apdat_.characters_.Length; i++) {
				if (apdat_.characters_[i] == null) continue;
				if (!(apdat_.characters_[i]).Check(HUMAN_CHECK_NEWGAME)) continue;
				Human human = null;
				human = new Human(HUMAN_KIND_RESIDENT, i);

				for (int j = 0; j < humans_.Length; j++) {
					if (humans_[j] != null) continue;
					humans_[j] = human;
					break;
				}
			}

			return true;
		}
		
		/// <summary>
		/// Handles at most one kind of event per frame, in a fixed order: friend-form completion,
		/// dialog results, thread results, then timers, clouds and input. Each early return skips
		/// everything after it for that frame.
		/// </summary>
		public override bool Update() {
			base.Update();

			if (apdat_.resSound_.sound[55].GetState() == SOUND_STATE_STOP) {
				apdat_.PlayBgm(54);
			}
			// 初期化完了
			if (friendForm_ != null && friendForm_.type_==FRIEND_TYPE_READY) {
				if (friendForm_.result_ != -1) {
					formMan_.ChangeCurrentForm(apdat_.frmGame_, false);
				}
				friendForm_ = null;
				return true;
			}

			// ダイアログ結果
			if (state_ == STATE_MENU && dialog_ != null) {
				// ゲーム終了
				if (dialog_.dialogId_ == DLGID_EXIT) {
					dialog_ = null;
					return formMan_.RemoveAllForms();
				}
				// 移行キャンセル
				if (dialog_.dialogId_ == DLGID_MIG_CANCEL && dialog_.result_ == 0) {
					dialog_ = null;
					ThreadStart( THMODE_MIG_CANCEL, apdat_.sysSave_.strs[SYS_STR_MIG_ID].ToString() );
				// 終了
				} else if (dialog_.value1_ == 0 && dialog_.result_ == 0) {
					dialog_ = null;
					return formMan_.RemoveAllForms();
				// 公式サイト
				} else if (dialog_.value1_ == 1 && dialog_.result_ == 0) {
					dialog_ = null;
					Canvas.OpenBrowser(Config.URL_SITE);
				// 削除
				} else if (dialog_.value1_ == MENU_DELETE && dialog_.result_ == 0) {
					dialog_ = null;
					// Deleting marks the selected slot empty, saves the system data, empties
					// record 1 of store 0, moves the cursor back to start and shows a notice.
					apdat_.sysSave_.ints[SYS_INT_META + selectSave_] = -1;
					apdat_.SaveSystem();
					RecordStore.WriteRecord(0, 1, new byte[0]);
					selMenu_ = MENU_START;
					return Push(SubForm.MakeDialog("存档删除"));
				}

				dialog_ = null;
			}

			// スレッド処理
			if (thState_ != THSTATE_NONE) {
				// While the worker runs, the rest of Update is skipped. The exception is a
				// background status poll, so the screen keeps working during polling.
				if (thState_ == THSTATE_RUN) {
					if (thMode_ != THMODE_MIG_STATE) {
						return true;
					}
				} else {
					// The finally block resets the thread fields and restores the current state's
					// soft labels even if handling throws; ThreadStart had blanked those labels.
					try {
						if (thState_ == THSTATE_SUCCEED) {
							// 接続成功
							if (thMode_ == THMODE_MIG_START) {
								// 送信開始
								showMenuFrame_ = 0;
								apdat_.sysSave_.ints[SYS_INT_MIG_STATE] = 0;
								apdat_.sysSave_.strs[SYS_STR_MIG_ID] = (string)thResult_;
								apdat_.SaveSystem();
								ChangeState(STATE_MENU);
							} else if (thMode_ == THMODE_MIG_READ) {
								// 移行
								byte[][] datas = (byte[][])thResult_;
								// セーブ書きこみ
								RecordStore.WriteRecord(0, 0, datas[0]);
								RecordStore.WriteRecord(0, 1, datas[1]);

								// システムセーブのロード
								apdat_.LoadSystem(null);
								
								Dialog dl = new Dialog(0, LT("结束"));
								dl.SetText (
									LT("存档转移完毕。\n请重新启动游戏")
								);
								dl.Show();

								apdat_.resSound_.sound[54].Stop ();

								BririlinService notifyService = BririlinService.GetInstance();
								notifyService.Reboot ();

								apdat_.PlayBgm(-1);
								apdat_.frmBoot_.migrationReboot_ = true;
								return formMan_.ChangeCurrentForm(apdat_.frmBoot_, false);

							} else if (thMode_ == THMODE_MIG_CANCEL || thMode_ == THMODE_MIG_STATE) {
								if (thMode_ == THMODE_MIG_CANCEL) {
									showMenuFrame_ = 0;
								}
								// The polled or cancelled state is written to the system save only
								// when it differs, which avoids a save on every poll.
								int ret = (int)thResult_;
								if (ret != (int)apdat_.sysSave_.ints[SYS_INT_MIG_STATE]) {
									apdat_.sysSave_.ints[SYS_INT_MIG_STATE] = ret;
									apdat_.SaveSystem();
								}
							}
						} else if (thState_ == THSTATE_FAILURE && thMode_ != THMODE_MIG_STATE) {
							// 接続失敗
							if (Http.GetErrorCode() == 0) {
								Push(LT("发生了错误。"));
							} else {
								Push(Http.GetErrorText());
							}
							showMenuFrame_ = 0;
						}
					} finally {
						// ステータスの初期化
						thState_ = THSTATE_NONE;
						thException_ = null;
						thArguments_ = null;
						thResult_ = null;

						int[] labels = softLabels_[state_];
						if (labels != null) {
							SetSoftLabel(AppData.softLabels_[labels[0]], AppData.softLabels_[labels[1]], null, null);
						}
					}

					return true;
				}
			}

			SetSoftlabel();

			// Counters are clamped just below int.MaxValue, so they stop rising instead of
			// wrapping to negative.
			bgScrollFrame_ = AppData.ClampMax(bgScrollFrame_ + 1, int.MaxValue - 1);

			// 時間カウント
			frame_ = AppData.ClampMax(frame_ + 1, int.MaxValue - 1);
			titleFrame_ = AppData.ClampMax(titleFrame_ + 1, int.MaxValue - 1);

			// Three clouds are created on the first frame. Each holds a variant, an x position, a
			// y position within the upper half of the view, and a step per frame. Clouds that
			// start left of x 120 drift right and the rest drift left.
			if (cloud_ == null) {
				cloud_ = new Vector<int[]>();
				for(int i=0;i<3;i++){
					int[] cloud = new int[4];
					cloud[0] = 1 + AppData.Random(3);//雲バリエーション
					cloud[1] = AppData.Random2(192);//X位置
					int range=view_.GetGameHeight()/2 - 66;
					cloud[2] = AppData.Random(28 + range); //Y位置
					cloud[3] = (cloud[1] < 120 ? 1 : -1) * (1 + AppData.Random(2)); //移動

					cloud_.AddElement(cloud);
				}
			} else {
				for(int i=0;i<cloud_.Size();i++){
					int[] c = cloud_.ElementAt(i);
					c[1] += c[3]; //移動
					bool remove = false;
					// A cloud is re-rolled in place once it leaves the view: past -72 when moving
					// left, or past 312 when moving right.
					if (c[3] < 0) {
						if (c[1] < -72) remove = true;
					} else {
						if (c[1] > 320 - 8) remove = true;
					}

					if (remove) {
						c[0] = 1 + AppData.Random(3);//雲バリエーション
						c[1] = AppData.Random2(192);//X位置
						int range=view_.GetGameHeight()/2 - 66;
						c[2] = AppData.Random(28 + range); //Y位置
						c[3] = (c[1] < 120 ? 1 : -1) * (1 + AppData.Random(2)); //移動
					}
				}
			}

			// Holding the pound key for more than 80 frames in a row pushes SpForm. The previous
			// count lets the debug branch below detect a short press that was just released (1 to
			// 19 frames).
			int _poundPressCnt = poundPressCnt_;
			{
				if (canvas_.CheckKeyState(KEY_POUND) ) {
					poundPressCnt_++;
					if( poundPressCnt_ > 80 ){
						return Push(new SpForm());
					}
				}
				else {
					poundPressCnt_ = 0;
				}
			}

			// -------- 移行中 --------
			if ((int)apdat_.sysSave_.ints[SYS_INT_MIG_STATE] == 1 || (int)apdat_.sysSave_.ints[SYS_INT_MIG_STATE] == 0) {
				if (apdat_.IsPushSoftLabel(SLABEL_MIG_CANCEL)) {
					// 解除
					showMenuFrame_ = 0;
					dialog_ = SubForm.MakeDialog(LT("存档转移终止"), LT("是\t否"), 1);
					dialog_.dialogId_ = DLGID_MIG_CANCEL;
					return Push(dialog_);
				} else if (apdat_.IsPushSoftLabel(SLABEL_EXIT)) {
					// 閉じる
					formMan_.RemoveAllForms();
					return true;
				} else {
					// 10秒に一回確認するように
					if (migrationCheckTime_ == 0 || thState_ != THSTATE_NONE) {
						migrationCheckTime_ = java.lang.JSystem.CurrentTimeMillis();
					}
					if (thState_ == THSTATE_NONE && java.lang.JSystem.CurrentTimeMillis() - migrationCheckTime_ > 10 * 1000) {
						migrationCheckTime_ = java.lang.JSystem.CurrentTimeMillis();
						ThreadStart(THMODE_MIG_STATE, apdat_.sysSave_.strs[SYS_STR_MIG_ID].ToString());
					}
				}
			} else if (state_ == STATE_MENU) {
				// Debug shortcut: clears the tutorial-complete flag and step, removes every record
				// in store 1, saves the system data and restarts at the boot form.
				if (Config.DEBUG_CMD_DEV && poundPressCnt_ == 0 && _poundPressCnt > 0 && _poundPressCnt < 20 && !Config.PTW) {
					// チュートリアルとシステムデータを初期化して再起動
					apdat_.sysSave_.ints[SYS_INT_TUTORIAL] = BitUtil.Off((int)apdat_.sysSave_.ints[SYS_INT_TUTORIAL], FLAG_TUTORIAL_COMPLETE);
					apdat_.sysSave_.ints[SYS_INT_TUTORIAL_STEP] = 0;
					RecordStore rs = null;
					try {
						rs = RecordStore.OpenRecordStore(1);
						rs.RemoveAllRecord();
						apdat_.SaveSystem();
					} catch(Exception ee) {
						if( Config.PRINT )Log.Info(ee);
					} finally {
						if (rs != null) {
							try {
								rs.CloseRecordStore();
							} catch(Exception) {}
						}
						rs = null;
					}

					return formMan_.ChangeCurrentForm(apdat_.frmBoot_, false);
				}

				apdat_.resCom_.seb[0].Frame();

				// カーソル↑
				if (canvas_.CheckKeyRepeat(KEY_UP)) {
					// The cursor wraps over three entries, so pressing up from 0 gives (0 - 1 + 3)
					// % 3 = 2.
					selMenu_ = (selMenu_ - 1 + 3) % 3;
				}
				// カーソル↓
				if (canvas_.CheckKeyRepeat(KEY_DOWN)) {
					selMenu_ = (selMenu_ + 1 + 3) % 3;
				}

				// 終了確認
				if (apdat_.IsPushSoftLabel(SLABEL_EXIT)) {
					dialog_ = SubForm.MakeDialog(LT("结束游戏"), LT("是\t否"));
						
					dialog_.value1_ = 0;
					return formMan_.Push(dialog_);
				}

				// 公式サイト
				if (apdat_.IsPushSoftLabel(SLABEL_SITE)) {
					Canvas.OpenBrowser( Config.URL_SITE );
					return true;
				}
				// 決定
                if (canvas_.CheckKeyPulse(KEY_ENTER)) {
					// The first Enter only skips the intro. Setting titleFrame_ to 300 pushes the
					// frame-driven animations past their ends, and a later Enter acts on the
					// selected menu entry.
					if (_finishTitleAnim == false) {
						_finishTitleAnim = true;
					
						titleFrame_ = 300;
					} else {
						if (selMenu_ == MENU_DELETE) {
							// 削除選択
							dialog_ = SubForm.MakeDialog(LT("删除存档吗？"), LT("是\t否"), 1);
							dialog_.value1_ = MENU_DELETE;
							return Push(dialog_);
						}
						if (selMenu_ == MENU_DATA) {
							// 移行
							ChangeState(STATE_MIGRATION);
							return true;
						}
						// ゲーム開始
						StartGame();
					}
				} 
			} else if (state_ == STATE_MIGRATION) {
				// ---- 移行メニュー ----
				if (dialog_ != null) {
					if (dialog_.result_ == 0 && migrationSelect_ == 0) {
						ThreadStart(THMODE_MIG_START);
					}
					dialog_ = null;
					return false;
				}

				// 二択
				int sMax = 2;
				if (Active()) {
					// カーソル↑
					if (canvas_.CheckKeyRepeat(KEY_UP)) {
						migrationSelect_ = (migrationSelect_ - 1 + sMax) % sMax;
					}
					// カーソル↓
					if (canvas_.CheckKeyRepeat(KEY_DOWN)) {
						migrationSelect_ = (migrationSelect_ + 1 + sMax) % sMax;
					}

					// 決定
					if (canvas_.CheckKeyPulse(KEY_ENTER)) {
						// ---- 送信 ----
						if (migrationSelect_ == 0) {
							dialog_ = SubForm.MakeDialog(LT("开始转移存档"), LT("是\t否"));
							return Push(dialog_);
						
						// ---- 受信 ----
						} else {
							// Receive asks for the migration code, and the callback starts the
							// download thread only when the panel returns a non-null value. The
							// finally block puts the state's soft labels back after the panel
							// closes.
							InputPanel panel = new InputPanel(BririlinText.LT("请输入存档密码"), string.Empty, 12, 1, BririlinText.LT("存档转移"));
							panel.Show(canvas_, new kfw.panel.MainPanel.OnFinishMethod((ret) => {
								try {
									if (ret != null) {
										ThreadStart(THMODE_MIG_READ, (string)ret);
									}
								} catch(Exception e) {
									throw e;
								} finally {
									int[] labels = softLabels_[state_];
									if (labels != null) {
										SetSoftLabel(AppData.softLabels_[labels[0]], AppData.softLabels_[labels[1]], null, null);
									}
								}
							}));
							return true;
						}
					// 戻る
					} else if (apdat_.IsPushSoftLabel(SLABEL_BACK)) {
						showMenuFrame_ = 0;
						ChangeState(STATE_MENU);
					}
				}
			}

			return true;
		}
		
		/// <summary>
		/// Paints the layers back to front: background, clouds, ground animation, fade overlay,
		/// characters, logo, menus, migration notices, debug and version text, the soft menu, and a
		/// connecting indicator while a worker runs.
		/// </summary>
		public override void Draw(Graphics g) {
			base.Draw (g);

			// 背景モーションを先に進めておく
			apdat_.resCom_.seb[1].Frame();

			int posX = g.GetOriginX();
			int posY = g.GetOriginY();
			
			// ---- タイトルA ----
			int introFrame = 0;
			
			// introFrame stays 0 for the first 40 title frames, which holds back the intro
			// animations that depend on it.
			if (titleFrame_ < 40) {
				introFrame = 0;
			} else {
				introFrame = titleFrame_ - 40;
			}
			
			// 背景表示
			apdat_.DrawSebScale(g, 0,0,resTitle_.seb[3], 0, -1, view_.GetGameHeight() / 2 - 66);
			
			// 雲表示
			for(int i = 0; i < cloud_.Size(); i++){
				int[] temp = cloud_.ElementAt(i);
				resTitle_.seb[3].DrawFrame(g, temp[1], temp[2], resTitle_.img, temp[0], -1);
			}

			resTitle_.seb[2].DrawFrame(g, 0, view_.GetGameHeight()/2, resTitle_.img, frame_ % resTitle_.seb[2].GetMaxFrame(), -1);

			int blackOpa = Graph.Easing(255, 0, 25, introFrame, -100);
			// The black overlay is skipped once its opacity has eased down to 0.
			if (blackOpa != 0) {
				g.SetRenderMode(PAINT_MODE_ALPHA,blackOpa,255 - blackOpa);

				g.SetColor(0, 0, 0);
				g.FillRect(0, 0, view_.GetGameWidth(), view_.GetGameHeight());

				g.SetRenderMode(PAINT_MODE_COPY, 255, 0);
			}

			int y = Graph.Easing(view_.GetGameHeight() / 2 + 128 - 20, view_.GetGameHeight()/2 + 128, 25, introFrame, -100);

			int animId = 4;
			int animFrame = frame_ % apdat_.resBody_.seb[animId].GetMaxFrame();

			int left = Graph.Easing(80, 60, 25, introFrame, -100);
			int size = Graph.Easing(800, 200, 25, introFrame, 80);
			
			int opa = Graph.Easing(0, 255, 20, titleFrame_, -100);
			g.SetRenderMode(PAINT_MODE_ALPHA,opa,255 - opa);
			
			humans_[0].GetCharacter().DrawScale(g, view_.GetGameWidth() / 2 - left, y, 0, animId, animFrame, size);
			humans_[1].GetCharacter().DrawScale(g, view_.GetGameWidth() / 2 + left, y, 0, animId + 1,animFrame, size);
			g.SetRenderMode(PAINT_MODE_COPY, 255, 0);
			// The extra overlay frames are drawn on the characters only once they have eased to
			// their final size of 200.
			if (size == 200) {
				resTitle_.seb[3].DrawFrame(g, view_.GetGameWidth() / 2 - left, y, resTitle_.img, 4, -1);
				resTitle_.seb[3].DrawFrame(g, view_.GetGameWidth() / 2 + left, y, resTitle_.img, 5, -1);
			}

			// From frame 100 the logo drops toward yMin, which is clamped so it never goes above
			// the top of the view. After the intro, titleFrame_ / 12 % 2 switches between 0 and 1
			// every 12 frames, so the logo bobs by one pixel.
			if (titleFrame_ >= 100) {
				int yMin = 0;
				yMin = y - 96 - 160;
				if (yMin < 0) {
					yMin = 0;
				}
				
				int titleY = Graph.Easing(-200, yMin, 50, titleFrame_ - 100, 80);
				if (_finishTitleAnim == true) {
					titleY += titleFrame_ / 12 % 2;
				}
				
				apdat_.DrawSebScale2(g, 120, titleY, resTitle_.seb[RESTITLE_SEB_TITLE], 0, 50, null, null);

				if (titleY == yMin) {
					_finishTitleAnim = true;
				}
			}

			// -------- メニュー --------
			if (state_ == STATE_MENU) {
				if (_finishTitleAnim == true) {
					if (state_ == STATE_MENU) {
						// 移行中はメニューを出さない
						if ((int)apdat_.sysSave_.ints[SYS_INT_MIG_STATE] != 0 && (int)apdat_.sysSave_.ints[SYS_INT_MIG_STATE] != 1) {
							int[] rec = AddCommandButton(g, (view_.GetGameWidth() - 120) / 2, y - 96, title[MENU_START], 0, MENU_KEYS);
							surface.GameView.AddTouch(g, TOUCH_KIND_BUTTON, rec[0], rec[1], rec[2], rec[3], TOUCH_MENU_SELECT | MENU_START, TouchOption.Create(TOUCH_LIMIT_DRAG_START).Margin(30, 30, 20, 20));

							// 外部データ通信
							int sseb = apdat_.resInterface_.seb[70].GetBoundingRect(1)[RECT_WIDTH];
							int ssebh = apdat_.resInterface_.seb[70].GetBoundingRect(1)[RECT_HEIGHT];
							int sx = (view_.GetGameWidth() - sseb) / 2;
							int sy = view_.GetGameHeight() - 46 + (46 - ssebh) / 2;
							apdat_.resInterface_.seb[70].DrawFrame(g, sx, sy, apdat_.resInterface_.img, 1, -1);
							g.PushFont(FONT_MENU);
							g.SetColor(AppData.COLOR_WHITE);
							g.DrawString(
								"存档转移"
								, sx + sseb / 2, sy + ssebh / 2, ANCHOR_CENTER
							);
							g.PopFont();
							surface.GameView.AddTouch(g, TOUCH_KIND_BUTTON, sx, sy, sseb, ssebh, TOUCH_MENU_SELECT | MENU_DATA, TouchOption.Create(TOUCH_LIMIT_DRAG_START).Margin(30, 30, 10, 10));
						}
					}
				} else {
					if (thread_ == null) {
						surface.GameView.AddTouch(TOUCH_KEY_DECIDE);
					}
				}
			}
			
			// 移行中の案内
			if ((int)apdat_.sysSave_.ints[SYS_INT_MIG_STATE] == 0 || (int)apdat_.sysSave_.ints[SYS_INT_MIG_STATE] == 1) {
				int width = 210;
				int height = 80;
				int left2 = view_.GetGameWidth() / 2 - width / 2;
				int top = 160 + (view_.GetGameHeight() - 200) / 2 - height / 2;
				g.SetColor(255, 255, 255);
				apdat_.FillArcRect(g, left2, top, width, height, 3);

				g.SetColor(0, 60, 120);
				apdat_.FillArcRect(g, left2 + 2, top + 2, width - 4, height - 4, 2);

				string buf = string.Empty;
				if ((int)apdat_.sysSave_.ints[SYS_INT_MIG_STATE] == 0) {
					buf = LT("请启动新设备，\n并输入存档密码。\n\n存档密码『<co=255,255,0><0></co>』", ((string)apdat_.sysSave_.strs[SYS_STR_MIG_ID]));
				} else {	
					buf = LT("存档转移完毕。\n请删除该游戏。\n存档密码『<0>』", ( (string)apdat_.sysSave_.strs[SYS_STR_MIG_ID]));
				}
				TextLayout.Draw(g, buf, left2 + 5, top + 5, width - 10, height - 10, Graphics.GetColorOfRGB(255, 255, 255), 6, ANCHOR_CENTER);

			}

			g.SetOrigin(0, 0);
			// -------- 移行画面 --------
			if (state_ == STATE_MIGRATION && thState_ == THSTATE_NONE && Active()) {
				int[] wrec = DrawWindow(g, 11, (view_.GetGameHeight() - 46 - 246)/2, 218, 246, null, 8, 8, 8, 0, WNDFLAG_BOX, 0, 0);

				// メニュー
				int ly = wrec[WNDRET_BOX_BOTTOM] - 3;
				// Counts down from 1 so the rows stack upward from the bottom of the box, 21
				// pixels apart. "Receive" ends up at the bottom and "send" above it, and each row
				// is a list touch area tagged with its index.
				for (int i = 1; i >= 0; --i) {
					int cx = wrec[WNDRET_BOX_LEFT] + 5;
					int cy = ly - 20 + 4;

					g.SetColor(30, 30, 30);
					if (i == migrationSelect_) {
						g.SetColor(AppData.COLOR_SELECT);
						g.FillRect(wrec[WNDRET_BOX_LEFT] + 4, ly - 20 + 1, wrec[WNDRET_BOX_WIDTH] - 8 - 1, 18);
						g.SetColor(30, 30, 30);
					}
					if (i == 0) {
						g.DrawString(LT("发送游戏存档"), cx + 42, cy);
					} else {
						g.DrawString(LT("接收游戏存档"), cx + 42, cy);
					}
					surface.GameView.AddTouch(g, TOUCH_KIND_LIST, wrec[WNDRET_BOX_LEFT], ly - 20, wrec[WNDRET_BOX_WIDTH], 20, TOUCH_MIGRATION_SELECT | i);

					if (migrationSelect_ == i && Active()) {
						apdat_.resCom_.seb[1].Draw(g, cx - 5, cy + 6, apdat_.resCom_.img, -1);
						apdat_.resCom_.seb[1].Frame();
					}

					ly -= 21;
				}

				// 説明
				string explanation = LT("<co=60,100,200>◆ 存档转移的方法 ◆</co>\n\n① 在现在玩的设备上选择\n「发送游戏数据」，\n记录下显示的数据码。\n\n② 启动目标设备，\n选择「接收游戏数据」，\n输入密码并下载。\n\n<co=255,64,0>数据码的有效期是一周，\n输入后之前的设备就无法使用</co>");
				g.PushFont(FONT_MENU);
				g.SetColor(30, 30, 30);
				// The help text fills the space between the top of the box and the topmost menu
				// row.
				TextLayout.Draw(g, explanation, wrec[WNDRET_BOX_LEFT] + 5, wrec[WNDRET_BOX_TOP] + 5, wrec[WNDRET_BOX_WIDTH] - 10, ly - 5 - (wrec[WNDRET_BOX_TOP] + 5), g.GetColor(), 4, ANCHOR_CENTER);
				g.PopFont();
			} 

			// DEBUGの表示
			if (Config.SHOW_DEBUG && GamePad.debugButtonMode_ == 1 && !formMan_.IsCapturing()) {
				g.SetColor(Graphics.GetColorOfRGB(255, 0, 0));
				// バージョン表示
				g.DrawString("ver ["+SOFT_VERSION_MAJOR + "."+ StringUtil.FormatString(java.lang.JString.ValueOf(SOFT_VERSION_MINOR), 2,'0') + "]", 24, 22);
				g.DrawString("DEBUG MODE", 216, 22, ANCHOR_RIGHT);
				// ビルド年月日時刻
				g.DrawStringBold(BUILD_DATE, view_.GetGameWidth() -2 , 39, Graphics.GetColorOfRGB(255, 255, 255), ANCHOR_RIGHT);
			}

			if (star_) {
				g.SetColor(Graphics.GetColorOfRGB(255, 0, 0));
				g.DrawString("☆", 2, 16);
			}

			if (Config.TRIAL_VERSION) {
				g.SetColor(Graphics.GetColorOfRGB(255, 255, 255));
				g.DrawStringBold(LT("Lite版"), 235, 5, Graphics.GetColorOfRGB(0, 0, 0), ANCHOR_RIGHT);
			}

			if (!formMan_.IsCapturing()) {
				g.SetColor(Graphics.GetColorOfRGB(61, 68, 60));
				g.DrawString("ver"+SOFT_VERSION_MAJOR + "."+ StringUtil.FormatString(java.lang.JString.ValueOf(SOFT_VERSION_MINOR), 2,'0'), 2, 2);
				// The friend id is parsed as a long and then formatted with comma separators
				// before it is drawn.
				string friendId = AppData.CommaSeparate(java.lang.JLong.ParseLong(system.friend.MyFriend.GetInstance().GetFriendID()));
				g.DrawString(LT("hirc_prefix", friendId), view_.GetGameWidth() -2, 2, ANCHOR_RIGHT);
			}

			// ---- メニューコマンド表示 ----
			// 公式サイトのラベルは TOUCH_ID_WEB (押すとサイト、長押しで SpForm)
			apdat_.DrawSoftMenu(g, canvas_.GetSoftLabelL(), canvas_.GetSoftLabelR(), AppData.softLabels_[SLABEL_SITE].Equals(canvas_.GetSoftLabelL()) ? TOUCH_ID_WEB : surface.GameView.ID_SOFTKEY);

			if (thread_ != null) {
				ConnectForm.DrawConnect(g);
			}
		}
		
		public override bool Resume() {
			base.Resume();
		
			return true;
		}
		
		public override bool Finish() {
			base.Finish();
			if (resTitle_ != null) resTitle_.Dispose();
			resTitle_ = null;
			
			return true;
		}

		/// <summary>
		/// Labels are taken from the table for the new state before state_ changes.
		/// </summary>
		private void ChangeState(int state) {
			int[] labels = softLabels_[state];
			if (labels != null) {
				SetSoftLabel(AppData.softLabels_[labels[0]], AppData.softLabels_[labels[1]], null, null);
			}
			state_ = state;
		}
		
		public override int GetTouchValue(int type, int index) {
			// For example, a touch id of TOUCH_MENU_SELECT | 1 (0x30001) masks to 0x30000 and
			// returns selMenu_. The base method receives the masked type.
			type = (int)(type & 0xFFFF0000L);
			switch (type) {
				case TOUCH_MENU_SELECT: {
					return selMenu_;
				}
				case TOUCH_MIGRATION_SELECT: {
					return migrationSelect_;
				}
				default: {
					return base.GetTouchValue(type, index);
				}
			}
		}
		
		public override void SetTouchValue(int type, int value) {
			type = (int)(type & 0xFFFF0000L);
			switch (type) {
				case TOUCH_MENU_SELECT: {
					selMenu_ = value;
					break;
				}
				case TOUCH_MIGRATION_SELECT: {
					migrationSelect_ = value;
					break;
				}
				default: {
					base.SetTouchValue(type, value);
					break;
				}
			}
		}

		/// <summary>
		/// On the web label, the touch-begin event opens the site. Touch-down stores a timestamp,
		/// and a move or out event clears it. A touch-up more than 5 seconds after the press, as
		/// the first touch while the title form is on top, pushes SpForm. Returns false for this
		/// label and true for all other components.
		/// </summary>
		public override bool OnTouchEvent(kairo.unity.surface.TouchEvent e) {
			TouchComponent comp = e.component;
			if (comp.id == TOUCH_ID_WEB){
				if (e.type == TOUCH_TYPE_BEGIN) {
					Canvas.OpenBrowser( Config.URL_SITE );
				}

				FormManager fmm = FormManager.GetInstance();
				FormBase fb = null;
				fb = fmm.GetTopForm();
				
				if(e.type == TOUCH_TYPE_DOWN){
					webTouchBegin_ = java.lang.JSystem.CurrentTimeMillis();
				}
				// 長押しでSpForm
				if(e.type == TOUCH_TYPE_UP && webTouchBegin_ > 0 && view_.CheckFirstTouch(comp.id) && fb.GetId() == FORM_ID_TITLE && java.lang.JSystem.CurrentTimeMillis() - webTouchBegin_ > 5000){
					webTouchBegin_ = 0;
					fmm.Push(new SpForm());
				}
				
				if(e.type == TOUCH_TYPE_MOVE || e.type == TOUCH_TYPE_OUT){
					webTouchBegin_ = 0;
				}
				
				return false;
			}
			return true;
		}

		public override int GetHashCode() {
			return base.GetHashCode();
		}

		/**
		 * セーブデータからゲームを開始します。
		 * @return
		 */
		public bool StartGame() {
            if (!FriendData.GetInstance().CheckRegistFriend() || (int)apdat_.sysSave_.ints[SYS_INT_META + selectSave_] == -1) {
				NewGame();
				apdat_.sysSave_.ints[SYS_INT_META + selectSave_] = 0;
			} else {
				ContinueGame();
				ThreadStart(THMODE_GAME);
			}
			return true;
		}

		// run
		public void Run() {
			try {
				BririlinService notifyService = BririlinService.GetInstance();
				
				if (thMode_ == THMODE_GAME) {
					bool startError = apdat_.RefreshServerInfo();
					if (!startError) {
						formMan_.RemoveAllForms();
						dialog_ = SubForm.MakeDialog(Language.TranslateText("请允许通信，并确认信号状况。", true));
						dialog_.dialogId_ = DLGID_EXIT;
						formMan_.Push(dialog_);
						thState_ = THSTATE_FAILURE;
					}
				} else if (thMode_ == THMODE_MIG_START) {
					// Packs records 0 and 1 of store 0 one after the other using StreamUtil.Write,
					// so the receive mode can split them again with StreamUtil.Read in the same
					// order.
					ByteArrayOutputStream saveBuffer = new ByteArrayOutputStream();

					StreamUtil.Write(saveBuffer, RecordStore.ReadRecord(0, 0), true);
					StreamUtil.Write(saveBuffer, RecordStore.ReadRecord(0, 1), true);

					byte[] saveData = saveBuffer.ToByteArray();
					saveBuffer.Close();
					thResult_ = notifyService.ConnectMigrationStart(saveData);
				} else if (thMode_ == THMODE_MIG_READ) {
					string id = (string)thArguments_;
					byte[] receive = notifyService.ConnectMigrationRead(id);

					System.Collections.Generic.List<byte[]> datas = new System.Collections.Generic.List<byte[]>();
					ByteArrayInputStream inp = new ByteArrayInputStream(receive);
					// Reads blocks until the stream is used up, and only then tells the service
					// that the download is complete.
					while (inp.Available() > 0) {
						datas.Add(StreamUtil.Read(inp, true));
					}
					inp.Close();
					notifyService.ConnectMigrationComplete(id);

					thResult_ = datas.ToArray();
				} else if (thMode_ == THMODE_MIG_CANCEL) {
					thResult_ = notifyService.ConnectMigrationCancel((string)thArguments_);
				} else if (thMode_ == THMODE_MIG_STATE) {
					thResult_ = notifyService.ConnectMigrationState((string)thArguments_);
				}

				thread_ = null;
				thState_ = THSTATE_SUCCEED;
			} catch(Exception e) {
				if( Config.PRINT )Log.Info(e);
				thException_ = e;
				thState_ = THSTATE_FAILURE;
			} finally {
				thread_ = null;
			}
		}

		/**
		 * 続きからを開始します。
		 */
		private void ContinueGame() {
			if ((int)apdat_.sysSave_.ints[SYS_INT_META + selectSave_] != -1) {
				try {
					canvas_.UpdateSoftLabel();

					// ゲームデータ読み出し
					try {
						apdat_.LoadGame(selectSave_);
					} catch(Exception e) {
						// セーブ読み込み失敗ならバックアップから復元する
						RecordStore rs = RecordStore.OpenRecordStore(0);
						if (rs.GetRecordSize(RECORD_SAVE_BACKUP) > 0) {
							byte[] buffer = rs.ReadRecord(RECORD_SAVE_BACKUP);
							if (buffer != null && buffer.Length > 0) {
								rs.WriteRecord(1, buffer);
								apdat_.LoadGame(selectSave_);
							}
						} else {
							throw e;
						}
					}
				} catch(Exception e) {
					apdat_.save_ = null;
					if( Config.PRINT )Log.Info(e);
					formMan_.Push(SubForm.MakeDialog(LT("读取失败") + apdat_.loadLine_));
					return;
				}
				friendForm_ = new FriendForm(FRIEND_TYPE_READY);
				Push(friendForm_);
			} else {
				formMan_.Push(SubForm.MakeDialog(LT("没有存档")));
			}
		}

		/// <summary>
		/// On failure the save is cleared and a message is shown; on success the game form replaces
		/// this one.
		/// </summary>
		private void NewGame() {
			// ゲーム作成
			try {
				apdat_.NewGame(selectSave_, newGameName_);
			} catch(Exception e) {
				apdat_.save_ = null;
				if( Config.PRINT )Log.Info(e);
				apdat_.save_ = null;
				Push(SubForm.MakeDialog(LT("游戏开始失败")));
				return;
			}

			formMan_.ChangeCurrentForm(apdat_.frmGame_, false);
		}

		/// <summary>
		/// Blanks both soft labels and stops any earlier worker first. It then sets the mode, state
		/// and argument before starting the thread, so Run reads them as they are.
		/// </summary>
		public void ThreadStart(int thMode, object arg = null) {
			SetSoftLabel(AppData.softLabels_[0], AppData.softLabels_[0], null, null);
		
			ThreadInterrupt();
			thException_ = null;
			thMode_ = thMode;
			thState_ = THSTATE_RUN;
			thArguments_ = arg;
			thread_ = new java.lang.JThread(this);
			thread_.Start();
		}
		
		//ステータスに合わせて表示を変えます。
		public void SetSoftlabel(){
			int idUL = softLabels_[state_][0];
			int idUR = softLabels_[state_][1];
			// 送信待機中
			if ((int)apdat_.sysSave_.ints[SYS_INT_MIG_STATE] == 0) {
				idUL = SLABEL_NONE;
				idUR = SLABEL_MIG_CANCEL;
			}
			// 移行済み
			if ((int)apdat_.sysSave_.ints[SYS_INT_MIG_STATE] == 1) {
				idUL = idUR = SLABEL_NONE;
			}
			// 通信中
			if (thread_ != null && thMode_ != THMODE_MIG_STATE) {
				idUL = idUR = SLABEL_NONE;
			}
			
			SetSoftLabel(AppData.softLabels_[idUL], AppData.softLabels_[idUR], null, null);
		}
		
		
		// ---- Form外処理 ----
		/**
		 * 待機しているスレッドを停止します。
		 */
		public void ThreadInterrupt() {
			// 通信終了
			try {
				if (thread_ != null) {
					thread_.Interrupt();
				}
			} catch(Exception) {}

			int count = 0;
			while (thread_ != null) {
				try {
					java.lang.JThread.Sleep(100);
				} catch(Exception) {}
				count ++;
				if (count >= 10) {
					break;
				}
			}
		}
	}
}
