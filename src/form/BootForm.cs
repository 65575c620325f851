/*
 * Runs the boot screen. Init repairs or creates the system save data, restores one pending
 * purchase record, loads the loading-screen images and starts a worker thread on Run. Run moves
 * the form through its states and calls Load to read sounds, image sets and text data tables from
 * record stores. It then bumps a start counter, may show an interstitial ad, waits briefly and
 * sets the finish state. Update runs once per frame and polls state_ to show an error dialog or
 * switch to the title form. Draw paints a gauge whose filled arc follows loadCnt_ out of loadMax_,
 * so the worker thread and the frame loop both read and write state_, loadCnt_, bowWait_ and
 * frame_.
 */
using System;
using System.Threading;
using form;
using kairo.common.cfg;
using kairo.unity.ad;
using kairo.unity.app;
using kairo.unity.form;
using kairo.unity.io;
using kairo.unity.native;
using kairo.unity.ui;
using kairo.unity.util;
using surface;
using system;
using data;
using game;
using main;
using java.io;
using java.lang;
using java.util;
namespace form
{

	/// <summary>
	/// ブートフォーム
	/// </summary>
	public class BootForm:MyFormBase, JRunnable
	{
		/// <summary>
		/// オフライン用WAIT
		/// </summary>
		private const int WAIT = 4;
		/// <summary>
		/// ロード回数
		/// </summary>
		private const int LOAD_MAX = 37;
		/// <summary>
		/// リソースロード セーブデータコピー
		/// </summary>
		private const int RESLOAD_SEB_COPY = 0;
		/// <summary>
		/// リソースロード ロードSeb (ロード)
		/// </summary>
		private const int RESLOAD_SEB_LOADING = 1;
		/// <summary>
		/// リソースロード 背景
		/// </summary>
		private const int RESLOAD_SEB_LOADING_BACK = 2;
		/// <summary>
		/// リソースロード 顔
		/// </summary>
		private const int RESLOAD_SEB_LOADING_CHARA = 3;
		/// <summary>
		/// リソースロード ゲージ
		/// </summary>
		private const int RESLOAD_SEB_LOADING_GAUGE = 4;
		/// <summary>
		/// 起動処理中
		/// </summary>
		private const int STATE_BOOT = 0;
		/// <summary>
		/// 読み込み処理中
		/// </summary>
		private const int STATE_LOAD = 1;
		/// <summary>
		/// ネットワーク処理中
		/// </summary>
		private const int STATE_REGIST = 2;
		/// <summary>
		/// エラー
		/// </summary>
		private const int STATE_ERROR = 3;
		/// <summary>
		/// 処理完了
		/// </summary>
		private const int STATE_FINISH = 4;
		/// <summary>
		/// バージョンアップ処理中
		/// </summary>
		private const int STATE_VERSIONUP = 5;

		/// <summary>
		/// ロード回数
		/// </summary>
		private int loadMax_ = LOAD_MAX;

		/// <summary>
		/// フレーム
		/// </summary>
		private int frame_;
		/// <summary>
		/// ループ
		/// </summary>
		private int loop_;
		/// <summary>
		/// WAIT
		/// </summary>
		private int bowWait_;

		/// <summary>
		/// ロード回数
		/// </summary>
		private int loadCnt_;

		/// <summary>
		/// 登録結果
		/// </summary>
		private byte[] regist_;

		/// <summary>
		/// ダイアログ
		/// </summary>
		private SubForm dialog_;

		/// <summary>
		/// エラーテキスト
		/// </summary>
		private string error_;

		/// <summary>
		/// スレッド
		/// </summary>
		private JThread th_;

		/// <summary>
		/// 例外
		/// </summary>
		private Exception e_;

		/// <summary>
		/// リソースロード
		/// </summary>
		private ResourceManager resLoad_;

		/// <summary>
		/// 状態
		/// </summary>
		private int state_;
		
		/// <summary>
		/// バージョンアップ再起動
		/// </summary>
		public bool migrationReboot_ = false;
		
		/// <summary>
		/// 描画カウンタ
		/// </summary>
		private int drawCounter_;
		
		/// <summary>
		/// インタースティシャル広告
		/// </summary>
		private InterstitialAd interstitial_;
		
		/// <summary>
		/// 広告掲載
		/// </summary>
		private int adType_;
		
		/// <summary>
		/// タイトル画面に遷移
		/// </summary>
		private bool gotoTitle_;
		
		/// <summary>
		/// クラスをロード済みか
		/// </summary>
		private static Vector classLoad_ = null;

		/// <summary>
		/// コンストラクタ
		/// </summary>
		public BootForm()
										: base(0)
		{
		}

		/// <summary>
		/// ソフトキー配置
		/// </summary>
		private static readonly int[][] softLabels_ = new int[][]{
			new int[]{0, 0}, 
			new int[]{0, 0}, 
			new int[]{0, 0}, 
			new int[]{0, 0}, 
			new int[]{0, 0}, 
			new int[]{0, 0}, 
		};

		/// <summary>
		/// 文字列に変換する。
		/// </summary>

		public override string ToString()
		{
			// Gives the current state number, one of the STATE_ constants; while Load runs it
			// reads "BootForm:1".
			return "BootForm:" + state_;
		}

		/// <summary>
		/// 初期化を行う
		/// </summary>
		/// <returns>
		///     <c>true</c>は、初期化できた場合<c>true</c>を返す。
		/// </returns>
		public override bool Init()
		{
			base.Init();

			try
			{
				// LoadSystem(null) returning false is taken to mean there is no system save, so
				// the record stores are built from scratch. True means data exists, and
				// UpdateRecordStore pads store 0 with any records it lacks.
				if (!apdat_.LoadSystem(null))
				{
					// 初期化の場合
					InitApp();
				}
				else
				{
					// データが存在する場合
					UpdateRecordStore();
				}
			}
			catch (Exception e1)
			{
				// セーブデータが壊れた可能性がある
				// セーブデータから復旧を試みるが、駄目だった場合は、初期化を掛ける
				UpdateRecordStore();
				// Becomes true only once one backup source has parsed and been written back; it
				// decides below whether defaults must be written.
				bool bRecovery = false;

				// Tries three backup sources in a fixed order: record 4 of store 0, then the "sys"
				// platform preference, then record 2 of store 0. The first non-empty source that
				// parses wins and stops the loop.
				for (int i = 0; i < 3; i++)
				{
					try
					{
						byte[] data = null;

						if (i == 0)
						{
							data = RecordStore.ReadRecord(0, 4);
						}
						else if (i == 1)
						{
							data = KairoPlugin.GetPreference("sys");
						}
						else if (i == 2)
						{
							data = RecordStore.ReadRecord(0, 2);
						}

						if ((data != null) && (data.Length > 0))
						{
							// Parsing into a throwaway SecureProperty checks the bytes before they
							// are used. If Load throws, the empty catch moves on to the next
							// source without touching apdat_.
							var defSave = new SecureProperty(AppData.defSysSaveP_, AppData.defSysSaveI_, AppData.defSysSaveL_, AppData.defSysSaveS_, AppData.defSysSaveB_);
							defSave.Load(data);
							defSave = null;
							apdat_.LoadSystem(data);
							// Copies the good bytes back to record 0, so the next start can read
							// them from the primary slot.
							RecordStore.WriteRecord(0, 0, data);
							bRecovery = true;
							break;
						}
					}
					catch (Exception e2)
					{
					}
				}

				// Reached when every source was empty or failed to parse; system data is reset to
				// defaults and saved at once.
				if (!bRecovery)
				{
					apdat_.InitSystemSaveData();
					apdat_.SaveSystem();
				}
			}

			// クレジットサービスを初期化する
			system.BririlinService ks = BririlinService.GetInstance();
			// Sets up the shared service singleton with an id, two host names and the first binary
			// slot of the system save. Run later calls Start on this same instance.
			ks.Init(101, "api.game-service.example", "api2.game-service.example", apdat_.sysSave_.bins[0], 2, false);
			 
			// オンライン課金の復旧
			bool isSave = false;
			// Each row is {flag index, destination string index, hash string index, source record
			// index}. With the single row {6,2,3,1}, when ints[6] is -1, record 1 of store 0 is
			// parsed, its first long goes as text into strs[3] and its first string into strs[2].
			int[][] recoveryKeys = {new int[]{6, 2, 3, 1}};
			for (int i = 0; i < recoveryKeys.Length; i++)
			{
				int[] keys = recoveryKeys[i];
				int recoveryFlagIndex = keys[0];
				int destSaveIndex = keys[1];
				int destHashIndex = keys[2];
				int srcSaveRsIndex = keys[3];

				// ゴールドと復旧済みフラグを調べる
				if ((int)(apdat_.sysSave_.ints[recoveryFlagIndex]) == -1)
				{
					// まだ復旧されていない場合は、リストに入っている復旧作業を実行する
					// ゴールドセーブデータの復旧
					try
					{
						byte[] srcBin = RecordStore.ReadRecord(0, srcSaveRsIndex);
						var srcSave = new SecureProperty(AppData.defSaveP_, AppData.defSaveI_, AppData.defSaveL_, AppData.defSaveS_, AppData.defSaveB_);
						srcSave.Load(srcBin);
						// 復旧マークを0にする
						apdat_.sysSave_.ints[recoveryFlagIndex] = new SecureInt(0);
						apdat_.sysSave_.strs[destHashIndex] = new SecureString(JString.ValueOf((long)srcSave.lngs[0]));
						apdat_.sysSave_.strs[destSaveIndex] = srcSave.strs[0];
						isSave = true;
					}
					catch (Exception e1)
					{
					}
				}
			}

			// Saves once after all rows, and only when at least one row changed the system data.
			if (isSave)
			{
				apdat_.SaveSystem();
			}

			canvas_.SetKeyRepeatInterval(10);
			canvas_.SetKeyDoubleInterval(4);

			// Loads the loading-screen images from load.dat in storage area 3. Draw indexes
			// resLoad_.seb with the RESLOAD_SEB_ constants, so they must exist before the first
			// frame is drawn.
			resLoad_ = new ResourceManager(null, null, null, null, null, null, null);
			resLoad_.Load(Storage.Read(3, false, "load.dat"), 3);

			loop_ = 0;
			bowWait_ = 0;

			// ChangeState also sets the soft labels and resets frame_. It must run before the
			// thread starts, because Run checks for STATE_BOOT.
			ChangeState(STATE_BOOT);

			error_ = null;
			regist_ = null;

			// Run executes on this worker thread while Update and Draw keep running each frame.
			// Run sets th_ back to null on every exit path.
			th_ = new JThread(this);
			th_.Start();

			return true;
		}

		/// <summary>
		/// 1フレーム分の更新処理
		/// </summary>
		/// <returns>
		///     <c>true</c>は、更新できた場合<c>true</c>を返す。
		/// </returns>
		public override bool Update()
		{
			base.Update();
			// A pulse on key bit 2 toggles the debug display flag on every frame, in any state.
			if(canvas_.CheckKeyPulse(2)) {
				Config.SHOW_DEBUG = !Config.SHOW_DEBUG;
			}

			// frame_ cycles from 0 to 15. Draw adds one dot for each WAIT step below it: frame_ 9
			// passes i=4 and i=8, giving 2 dots, and frame_ 15 gives 3.
			frame_ = (frame_ + 1) % 16;

			if (state_ == STATE_ERROR)
			{
				// Once an error dialog exists, every later frame removes all forms. If keypad bit
				// 2048 is held, it pushes SpForm carrying the stored exception.
				if (dialog_ != null)
				{
					formMan_.RemoveAllForms();
					if ((canvas_.GetKeypadState() & 2048) != 0)
					{
						formMan_.Push(new SpForm(e_));
					}
					return true;
				}

				// resCom_ is set only when Load has read that far, so the game's own dialog is
				// used when common resources exist. Otherwise the platform Dialog below shows
				// error_.
				if (apdat_.resCom_ != null)
				{
					dialog_ = SubForm.MakeDialog(error_);
					return formMan_.Push(dialog_);
				}

				var dialog = new Dialog(0, LT("错误"));
				dialog.SetText(error_);
				dialog.Show();
				formMan_.RemoveAllForms();
				if ((canvas_.GetKeypadState() & 2048) != 0)
				{
					formMan_.Push(new SpForm(e_));
				}
				return true;
			}

			// Run sets STATE_FINISH as its last step. Here the gamepad mode is set and the title
			// form replaces this one.
			if (state_ == STATE_FINISH)
			{
                int orientation = 3;
				surface.GamePad.GetInstance().SetMode(orientation);

				formMan_.ChangeCurrentForm(apdat_.frmTitle_, false);
			}


			// Sleeps 50 ms on the frame thread each update, which paces the boot screen.
			JThread.Sleep(50);

			return true;
		}

		/// <summary>
		/// 描画する
		/// </summary>
		/// <param name="g">グラフィックコンテキスト</param>
		public override void Draw(Graphics g)
		{
					base.Draw(g);
                    
			drawCounter_++;

			g.SetColor(0, 0, 0);

			resLoad_.seb[RESLOAD_SEB_LOADING_BACK].DrawFrame(g, 0f, 0f, resLoad_.img, 0, -1);

			// The gauge sits at x 120, centered vertically on a 57-pixel height. Frame 0 is drawn
			// under the progress arc and frame 1 over it.
			apdat_.DrawSebScale2(g, 120, (view_.GetGameHeight() - 57) / 2, resLoad_.seb[RESLOAD_SEB_LOADING_GAUGE], 0, 50, null);
			g.SetColor(AppData.COLOR_RED);
			int circleSize = 114;
			circleSize /= 2;
			// Degrees swept for progress. With loadMax_ 37 and loadCnt_ 10, 360/37*10 is about
			// 97.3, which is cut to 97. The arc starts at 90 degrees with a negative sweep.
			int angleValue = (int)(360.0f / loadMax_ * loadCnt_);
			g.SetFigureClipBegin(true);
			// circleSize is halved to 57 so the arc is centered on the same point as the gauge
			// art.
			g.FillArc((view_.GetGameWidth() - circleSize) / 2, (view_.GetGameHeight() - circleSize) / 2, circleSize, circleSize, 90, -angleValue);
			g.SetFigureClipEnd();
			apdat_.DrawSebScale2(g, 120, (view_.GetGameHeight() - 57) / 2, resLoad_.seb[RESLOAD_SEB_LOADING_GAUGE], 1, 50, null);
			g.ClearFigureClip();

			// drawCounter_/4%2 switches between frames 0 and 1 every 4 draws, while the character
			// art steps through 16 frames, one per draw.
			apdat_.DrawSebScale2(g, 120f, (view_.GetGameHeight() - 57) / 2, resLoad_.seb[RESLOAD_SEB_LOADING], drawCounter_ / 4 % 2, 50, null);
			apdat_.DrawSebScale2(g, 120f, (view_.GetGameHeight() - 57) / 2, resLoad_.seb[RESLOAD_SEB_LOADING_CHARA], drawCounter_ % 16, 50, null);

			resLoad_.seb[RESLOAD_SEB_COPY].DrawFrame(g, 120f, (view_.GetGameHeight() - 114) / 2 + 89, resLoad_.img, 0, -1);

			string str = LT("读取中");
			// Dots are added only while bowWait_ is 0, so during Run's closing wait the text shows
			// without dots.
			for (int i = WAIT; i < frame_ && bowWait_ == 0; i += WAIT)
			{
				str = str + ".";
			}

			g.SetColor(AppData.COLOR_BLACK);
			g.PushFont(10);
			g.DrawString(str, 92, (view_.GetGameHeight() - 114) / 2 + 138, 1);
			g.PopFont();

		}

		/// <summary>
		/// 再開する
		/// </summary>
		/// <returns>
		///     <c>true</c>は、再開できた場合<c>true</c>を返す。
		/// </returns>
		public override bool Resume()
		{
			base.Resume();
			return true;
		}

		/// <summary>
		/// 終了する
		/// </summary>
		/// <returns>
		///     <c>true</c>は、終了できた場合<c>true</c>を返す。
		/// </returns>
		public override bool Finish()
		{
			base.Finish();
			// The loading-screen images are released here; Draw must not be called after Finish
			// because resLoad_ becomes null.
			if (resLoad_ != null)
			{
				resLoad_.Dispose();
			}
			resLoad_ = null;

			return true;
		}

		/// <summary>
		/// ロード用のボックスを描画する。
		/// </summary>
		/// <param name="g">グラフィックコンテキスト</param>
		/// <param name="str">文字列</param>
		/// <param name="cnt">カウント数</param>
		/// <param name="num">回数</param>
		public void LoadBox(Graphics g, string str, int cnt, int num)
		{
			// loop_ wraps back to 0 when it would reach int.MaxValue.
			loop_ = (loop_ + 1) % int.MaxValue;

			int gaugeWidth = 152;
			int gaugeHeight = 51;
			g.SetColor(AppData.COLOR_WHITE);
			g.DrawRect2(44, 90, gaugeWidth, gaugeHeight + 1);
			// The bar uses the same loadCnt_ to loadMax_ ratio as the arc in Draw.
			AppData.DrawFillGaugeBar(g, 80, 118, 80, 9, loadCnt_, loadMax_, AppData.COLOR_WHITE, AppData.COLOR_BLUE, AppData.COLOR_BLACK);
			g.SetColor(AppData.COLOR_WHITE);
			g.DrawString(str, 83, 103);
		}

		/// <summary>
		/// ステートを変更する
		/// </summary>
		/// <param name="state">ステート</param>
		private void ChangeState(int state)
		{
			// state indexes softLabels_, which has six rows, one for each STATE_ value from 0 to
			// 5. Each row picks two entries of AppData.softLabels_.
			int[] keys = softLabels_[state];
			SetSoftLabel(AppData.softLabels_[keys[0]], AppData.softLabels_[keys[1]], null, null);
			state_ = state;
			// Resetting frame_ restarts the dot animation from no dots.
			frame_ = 0;
		}

		/// <summary>
		/// 新規セーブデータ作成
		/// </summary>
		private void InitApp()
		{
			// レコードストアを初期化する
			RecordStore.CreateRecordStore();
			// Creates store 0 with two records: record 0 of 4096 bytes for system data and record
			// 1 of 204800 bytes for play data.
			RecordStore rs = null;
			try
			{
				rs = RecordStore.OpenRecordStore(0);
				rs.AddRecord(4096);			// システムデータ
				rs.AddRecord(204800);		// 攻略データ
			}
			finally
			{
				if (rs != null)
				{
					rs.CloseRecordStore();
				}
				rs = null;
			}

			// システムデータの初期化
			apdat_.InitSystemSaveData();
			apdat_.SaveSystem();
			// In debug builds, a save.bin from storage area 3 is brought into the fresh store. Any
			// failure is swallowed, leaving the default data already saved.
			if (Config.DEBUG)
			{
            #region 0.9.1からの移行
				//ver 0.9.1からの移行
				try
				{
					byte[] src = null;
					src = Storage.Read(3, false, "save.bin");
					var bais = new ByteArrayInputStream(src);

					// Skips a 4-byte header and three single-byte fields, then reads the rest of
					// the stream as the save payload.
					bais.Skip(4);
					int rsSubCount = StreamUtil.ReadByte(bais);
					int rsMaxSize = StreamUtil.ReadByte(bais);
					int rsNum = StreamUtil.ReadByte(bais);
					var saveData = StreamUtil.Read(bais, true);
					bais.Close();
					bais = null;

					// The payload becomes record 1 of store 0. The same copy as Init's recovery
					// row follows: ints[6] is set to 0, the first long goes into strs[3] and the
					// first string into strs[2].
					RecordStore.WriteRecord(0, 1, saveData);
					var saveProp = new SecureProperty(AppData.defSaveP_, AppData.defSaveI_, AppData.defSaveL_, AppData.defSaveS_, AppData.defSaveB_);
					saveProp.Load(saveData);

					apdat_.sysSave_.ints[6] = new SecureInt(0);
					apdat_.sysSave_.strs[3] = new SecureString(JString.ValueOf((long)saveProp.lngs[0]));
					apdat_.sysSave_.strs[2] = saveProp.strs[0];
				
					apdat_.SaveSystem();
				}
				catch (Exception e1)
				{
					// do nothing
				}
            #endregion
			}
		}

		/// <summary>
		/// 起動処理を行う。
		/// </summary>
		public void Run()
		{
			// Progress starts at zero before anything is loaded, so the arc in Draw starts empty.
			loadCnt_ = 0;

			// Creates one instance of several types once per process, before loading begins.
			ClassLoad();

			try
			{
				// On a normal boot, STATE_BOOT moves to STATE_LOAD here.
				if ((state_ == STATE_BOOT) && !(migrationReboot_))
				{
					// 起動
					// 登録処理へ
					ChangeState(STATE_LOAD);
				}

				// A migration reboot forces STATE_LOAD and measures progress against 34 steps
				// instead of LOAD_MAX.
				if (migrationReboot_)
				{
					ChangeState(STATE_LOAD);
					loadCnt_ = 0;
					loadMax_ = 34;
				}

				// バージョンアップは、登録処理後に行う
				if (state_ == STATE_REGIST)
				{
					// Stores the server reply in regist_, sets system int 5 to 30, saves and goes
					// on to loading. Any failure keeps the exception and the HTTP error text and
					// ends the thread in STATE_ERROR, which Update then shows.
					try
					{
						regist_ = apdat_.CgiRegist("-1", "0");
						apdat_.sysSave_.ints[5] = new SecureInt(30);
						apdat_.SaveSystem();
						ChangeState(STATE_LOAD);
					}
					catch (Exception e)
					{
						if (Config.PRINT) Log.Info(e);
						e_ = e;
						error_ = apdat_.GetHttpErrorText();
						ChangeState(STATE_ERROR);
						return;
					}
				}

				// セーブデータの読み込み
				if (state_ == STATE_LOAD)
				{
					try
					{
						// Load advances loadCnt_ as it goes. A failure ends the thread in
						// STATE_ERROR with a fixed read-failure message, and the system data is
						// not saved.
						Load();
						apdat_.SaveSystem();
					}
					catch (Exception e)
					{
						if (Config.PRINT) Log.Info(e);
						e_ = e;
						error_ = LT("读取失败。");
						ChangeState(STATE_ERROR);
						return;
					}
				}

				// 起動回数を増やす
				// ただし、失敗してもエラーを表示しない
				try
				{
					// The start count ints[13] grows only when ints[12] is nonzero. The modulo
					// turns int.MaxValue-1 plus 1 into 0. A failure here is logged but does not
					// stop the boot.
					if (apdat_.sysSave_.ints[12].Get() == 0)
					{
					}
					else
					{
						apdat_.sysSave_.ints[13] = new SecureInt((apdat_.sysSave_.ints[13].Get() + 1) % int.MaxValue);
						apdat_.SaveSystem();
					}
				}
				catch (Exception e)
				{
					if (Config.PRINT) Log.Info(e);
					// NOP
				}

				// 再起動の場合は、以下の復旧処理は行わない
				if (!(migrationReboot_))
				{
					try
					{

						// Starts the service set up in Init. Ads are turned on only when lineup_
						// is off, IsAdmobOff is false and the service reports more than one start.
						BririlinService ks = BririlinService.GetInstance();
						ks.Start();

						if (!(main.AppData.lineup_) 
						    && !apdat_.IsAdmobOff()
						    && ks.GetStartCount() > 1)
						{
							main.AppData.showAd_ = true;
						}

						// When no forms remain, the thread returns without reaching STATE_FINISH,
						// so Update never switches to the title.
						if(formMan_.GetFormsNum() == 0){
							return;
						}
					}
					catch (Exception e)
					{
						// Service failures use the network error text and end the thread in
						// STATE_ERROR.
						if (Config.PRINT) Log.Info(e);
						e_ = e;
						error_ = kairo.unity.io.Http.GetErrorText();
						ChangeState(STATE_ERROR);
						return;
					}

					// The ad is created, loaded and shown on this worker thread. Whatever Show
					// does, finally disposes the ad, drops the reference and sets gotoTitle_.
					if (main.AppData.showAd_)
					{
						interstitial_ = new InterstitialAd();
		                interstitial_.SetAdUnitId("YOUR_INTERSTITIAL_AD_UNIT_ID");
						interstitial_.Load();

						if (interstitial_ != null)
						{
							try
							{
								interstitial_.Show();
							}
							catch (Exception e)
							{
							}
							finally
							{
								if (interstitial_ != null)
								{
									interstitial_.Dispose();
								}
								interstitial_ = null;
								gotoTitle_ = true;
							}
						}
					}
					else{
						gotoTitle_ = true;
					}
				}
				
				// On a migration reboot, the counter is stepped up to loadMax_ with 10 ms sleeps
				// so the gauge fills. Going from 0 to 34 takes about 340 ms.
				if (migrationReboot_)
				{
					while (loadCnt_ < loadMax_)
					{
						loadCnt_++;
						JThread.Sleep(10);
					}
				}

				try
				{
					// bowWait_ 10 means ten 50 ms loops, about half a second, before finishing. It
					// drops to 0 when the second line of the registration reply parses above 101,
					// or when that parsing throws.
					bowWait_ = 10;
					if (regist_ != null)
					{
						string[] values = StringUtil.Split(JString.New(regist_), "\n");
						if (JInteger.ParseInt(values[1]) > 101)
						{
							bowWait_ = 0;
						}
					}
				}
				catch (Exception e)
				{
					bowWait_ = 0;
				}
				
				
				// A pulse on key bit 1048576 ends the wait early. Draw reads bowWait_ during this
				// loop to hide the dots.
				while (bowWait_ > 0)
				{
					try{
						JThread.Sleep(50);
					}
					catch(ThreadAbortException e){
						// NOP
					}
					bowWait_--;
					if (canvas_.CheckKeyPulse(1048576))
					{
						bowWait_ = 0;
					}
				}

				// When ints[12] is 0, a TYPE_KIYAKU SubForm is kept in dialog_ and pushed before
				// finishing.
				if (apdat_.sysSave_.ints[12].Get() == 0)
				{
					dialog_ = new SubForm(SubForm.TYPE_KIYAKU);
					this.Push(dialog_);
				}
				// Clears the reboot flag and sets state 4, which is STATE_FINISH; Update acts on
				// it in the next frame.
				migrationReboot_ = false;
				ChangeState(4);
			}
			finally
			{
				// Runs on every exit, including the early returns in the error branches.
				th_ = null;
			}
		}

		/// <summary>
		/// データをロードする
		/// </summary>
		public void Load()
		{
			// Each loadCnt_++ in this method is one progress step drawn by Draw. The increments
			// total 37, which equals LOAD_MAX.
			loadCnt_ = 0;
			// Each resource set disposes its old instance before it is replaced, so a reload does
			// not hold two copies.
			if (apdat_.resSound_ != null)
			{
				apdat_.resSound_.Dispose();
			}
			apdat_.resSound_ = null;
			apdat_.resSound_ = new ResourceManager(null, null, null, null, null, null, null);
			// The sound set comes from RSFILENAMESS[1][1]. BGM entries are set to loop (-1) with
			// sound type 0, and SE entries get type 1.
			apdat_.resSound_.Load(AppData.RSFILENAMESS[1][1], 3);
			loadCnt_++;
			for (int i = 0; i < AppData.BGM.Length; i++)
			{
				apdat_.resSound_.sound[AppData.BGM[i]].SetLoop(-1);
				apdat_.resSound_.sound[AppData.BGM[i]].SetSoundType(0);
			}
			loadCnt_++;
			for (int i = 0; i < AppData.SE.Length; i++)
			{
				apdat_.resSound_.sound[AppData.SE[i]].SetSoundType(1);
			}
			loadCnt_++;
			if (apdat_.resInterface_ != null)
			{
				apdat_.resInterface_.Dispose();
			}
			// The image sets are read from records 11, 5, 3, 6, 9, 10 and 12 of store 1, one
			// increment each.
			apdat_.resInterface_ = new ResourceManager(null, null, null, null, null, null, null).SetRecordNameBits(0);
			apdat_.resInterface_.Load(RecordStore.ReadRecord(1, 11), 3);
			loadCnt_++;
			if (apdat_.resNum_ != null)
			{
				apdat_.resNum_.Dispose();
			}
			apdat_.resNum_ = new ResourceManager(null, null, null, null, null, null, null).SetRecordNameBits(0);
			apdat_.resNum_.Load(RecordStore.ReadRecord(1, 5), 3);
			loadCnt_++;
			if (apdat_.resCom_ != null)
			{
				apdat_.resCom_.Dispose();
			}
			apdat_.resCom_ = new ResourceManager(null, null, null, null, null, null, null).SetRecordNameBits(0);
			apdat_.resCom_.Load(RecordStore.ReadRecord(1, 3), 3);
			loadCnt_++;
			if (apdat_.resGame_ != null)
			{
				apdat_.resGame_.Dispose();
			}
			apdat_.resGame_ = new ResourceManager(null, null, null, null, null, null, null).SetRecordNameBits(0);
			apdat_.resGame_.Load(RecordStore.ReadRecord(1, 6), 3);
			loadCnt_++;
			if (apdat_.resBody_ != null)
			{
				apdat_.resBody_.Dispose();
			}
			apdat_.resBody_ = new ResourceManager(null, null, null, null, null, null, null).SetRecordNameBits(0);
			apdat_.resBody_.Load(RecordStore.ReadRecord(1, 9), 3);
			loadCnt_++;
			if (apdat_.resBG_ != null)
			{
				apdat_.resBG_.Dispose();
			}
			apdat_.resBG_ = new ResourceManager(null, null, null, null, null, null, null).SetRecordNameBits(0);
			apdat_.resBG_.Load(RecordStore.ReadRecord(1, 10), 3);
			loadCnt_++;
			if (apdat_.resGakkou_ != null)
			{
				apdat_.resGakkou_.Dispose();
			}
			apdat_.resGakkou_ = new ResourceManager(null, null, null, null, null, null, null).SetRecordNameBits(0);
			apdat_.resGakkou_.Load(RecordStore.ReadRecord(1, 12), 3);
			loadCnt_++;

			// Record 0 of store 1 is an archive opened with JarInflater. Each text entry is read
			// and closed in its own finally block.
			RecordStore rs = RecordStore.OpenRecordStore(1);
			byte[] srcBin = rs.ReadRecord(0);
			rs.CloseRecordStore();
			loadCnt_++;

			JarInflater ji = null;
			try
			{
				ji = new JarInflater(srcBin);
				loadCnt_++;

				InputStream stream = null;
				try
				{
					stream = ji.GetInputStream("manual.txt");
					loadCnt_++;
					byte[] data = StreamUtil.Read(stream);
					loadCnt_++;
					// Text entries are split on "|" into string arrays that the rest of the game
					// reads through apdat_ or AppData.
					apdat_.manualTexts_ = StringUtil.Split(JString.New(data), "|");
				}
				finally
				{
					if (stream != null)
					{
						stream.Close();
					}
					stream = null;
				}
				loadCnt_++;
				try
				{
					stream = ji.GetInputStream("talk.txt");
					byte[] data = StreamUtil.Read(stream);
					AppData.talks_ = StringUtil.Split(JString.New(data), "|");
				}
				finally
				{
					if (stream != null)
					{
						stream.Close();
					}
					stream = null;
				}
				loadCnt_++;

				// ニュース
				try
				{
					stream = ji.GetInputStream("news.txt");
					byte[] data = StreamUtil.Read(stream);
					// Each news entry is a tab-separated type, title and text; "1\tTitle\tBody"
					// gives type 1. An entry with fewer than three fields throws, and the whole
					// Load fails.
					string[] newsArray = StringUtil.Split(JString.New(data), "|");
					apdat_.newsTypes_ = new int[newsArray.Length];
					apdat_.newsTitles_ = new string[newsArray.Length];
					apdat_.newsTexts_ = new string[newsArray.Length];
					for (int i = 0; i < newsArray.Length; i++)
					{
						string[] strArray = StringUtil.Split(newsArray[i], "\t");
						apdat_.newsTypes_[i] = JInteger.ParseInt(strArray[0]);
						apdat_.newsTitles_[i] = strArray[1];
						apdat_.newsTexts_[i] = strArray[2];
					}
				}
				finally
				{
					if (stream != null)
					{
						stream.Close();
					}
					stream = null;
				}

				loadCnt_++;

				// Each table file is read as a list of entries and one object is built per entry.
				// The array then goes through AdjustDataList with a fixed number for each table.
				string[] eventArray = StringUtil.LoadStringArray(ji, "events.txt");
				apdat_.eventData_ = new EventData[eventArray.Length];
				for (int i = 0; i < eventArray.Length; i++)
				{
					apdat_.eventData_[i] = new EventData(eventArray[i]);
				}
				apdat_.eventData_ = (EventData[])apdat_.AdjustDataList(apdat_.eventData_, 2);
				loadCnt_++;

				// イベントメッセージ
				try
				{
					stream = ji.GetInputStream("evtmsgs.txt");
					byte[] data = StreamUtil.Read(stream);
					apdat_.eventMsgs_ = StringUtil.Split(JString.New(data), "|");
				}
				finally
				{
					if (stream != null)
					{
						stream.Close();
					}
					stream = null;
				}
				loadCnt_++;
				// 文字列テーブル
				try
				{
					stream = ji.GetInputStream("strtbl.txt");
					byte[] data = StreamUtil.Read(stream);
					// The string table is stored on EventData itself rather than on apdat_.
					EventData.LoadStringTable(JString.New(data));
				}
				finally
				{
					if (stream != null)
					{
						stream.Close();
					}
					stream = null;
				}
				loadCnt_++;
				// キャラクタ
				eventArray = StringUtil.LoadStringArray(ji, "charas.txt");
				apdat_.characters_ = new Character[eventArray.Length];
				for (int i = 0; i < eventArray.Length; i++)
				{
					apdat_.characters_[i] = new Character(i, eventArray[i]);
				}
				apdat_.characters_ = (Character[])apdat_.AdjustDataList(apdat_.characters_, 1);
				loadCnt_++;
				// マップグループ
				eventArray = StringUtil.LoadStringArray(ji, "mapgroup.txt");
				apdat_.mapgroupData_ = new MapGroupData[eventArray.Length];
				for (int i = 0; i < eventArray.Length; i++)
				{
					apdat_.mapgroupData_[i] = new MapGroupData(i, eventArray[i]); ;
				}
				apdat_.mapgroupData_ = (MapGroupData[])apdat_.AdjustDataList(apdat_.mapgroupData_, 8);
				loadCnt_++;
				// ステージアイテム
				eventArray = StringUtil.LoadStringArray(ji, "stage_item.txt");
				apdat_.stageItemData_ = new StageItemData[eventArray.Length];
				for (int i = 0; i < eventArray.Length; i++)
				{
					apdat_.stageItemData_[i] = new StageItemData(i, eventArray[i]); ;
				}
				apdat_.stageItemData_ = (StageItemData[])apdat_.AdjustDataList(apdat_.stageItemData_, 3);
				loadCnt_++;
				// 攻撃モーション
				eventArray = StringUtil.LoadStringArray(ji, "attack_motion.txt");
				apdat_.attackMotionData_ = new AttackMotionData[eventArray.Length];
				for (int i = 0; i < eventArray.Length; i++)
				{
					apdat_.attackMotionData_[i] = new AttackMotionData(i, eventArray[i]); ;
				}
				apdat_.attackMotionData_ = (AttackMotionData[])apdat_.AdjustDataList(apdat_.attackMotionData_, 4);
				loadCnt_++;
				// マップ
				eventArray = StringUtil.LoadStringArray(ji, "map.txt");
				apdat_.mapData_ = new MapData[eventArray.Length];
				for (int i = 0; i < eventArray.Length; i++)
				{
					apdat_.mapData_[i] = new MapData(i, eventArray[i]);
				}
				apdat_.mapData_ = (MapData[])apdat_.AdjustDataList(apdat_.mapData_, 7);
				loadCnt_++;
				// マップ　ステージ
				eventArray = StringUtil.LoadStringArray(ji, "map_stage.txt");
				apdat_.mapStageData_ = new MapStageData[eventArray.Length];
				for (int i = 0; i < eventArray.Length; i++)
				{
					apdat_.mapStageData_[i] = new MapStageData(i, eventArray[i]);
				}
				apdat_.mapStageData_ = (MapStageData[])apdat_.AdjustDataList(apdat_.mapStageData_, 14);
				loadCnt_++;
				// マップ　彼女
				eventArray = StringUtil.LoadStringArray(ji, "map_enemy.txt");
				apdat_.mapEnemyData_ = new MapEnemyData[eventArray.Length];
				for (int i = 0; i < eventArray.Length; i++)
				{
					apdat_.mapEnemyData_[i] = new MapEnemyData(i, eventArray[i]);
				}
				apdat_.mapEnemyData_ = (MapEnemyData[])apdat_.AdjustDataList(apdat_.mapEnemyData_, 15);
				loadCnt_++;
				// 彼氏作戦
				eventArray = StringUtil.LoadStringArray(ji, "sakusen.txt");
				apdat_.sakusenData_ = new SakusenData[eventArray.Length];
				for (int i = 0; i < eventArray.Length; i++)
				{
					apdat_.sakusenData_[i] = new SakusenData(i, eventArray[i]);
				}
				apdat_.sakusenData_ = (SakusenData[])apdat_.AdjustDataList(apdat_.sakusenData_, 12);
				loadCnt_++;
				// 能力言葉
				eventArray = StringUtil.LoadStringArray(ji, "nouryoku.txt");
				apdat_.nouryokuData_ = new NouryokuData[eventArray.Length];
				for (int i = 0; i < eventArray.Length; i++)
				{
					apdat_.nouryokuData_[i] = new NouryokuData(i, eventArray[i]);
				}
				apdat_.nouryokuData_ = (NouryokuData[])apdat_.AdjustDataList(apdat_.nouryokuData_, 13);
				loadCnt_++;
				// 更生方法
				eventArray = StringUtil.LoadStringArray(ji, "kosei.txt");
				apdat_.koseiData_ = new KoseiData[eventArray.Length];
				for (int i = 0; i < eventArray.Length; i++)
				{
					apdat_.koseiData_[i] = new KoseiData(i, eventArray[i]);
				}
				apdat_.koseiData_ = (KoseiData[])apdat_.AdjustDataList(apdat_.koseiData_, 18);
				loadCnt_++;
				// モーション
				eventArray = StringUtil.LoadStringArray(ji, "motion.txt");
				apdat_.motionData_ = new MotionData[eventArray.Length];
				for (int i = 0; i < eventArray.Length; i++)
				{
					apdat_.motionData_[i] = new MotionData(i, eventArray[i]);
				}
				apdat_.motionData_ = (MotionData[])apdat_.AdjustDataList(apdat_.motionData_, 19);
				loadCnt_++;
				// 本部のランク
				eventArray = StringUtil.LoadStringArray(ji, "honbu_rank.txt");
				apdat_.honbuRankData_ = new HonbuRankData[eventArray.Length];
				for (int i = 0; i < eventArray.Length; i++)
				{
					// Unlike most tables, HonbuRankData is built from its entry alone, with no
					// position.
					apdat_.honbuRankData_[i] = new HonbuRankData(eventArray[i]);
				}
				apdat_.honbuRankData_ = (HonbuRankData[])apdat_.AdjustDataList(apdat_.honbuRankData_, 16);
				loadCnt_++;
				// レベルアップテーブル
				eventArray = StringUtil.LoadStringArray(ji, "levelup_table.txt");
				apdat_.levelUpData_ = new LevelUpTableData[eventArray.Length];
				for (int i = 0; i < eventArray.Length; i++)
				{
					apdat_.levelUpData_[i] = new LevelUpTableData(eventArray[i]);
				}
				apdat_.levelUpData_ = (LevelUpTableData[])apdat_.AdjustDataList(apdat_.levelUpData_, 17);
				loadCnt_++;
				// 実績
				eventArray = StringUtil.LoadStringArray(ji, "zisseki.txt");
				apdat_.zissekiData_ = new ZissekiData[eventArray.Length];
				for (int i = 0; i < eventArray.Length; i++)
				{
					apdat_.zissekiData_[i] = new ZissekiData(i, eventArray[i]);
				}
				apdat_.zissekiData_ = (ZissekiData[])apdat_.AdjustDataList(apdat_.zissekiData_, 20);
				loadCnt_++;
				// 部屋
				eventArray = StringUtil.LoadStringArray(ji, "heya.txt");
				apdat_.heyaData_ = new HeyaData[eventArray.Length];
				for (int i = 0; i < eventArray.Length; i++)
				{
					apdat_.heyaData_[i] = new HeyaData(i, eventArray[i]);
				}
				apdat_.heyaData_ = (HeyaData[])apdat_.AdjustDataList(apdat_.heyaData_, 22);
				loadCnt_++;
				// 友情度による会話
				eventArray = StringUtil.LoadStringArray(ji, "yuudou.txt");
				apdat_.yuudouTextData_ = new YuudouTextData[eventArray.Length];
				for (int i = 0; i < eventArray.Length; i++)
				{
					apdat_.yuudouTextData_[i] = new YuudouTextData(eventArray[i]);
				}
				apdat_.yuudouTextData_ = (YuudouTextData[])apdat_.AdjustDataList(apdat_.yuudouTextData_, 21);
				loadCnt_++;
			}
			catch (Exception e)
			{
				// Logs the error and the step reached, then rethrows so that Run turns it into
				// STATE_ERROR.
				Log.Info(e);
				if (Config.PRINT) Log.Info("读取=" + loadCnt_);
				throw e;
			}
			finally
			{
				// The archive is closed whether loading succeeded or failed.
				if (ji != null)
				{
					ji.Close();
				}
				ji = null;
			}

			// The last step brings the count to 37, matching the 37 steps Draw measures against on
			// a normal boot.
			loadCnt_++;
			if (Config.PRINT) Log.Info("读取=" + loadCnt_ + "/" + loadMax_);
		}

		/// <summary>
		/// レベルアップテーブルをロードする
		/// </summary>
		/// <param name="src"></param>
		/// <returns></returns>
		public int[][] LoadLvupTableCharacter(string[] src)
		{
			// Each line is "level<TAB>v1,v2,..." and is stored as [level, v1, v2, ...].
			Vector<int[]> tmpVector = new Vector<int[]>();;
			for (int i = 0; i < src.Length; i++)
			{
				string[] tmpStrings = StringUtil.Split(src[i], "\t");
				string[] tmpTextS	= StringUtil.Split(tmpStrings[1], ",");

				int[] values = new int[tmpTextS.Length + 1];
				values[0] = JInteger.ParseInt(tmpStrings[0]);
				for (int j = 0; j < tmpTextS.Length; j++)
				{
					values[j + 1] = JInteger.ParseInt(tmpTextS[j]);
				}

				tmpVector.AddElement(values);
			}

			// The highest level sets the row length. An empty src makes ElementAt(0) below fail.
			int maxIndex = int.MinValue;
			for (int i = 0; i < tmpVector.Size(); i++)
			{
				int[] value = tmpVector.ElementAt(i);
				if (value[0] > maxIndex)
				{
					maxIndex = value[0];
				}
			}

			// 出来た配列を二次元配列に変換
			// 0,1  →  攻撃力  攻撃間隔
			int[] sample = tmpVector.ElementAt(0);
			// The table is turned sideways: one row per value column, indexed by level. The lines
			// "0\t5,10" and "1\t6,-1" give the rows {5,6} and {10,-1}.
			int[][] tmpChara = JTool.MakeArray<int [][]>(sample.Length - 1, maxIndex + 1);
			

			// 値を設定する
			for (int i = 0; i < tmpVector.Size(); i++)
			{
				int[] values = tmpVector.ElementAt(i);
				for (int j = 1; j < values.Length; j++)
				{
					tmpChara[j - 1][values[0]] = values[j];
				}
			}

			// 詰める
			for (int i = 0; i < tmpChara.Length; i++)
			{
				// A row is cut just after its first -1, which it keeps as the end marker:
				// {10,-1,7} becomes {10,-1}. Rows with no -1, or with -1 only in the last slot,
				// stay as they are.
				int len = 0;
				for (int j = 0; j < tmpChara[i].Length; j++)
				{
					len++;
					if (tmpChara[i][j] == -1)
					{
						break;
					}
				}

				// 調整する必要があるか調べる
				if (len == tmpChara[i].Length)
				{
					// する必要が無い場合は次へ
					continue;
				}

				int[] adjusted = new int[len];
				for (int j = 0; j < len; j++)
				{
					adjusted[j] = tmpChara[i][j];
				}
				tmpChara[i] = adjusted;
			}

			return tmpChara;
		}
		
		/// <summary>
		/// レベルアップテーブルをロードする
		/// </summary>
		/// <param name="src"></param>
		/// <returns></returns>
		public int[][] LoadLvupTableHonbu(string[] src)
		{
			// Each line holds level, need, minimum bonus and maximum bonus, separated by tabs.
			Vector<int[]> tmpVector = new Vector<int[]>();;
			for (int i = 0; i < src.Length; i++)
			{
				string[] tmpStrings = StringUtil.Split(src[i], "\t");

				int lv = JInteger.ParseInt(tmpStrings[0]);
				int need = JInteger.ParseInt(tmpStrings[1]);
				int minBonus = JInteger.ParseInt(tmpStrings[2]);
				int maxBonus = JInteger.ParseInt(tmpStrings[3]);
				tmpVector.AddElement(new int[]{lv, need, minBonus, maxBonus});
			}

			int maxIndex = int.MinValue;
			for (int i = 0; i < tmpVector.Size(); i++)
			{
				int[] value = tmpVector.ElementAt(i);
				if (value[0] > maxIndex)
				{
					maxIndex = value[0];
				}
			}

			// 出来た配列を二次元配列に変換
			// 0,1,2  →  必要な経験値  Max取得ボーナス最小値  Max取得ボーナス最大値
			int[] sample = tmpVector.ElementAt(0);
			// The result is indexed [level][0..2]: "3\t100\t1\t5" sets row 3 to {100,1,5}.
			int[][] tmpChara = JTool.MakeArray<int [][]>(maxIndex + 1, sample.Length - 1);

			// 値を設定する
			for (int i = 0; i < tmpVector.Size(); i++)
			{
				int[] values = tmpVector.ElementAt(i);
				for (int j = 1; j < values.Length; j++)
				{
					tmpChara[values[0]][j - 1] = values[j];
				}
			}

			return tmpChara;
		}

		/// <summary>
		/// ハイスコアをネットワークから復元する
		/// </summary>
		public void UpdateScoreFromNetwork()
		{
			// The second line of the reply holds a comma list of up to two scores.
			byte[] raw = apdat_.CgiGetScore("0,1");
			string scoreText = StringUtil.Split(JString.New(raw), "\n")[1];
			// 空白の場合に、nullになることをケア
			if(scoreText.StartsWith(",")){
				scoreText = "0" + scoreText;
			}
			if(scoreText.EndsWith(",")){
				scoreText += "0";
			}
			if(scoreText.IndexOf(",,") != -1){
				int index = scoreText.IndexOf(",,");
				scoreText = StringUtil.Replace(scoreText, ",,", ",0,");
			}
			string[] values = StringUtil.Split(scoreText, ",");

			// Field 0 writes lngs 0 and 1 and strs 0, and field 1 writes lngs 2 and 3 and strs 1.
			// A zero or empty field resets its pair to 0 and leaves the label as it was. Further
			// fields are ignored.
			for (int i = 0; i < values.Length; i++)
			{
				if ((StringEx.Length(values[i]) == 0) || (JLong.ParseLong(values[i]) == 0))
				{
					if (i == 0)
					{
						apdat_.sysSave_.lngs[0] = new SecureLong(0);
						apdat_.sysSave_.lngs[1] = new SecureLong(0);
					}
					else if (i == 1)
					{
						apdat_.sysSave_.lngs[2] = new SecureLong(0);
						apdat_.sysSave_.lngs[3] = new SecureLong(0);
					}
				}
				else
				{
					long score = JLong.ParseLong(values[i]);
					if (i == 0)
					{
						apdat_.sysSave_.lngs[0] = new SecureLong(score);
						apdat_.sysSave_.lngs[1] = new SecureLong(score);
						apdat_.sysSave_.strs[0] = new SecureString(LT("[以前的分数]"));
					}
					else if (i == 1)
					{
						apdat_.sysSave_.lngs[2] = new SecureLong(score);
						apdat_.sysSave_.lngs[3] = new SecureLong(score);
						apdat_.sysSave_.strs[1] = new SecureString(LT("[以前的分数]"));
					}
				}
			}
			// Saves once, after both fields are applied.
			apdat_.SaveSystem();
		}
		
		private void ClassLoad(){
			// classLoad_ is static, so the instances are made only on the first call in the
			// process and kept after that.
			if(classLoad_ == null){
				classLoad_ = new Vector();
				classLoad_.AddElement(new BaseData());
				classLoad_.AddElement(new Character());
				classLoad_.AddElement(new EventData());
				classLoad_.AddElement(new SubForm());
				classLoad_.AddElement(new RankForm());
				classLoad_.AddElement(new DelayEvent());
				classLoad_.AddElement(new Human());
				classLoad_.AddElement(new TextLayout());
			}
		}

		/// <summary>
		/// タッチに対応するビット値を返す
		/// </summary>
		/// <param name="type">種類</param>
		/// <param name="index">インデックス</param>
		/// <returns>
		///     常に0を返す。
		/// </returns>
		public override int GetTouchValue(int type, int index)
		{
			// The boot form handles no touch input, so every query returns 0.
			return 0;
		}

		/// <summary>
		/// タッチに対応するビット値を設定する
		/// </summary>
		/// <param name="type"></param>
		/// <param name="value"></param>
		public override void SetTouchValue(int type, int value)
		{
		}

		/// <summary>
		/// ハッシュコードを算出する
		/// </summary>
		/// <returns>
		///     ハッシュコードを返す。
		/// </returns>
		public override int GetHashCode()
		{
			return base.GetHashCode();
		}

		/// <summary>
		/// レコードストアを更新する
		/// </summary>
		public void UpdateRecordStore()
		{
			RecordStore rs = null;
			try
			{
				// Grows store 0 to six records, adding each one only when the record count is at
				// or below its index. With 2 existing records, the checks for indexes 2 to 5 each
				// add one, alternating 51200 and 204800 bytes.
				rs = RecordStore.OpenRecordStore(0);
				int systemSaveSize = 51200;
				int gameSaveSize = 204800;
				if (0 >= rs.GetNumRecords()) rs.AddRecord(systemSaveSize);		// システムデータ0
				if (1 >= rs.GetNumRecords()) rs.AddRecord(gameSaveSize);	// システムデータ0バックアップ
				if (2 >= rs.GetNumRecords()) rs.AddRecord(systemSaveSize);		// システムデータ1
				if (3 >= rs.GetNumRecords()) rs.AddRecord(gameSaveSize);	// システムデータ1バックアップ
				if (4 >= rs.GetNumRecords()) rs.AddRecord(systemSaveSize);		// システムデータ2
				if (5 >= rs.GetNumRecords()) rs.AddRecord(gameSaveSize);	// システムデータ2バックアップ
			}
			finally
			{
				// The store is closed even if adding a record throws.
				if (rs != null)
				{
					rs.CloseRecordStore();
				}
				rs = null;
			}
		}
	}
}
