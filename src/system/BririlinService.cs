/*
 * Holds the billing, friend, lineup, install and coin managers as one singleton derived from
 * KairoBase, and drives them from the base class's lifecycle hooks. The constructor fetches each
 * manager's singleton, and OnInit then initializes them. At start, an outdated app shows an
 * upgrade dialog and opens the store page; otherwise the service loads the billing item list with
 * retries and may show a lineup form. Each Update, a change of the bottom form can start a
 * background thread that applies pending purchases while a ConnectForm is shown. The system and
 * game save hooks write each manager's block in a fixed order that the matching load hook reads
 * back in the same order.
 */
using System;
using kairo.common.cfg;

using system.billing;
using system.friend;
using system.lineup;
using system.coin;
using system.install;
using system.form;

using form;

using kairo.unity.form;
using kairo.unity.ui;
using kairo.unity.util;
using kairo.unity.system;

using system.billing.ui;

using java.io;
using java.lang;

using main;

namespace system {

	public class BririlinService : KairoBase {
		/// <summary>
		/// The billing flags sit in bits 16 to 20. They share one flag space with the install-bonus
		/// flags below, which the inherited Check tests.
		/// </summary>
		public const int FLAG_BILLING_LIST_ERR		= 0x00010000;
		public const int FLAG_BILLING_IN		= 0x00020000;
		public const int FLAG_BILLING_OUT		= 0x00040000;
		public const int FLAG_BILLING_NOTES		= 0x00080000;
		public const int FLAG_BILLING_CONFIRM		= 0x00100000;

		/// <summary>
		/// OnLoadGame reads an install block only when Check reports this bit as set.
		/// </summary>
		public const int FLAG_INSTALL_BONUS_GAME_SAVE_DATA = 0x00200000;
		/// <summary>
		/// OnLoad reads the install block from system data only when this bit is set. OnWrite
		/// writes that block every time.
		/// </summary>
		public const int FLAG_INSTALL_BONUS_SYSTEM_SAVE_DATA = 0x00000001;

		/// <summary>
		/// These fields are static but are assigned in the private constructor, so they stay null
		/// until GetInstance first runs. Finish checks billing_ for null for this reason.
		/// </summary>
		private static AppData apdat_;

		private static MyBilling billing_;
		private static MyFriend friend_;
		private static MyLineup lineup_;
		private static MyInstall install_;
		private static MyCoin coin_;

		/// <summary>
		/// This field is non-null only while a provisioning thread is running. Update starts no new
		/// thread while it is set, and the thread clears it in its finally block.
		/// </summary>
		private JThread provideThread_;
		/// <summary>
		/// Once this is cleared, Update stops both automatic provisioning and the per-form refresh
		/// of apply tasks. It is cleared when a pass throws or leaves a consume still pending.
		/// </summary>
		private bool autoProvision_ = true;
		/// <summary>
		/// This holds the bottom form's id from the previous Update. Its initial value of -1 makes
		/// the first Update count as a form change.
		/// </summary>
		private int lastFormId_ = -1;

		//========================================
		// コンストラクタ
		//========================================
		private BririlinService() {
			apdat_ = AppData.GetInstance();
			billing_ = MyBilling.GetInstance();
			friend_ = MyFriend.GetInstance();
			lineup_ = MyLineup.GetInstance();
			install_ = MyInstall.GetInstance();
			coin_ = MyCoin.GetInstance();
		}

		//========================================
		// インスタンス取得
		//========================================
		public static BririlinService GetInstance() {
			// The single instance is created lazily on first use, and later calls return it cast
			// back to this type.
			if(instance_ == null) {
				instance_ = new BririlinService();
			}
			return (BririlinService)instance_;
		}

		//========================================
		// 初期化
		//========================================
		protected override void OnInit() {
			// Each manager was fetched in the constructor, so this relies on GetInstance having
			// run first. MyBilling builds its item table in its own Init.
			billing_.Init();
			friend_.Init();
			lineup_.Init();
			install_.Init();
			coin_.Init();
		}

		//========================================
		// 起動時関数
		//========================================
		public override void OnStart() {
			//---------------------------
			// バージョンアップ内容
			//---------------------------
			FormManager manager = FormManager.GetInstance();
			// When the running version is older than the latest, the user sees a dialog and then
			// the store page opens. All forms are then removed, and OnStart returns without
			// loading billing items.
			if(appliVersion_ < GetLatestVersion()) {
				SubForm form = SubForm.MakeDialog(BririlinText.LT("进行版本升级。"));
				manager.Push(form);
				// This polls every 10 ms until the dialog is no longer usable, which blocks
				// OnStart until the user dismisses it.
				while(form.CheckUsable()) {
					try { JThread.Sleep(10); } catch(Exception) { }
				}

				string packageName = IApplication.GetCurrentApp().GetPackageName();
				Canvas.OpenBrowser("market://details?id="+packageName+"&referrer=utm_source%3Dappli%26utm_medium%3Dhouse_ad%26utm_content%3D"+packageName+"_lite%26utm_campaign%3Dbanner");

				manager.RemoveAllForms();
				return;
			}

			//---------------------------
			// 商品リスト取得
			//---------------------------
			for(int i=0; i<3; i++) {
				// The item list gets up to three attempts, one second apart, and a success breaks
				// out at once. If all three throw, start continues without an updated list.
				try {
					billing_.UpdateBillingItems(false);
					//購入処理
					billing_.UpdateApplyTask(false);
					break;
				}catch(Exception) {
					JThread.Sleep(1000);
				}
			}

			// 初期状態では有効化しない
			BillingItem adItem = billing_.GetItem(MyBilling.ITEM_AD_OFF);
			if(adItem.GetState() == BillingItem.STATE_SALE && startCount_ > 1) {
				lineup_.Start();
			}

			//---------------------------
			// ラインナップ表示
			//---------------------------
			MyLineup iln = MyLineup.GetInstance();
			// The lineup form is shown only when a lineup is showable and AppData.Random(2)
			// returns 0. OnStart then waits for the form to close, pauses 500 ms and sets
			// AppData.lineup_.
			if(iln.CheckShowableLineup() && AppData.Random(2) == 0) {
				LineupForm lineup = new LineupForm(0);
				manager.Push(lineup);
				while(lineup.CheckUsable()) {
					try { JThread.Sleep(10); } catch(Exception) { }
				}

				try { JThread.Sleep(500); } catch(Exception) { }
				AppData.lineup_ = true;
			}
		}

		//========================================
		// 通信完了時
		//========================================
		protected override void Connected(string cgi, byte[] send, bool split) {
			// After the base handling, a logged-in session tries to register market purchases that
			// have not yet been recorded. Any exception here is swallowed, so the connection
			// outcome is unaffected.
			base.Connected(cgi, send, split);

			//---------------------------
			// 未取得票の処理
			//---------------------------
			if(login_) {
				try {
					BillingManager billing = BillingManager.GetInstance();
					billing.ConnectRegistMarketPurchase();
				}catch(Exception) {
					//通信未対応
				}
			}
		}

		//========================================
		// 更新処理
		//========================================
		public override void Update() {
			base.Update();

			// Nothing below runs until start_ is set. This keeps provisioning away from the
			// startup sequence in OnStart.
			if(!start_) {
				return;
			}

			FormManager manager = FormManager.GetInstance();

			// The form at index 0 is the one whose id changes trigger the purchase check.
			FormBase bform = manager.GetForm(0);

			//---------------------------
			// 課金商品チェック(開始)
			//---------------------------
			if(autoProvision_ && provideThread_ == null && bform.GetId() != lastFormId_ && bform.GetId() != 0) {
				if(billing_.CheckNextConsume()) {
					provideThread_ = new JThread(delegate() {
						try {
							BillingManager billing = BillingManager.GetInstance();
							// Pending tasks are registered and applied on the worker thread. If a
							// consume is still pending afterwards, automatic provisioning is
							// switched off rather than retried on every form change.
							billing.RegistApplyTask(true);
							//購入処理
							billing.UpdateApplyTask(true);
							if(billing.CheckNextConsume()) {
								//すぐに実行できない場合は停止
								autoProvision_ = false;
							}
						}catch(Exception e) {
							if(Config.PRINT) {
								Log.Info(e);
							}
							//通信対応外
							autoProvision_ = false;
						}finally {
							// Setting ConnectForm.close_ lets the waiting form close. Clearing
							// provideThread_ allows a later form change to start another pass.
							ConnectForm.close_ = true;
							provideThread_ = null;
						}
					});
					provideThread_.Start();
					// After a 20 ms pause, a ConnectForm is pushed only if the thread has not
					// already finished. A fast pass therefore shows no connecting form.
					try { JThread.Sleep(20); } catch(Exception) { }
					if(provideThread_ != null) {
						manager.Push(new ConnectForm());
					}
				}else {
					//プロビジョニング状態を逐次更新
					billing_.UpdateApplyTask(true);
				}
			}
			// This is updated on every Update, whether or not the check ran, so the next call
			// compares against the current form.
			lastFormId_ = bform.GetId();
		}

		//========================================
		// 終了処理
		//========================================
		public override void Finish() {
			if(billing_ != null) {
				billing_.Finish();
			}
			base.Finish();
		}

		//========================================
		// システムデータの読み込み
		//========================================
		protected override void OnLoad(InputStream stream) {
			// Blocks are read in the order OnWrite writes them: billing, friend, lineup, then
			// install and coin. Reordering either side misaligns every later block.
			billing_.Load(StreamUtil.Read(stream, true));
			friend_.Load(StreamUtil.Read(stream, true));
			lineup_.Load(StreamUtil.Read(stream, true));

			if(Check(BririlinService.FLAG_INSTALL_BONUS_SYSTEM_SAVE_DATA)) {
				install_.Load(StreamUtil.Read(stream, true));
			}
			// The coin block is read only if bytes remain, so system data that ends before it
			// still loads.
			if(stream.Available() > 0) {
				coin_.Load(StreamUtil.Read(stream, true));
			}
		}

		//========================================
		// システムデータの書き込み
		//========================================
		protected override void OnWrite(OutputStream os) {
			// All five blocks are always written, in the order OnLoad expects.
			StreamUtil.Write(os, billing_.Write(), true);
			StreamUtil.Write(os, friend_.Write(), true);
			StreamUtil.Write(os, lineup_.Write(), true);
			StreamUtil.Write(os, install_.Write(), true);
			StreamUtil.Write(os, coin_.Write(), true);
		}

		//========================================
		// 新規ゲーム
		//========================================
		protected override void OnNewGame(bool take) {
			// Lineup has no game-level data here and is left untouched. The other four managers
			// reset with the same take argument.
			billing_.NewGame(take);
			friend_.NewGame(take);
			install_.NewGame(take);
			coin_.NewGame(take);
		}

		//========================================
		// ゲームデータの読み込み
		//========================================
		protected override void OnLoadGame(InputStream stream) {
			// The game data order is billing, friend, optional install, then coin when bytes
			// remain. This matches OnWriteGame's order.
			billing_.LoadGame(StreamUtil.Read(stream, true));
			friend_.LoadGame(StreamUtil.Read(stream, true));
			if(Check(FLAG_INSTALL_BONUS_GAME_SAVE_DATA)) {
				install_.LoadGame(StreamUtil.Read(stream, true));
			}
			if(stream.Available() > 0) {
				coin_.LoadGame(StreamUtil.Read(stream, true));
			}
		}

		//========================================
		// ゲームデータの書き込み
		//========================================
		protected override void OnWriteGame(OutputStream os) {
			// All four game blocks are always written, in the order OnLoadGame reads them.
			StreamUtil.Write(os, billing_.WriteGame(), true);
			StreamUtil.Write(os, friend_.WriteGame(), true);
			StreamUtil.Write(os, install_.WriteGame(), true);
			StreamUtil.Write(os, coin_.WriteGame(), true);
		}

		//========================================
		// セーブ関数
		//========================================
		public override void Save() {
			apdat_.SaveSystem();
		}

		//========================================
		// セーブ関数
		//========================================
		public override void SaveAll() {
			// When a game save exists, this calls SaveGame with true and then with false. System
			// data is saved in every case.
			if(apdat_.save_ != null) {
				apdat_.SaveGame(true);
				apdat_.SaveGame(false);
			}
			apdat_.SaveSystem();
		}
	}

	//========================================
	// テキスト管理
	//========================================
	public class BririlinText {
		/// <summary>
		/// This is set after the table's newlines have been replaced, so the conversion runs at
		/// most once per process.
		/// </summary>
		private static bool convertTranslateTable_;

		public BririlinText() { }

		//---------------------------
		// リソース
		//---------------------------
		private static string[][] TRANSLATE_TABLE = {
			new string[]{
				"请输入密码","请输入密码",
			},
			new string[]{
				"密码","密码",
			},
			new string[]{
				"请输入接收码","请输入接收码",
			},
			new string[]{
				"接收码","接收码",
			},
		};

		/// <summary>
		/// The translation layer is tried first, and any changed result is returned. In Japanese
		/// the text comes back unchanged; otherwise the text is looked up in TRANSLATE_TABLE,
		/// falling back to the original text.
		/// </summary>
		public static string LT(string text) {
			string translate = Language.TranslateText(text, true);
			if(translate != text) {
				return translate;
			}
			if(Language.Japanese()) {
				return text;
			}
			//---------------------------
			// 置換テーブル変換
			//---------------------------
			if(!convertTranslateTable_) {
				// Table entries get the same newline-to-<br> replacement as the lookup key, so
				// multi-line texts can match.
				for(int i=0; i<TRANSLATE_TABLE.Length; i++) {
					for(int j=0; j<TRANSLATE_TABLE[i].Length; j++) {
						TRANSLATE_TABLE[i][j] = StringUtil.Replace(TRANSLATE_TABLE[i][j], "\n", "<br>");
					}
				}
				convertTranslateTable_ = true;
			}
			//---------------------------
			// 翻訳処理
			//---------------------------
			string key = StringUtil.Replace(text, "\n", "<br>");
			// Column 1 holds the replacement text, and rows with fewer than two entries are
			// skipped. A match returns the table text with <br> in place of newlines.
			int transIndex = 1;
			for(int i = 0; i < TRANSLATE_TABLE.Length; i++) {
				if(transIndex < TRANSLATE_TABLE[i].Length && TRANSLATE_TABLE[i][0].Equals(key)) {
					return TRANSLATE_TABLE[i][transIndex];
				}
			}
			return text;
		}

		public static string LT(string text, string arg) {
			// The text is translated first, and StringUtil.Replace is then applied to the result
			// with arg.
			return StringUtil.Replace(LT(text), arg);
		}

		public static string LT(string text, int arg) {
			// The integer is converted with JString.ValueOf and then handled like the string
			// overload.
			return StringUtil.Replace(LT(text), JString.ValueOf(arg));
		}
	}
}
