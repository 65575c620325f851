using kairo.unity.util;

using java.io;
using java.lang;

namespace system.coin.ui {

	//========================================
	// 購入した券の組 (有効期限つき)
	//========================================
	public class CoinSet {
		public const long VALID_MILLIS = 180L * 24 * 60 * 60 * 1000;	// 有効期限:6か月
		private const long DAY_MILLIS = 24L * 60 * 60 * 1000;

		public int ItemId;
		public int Num;	// 残り枚数
		public long PurchaseTime;

		public CoinSet() {}

		public CoinSet(int itemId, int num, long purchaseTime) {
			ItemId = itemId;
			Num = num;
			PurchaseTime = purchaseTime;
		}

		// 残りの日数 (0 = 期限切れ)
		public int RemainDays {
			get {
				long remain = PurchaseTime + VALID_MILLIS - JSystem.CurrentTimeMillis();
				return remain <= 0 ? 0 : (int)((remain + DAY_MILLIS - 1) / DAY_MILLIS);
			}
		}

		public void Serialize(OutputStream os) {
			StreamUtil.WriteInt(os, ItemId);
			StreamUtil.WriteInt(os, Num);
			StreamUtil.WriteLong(os, PurchaseTime);
		}

		public void Deserialize(InputStream stream) {
			ItemId = StreamUtil.ReadInt(stream);
			Num = StreamUtil.ReadInt(stream);
			PurchaseTime = StreamUtil.ReadLong(stream);
		}
	}
}
