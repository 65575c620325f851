using System;
using System.Collections.Generic;

using kairo.unity.util;
using kairo.unity.system;

using java.io;
using java.lang;
using java.util;

using system.billing.util;

using GooglePlay;

namespace system.billing.ui {

	//========================================
	// アプリ内課金の管理 (Google Play)
	//========================================
	public class BillingManager {
		public static SecureString BASE64_PUBLIC_KEY;

		protected static BillingManager instance_;

		private BillingItem[] items_ = new BillingItem[0];
		private List<ApplyTask> applyTasks_ = new List<ApplyTask>();	// 未処理の購入・プレゼント
		private Vector purchaseLog_ = new Vector();	// 購入記録
		private bool updated_;

		protected BillingManager() {}

		//========================================
		// インスタンス取得
		//========================================
		public static BillingManager GetInstance() {
			return instance_;
		}

		//========================================
		// 初期化 table: { 販売番号, フラグ("1100"), 製品ID, 名前, 価格, 課金タイプ, 説明 }
		//========================================
		public void Init(string[][] table, string ticketProduct, BillingItem[] items) {
			int max = 0;
			for(int i=0; i<table.Length; i++) {
				max = System.Math.Max(max, JInteger.ParseInt(table[i][0]) + 1);
			}
			items_ = new BillingItem[max];
			for(int i=0; i<table.Length; i++) {
				string[] t = table[i];
				int flag = 0;
				for(int j=0; j<t[1].Length; j++) {
					if(t[1][j] == '1') {
						flag |= 1 << j;
					}
				}
				BillingItem item = items != null ? items[i] : new BillingItem();
				item.Init(JInteger.ParseInt(t[0]), flag, t[2], t[3], t[4], JInteger.ParseInt(t[5]), t[6]);
				items_[item.GetId()] = item;
			}
			updated_ = false;
		}

		public void Finish() {
		}

		//========================================
		// 商品の取得
		//========================================
		public BillingItem GetItem(int id) {
			return (id >= 0 && id < items_.Length) ? items_[id] : null;
		}

		public BillingItem[] GetItems() {
			return items_;
		}

		//========================================
		// 販売中の商品
		//========================================
		public BillingItem[] GetSales() {
			List<BillingItem> sales = new List<BillingItem>();
			for(int i=0; i<items_.Length; i++) {
				if(items_[i] != null && !items_[i].Check(BillingItem.FLAG_NOTSALE)) {
					sales.Add(items_[i]);
				}
			}
			return sales.ToArray();
		}

		public Vector GetPurchaseLog() {
			return purchaseLog_;
		}

		//========================================
		// 商品状態の更新 (未消費の購入の復元)
		//========================================
		public void UpdateBillingItems(bool force) {
			if(updated_ && !force) {
				return;
			}
			string[][] owned = GooglePlayBilling.GetPurchases();
			for(int i=0; i<owned.Length; i++) {
				Purchase purchase = new Purchase(owned[i][0], owned[i][1]);
				BillingItem item = FindItem(purchase.GetSku());
				if(item == null || !Verify(purchase)) {
					continue;
				}
				if(item.GetState() != BillingItem.STATE_PURCHASED && (item.GetPurchase() == null || !item.GetPurchase().GetToken().Equals(purchase.GetToken()))) {
					item.SetProvision(true);
					item.recovery_ = true;
				}
				item.SetPurchase(purchase);
			}
			updated_ = true;
		}

		private BillingItem FindItem(string productId) {
			for(int i=0; i<items_.Length; i++) {
				if(items_[i] != null && items_[i].GetProductId().Equals(productId)) {
					return items_[i];
				}
			}
			return null;
		}

		// 署名の確認
		private bool Verify(Purchase purchase) {
			return GooglePlayBilling.VerifyPurchase(SecureString.ToString(BASE64_PUBLIC_KEY), purchase.GetOriginalJson(), purchase.GetSignature());
		}

		//========================================
		// 購入 (戻れば決済完了。未決済は例外)
		//========================================
		public void LaunchPurchaseFlow(BillingItem item) {
			if(item == null || item.GetState() == BillingItem.STATE_PURCHASED) {
				throw new System.Exception("not for sale");
			}
			string payload = item.GetProductId() + ":" + JSystem.CurrentTimeMillis();
			string[] result;
			item.purchaseNow_ = true;
			try {
				result = GooglePlayBilling.LaunchPurchaseFlow(item.GetProductId(), payload);
			}finally {
				item.purchaseNow_ = false;
			}
			if(result == null) {
				//未決済
				throw new System.Exception("purchase not completed");
			}
			Purchase purchase = new Purchase(result[0], result[1]);
			if(!Verify(purchase) || !payload.Equals(purchase.GetDeveloperPayload()) || !item.GetProductId().Equals(purchase.GetSku())) {
				throw new System.Exception("purchase verification failed");
			}
			item.SetPurchase(purchase);
			item.SetProvision(true);
			purchaseLog_.AddElement(new PurchaseRecord(purchase.GetPurchaseTime(), purchase.GetSku(), purchase.GetOrderId()));
			AddApplyTask(new ApplyTask(item, ApplyTask.TYPE_PROVISION, true));
			KairoBase.GetInstance().Save();
		}

		//========================================
		// 購入記録をサーバに登録
		//========================================
		public void ConnectRegistMarketPurchase() {
			for(int i=0; i<purchaseLog_.Size(); i++) {
				PurchaseRecord record = (PurchaseRecord)purchaseLog_.ElementAt(i);
				if(record.registered_) {
					continue;
				}
				KairoBase.Connect("billing/regist_purchase.php" + KairoBase.MakeQuery("sku", record.productId_) + KairoBase.MakeQuery("order", record.orderId_));
				record.registered_ = true;
				KairoBase.GetInstance().Save();
			}
		}

		//========================================
		// トランザクション
		//========================================
		public void AddApplyTask(ApplyTask task) {
			for(int i=0; i<applyTasks_.Count; i++) {
				if(applyTasks_[i].Equals(task)) {
					return;
				}
			}
			applyTasks_.Add(task);
		}

		// 未処理の購入をトランザクションに登録
		public void RegistApplyTask(bool connect) {
			for(int i=0; i<items_.Length; i++) {
				if(items_[i] != null && items_[i].provision_) {
					AddApplyTask(new ApplyTask(items_[i], ApplyTask.TYPE_PROVISION, true));
				}
			}
			if(connect) {
				ConnectRegistMarketPurchase();
			}
		}

		// 今すぐ処理できるトランザクションがあるか
		public bool CheckNextConsume() {
			for(int i=0; i<applyTasks_.Count; i++) {
				ApplyTask task = applyTasks_[i];
				if(!task.lock_ && (!task.IsItem() || task.item_.CheckProvision())) {
					return true;
				}
			}
			for(int i=0; i<items_.Length; i++) {
				if(items_[i] != null && items_[i].CheckProvision()) {
					return true;
				}
			}
			return false;
		}

		public void UpdateApplyTask(bool execute) {
			RegistApplyTask(false);
			if(!execute) {
				return;
			}
			for(int i=applyTasks_.Count-1; i>=0; i--) {
				ApplyTask task = applyTasks_[i];
				if(task.lock_ || (task.IsItem() && !task.item_.CheckProvision())) {
					continue;
				}
				task.lock_ = true;
				if(!ExecuteApplyTask(task)) {
					task.lock_ = false;
				}
			}
		}

		public virtual bool ExecuteApplyTask(ApplyTask task) {
			Provisioning(task);
			return true;
		}

		//========================================
		// プロビジョニング完了
		//========================================
		public virtual void Provisioning(ApplyTask task) {
			applyTasks_.Remove(task);
			BillingItem item = task.item_;
			if(item != null) {
				item.SetProvision(false);
				item.recovery_ = false;
				if(item.Check(BillingItem.FLAG_CONSUME)) {
					if(item.GetPurchase() != null) {
						GooglePlayBilling.ConsumePurchase(item.GetPurchase().GetToken());
					}
					item.SetPurchase(null);
				}else {
					item.ChangeState(BillingItem.STATE_PURCHASED);
				}
			}
			KairoBase.GetInstance().Save();
		}

		public virtual void Cancel(ApplyTask task) {
			applyTasks_.Remove(task);
			if(task.item_ != null) {
				task.item_.SetProvision(false);
				task.item_.SetPurchase(null);
				task.item_.ChangeState(BillingItem.STATE_SALE);
			}
			KairoBase.GetInstance().Save();
		}

		//========================================
		// ゲームプレイ中か
		//========================================
		public virtual bool CheckPlayingGame() {
			return false;
		}

		//========================================
		// システムデータ: 商品状態, トランザクション, 購入記録
		//========================================
		public void Load(byte[] data) {
			ByteArrayInputStream stream = new ByteArrayInputStream(data);
			if(stream.Available() <= 0) {
				return;
			}
			int num = StreamUtil.ReadInt(stream);
			for(int i=0; i<num; i++) {
				if(StreamUtil.ReadBoolean(stream)) {
					BillingItem item = GetItem(i) != null ? items_[i] : new BillingItem();
					item.Deserialize(stream);
				}
			}
			applyTasks_.Clear();
			num = StreamUtil.ReadInt(stream);
			for(int i=0; i<num; i++) {
				ApplyTask task = new ApplyTask();
				task.Deserialize(stream);
				if(task.Enable()) {
					applyTasks_.Add(task);
				}
			}
			purchaseLog_.RemoveAllElements();
			num = StreamUtil.ReadInt(stream);
			for(int i=0; i<num; i++) {
				PurchaseRecord record = new PurchaseRecord();
				record.Deserialize(stream);
				purchaseLog_.AddElement(record);
			}
		}

		public byte[] Write() {
			ByteArrayOutputStream bos = new ByteArrayOutputStream();
			StreamUtil.WriteInt(bos, items_.Length);
			for(int i=0; i<items_.Length; i++) {
				StreamUtil.WriteBoolean(bos, items_[i] != null);
				if(items_[i] != null) {
					items_[i].Serialize(bos);
				}
			}
			StreamUtil.WriteInt(bos, applyTasks_.Count);
			for(int i=0; i<applyTasks_.Count; i++) {
				applyTasks_[i].Serialize(bos);
			}
			StreamUtil.WriteInt(bos, purchaseLog_.Size());
			for(int i=0; i<purchaseLog_.Size(); i++) {
				((PurchaseRecord)purchaseLog_.ElementAt(i)).Serialize(bos);
			}
			return bos.ToByteArray();
		}

		//========================================
		// ゲームデータ: 課金はシステムデータに持つので空
		//========================================
		public void NewGame(bool take) {
		}

		public void LoadGame(byte[] data) {
		}

		public byte[] WriteGame() {
			return new byte[0];
		}
	}
}
