/*
 * Describes one pending billing change: a store item to provision or cancel, or a gift string.
 * Both constructors and Deserialize go through Init, which copies the item's product data when
 * there is an item. Otherwise Init parses the gift: a tab-separated gift gives a talk character id
 * and text, and any other gift not starting with @ is read as a product id with an optional name.
 * Only the item id, gift, type and notice flag are serialized, and the remaining fields are
 * rebuilt by Init on load.
 */
using System;

using kairo.unity.util;

using java.io;
using java.lang;

namespace system.billing.ui {

	public class ApplyTask {
		public const int TYPE_PROVISION		= 0;
		public const int TYPE_CANCEL		= 1;

		public BillingItem item_;
		public SecureString gift_;
		public bool notice_;
		public bool lock_;
		public int type_;

		public SecureString name_;
		public SecureString productId_;

		public SecureString provisionType_;
		public SecureInt provisionValueI_ = new SecureInt();
		public SecureString provisionValueS_;

		public int talkCharaId_;
		public SecureString talkText_;

		public ApplyTask() {}

		//========================================
		// コンストラクタ
		//========================================
		public ApplyTask(BillingItem item, int type, bool notice) {
			Init(item, "", type, notice);
		}

		public ApplyTask(string gift) {
			// A gift task is always a provision with notice set.
			Init(null, gift, TYPE_PROVISION, true);
		}

		//========================================
		// 初期化
		//========================================
		private void Init(BillingItem item, string gift, int type, bool notice) {
			item_ = item;
			// A null gift is stored as empty, so IsGift is false for item tasks.
			gift_ = new SecureString(gift != null ? gift : "");
			type_ = type;
			notice_ = notice;
			lock_ = false;

			name_ = new SecureString("");
			productId_ = new SecureString("");

			provisionType_ = new SecureString("");
			provisionValueS_ = new SecureString("");
			provisionValueI_ = new SecureInt(0);

			if(item_ != null) {
				name_ = new SecureString(item_.GetName());
				productId_ = new SecureString(item_.GetProductId());

				provisionType_ = new SecureString(item_.GetProvisionType());
				provisionValueS_ = new SecureString(item_.GetProvisionValueText());
				provisionValueI_ = new SecureInt(item_.GetProvisionValue());

			}else if(gift_.Length() > 0) {
				if(gift_.IndexOf('\t') != -1) {
					// The part before the tab is parsed as the character id and the part after it
					// is the talk text. For example, a gift of 5, a tab and some text gives
					// talkCharaId_ 5.
					string[] dats = StringUtil.Split(gift_.ToString(), "\t");
					talkCharaId_ = JInteger. ParseInt(dats[0]);
					talkText_ = new SecureString(dats[1]);

				}else if(!gift_.StartsWith("@")) {
					// A comma separates the product id from an optional name. For example,
					// ticket_700,Pack gives product id ticket_700 and name Pack, and the
					// underscore split then gives type ticket and value text 700.
					string[] dats = StringUtil.Split(gift_.ToString(), ",");
					productId_ = new SecureString(dats[0]);

					if(1 < dats.Length) {
						name_ = new SecureString(dats[1]);
					}
					dats = StringUtil.Split(productId_.Get(), "_");

					if(0 < dats.Length) {
						provisionType_ = new SecureString(dats[0]);
					}

					if(1 < dats.Length) {
						provisionValueS_ = new SecureString(dats[1]);
					}

					try {
						// The values on and off map to 1 and 0. Any other text is parsed as a
						// number, and a parse failure leaves the value at 0.
						if(provisionValueS_.Equals("on")) {
							provisionValueI_ = new SecureInt(1);
						}else if(provisionValueS_.Equals("off")) {
							provisionValueI_ = new SecureInt(0);
						}else {
							provisionValueI_ = new SecureInt(JInteger.ParseInt(provisionValueS_.Get()));
						}
					}catch(Exception) { }

					// Without a name, one is borrowed from an item of the same provision type. An
					// exact value-text match wins, then any item where both values exceed 1, then
					// any item of that type; within each group the last match in the array wins.
					if(name_.Length() == 0) {
						BillingManager billing = BillingManager.GetInstance();
						BillingItem[] items = billing.GetItems();
						BillingItem famItem = null;
						BillingItem otherItem = null;
						BillingItem noDataItem = null;

						for(int i=0; i<items.Length; i++) {
							if(items[i] == null) {
								continue;
							}
							if(!items[i].GetProvisionType().Equals(provisionType_.ToString())) {
								continue;
							}

							if(items[i].GetProvisionValueText().Equals(provisionValueS_.ToString())) {
								famItem = items[i];
							}else if(items[i].GetProvisionValue() > 1 && provisionValueI_.Get() > 1) {
								//枚数が違うので、とりあえずこれに
								otherItem = items[i];
							}else {
								//プロビジョニング値すらないのでとりあえずこれに
								noDataItem = items[i];
							}
						}

						if(famItem != null) {
							name_ = new SecureString(famItem.GetName());
						}else if(otherItem != null) {
							name_ = new SecureString(otherItem.GetName());
						}else if(noDataItem != null) {
							name_ = new SecureString(noDataItem.GetName());
						}
					}
				}
			}
		}

		//========================================
		// データ保存に応じた書き込み
		//========================================
		public void Serialize(OutputStream os) {
			// A task with no item is saved as -1, which Deserialize maps back to no item.
			StreamUtil.WriteInt(os, item_ != null ? item_.id_ : -1);
			StreamUtil.WriteString(os, gift_ != null ? gift_.Get() : "");
			StreamUtil.WriteByte(os, (byte)type_);
			StreamUtil.WriteBoolean(os, notice_);
		}

		//========================================
		// データ保存に応じた取り出し
		//========================================
		public void Deserialize(InputStream stream) {
			BillingManager billing = BillingManager.GetInstance();
			BillingItem[] items = billing.GetItems();
			item_ = null;
			int itemId = StreamUtil.ReadInt(stream);
			// The saved id is used as an index into GetItems(), and an out-of-range id leaves the
			// task without an item.
			if(itemId >= 0 && itemId < items.Length) {
				item_ = items[itemId];
			}
			gift_ = new SecureString(StreamUtil.ReadString(stream));
			type_ = StreamUtil.ReadByte(stream);
			notice_ = StreamUtil.ReadBoolean(stream);

			// Init rebuilds the name, product and provisioning fields from the restored item or
			// gift.
			Init(item_, gift_.ToString(), type_, notice_);
		}

		//========================================
		// 有効かの確認
		//========================================
		public bool Enable() {
			return IsItem() || IsGift();
		}

		//========================================
		// アイテムか
		//========================================
		public bool IsItem() {
			return item_ != null;
		}

		//========================================
		// プレゼントか
		//========================================
		public bool IsGift() {
			if(gift_ != null) {
				if(gift_.Length() > 0) {
					return true;
				}
			}
			return false;
		}

		//========================================
		// プレゼントスクリプトか
		//========================================
		public bool IsGiftScript() {
			if(gift_ != null) {
				if(gift_.Length() > 0 && gift_.StartsWith("@")) {
					return true;
				}
			}
			return false;
		}

		//========================================
		// ゲームに影響を与える行為か
		//========================================
		public bool IsGameApply() {
			// Gifts always count as affecting the game, and items count only when flagged
			// FLAG_GAMEONLY.
			return IsGift() || (IsItem() && item_.Check(BillingItem.FLAG_GAMEONLY));
		}

		//========================================
		// 比較
		//========================================
		public bool Equals(ApplyTask obj) {
			// Item tasks match on the same item object and type, and gift tasks match on gift
			// text. Two tasks with neither item nor gift are equal, and an item task never equals
			// a gift task.
			if(IsItem() && obj.IsItem()) {
				return (item_ == obj.item_ && type_ == obj.type_);
			}else if(IsGift() && obj.IsGift()) {
				return gift_.Equals(obj.gift_);
			}else if(!IsGift() && !IsItem() && !obj.IsGift() && !obj.IsItem()) {
				//どちらもアイテムではないし、ギフトでもない
				return true;
			}
			return false;
		}
	}
}
