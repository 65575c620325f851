// Stand-in for Google Play In-app Billing (the Play Store's purchase service): no store is reached and every purchase ends unpaid; only a test's own TestCompleteNextPurchase lets the next one complete.
using System.Collections.Generic;

namespace GooglePlay {

	public static class GooglePlayBilling {
		// Set by a test only: the next LaunchPurchaseFlow completes (once)
		public static bool TestCompleteNextPurchase;

		private static readonly Dictionary<string, string[]> owned_ = new Dictionary<string, string[]>();
		private static readonly HashSet<string> issued_ = new HashSet<string>();
		private static int orderNo_;

		// Returns {json, signature} of a completed purchase, or null (unpaid / cancelled)
		public static string[] LaunchPurchaseFlow(string sku, string payload) {
			lock(owned_) {
				System.Console.WriteLine("[billing] purchase " + sku + ": " + (TestCompleteNextPurchase ? "completed (test)" : "unpaid"));
				if(!TestCompleteNextPurchase) {
					return null;
				}
				TestCompleteNextPurchase = false;
				orderNo_++;
				string token = "token." + orderNo_;
				string json = System.Text.Json.JsonSerializer.Serialize(new Dictionary<string, object> {
					{ "orderId", "GPA.TEST-" + orderNo_ }, { "productId", sku },
					{ "purchaseTime", System.DateTimeOffset.UtcNow.ToUnixTimeMilliseconds() },
					{ "developerPayload", payload }, { "purchaseToken", token } });
				string[] purchase = { json, "sig." + orderNo_ };
				owned_[token] = purchase;
				issued_.Add(purchase[0] + "\n" + purchase[1]);
				return purchase;
			}
		}

		// Owned purchases not yet consumed, each {json, signature}
		public static string[][] GetPurchases() {
			lock(owned_) {
				return new List<string[]>(owned_.Values).ToArray();
			}
		}

		public static void ConsumePurchase(string token) {
			lock(owned_) {
				owned_.Remove(token);
			}
		}

		// Signature check: only what this store issued verifies
		public static bool VerifyPurchase(string base64PublicKey, string json, string signature) {
			lock(owned_) {
				return base64PublicKey != null && issued_.Contains(json + "\n" + signature);
			}
		}
	}
}
