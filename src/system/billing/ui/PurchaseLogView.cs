using kairo.unity.ui;

namespace system.billing.ui {

	//========================================
	// 購入記録の表示
	//========================================
	public class PurchaseLogView {
		private string title_;
		private string text_;

		public PurchaseLogView(string title) {
			title_ = title;
		}

		public void SetLog(int num, string log, bool history) {
			if(num == 0) {
				text_ = BririlinText.LT(history ? "没有购买记录" : "没有购买中的商品");
			}else {
				text_ = num + "\n\n" + log;
			}
		}

		public void Show() {
			Dialog dialog = new Dialog(0, BririlinText.LT(title_));
			dialog.SetText(text_);
			dialog.Show();
		}
	}
}
