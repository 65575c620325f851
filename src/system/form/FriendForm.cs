using System;

using kairo.common.cfg;
using kairo.unity.io;
using kairo.unity.system;
using kairo.unity.ui;
using kairo.unity.util;

using java.lang;
using java.util;

using form;
using main;
using system.friend;
using system.friend.ui;
using system.panel;

namespace system.form {

	//========================================
	// フレンド
	//========================================
	public class FriendForm : MyFormBase, JRunnable {
		public const int FORMID_FRIEND = 901;

		public const int TYPE_REGIST = 0;			// 名前の登録 (その後 メニュー か friend_ への申請)
		public const int TYPE_MENU = 2;				// フレンドメニュー
		public const int TYPE_INFO = 4;				// friend_ への申請
		public const int TYPE_PLAY_BONUS = 12;		// プレイ時間ボーナス
		public const int TYPE_NEW_FRIEND_BONUS = 14;	// 新しいフレンドのボーナス
		public const int TYPE_READY = 16;			// ゲーム開始前の登録と更新
		public const int TYPE_FRIEND_DATA = 17;		// フレンドの斗士データの更新

		private const int JOB_REGIST = 0;
		private const int JOB_REFRESH = 1;
		private const int JOB_SEARCH = 2;
		private const int JOB_RANDOM = 3;
		private const int JOB_APPLY = 4;
		private const int JOB_APPROVE = 5;
		private const int JOB_REFUSE = 6;
		private const int JOB_READY = 7;
		private const int JOB_DATA = 8;

		private const int TH_NONE = 0;
		private const int TH_RUN = 1;
		private const int TH_SUCCESS = 2;
		private const int TH_FAILURE = 3;

		private const int DLG_NONE = 0;
		private const int DLG_APPLY = 1;
		private const int DLG_APPROVE = 2;

		private const int INPUT_NAME = 1;
		private const int INPUT_ID = 2;

		private static readonly string[] MENU = {
			"好友申请", "ID搜索", "随机寻找", "邀请好友",
		};

		public int type_;
		public Friend friend_;

		private MyFriend myFriend_;
		private JThread th_;
		private int job_;
		private volatile int thState_;
		private int dialogType_;
		private int input_;
		private volatile bool inputDone_;
		private string text_;
		private Friend target_;
		private int select_;
		private int bonus_;

		public FriendForm(int type) : base(FORMID_FRIEND) {
			type_ = type;
			// 毎フレームの確認で重ねて開かないように
			if(type == TYPE_PLAY_BONUS) {
				MyFriend.GetInstance().alreadyCheckPlayTimeBonus_ = true;
			}else if(type == TYPE_NEW_FRIEND_BONUS) {
				MyFriend.GetInstance().alreadyCheckNewFriendBonus_ = true;
			}
		}

		public override string ToString() {
			return "FriendForm:" + type_;
		}

		public override bool Init() {
			base.Init();
			myFriend_ = MyFriend.GetInstance();
			SetSoftLabel(AppData.softLabels_[0], AppData.softLabels_[3], null, null);

			if(type_ == TYPE_MENU && !myFriend_.CheckRegistFriend()) {
				type_ = TYPE_REGIST;
			}
			if(type_ == TYPE_REGIST) {
				Input(INPUT_NAME, BririlinText.LT("名字(全角8字)"), myFriend_.GetFriendName(), 16, 2, null);
			}else if(type_ == TYPE_MENU) {
				Start(JOB_REFRESH);
			}else if(type_ == TYPE_INFO) {
				ConfirmApply(friend_);
			}else if(type_ == TYPE_PLAY_BONUS) {
				bonus_ = myFriend_.GetPlayBonus();
			}else if(type_ == TYPE_NEW_FRIEND_BONUS) {
				bonus_ = myFriend_.PLAY_NEW_FRIEND_BONUS * myFriend_.newFriendList_.Size();
			}else if(type_ == TYPE_READY) {
				Start(JOB_READY);
			}else if(type_ == TYPE_FRIEND_DATA) {
				Start(JOB_DATA);
			}
			return true;
		}

		private void Input(int input, string label, string text, int max, int type, string itemName) {
			input_ = input;
			inputDone_ = false;
			InputPanel panel = new InputPanel(label, text, max, type, itemName);
			panel.Show(canvas_, delegate(string ret) {
				text_ = ret;
				inputDone_ = true;
			});
		}

		private void Start(int job) {
			job_ = job;
			thState_ = TH_RUN;
			th_ = new JThread(this);
			th_.Start();
		}

		private void ConfirmApply(Friend friend) {
			target_ = friend;
			dialogType_ = DLG_APPLY;
			Push(BririlinText.LT("向「<0>」\n发送好友申请吗？", Name(friend)), BririlinText.LT("是\t否"));
		}

		private static string Name(Friend friend) {
			return SecureString.ToString(friend.name_).Replace("\u0008", "");
		}

		//========================================
		// 通信
		//========================================
		public void Run() {
			try {
				string id = target_ != null ? SecureString.ToString(target_.friendId_) : null;
				if(job_ == JOB_REGIST) {
					myFriend_.SetFriendName(text_);
					myFriend_.CgiRegistFriendData();
					myFriend_.RefreshFriendList();
				}else if(job_ == JOB_REFRESH) {
					myFriend_.RefreshFriendList();
				}else if(job_ == JOB_SEARCH) {
					target_ = myFriend_.CgiSearchFriend(text_);
				}else if(job_ == JOB_RANDOM) {
					target_ = myFriend_.UpdateRandomFriend() ? myFriend_.GetRandomFriend() : null;
				}else if(job_ == JOB_APPLY) {
					myFriend_.CgiApplyFriend(id);
				}else if(job_ == JOB_APPROVE) {
					myFriend_.CgiApproveFriend(id);
					myFriend_.RefreshFriendList();
				}else if(job_ == JOB_REFUSE) {
					myFriend_.CgiRefuseFriend(id);
					myFriend_.RefreshFriendList();
				}else if(job_ == JOB_READY) {
					if(myFriend_.CheckRegistFriend()) {
						myFriend_.CgiRegistFriendData();
						myFriend_.RefreshFriendList();
					}
				}else if(job_ == JOB_DATA) {
					if(myFriend_.CheckRegistFriend()) {
						myFriend_.RefreshFriendList();
						Vector<string> ids = new Vector<string>();
						for(int i=0; i<myFriend_.friendList_.Size(); i++) {
							ids.AddElement(SecureString.ToString(((Friend)myFriend_.friendList_.ElementAt(i)).friendId_));
						}
						myFriend_.CgiGetFriendDataList(ids, true);
						KairoBase.GetInstance().Save();
					}
				}
				thState_ = TH_SUCCESS;
			}catch(System.Exception e) {
				if(Config.PRINT) {
					Log.Info(e);
				}
				thState_ = TH_FAILURE;
			}finally {
				th_ = null;
			}
		}

		// 通信の結果
		private bool Finished(bool ok) {
			if(job_ == JOB_READY || job_ == JOB_DATA) {
				result_ = ok ? 0 : 1;
				return Pop();
			}
			if(!ok) {
				if(job_ == JOB_REGIST || job_ == JOB_REFRESH || type_ == TYPE_INFO) {
					Pop();
				}
				return formMan_.Push(MakeErrorDialog(Http.PopErrorText(), null));
			}
			if(job_ == JOB_REGIST) {
				if(friend_ != null) {
					type_ = TYPE_INFO;
					ConfirmApply(friend_);
				}else {
					type_ = TYPE_MENU;
				}
			}else if(job_ == JOB_SEARCH || job_ == JOB_RANDOM) {
				if(target_ == null) {
					return Push(BririlinText.LT("没有找到指定ID的好友。"));
				}
				ConfirmApply(target_);
			}else if(job_ == JOB_APPLY) {
				if(type_ == TYPE_INFO) {
					Pop();
					return formMan_.Push(SubForm.MakeDialog(BririlinText.LT("已发送好友申请。")));
				}
				return Push(BririlinText.LT("已发送好友申请。"));
			}else if(job_ == JOB_APPROVE) {
				return Push(BririlinText.LT("和「<0>」成为了好友。", Name(target_)));
			}
			return true;
		}

		public override bool Update() {
			base.Update();

			if(thState_ == TH_RUN) {
				return true;
			}
			if(thState_ != TH_NONE) {
				bool ok = thState_ == TH_SUCCESS;
				thState_ = TH_NONE;
				return Finished(ok);
			}

			//---------------------------
			// 入力の結果
			//---------------------------
			if(input_ != 0) {
				if(!inputDone_) {
					return true;
				}
				int input = input_;
				input_ = 0;
				if(input == INPUT_NAME) {
					if(text_ == null) {
						return Pop();
					}
					if(!FriendData.IsEffectiveRegistName(text_)) {
						Pop();
						return formMan_.Push(SubForm.MakeDialog(BririlinText.LT("有无法使用的文字")));
					}
					Start(JOB_REGIST);
				}else if(text_ != null && text_.Trim().Length > 0) {
					text_ = text_.Trim();
					if(text_.Equals(myFriend_.GetFriendID())) {
						return Push(BririlinText.LT("这是您的好友ID。"));
					}
					Start(JOB_SEARCH);
				}
				return true;
			}

			//---------------------------
			// ダイアログの結果
			//---------------------------
			if(dialog_ != null) {
				int result = dialog_.result_;
				int dialogType = dialogType_;
				dialog_ = null;
				dialogType_ = DLG_NONE;
				if(dialogType == DLG_APPLY) {
					if(result == 0) {
						Start(JOB_APPLY);
						return true;
					}
					if(type_ == TYPE_INFO) {
						return Pop();
					}
				}else if(dialogType == DLG_APPROVE) {
					if(result == 0) {
						Start(JOB_APPROVE);
					}else if(result == 1) {
						Start(JOB_REFUSE);
					}
				}
				return true;
			}

			//---------------------------
			// ボーナス
			//---------------------------
			if(type_ == TYPE_PLAY_BONUS || type_ == TYPE_NEW_FRIEND_BONUS) {
				if(canvas_.CheckKeyPulse(KEY_DECIDE) || apdat_.IsPushSoftLabel(3)) {
					myFriend_.PlayBonus(bonus_);
					if(type_ == TYPE_PLAY_BONUS) {
						int diff = myFriend_.friSave_.ints[FriendData.FRISAVEI_MINUTE_DIFF].Get() - bonus_ * myFriend_.PLAY_BONUS_INTERVAL_MINUTE;
						if(bonus_ >= myFriend_.PLAY_BONUS_MAX || diff < 0) {
							diff = 0;
						}
						myFriend_.friSave_.ints[FriendData.FRISAVEI_MINUTE_DIFF] = new SecureInt(diff);
					}else {
						myFriend_.newFriendList_.RemoveAllElements();
					}
					KairoBase.GetInstance().Save();
					return Pop();
				}
				return true;
			}

			//---------------------------
			// メニュー
			//---------------------------
			if(type_ == TYPE_MENU) {
				if(canvas_.CheckKeyRepeat(KEY_UP)) {
					select_ = (select_ - 1 + MENU.Length) % MENU.Length;
				}else if(canvas_.CheckKeyRepeat(KEY_DOWN)) {
					select_ = (select_ + 1) % MENU.Length;
				}
				if(canvas_.CheckKeyPulse(KEY_DECIDE)) {
					if(select_ == 0) {
						if(myFriend_.applyList_.Size() == 0) {
							return Push(BririlinText.LT("没有好友申请。"));
						}
						target_ = (Friend)myFriend_.applyList_.ElementAt(0);
						dialogType_ = DLG_APPROVE;
						return Push(BririlinText.LT("「<0>」\n发来了好友申请。", Name(target_)), BririlinText.LT("同意\t拒绝\t保留"));
					}else if(select_ == 1) {
						Input(INPUT_ID, BririlinText.LT("好友的ID"), "", 12, 0, BririlinText.LT("好友的ID ").Trim());
					}else if(select_ == 2) {
						Start(JOB_RANDOM);
					}else {
						FriendData.ActionSendMail(myFriend_.INTRODUCTION_SUBJECT, StringUtil.Replace(myFriend_.INTRODUCTION_TEXT, myFriend_.GetFriendID()));
					}
				}else if(apdat_.IsPushSoftLabel(3)) {
					return Pop();
				}
			}
			return true;
		}

		public override void Draw(Graphics g) {
			base.Draw(g);
			if(thState_ != TH_NONE) {
				ConnectForm.DrawConnect(g);
				return;
			}
			if(type_ == TYPE_MENU) {
				int[] r = DrawWindow(g, 200, 140, BririlinText.LT("好友"), WNDFLAG_BOX);
				int y = r[WNDRET_BOX_TOP] + 10;
				g.SetColor(AppData.COLOR_BLACK);
				g.DrawString(BririlinText.LT("好友ID  <0>", myFriend_.GetFriendID()), 120, y, 2);
				for(int i=0; i<MENU.Length; i++) {
					string text = BririlinText.LT(MENU[i]);
					if(i == 0) {
						text += " (" + myFriend_.applyList_.Size() + ")";
					}
					g.SetColor(i == select_ ? AppData.COLOR_RED : AppData.COLOR_BLACK);
					g.DrawString(text, 120, y + 24 + i * 20, 2);
				}
			}else if(type_ == TYPE_PLAY_BONUS || type_ == TYPE_NEW_FRIEND_BONUS) {
				string title = BririlinText.LT(type_ == TYPE_PLAY_BONUS ? "好友游戏时间奖励" : "新好友奖励");
				int[] r = DrawWindow(g, 200, 80, title, WNDFLAG_BOX);
				g.SetColor(AppData.COLOR_BLACK);
				g.DrawString(BririlinText.LT("获得了<0>张券", bonus_), 120, r[WNDRET_BOX_TOP] + 16, 2);
			}
		}
	}
}
