/*
 * Holds one store product: its sale id, flags, purchase state and the provisioning data taken from
 * its product id. Init splits the product id on underscores. The first part becomes the provision
 * type, the second becomes the value only if it comes before any part starting with base or case,
 * and a fourth part makes the item part of a series. Flags, state and values are kept in SecureInt
 * fields that are replaced whole on each change. Serialize writes state, flags and two booleans;
 * Deserialize restores them but takes only the FLAG_NEW bit from the saved flags.
 */
using System;

using kairo.unity.util;

using java.io;
using java.lang;

namespace system.billing.ui {

	public class BillingItem {

		//---------------------------
		//課金タイプ
		//---------------------------
		public const int TYPE_INAPP			= 0;
		public const int TYPE_SUBSCRIPTION	= 1;

		//---------------------------
		// 課金状態番号
		//---------------------------
		public const int STATE_SALE			= 0; //販売中
		public const int STATE_PURCHASED	= 1; //購入済

		//---------------------------
		//その他フラグ
		//---------------------------
		public const int FLAG_CONSUME		= 1<<0; //消費型
		/// <summary>
		/// The flags use bits 0 to 3. Serialize stores the flags as one byte, so only the low eight
		/// bits survive a save.
		/// </summary>
		public const int FLAG_GAMEONLY		= 1<<1; //ゲームのみに反映
		public const int FLAG_NOTSALE		= 1<<2; //販売しない
		public const int FLAG_NEW			= 1<<3; //新商品

		//---------------------------
		// この課金に対する情報
		//---------------------------
		internal int id_;
		/// <summary>
		/// The product id is kept in a SecureString and passed through GetPlatformProductID during
		/// Init.
		/// </summary>
		internal SecureString productId_;
		internal string name_;
		internal int type_;
		internal string price_;
		internal string explain_;
		/// <summary>
		/// This is set through SetProvision and returned by CheckProvision, except for game-only
		/// items outside play.
		/// </summary>
		internal bool provision_;
		internal system.billing.util.Purchase purchase_;
		internal bool purchaseNow_;

		internal SecureString provisionType_;
		internal SecureString provisionValueS_;
		/// <summary>
		/// This is true when the first base-or-case part of the product id starts with base.
		/// </summary>
		internal bool testProduct_;
		internal bool consuming_;
		internal bool recovery_;

		internal SecureString seriesName_;

		internal SecureInt flag_ = new SecureInt();
		internal SecureInt state_ = new SecureInt();
		internal SecureInt provisionValueI_ = new SecureInt();
		/// <summary>
		/// The series number defaults to -1 and stays there unless the product id has more than
		/// three parts.
		/// </summary>
		internal SecureInt seriesNumber_ = new SecureInt();

		public BillingItem() {}

		//========================================
		// 初期化
		//========================================
		public virtual void Init(int id, int flag, string productId, string name, string price, int type, string explain) {
			id_ = id;
			flag_ = new SecureInt(flag);
			productId_ = SecureString.ValueOf(productId);
			name_ = name;
			type_ = type;
			// A null price or explanation is stored as an empty string.
			price_ = price == null ? "" : price;
			explain_ = explain == null ? "" : explain;
			state_ = new SecureInt(STATE_SALE);
			provision_ = false;
			consuming_ = false;

			seriesName_ = null;
			seriesNumber_ = new SecureInt(-1);

			productId_ = (SecureString)GetPlatformProductID((string)productId_);
			//---------------------------
			//プロビジョニング対象から除外するプラットフォーム接尾辞
			//---------------------------
			if(productId != null) {
				// For example, ticket_200_case0 splits into ticket, 200 and case0. Case0 sits at
				// index 2, which gives a value length of 2 and testProduct_ false, so the type is
				// ticket and the value is 200.
				string[] dats = StringUtil.Split(productId, "_");
				int provisionValueLength = dats.Length;
				for(int i=0; i<dats.Length; i++) {
					// Only the first part starting with base or case counts, and it ends the range
					// searched for the value.
					if(dats[i].StartsWith("base") || dats[i].StartsWith("case")) {
						testProduct_ = dats[i].StartsWith("base");
						provisionValueLength = i;
						break;
					}
				}

				if(0 < dats.Length) {
					provisionType_ = SecureString.ValueOf(dats[0]);
				}

				// The value is taken only when at least two parts come before the suffix. A
				// product id like ticket_case0 therefore leaves provisionValueS_ unset.
				if(2 <= provisionValueLength) {
					provisionValueS_ = SecureString.ValueOf(dats[1]);
				}

				if(provisionValueS_ != null) {
					provisionValueI_ = new SecureInt(0);
					// The value on gives 1 and off gives 0, and other text is parsed as a number.
					// A failed parse keeps 0.
					if(provisionValueS_.Equals("on")) {
						provisionValueI_ = new SecureInt(1);
					}else if(provisionValueS_.Equals("off")) {
						provisionValueI_ = new SecureInt(0);
					}else {
						try {
							provisionValueI_ = new SecureInt(JInteger.ParseInt(provisionValueS_.ToString()));
						}catch(Exception) { }
					}
				}

				//---------------------------
				// シリーズ作品
				//---------------------------
				if(3 < dats.Length) {
					//ケースは省く
					seriesName_ = SecureString.ValueOf(dats[0]+"_"+dats[1]+"_"+dats[2]);
					// A product id with more than three parts, such as a_b_c_2, gives series name
					// a_b_c and number 2. The table's three-part ids never reach this.
					seriesNumber_ = new SecureInt(JInteger.ParseInt(dats[3]));
				}
			}
		}

		//========================================
		// 販売番号の取得
		//========================================
		public int GetId() {
			return id_;
		}

		//========================================
		// 製品IDの取得
		//========================================
		public string GetProductId() {
			return productId_.ToString();
		}

		//========================================
		// アイテム名の取得
		//========================================
		public string GetName() {
			return name_;
		}

		//========================================
		// 課金タイプの取得
		//========================================
		public int GetItemType() {
			return type_;
		}

		//========================================
		// 販売価格の文章の取得
		//========================================
		public string GetPrice() {
			return price_;
		}

		//========================================
		// 説明文の取得
		//========================================
		public string GetExplain() {
			return explain_;
		}

		//========================================
		// 購入状態の取得
		//========================================
		public int GetState() {
			return state_.Get();
		}

		//========================================
		// 購入状態の変更
		//========================================
		internal void ChangeState(int state) {
			state_ = new SecureInt(state);
		}

		//========================================
		// 購入のプロビジョニングの種類を取得
		//========================================
		public string GetProvisionType() {
			return provisionType_.ToString();
		}

		//========================================
		// 購入のプロビジョニングの値を取得
		//========================================
		public int GetProvisionValue() {
			return provisionValueI_.Get();
		}

		//========================================
		// 購入のプロビジョニングの値の文字列を取得
		//========================================
		public string GetProvisionValueText() {
			return provisionValueS_.ToString();
		}

		//========================================
		// シリーズ名の取得
		//========================================
		public string GetSeriesName() {
			return seriesName_.ToString();
		}

		//========================================
		// シリーズ番号の取得
		//========================================
		public int GetSeriesNumber() {
			return seriesNumber_.Get();
		}

		//========================================
		// テストアイテムか
		//========================================
		public bool CheckTestProduct() {
			return testProduct_;
		}
		//========================================
		// プロビジョニングできるか
		//========================================
		public bool CheckProvision() {
			BillingManager billing = BillingManager.GetInstance();
			// A game-only item reports false while BillingManager says no game is being played,
			// even when provision_ is set.
			if(Check(FLAG_GAMEONLY) && !billing.CheckPlayingGame()) {
				//すぐに取れない課金状態
				return false;
			}
			return provision_;
		}

		//========================================
		// プロビジョニング状態の設定
		//========================================
		public void SetProvision(bool provision) {
			provision_ = provision;
		}

		//========================================
		// 購入状態を取得
		//========================================
		public system.billing.util.Purchase GetPurchase() {
			return purchase_;
		}

		//========================================
		// 購入の状態を変更
		//========================================
		public void SetPurchase(system.billing.util.Purchase purchase) {
			purchase_ = purchase;
		}

		//========================================
		// ビット値を照合
		//========================================
		public bool Check(int bit) {
			// This is true when any bit of the mask is set. For example, flags 0b0011 checked with
			// FLAG_GAMEONLY gives true.
			return (flag_.Get() & bit) != 0;
		}

		//========================================
		// ビットを立てる
		//========================================
		public void On(int bit) {
			// A new SecureInt replaces the old one. For example, flags 0b0001 with On(FLAG_NEW)
			// becomes 0b1001.
			flag_ = new SecureInt(flag_.Get() | bit);
		}

		//========================================
		// ビットを下す
		//========================================
		public void Off(int bit) {
			flag_ = new SecureInt(flag_.Get() & ~bit);
		}

		//========================================
		// データ保存に応じた書き込み
		//========================================
		public virtual void Serialize(OutputStream os) {
			// State and flags are each cast to a single byte, so values above 255 lose their high
			// bits.
			StreamUtil.WriteByte(os, (byte)state_.Get());
			StreamUtil.WriteByte(os, (byte)flag_.Get());
			StreamUtil.WriteBoolean(os, provision_);
			StreamUtil.WriteBoolean(os, consuming_);
		}

		//========================================
		// データ保存に応じた取り出し
		//========================================
		public virtual void Deserialize(InputStream stream) {
			state_ = new SecureInt(StreamUtil.ReadByte(stream));
			int flag = StreamUtil.ReadByte(stream);
			provision_ = StreamUtil.ReadBoolean(stream);
			consuming_ = StreamUtil.ReadBoolean(stream);

			// Every flag other than FLAG_NEW keeps its current value, passed through BitUtil.Off
			// for FLAG_NEW. The FLAG_NEW bit from the save is then ORed in.
			flag_ = new SecureInt(BitUtil.Off(flag_.Get(), FLAG_NEW) | (flag & FLAG_NEW));
		}

		//========================================
		// プラットフォームの課金する場合に、課金アイテムIDのつなぎ直しを行う
		//========================================
		public static string GetPlatformProductID(string productID)
		{
			// The id is returned unchanged, and Init stores it as the item's product id.
			return productID;
		}
	}
}
