using kairo.common.cfg;
using kairo.unity.io;
using kairo.unity.ui;
using kairo.unity.util;
using surface;
using form;
using game;
using data;
using java.lang;
using java.util;
using UnityEngine;
using Graphics = kairo.unity.ui.Graphics;

#if UNITY_IPHONE && !UNITY_EDITOR
#endif

namespace main
{
	public partial class AppData : SaveRecorder
	{
		/// <summary>
		/// ノーマル装備一覧を取得
		/// </summary>
		/// <param name="star">表示する装備の星。-1で全部</param>
		public Vector<StageItemData> GetNormalItemList(int star)
		{
			var self = this;
			var list = new Vector<StageItemData>();
			for (var i = 0; i < self.stageItemData_.Length; i++)
			{
				if (self.stageItemData_[i] == null) continue;
				if (self.stageItemData_[i].type_ != 1) continue;
				if (self.stageItemData_[i].purchaseType_ != 0) continue;

				if (star != -1 && self.stageItemData_[i].level_ != star) continue;
	
				list.AddElement(self.stageItemData_[i]);
			}
			return list;
		}

		/// <summary>
		/// 星の確率に応じてランダムにキャラクターを取得
		/// </summary>
		/// <param name="ary_keisuu">星による確率</param>
		/// <param name="ary_star">キャラクターの星（未使用）</param>
		/// <param name="star">星指定</param>
		public Character GetRandomRareCharacter(int[] ary_keisuu, int[] ary_star, int star = -1)
		{
			var self = this;

			var total = 0;
			for (var i = 0; i < ary_keisuu.Length; i++)
			{
				if (star != -1 && star != CHARA_STAR[i]) continue;// 指定星のみ
				total += ary_keisuu[i];
			}

			var random = self.Random(total);
			total = 0;
			for (var i = 0; i < ary_keisuu.Length; i++)
			{
				if (star != -1 && star != CHARA_STAR[i]) continue;// 指定星のみ

				total += ary_keisuu[i];
				if (random < total)
				{
					var list = self.GetRareCharacterList(CHARA_STAR[i]);
					if (list.Size() > 0)
					{
						var index = self.Random(list.Size());
						return (Character) list.ElementAt(index);
					}
				}
			}

			var start = self.Random(ary_keisuu.Length);
			for (var i = 0; i < ary_keisuu.Length; i++)
			{
				// ランダムな位置からスタートし、存在する星のリストから取る
				var index = (i + start) % ary_keisuu.Length;
				var list = self.GetRareCharacterList(CHARA_STAR[index]);
				if (list.Size() > 0)
				{
					var index_ = self.Random(list.Size());
					return (Character) list.ElementAt(index_);
				}
			}

			// 現在全キャラ所持しているなどの事情で、キャラがない
			return null;
		}

		/// <summary>
		/// 星の確率に応じてランダムに強化スキルを取得
		/// </summary>
		/// <param name="ary_keisuu">星による確率（未使用）</param>
		/// <param name="ary_star">アイテムの星（未使用）</param>
		/// <param name="star">星指定</param>
		public StageItemData GetRandomRareItemSkill(int[] ary_keisuu, int[] ary_star, int star = -1)
		{
			var self = this;

			var total = 0;
			for (var i = 0; i < ITEM_KEISUU.Length; i++)
			{
				if (star != -1 && star != AppData.ITEM_STAR[i]) continue;// 指定星のみ
				total += ITEM_KEISUU[i];
			}

			var random = self.Random(total);
			total = 0;
			for (var i = 0; i < ITEM_KEISUU.Length; i++)
			{
				if (star != -1 && star != AppData.ITEM_STAR[i]) continue;// 指定星のみ

				total += ITEM_KEISUU[i];
				if (random < total)
				{
					var list = self.GetItemSkillList(AppData.ITEM_STAR[i]);
					if (list.Size() > 0)
					{
						var index = self.Random(list.Size());
						return (StageItemData) list.ElementAt(index);
					}
				}
			}

			var start = self.Random(ITEM_KEISUU.Length);
			for (var i = 0; i < ITEM_KEISUU.Length; i++)
			{
				// ランダムな位置からスタートし、存在する星のリストから取る
				var index = (i + start) % ITEM_KEISUU.Length;
				var list = self.GetItemSkillList(AppData.ITEM_STAR[index]);
				if (list.Size() > 0)
				{
					var index_ = self.Random(list.Size());
					return (StageItemData) list.ElementAt(index_);
				}
			}

			return null;
		}

		/// <summary>
		/// 星の確率に応じてランダムに強化能力を取得
		/// </summary>
		/// <param name="ary_keisuu">星による確率</param>
		/// <param name="ary_star">アイテムの星</param>
		/// <param name="star">星指定</param>
		public StageItemData GetRandomRareItemNouryoku(int[] ary_keisuu, int[] ary_star, int star = -1)
		{
			var self = this;

			var total = 0;
			for (var i = 0; i < ary_keisuu.Length; i++)
			{
				if (star != -1 && star != ary_star[i]) continue;// 指定星のみ
				total += ary_keisuu[i];
			}

			var random = self.Random(total);
			total = 0;
			for (var i = 0; i < ary_keisuu.Length; i++)
			{
				if (star != -1 && star != ary_star[i]) continue;// 指定星のみ

				total += ary_keisuu[i];
				if (random < total)
				{
					var list = self.GetItemNouryokuList(ary_star[i]);
					if (list.Size() > 0)
					{
						var index = self.Random(list.Size());
						return (StageItemData) list.ElementAt(index);
					}
				}
			}

			var start = self.Random(ary_keisuu.Length);
			for (var i = 0; i < ary_keisuu.Length; i++)
			{
				// ランダムな位置からスタートし、存在する星のリストから取る
				var index = (i + start) % ary_keisuu.Length;
				var list = self.GetItemNouryokuList(ary_star[index]);
				if (list.Size() > 0)
				{
					var index_ = self.Random(list.Size());
					return (StageItemData) list.ElementAt(index_);
				}
			}

			return null;
		}

		/// <summary>
		/// 星の確率に応じてランダムにノーマル装備を取得
		/// </summary>
		/// <param name="star">星指定。-1なら指定なし</param>
		public StageItemData GetRandomNormalItem(int star = -1)
		{
			int[] ary_keisuu = {5,     4,     3,     2,     1};
			int[] ary_star   = {1,     2,     3,     4,     5};

			var self = this;

			var total = 0;
			for (var i = 0; i < ary_keisuu.Length; i++)
			{
				if (star != -1 && star != ary_star[i]) continue;// 指定星のみ
				total += ary_keisuu[i];
			}

			var random = self.Random(total);
			total = 0;
			for (var i = 0; i < ary_keisuu.Length; i++)
			{
				if (star != -1 && star != ary_star[i]) continue;// 指定星のみ

				total += ary_keisuu[i];
				if (random < total)
				{
					var list = self.GetNormalItemList(ary_star[i]);
					if (list.Size() > 0)
					{
						var index = self.Random(list.Size());
						return (StageItemData) list.ElementAt(index);
					}
				}
			}

			var start = self.Random(ary_keisuu.Length);
			for (var i = 0; i < ary_keisuu.Length; i++)
			{
				// ランダムな位置からスタートし、存在する星のリストから取る
				var index = (i + start) % ary_keisuu.Length;
				var list = self.GetNormalItemList(ary_star[index]);
				if (list.Size() > 0)
				{
					var index_ = self.Random(list.Size());
					return (StageItemData) list.ElementAt(index_);
				}
			}

			return null;
		}


		/// <summary>
		/// 星の確率に応じてランダムにノーマル装備を取得
		/// 指定した星以下を取得
		/// </summary>
		/// <param name="star">星指定。-1なら指定なし</param>
		public StageItemData GetRandomNormalItem2(int star = -1)
		{
			int[] ary_keisuu = {5,     4,     3,     2,     1};
			int[] ary_star   = {1,     2,     3,     4,     5};

			var self = this;

			var total = 0;
			for (var i = 0; i < ary_keisuu.Length; i++)
			{
				if (star != -1 && star < ary_star[i]) continue;// 指定星以下のみ
				total += ary_keisuu[i];
			}

			var random = self.Random(total);
			total = 0;
			for (var i = 0; i < ary_keisuu.Length; i++)
			{
				if (star != -1  && star < ary_star[i]) continue;// 指定星以下のみ

				total += ary_keisuu[i];
				if (random < total)
				{
					var list = self.GetNormalItemList(ary_star[i]);
					if (list.Size() > 0)
					{
						var index = self.Random(list.Size());
						return (StageItemData) list.ElementAt(index);
					}
				}
			}
			
			// 見つからなかったら
			return null;
		}

		
		public void DrawHeyaStar(Graphics g, HeyaData data, int x, int y)
		{
			DrawHeyaStar(g, data.level_, data.levelMax_, x, y);
		}
		
		public void DrawHeyaStar(Graphics g, int level, int max, int x, int y)
		{
			var self = this;
			self.resCom_.seb[RESCOM_SEB_STR_LV_MINI].DrawFrame(g, x, y + 1, self.resCom_.img);
			g.SetRenderMode(0, 0, 255);
			self.resCom_.seb[RESCOM_SEB_STAR_MINI].DrawFrame(g, x + 9, y, self.resCom_.img, 40 + max);
			g.SetRenderMode(0, 255, 0);
			self.resCom_.seb[RESCOM_SEB_STAR_MINI].DrawFrame(g, x + 9, y, self.resCom_.img, 40 + level);
		}

		public int GetResidentLimitNum()
		{
			var self = this;
			var level = (int) self.save_.ints[20];
			foreach (GakkouFloor floor in self.gakkou_.floor_)
			{
				foreach (GakkouFloor.Heya heya in floor.heya_)
				{
					if (!heya.enable_) continue;

					level += heya.data_.bonusResidentNum_ * heya.data_.level_;
				}
			}
			return level;
		}
		
		public int GetFriendLimitNum()
		{
			var self = this;
			var level = 5;
			foreach (GakkouFloor floor in self.gakkou_.floor_)
			{
				foreach (GakkouFloor.Heya heya in floor.heya_)
				{
					if (!heya.enable_) continue;

					level += heya.data_.bonusFriendNum_ * heya.data_.level_;
				}
			}
			return level;
		}
		
		public int GetStaminaRecoverySecond()
		{
			var self = this;
			var second = 0;
			foreach (GakkouFloor floor in self.gakkou_.floor_)
			{
				foreach (GakkouFloor.Heya heya in floor.heya_)
				{
					if (!heya.enable_) continue;

					var s = heya.data_.bonusStaminaKaihukuSecond_ * heya.data_.level_;
					second += s;
				}
			}
			return STAMINA_RECOVERY_SECOND - second;
		}
		
		public int GetElementBonusPercent(int element)
		{
			var self = this;
			var percent = 0;
			foreach (GakkouFloor floor in self.gakkou_.floor_)
			{
				foreach (GakkouFloor.Heya heya in floor.heya_)
				{
					if (!heya.enable_) continue;

					if (element == 0) percent += heya.data_.bonusElement0_ * heya.data_.level_;
					if (element == 1) percent += heya.data_.bonusElement1_ * heya.data_.level_;
					if (element == 2) percent += heya.data_.bonusElement2_ * heya.data_.level_;
					if (element == 3) percent += heya.data_.bonusElement3_ * heya.data_.level_;
				}
			}
			return percent;
		}

		public int GetElementBonusValue(int element)
		{
			var self = this;
			var val = 0;
			foreach (GakkouFloor floor in self.gakkou_.floor_)
			{
				foreach (GakkouFloor.Heya heya in floor.heya_)
				{
					if (!heya.enable_) continue;

					if (element == 0) val += heya.data_.bonusElement0_ * heya.data_.level_;
					if (element == 1) val += heya.data_.bonusElement1_ * heya.data_.level_;
					if (element == 2) val += heya.data_.bonusElement2_ * heya.data_.level_;
					if (element == 3) val += heya.data_.bonusElement3_ * heya.data_.level_;
				}
			}
			return val;
		}

		public int GetItemShopLevel()
		{
			var self = this;
			var percent = 0;
			foreach (GakkouFloor floor in self.gakkou_.floor_)
			{
				foreach (GakkouFloor.Heya heya in floor.heya_)
				{
					if (!heya.enable_) continue;

					if (heya.data_.type_ != 6) continue;

					percent += heya.data_.level_;
				}
			}
			return percent;
		}

		public static void SendAnalytics(string directory, string name)
		{
		    try
		    {
		        var localized = Language.English() ? "en" : "ja";
		        var receivePath = localized + "/" + directory + "/" + name;
		        if (Config.DEBUG)
		        {
		            receivePath = "debug/" + receivePath;
		        }
		        analytics.AnalyticsTracker.TrackPageView(true, receivePath);
		    }
		    catch (System.Exception ignored)
		    {
		    }
		}

		/// <summary>
		/// 広告表示をオフにするか（アイテム課金のボーナス）
		/// </summary>
		public bool IsAdmobOff()
		{
			var self = this;
			if (self.sysSave_ == null) return false;
			if (self.IsSubscriptionBonus()) return true;
		    return (int) self.sysSave_.ints[14] != 0;
		}

		/// <summary>
		/// スタミナ消費をオフにするか（現在保障なし）
		/// </summary>
		public bool IsStaminaOff()
		{
			var self = this;
			if (self.sysSave_ == null) return false;
			return false;
		}

        /// <summary>
        /// 月額課金をしているか
        /// </summary>
        public bool IsSubscriptionBonus()
        {
            if (sysSave_ == null)
            {
                return false;
            }

            var result = false;
            var service = system.BririlinService.GetInstance();
            var billing = system.billing.MyBilling.GetInstance();
            if (service.IsInit())
            {
                result = billing.GetItem(26).CheckProvision();
            }
            if (!result && (int) sysSave_.ints[17] != 0)
            {
                result = true;
            }
            return result;
        }

		/// <summary>
		/// 指定した名前（package)のアプリがインストールされてるかを調べる
		/// </summary>
		/// <returns>true:インストールされてる,false:インストールされていない</returns>
		public static bool CheckInstallAppli(string package_name)
		{
			var installed = (bool) IApplication.GetCurrentApp().RunOnUiThread(
					() =>
        			{
        				try
        				{
        					var unityPlayer = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
        					var activity = unityPlayer.GetStatic<AndroidJavaObject>("currentActivity");
        					var packageManager = activity.Call<AndroidJavaObject>("getPackageManager");
        					var applicationInfo = packageManager.Call<AndroidJavaObject>("getApplicationInfo", package_name, 0);
        					
        					return true;
        				}
        				catch (System.Exception ignored)
        				{
        					return false;
        				}
            		}, true
			);
			
			return installed;
		}

		/// <summary>
		/// 本日は研究ポイントのボーナスを得られる日か。
		/// </summary>
		public bool IsBonusDayResearchPoint()
		{
			return GetDayOfWeek() == 2;
		}
		
		/// <summary>
		/// 本日は合成経験値のボーナスを得られる日か。
		/// </summary>
		public bool IsBonusDayGouseiExp()
		{
			return GetDayOfWeek() == 3;
		}
		
		/// <summary>
		/// 本日はランク経験値のボーナスを得られる日か。
		/// </summary>
		public bool IsBonusDayRankExp()
		{
			return GetDayOfWeek() == 4;
		}

		/// <summary>
		/// 本日は買取価格のボーナスを得られる日か。
		/// </summary>
		public bool IsBonusDayKaitoriKakaku()
		{
			return GetDayOfWeek() == 5;
		}
		
		/// <summary>
		/// 本日はドロップ金額のボーナスを得られる日か。
		/// </summary>
		public bool IsBonusDayDropMoney()
		{
			return GetDayOfWeek() == 6;
		}
		
		/// <summary>
		/// 本日はスタミナ半分のボーナスを得られる日か。
		/// </summary>
		public bool IsBonusDayStaminaHanbun()
		{
			return GetDayOfWeek() == 7;
		}
		
		/// <summary>
		/// 本日は宝箱のボーナスを得られる日か。
		/// </summary>
		public bool IsBonusDayTakarabako()
		{
			return GetDayOfWeek() == 1;
		}

		/// <summary>
		/// 自動セーブのお知らせを表示
		/// </summary>
		/// <param name="g">描画クラス</param>
		public void DrawAutoSaveInfo(Graphics g)
		{
			var self = this;
			self._effAutoSave--;
			if (self._effAutoSave > 0)
			{
				g.SetColor(COLOR_WHITE);
				var y = 2;
				if (g.GetOriginY() == 0) y += self.GetTopBarHeight();
				y += -(self._effAutoSave / 4) % 2;
				DrawStringBold(g, Language.LT("自动保存"), GameView.GetInstance().GetGameWidth() / 2, y , COLOR_RED , COLOR_WHITE, 2, 9);
			}
		}

		/// <summary>
		/// フレンド１人につき再取得までの時間を算出
		/// </summary>
		/// <returns>該当しない場合-1</returns>
		public long GetFriendRecastTime(system.friend.ui.Friend friend)
		{
			var second = -1L;
			for (var i = 0; i < friendRecastTime_.Size(); i++)
			{
				var data = (FriendRecastTime) friendRecastTime_.ElementAt(i);
				if (JLong.ParseLong(friend.friendId_) == data.friendId_)
				{
					second = data.second_;
					break;
				}
			}
			return second;
		}


		public void ChangeResolution ()
		{
			kairo.unity.ui.IApplication app = kairo.unity.ui.IApplication.GetCurrentApp ();
			if ((int)save_.ints [7] == 1) {
				app.SetResolutionScaleRatio (100);
			} else {
				app.SetResolutionScaleRatio (50);
			}
		}

		public class FriendRecastTime
		{
			public long friendId_;
			public long second_;
			public FriendRecastTime()
			{
				this.friendId_ = -1;
				this.second_ = -1;
			}
			public FriendRecastTime(system.friend.ui.Friend friend, long second)
			{
				this.friendId_ = JLong.ParseLong(friend.friendId_);
				this.second_ = second;
			}
			public void AddSecond(long add)
			{
				this.second_ = ClampMin(this.second_ - add, -1);
			}
			public void Serialize(java.io.OutputStream os)
			{
				StreamUtil.WriteLong(os, this.friendId_);
				StreamUtil.WriteLong(os, this.second_);
			}
			public void Deserialize(java.io.InputStream stream)
			{
				this.friendId_ = StreamUtil.ReadLong(stream);
				this.second_ = StreamUtil.ReadLong(stream);
			}
		}

	}
}
