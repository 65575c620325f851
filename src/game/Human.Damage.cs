/*
 * Controls how a battle character moves, picks targets and attacks, and how it takes damage and
 * dies. Move sets the per-step velocity toward a point. GetMoveSpeed picks that step length from
 * state_, flag_ bits and the current motion. Damage records the attacker, may spend an item to
 * survive a lethal hit, lowers HP, spawns damage-number effects, chooses the reaction state and
 * counts combos into the save data. KillHuman and kill_human zero HP and queue rewards, effects
 * and the final state 14 as commands. PrepareHit and IsNear retarget, GetNextAttackMotion rolls
 * attack ids, and the frame-limit helpers read seb frame counts.
 */
using Random = main.AppData;

using kairo.unity.m3d4.util3d;
using kairo.unity.graph;
using kairo.unity.util;
using data;
using java.util;

namespace game {

public partial class Human {
	//---------------------------------------------------------
	public bool Move(float x, float y, float rapid) {
		// rapidがたいした数値で無い場合は、CHARAの設定したスピードを適用
		if (0f <= rapid && rapid < 0.1f) {
			// A rapid in [0, 0.1) means "use this character's speed", e.g. 0.05 becomes
			// GetMoveSpeed(); a negative rapid skips this and teleports below.
			rapid = GetMoveSpeed();
		}

		//現座標と移動先座標の距離を求める。
		float vx = x - x_;
		// The target's y offset later becomes the Z axis of the direction vector.
		float vy = y - y_;

		// 動かなくてもよい場合はそのまま座標指定
		if (rapid < 0) {
			// A negative rapid snaps straight to the target and reports arrival; vx_ and vy_ are
			// left as they were.
			x_ = x;
			y_ = y;
			return true;
		}

		// Squared distance, compared against squared thresholds so no square root is needed here.
		float vlen = vx * vx + vy * vy;

		// 距離が近ければ目標座標にすぐ動く。
		if (vlen < 0.25f) {
			// Within 0.5 units the target is reached, e.g. offset (0.3, 0.3) gives 0.18 < 0.25.
			x_ = x;
			y_ = y;
			return true;
		}

		// 最高速度より遅い場合は計算する。
		if (vlen < rapid * rapid && FastMath.FloatToInnerInt(vlen) >= 0) {
			// 最大速度の平方根を取る
			rapid = FastMath.Sqrt(vlen);
		}

		//方向角度。
		Vector3D direct = new Vector3D(vx, 0, vy);
		// When the target is nearer than one step, rapid was cut to the distance above so the step
		// does not overshoot, e.g. rapid 3 and distance 2 (vlen 4 < 9) give a step of 2.
		direct.Normalize();

		//XY速度。
		vx_ = direct.GetX() * rapid;
		vy_ = direct.GetZ() * rapid;

		// Still moving: only vx_ and vy_ are set here, and the position itself is not changed.
		return false;
	}

	//---------------------------------------------------------
	public int GetDirect(int x1, int y1, int x2, int y2) {
		// Returns a facing of 0 to 3 by comparing two skewed axes instead of computing an angle.
		int vx = x2 - x1;
		int vy = y2 - y1;
		// Integer division truncates toward zero, e.g. vx 12, vy 0 gives dx 12 and dy -9, so |dx|
		// wins and the result is 1.
		int dx = vx + vy * 15 / 12;
		int dy = vy - vx * 12 / 15;
		float dxa = (dx >= 0) ? dx : -dx;
		float dya = (dy >= 0) ? dy : -dy;

		if (dxa > dya) {
			if (dx < 0) {
				return 3;
			} else {
				return 1;
			}
		} else if (dxa < dya) {
			if (dy < 0) {
				return 0;
			} else {
				return 2;
			}
		}

		// Equal magnitudes, including a zero vector, fall through to facing 0.
		return 0;
	}

	//---------------------------------------------------------
	public int[] GetFirstScript() {
		// Returns null on an empty queue, so callers must check before indexing.
		if (script_.Size() == 0)
			return null;
		return script_.FirstElement();
	}

	//---------------------------------------------------------
	public int SearchScript(int id) {
		for (int i = 0; i < script_.Size(); i++) {
			// Element slot 0 holds the script id; the first match wins and -1 means not found.
			if (script_.ElementAt(i)[0] == id)
				return i;
		}
		return -1;
	}

	//---------------------------------------------------------
	public float GetMoveSpeed() {
		// 動く速度をゲット、ダッシュやボスキャラで速度が変わる
		if (state_ == 2 || state_ == STATE_WAIT_ATTACK)
			return 0.2f;

		// Rules are checked in priority order and the first match returns; the 0.2 return for
		// state 2 or STATE_WAIT_ATTACK comes before walkSpeed_ is read, and walkSpeed_ 25 gives w
		// 2.5.
		float w = (GetMotion().walkSpeed_ / 10f);

		// FLAG_TO_GATYA outranks every dash, skill or tension rule below.
		if (BitUtil.Check(flag_, FLAG_TO_GATYA))
			return 7.5f;

		// ボスかエラフィスは遅くする
		if (BitUtil.Check(flag_, 1))
			return 5f;

		// ダッシュ高速
		if (BitUtil.Check(flag_, FLAG_DASH_HIGH))
			return (w > 3f) ? w : 3f;

		// スキルは高速化する
		if (apdat_.stageMap_ != null) {
			if (apdat_.stageMap_.comboFever_) {
				// During combo fever or a skill, the speed is w but never below 3.
				return (w > 3f) ? w : 3f;
			} else if (IsSkill()) {
				return (w > 3f) ? w : 3f;
			}
		}

		// 最初の登場の時だけ歩く
		if (BitUtil.Check(flag_, FLAG_APPEAR_STAGE)) {
			// During the stage entrance the speed is w with a floor of 1.
			if (w < 1f)
				return 1f;
			return w;
		}

		// 通常、常時ダッシュ
		if (BitUtil.Check(flag_, 16) || IsHighTension()) {
			//スピード変化を加える。
			float j = 4f;
			// Bit 16 doubles w for type 0 and scales it by 1.75 otherwise; without it j stays 4,
			// and high tension overrides either with w times 3.
			if (BitUtil.Check(flag_, 16)) {
				if (type_ == 0)
					j = w * 2f;
				else
					j = w * 1.75f;
			}

			// ハイテンション状態
			if (IsHighTension()) {
				j = w * 3f;
			}

			// The speed eases between j and three quarters of j, driven by frame_, e.g. w 2 on
			// type 0 with bit 16 gives endpoints 4 and 3.
			w = Graph.Easing(j, j * 3f / 4f, 40f, frame_, 80f);
			return w;
		}
		
		// それ以外はそのまま歩く
		if (w < (float)0.2) {
			// Plain walking never drops below 0.2.
			w = (float)0.2;
		}
		return w;
	}

	//---------------------------------------------------------
	public void SetFukidashi(int id, int time) {
		// フキダシをセットする
		fukidashiNo_ = id;
		fukidashiTimeMax_ = time;
		// Resetting the elapsed time makes a replaced bubble run its full duration again.
		fukidashiTime_ = 0;
	}

	//---------------------------------------------------------
	public data.Character GetCharacter() {
		// キャラクターを取得する
		if (characterIndex_ == -1)
			return null;

		// Index -1 means no character and returns null; any other index goes straight into
		// characters_.
		return apdat_.characters_[characterIndex_];
	}

	//---------------------------------------------------------
	public string GetName() {
		// 通常キャラなら名前を返す
		if (friend_ != null) {
			return SecureString.ToString(friend_.name_);
		}
		// Non-friend humans need a valid characterIndex_ here, because a null from GetCharacter
		// would be dereferenced.
		return GetCharacter().name_;
	}

	//---------------------------------------------------------
	public int Damage(Human human, int damage, bool critical, bool knockback, int dir, int attackId = -1) {
		// Shorthand for a normal hit: nageru and doku are both false.
		return Damage(human, damage, critical, knockback, dir, false, attackId, false);
	}
	/// <summary>
	/// Returns the HP left after the hit. It returns 0 when the stage has ended or the human is
	/// invulnerable, and current HP unchanged when damage is 0. It never calls KillHuman, so
	/// callers act on a result of 0 or less.
	/// </summary>
	public int Damage(Human human, int damage, bool critical, bool knockback, int dir, bool nageru, int attackId, bool doku = false) {
		// ダメージ処理
		// 攻撃種類
		lastDamageFrom_ = human;
		// The attacker and attack id are recorded before any early return, so even zero or blocked
		// hits update them.
		lastDamageFromAttackId_ = attackId;

		if (human != null) {
			// カウンター攻撃が来た
			if (BitUtil.Check(human.flag_, FLAG_COUNTER)) {
				// A counter from the attacker is consumed here and marks this human so it does not
				// counter back.
				human.flag_ = BitUtil.Off(human.flag_, FLAG_COUNTER);
				flag_ = BitUtil.On(flag_, FLAG_DONT_COUNTER);				
			}
		}
		if ((human != null && human.IsSkill()) || attackId_ == -1) {
			// This checks the human's own attackId_ field, not the attackId parameter.
			flag_ = BitUtil.Off(flag_, FLAG_DONT_COUNTER);
		}
		if (damage == 0) {
			// Zero damage still applies the flag changes above but skips effects, state changes
			// and combo counting.
			return GetHp();
		}

		// ステージが勝利していたらダメージを与えない
		if (apdat_.stageMap_.IsStageWin() || apdat_.stageMap_.IsStageLose()) {
			// Once the stage is won or lost, hits are ignored and 0 is returned.
			return 0;
		}

		// 無敵なら食らわないぞ
		if (IsMuteki()) {
			return 0;
		}

		// 座標をinx言語に変換しておく
		x_ = (int)(x_);
		// Together with the line above, this truncates the position toward zero so the effect
		// offsets below start from whole units.
		y_ = (int)(y_);
		int oldHp = GetHp();

		// ステージに残っているキャラの合計HPを取得
		if (type_ == 0 && IsBunshin() == false) {
			// For a non-bunshin type 0, oldHp_ holds the whole team's HP, so the death effects
			// below need the team total to have been positive.
			oldHp_ = apdat_.stageMap_.GetStageResidentsTotalHP();
			oldHp = apdat_.stageMap_.GetStageResidentsTotalHP();
		} else {
			oldHp_ = GetHp();
		}

		// 割込みを入れるか
		bool elemnt_sub = false;

		// ギリギリ割込み
		if (damage >= GetHp()) {
			if (!critical) {
				if (doku == false && nageru == false) {
					// 肉のおせんべい装備して死んでいるやつ
					// ぴよぴよじゃない
					if (IsPiyoPiyo() == false) {
						// 死んでいるやつ
						if (ExistStageItem(SCR_ELEMNT)) {
							// A lethal hit that is not critical, poison or a throw, on a human not
							// in PiyoPiyo, spends one SCR_ELEMNT item to leave 1 HP. For example
							// HP 30 against damage 50 makes damage 29.
							elemnt_sub = true;

							// 消費する
							SubCountStageItem(SCR_ELEMNT);

							// フキダシを表示しておく

							SetFukidashi(9, 10);

							damage = GetHp() - 1;

							// 演出エフェクトを登場させる割合
							int percent = 100;
							Character chara = GetCharacter();
							// The effect scale grows with body size: 100 by default, 200 for size
							// 2, 400 for size 3.
							if (chara.bodySize_ == 2)
								percent = 200;
							if (chara.bodySize_ == 3)
								percent = 400;

							AddEffectGameAnimation(71, 0, 0, 10, -1, percent);
						}
					}
				}
			}
		}

		// HPを減らす
		SubHp(damage);

		// 爆弾をチェック
		if (ExistStageItem(20))
		{
			int[] item = GetStageItem(20);
			// Slot 3 of item 20 counts down once per hit that gets past the checks above, and the
			// item is removed when it reaches exactly 0.
			item[3]--;
			if (item[3] == 0)
			{
				RemoveStageItemByItemKouka(20);
			}
		}

		// ライフゲージ表示の時間をセット
		if (hpEffFrame_ > 0 && hpEffFrame_ < 25) {
			// Hits landing while the previous display is between frames 1 and 24 add up, e.g. 10
			// then 5 shows 15; otherwise the display restarts at this hit.
			damage_ += damage;
		} else {
			damage_ = damage;
		}
		hpEffFrame_ = EFFECT_DAMAGE_FRAME;


		// 方向の指定をチェックする
		if (dir != -1)
			dir_ = dir;

		// 相性
		int newFrame = 14;
		// Affinity 0 uses frame base 35 and doubles the offsets, affinity 1 uses 31, and anything
		// else, including no attacker, uses 14.
		int VSyure = 1;

		int af = (human != null) ? apdat_.GetElementAffinity(human.GetElement(), GetElement()) : -1;
		if (af == 0) {
			newFrame = 35;
			VSyure = 2;
		} else if (af == 1) {
			newFrame = 31;
		}

		//追加座標計算。
		int dy = (int)(y_) - GetCharacter().height_ + 16 + (int)(z_);
		main.AppData.ClampMin(dy, 64);

		//ダンバー攻撃エフェクトをセット。
		int ex = (int)(x_) + DAMAGE_POS[_damagePosIndex][0] * VSyure;
		// Offsets come from DAMAGE_POS in turn, scaled by the affinity multiplier.
		int ey = dy + DAMAGE_POS[_damagePosIndex][1] * VSyure;

		ey = main.AppData.Clamp(ey, (int)(y_) - GetCharacter().height_ + (int)(z_), 64);

		_damagePosIndex++;
		// Wrapping the index spreads successive damage numbers over the table entries.
		_damagePosIndex %= DAMAGE_POS.Length;

		if (critical) {
			// The effect frame is the affinity base plus the attacker's element, or plus 0 without
			// an attacker.
			apdat_.AddEffectCritical(apdat_.effect_, ex, ey, damage, newFrame + (human != null ? human.GetElement() : 0));
		} else {
			apdat_.AddEffectDamageShort(apdat_.effect_, ex, ey, damage, newFrame + (human != null ? human.GetElement() : 0));
		}

		// 死んだ場合、死んだやつがバクダンだったら
		if (GetHp() <= 0)
		{
			// On death, item 20 is removed whatever its remaining count.
			RemoveStageItemByItemKouka(20);
		}

		// 毒の場合はここでリターン
		if (doku) {
			// Poison that leaves the human alive returns before any state change, kill bonus or
			// combo counting.
			if (GetHp() > 0) {
				return GetHp();
			}
		}

		// 投げるときにここでリターン
		if (GetHp() > 0 && nageru) {
			// A throw that leaves the human alive also returns early.
			return GetHp();
		}

		// さらに死んだ場合、最終死亡時の効果
		if (oldHp_ > 0)
		{
			if (GetHp() <= 0)
			{
				if (human != null)
				{
					// These abilities fire only on the hit that takes oldHp_ from above 0 to 0 or
					// below; each uses the stage item linked to the attacker's ability, at the
					// ability's value.
					if (human.ExistNouryoku(13))
					{
						data.StageItemData itemData = apdat_.stageItemData_[human.GetNouryokuByType(13).GetData().item_];
						apdat_.stageMap_.UseItem(itemData, human, null, null, true, human.GetNouryokuValue(13), false);
					}
					if (human.ExistNouryoku(14))
					{
						data.StageItemData itemData = apdat_.stageItemData_[human.GetNouryokuByType(14).GetData().item_];
						apdat_.stageMap_.UseItem(itemData, human, null, null, true, human.GetNouryokuValue(14), false);
					}
				}
			}
		}

		// 後ろのっけから飛ばされる
		int newState = 9;
		// The default reaction is state 9. Critical, knockback, death or a jump use 8, and the
		// item save from above overrides all of these with 7.
		if (critical || knockback || GetHp() <= 0 || BitUtil.Check(flag_, FLAG_JUMP))
			newState = 8;
		if (elemnt_sub) {
			newState = 7;
		}

		// 決めの技
		if (IsSkill(attackId_)) {
			// HPがなければ終了
			if (GetHp() > 0)
				return GetHp();
		}

		// ハイテンションのダメージ
		if (IsHighTension()) {
			// HPがなければ終了
			if (GetHp() > 0)
				return GetHp();
		}

		// 通常処理
		int oldState = state_;

		// Reached only if the human is dead or is in neither a skill attack (own attackId_) nor
		// high tension. A throw that kills plays animation 109 and goes straight to state 14.
		if (GetHp() <= 0 && nageru) {
			// 空中で死亡
			AddEffectGameAnimation(109, 0, 0, 0, -1, GetCharacter().GetScale());
			ChangeState(14);
		} else {
			// 状態を切り替える
			if (oldState == 8 && newState == 8) {
				// 前、この状態。今回もこの状態なら変前なし
			} else if (state_ == newState) {
				// 同じ状態なら切り替わらない
			} else {
				// The state is not re-entered if it is unchanged or if 8 follows 8, so an ongoing
				// reaction motion is not restarted.
				ChangeState(newState);
			}
		}

		// ダウン時はフラグ解除
		if (state_ == 9 || state_ == 8 || state_ == 14) {
			// In down states 8, 9 and 14 the jump state and queued scripts are cleared so nothing
			// resumes afterwards.
			flag_ = BitUtil.Off(flag_, FLAG_JUMP);
			jumpFrame_ = 0;
			ClearScript();
		}

		// 攻撃種類
		if (IsSkill(attackId)) {
			if (apdat_.stageMap_.comboFever_ == false) {
				// Combo counting uses the attacker's attackId parameter and is paused during combo
				// fever; comboFrame_ restarts at 20 with each counted hit.
				apdat_.stageMap_.comboNum_++;
				apdat_.stageMap_.comboDamage_ += damage;
				apdat_.stageMap_.comboFrame_ = 20;

				// パッシブのリアパーおしゃれ着
				int addCombo = 1;

				if (human != null) {
					// おしゃれパッシブ
					int osharePercent = human.GetNouryokuValue(20);
					// The attacker's ability 20 is a percent chance for an extra point, e.g. 30
					// means about three hits in ten add 2.
					if (Random.Random4battle(100) < osharePercent)
						addCombo++;
				}

				// Save slot 57 is the combo level and counts stop once it reaches 5. The count is
				// capped at COMBO_MAX for its level. On reaching the cap the level rises and the
				// excess carries over, e.g. with a cap of 10, a count of 9 plus 2 becomes level+1
				// with count 1.
				if ((int)(apdat_.save_.ints[57]) < 5) {
					int comboLev = (int)(apdat_.save_.ints[57]);
					int addcountCombo = (int)apdat_.save_.ints[main.SaveDataManager.BATTLE_COMBO_NUM];
					apdat_.save_.ints[main.SaveDataManager.BATTLE_COMBO_NUM] = (SecureInt)main.AppData.ClampMax((int)(apdat_.save_.ints[main.SaveDataManager.BATTLE_COMBO_NUM]) + addCombo, StageMap.COMBO_MAX[comboLev]);

					if ((int)(apdat_.save_.ints[main.SaveDataManager.BATTLE_COMBO_NUM]) >= StageMap.COMBO_MAX[comboLev]) {
						comboLev++;
						apdat_.save_.ints[57]++;

						if (comboLev < 5) {
							// 追加分を取得しておく
							int over = (addcountCombo + addCombo) - StageMap.COMBO_MAX[comboLev - 1];
							apdat_.save_.ints[main.SaveDataManager.BATTLE_COMBO_NUM] = (SecureInt)main.AppData.ClampMax(over, StageMap.COMBO_MAX[comboLev]);
						}
					}
				}
			}

			// A skill hit sets damageSpWait_ to 10 whether or not the combo was counted.
			damageSpWait_ = 10;

			// 堅すぎるスキルをキャンセルする
			if (oldState == 9) {
				// A human that was already in state 9 re-enters state 9 even when the state was
				// left unchanged above.
				ChangeState(9);
				return GetHp();
			}
		}
		// The returned HP may be 0 or below.
		return GetHp();
	}

	//---------------------------------------------------------
	public void KillHuman(Human src) {
		// A bunshin always goes through kill_human and is not marked with FLAG_DEATH. Type 0 is
		// handled by the stage map. Type 1 dies only once, guarded by FLAG_DEATH. Other types do
		// nothing.
		if (IsBunshin()) {
			this.kill_human(src);
		}
		else if(this.type_ == 0)
		{
			//HPが消えた時に殺す
			apdat_.stageMap_.KillResident();
		} else if (this.type_ == 1 && !BitUtil.Check(flag_, FLAG_DEATH)) {
			// 死亡処理
			kill_human(src);

			// 通常状態なら死亡フラグを立てる
			flag_ = BitUtil.On(flag_, FLAG_DEATH);
		}
	}

	public void kill_human(Human src) {
		// chara is read before HP is cleared and is used for drop tables, stars and effect scale
		// throughout.
		Character chara = GetCharacter();

		// エネミーのみ演出を入れたり報酬を入れたりする
		SetHp(0);
		ClearScript();
		// State 14 is kept; otherwise the human is knocked back in state 8 and waits for the
		// knockback frames, unless it is the last enemy, which waits at the end instead.
		if (state_ != 14) {
			ChangeState(8);
		}

		if (state_ != 14 && BitUtil.Check(flag_, FLAG_LAST_ENEMY) == false) {
			AddCommandWait(GetFrameLimitKnockBack(), false);
		}

		if (IsBunshin()) {

			// 分身が死亡しただけ

		} else if(type_ == 0)
		{
			//プレイヤーが死んでも何もしない
		} else if (type_ == 1) {

			// エネミーはお金を落とす

			bool bossHatsugen = false;

			// ボスでラストの場合
			if (apdat_.stageMap_.IsStageWin() && apdat_.stageMap_.IsLastStage()) {
				// 天幕のステージは演出を見せてはいけない
				if (apdat_.stageMap_.mapData_.state_ != 2) {
					// 最終演出を出してはいけない残りがいるか調査する
					bool exist = false;
					// On the last stage after a win, and outside map state 2, the boss clear
					// script runs only if no other type 1 human is already marked last enemy. This
					// human is then marked, so later kills see it.
					for (int i = 0; i < apdat_.battleHumans_.Size(); ++i) {
						Human h = apdat_.battleHumans_.ElementAt(i);
						if (h.type_ != 1)
							continue;
						if (BitUtil.Check(h.flag_, FLAG_LAST_ENEMY)) {
							exist = true;
							break;
						}
					}
					if (exist == false)
						bossHatsugen = true;
				}

				apdat_.ScaleUp(x_, y_);

				flag_ = BitUtil.On(flag_, FLAG_LAST_ENEMY);
			}

			//最後に倒した敵。
			Vector<Human> enemiesVec = apdat_.stageMap_.stageEnemies_.ElementAt(apdat_.stageMap_.stageIndex_);
			int money = apdat_.stageMap_.mapData_.GetMoneyValue((int)(apdat_.save_.ints[67]));

			if (src != null) {
				// アイテムからお金ボーナスをもらう
				int itemMoney = src.GetStageItemValue(1);
				// The item bonus is a percent of the base with a minimum of 1, e.g. base 50 with
				// 10 gives 55, and with 0 gives 51.
				int extraMoney = money * itemMoney / 100;
				if (extraMoney < 1)
					extraMoney = 1;
				money += extraMoney;
			}
			// 日替わりボーナス
			if (apdat_.IsBonusDayDropMoney()) {
				// The bonus-day extra is 30% of the base value without the item bonus, e.g. base
				// 50 adds 15.
				money += apdat_.stageMap_.mapData_.GetMoneyValue((int)(apdat_.save_.ints[67])) * 30 / 100;
			}

			//お金の量。
			int moneyNum = main.AppData.Random(apdat_.stageMap_.mapData_.moneyNum_) + 1;
			// moneyNum is the number of coin drops; a positive bonusDropMoney_ multiplies it.
			if (apdat_.stageMap_.mapData_.bonusDropMoney_ > 0) {
				moneyNum *= apdat_.stageMap_.mapData_.bonusDropMoney_;
			}

			//報酬トレジャーのキャラ。
			int treasureCharacterIndex = -1;

			//確率で報酬無しか剣、その他、キャラクターとなる。

			// ドロップするhitpercent
			int dropPer = chara.GetDropRewardPercentNum();

			if (chara.Check(512)) {
				// Save slot 77 counts kills of characters with flag 512; on the first such kill
				// the drop roll is forced to 60.
				apdat_.save_.ints[77]++;
			}

			if (dropPer > 0) {
				int per = Random.Random4battle(dropPer, this);

				if (chara.Check(512) && (int)(apdat_.save_.ints[77]) == 1) {
					per = 60;
				}

				int lucky = 0;
				if (src != null)
					lucky = src.GetStageItemValue(0);

				// ドロップ報酬にあったのを入れる
				int[] drop = chara.GetDropRewardIndex4Percent(per, lucky);

				// ドロップに沿って報酬をあげる
				bool forceNokos = false;

				// 残りのキャラクターの数を取得。あと３回目倒したら、残り2になるというのなら確定ドロップ
				if (apdat_.stageMap_.GetAvailableEnemyCount() == ((apdat_.stageMap_.mapData_.id_ + apdat_.stageMap_.stageIndex_) % apdat_.stageMap_.GetEnemies().Size()) && apdat_.stageMap_.GetRewardTakarabakoNum() < 3 && apdat_.stageMap_.GetRewardNum(0) <= apdat_.stageMap_.stageIndex_) {
					// The guaranteed drop happens when the available enemy count equals (map id +
					// stage index) modulo the enemy count, e.g. id 7, index 1 and 5 enemies give
					// 3. It also needs fewer than 3 chests and a reward-0 count no higher than the
					// stage index.
					forceNokos = true;
				}

				// スーパーラッキーのフラグが立っている場合はドロップ確定
				if(chara.Check(512)){
					forceNokos = true;
				}
				if (forceNokos) {
					// The guarantee takes the first row of type 2 with a positive rate whose
					// character is valid and not dash-high or friend; if none fits, the rolled row
					// stays.
					for (int j = 0; j < chara.dropReward_.Length; ++j) {
						// 2のみ
						if (chara.dropReward_[j][1] != 2)
							continue;

						// 発生率が0は除く
						if (chara.dropReward_[j][0] <= 0)
							continue;

						// ダッシュ高速は除く
						int cidx = chara.dropReward_[j][2];
						if (cidx == -1)
							continue;

						if (apdat_.characters_[cidx].Check(FLAG_DASH_HIGH))
							continue;

						// 仲間キャラも除く

						if (apdat_.characters_[cidx].Check(FLAG_FRIEND))
							continue;

						// かたっぱしから探すので、帰ったら即終了
						drop = chara.dropReward_[j];
						break;
					}
				}

				// drop[1] selects the reward: 0 none, 1 adds drop[2] coins, 2 a treasure character
				// only while reward-0 count is below the stage count.
				if (drop[1] == 0) {
					// 報酬なし
				} else if (drop[1] == 1) {
					// 金増加
					moneyNum += drop[2];
				} else if (drop[1] == 2 && apdat_.stageMap_.GetRewardNum(0) < apdat_.stageMap_.stageList_.Size()) {
					// トレジャー増加
					treasureCharacterIndex = drop[2];
					//トレジャーキャラがダッシュ高速だったら、アイテムにして出す
					if (treasureCharacterIndex != -1 && apdat_.characters_[treasureCharacterIndex].Check(FLAG_DASH_HIGH)) {
						// Clearing the index here also makes this kill eligible for the random
						// treasure roll further down.
						treasureCharacterIndex = -1;
					}

					// トレジャーのキャラが仲間だったら、アイテムにして出す
					if (treasureCharacterIndex != -1 && apdat_.characters_[treasureCharacterIndex].Check(FLAG_FRIEND)) {
						treasureCharacterIndex = -1;
					}
				}
			}
			// 分身からは金剤貨ドロップしない
			if (IsBunshin()) {
				// A bunshin gives no coins or treasure; the bonus, special and treasure rolls
				// below each have their own checks.
				moneyNum = 0;
				treasureCharacterIndex = -1;
			}
			// Reward kind 1 is money, valued at money per drop, with moneyNum drops; kind 0 is a
			// treasure character.
			if (moneyNum > 0)
				AddCommandReward(1, money, moneyNum);
			if (treasureCharacterIndex != -1)
				AddCommandReward(0, treasureCharacterIndex, 1);

			// 研究部ドロップ
			int ednum = apdat_.stageMap_.GetEnemies().Size() / 2;
			// The research chance is one in ednum. For example 10 enemies give 5, or 2 on a type 1
			// map group, because 5/2 is 2 and that meets the floor of 2.
			if (apdat_.stageMap_.mapData_.GetMapGroupData().type_ == 1) {
				// 短いマップは出にくく
				ednum /= 2;
				ednum = main.AppData.ClampMin(ednum, 2);
			} else {
				ednum = main.AppData.ClampMin(ednum, 3);
			}
			// 分身からは研究ポイントをドロップしない
			if (IsBunshin() == false) {
				int endrop = Random.Random4battle(ednum);
				// On research bonus days a roll of 1 also wins, doubling the chance; the count
				// grows with the star rating and is capped at 6.
				if (endrop == 0 || (apdat_.IsBonusDayResearchPoint() && endrop == 1)) {
					// さらに倒した相手の星によって数が変わる
					int ednum2 = main.AppData.ClampMax(1 + Random.Random4battle(chara.GetStarHyouzi()), 6);
					AddCommandReward(8, 1, ednum2);
				}
			}

			// 山賊の袋
			bool sanzokuBukuro = false;
			// The bag is due once save slot 76 reaches 23 and event 73 has not run; it forces the
			// bonus roll and reward type 2.
			if ((int)(apdat_.save_.ints[76]) >= 23 && apdat_.CheckAlreadyEvent(73) == false) {
				sanzokuBukuro = true;
			}

			if (sanzokuBukuro || (IsBunshin() == false && (apdat_.stageMap_.mapData_.state_ == 2 || apdat_.stageMap_.mapData_.Check(2) == false))) {
				// ボーナスが出ていないければ
				if (apdat_.stageMap_.bonusReward_ == false) {
					if(apdat_.frmStage_ != null){

						if (BitUtil.Check(flag_, FLAG_LAST_ENEMY) == false)
						{
							//	報酬確率を上げる(最後のボスは加算しない)
							int soubiItem = 0;
							// The same index i is used for editStageItem_ and syouhiItems_, so the
							// two lists must line up. Entries already used are skipped.
							for (int i = 0; i < apdat_.editStageItem_.Size(); i++) {
								if (apdat_.frmStage_.syouhiItems_[i])
									continue;

								StageItemData itemData = apdat_.editStageItem_.ElementAt(i);
								if (itemData.CheckItemKouka(4) || itemData.CheckItemKouka(2)) {
									// 報酬を＋する
									soubiItem++;
								}
							}

							bool hpHalf = (apdat_.stageMap_.GetStageResidentsTotalHP() < apdat_.stageMap_.GetStageResidentsTotalHPMax() * 50 / 100) ? true : false;

							// per is the one-in chance. It stays 300 unless the team is below half
							// HP, then it is 8, 16, 60, 120 or 200 for 0 to 4 counted items. It is
							// halved on type 1 map groups, e.g. 8 becomes 4.
							int per = 300;

							if (soubiItem == 4 && hpHalf) {
								per = 200;
							} else if (soubiItem == 3 && hpHalf) {
								per = 120;
							} else if (soubiItem == 2 && hpHalf) {
								per = 60;
							} else if (soubiItem == 1 && hpHalf) {
								per = 16;
							} else if (soubiItem == 0 && hpHalf) {
								per = 8;
							}

							if (apdat_.stageMap_.mapData_.GetMapGroupData().type_ == 1) {
								per /= 2;
							}

							if (per <= 0)
								per = 10;

							if (sanzokuBukuro || Random.Random4battle(per) == 0) {
								// The checks fall through by value: type 0 tries money, then 1
								// research, then 2 rare drops. Any success sets int.MaxValue to
								// stop the rest, so type 0 with no coins gives research instead.
								int houbiType = Random.Random(3);
								if (sanzokuBukuro) {
									houbiType = 2;
								}
								if (houbiType <= 0) {
									if (moneyNum > 0) {
										AddCommandReward(1, money * 2, moneyNum * 10);
										houbiType = int.MaxValue;
									}
								}
								if (houbiType <= 1) {
									// With 1 star the bound is 1 and the base is 2 plus the roll;
									// the result is capped at 5, times 10, then halved, e.g. 3
									// gives 15 points.
									int bA = main.AppData.ClampMax(2 + Random.Random4battle(main.AppData.ClampMin(chara.GetStarHyouzi() / 2, 1)), 5) * 10;
									int bC = 2;
									bA /= 2;
									AddCommandReward(8, bC, bA);
									houbiType = int.MaxValue;
								}
								if (houbiType <= 2) {

									int reaDrop = Random.Random4battle(3);

									if (reaDrop == 0) {

										int[] itemKeisuu = new int[]{15, 12, 8, 4, 1};
										StageItemData item2 = apdat_.GetRandomRareItemSkill(itemKeisuu, main.AppData.ITEM_STAR, -1);

										if (item2 != null) {
											AddCommandReward(7, item2.id_, 1);
											houbiType = int.MaxValue;
										}

									} else if (reaDrop == 1) {

										int[] itemKeisuu = new int[]{15, 12, 8, 4, 1};
										StageItemData item2 = apdat_.GetRandomRareItemNouryoku(itemKeisuu, main.AppData.ITEM_STAR, -1);

										if (item2 != null) {
											AddCommandReward(7, item2.id_, 1);
											houbiType = int.MaxValue;
										}

									} else {

										int[] keisuu2 = new int[]{21, 15, 3, 1};
										Character rareChara = apdat_.GetRandomRareCharacter(keisuu2, main.AppData.CHARA_STAR, -1);

										if (rareChara != null) {
											AddCommandReward(0, rareChara.id_, 1);
											houbiType = int.MaxValue;
										}
									}
									if (sanzokuBukuro) {
										apdat_.ExecEvent(73, null, null);
									}
								}
								if (houbiType == int.MaxValue) {
									// bonusReward_ stays false if every rare lookup returned null,
									// so a later kill can roll again.
									apdat_.stageMap_.bonusReward_ = true;
								}
							}
						}
					}
				}
			}

			// 特殊ドロップ
			if(this.stageEnemyIndex_ != -1 && apdat_.mapEnemyData_[this.stageEnemyIndex_] != null && main.AppData.Random4battle(100) < apdat_.mapEnemyData_[this.stageEnemyIndex_].dropPercent_)
			{
				// 演出に合わせて、
				foreach (int[] d in apdat_.mapEnemyData_[this.stageEnemyIndex_].dropScript_)
				{
					// Each script entry with code 21 shows the treasure effect and queues item 20
					// with its value; event 40 runs only the first time.
					if (d[0] == 21)
					{
						apdat_.AddEffectTreasureGet((Vector)apdat_.effect_, d[1], (int)(this.x_) - 15, (int)(this.y_) - 30, (int)(this.x_) - 15, (int)(this.y_) - 60);
						apdat_.AddEffectComAnimation(apdat_.effect_, 59, (int)(this.x_), (int)(this.y_) - 60 + 15, 0x14);
						apdat_.stageMap_.AddCommandUseItem(20, d[1]);

						if (apdat_.CheckAlreadyEvent(40) == false){
							apdat_.ExecEvent(40, null, null);
						}
					}
				}
			}
			// トレジャーで何かがでるかどうか。
			bool treasure = (treasureCharacterIndex == -1 && (apdat_.stageMap_.mapData_.state_ == 2 || apdat_.stageMap_.mapData_.Check(2) == false));

			// 強敵だったら出し放題
			if (chara.Check(512)) {
				// Flag 512 makes the treasure roll both eligible and certain; otherwise the chance
				// is 1 in 15.
				treasure = true;
			}

			if (treasure) {
				int percent = 15;

				if (main.AppData.Random4battle(percent) == 0 || chara.Check(512)) {
					int houbi = main.AppData.Random4battle(3);
					if (houbi == 0) {
						StageItemData item = apdat_.GetRandomRareItemSkill(main.AppData.ITEM_KEISUU, main.AppData.ITEM_STAR, -1);
						if (item != null) {
							AddCommandReward(6, item.id_, 1);
						}
					} else if (houbi == 1) {
						StageItemData item = apdat_.GetRandomRareItemNouryoku(main.AppData.ITEM_KEISUU, main.AppData.ITEM_STAR, -1);
						if (item != null) {
							AddCommandReward(6, item.id_, 1);
						}
					} else {
						Character rareCharacter = apdat_.GetRandomRareCharacter(main.AppData.CHARA_KEISUU, main.AppData.CHARA_STAR, -1);
						if (rareCharacter != null) {
							AddCommandReward(5, rareCharacter.id_, 1);
						}
					}
				}
			}

			if (bossHatsugen) {

				// Codes 17, 18 and 19 give fixed ids from entry slot 1. Codes 23 to 27 draw random
				// rewards, using slot 1 as a view type when the entry has one.
				int[][] script = apdat_.stageMap_.mapData_.clearScript_;
				for (int i = 0; i < script.Length; ++i) {
					int scrnum = script[i][0];
					// キャラ
					if (scrnum == 18) {
						AddCommandReward(5, script[i][1], 1);
					} else if (scrnum == 17) {
						AddCommandReward(6, script[i][1], 1);
					} else if (scrnum == 19) {
						AddCommandReward(7, script[i][1], 1);
					} else if (scrnum == 23) {
						int viewType = -1;
						if(script[i].Length > 1)
							viewType = script[i][1];
						data.Character c = apdat_.GetRandomRareCharacter(main.AppData.CHARA_KEISUU, main.AppData.CHARA_STAR, viewType);
						if (c != null)
							AddCommandReward(5, c.id_, 1);
					} else if (scrnum == 24) {
						int viewType = -1;
						if(script[i].Length > 1)
							viewType = script[i][1];
						StageItemData item = apdat_.GetRandomRareItemSkill(main.AppData.ITEM_KEISUU, main.AppData.ITEM_STAR, viewType);
						if (item != null)
							AddCommandReward(6, item.id_, 1);
					} else if (scrnum == 25) {
						int viewType = -1;
						if(script[i].Length > 1)
							viewType = script[i][1];
						StageItemData item = apdat_.GetRandomRareItemNouryoku(main.AppData.ITEM_KEISUU, main.AppData.ITEM_STAR, viewType);
						if (item != null)
							AddCommandReward(6, item.id_, 1);
					} else if (scrnum == 26) {
						int viewType = -1;
						if(script[i].Length > 1)
							viewType = script[i][1];
						
						// 無作為に自由で
						int rand = main.AppData.Random(100);
						// A roll below 20 gives a skill item, 20 to 59 an ability item, and the
						// rest a character.
						if (rand < 20) {
							StageItemData item = apdat_.GetRandomRareItemSkill(main.AppData.ITEM_KEISUU, main.AppData.ITEM_STAR, viewType);
							if (item != null)
								AddCommandReward(6, item.id_, 1);
						}
						// 40%で防具
						else if (rand < 60) {
							StageItemData item = apdat_.GetRandomRareItemNouryoku(main.AppData.ITEM_KEISUU, main.AppData.ITEM_STAR, viewType);
							if (item != null)
								AddCommandReward(6, item.id_, 1);
						}
						// 残りの40%でキャラ
						else {
							// The character view type is doubled, reduced by a random roll, and
							// clamped with bounds 1 and 10, e.g. 3 becomes 6 or 5.
							if(viewType != -1)
								viewType = main.AppData.Clamp(viewType * 2 + main.AppData.Random4battle(2) * -1, 1, 10);
							data.Character rareCharacter = apdat_.GetRandomRareCharacter(main.AppData.CHARA_KEISUU, main.AppData.CHARA_STAR, viewType);
							if (rareCharacter != null)
								AddCommandReward(5, rareCharacter.id_, 1);
						}
					} else if (scrnum == 27) {
						// アイテム
						int viewType = -1;
						if(script[i].Length > 1)
							viewType = script[i][1];
						StageItemData item = apdat_.GetRandomNormalItem(viewType);
						if (item != null)
							AddCommandReward(7, item.id_, 1);
					}
				}
			}
		}

		// ラストならエフェクトを入れる
		if (BitUtil.Check(flag_, FLAG_LAST_ENEMY) && state_ != 14) {
			// The last enemy gets the finishing animation and its knockback wait here, unless it
			// is already in state 14.
			AddEffectGameAnimation(109, 0, 0, 0, -1, chara.GetScale());
			AddCommandWait(GetFrameLimitKnockBack(), false);
		}

		// 消滅させる
		if(state_ != 14)
			AddCommandState(14);

		// ターゲットを持っていたら更新
		SetTarget(null);
		// After state 14 is queued, target and lock are dropped so this human stops pointing at
		// anyone.
		lock_ = null;

		RemoveStageItemByItemKouka(6);
	}

	//---------------------------------------------------------
	public bool PrepareHit(Human human) {
		// 決めの攻撃中なら何もしない
		if (IsSkill()) {
			// Returns true only when the target was switched; each check below can veto the
			// switch.
			return false;
		}

		// 攻撃中か、無敵中なら何もしない
		if (IsAttackState() || IsDamageMutekiState()) {
			return false;
		}

		// 前のやつを取っておいて、被っている間は実行しないぞ
		if (target_ != human && CheckHitAttack(target_, attackId_)) {
			// While the current target is still being hit by this attack, a different attacker
			// cannot take over.
			return false;
		}

		if (type_ == 0) {
			// プレイヤーは、おっかけている敵が優先
			if (lock_ != null && human != lock_) {
				return false;
			}
		} else if (type_ == 1) {
			if (state_ == STATE_WAIT_ATTACK || state_ == 2) {

				// Enemies waiting to attack or in state 2 drop their lock half the time, which
				// lets them retarget.
				if (main.AppData.Random(2) == 0)
					lock_ = null;
			} else if (lock_ != null && human != lock_) {
				return false;
			}

		} else {
			if (lock_ != null && human != lock_) {
				return false;
			}
		}

		if (characterIndex_ == 71) {
			try {
				// Debug logging for character index 71; any exception thrown while building the
				// message is logged instead of escaping.
				Log.Info("@@ prepareHit 0 " + GetName() + human.GetName() + " " + (target_ != null ? target_.GetName() : "null"));
			} catch (System.Exception e) {
				Log.Info(e);
			}
		}

		// 攻撃を持っていなかったら
		if (state_ == 0 || (state_ == 3 && target_ == human) || lock_ == null) {
			// An attack that already hits the newcomer clears the queued script and retargets;
			// otherwise the switch happens only if the newcomer is nearer than the current target.
			if (CheckHitAttack(human, attackId_)) {
				// 既に攻撃状態だったら対応しない
				ClearScript();

				// ターゲットの切り変え
				SetTarget(human);
			} else {
				Human nearHuman = IsNear(x_, y_, target_, human);
				if (nearHuman != human) {
					return false;
				}
				// ターゲットの切り変え
				SetTarget(nearHuman);
			}
			return true;
		}
		return false;
	}

	//---------------------------------------------------------
	public Human IsNear(float x,float y,Human h1, Human h2){
		if(h1 == null && h2 == null)
			return null;
		if(h1 == null)
			return h2;
		if(h2 == null)
			return h1;

		// Squared distances are enough for the comparison; a tie returns h2, e.g. distances 3 and
		// 4 give 9 < 16 and return h1.
		float d1 = (h1.x_ - x) * (h1.x_ - x) + (h1.y_ - y) * (h1.y_ - y);
		float d2 = (h2.x_ - x) * (h2.x_ - x) + (h2.y_ - y) * (h2.y_ - y);
		if(d1 < d2)
			return h1;
		return h2;
	}

	//---------------------------------------------------------
	public int GetNextAttackMotion(bool far = false, int exclude = -1) {
		// 補助が変わったので攻撃IDをクリアしておく
		attackUniqueIdOld_ = int.MaxValue;

		// The skill chance comes from stage data for enemies and is fixed at 3 and 10 for a
		// bunshin; other humans keep skillPercent 0 and never roll one.
		Character chara = GetCharacter();

		// キャラは必殺技を使う(n回に一度)
		int skillNum = 1;
		int skillPercent = 0;

		if (type_ == 1) {
			skillNum = apdat_.stageMap_.GetMapStageData().enemySPNum_;
			skillPercent = apdat_.stageMap_.GetMapStageData().enemySPRatio_;

		} else if (type_ == 0 && IsBunshin()) {
			skillNum = 3;
			skillPercent = 10;
		}

		if (type_ == 1 || type_ == 0) {
			if (attackCnt_ > 0 && IsAttackSpecial(attackId_) == false) {
				// A skill is tried only on every skillNum-th attack and after a non-special one,
				// e.g. skillNum 3 fires on attack 3, 6 and so on, each time with skillPercent
				// chance.
				if (attackCnt_ % skillNum == 0 && main.AppData.Random4battle(100) < skillPercent && skill_.Size() > 0) {
					int skillIndex = main.AppData.Random4battle(skill_.Size());
					for (int i = 0; i < skill_.Size(); ++i) {
						// The scan starts at a random skill and wraps, skipping skills whose item
						// has kouka 6; if all are skipped, a normal attack is rolled.
						int ret = (skillIndex + i) % skill_.Size();
						Skill skil = (Skill)skill_.ElementAt(ret);
						AttackMotionData a = (AttackMotionData)apdat_.attackMotionData_[skil.attackId_];

						// アイテムでできない決めの技は除外
						if (a.item_ != -1) {
							StageItemData item = apdat_.stageItemData_[a.item_];
							if (item.CheckItemKouka(6)) {
								continue;
							}
						}

						return skil.attackId_;
					}
				}
			}
		}

		int attackId = -1;
		// Rolls repeat until the result differs from exclude, but a character with a single attack
		// entry takes it directly even when it equals exclude.
		while (attackId == exclude || attackId == -1) {

			// 攻撃
			int num = chara.GetAttackMotionPercentNum(far);
			int val = main.AppData.Random4battle(num, this);
			attackId = chara.GetAttackMotionIndexPercent(far, val);

			// 攻撃できない
			if (attackId == -1)
				return -1;

			// 攻撃が固定しているキャラはココ
			int[][] cAM = chara.GetAttackMotionArray(far);
			if (cAM.Length == 1) {
				attackId = cAM[0][1];
				break;
			}
		}
		return attackId;
	}

	//---------------------------------------------------------
	public int GetFrameLimitKnockBack() {
		// 一瞬にして殺すときのmotionEndFrameを取得
		return GetFrameLimitKnockBack(GetHp());
	}
	public int GetFrameLimitKnockBack(int hp) {
		// ダメージ技を取得
		Character chara = GetCharacter();
		// The frame limit is the last frame index of the knockback seb.
		int sebnum = chara.GetSebKnockBack();

		// 現在のダメージ技の参照フレーム
		return apdat_.resBody_.seb[sebnum].GetMaxFrame() - 1;
	}

	//---------------------------------------------------------
	public int GetFrameLimitDamage() {
		// ダメージ技を取得
		int sebnum = GetCharacter().GetSebDamage();
		return apdat_.resBody_.seb[sebnum].GetMaxFrame() - 1;
	}
	//---------------------------------------------------------
	public int GetFrameLimitAttack(int attackId) {
		// 状態が切り替わるまでにかかる時間は、以下のID参照
		// セブファイル
		int sebnum = GetAttackSeb(attackId);
		return apdat_.resBody_.seb[sebnum].GetMaxFrame() - 1;
	}
	public int GetAttackSeb(int attackId) {
		// Seb ids 110 and 130 are shifted by the character type times 2, e.g. type 1 makes 110
		// into 112.
		if(apdat_.attackMotionData_[attackId].seb_ == 110)
			return apdat_.attackMotionData_[attackId].seb_ + GetCharacter().type_ * 2;
		if(apdat_.attackMotionData_[attackId].seb_ == 130)
			return apdat_.attackMotionData_[attackId].seb_ + GetCharacter().type_ * 2;
		return apdat_.attackMotionData_[attackId].seb_;
	}
	public AttackMotionData GetAttackMotionData(int attackId) {
		return (AttackMotionData)apdat_.attackMotionData_[attackId];
	}

	public int GetAttackState(int attackId) {
		AttackMotionData a = apdat_.attackMotionData_[attackId];
		// Motion types map to states: 0 to 3, 1, 3 and 6 to 4, 2 to 5, 8 to 19, 5 to 20, and
		// anything else to 0.
		if (a.type_ == 0) {
			return 3;
		} else if (a.type_ == 1) {
			return 4;
		} else if (a.type_ == 2) {
			return 5;
		} else if (a.type_ == 3) {
			return 4;
		} else if (a.type_ == 6) {
			return 4;
		} else if (a.type_ == 8) {
			// ダンアタック
			return 19;
		} else if (a.type_ == 5) {
			// スペアタック
			return 20;
		}
		return 0;
	}
}

}
