using java.lang;
using kairo.unity.ui;
using kairo.unity.util;
using main;

namespace data
{
	/// <summary>
	/// キャラクタ (charas.txt の 1 行。タブ区切り)
	/// id, name, type, star, element, seb, bodySize, scale, height, bustupY, panelY, shadow, talk, motion,
	/// specialMotion(IA, 空可), jumpAttack, param(I2: PARAM_* 順に "Lv1の値,Lv最大の値"), gouseiExp(IA: 同), levelInit, levelMax,
	/// lvTableIndex, price, gouseiPrice, sky, jumpHeight, knockbackPiyoPiyo, damageMoveX, kosei,
	/// dropReward(I2: "確率,種類(0なし 1金 2キャラ),値", 空可), flag
	/// </summary>
	public class Character : BaseData
	{
		// パラメータ (Human.GetParam と同じ順)
		public const int PARAM_HP = 0;
		public const int PARAM_MP = 1;
		public const int PARAM_POWER = 2;
		public const int PARAM_DEFENCE = 3;
		public const int PARAM_CHIRYOKU = 4;
		public const int PARAM_SPEED = 5;
		public const int PARAM_COST = 6;
		public const int PARAM_KAIHI = 7;
		public const int PARAM_MEITYUU = 8;
		public const int PARAM_CRITICAL = 9;

		public static readonly string[] PARAM_NAME = { "体力", "气力", "攻击", "防御", "智力", "速度", "COST" };

		// フラグ (1 団体戦, 2 新規ゲーム, 4 居民, 8 ダッシュ不可, 16 投げられない, 32 レア, 64/128/256 は Human の FLAG_TO_GATYA/FLAG_DASH_HIGH/FLAG_FRIEND,
		// 512 強敵, 1024 レア抽選外)
		public const int FLAG_RARE = 32;

		// 体の大きさ別の当たり幅・高さ (等倍)
		static readonly int[][] BODY_SIZE = { new int[]{ 20, 40 }, new int[]{ 28, 48 }, new int[]{ 36, 56 }, new int[]{ 48, 72 } };

		// resBody_ のアニメ番号 (seb_ からの差。各向き 2 つ: 右, 左)
		const int SEB_WALK = 0;
		const int SEB_WAIT = 2;
		const int SEB_DAMAGE = 4;
		const int SEB_KNOCK_BACK = 6;
		const int SEB_PIYOPIYO = 8;
		const int SEB_STAND_UP = 10;
		const int SEB_THROWN = 12;
		// 影 (resBody_。フレームは shadow_)
		const int SEB_SHADOW = 62;

		public int sort_;
		public string name_;
		public int type_;
		public int star_;
		public int element_;
		public int seb_;
		public int bodySize_;
		public int scale_;
		public int height_;
		public int bustupY_;
		public int panelY_;
		public int shadow_;
		public int talk_;
		public int motion_;
		public int[] specialMotion_;
		public int jumpAttack_;
		public int[][] param_;
		public int[] gouseiExp_;
		public int levelInit_;
		public int levelMax_;
		public int lvTableIndex_;
		public int price_;
		public int gouseiPrice_;
		public int sky_;
		public int jumpHeight_;
		public int knockbackPiyoPiyo_;
		public int damageMoveX_;
		public int kosei_;
		public int[][] dropReward_;
		public int state_;

		public Character()
		{
		}

		public Character(int no, string src)
		{
			sort_ = no;
			Load(src);
		}

		public void Load(string src)
		{
			int i = 0;
			string[] s = StringUtil.Split(src, "\t");

			id_ = JInteger.ParseInt(s[i++]);
			name_ = s[i++];
			type_ = JInteger.ParseInt(s[i++]);
			star_ = JInteger.ParseInt(s[i++]);
			element_ = JInteger.ParseInt(s[i++]);
			seb_ = JInteger.ParseInt(s[i++]);
			bodySize_ = JInteger.ParseInt(s[i++]);
			scale_ = JInteger.ParseInt(s[i++]);
			height_ = JInteger.ParseInt(s[i++]);
			bustupY_ = JInteger.ParseInt(s[i++]);
			panelY_ = JInteger.ParseInt(s[i++]);
			shadow_ = JInteger.ParseInt(s[i++]);
			talk_ = JInteger.ParseInt(s[i++]);
			motion_ = JInteger.ParseInt(s[i++]);
			specialMotion_ = s[i].Length == 0 ? new int[0] : AppData.GetIntArray(s[i]);
			i++;
			jumpAttack_ = JInteger.ParseInt(s[i++]);
			param_ = AppData.GetInt2Array(s[i++]);
			gouseiExp_ = AppData.GetIntArray(s[i++]);
			levelInit_ = JInteger.ParseInt(s[i++]);
			levelMax_ = JInteger.ParseInt(s[i++]);
			lvTableIndex_ = JInteger.ParseInt(s[i++]);
			price_ = JInteger.ParseInt(s[i++]);
			gouseiPrice_ = JInteger.ParseInt(s[i++]);
			sky_ = JInteger.ParseInt(s[i++]);
			jumpHeight_ = JInteger.ParseInt(s[i++]);
			knockbackPiyoPiyo_ = JInteger.ParseInt(s[i++]);
			damageMoveX_ = JInteger.ParseInt(s[i++]);
			kosei_ = JInteger.ParseInt(s[i++]);
			dropReward_ = s[i].Length == 0 ? new int[0][] : AppData.GetInt2Array(s[i]);
			i++;
			flag_ = JInteger.ParseInt(s[i++]);
		}

		public void ChangeState(int state)
		{
			state_ = state;
		}

		public bool IsRare()
		{
			return Check(FLAG_RARE);
		}

		public int GetStarHyouzi()
		{
			return star_;
		}

		// Lv1 の値から初期 Lv 上限の値まで直線で伸びる
		int Calc(int[] v, int lv)
		{
			if (levelMax_ <= 1) {
				return v[0];
			}
			return v[0] + (v[1] - v[0]) * (lv - 1) / (levelMax_ - 1);
		}

		public int GetParam(int p, int lv)
		{
			return Calc(param_[p], lv);
		}

		public int GetHpMax(int lv) { return GetParam(PARAM_HP, lv); }
		public int GetMpMax(int lv) { return GetParam(PARAM_MP, lv); }
		public int GetPower(int lv) { return GetParam(PARAM_POWER, lv); }
		public int GetDefence(int lv) { return GetParam(PARAM_DEFENCE, lv); }
		public int GetChiryoku(int lv) { return GetParam(PARAM_CHIRYOKU, lv); }
		public int GetSpeed(int lv) { return GetParam(PARAM_SPEED, lv); }
		public int GetCostMax(int lv) { return GetParam(PARAM_COST, lv); }
		public int GetKaihi(int lv) { return GetParam(PARAM_KAIHI, lv); }
		public int GetMeityuu(int lv) { return GetParam(PARAM_MEITYUU, lv); }
		public int GetCritical(int lv) { return GetParam(PARAM_CRITICAL, lv); }

		public int GetGouseiExp(int lv)
		{
			return Calc(gouseiExp_, lv);
		}

		public int GetLevelMaxSyoki()
		{
			return levelMax_;
		}

		// 部屋のボーナスを足した Lv 上限
		public int GetLevelMax()
		{
			AppData apdat = AppData.GetInstance();
			int level = levelMax_;
			// タイトル画面ではまだ学校がない
			if (apdat.gakkou_ == null) {
				return level;
			}
			foreach (game.GakkouFloor floor in apdat.gakkou_.floor_) {
				foreach (game.GakkouFloor.Heya heya in floor.heya_) {
					if (heya == null || !heya.enable_) continue;
					level += heya.data_.bonusLevelMax_ * heya.data_.level_;
				}
			}
			return level;
		}

		public int GetScale()
		{
			return scale_;
		}

		public int GetBodyWidth()
		{
			return BODY_SIZE[bodySize_][0] * scale_ / 100;
		}

		public int GetBodyHeight()
		{
			return BODY_SIZE[bodySize_][1] * scale_ / 100;
		}

		public int GetJumpAttack()
		{
			return jumpAttack_;
		}

		public int GetDamageMoveX()
		{
			return damageMoveX_;
		}

		public int GetSebWalk() { return seb_ + SEB_WALK; }
		public int GetSebWait() { return seb_ + SEB_WAIT; }
		public int GetSebDamage() { return seb_ + SEB_DAMAGE; }
		public int GetSebKnockBack() { return seb_ + SEB_KNOCK_BACK; }
		public int GetSebPiyoPiyo() { return seb_ + SEB_PIYOPIYO; }
		public int GetSebStandUp() { return seb_ + SEB_STAND_UP; }
		public int GetSebThrown() { return seb_ + SEB_THROWN; }

		// 攻撃モーション ([確率, 攻撃ID] の並び)
		public int[][] GetAttackMotionArray(bool far)
		{
			MotionData m = AppData.GetInstance().motionData_[motion_];
			return far ? m.attackMotionFar_ : m.attackMotion_;
		}

		public int GetAttackMotionPercentNum(bool far)
		{
			int num = 0;
			foreach (int[] a in GetAttackMotionArray(far)) {
				num += a[0];
			}
			return num;
		}

		public int GetAttackMotionIndexPercent(bool far, int val)
		{
			foreach (int[] a in GetAttackMotionArray(far)) {
				if (val < a[0]) {
					return a[1];
				}
				val -= a[0];
			}
			return -1;
		}

		public int GetDropRewardPercentNum()
		{
			int num = 0;
			foreach (int[] d in dropReward_) {
				num += d[0];
			}
			return num;
		}

		// per の位置にあたるドロップ。lucky(%) だけ「なし」以外の確率が上がる
		public int[] GetDropRewardIndex4Percent(int per, int lucky)
		{
			foreach (int[] d in dropReward_) {
				int rate = d[0];
				if (d[1] != 0) {
					rate += rate * lucky / 100;
				}
				if (per < rate) {
					return d;
				}
				per -= rate;
			}
			return new int[] { 0, 0, 0 };
		}

		public void Draw(Graphics g, int x, int y, int z, int seb, int frame)
		{
			Draw(g, x, y, z, seb, frame, false);
		}

		// 影は別に (AppData の影のオブジェクトで) 描く
		public void Draw(Graphics g, int x, int y, int z, int seb, int frame, bool enemy)
		{
			Draw(g, x, y, z, seb, frame, enemy, false);
		}

		public void Draw(Graphics g, int x, int y, int z, int seb, int frame, bool enemy, bool shadow)
		{
			Draw(g, x, y, z, seb, frame, scale_, enemy, shadow);
		}

		public void Draw(Graphics g, int x, int y, int z, int seb, int frame, int scale, bool enemy, bool shadow)
		{
			AppData apdat = AppData.GetInstance();
			if (shadow) {
				DrawShadow(g, x, y, z, seb, frame, enemy);
			}
			apdat.DrawSebScale2(g, x, y - z, apdat.resBody_.seb[seb], frame, scale, null, null);
		}

		// 影は地面 (z に関係なく y) に出す
		public void DrawShadow(Graphics g, int x, int y, int z, int seb, int frame, bool enemy)
		{
			AppData apdat = AppData.GetInstance();
			apdat.DrawSebScale2(g, x, y, apdat.resBody_.seb[SEB_SHADOW], shadow_, scale_, null, null);
		}

		public void DrawScale(Graphics g, int x, int y, int z, int seb)
		{
			AppData apdat = AppData.GetInstance();
			DrawScale(g, x, y, z, seb, apdat.drawCounter_ % apdat.resBody_.seb[seb].GetMaxFrame(), 100);
		}

		public void DrawScale(Graphics g, int x, int y, int z, int seb, int frame, int scale)
		{
			AppData apdat = AppData.GetInstance();
			apdat.DrawSebScale2(g, x, y - z, apdat.resBody_.seb[seb], frame, scale, null, null);
		}

		// バストアップ (x, y の上 44x20 の枠)
		public void DrawBustup(Graphics g, int x, int y)
		{
			DrawBustupSeb(g, x, y, GetSebWait(), 0, true);
		}

		public void DrawBustupSeb(Graphics g, int x, int y, int seb, int frame, bool clip)
		{
			AppData apdat = AppData.GetInstance();
			if (clip) {
				g.ClipRect(x - 22, y - 20, 44, 20);
			}
			apdat.resBody_.seb[seb].DrawFrame(g, x, y + bustupY_, apdat.resBody_.img, frame, -1);
			if (clip) {
				g.PopClip();
			}
		}

		// キャラクタパネル (x, y の上 42x40 の枠)
		public void DrawPanelChara(Graphics g, int x, int y)
		{
			AppData apdat = AppData.GetInstance();
			g.ClipRect(x - 21, y - 40, 42, 40);
			apdat.resBody_.seb[GetSebWait()].DrawFrame(g, x, y + panelY_, apdat.resBody_.img, 0, -1);
			g.PopClip();
		}
	}
}
