using System;
using System.Text.Json;

namespace system.billing.util {

	//========================================
	// Google Play の購入情報
	//========================================
	public class Purchase {
		private string json_;
		private string signature_;
		private string orderId_;
		private string sku_;
		private string token_;
		private string payload_;
		private long purchaseTime_;

		public Purchase(string json, string signature) {
			json_ = json;
			signature_ = signature;
			using(JsonDocument doc = JsonDocument.Parse(json)) {
				JsonElement o = doc.RootElement;
				orderId_ = o.GetProperty("orderId").GetString();
				sku_ = o.GetProperty("productId").GetString();
				token_ = o.GetProperty("purchaseToken").GetString();
				payload_ = o.GetProperty("developerPayload").GetString();
				purchaseTime_ = o.GetProperty("purchaseTime").GetInt64();
			}
		}

		public string GetOrderId() { return orderId_; }
		public string GetSku() { return sku_; }
		public string GetToken() { return token_; }
		public string GetDeveloperPayload() { return payload_; }
		public long GetPurchaseTime() { return purchaseTime_; }
		public string GetOriginalJson() { return json_; }
		public string GetSignature() { return signature_; }
	}
}
