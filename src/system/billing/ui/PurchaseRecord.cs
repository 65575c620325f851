using System;

using kairo.unity.util;

using java.io;

namespace system.billing.ui {

	//========================================
	// 購入記録
	//========================================
	public class PurchaseRecord {
		internal long time_;
		internal string productId_;
		internal string orderId_;
		internal bool registered_;	// サーバに登録済

		public PurchaseRecord() {}

		public PurchaseRecord(long time, string productId, string orderId) {
			time_ = time;
			productId_ = productId;
			orderId_ = orderId;
		}

		public void Serialize(OutputStream os) {
			StreamUtil.WriteLong(os, time_);
			StreamUtil.WriteString(os, productId_);
			StreamUtil.WriteString(os, orderId_);
			StreamUtil.WriteBoolean(os, registered_);
		}

		public void Deserialize(InputStream stream) {
			time_ = StreamUtil.ReadLong(stream);
			productId_ = StreamUtil.ReadString(stream);
			orderId_ = StreamUtil.ReadString(stream);
			registered_ = StreamUtil.ReadBoolean(stream);
		}

		public override string ToString() {
			return DateTimeOffset.FromUnixTimeMilliseconds(time_).ToLocalTime().ToString("yyyy/MM/dd HH:mm") + "\n" + productId_ + "\n" + orderId_;
		}
	}
}
