/*
 * Specializes BillingManager for this game. It supplies the item table at Init and decides how
 * each applied purchase task changes game state. ExecuteApplyTask sends gifts with talk text
 * straight to Provisioning, checks the ticket cap, and hands tasks marked for notice to a
 * BillingForm instead of provisioning them. Provisioning adds tickets through AppData or turns on
 * the subscription state and refreshes the ad view, then passes the task to the base class. Cancel
 * adjusts the top form for "ad" tasks. CheckPlayingGame also treats any live bottom form other
 * than ids 0 and 1 as play in progress.
 */
using System;

using system.billing.ui;
using system.form;

using form;

using kairo.unity.form;
using kairo.unity.ui;
using kairo.unity.util;

using main;

namespace system.billing {

	public class MyBilling : BillingManager {

		//---------------------------
		// 広告非表示
		//---------------------------
		public const int ITEM_AD_OFF			= 26;
		/// <summary>
		/// The subscription and ad removal share sale id 26, the last row of GetBillingTable.
		/// </summary>
		public const int ITEM_SUBSCRIPTION		= ITEM_AD_OFF;

		//---------------------------
		// 斗志のチケット
		//---------------------------
		public const int TICKET_MAX				= 99999;
		/// <summary>
		/// This matches the first underscore part of the ticket product ids, which BillingItem
		/// stores as the provision type. For example, ticket_800_case0 gives ticket.
		/// </summary>
		public const string TICKET_PRODUCT		= "ticket";

		//---------------------------
		// お店(リテイラ)のユーザID
		//---------------------------
		public const int SHOP_OWNER				= 1;

		//---------------------------
		// 広告非表示
		//---------------------------
		public const string SUBSCRIPTION_PRODUCT	= "item";

		/// <summary>
		/// These statics are set once in the private constructor from the current app and AppData.
		/// </summary>
		internal static IApplication app_;
		internal static FormManager fm_;
		internal static AppData apdat_;

		//========================================
		// コンストラクタ
		//========================================
		private MyBilling() {
			app_ = IApplication.GetCurrentApp();
			fm_ = (FormManager)app_.GetFormManager();
			apdat_ = AppData.GetInstance();

			BillingManager.BASE64_PUBLIC_KEY = new SecureString(
				"YOUR_BASE64_PUBLIC_KEY" );
		}

		//========================================
		// テーブルの取得
		//========================================
		private string[][] GetBillingTable() {
			// Each row goes to the base Init. Its third column is the product id that BillingItem
			// splits on underscores; for example, item_0_case0 gives provision type item and value
			// 0. Names and labels use Language.LT only when Japanese is active, and other
			// languages get fixed English text.
			bool ja = Language.Japanese();

			return new string[][]{
				  new string[]{ "20","1100", "ticket_200_case0", ja ? Language.LT("券|张|张组合") : "Tickets||Tickets", ja ? Language.LT("查看价格") : "buy", "0", "", },
				  new string[]{ "21","1100", "ticket_800_case0", ja ? Language.LT("券|张|张组合") : "Tickets||Tickets", ja ? Language.LT("查看价格") : "buy", "0", "", },
				  new string[]{ "22","1100", "ticket_1500_case0", ja ? Language.LT("券|张|张组合") : "Tickets||Tickets", ja ? Language.LT("查看价格") : "buy", "0", "", },
				  new string[]{ "23","1100", "ticket_3000_case0", ja ? Language.LT("券|张|张组合") : "Tickets||Tickets", ja ? Language.LT("查看价格") : "buy", "0", "", },
				  new string[]{ "24","1100", "ticket_5000_case0", ja ? Language.LT("券|张|张组合") : "Tickets||Tickets", ja ? Language.LT("查看价格") : "buy", "0", "", },
				  new string[]{ "25","1100", "ticket_10000_case0", ja ? Language.LT("券|张|张组合") : "Tickets||Tickets", ja ? Language.LT("查看价格") : "buy", "0", "", },

				  new string[]{ "26","0100", "item_0_case0", ja ? Language.LT("斗士通行证") : "Tickets||Tickets", ja ? Language.LT("查看价格") : "buy", "0", Language.LT("奖励内容"), },
			};
		}

		//========================================
		// インスタンス取得
		//========================================
		public static MyBilling GetInstance() {
			if(instance_ == null) {
				instance_ = new MyBilling();
			}
			return (MyBilling)instance_;
		}

		//========================================
		// 初期化
		//========================================
		public void Init() {
			// The whole table is rebuilt on each call, so the language choice is read at Init
			// time.
			Init(GetBillingTable(), TICKET_PRODUCT, null);
		}

		//========================================
		// アプリ課金トランザクションの実行
		//========================================
		public override bool ExecuteApplyTask(ApplyTask task) {
			//---------------------------
			// プレゼントの場合
			//---------------------------
			if(task.IsGift() && task.talkText_ != null) {
				// A gift carrying talk text shows the talk form and is provisioned at once,
				// skipping the cap and notice handling below.
				fm_.Push(SubForm.MakeTalkForm(task.talkCharaId_, task.talkText_.ToString(), ""));
				Provisioning(task);
				return true;
			}else {
				if(task.type_ == ApplyTask.TYPE_PROVISION) {
					//---------------------------
					// 上限制限
					//---------------------------
					if(task.IsItem()) {
						if(task.provisionType_.Equals(TICKET_PRODUCT)) {
							// A ticket provision that would take the medal total past TICKET_MAX
							// is refused with false. For example, 99,000 held plus a 1,500 pack is
							// 100,500, so the task is not applied.
							if(apdat_.GetMedal() + task.provisionValueI_.Get() > TICKET_MAX) {
								return false;
							}
						}
					}
					//---------------------------
					// 通知はプロビジョニング前に表示
					//---------------------------
					if(task.notice_) {
						// The subscription branch compares against SUBSCRIPTION_PRODUCT, which is
						// "item". For a gifted subscription, the save value is set, the ad view
						// refreshed and a dialog pushed before the BillingForm.
						if(task.provisionType_.ToString().Equals(SUBSCRIPTION_PRODUCT) && task.IsGift()) {
							apdat_.sysSave_.ints[17] = (SecureInt)1;
							//広告表示
							Canvas canvas = Canvas.GetInstance();
							canvas.UpdateAdMobView();
							/* 広告が現れたり消えたりの操作をしている途中で、下部広告の表示になることがあるので、ここで強制的にサーフェイスをリロードする */
							canvas.GetSurfaceManager().AdjustSurfaceLayout();

							fm_.Push(SubForm.MakeDialog(Language.LT("斗士通行证\n有效了！")));
						}

						// With notice set, the task is not provisioned here; it is passed to a
						// BillingForm instead.
						fm_.Push(new BillingForm(4, task));
					}else {
						Provisioning(task);
					}
				}else if(task.type_ == ApplyTask.TYPE_CANCEL) {
					Cancel(task);
				}
			}
			// Tasks of any other type, and every path except the refused ticket cap, report true.
			return true;
		}

		//========================================
		// プロビジョニング
		//========================================
		public override void Provisioning(ApplyTask task) {
			string type = task.provisionType_.ToString();
			int value = task.provisionValueI_.Get();

			if(type.Equals(TICKET_PRODUCT)) {
				//---------------------------
				// ポイント
				//---------------------------
				if(task.IsGift()) {
					// Gift tickets use the two-argument AddMedal. Purchases also pass the item and
					// an empty array.
					apdat_.AddMedal(value, 2);
				}else {
					apdat_.AddMedal(value, task.item_, 2, new int[]{ });
				}
			}else if(type.Equals(SUBSCRIPTION_PRODUCT) && task.item_ != null && task.item_.GetPurchase() != null) {
				/* 購読機能 */
				apdat_.sysSave_.ints[17] = (SecureInt)1;
				//広告表示
				Canvas canvas = Canvas.GetInstance();
				// The subscription is applied only when the task has an item with a purchase
				// record; a subscription gift without an item does not reach this branch.
				canvas.UpdateAdMobView();
				/* 広告が現れたり消えたりの操作をしている途中で、下部広告の表示になることがあるので、ここで強制的にサーフェイスをリロードする */
				canvas.GetSurfaceManager().AdjustSurfaceLayout();

				fm_.Push(SubForm.MakeDialog(Language.LT("斗士通行证\n有效了！")));
			}

			// The base class handles its own share of every task, whatever its type.
			base.Provisioning(task);
		}

		//========================================
		// キャンセル
		//========================================
		public override void Cancel(ApplyTask task) {

			string type = task.provisionType_.ToString();
			int value = task.provisionValueI_.Get();

			if(type.Equals("ad")) {
				int orientation = app_.GetOrientation();

				if(app_.GetWidth() > app_.GetHeight()) {
					// When the screen is wider than it is tall, the orientation is stepped by one
					// and wrapped into 0 to 3. For example, 3 becomes 0.
					orientation = (orientation+1)%4;
				}

				FormBase form = fm_.GetTopForm();
				form.SetTouchValue(720896, orientation);

				try {
					// A failed save is ignored, so the cancel still reaches the base class.
					apdat_.SaveSystem();
				} catch(Exception) { }

			}else if(type.Equals(TICKET_PRODUCT)) {
				
			}

			base.Cancel(task);
		}

		//========================================
		// ゲームプレイ中か
		//========================================
		public override bool CheckPlayingGame() {

			// The base class's answer takes priority, and this only adds the bottom-form test.
			if(base.CheckPlayingGame()) {
				return true;
			}

			FormBase formTemp = fm_.GetForm(0);
			if(formTemp != null  &&  formTemp.IsAlive()) {

				int formId = formTemp.GetId();
				// A live bottom form with any id other than 0 or 1 counts as play in progress. A
				// missing or dead form does not.
				if(formId != 0  &&  formId != 1) {
					return true;
				}
			}

			return false;
		}
	}
}
