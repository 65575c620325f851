/*
 * Runs one in-game billing form whose behaviour depends on type_: a purchase-terms browser hop, a
 * connection-error notice, the shop grid, a purchase step, a paid-course detail panel, and two
 * animated "item received" banners. Network work (fetch the sale list, launch a purchase, redeem a
 * shop code) runs on a JThread through Run. The worker only writes threadState_, and _update polls
 * that field each frame and acts on the result. Draw hands off to _draw, which picks a layout by
 * type_. The shop opens child BillingForms and tracks them in bform_ so it can react when they
 * close. The lower half holds shared drawing helpers and touch-driven list scrolling.
 */
using System;
using java.lang;
using java.util;
using kairo.unity.io;
using kairo.unity.ui;
using kairo.unity.form;
using kairo.unity.surface;
using kairo.unity.util;
using kairo.common.cfg;
using main;
using surface;
using form;
using system.panel;
using data;
using system.billing;
using system.billing.ui;

namespace system.form {
	/// <summary>
	/// Also runs as the JRunnable for its own worker thread, so Run shares every field with the
	/// UI-side Update and Draw calls.
	/// </summary>
	public class BillingForm : MyFormBase, JRunnable {
		// メニューのID
		public const int FORMID_BILLING = 900;

		// メニューの種類
		public const int TYPE_MARKET_NOTES = 0;
		public const int TYPE_HTTP_CONNECT_ERR = 1;
		public const int TYPE_SHOP = 2;
		public const int TYPE_BILLING_ITEM = 3;
		public const int TYPE_RECEIVED_MARKET = 4;
		public const int TYPE_SHOP_CHOICE = 5;
		public const int TYPE_GETSUGAKU_COURSE = 6;
		public const int TYPE_RECEIVED_MARKET2 = 7;

		/// <summary>
		/// One row per TYPE_ constant, indexed by type_, so type_ must stay in 0..7. Init and
		/// SetSoftlabel read column 0 as the left and column 1 as the right index into
		/// AppData.softLabels_.
		/// </summary>
		private static readonly int[][] configData_ = new int[][]{
			new int[]{0, 3, 0},
			new int[]{0, 3, 0},
			new int[]{33, 3, 0},
			new int[]{0, 3, 0},
			new int[]{0, 3, 0},
			new int[]{0, 3, 0},
			new int[]{0, 3, 0},
			new int[]{0, 3, 0}
		};
		/// <summary>
		/// Frame counts for the received-item banners; only the second one is read in the code
		/// shown, as the frame where the text is treated as fully shown.
		/// </summary>
		private static int MAKET_ITEM_GET_END_FRAME = 25;
		private static int MAKET_ITEM_GET_END_FRAME2 = 40;
		
		/// <summary>
		/// Rewritten from the live game view in every Init, so these starting values only matter
		/// before the first form initialises; all BillingForm instances share them.
		/// </summary>
		public static int VIEW_X = 0;
		public static int VIEW_Y = 0;
		public static int VIEW_W = 240;
		public static int VIEW_H = (240 - VIEW_Y);
		/// <summary>
		/// Shared result buffer for DrawAdOffButtoan: every call overwrites and returns this same
		/// array, so a caller must copy the rectangle before the next call if it needs to keep it.
		/// </summary>
		private static int[] drawAdOffButtoan_result = new int[4];

		/// <summary>
		/// Selects both the layout in _draw and the input handling in _update; fixed once the form
		/// is built.
		/// </summary>
		public int type_;
		/// <summary>
		/// Starts true in every constructor and is cleared on the first _update, so _draw paints
		/// nothing until the form has run one update.
		/// </summary>
		public bool untilActiveHide_;
		private int select_;
		private int select2_;
		private int x_;
		private int y_;
		private int loopCounter_;
		private int frame_;
		private int page_;
		
		/// <summary>
		/// Shop entry sequence: 0 pushes the greeting talk forms, 1 starts the sale-list fetch, and
		/// 2 or more is normal browsing.
		/// </summary>
		public int mode_;
		private TextLayout textLay_;
		// 各処理向け引数
		public int value1_;
		public int value2_;
		public int value3_;
		/// <summary>
		/// Child form last pushed by the shop or course screen; the shop checks it on a later
		/// update to decide whether to refresh the list or go on to a purchase.
		/// </summary>
		private BillingForm bform_;
		public ApplyTask task_;
		public BillingItem item_;
		public BillingItem[] sales_;
		public string[] marketNotes_;
		
		/// <summary>
		/// When true, the form uses the item or list it was given and does not start a
		/// THTYPE_GETLIST fetch.
		/// </summary>
		private bool skipUpdateSales_;
		private string password_;
		// admobスキップ
		public static bool admobSkipPurchase_;
		
		public int dialogId_ = -1;

		
		// 通信スレッド用
		private int threadType_ = 0;
		/// <summary>
		/// Written by the worker thread in Run and read by _update and _draw on the UI side;
		/// anything other than THSTATE_NONE means a request is running or its result has not been
		/// handled yet.
		/// </summary>
		private int threadState_ = 0;
		/// <summary>
		/// Set at the start of Run and used by _update to keep the list-fetch wait on screen for at
		/// least 350 ms.
		/// </summary>
		private long threadBeginTime_ = 0;
		/// <summary>
		/// Counts updates while a request runs; _draw shows the connect spinner only once this
		/// passes 1.
		/// </summary>
		private int threadFrame_ = 0;
		private string error_;
		private JThread th_ = null;
		private string[] gift_;

		/// <summary>
		/// Billing sprite resource shared by all instances, loaded once by LoadResource.
		/// </summary>
		internal static ResourceManager resBilling_ = null;	// リソース

		/// <summary>
		/// Set by other code to 1 to make the shop open the paid-course panel for the last item in
		/// sales_ on its next update.
		/// </summary>
		public int kounyuuMode_ = 0;
		/// <summary>
		/// Time a type 0 touch on the history control began, or 0 when there is no press being
		/// timed; used to trigger the shop-code panel after a hold of more than 5000 ms.
		/// </summary>
		private long touchBegin_ = 0; 
		
		//スクロール　
		private bool showPanel_;

		internal bool touchDragCamera_ = false;
		internal bool touchBuildDrag_;
		internal int scrollMaximum_;
		internal int scrollValue_;
		internal int scrollH_;
		internal int listBoxWidth_;
		internal int listBoxHeight_;
		internal int space_;
		
		internal int slideOffsetX_;
		internal int slideSpeedX_;
		internal bool isSliding_ = false;
		internal int slideDirection_;
		internal bool autoSliding_ = false;
		
		internal float dragY_ = 0;
		/// <summary>
		/// Decays to 70% each frame while nothing is touched; the scroll methods write it but read
		/// it only for that decay.
		/// </summary>
		internal int overTouchScroll_ = 0;
		/// <summary>
		/// Set to -10 while the list is moving and counted up by 1 per idle frame to a cap of 10.
		/// </summary>
		internal int scrollBarFrame_;
		/// <summary>
		/// Fling velocity in pixels per frame; ScrollList divides it by 1.2 each frame and zeroes
		/// it once its size drops under 0.5.
		/// </summary>
		internal float touchScrollSpeed_ = 0;
		/// <summary>
		/// Holds the fractional part of the fling so sub-pixel movement builds up across frames
		/// instead of being lost.
		/// </summary>
		internal float touchScrollDecimal_ = 0;
		internal kairo.unity.m3d4.util3d.Vector3D touchCameraSpeed_ = new kairo.unity.m3d4.util3d.Vector3D();
		internal float touchDragDistance_ = 0;
		
		internal kairo.unity.m3d4.util3d.Vector3D touchCameraDecimal_ = new kairo.unity.m3d4.util3d.Vector3D();
		/// <summary>
		/// Newest-first history of at most 5 per-move drag offsets, each an {x, y} int pair; a
		/// release reads the newest one to work out the fling speed.
		/// </summary>
		internal FastVector touchCameraPoint_ = new FastVector();
		/// <summary>
		/// True from the start of a drag until it has moved more than 3 px; while false, the
		/// AddScrollListTouch methods register no element taps, so a drag does not count as a tap.
		/// </summary>
		internal bool listTouchComponentEnable_ = false;
		/// <summary>
		/// Pixel offset of the list, clamped to the range from minus the overflow up to 0, so it is
		/// never positive.
		/// </summary>
		public int touchScroll_ = 0;
		public int numElements_ = 0;
		internal int numMaxElements_ = 0;
		internal int numMaxViewW_ = 0;
		internal int numMaxViewH_ = 0;
		internal int numMaxPages_ = 0;
		/// <summary>
		/// When not -1 and smaller than the full list height, ScrollList uses it in place of the
		/// computed visible height.
		/// </summary>
		internal int listViewH_ = -1;
		internal int listViewW_ = -1;

		/// <summary>
		/// Y offset of the first shop row below the view origin.
		/// </summary>
		private const int LIST_TOP = 34;

		// 商品
		private const int LIST_W = 111;
		private const int LIST_H = 50;

		private const int LIST_OFF_X = 9;

		/// <summary>
		/// Pitch of the shop grid: each column starts 120 px after the previous one and each row 54
		/// px below it.
		/// </summary>
		private const int LIST_SPAN_H = 120;
		private const int LIST_SPAN_V = 54;
		
		// リストの数
		private const int SHOW_SALE_H = 6;

		/// <summary>
		/// Which job Run does for the current request.
		/// </summary>
		private const int THTYPE_GETLIST = 0;
		private const int THTYPE_PURCHASE = 1;
		private const int THTYPE_GIFT = 2;
		
		/// <summary>
		/// Life cycle of a request: ThreadStart sets RUN, Run sets SUCCESS or FAILURE, and _update
		/// returns it to NONE once it has handled the result.
		/// </summary>
		private const int THSTATE_NONE = 0;
		private const int THSTATE_RUN = 1;
		private const int THSTATE_SUCCESS = 2;
		private const int THSTATE_FAILURE = 3;

		/// <summary>
		/// Indexes into resBilling_.seb. Elsewhere in this class OWNER_L and OWNER_R are also used
		/// as the plain numbers 0 and 1, for example as loop bounds and as the value3_ marker.
		/// </summary>
		internal const int RESBILLING_SEB_OWNER_L = 0;
		internal const int RESBILLING_SEB_OWNER_R = 1;
		internal const int RESBILLING_SEB_TICKET = 2;
		internal const int RESBILLING_SEB_TALK_ASSIST00R = 3;
		internal const int RESBILLING_SEB_TALK_ASSIST01R = 4;
		internal const int RESBILLING_SEB_FOUNDATION = 5;
		internal const int RESBILLING_SEB_JUMP_ASSIST00 = 6;
		internal const int RESBILLING_SEB_JUMP_ASSIST01 = 7;
		internal const int RESBILLING_SEB_GET = 8;
		internal const int RESBILLING_SEB_EFFECT00 = 9;
		internal const int RESBILLING_SEB_AD_OFF = 10;

		/// <summary>
		/// Slot positions in the {x, y, w, h} rectangle arrays returned by the drawing helpers.
		/// </summary>
		private const int IND_X = 0;
		private const int IND_Y = 1;
		private const int IND_W = 2;
		private const int IND_H = 3;
		
		/// <summary>
		/// A form built without a type keeps type_ at 0, so it behaves as the purchase-terms
		/// screen.
		/// </summary>
		public BillingForm() : base(FORMID_BILLING) {
			untilActiveHide_ = true;
		}
		
		public BillingForm(int type) : base(FORMID_BILLING) {
			type_ = type;
			select_ = 0;
			untilActiveHide_ = true;
		}
		
		public BillingForm(int type, ApplyTask provide) : this(type) {
			task_ = provide;
		}

		public override string ToString() {
			return "BillingForm:" + type_;
		}

		/// <summary>
		/// Loads billing.dat into resBilling_ only once; if reading or parsing throws, the field
		/// stays null, so the next call tries again.
		/// </summary>
		internal static void LoadResource() {
			if (resBilling_ != null) {
				return;
			}

			try {
				resBilling_ = new ResourceManager(null, null, null, null, null, null, null).SetRecordNameBits(0);
				resBilling_.Load(Storage.Read(3, false, "billing.dat"), 3);
			} catch (Exception ) {
				resBilling_ = null;
			}
		}

		/// <summary>
		/// Sets up the form for its type_. The purchase-terms type opens the browser and pops
		/// itself at once. The purchase-step and paid-course types may start a network request
		/// here, so the first frames already show the waiting state.
		/// </summary>
		public override bool Init() {
			base.Init();
			LoadResource();
			frame_ = 0;
			threadState_ = THSTATE_NONE;
			
			// Row type_ of configData_ gives the soft-label indexes, so a type_ outside 0..7 would
			// throw here.
			int index1 = configData_[type_][0];
			int index2 = configData_[type_][1];
			SetSoftLabel(AppData.softLabels_[index1], AppData.softLabels_[index2], null, null);
			
			// VIEW_X works out to 0 because VIEW_W has just been set to the full game width; the
			// usable area begins below the top bar, for example a 320 px game with a 30 px bar
			// gives VIEW_H = 290.
			VIEW_W = view_.GetGameWidth();
			VIEW_X = (view_.GetGameWidth() - VIEW_W) / 2;
			VIEW_Y = apdat_.GetTopBarHeight();
			VIEW_H = view_.GetGameHeight() - VIEW_Y;
			
			// This type never stays open: it opens the localised policy page and returns the
			// result of popping itself, pushing a failure dialog first if no browser could be
			// opened.
			if(type_ == TYPE_MARKET_NOTES) {
				// V購入規約画面
				string url;
				if(Language.Japanese()) {
					url = "http://support.example/android/policy/app_gm"+Config.PID+"_kiyaku.html";
				} else {
					url = "http://support.example/android/policy/en/app_gm"+Config.PID+"_kiyaku.html";
				}
				
				if(!Canvas.OpenBrowser(url)) {
					Push(SubForm.MakeDialog(BririlinText.LT("通信失败")));
				}
				
				return Pop();
			} else if(type_ == TYPE_HTTP_CONNECT_ERR) {
				// V通信失敗画面
				string message;
				if(Config.APPLI_TYPE == 0) {
					message = "请同意通信后，确认信号并重新启动。";
				} else {
					message = BririlinText.LT("请允许通信，确认信号后重新启动。\n通信关闭的时候部分功能将无法使用。");
				}

				// The message layout is built here once; _draw for this type reads its text back
				// through GetText.
				textLay_ = new kairo.unity.ui.TextLayout();
				textLay_.SetSize(166, 124);
				textLay_.SetLineSpace(6);
				textLay_.SetColor(Graphics.GetColorOfRGB(30, 30, 30));
				textLay_.SetText(message);
				textLay_.Flush();
			} else if (type_ == TYPE_SHOP) {
			} else if (type_ == TYPE_BILLING_ITEM) {
				// If MyBilling reports a purchase already in progress, the form goes straight into
				// a THTYPE_PURCHASE request and skips the list fetch.
				BririlinService service = BririlinService.GetInstance();
				MyBilling purchaseMonitor = MyBilling.GetInstance();
				
				if (purchaseMonitor.CheckPlayingGame()) {
					ThreadStart(THTYPE_PURCHASE);
					SetSoftlabel();
					return true;
				}
				
				if (!skipUpdateSales_) {
					ThreadStart(THTYPE_GETLIST);
				}
				
				// The purchase-step screen starts with its second choice selected; _update toggles
				// select_ between 0 and 1.
				select_ = 1;
			} else if (type_ == TYPE_RECEIVED_MARKET) { 
			} else if (type_ == TYPE_GETSUGAKU_COURSE) {
				// スタンプ有料コース用
				if(item_ == null) {
					// A course panel opened without an item fetches the sale list; on success
					// _update picks the last product whose id contains "item", and pops the form
					// if there is none.
					ThreadStart(THTYPE_GETLIST);
				}
			} else if (type_ == TYPE_RECEIVED_MARKET2) { 
			}

			SetSoftlabel();
			return true;
		}

		/// <summary>
		/// The view origin is moved to the form area for the per-type drawing. Any exception from
		/// _draw is discarded, and finally puts the origin back to 0,0 so the top bar and soft menu
		/// are always drawn in screen coordinates.
		/// </summary>
		public override void Draw(Graphics g) {
			base.Draw(g);
			g.SetOrigin(VIEW_X, VIEW_Y);

			try {
				_draw(g);
			} catch(Exception) {
			} finally {
				g.SetOrigin(0, 0);
			}

			apdat_.DrawTopInfo(g);
			if(apdat_.IsTopForm(this)) {
				apdat_.DrawSoftMenu(g, canvas_.GetSoftLabelL(), canvas_.GetSoftLabelR());
			}
		}

		/// <summary>
		/// Draws the body for type_. When this form is not on top, it still draws only if the top
		/// form is a SubForm that is a menu or shares this type_, and every form between it and
		/// this one is a menu SubForm; otherwise a non-menu form is covering it.
		/// </summary>
		private void _draw(Graphics g) {
			
			if(untilActiveHide_) {
				return;
			}
			
			if (!apdat_.IsTopForm(this)) {
				FormBase tform = formMan_.GetTopForm();
				if (tform.GetId() != FormId.SUBFORM) {
					return;
				}
				SubForm subf = (SubForm)tform;
				if (!subf.IsMenu() && subf.type_ != type_) {
					return;
				}
				// 自分の１つ前までチェックする
				for (int j = formMan_.GetFormsNum() - 2; 0 <= j; --j) {
					// Walks from the form just under the top down towards this form; any non-menu
					// form on the way hides this one.
					tform = formMan_.GetForm(j);
					if (tform == this) {
						break;
					}
					if (tform.GetId() != FormId.SUBFORM || !((SubForm)tform).IsMenu()) {
						return;
					}
				}
			}
			
			if (!Active()) {
				return;
			}

			// While a request is pending, only the background and, after the first frame, the
			// connect spinner are drawn in place of the normal layout.
			if (threadState_ != THSTATE_NONE) {
				apdat_.resInterface_.seb[46].DrawFrame(g, 0, -1, apdat_.resInterface_.img, 2, -1);

				if (threadFrame_ == 1) {
					// ダイアログ表示用
				} else if (threadFrame_ > 1) {
					g.SetOrigin(0, 0);
					ConnectForm.DrawConnect(g);
				}
				// For the first two waiting frames the draw call yields and then sleeps 50 ms on
				// the drawing thread, which gives the worker time to start.
				if (threadFrame_ <= 1) {
					try {
						JThread.Yield();	// YIELD_SLEEP
						JThread.Sleep(50);
					} catch(Exception ) {
					}
				}
			} else if(type_ == TYPE_MARKET_NOTES) {
				int flag = WNDFLAG_LEFT_ARW|WNDFLAG_RIGHT_ARW;
				// The title shows the page as "n/total", for example page_ 0 of 3 notes reads 1/3;
				// marketNotes_ must be set and non-empty before drawing.
				DrawWindow(g, 180, 180, BririlinText.LT("购买须知")+" "+(page_+1)+"/"+marketNotes_.Length, 7, 25, 9, flag);
				apdat_.DrawBox(g, 37, 55, 168+35, 144+58);
				textLay_.Draw(g, 48, 70);

			} else if(type_ == TYPE_HTTP_CONNECT_ERR) {
				// V通信失敗画面
				int flag = WNDFLAG_BOX;
				int[] res = DrawDialog(g, null, flag);
				TextLayout.Draw(g, textLay_.GetText(), res[WNDRET_BOX_LEFT]+3, res[WNDRET_BOX_TOP]+3, res[WNDRET_BOX_WIDTH]-6, res[WNDRET_BOX_HEIGHT]-6, AppData.COLOR_BLACK, 4, 34);
				int buttonY = res[WNDRET_BOX_BOTTOM] + 6;
				int buttonX = VIEW_W / 2;
				int[] btn = AddCommandButtonSmallCenter(g, buttonX, buttonY, "了解", 131072, true, 0);
			} else if(type_ == TYPE_SHOP) {
				// If any on-sale item still has an empty price string, prices are not ready yet,
				// so every on-sale cell shows "…" until all of them have prices.
				var isGray = false;
				if(sales_ != null) {
					for(int i = 0; i < sales_.Length; i++) {
						if(sales_[i].GetState() == 0 && sales_[i].GetPrice().Length == 0) {
							isGray = true;
						}
					}
				}
							
				apdat_.resInterface_.seb[46].DrawFrame(g, 0, -1, apdat_.resInterface_.img, 5, -1);
				DrawFullScreenTitle(g, LT("商店"));
				int listTop = LIST_TOP;
				int listLeft = 4;
				
				// Cells fill two columns (numMaxViewW_ from UpdateSaleList); index i lies in row i
				// / 2 and column i % 2.
				for(int i = 0; i < numElements_; i++) {
					
					// Rows more than one above scrollValue_, or more than numMaxViewH_ below it,
					// are skipped, so only rows near the visible window are drawn and given touch
					// areas.
					if(i / numMaxViewW_ < scrollValue_ - 1 || i / numMaxViewW_ > scrollValue_ + numMaxViewH_) {
						continue;
					}
					
					if(sales_ == null || i >= sales_.Length) {
						break;
					}
					
					BillingItem item = sales_[i];
					
					string provisionType = item.GetProvisionType();
					
					// Example: i = 3 lies in column 1 and row 1, so x = 4 + 120 = 124 and y = 34 +
					// 54 + touchScroll_.
					int x = listLeft + (i % numMaxViewW_) * LIST_SPAN_H;
					
					int y = listTop + (i / numMaxViewW_) * LIST_SPAN_V + touchScroll_;
					
					// The last item is centred horizontally whatever its column: for a 240 px
					// view, x = (240 - 111) / 2 = 64.
					if(i == numElements_ - 1) {
						x = (VIEW_W - LIST_W) / 2;
					}
					
					apdat_.resInterface_.seb[68].DrawFrame(g, x, y, apdat_.resInterface_.img, 0, -1);
					int[] box = new int[] { x, y, LIST_W, LIST_H };
					
					// For ticket items the name is split on "|" and names[1] is drawn after the
					// drawn quantity, so such names must contain at least one "|".
					if (provisionType.Equals("ticket")) {
						apdat_.resCom_.seb[165].DrawFrame(g, box[0] + 20, box[1] + 1 + 6, apdat_.resCom_.img, 0, -1);
						
						String[] names = StringUtil.Split(item.GetName(), "|");
						
						int width = apdat_.DrawNumImage(g, 6, item.GetProvisionValue(), box[0]+77, box[1]+10, 0, 4);
						g.SetColor(79,79,79);
						AppData.DrawStringBold(g, names[1], width + AppData.GetFig(item.GetProvisionValue()) * 10, box[1] + 9, Graphics.GetColorOfRGB(79, 79, 79),  Graphics.GetColorOfRGB(255, 255, 255), 1);

					} else {
						TextLayout.Draw(g, item.GetName(), box[IND_X], box[IND_Y] + 9, box[IND_W], box[IND_H] - 18, Graphics.GetColorOfRGB(79, 79, 79), 0, 18);

					}
					
					// Any state other than 0 is drawn as sold out; state 0 shows the price, or "…"
					// when prices are not ready.
					if (item.GetState() != 0) {
						g.SetColor(255, 0, 0);
						g.DrawString(BririlinText.LT("售完"), box[0]+box[IND_W]/2, box[1]+30, 2);
					} else {
						g.SetColor(255, 255, 255);
						
						if (item.GetPrice().Length > 0 && !isGray) {
							AppData.DrawString(g, item.GetPrice(), box[0]+box[IND_W]/2, box[1]+35, Graphics.GetColorOfRGB(102, 206, 214), 2, 9);
						} else {
							AppData.DrawString(g, "…", box[0]+box[IND_W]/2, box[1]+35, Graphics.GetColorOfRGB(102, 206, 214), 2, 9);
						}
					}
					// The touch value keeps the item index in the low bits and 131072 in the upper
					// 16 bits, which SetTouchValue maps to select_, so tapping a cell selects it.
					GameView.AddTouch(g, GameView.ID_GRADATION_BOX, box[IND_X], box[IND_Y], box[IND_W], box[IND_H], (131072|i), TouchOption.Create().Margin(0, 0, 0, 0));
				}
	            
	            const int GET_W = 141;
	            const int GET_H = 20;
	            // Two fixed panels sit at the bottom of the view: the ticket-terms notice, and
	            // below it a button whose touch value 786433 sets select2_ to 1, which _update
	            // uses to open the help page.
	            int[] rect2 = AppData.FillRect2(g, (VIEW_W - GET_W )/2, VIEW_H - 46 + 1, GET_W, GET_H, Graphics.GetColorOfRGB(255,243,242), Graphics.GetColorOfRGB(247,89,235));
	            
	            g.PushFont(9);
	            TextLayout.Draw(g, LT("购买券的有效期限:6个月\n购买的券会先消耗"), rect2[IND_X] + 3, rect2[IND_Y] + 3, rect2[IND_W]-6, rect2[IND_H]-6, AppData.COLOR_WHITE, 2, 34);
	            g.PopFont();
	            
	            
	            int[] rect3 = AppData.FillRect2(g, (VIEW_W - GET_W)/2, VIEW_H - GET_H - 2, GET_W, GET_H, Graphics.GetColorOfRGB(175,178,186), Graphics.GetColorOfRGB(207,209,216));

	            TextLayout.Draw(g, LT("未送达的情况"), rect3[IND_X], rect3[IND_Y], rect3[IND_W], rect3[IND_H], Graphics.GetColorOfRGB(83,83,83), 0, 34);
	            GameView.AddTouch(g, GameView.ID_GRADATION_BOX, rect3[IND_X], rect3[IND_Y], rect3[IND_W], rect3[IND_H], 786433);

				
			} else if (type_ == TYPE_BILLING_ITEM) {
			} else if (type_ == TYPE_GETSUGAKU_COURSE) {
				// Paid-course panel: a half-transparent white veil over the whole screen, then a
				// title, a text block and a button block stacked and centred; the origin is reset
				// for this and restored in finally.
				apdat_.resInterface_.seb[46].DrawFrame(g, 0, -1, apdat_.resInterface_.img, 2, -1);
				// Saves the current origin so finally can restore it even when an exception is
				// logged and rethrown.
				int sPx = g.GetOriginX();
				int sPy = g.GetOriginY();
				try {
			            g.SetOrigin(0, 0);
			            g.SetRenderMode(1, 128, 127);
			            g.SetColor(AppData.COLOR_WHITE);
			            g.FillRect(0, 0, view_.GetGameWidth(), view_.GetGameHeight());
			            g.SetRenderMode(0, 0xFF, 0);

			            const int DrawBokS_W = 218;
			            const int DrawBokS_H = 188;
			            
			            const int DrawBokS_Title_H = 29;
			            const int DrawBokS_Text_H = 98;
			            const int DrawBokS_Button_H = 42;
			            
			            // タイトル
			            int[] DrawBokS_TitleZahyou = AppData.FillRect3(g, (view_.GetGameWidth() - DrawBokS_W) / 2, (view_.GetGameHeight() - DrawBokS_H) / 2, DrawBokS_W, DrawBokS_Title_H, Graphics.GetColorOfRGB(44,70,120), Graphics.GetColorOfRGB(178,205,255), Graphics.GetColorOfRGB(11,44,186));
			            // 説明
			            int[] DrawBokS_TextZahyou = AppData.FillRect3(g, (view_.GetGameWidth() - DrawBokS_W) / 2, (view_.GetGameHeight() - DrawBokS_H) / 2 + DrawBokS_Title_H - 1, DrawBokS_W, DrawBokS_Text_H, Graphics.GetColorOfRGB(44,70,120), Graphics.GetColorOfRGB(178,205,255), Graphics.GetColorOfRGB(0,162,229));
			            // ボタン
			            int[] DrawBokS_ButtonZahyou = AppData.FillRect3(g, (view_.GetGameWidth() - DrawBokS_W) / 2, (view_.GetGameHeight() - DrawBokS_H) / 2 + DrawBokS_Title_H + DrawBokS_Text_H - 1, DrawBokS_W, DrawBokS_Button_H, Graphics.GetColorOfRGB(44,70,120), Graphics.GetColorOfRGB(178,205,255), Graphics.GetColorOfRGB(11,44,186));
			            
			            TextLayout.Draw(g, LT("斗士通行证的说明"), DrawBokS_TitleZahyou[IND_X], DrawBokS_TitleZahyou[IND_Y], DrawBokS_TitleZahyou[IND_W], DrawBokS_TitleZahyou[IND_H], AppData.COLOR_WHITE, 0, 34);
			            data.Character chara = null;
			            // Keeps the last character in apdat_.characters_ that passes Check(1024);
			            // its name goes into the perk text.
			            for (int i = 0; i < apdat_.characters_.Length; i++) {
			            	if (apdat_.characters_[i] == null) continue;
			            	if(!apdat_.characters_[i].Check(1024))continue;
			            	chara = apdat_.characters_[i];
			            }
			            
			            String drawMessage = string.Empty;
			            drawMessage +=  StringUtil.Replace(LT("・每天赠送<0>张券\n"), (500).ToString());
			            drawMessage +=  StringUtil.Replace(LT("・赠送稀有斗士「<0>」\n"), chara.name_);
			            drawMessage +=  LT("・屏蔽广告\n");
			            drawMessage +=  LT("・战斗画面的跳过键可以使用");

			            TextLayout.Draw(g, drawMessage, DrawBokS_TextZahyou[IND_X] + 8, DrawBokS_TextZahyou[IND_Y] + 5, DrawBokS_TextZahyou[IND_W] - 16, DrawBokS_TextZahyou[IND_H] - 10, AppData.COLOR_BLACK, 0, 33);

			            {
							g.ClipRect(DrawBokS_TitleZahyou[IND_X], DrawBokS_TitleZahyou[IND_Y], DrawBokS_TitleZahyou[IND_W], DrawBokS_TitleZahyou[IND_H] - 1, true);
			            	apdat_.characters_[1].Draw(g, DrawBokS_TitleZahyou[IND_X] + 14, DrawBokS_TitleZahyou[IND_Y] + DrawBokS_TitleZahyou[IND_H] + 4, 0, 34, 0);
			            	
							apdat_.resCom_.seb[49].DrawFrame(g, DrawBokS_TitleZahyou[IND_X] + DrawBokS_TitleZahyou[IND_W] - 14, DrawBokS_TitleZahyou[IND_Y] + DrawBokS_TitleZahyou[IND_H] + 4, apdat_.resCom_.img, 0, -1);
			            	g.PopClip();
			            }
			            
			            const int BUTTON_C_W = 90;
			            const int BUTTON_C_H = 34;
			            int[] rec = main.AppData.DrawCommandButton01(g, string.Empty, DrawBokS_ButtonZahyou[IND_X] + (DrawBokS_ButtonZahyou[IND_W] - BUTTON_C_W) / 2, DrawBokS_ButtonZahyou[IND_Y] + (DrawBokS_ButtonZahyou[IND_H] - BUTTON_C_H) / 2, BUTTON_C_W, BUTTON_C_H);
			            String buttonText = item_.GetPrice();
			            TextLayout.Draw(g, buttonText, rec[IND_X], rec[IND_Y], rec[IND_W], rec[IND_H], AppData.COLOR_BLACK, 0, 34);
			            // The price button uses the same select_ touch group as the shop cells;
			            // _update reacts to the decide pulse rather than to this value.
			            GameView.AddTouch(g, GameView.ID_GRADATION_BOX, rec[IND_X], rec[IND_Y], rec[IND_W], rec[IND_H], 131072, TouchOption.Create().Margin(0, 0, 0, 0));
					} catch(Exception e) {
						if(Config.PRINT) {
							Log.Info(e);
						}
						throw e;						
					} finally {
						g.SetOrigin(sPx, sPy);
					}
			} else if (type_ == TYPE_RECEIVED_MARKET) { 
				// Both received banners draw only while this form is on top.
				if (!apdat_.IsTopForm(this)) {
					return;
				}
				
				const int RM_H = 140;
				const int GET_H = 36;
				
				// The banner is drawn half-transparent, then the render mode goes back to opaque
				// for the parts drawn after it.
				g.SetRenderMode(1, 192, 63);
				int[] orange = AppData.FillRect3(g, -3, (VIEW_H - RM_H) / 2, VIEW_W + 6, RM_H, Graphics.GetColorOfRGB(115,165,195), AppData.COLOR_WHITE, Graphics.GetColorOfRGB(230,100,171));
				g.SetRenderMode(0, 0xFF, 0);
				
				int[] got = AppData.FillRect(g, 0, orange[IND_Y] + 96, VIEW_W, GET_H, AppData.COLOR_WHITE);

				// 枠を描く
				const int WAKU_H = 59;
				const int WAKU_W = 160;
				
				int[] waku = AppData.DrawRect(g, orange[IND_X] + (orange[IND_W] - WAKU_W) / 2, orange[IND_Y] + 30, WAKU_W-1, WAKU_H-1, Graphics.GetColorOfRGB(255,209,25));
				// The background sprite is clipped to the inside of the yellow frame so only that
				// window of it shows.
				g.ClipRect(waku[IND_X] + 1, waku[IND_Y] + 1, waku[IND_W] - 1, waku[IND_H] - 1, true);
				
				apdat_.resBG_.seb[8].DrawFrame(g, orange[IND_X] + (orange[IND_W] - 240) / 2 + 10, orange[IND_Y] - 33, apdat_.resBG_.img, 0, -1);

				g.PopClip();
				
				apdat_.DrawSebScale2(g, orange[IND_X] + orange[IND_W] / 2 - 48, orange[IND_Y] + 84, apdat_.resCom_.seb[65], 0, 100, null, null);
				apdat_.DrawSebScale2(g, orange[IND_X] + orange[IND_W] / 2 + 48, orange[IND_Y] + 84, apdat_.resCom_.seb[65], 1, 100, null, null);
				
				// task_.name_ split on "|": one part is drawn as it is; two parts are localised
				// and drawn with the provisioned amount between them.
				string[] eff_str = StringUtil.Split(SecureString.ToString(task_.name_), "|");
				g.SetColor(AppData.COLOR_BLUE);
				if (eff_str.Length == 1) {
					g.DrawStringBold(eff_str[0], orange[IND_X] + orange[IND_W] / 2, orange[IND_Y] + 50 + 2, AppData.COLOR_WHITE, 2);
				} else {
					g.DrawStringBold(BririlinText.LT(eff_str[0]) + task_.provisionValueI_ + BririlinText.LT(eff_str[1]), orange[IND_X] + orange[IND_W] / 2, orange[IND_Y] + 50 + 2, AppData.COLOR_WHITE, 2);
				}
				
				g.SetColor(AppData.COLOR_WHITE);
				g.PushFont(10);
				g.DrawString("报告", orange[IND_X] + orange[IND_W] / 2, orange[IND_Y] + 18, 2);
				g.PopFont();

				// The looping sparkles use frame_ modulo each sprite's frame count, and some add
				// an offset of 3 or 6 frames so they do not pulse together.
				int lifeFrame = frame_ % apdat_.resCom_.seb[111].GetMaxFrame();
				apdat_.resCom_.seb[111].DrawFrame(g, orange[IND_X] + orange[IND_W] / 2, orange[IND_Y] - 8, apdat_.resCom_.img, lifeFrame, -1);
				
				lifeFrame = frame_ % apdat_.resCom_.seb[167].GetMaxFrame();
				apdat_.resCom_.seb[167].DrawFrame(g, waku[IND_X] - 22, waku[IND_Y] - 8, apdat_.resCom_.img, lifeFrame, -1);
				
				lifeFrame = (frame_ + 3) % apdat_.resCom_.seb[167].GetMaxFrame();
				apdat_.resCom_.seb[167].DrawFrame(g, waku[IND_X] - 10, waku[IND_Y] + waku[IND_H] + 4, apdat_.resCom_.img, lifeFrame, -1);
				
				lifeFrame = (frame_ + 6) % apdat_.resCom_.seb[167].GetMaxFrame();
				apdat_.resCom_.seb[167].DrawFrame(g, waku[IND_X] + waku[IND_W] + 12, waku[IND_Y] - 16, apdat_.resCom_.img, lifeFrame, -1);
				
				lifeFrame = (frame_ + 6) % apdat_.resCom_.seb[167].GetMaxFrame();
				apdat_.resCom_.seb[167].DrawFrame(g, waku[IND_X] + waku[IND_W] + 22, waku[IND_Y] + waku[IND_H] - 4, apdat_.resCom_.img, lifeFrame, -1);
				
				// The burst effect starts at frame 10 and plays once, stopping after its last
				// frame.
				if (frame_ >= 10) {
					int framing = frame_ - 10;
					if (framing < apdat_.resCom_.seb[59].GetMaxFrame()) {
						apdat_.resCom_.seb[59].DrawFrame(g, orange[IND_X] + orange[IND_W] / 2, orange[IND_Y] + 50 + 5, apdat_.resCom_.img, framing, -1);
					}
				}
			    
				if (frame_ >= 10) {
					// 文字表示
					int framing = frame_ - 10;
					// The message is revealed by a clip growing 1 px per frame from frame 10; with
					// a 36 px strip it is fully shown at frame 46.
					int clipH = framing;
					if (clipH >= got[IND_H]) {
						clipH = got[IND_H];
					}
					
					g.ClipRect(got[IND_X], got[IND_Y], got[IND_W], clipH, true);
					g.PushFont(10);
					TextLayout.Draw(g, "道具顺利送达", got[IND_X], got[IND_Y], got[IND_W],  got[IND_H], AppData.COLOR_BLACK, 0, 34);
					g.PopFont();
					g.PopClip();
				}
				
				// From frame 40 a corner marker shows that the next press will close the banner.
				if (frame_ >= MAKET_ITEM_GET_END_FRAME2) {
					apdat_.resCom_.seb[8].Draw(g, got[IND_X] + got[IND_W] - 5, got[IND_Y] + got[IND_H] - 5, apdat_.resCom_.img, -1);
				}
				
				// Registers the whole screen as a dialog command so a tap anywhere counts as the
				// confirm input that _update checks.
				GameView.AddTouch(GameView.ID_DLGCMD);
			} else if(type_ == TYPE_RECEIVED_MARKET2) {
				if (!apdat_.IsTopForm(this)) {
					return;
				}
				int RMItem_H = 140;
				int Get_H = 36;
				
				g.SetRenderMode(1, 192, 63);
				int[] orange = AppData.FillRect3(g, -3, (VIEW_H - RMItem_H) / 2, VIEW_W + 6, RMItem_H, Graphics.GetColorOfRGB(115,165,195), AppData.COLOR_WHITE, Graphics.GetColorOfRGB(230,100,171));
				g.SetRenderMode(0, 0xFF, 0);
				
				int[] itemget = AppData.FillRect(g, 0, orange[IND_Y] + 96, VIEW_W, Get_H, AppData.COLOR_WHITE);

				// 黄色枠
				int Kiiro_h = 59;
				int Kiiro_w = 160;
							
				int[] kiiroWaku = AppData.DrawRect(g, orange[IND_X] + (orange[IND_W] - Kiiro_w) / 2, orange[IND_Y] + 30, Kiiro_w-1, Kiiro_h-1, Graphics.GetColorOfRGB(255,209,25));
				
				g.ClipRect(kiiroWaku[IND_X]+1, kiiroWaku[IND_Y]+1, kiiroWaku[IND_W]-1, kiiroWaku[IND_H]-1, true);
				
				apdat_.resBG_.seb[8].DrawFrame(g, orange[IND_X] + (orange[IND_W] - 240) / 2 + 10, orange[IND_Y] - 33, apdat_.resBG_.img, 0, -1);

				g.PopClip();

				apdat_.DrawSebScale2(g, orange[IND_X] + orange[IND_W] / 2 - 48, orange[IND_Y] + 84, apdat_.resCom_.seb[65], 0, 100, null, null);
				apdat_.DrawSebScale2(g, orange[IND_X] + orange[IND_W] / 2 + 48, orange[IND_Y] + 84, apdat_.resCom_.seb[65], 1, 100, null, null);
				
				// Same banner as TYPE_RECEIVED_MARKET, but the amount shown is value1_ tickets
				// rather than task_'s name.
				apdat_.DrawNumTicketImage(g, 20, string.Empty, value1_, string.Empty, orange[IND_X] + orange[IND_W] / 2, orange[IND_Y] + 50, 0, 2);
				
				g.SetColor(AppData.COLOR_WHITE);
				g.PushFont(10);
				g.DrawString("获得安装奖励！", orange[IND_X] + orange[IND_W] / 2, orange[IND_Y] + 18, 2);
				g.PopFont();

				int lifeFrame = frame_ % apdat_.resCom_.seb[111].GetMaxFrame();
				apdat_.resCom_.seb[111].DrawFrame(g, orange[IND_X] + orange[IND_W] / 2, orange[IND_Y] - 8, apdat_.resCom_.img, lifeFrame, -1);
				
				lifeFrame = frame_ % apdat_.resCom_.seb[167].GetMaxFrame();
				apdat_.resCom_.seb[167].DrawFrame(g, kiiroWaku[IND_X] - 22, kiiroWaku[IND_Y] - 8, apdat_.resCom_.img, lifeFrame, -1);
				
				lifeFrame = (frame_ + 3) % apdat_.resCom_.seb[167].GetMaxFrame();
				apdat_.resCom_.seb[167].DrawFrame(g, kiiroWaku[IND_X] - 10, kiiroWaku[IND_Y] + kiiroWaku[IND_H] + 4, apdat_.resCom_.img, lifeFrame, -1);
				
				lifeFrame = (frame_ + 6) % apdat_.resCom_.seb[167].GetMaxFrame();
				apdat_.resCom_.seb[167].DrawFrame(g, kiiroWaku[IND_X] + kiiroWaku[IND_W] + 12, kiiroWaku[IND_Y] - 16, apdat_.resCom_.img, lifeFrame, -1);
				
				lifeFrame = (frame_ + 6) % apdat_.resCom_.seb[167].GetMaxFrame();
				apdat_.resCom_.seb[167].DrawFrame(g, kiiroWaku[IND_X] + kiiroWaku[IND_W] + 22, kiiroWaku[IND_Y] + kiiroWaku[IND_H] - 4, apdat_.resCom_.img, lifeFrame, -1);
				
				if (frame_ >= 10) {
					int framing = frame_ - 10;

					if (framing < apdat_.resCom_.seb[59].GetMaxFrame()) {
						apdat_.resCom_.seb[59].DrawFrame(g, orange[IND_X] + orange[IND_W] / 2, orange[IND_Y] + 50 + 5, apdat_.resCom_.img, framing, -1);
					}
				}
			    
				if (frame_ >= 10) {
					// 文字表示
					int framing = frame_ - 10;
					int clipH = framing;
					
					if (clipH >= itemget[IND_H]) {
						clipH = itemget[IND_H];
					}
					
					g.ClipRect(itemget[IND_X], itemget[IND_Y], itemget[IND_W], clipH, true);
					g.PushFont(10);
					
					// value1_ replaces the <0> placeholder in the localised received-tickets line.
					string received = StringUtil.Replace(LT("收取了<co=25,85,255><0>张券</co>"), JString.ValueOf(value1_));
					
					TextLayout.Draw(g, received, itemget[IND_X], itemget[IND_Y], itemget[IND_W],  itemget[IND_H], AppData.COLOR_BLACK, 0, 34);
					g.PopFont();
					g.PopClip();
				}
				
				if (frame_ >= MAKET_ITEM_GET_END_FRAME2) {
					apdat_.resCom_.seb[8].Draw(g, itemget[IND_X] + itemget[IND_W] - 5, itemget[IND_Y] + itemget[IND_H] - 5, apdat_.resCom_.img, -1);
				}
				
				GameView.AddTouch(GameView.ID_DLGCMD);
			}
		}

		public override bool Finish() {
			base.Finish();
			return true;
		}
		
		public override bool Resume() {
			base.Resume();
			return true;
		}
		
		/// <summary>
		/// The soft labels are refreshed after every update, so they go blank as soon as a request
		/// starts and return when it ends.
		/// </summary>
		public override bool Update() {
			base.Update();
			var result = _update();
			SetSoftlabel();
			return result;
		}

		/// <summary>
		/// Handles a pending request first; while one runs nothing else is processed. Otherwise it
		/// reads input for type_. A true result keeps the form; for pops and pushes it returns the
		/// result of that call.
		/// </summary>
		private bool _update() {
			BririlinService service = BririlinService.GetInstance();
			untilActiveHide_ = false;
			
			if (threadState_ != THSTATE_NONE) {
				// 少なくともダイアログが表示されるまでは通信中
				if (threadState_ != THSTATE_RUN && threadType_ == THTYPE_GETLIST) {
					// Example: if the list came back 120 ms after Run began, the update thread
					// sleeps the remaining 230 ms before acting on the result.
					long remain = 350 - (JSystem.CurrentTimeMillis() - threadBeginTime_);
					if (remain > 0) {
						JThread.Sleep(remain);
					}
				}
				
				// While running, only the wait-frame counter moves; no input is read.
				if (threadState_ == THSTATE_RUN) {
					threadFrame_ += 1;
					return true;
				} else if (threadState_ == THSTATE_SUCCESS) {
					threadState_ = THSTATE_NONE;

					// A successful list fetch rebuilds sales_ for the shop and course types; the
					// course type also needs a product whose id contains "item".
					if (threadType_ == THTYPE_GETLIST) {
						if(type_ == TYPE_SHOP) {
							UpdateSaleList();
						}
						// スタンプ有料コース用
						if(type_ == TYPE_GETSUGAKU_COURSE) {
							// When several products qualify, the last one in sales_ wins.
							UpdateSaleList();
							for(int i = 0; i < sales_.Length; i++) {
								if(sales_[i].GetProductId().IndexOf("item") != -1) {
									this.item_ = sales_[i];
								}
							}
							if(item_ == null) {
								return Pop();
							}
						}
					} else if (threadType_ == THTYPE_PURCHASE) {
						// ← 決済完了
						return Pop();
					} else if (threadType_ == THTYPE_GIFT) {
						BillingManager bm = BillingManager.GetInstance();
						
						// The loop starts at gift_.Length - 1, so the shop-code response is walked
						// from its last entry to its first, and only entries whose ApplyTask
						// reports Enable are queued.
						for (int i = gift_.Length - RESBILLING_SEB_OWNER_R; i >= 0; --i) {
							ApplyTask aptask = new ApplyTask(gift_[i]);
							if (aptask.Enable()) {
								bm.AddApplyTask(aptask);
							}
						}
						// Everything is saved after queuing the tasks and before
						// UpdateApplyTask(true) runs them.
						service.SaveAll();
						
						bm.UpdateApplyTask(true);

						return true;
					}
				} else if (threadState_ == THSTATE_FAILURE) {
					// On failure the request is cleared first so a later update does not handle
					// the same error twice.
					threadState_ = THSTATE_NONE;
					if (Config.PRINT) Log.Info(error_);
					
					// 初回の通信失敗時
					if(threadType_ == THTYPE_GETLIST && type_ == TYPE_SHOP && !service.Check(BririlinService.FLAG_BILLING_LIST_ERR)) {
						// Shown only on the first failed shop list fetch; the flag set below makes
						// later failures use the generic handling.
						Push(SubForm.MakeTalkForm(1, BririlinText.LT("啊…<br>与本部的<co=60,100,200>通信失败</co>了。"), ""));
						Push(SubForm.MakeTalkForm(1, BririlinText.LT("确认信号和通信状态后<br>再到店里来……"), ""));
						Push(SubForm.MakeTalkForm(1, BririlinText.LT("就能看到很棒的商品了。"), ""));
						Push(SubForm.MakeTalkForm(1, BririlinText.LT("所以说……<br>期待您的下次光临。"), ""));

						service.On(BririlinService.FLAG_BILLING_LIST_ERR);
						return Pop();
					} else if(threadType_ == THTYPE_GIFT && 
							Http.PopErrorCode() == 210) {
						// 安全コードが間違っている
						return Push(SubForm.MakeDialog(Http.PopErrorText()));
					}

					// The ordered checks below decide the outcome: a list-fetch failure pops this
					// form, a purchase failure pops without a message, and the purchase-step type
					// pops; other cases push the connection-error form.
					if (threadType_ == THTYPE_GETLIST) {
						Pop();
					}
					if (threadType_ == THTYPE_PURCHASE) {
						// エラーは消してしまう
						return Pop();
					}
					if (type_ == TYPE_BILLING_ITEM) {
						return Pop();
					}
					return Push(new BillingForm(TYPE_HTTP_CONNECT_ERR));
				}
			}
			
			// Counts the direction keys held at once; if more than one is held, the key buffer is
			// cleared so diagonal presses do not move the selection.
			int pressing = 0;
			if (canvas_.CheckKeyState(KEY_UP)) {
				pressing++;
			}
			if (canvas_.CheckKeyState(KEY_DOWN)) {
				pressing++;
			}
			if (canvas_.CheckKeyState(KEY_LEFT)) {
				pressing++;
			}
			if (canvas_.CheckKeyState(KEY_RIGHT)) {
				pressing++;
			}
			if (pressing > 1) {
				canvas_.ClearKeyBuffer();
			}
			
			// Wraps to 0 when it reaches int.MaxValue, so the counter never overflows.
			loopCounter_ = (loopCounter_ + 1) % int.MaxValue;
			apdat_.resCom_.seb[0].Frame();
			apdat_.resCom_.seb[1].Frame();

			// ページめくり
			if(type_ == TYPE_MARKET_NOTES) {
				// Pages wrap in both directions: with 3 pages, decide or right on page 2 goes to
				// page 0, and left on page 0 goes to page 2.
				frame_ = (frame_ + 1) % int.MaxValue;
				
				int old_page = page_;
				if (canvas_.CheckKeyPulse(KEY_DECIDE) || canvas_.CheckKeyRepeat(KEY_RIGHT)) {
					page_ = (page_ + 1) % marketNotes_.Length;
				}
				if (canvas_.CheckKeyRepeat(KEY_LEFT)) {
					page_ = (page_ - 1 + marketNotes_.Length) % marketNotes_.Length;
				}
				
				if (old_page != page_) {
					textLay_.SetText(marketNotes_[page_]);
					textLay_.Flush();
				}

				// The text layout is only rebuilt when the page changed, which saves redoing it
				// each frame.
				if (apdat_.IsPushSoftLabel(3, KEY_DECIDE)) {
					return Pop();
				}
			} else if(type_ == TYPE_HTTP_CONNECT_ERR) {
				if(canvas_.CheckKeyPulse(KEY_DECIDE) || apdat_.IsPushSoftLabel(3)) {
					return Pop();
				}
			} else if (type_ == TYPE_SHOP) {
				// The first shop update after a child form was pushed: a confirmed course panel,
				// whose result_ is set to 1, leads on to the purchase step for the same item; any
				// other child makes the shop rebuild its list.
				if(bform_ != null) {
					if(bform_.type_ == TYPE_GETSUGAKU_COURSE) {
						if(bform_.result_ != -1) {
							var spItem = bform_.item_;
							
							bform_ = new BillingForm(TYPE_BILLING_ITEM);
							bform_.item_ = spItem;
							bform_.skipUpdateSales_ = true;
							bform_.value3_ = RESBILLING_SEB_OWNER_R;
							return Push(bform_);
						}
					} else {
						UpdateSaleList();
					}
					
					bform_ = null;
				}
				
				// The greeting talk forms are pushed on the first update and the list fetch starts
				// on the second, so the talk is on screen before the request.
				if (mode_ == 0) {
					mode_++;
					
					// A new visitor gets the longer intro once; the flag is saved at once, and a
					// failed save is ignored.
					if (!service.Check(BririlinService.FLAG_BILLING_IN)) {
						Push(SubForm.MakeTalkForm(1, BririlinText.LT("这里是能出售超稀有<br>「点券」的商店。"), ""));
						Push(SubForm.MakeTalkForm(1, BririlinText.LT("售价很贵，一定要考虑清楚哦。"), ""));
						Push(SubForm.MakeTalkForm(1, BririlinText.LT("呵呵呵。"), ""));
						service.On(BririlinService.FLAG_BILLING_IN);
						try {
							service.Save();
						} catch (Exception ) {
						}
					} else {
						Push(SubForm.MakeTalkForm(1, BririlinText.LT("呵呵呵，<br>欢迎光临。"), ""));
					}
					
					return true;
				} else if(mode_ == 1) {
					mode_++;
					
					if (!skipUpdateSales_) {
						ThreadStart(THTYPE_GETLIST);
						return true;	
					}
				}

				//  ← スタンプ有料コース・ショップ商品から直接
				if(kounyuuMode_ == RESBILLING_SEB_OWNER_R) {
					// kounyuuMode_ 1 opens the course panel for the last item in sales_; value3_ =
					// 1 tells that panel to just pop and let the shop push the purchase step.
					kounyuuMode_ = 0;
					
					bform_ = new BillingForm(TYPE_GETSUGAKU_COURSE);
					bform_.item_ = sales_[sales_.Length - RESBILLING_SEB_OWNER_R];
					bform_.value3_ = RESBILLING_SEB_OWNER_R;
					return Push(bform_);
				}
				// Input is read only after the list exists; before that, decide, back and the
				// shop-code key do nothing here.
				if (sales_ != null) {
					ScrollControl(sales_.Length, SHOW_SALE_H);
			
					if (canvas_.CheckKeyPulse(1048576)) {
						// select2_ not 0 means the help button was tapped, so decide opens the
						// localised help page instead of buying; select2_ is reset either way.
						if (select2_ != 0) {
							string url;
							if(Language.Japanese()) {
								url = "http://support.example/android/faq/faq_gm"+Config.PID+".html#billing";
							} else {
								url = "http://support.example/android/en/faq/faq_gm"+Config.PID+".html#billing";
							}
							select2_ = 0;
							
							if(!Canvas.OpenBrowser(url)) {
								Push(SubForm.MakeDialog(BririlinText.LT("通信失败")));
							}
							
							return true;
						}
					
						// Order of checks for the selected item: sold out (state 1), ticket cap,
						// paid course, and otherwise the purchase step.
						if (select_ < sales_.Length) {
							BillingItem item = sales_[select_];
							if (item.GetState() == 1) {
								// ← 売り切れ
								return Push(SubForm.MakeTalkForm(1, BririlinText.LT("啊啊，很遗憾。<br>那个已经<co=60,100,200>售完</co>了。<br>请看看其他商品吧。"), JString.ValueOf(99999)));
							}
							// Ticket purchases that would take the held amount past 99999 are
							// refused; for example 99500 held plus a 1000-ticket pack gives
							// 100500, which is blocked.
							if (item.GetProvisionType().Equals("ticket") && apdat_.GetMedal() + item.GetProvisionValue() > 99999) {
								// ← 購入上限
								return Push(SubForm.MakeTalkForm(0, BririlinText.LT("点券超过了上限<0>张。"), Comma(99999L)));
							}
							// ← 有料コース
							if (item.GetProductId().Contains("item")) {
								// Products whose id contains "item" go through the course panel
								// before any purchase.
								bform_ = new BillingForm(TYPE_GETSUGAKU_COURSE);
								bform_.item_ = item;
								bform_.value3_ = RESBILLING_SEB_OWNER_R;
								return Push(bform_);
							}
							bform_ = new BillingForm(TYPE_BILLING_ITEM);
							bform_.item_ = item;
							// Event 71 runs only once, gated by save flag 524288, on the first
							// visit to a purchase step.
							if (!service.Check(524288)) {
								apdat_.ExecEvent(71, null , null);
								
								service.On(524288);
								try { 
									service.Save(); 
								} catch (Exception ) {
								}
							}
							// The purchase step reuses the item chosen here rather than fetching
							// the list again.
							bform_.skipUpdateSales_ = true;
							return Push(bform_);
						}
					} else if(apdat_.IsPushSoftLabel(3)) {
						// Leaving the shop shows a farewell line once per save and a short one
						// afterwards, then pops.
						if (!service.Check(BririlinService.FLAG_BILLING_OUT)) {
							Push(SubForm.MakeTalkForm(1, BririlinText.LT("本店会一直开在这里的，随时欢迎再来光顾。"), ""));
							service.On(BririlinService.FLAG_BILLING_OUT);
							try { 
								service.Save();
							} catch (Exception ) {
							}
						} else {
							Push(SubForm.MakeTalkForm(1, BririlinText.LT("呵呵呵，<br>欢迎下次再来。"), ""));	
						}
						return Pop();
					} else if(apdat_.IsPushSoftLabel(27)) {
						// The soft labels are blanked while the input panel is up and restored in
						// finally however the method leaves.
						SetSoftLabel("", "", null, null);
						canvas_.UpdateSoftLabel();
						password_ = null;
						try {
							InputPanel panel = new InputPanel(BririlinText.LT("支援专用\n请输入商店码"), "", 12, RESBILLING_SEB_OWNER_L, BririlinText.LT("商店码"));
							// The callback runs when the panel closes; a null or empty code starts
							// no request, otherwise it starts THTYPE_GIFT.
							panel.Show(canvas_, delegate(string password) {
								password_ = password;
								if (password_ != null && password_.Length > RESBILLING_SEB_OWNER_L) {
									ThreadStart(THTYPE_GIFT);
								}
							});
							return true;
						} finally {
							SetSoftLabel(AppData.softLabels_[configData_[type_][RESBILLING_SEB_OWNER_L]], AppData.softLabels_[configData_[type_][RESBILLING_SEB_OWNER_R]], null, null);
						}
					}
				} 

				// ← 購入記録の表示（デバッグ）
				if (Config.DEBUG && canvas_.CheckKeyPulse(2048)) {
					// Debug only: select2_ 0 lists the purchase log, any other value lists items
					// with state 1 that have a purchase record.
					MyBilling billing = MyBilling.GetInstance();
					
					if (select2_ == 0) {
						Vector list = billing.GetPurchaseLog();
						String msg = String.Empty;
						for (int i = 0 ; i < list.Size() ; ++i) {
							PurchaseRecord pr = (PurchaseRecord)list.ElementAt(i);
							
							if (msg.Length > 0) {
								msg += "\n\n";
							}
							msg += pr;
						}
						
						PurchaseLogView logView = new PurchaseLogView("过去的购买记录");
						logView.SetLog(list.Size(), msg, true);
						logView.Show();
					} else {
						BillingItem[] billingItems = billing.GetItems();
						String msg = String.Empty;
						int id = 0;
						
						for (int i = 0 ; i < billingItems.Length ; ++i) {
							if (billingItems[i] == null) {
								continue;
							}
							
							if (billingItems[i].GetState() == 1 && billingItems[i].GetPurchase() != null) {
								if (msg.Length > 0) {
									msg += "\n\n";
								}
								
								msg += billingItems[i].GetProductId() + "\n" + billingItems[i].GetPurchase().GetOrderId();
								++id;
							}
						}
						
						PurchaseLogView logView = new PurchaseLogView("现在的购买状态");
						logView.SetLog(id, msg, false);
						logView.Show();
					}
				}
			} else if (type_ == TYPE_BILLING_ITEM) {
				// Up and down toggle select_ between 0 and 1, for example (0 - 1 + 2) % 2 = 1.
				if (canvas_.CheckKeyRepeat(KEY_UP)) {
					select_ = (select_ - 1 + 2) % 2;
				} else if (canvas_.CheckKeyRepeat(KEY_DOWN)) {
					select_ = (select_ + 1 + 2) % 2;
				}
				
				if (canvas_.CheckKeyPulse(KEY_DECIDE)) {
					return Pop();
				}
				
				if (apdat_.IsPushSoftLabel(3)) {
					return Pop();
				}
			}  else if (type_ == TYPE_GETSUGAKU_COURSE) {
				// Confirm sets result_ to 1, which the shop reads after this form pops.
				if (canvas_.CheckKeyPulse(1048576)) {
					
					result_ = 1;
					
					// value3_ 1 means the shop opened this panel and will push the purchase step
					// itself; in any other case the panel pops and pushes the purchase step on its
					// own.
					if(value3_ == RESBILLING_SEB_OWNER_R) {
						return Pop();
					} else {
						Pop();
						var item = this.item_;
						
						bform_ = new BillingForm(TYPE_BILLING_ITEM);
						bform_.item_ = item;
						bform_.skipUpdateSales_ = true;
						bform_.value3_ = RESBILLING_SEB_OWNER_R;
						return Push(bform_);
					}
				} else if (apdat_.IsPushSoftLabel(3)) {
					return Pop();
				}
			} else if (type_ == TYPE_RECEIVED_MARKET) {
				formMan_.DrawAllForms();

				// The sound plays once, on the update where frame_ is still 0.
				if (frame_ == 0) {
					apdat_.PlaySe(26);
				}

				frame_ = (frame_ + 1) % int.MaxValue;
				// From frame 40 the RESBILLING_SEB_GET sprite of the shared resCom_ resource is
				// animated.
				if (frame_ >= MAKET_ITEM_GET_END_FRAME2) {
					apdat_.resCom_.seb[RESBILLING_SEB_GET].Frame();
				}
				
				// The first press before frame 40 jumps the animation to frame 40; a press after
				// that hands task_ to MyBilling.Provisioning and then closes the banner.
				if (apdat_.IsPushSoftLabel(3, 1048576)) {
					if (frame_ < MAKET_ITEM_GET_END_FRAME2) {
						frame_ = MAKET_ITEM_GET_END_FRAME2;
					} else {
						MyBilling purchaseMonitor = MyBilling.GetInstance();
						
						purchaseMonitor.Provisioning(task_);
						return Pop();
					}
				}
			} else if (type_ == TYPE_RECEIVED_MARKET2) { 
				formMan_.DrawAllForms();

				if (frame_ == 0) {
					apdat_.PlaySe(26);
				}

				frame_ = (frame_ + 1) % int.MaxValue;
				if (frame_ >= MAKET_ITEM_GET_END_FRAME2) {
					apdat_.resCom_.seb[RESBILLING_SEB_GET].Frame();
				}
				
				// Same skip-then-close rule as the other banner, but closing does not provision
				// anything.
				if (apdat_.IsPushSoftLabel(3, KEY_DECIDE)) {
					if (frame_ < MAKET_ITEM_GET_END_FRAME2) {
						frame_ = MAKET_ITEM_GET_END_FRAME2;
					} else {
						return Pop();
					}
				}
			}
			return true;
		}
		
		/// <summary>
		/// Up and down wrap select_ around num items, for example up from 0 with 5 items gives 4,
		/// then the window follows the selection.
		/// </summary>
		private void ScrollControl(int num, int showMax) {
			if (num <= 0) {
				return;
			}
			if (canvas_.CheckKeyRepeat(KEY_UP)) {
				select_ = (select_ - 1 + num) % num;
			} else if (canvas_.CheckKeyRepeat(KEY_DOWN)) {
				select_ = (select_ + 1) % num;
			}
			ScrollUpdate(num, showMax);
		}

		public void ScrollUpdate(int num, int showMax) {
			ScrollUpdate(num, showMax, select_);
		}
		/// <summary>
		/// Moves the window just enough to keep value inside the showMax rows starting at
		/// scrollValue_, then pulls it back so it does not run past num.
		/// </summary>
		public void ScrollUpdate(int num, int showMax, int value) {
			if (num <= 0) {
				return;
			}
			// Example: num 10, showMax 6, value 8, scrollValue_ 0 gives scrollValue_ = 3, so rows
			// 3 to 8 are visible.
			if (value >= scrollValue_ + showMax) {
				scrollValue_ = value - (showMax - 1);
			}
			if (value < scrollValue_) {
				scrollValue_ = value;
			}
			// Example: num 4, showMax 6, scrollValue_ 2 steps down to 0, because even a window
			// starting at 0 covers every item.
			while (0 < scrollValue_ && num < scrollValue_ + showMax) {
				--scrollValue_;
			}
		}
		
		public int[] DrawCommand(Graphics g, string str, int x, int y, bool active, bool cursor) {
			return DrawCommand(g, str, x, y, 0, active, 1, cursor);
		}
		public int[] DrawCommand(Graphics g, string str, int x, int y, int anchor, bool active, bool cursor) {
			return DrawCommand(g, str, x, y, anchor, active, 1, cursor);			
		}
		
		/// <summary>
		/// Passes loopCounter_ to the shared command drawer, which uses it as the frame counter for
		/// this form's buttons.
		/// </summary>
		public int[] DrawCommand(Graphics g, string str, int x, int y, int anchor, bool active, int margin, bool cursor) {
			return apdat_.DrawCommand(g, str, x, y, anchor, active, margin, cursor, this, loopCounter_);
		}

		/// <summary>
		/// Touch values carry a group in the upper 16 bits and an index in the lower ones; 131072
		/// maps to select_, 786432 to select2_ and 262144 to scrollValue_, and other groups go to
		/// the base form.
		/// </summary>
		public override int GetTouchValue(int type, int index) {
			// The mask is done in long arithmetic and then cast back to int; for example 131075
			// becomes 131072.
			type = (int)(type & 0xFFFF0000L);
			switch (type) {
			case 131072:
				return this.select_;
			case 786432:
				return this.select2_;
			case 262144:
				return this.scrollValue_;
			default:
				return base.GetTouchValue(type, index);
			}
		}

		public override void SetTouchValue(int type, int value) {
			type = (int)(type & 0xFFFF0000L);
			switch (type) {
			case 131072:
				this.select_ = value;
				break;
			case 786432:
				this.select2_ = value;
				break;
			case 262144:
				this.scrollValue_ = value;
				break;
			default:
				base.SetTouchValue(type, value);
				break;
			}
		}
		
		/// <summary>
		/// Returns false for the touches handled here; true passes the event on.
		/// </summary>
		public override bool OnTouchEvent(TouchEvent e) {	
			var component = e.component;
			
			if(component.id == GameView.ID_CAMERA) {
				OnTouchCamera(e.type, e.component.value, e);
				return false;
			}
			
			switch(this.type_) {
			case TYPE_SHOP:
				// In the shop, key-click components set select2_ from their value; a type 1 event
				// also sends a 2048 key click, which the debug log view listens for.
				if(component.id == GameView.ID_KEYCLICK) {
					switch(e.type) {
					case 1:
					case 2:
						select2_ = component.value;
						if(e.type == 1) {
							canvas_.KeyClick(2048);
						}
					break;
					}
					return false;
				}
			break;
			}
			
			// The history control opens the ticket history on a type 5 event unless the shop-code
			// panel is showing.
			if(component.id == GameView.ID_RIREKI) {
				if(e.type == 5 && !showPanel_) {				
					touchBegin_ = 0;
					Push(new SubForm(SubForm.TYPE_TICKET_RIREKI));
					return false;
				}

				FormManager formManager = FormManager.GetInstance();
				FormBase tform = formManager.GetTopForm();
				if (e.type == 0) {
					touchBegin_ = JSystem.CurrentTimeMillis();
				}
				// A type 13 event more than 5000 ms after the type 0 one, with this billing form
				// on top and the touch being the first one, opens the shop-code panel; a type 10
				// or 6 event cancels the timing.
				if (e.type == 13 && touchBegin_ > 0 &&
						view_.CheckFirstTouch(component.id) &&
						tform.GetId() == FORMID_BILLING &&
						JSystem.CurrentTimeMillis() - touchBegin_ > 5000) {
					touchBegin_ = 0;
					
					CallPassWord();
					view_.ClearTouchComponent();
				}
				
				if (e.type == 10 || e.type == 6) {
					touchBegin_ = 0;
				}
				return false;
			}
			
			return true;
		}

		/// <summary>
		/// Drag handling for the list: type 0 begins a drag, type 8 applies each offset to
		/// touchScroll_, and type 1 ends the drag and sets the fling speed for ScrollList to play
		/// out.
		/// </summary>
		public void OnTouchCamera(int type, int v, TouchEvent e) {
			int[] point = null;
			
			float diffX = e.dx;
			float diffY = e.dy;
			dragY_ = 0;
			
			switch(type) {
			// A new drag stops the current fling unless an auto-slide is running.
			case 0:
				touchCameraPoint_.RemoveAllElements();
				if (!autoSliding_) {
					touchScrollSpeed_ = 0;
				}
				touchDragCamera_ = true;
				listTouchComponentEnable_ = true;
				
				isSliding_ = false;
				break;
			case 8:
				if (touchDragCamera_) {
					if(listBoxHeight_ > 0) {
						touchScroll_ += (int)diffY;
						// ビュー幅を越えた時にスクロールを止める
						int viewH = listBoxHeight_ * numMaxViewH_ + space_ * (numMaxViewH_ - 1);
						// The scroll range is the full list height minus the visible height; lists
						// shorter than the view cannot scroll.
						int entireH = listBoxHeight_ * GetLinesNum() + space_ * (GetLinesNum() - 1);
						int overH = entireH - viewH;
						if(GetLinesNum() < numMaxViewH_) {
							overH = 0;
						}
						touchScroll_ = AppData.Clamp(touchScroll_, -overH, 0);
						touchDragDistance_ += diffY;
					} else if(listBoxWidth_ > 0) {
						touchScroll_ += (int)diffX;
						// ビュー幅を越えた時にスクロールを止める
						int viewW = listBoxWidth_ * numMaxViewW_ + space_ * (numMaxViewW_ - 1);
						int entireW = listBoxWidth_ * numElements_ + space_ * (numElements_ - 1);
						int overW = entireW - viewW;
						if(numElements_ < numMaxViewW_) {
							overW = 0;
						}
						touchScroll_ = AppData.Clamp(touchScroll_, -overW, 0);
						touchDragDistance_ += diffX;
					}
					
					// Once the drag has travelled more than 3 px in total, element taps are turned
					// off until the next drag begins.
					if(JMath.Abs(touchDragDistance_) > 3.0f) {
						listTouchComponentEnable_ = false;
					}
				}
				
				// The array of the oldest entry is reused once five are stored, so the history
				// never holds more than five pairs.
				if(touchCameraPoint_.Size() < 5) {
					point = new int[]{(int)diffX, (int)diffY};
				} else {
					point = (int[])(touchCameraPoint_.LastElement());
					point[0] = (int)diffX;
					point[1] = (int)diffY;
					touchCameraPoint_.RemoveElementAt(touchCameraPoint_.Size() - 1);
				}
				touchCameraPoint_.InsertElementAt(point, 0);
				break;
			// The speed is the current offset minus the newest stored offset on the list's scroll
			// axis.
			case 1:
				if (touchCameraPoint_.Size() > 0 && touchDragCamera_) {
					int[] firstTouchCameraPoint = (int[])(touchCameraPoint_.FirstElement());
					if(listBoxHeight_ > 0) {
						touchScrollSpeed_ = (int)diffY - firstTouchCameraPoint[1];
					} else {
						touchScrollSpeed_ = (int)diffX - firstTouchCameraPoint[0];
					}
					
					if(slideDirection_ != 0) {
						isSliding_ = true;
						autoSliding_ = true;
					}
						
					touchScrollDecimal_ = 0;
				}
				touchDragDistance_ = 0;
				touchDragCamera_ = false;
				break;
			}
		}

		/// <summary>
		/// Opens the shop-code panel; showPanel_ stays true until the callback runs so the history
		/// control does not also open the history form.
		/// </summary>
		public void CallPassWord() {
			canvas_.UpdateSoftLabel();
			password_ = null;
			showPanel_ = true;

			InputPanel panel = new InputPanel(BririlinText.LT("支援专用\n请输入商店码").Replace("<br>", "\n"), "", 12, RESBILLING_SEB_OWNER_L, BririlinText.LT("商店码"));

			panel.Show(canvas_, delegate(string password) {
				showPanel_ = false;
				if (password != null && password.Length > RESBILLING_SEB_OWNER_L) {
					password_ = password;
					ThreadStart(THTYPE_GIFT);
				}
			});
		}
		
		public override bool CheckMainWindow() {
			return false;
		}
		
		/// <summary>
		/// Labels come from configData_ for type_, except that both are set to label 0 while a
		/// request is pending.
		/// </summary>
		public void SetSoftlabel() {
			int softlabelL = configData_[type_][0];
			int softlabelR = configData_[type_][1];
			if (threadState_ != THSTATE_NONE) {
				// 通信中は何も表示しない
				softlabelL = softlabelR = 0;
			}
			SetSoftLabel(AppData.softLabels_[softlabelL], AppData.softLabels_[softlabelR], null, null);
		}

		/// <summary>
		/// 販売中の商品をシリーズごとにまとめて販売リストを作る
		/// </summary>
		public void UpdateSaleList() {
			// Gives each sale entry a group number: items with a series number other than -1 that
			// share a series name form one group, and every other item is its own group.
			MyBilling purchaseMonitor = MyBilling.GetInstance();
			BillingItem[] belowUse1 = purchaseMonitor.GetSales();
			
			int[] belowUse = new int[belowUse1.Length];
			
			// Every slot starts at -1, meaning no group yet.
			for (int i = belowUse.Length - RESBILLING_SEB_OWNER_R; 0 <= i; --i) {
				belowUse[i] = -RESBILLING_SEB_OWNER_R;
			}
			int num = RESBILLING_SEB_OWNER_L;
			for (int i = RESBILLING_SEB_OWNER_L; i < belowUse1.Length; ++i) {
				if (belowUse[i] != -RESBILLING_SEB_OWNER_R) {
					continue;
				}
				
				BillingItem bItem = belowUse1[i];
				// Only later items can join the group of item i, so each one is claimed by the
				// first item of its series.
				if (bItem.GetSeriesNumber() != -RESBILLING_SEB_OWNER_R) {
					for (int j = i + RESBILLING_SEB_OWNER_R; j < belowUse1.Length; ++j) {
						if (belowUse1[j].GetSeriesNumber() != -RESBILLING_SEB_OWNER_R && belowUse1[i].GetSeriesName().Equals(belowUse1[j].GetSeriesName())) {
							belowUse[j] = num;
						}
					}
				}
				
				belowUse[i] = num;
				++num;
			}
			
			// For each group, the on-sale item (state 0) with the lowest series number is listed;
			// if none is on sale, the ended item with the highest series number is.
			Vector tempSales = new Vector();
			for (int i = RESBILLING_SEB_OWNER_L; i < num; ++i) {
				BillingItem bItem = null;
				BillingItem eBItem = null;
				int k = int.MaxValue;
				int l = int.MinValue;
				for (int j = RESBILLING_SEB_OWNER_L; j < belowUse.Length; ++j) {
					if (belowUse[j] != i) {
						continue;
					}
					
					// まず販売中のうち一番若いシリーズ
					BillingItem inItem = belowUse1[j];
					// Example: a series with ended number 1 and on-sale number 2 lists number 2;
					// if both had ended, it would list number 2 as the newest.
					if (inItem.GetState() == 0 && inItem.GetSeriesNumber() < k) {
						k = inItem.GetSeriesNumber();
						bItem = inItem;
					}
					
					// なければ販売終了したうち一番新しいシリーズ
					if (inItem.GetState() != 0 && inItem.GetSeriesNumber() > l) {
						l = inItem.GetSeriesNumber();
						eBItem = inItem;
					}
				}
				
				if (bItem != null) {
					tempSales.AddElement(bItem);
				} else if (eBItem != null) {
					tempSales.AddElement(eBItem);
				}
			}

			sales_ = new BillingItem[tempSales.Size()];
			for (int i = RESBILLING_SEB_OWNER_L; i < sales_.Length; ++i) {
				sales_[i] = (BillingItem)tempSales.ElementAt(i);
			}
			
			// select_ is clamped to the new list; with an empty list it ends up at -1.
			if (select_ < RESBILLING_SEB_OWNER_L) {
				select_ = RESBILLING_SEB_OWNER_L;
			}
			if (select_ > sales_.Length - RESBILLING_SEB_OWNER_R) {
				select_ = sales_.Length - RESBILLING_SEB_OWNER_R;
			}
			ScrollUpdate(sales_.Length, SHOW_SALE_H, select_);
			numElements_ = sales_.Length;
			numMaxElements_ = numElements_;
			// The shop grid is two columns wide; the row count fills the view below LIST_TOP, for
			// example (290 - 34) / 54 = 4 rows.
			numMaxViewW_ = SHOW_SALE_H / 3;
			numMaxViewH_ = (VIEW_H - LIST_TOP) / LIST_SPAN_V;
			listBoxHeight_ = LIST_H;
			
			space_ = 4;
		}
		
		/// <summary>
		/// The state is set to RUN before the thread starts, so _update never sees THSTATE_NONE
		/// while a request is still running.
		/// </summary>
		public void ThreadStart(int type) {
			threadType_ = type;
			threadState_ = THSTATE_RUN;
			error_ = null;
			threadFrame_ = 0;
			
			th_ = new JThread(this);
			th_.Start();
		}
		
		/// <summary>
		/// Runs on the worker thread. Any exception turns into THSTATE_FAILURE with its text in
		/// error_, and th_ is cleared when it finishes either way.
		/// </summary>
		public void Run() {
			threadBeginTime_ = JSystem.CurrentTimeMillis();
			try {
				BririlinService service = BririlinService.GetInstance();
				MyBilling purchaseMonitor = MyBilling.GetInstance();
				
				if (threadType_ == THTYPE_GETLIST) {
					purchaseMonitor.UpdateBillingItems(true);
					
					// For the shop, queued apply tasks are also refreshed, and a failure there
					// does not fail the list fetch.
					if (type_ == TYPE_SHOP) {
						try { 
							purchaseMonitor.UpdateApplyTask(true);
						} catch (Exception ) {
						}
					}
				} else if (threadType_ == THTYPE_PURCHASE) {
					purchaseMonitor.LaunchPurchaseFlow(item_);
				} else if (threadType_ == THTYPE_GIFT) {
					gift_ = service.ConnectGift(password_);
				}

				threadState_ = THSTATE_SUCCESS;
				
			} catch (Exception ex) {
				error_ = ex.ToString();
				threadState_ = THSTATE_FAILURE;
			} finally {
				th_ = null;
			}
		}
		
		public static void DrawLine(Graphics g, int x1, int y1, int x2, int y2, int color) {
			g.SetColor(color);
			g.DrawLine(x1, y1, x2, y2, 1);
		}
		/// <summary>
		/// Draws a dashed line made of 1 px segments every 3 px from x1 up to x2.
		/// </summary>
		public static void DrawDotLine(Graphics g, int x1, int y1, int x2, int y2, int color) {
			g.SetColor(color);
			for (int x = x1 ; x < x2 ; x += 3) {
				g.DrawLine(x, y1, x + 1, y2, 1);
			}
		}
		
		public static void DrawRect(Graphics g, int x, int y, int width, int height, int color) {
			g.SetColor(color);
			g.DrawRect(x, y, width, height);
		}
		
		/// <summary>
		/// The second colour is drawn as an inner border 1 px inside the first; FillRect3 and
		/// FillRect4 go on the same way with a fill in the middle.
		/// </summary>
		public static void DrawRect2(Graphics g, int x, int y, int width, int height, int color1, int color2) {
			g.SetColor(color1);
			g.DrawRect(x, y, width, height);
			g.SetColor(color2);
			g.DrawRect(x+1, y+1, width-2, height-2);
		}

		public static void DrawRect3(Graphics g, int x, int y, int width, int height, int color1, int color2, int color3) {
			g.SetColor(color1);
			g.DrawRect(x, y, width, height);
			
			g.SetColor(color2);
			g.DrawRect(x+1, y+1, width-2, height-2);
			
			g.SetColor(color3);
			g.DrawRect(x+2, y+2, width-4, height-4);
		}
		
		public static void FillRect(Graphics g, int x, int y, int width, int height, int color) {
			g.SetColor(color);
			g.FillRect(x, y, width, height);
		}
		
		public static void FillRect2(Graphics g, int x, int y, int width, int height, int color1, int color2) {
			DrawRect(g, x, y, width-1, height-1, color1);
			FillRect(g, x+1, y+1, width-2, height-2, color2);
		}

		public static void FillRect3(Graphics g, int x, int y, int width, int height, int color1, int color2, int color3) {
			DrawRect(g, x, y, width - 1, height - 1, color1);
			DrawRect(g, x + 1, y + 1, width - 3, height - 3, color2);
			FillRect(g, x + 2, y + 2, width - 4, height - 4, color3);
		}
		
		public static void FillRect4(Graphics g, int x, int y, int width, int height, int color1, int color2, int color3, int color4) {
			DrawRect(g, x, y, width-1, height-1, color1);
			DrawRect(g, x+1, y+1, width-3, height-3, color2);
			DrawRect(g, x+2, y+2, width-5, height-5, color3);

			FillRect(g, x+3, y+3, width-6, height-6, color4);
		}

		public static void FillRectShadow(Graphics g, int x, int y, int width, int height, int color1, int color2, int color3) {
			DrawRect(g, x, y, width - 1, height - 1, color1);
			// 下線
			DrawLine(g, x + 1, y + (height - 2), x + (width - 2), y + (height - 2), color2);
			// 右線
			DrawLine(g, x + (width - 2), y + 1, x + (width - 2), y + (height - 2), color2);
			FillRect(g, x + 1, y + 1, width-3, height-3, color3);
		}
		
		public static void DrawObi(Graphics g, int x, int y, int width, int height, int color1, int color2) {
			FillRect(g, x, y, width, 1, color1);
			FillRect(g, x, y+1, width, height-2, color2);
			FillRect(g, x, y+height-1, width, 1, color1);
		}

		/// <summary>
		/// Fills a w by h area in 4-pixel bands; each band changes colour by one step, and sy
		/// shifts where the colour run starts.
		/// </summary>
		public static void DrawGradation(Graphics g, int dx, int dy, int sx, int sy, int w, int h, int sr, int sg, int sb, int dr, int dg, int db) {
			if (w <= 0 || h <= 0) {
				return;
			}
			
			int x = dx;
			int y = dy;
			int ex = dx + w;
			int ey = dy + h;
			
			// The colour changes in h / 4 + 1 steps; for example h 16 and red from 0 to 100 gives
			// 20 per band.
			double dr0 = (double)(dr - sr) / (h / 4 + 1);
			double dg0 = (double)(dg - sg) / (h / 4 + 1);
			double db0 = (double)(db - sb) / (h / 4 + 1);
			
			// The start colour is advanced by sy / 4 steps so a gradation can be drawn starting
			// part way through.
			double cr = sr + ((sy / 4) * dr0);
			double cg = sg + ((sy / 4) * dg0);
			double cb = sb + ((sy / 4) * db0);
			
			while (y < ey) {
				cr = cr > 255 ? 255 : cr;
				cr = cr < 0 ? 0 : cr;
				cg = cg > 255 ? 255 : cg;
				cg = cg < 0 ? 0 : cg;
				cb = cb > 255 ? 255 : cb;
				cb = cb < 0 ? 0 : cb;
				
				g.SetColor(Graphics.GetColorOfRGB((int)cr, (int)cg, (int)cb));
				int SFT = 0;
				// The first band is sy % 4 rows tall when sy is not a multiple of 4, and the last
				// band is cut at the bottom edge.
				if (y == dy && sy % 4 != 0) {
					SFT = sy % 4;
				} else if (y + 4 > ey) {
					SFT = ey-y;
				} else {
					SFT = 4;
				}
				g.FillRect(x, y, w, SFT);
				y += SFT;
				
				cr += dr0;
				cg += dg0;
				cb += db0;
			}
		}
		
		// 3桁ごとにカンマで区切った文字列を返す
		public static String Comma(long value) {
			// Sign is removed first and added back after grouping; for example -1234567 becomes
			// "-1,234,567".
			bool negative = value < 0;
			if (negative) {
				value = -value;
			}
			
			String digits = "" + value;
			String text = "";
			
			int count = 0;
			// Walks digits from the right and puts a comma before every third digit already
			// placed.
			for (int i = digits.Length - 1 ; i >= 0 ; --i) {
				if (count > 0 && count % 3 == 0) {
					text = ',' + text;
				}
				text = digits.CharAt(i) + text;
				++count;
			}
			if (negative) {
				text = "-" + text;
			}
			
			return text;
		}

		/// <summary>
		/// Draws one frame of the ad-off sprite scaled into the given rectangle; returns null if
		/// the resource is missing or any step throws.
		/// </summary>
		public static int[] DrawAdOffButtoan(Graphics g, int dx, int dy, int dw, int dh, int frame) {
			try {
				LoadResource();
				int[] charaSpr = resBilling_.seb[RESBILLING_SEB_AD_OFF].GetSprite(frame, 0);
				g.DrawScaledImage(resBilling_.img[charaSpr[1]], dx, dy, dw, dh, charaSpr[2], charaSpr[3], charaSpr[4], charaSpr[5]);
				// The returned array is the shared static buffer, not a new array.
				int[] result = drawAdOffButtoan_result;
				result[IND_X] = dx;
				result[IND_Y] = dy;
				result[IND_W] = dw;
				result[IND_H] = dh;
				return result;	
			} catch(Exception ) {
				return null;
			}
		}
		
		public override int GetHashCode() {
			return base.GetHashCode();
		}
		
		/// <summary>
		/// onDraw中に呼び出すことで、その描画範囲にリストスクロールのタッチを登録する。
		/// x,y,w,hがリストの親となる範囲<br>
		/// x,yはリストの親となる範囲の左上座標<br>
		/// wはリストの親となる範囲の幅(1ページ分)<br>
		/// hはリストの親となる範囲の高さ(1ページ分)<br>
		/// topYは上部余白(リストビュー以外の固定部分の高さ)<br>
		/// areaHは全体のリストビューの高さ<br>
		/// indexは要素のインデックス
		/// </summary>
		internal void AddScrollListTouch(Graphics g, int x, int y, int w, int h, int topY, int areaH, int index) {
			AddScrollListTouch(g, x, y, w, h, topY, areaH, index, 5);
		}
		
		/// <summary>
		/// onDraw中に呼び出すことで、その描画範囲にリストスクロールのタッチを登録する。
		/// x,y,w,hがリストの親となる範囲
		/// x,yはリストの親となる範囲の左上座標
		/// wはリストの親となる範囲の幅(1ページ分)
		/// hはリストの親となる範囲の高さ(1ページ分)
		/// topYは上部余白(リストビュー以外の固定部分の高さ)
		/// areaHは全体のリストビューの高さ
		/// indexは要素のインデックス
		/// </summary>
		internal void AddScrollListTouch(Graphics g, int x, int y, int w, int h, int topY, int areaH, int index, int flag) {
			AddScrollListTouch(g, x, y, w, h, topY, areaH, index, flag, 131072);
		}
		
		/// <summary>
		/// onDraw中に呼び出すことで、その描画範囲にリストスクロールのタッチを登録する。
		/// x,y,w,hがリストの親となる範囲
		/// x,yはリストの親となる範囲の左上座標
		/// wはリストの親となる範囲の幅(1ページ分)
		/// hはリストの親となる範囲の高さ(1ページ分)
		/// topYは上部余白(リストビュー以外の固定部分の高さ)
		/// areaHは全体のリストビューの高さ
		/// indexは要素のインデックス
		/// </summary>
		internal void AddScrollListTouch(Graphics g, int x, int y, int w, int h, int topY, int areaH, int index, int flag, int value) {
			AddScrollListTouch(g, x, y, w, h, topY, areaH, index, flag, value, GameView.ID_LIST);
		}
		
		/// <summary>
		/// onDraw中に呼び出すことで、その描画範囲にリストスクロールのタッチを登録する。
		/// x,y,w,hがリストの親となる範囲
		/// x,yはリストの親となる範囲の左上座標
		/// wはリストの親となる範囲の幅(1ページ分)
		/// hはリストの親となる範囲の高さ(1ページ分)
		/// topYは上部余白(リストビュー以外の固定部分の高さ)
		/// areaHは全体のリストビューの高さ
		/// indexは要素のインデックス
		/// </summary>
		internal void AddScrollListTouch(Graphics g, int x, int y, int w, int h, int topY, int areaH, int index, int flag, int value, int id) {
			// Adds nothing while a drag has turned element taps off.
			if (!listTouchComponentEnable_) return;
			
			int SCRWI = w;
			int SCRHT = h;
			
			// Cuts the element's touch area to the list band from topY - 2 to topY + areaH + 2;
			// for example topY 34, y 20 and h 50 gives y 32 and height 38.
			int btmOver = (y - (topY - 2));
			int upOver = (y + h - (topY - 2 + areaH + 4));
		
			if (btmOver < 0) {
				y = topY - 2;
				SCRHT += btmOver;
			} else if (upOver > 0) {
				SCRHT -= upOver;
			}
			
			if (SCRHT > 0) {
				GameView.AddTouch(g, id, x, y, SCRWI, SCRHT, value | index, TouchOption.Create().Flag(flag).Margin(0, 0, 0, 0));
			}
		}
		
		/// <summary>
		/// onDraw中に呼び出すことで、その描画範囲にリストスクロールのタッチを登録する。
		/// x,y,w,hがリストの親となる範囲
		/// x,yはリストの親となる範囲の左上座標
		/// wはリストの親となる範囲の幅(1ページ分)
		/// hはリストの親となる範囲の高さ(1ページ分)
		/// leftは左余白(リストビュー以外の固定部分の幅)
		/// areaWは全体のリストビューの幅
		/// indexは要素のインデックス
		/// </summary>
		public void AddScrollListTouchH(Graphics g, int x, int y, int w, int h, int left, int areaW, int index) {
			AddScrollListTouchH(g, x, y, w, h, left, areaW, index, 5);
		}
		
		/// <summary>
		/// onDraw中に呼び出すことで、その描画範囲にリストスクロールのタッチを登録する。
		/// x,y,w,hがリストの親となる範囲
		/// x,yはリストの親となる範囲の左上座標
		/// wはリストの親となる範囲の幅(1ページ分)
		/// hはリストの親となる範囲の高さ(1ページ分)
		/// leftは左余白(リストビュー以外の固定部分の幅)
		/// areaWは全体のリストビューの幅
		/// indexは要素のインデックス
		/// </summary>
		public void AddScrollListTouchH(Graphics g, int x, int y, int w, int h, int left, int areaW, int index, int flag) {
			AddScrollListTouchH(g, x, y, w, h, left, areaW, index, flag, 131072);
		}
		
		/// <summary>
		/// onDraw中に呼び出すことで、その描画範囲にリストスクロールのタッチを登録する。
		/// x,y,w,hがリストの親となる範囲
		/// x,yはリストの親となる範囲の左上座標
		/// wはリストの親となる範囲の幅(1ページ分)
		/// hはリストの親となる範囲の高さ(1ページ分)
		/// leftは左余白(リストビュー以外の固定部分の幅)
		/// areaWは全体のリストビューの幅
		/// indexは要素のインデックス
		/// </summary>
		public void AddScrollListTouchH(Graphics g, int x, int y, int w, int h, int left, int areaW, int index, int flag, int value) {
			AddScrollListTouchH(g, x, y, w, h, left, areaW, index, flag, value, GameView.ID_LIST);
		}
		
		/// <summary>
		/// 条件を満たす場合、横スクロールのタッチを登録する。
		/// x,y,w,hがリストの親となる範囲
		/// x,yはリストの親となる範囲の左上座標
		/// wはリストの親となる範囲の幅(1ページ分)
		/// hはリストの親となる範囲の高さ(1ページ分)
		/// leftは左余白(リストビュー以外の固定部分の幅)
		/// areaWは全体のリストビューの幅
		/// indexは要素のインデックス
		/// </summary>
		public void AddScrollListTouchH(Graphics g, int x, int y, int w, int h, int left, int areaW, int index, int flag, int value, int id) {
			// Horizontal version of AddScrollListTouch: the element's touch width is cut to the
			// band from left - 2 to left + areaW + 2.
			if (!listTouchComponentEnable_) return;
			
			int SCRWI = w;
			int SCRHT = h;
			
			int btmOver = (x - (left - 2));
			int upOver = (x + w - (left - 2 + areaW + 4));
		
			if (btmOver < 0) {
				x = left - 2;
				SCRWI += btmOver;
			} else if (upOver > 0) {
				SCRWI -= upOver;
			}
			
			if (SCRWI > 0) {
				GameView.AddTouch(g, id, x, y, SCRWI, SCRHT, value | index, TouchOption.Create().Flag(flag).Margin(0, 0, 0, 0));
			}
		}
		
		/// <summary>
		/// 上下方向にスクロールする。
		/// </summary>
		internal int ScrollList(int h, int space) {
			return ScrollList(h, space, false, true);
		}
		
		/// <summary>
		/// 上下方向にスクロールする。
		/// </summary>
		internal int ScrollList(int h, int space, bool forceScroll) {
			return ScrollList(h, space, forceScroll, true);
		}
		
		/// <summary>
		/// 上下方向にスクロールする。
		/// </summary>
		internal int ScrollList(int h, int space, bool forceScroll,
				bool keyEnable) {
			// Called each frame; it does nothing unless this form is on top, and the return value
			// is always 0.
			int consumeTouch = 0;
			if (!apdat_.IsTopForm(this)) {
				return consumeTouch;
			}
			
			if (!view_.IsTouch()) {
				overTouchScroll_ = (overTouchScroll_ * 70) / 100;
			}
			
			this.listBoxHeight_ = h;
			this.space_ = space;
			int cellHeight = h + space;
			int viewHeight = h * numMaxViewH_
					+ space * (numMaxViewH_ - 1);
			int areaHeight = h * GetLinesNum()
					+ space * (GetLinesNum() - 1);
			
			// listViewH_ can make the visible height smaller than the computed one, but only when
			// the whole list is taller.
			if (listViewH_ != -1 && listViewH_ < areaHeight) {
				viewHeight = listViewH_;
			}
			
			// The page is read from touchScroll_ before this frame's fling is applied.
			int currentPage = JMath.Abs(touchScroll_) / cellHeight;
			
			// Example: speed 6 moves the list 6 px and leaves speed 5; next frame it moves 5 px
			// and leaves about 4.17; the fractions build up in touchScrollDecimal_.
			if (touchScrollSpeed_ != 0) {
				touchScrollDecimal_ += touchScrollSpeed_;
				
				touchScrollSpeed_ /= 1.2f;
				if (JMath.Abs(touchScrollSpeed_) < 0.5f) {
					touchScrollSpeed_ = 0;
				}
				
				int touchScrollDecimal = (int)touchScrollDecimal_;
				touchScrollDecimal_ -= touchScrollDecimal;
				touchScroll_ -= touchScrollDecimal;
			}
			
			// scrollValue_ is set from the page, kept between 0 and numElements_ - numMaxViewH_.
			scrollValue_ = AppData.Clamp(currentPage, 0,
					numElements_ - numMaxViewH_);
			
			
		
			int nearEdgeH = areaHeight - viewHeight;
			if (GetLinesNum() < numMaxViewH_) {
				nearEdgeH = 0;
			}
			
			//☆touchscrollは必ず0以下になる
			touchScroll_ = AppData.Clamp(touchScroll_, -nearEdgeH, 0);
			
			// The scroll bar timer restarts while flinging in the positive direction, dragging, or
			// holding up or down, and otherwise counts towards 10.
			if (touchScrollSpeed_ > 0 || touchDragCamera_ ||
					(keyEnable && (
							canvas_.CheckKeyState(KEY_DOWN)
							|| canvas_.CheckKeyState(KEY_UP)
							))) {
				scrollBarFrame_ = -10;
			} else {
				scrollBarFrame_++;
				if (scrollBarFrame_ > 10) {
					scrollBarFrame_ = 10;
				}
			}
			return consumeTouch;
		}
		
		/// <summary>
		/// 左右方向にスクロールする。
		/// </summary>
		internal int ScrollListH(int w, int space) {
			return ScrollListH(w, space, false, true);
		}
		
		/// <summary>
		/// 左右方向にスクロールする。
		/// </summary>
		internal int ScrollListH(int w, int space, bool forceScroll) {
			return ScrollListH(w, space, forceScroll, true);
		}
		
		/// <summary>
		/// 左右方向にスクロールする。
		/// </summary>
		public int ScrollListH(int w, int space, bool forceScroll,
				bool keyEnable) {
			int consumeTouch = 0;
			if (!apdat_.IsTopForm(this)) {
				return consumeTouch;
			}
			
			if (!view_.IsTouch()) {
				overTouchScroll_ = (overTouchScroll_ * 70) / 100;
			}
			
			this.listBoxWidth_ = w;
			this.space_ = space;
			int cellWidth = w + space;
			int viewWidth = w * numMaxViewW_
					+ space * (numMaxViewW_ - 1);
			int areaWidth = w * GetColumnNum()
					+ space * (GetColumnNum() - 1);
			
			if (listViewW_ != -1 && listViewW_ < areaWidth) {
				viewWidth = listViewW_;
			}
			
			int currentPage = JMath.Abs(touchScroll_) / cellWidth;
			
			if (touchScrollSpeed_ != 0) {
				touchScrollDecimal_ += touchScrollSpeed_;
				
				touchScrollSpeed_ /= 1.2f;
				if (JMath.Abs(touchScrollSpeed_) < 0.5f) {
					touchScrollSpeed_ = 0;
				}
				
				int touchScrollDecimal = (int)touchScrollDecimal_;
				touchScrollDecimal_ -= touchScrollDecimal;
				touchScroll_ -= touchScrollDecimal;
			}
			
			scrollValue_ = AppData.Clamp(currentPage, 0,
					numElements_ - numMaxViewW_);

			int nearEdgeW = areaWidth - viewWidth;
			if (GetColumnNum() < numMaxViewW_) {
				nearEdgeW = 0;
			}
			
			touchScroll_ = AppData.Clamp(touchScroll_, -nearEdgeW, 0);
			
			if (touchScrollSpeed_ > 0 || touchDragCamera_ ||
					(keyEnable && (
							canvas_.CheckKeyState(KEY_LEFT)
							|| canvas_.CheckKeyState(KEY_RIGHT)))) {
				scrollBarFrame_ = -10;
			} else {
				scrollBarFrame_++;
				if (scrollBarFrame_ > 10) {
					scrollBarFrame_ = 10;
				}
			}
			return consumeTouch;
		}
		
		/// <summary>
		/// Number of rows, rounded up; for example 5 items in 2 columns gives 3. Returns 0 when
		/// there are no columns.
		/// </summary>
		internal int GetLinesNum() {
			if (numMaxViewW_ == 0) return 0;

			int d = numMaxElements_ / numMaxViewW_;
			if (numMaxElements_ % numMaxViewW_ > 0) d++;
			
			return d;
		}
		
		/// <summary>
		/// Number of columns, rounded up by the number of visible rows; returns 0 when there are no
		/// rows.
		/// </summary>
		internal int GetColumnNum() {
			if (numMaxViewH_ == 0) return 0;
			
			int d = numMaxElements_ / numMaxViewH_;
			if (numMaxElements_ % numMaxViewH_ > 0) d++;
			
			return d;
		}
	}
}
