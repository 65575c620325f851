/*
 * Advances one Human by one step of its state machine, branching on state_ to plan moves, start
 * and resolve attacks, fire projectiles, play being thrown, damaged or knocked back, run skills,
 * escape or die. No state logic runs while script_ holds queued commands or damageSpWait_ is
 * positive. Most branches read an animation from apdat_.resBody_.seb, chosen by a base index plus
 * 0 when dir_ is 1 and 1 otherwise. Field 1 of GetSprite(frame, 5) acts as a marker that picks the
 * frames where hits, projectiles, throws or effects happen. Results go out through ChangeState,
 * queued Add* commands, Damage calls on other humans and Ballet objects added to the stage map.
 */
using System;
using kairo.unity;
using kairo.unity.graph;
using kairo.unity.ui;

namespace game
{
	public partial class Human
	{
		/// <summary>
		/// The local frame from GetFrame drives animation lookups, while the field frame_ is tested
		/// where an action must happen on one exact frame, such as frame_ == 1.
		/// </summary>
		public void Control() {
			data.Character charc = GetCharacter();
			// Queued script commands take priority: while any remain, the state logic is skipped
			// so the queue can play out first.
			if (script_.Size() > 0) {
				return;
			}
			// A positive damageSpWait_ freezes all state handling; it is not decremented in this
			// method.
			if (damageSpWait_ > 0) {
				return;
			}
			int frame = GetFrame();
			if (state_ == 0) {
				Action();
			}
			else if (state_ == STATE_DEATH) {
				// The Check guard means bit 4 is only switched on the first time a dead human that
				// IsBunshin is seen.
				if (IsBunshin() && ! kairo.unity.util.BitUtil.Check(flag_, 4)) {
					flag_ = kairo.unity.util.BitUtil.On(flag_, 4);
				}

				// These two are cleared on every frame the human remains in STATE_DEATH.
				hpEffFrame_ = 0;
				oldHp_ = 0;
			}
			else if ((state_ == 2) ||
					 state_ == STATE_WAIT_ATTACK) {
				// moveChange stays true unless this frame already chose a new plan (attack, skill
				// or Action); only then do the walk-limit and retargeting checks below run. State
				// 2 never enters the block that clears it.
				bool moveChange = true;
				if (state_ == STATE_WAIT_ATTACK) {
					if (stageEnemyIndex_ != -1) {
						data.MapEnemyData med = apdat_.mapEnemyData_[stageEnemyIndex_];
						// escapeSecond_ is scaled by 20 to compare with stageFrame_, so a value of
						// 30 escapes once stageFrame_ passes 600; -1 disables the check.
						if (med.escapeSecond_ != -1 &&
							apdat_.stageMap_.stageFrame_ > med.escapeSecond_ * 20) {
							Escape();
							return;
						}

						// hpTerm_ is a percentage of max HP using integer math, multiplied first
						// and divided second: max 250 and hpTerm_ 40 give 10000 / 100 = 100, so
						// the item fires once HP is below 100.
						if (GetHp() < GetHpMax() * med.hpTerm_ / 100) {
							// The flag is set before the item is used, so the item is used at most
							// once per human even while HP stays low.
							if (! kairo.unity.util.BitUtil.Check(flag_, FLAG_HP_TERM_ITEM)) {
								flag_ = kairo.unity.util.BitUtil.On(flag_, FLAG_HP_TERM_ITEM);

								// ステージアイテム使用
								apdat_.stageMap_.UseItem(
										apdat_.stageItemData_[med.hpItem_],
										this, null, null, true, -1, false);
							}
						}
					}
					else {
						// With no map-enemy entry, a type 1 human whose character passes
						// Check(512) escapes once stageFrame_ exceeds 300 (15 * 20).
						if (type_ == 1 &&
							charc.Check(512) &&
							apdat_.stageMap_.stageFrame_ > 15 * 20) {

							Escape();
							return;
						}
					}

					// A finished stage overrides every target decision below.
					if (apdat_.stageMap_.IsStageFinish(apdat_.stageMap_.stageIndex_)) {
						// 万一ここへ来たら勝手に終わらせる
						ChangeState(16);
					}
					else if (target_ == null ||
						 target_.GetHp() <= 0) {
						// With no live target the human re-plans, and the walk-limit check is
						// skipped because Action has already set the next state.
						Action();
						moveChange = false;
					}
					else {
						// While attackWait_ is positive nothing starts and moveChange stays true,
						// so the walk-limit checks still run.
						if (attackWait_ == 0) {
							if (CheckHitAttack(target_, attackId_)) {
								// ターゲットを掴んでいるか捨てゼリフ中なら降ろさない
								if (!CheckAttackHumans() || IsSkill()) {
									// 即攻撃開始
									if (target_ != null) {
										UpdateDirect(target_);
									}
									// A type 1 human with an active skill uses it instead of a
									// normal attack; every other case enters the state from
									// GetAttackState.
									if (type_ == 1 &&
											IsSkill()) {
										UseSkill(target_);
									}
									else {
										ChangeState(GetAttackState(attackId_));
									}
									moveChange = false;
								}
							}
							else {
								Action();
								moveChange = false;
							}
						}
					}
				}
				if (moveChange) {

					// 移動制限に引っかかっていないかチェック
					// 引っかかっていたら戻してANTへ戻る。
					if (   x_ < GetWalkLimitLeft()
						|| x_ > GetWalkLimitRight()
						|| y_ < GetWalkLimitTop()
						|| y_ > GetWalkLimitBottom()) {
						// The human is reset to state 0 and one move command sends it 5 units back
						// inside the first limit it crossed. Checks go left, right, top, bottom,
						// so a corner overshoot is fixed one axis at a time.
						ChangeState(0);
						if (x_ <= GetWalkLimitLeft()) {
							AddCommandMove(GetWalkLimitLeft() + 5, y_, 0);
						}
						else if (x_ >= GetWalkLimitRight()) {
							AddCommandMove(GetWalkLimitRight() - 5, y_, 0);
						}
						else if (y_ <= GetWalkLimitTop()) {
							AddCommandMove(x_, GetWalkLimitTop() + 5, 0);
						}
						else if (y_ >= GetWalkLimitBottom()) {
							AddCommandMove(x_, GetWalkLimitBottom() - 5, 0);
						}
					}
					else {
						// A won or lost stage sends the human to state 16, which this method
						// leaves idle.
						if (apdat_.stageMap_ != null &&
								(apdat_.stageMap_.IsStageWin()
								|| apdat_.stageMap_.IsStageLose())) {
							ChangeState(16);
						}
						else if (frame_ >= 20 && state_ == 2) {
							// 20フレーム以上巡回状態ならもう一回攻撃ターゲット検索
							Human enemy = GetAttackTarget();
							// Retargeting clears the script so the plan from Action starts at once
							// instead of finishing the old path.
							if (enemy != null && target_ != enemy) {
								// 攻撃対象が変わった
								SetTarget(enemy);
								ClearScript();
								Action();
							}
						}
					}
				}
			}
			else if (state_ == 16) {
			}
			else if (state_ == STATE_WAIT_SEARCH) {
				// STATE_WAIT_SEARCH asks Action for a plan on every frame until it leaves this
				// state.
				Action();
			}
			else if (state_ == 10) {
				int seb = charc.GetSebThrown();
				seb += (dir_ == 1) ? 0: 1;
				Seb thrownSeb = apdat_.resBody_.seb[seb];
				int[] sp = thrownSeb.GetSprite(frame, 5);
				int mf = thrownSeb.GetMaxFrame();
				// In this thrown animation, marker -7 makes a frame where this body hits others,
				// and -8 a frame where the thrower's attack lands on this human.
				bool isEBreak = sp[1] == -7;
				bool isHit = sp[1] == -8;

				if (isHit &&
					target_ != null) {
					// Here target_ is the thrower, so damage is computed from its side with its
					// attackId_ and critical_, and KillHuman follows at once if HP reaches 0.
					int damage = target_.CalcDamage(
							this, target_.attackId_, target_.critical_);
					Damage(target_, damage, target_.critical_,
							false, -1,
							true, target_.attackId_, false);

					if (GetHp() <= 0) {
						KillHuman(lastDamageFrom_);
					}
				}
				else {
					if (frame >= 5 && frame <= 7 && target_ != null) {
						// 放り投げやられ
						float tgx = target_.x_ + ((target_.dir_ == 1) ? 10: -10);
						float tgy = target_.y_ + 2;
						if (target_.dir_ == 1) {
							SetDir(2);
							x_ = tgx + (x_ - tgx) / 2;
						}
						else if (target_.dir_ == 2) {
							SetDir(1);
							x_ = tgx - (tgx - x_) / 2;
						}
						if (y_ > target_.y_) {
							y_ = tgy + (y_ - tgy) / 2;
						}
						else {
							y_ = tgy - (tgy - y_) / 2;
						}
						if (frame == 4) {
							x_ = tgx;
							y_ = tgy;
						}
						// Clamping keeps the pulled body inside this human's own walk limits even
						// when the thrower stands near an edge.
						x_ = main.AppData.Clamp(x_, GetWalkLimitLeft(), GetWalkLimitRight());
						y_ = main.AppData.Clamp(y_, GetWalkLimitTop(), GetWalkLimitBottom());
					}
				}
				// On a break frame the thrown body hits other humans of its own type_ that are
				// attackable, visible, alive and not in excludeAttack_, using the thrower's
				// attack. Each victim is added to excludeAttack_ so it is not hit again while
				// listed there.
				if (isEBreak) {
					bool isDamage = false;
					bool isKill = false;
					for (int i = 0; i < apdat_.battleHumans_.Size(); i++) {
						Human human = apdat_.battleHumans_.ElementAt(i);

						if (human == this) {
							continue;
						}
						if (human.type_ != type_) {
							continue;
						}
						if (! human.IsAttackOk()) {
							continue;
						}
						if (! human.Visible()) {
							continue;
						}
						if (human.GetHp() <= 0) {
							continue;
						}
						if (excludeAttack_.Contains(human)) {
							continue;
						}

						if (target_ != null &&
								CheckHitAttack(human, target_.attackId_, true, true)) {
							int damage = target_.CalcDamage(human, target_.attackId_, false);
							human.Damage(this, damage, false, true, dir_, target_.attackId_);
							excludeAttack_.AddElement(human);
							isDamage = true;
							if (! isKill && human.GetHp() <= 0) {
								isKill = true;
								human.KillHuman(lastDamageFrom_);
							}
						}
					}
					// One hit sound plays per frame however many humans were damaged.
					if (isDamage) {

						apdat_.PlaySe(8);
					}
				}
				else if (frame >= mf - 1) {
					// throwアニメが終わったらそろそろ開放する
					if (GetHp() > 0) {
						ChangeState(STATE_STAND_UP);
					}
					else {
						// A thrown human still at 0 HP when the animation ends is killed here
						// instead of standing up.
						KillHuman(lastDamageFrom_);
					}
				}
			}
			else if (state_ == 5) {
				// 攻撃態勢
				data.AttackMotionData atm = GetAttackMotionData(attackId_);
				// State 5 needs a projectile type; with no motion data or balletType_ -1 it falls
				// back to Action.
				if (atm == null || atm.balletType_ == -1) {
					Action();
				}
				else {

					if (attackWait_ == 0) {
						if (frame_ == 1) {

							// Opponents are those with a different type_ that are visible, and for
							// type 1 only those on the current stage. isTurn becomes true once one
							// lies on the side dir_ checks (greater x for dir_ 1, smaller x for
							// 2), and the human flips only when opponents exist and none lies
							// there.
							bool isTurn = false;
							int encCount = 0;
							for (int i = 0; i < apdat_.battleHumans_.Size(); i++) {
								Human human = apdat_.battleHumans_.ElementAt(i);

								if (human.type_ == 1 &&
										human.stageIndex_ != apdat_.stageMap_.stageIndex_) {
									// 別のステージは除外
									continue;
								}

								if (human.type_ == type_) {
									continue;
								}
								if (! human.Visible()) {
									continue;
								}
								encCount++;
								if (dir_ == 1) {
									if (x_ < human.x_) {
										isTurn = true;
									}
								}
								else if (dir_ == 2) {
									if (x_ > human.x_) {
										isTurn = true;
									}
								}
								if (isTurn) {
									break;
								}
							}
							if (! isTurn && encCount > 0) {
								if (dir_ == 1) {
									SetDir(2);
								}
								else {
									SetDir(1);
								}
							}
							// The critical chance is a percent, GetCritical plus the value of
							// stage item 19: 15 and 10 give a critical when Random4battle(100,
							// this) returns below 25.
							critical_ = false;
							int critR = GetCritical();
							critR += GetStageItemValue(19);
							if (main.AppData.Random4battle(100, this) < critR) {
								// クリティカル
								critical_ = true;
								RemoveEffect(7);
								AddEffectTsuchiKemuri(charc.bodySize_);
							}
						}

						// frame is wrapped by the animation length so a looping attack replays,
						// and marker -2 or -3 on the wrapped frame fires a projectile.
						int seb = GetAttackSeb(attackId_);
						seb += (dir_ == 1) ? 0 : 1;
						Seb attackSeb = apdat_.resBody_.seb[seb];
						int mf = attackSeb.GetMaxFrame();
						frame %= mf;
						int[] sp = attackSeb.GetSprite(frame, 5);
						bool isBallet = sp[1] == -2;
						bool isBallet2 = sp[1] == -3;

						// Sound 25 plays for balletType_ 5 or 1, and sound 38 plays otherwise.
						if (isBallet || isBallet2) {
							if (atm != null) {
								if (atm.balletType_ == 5 ||
										atm.balletType_ == 1) {

									apdat_.PlaySe(25);
								}
								else {
									apdat_.PlaySe(38);
								}
							}
							else {
								apdat_.PlaySe(38);
							}

							// 弾道発射
							if (atm != null &&
									atm.balletMoveStyle_ == 1) {

								// Move style 1 aims at a grid cell. The speed sign follows dir_,
								// sprite fields 6 and 7 offset the start, and the end point is
								// worked out below.
								Human target = GetAttackTarget();
								Ballet ballet = new Ballet();
								ballet.human_ = this;
								ballet.attackId_ = attackId_;
								float spd = 4;
								if (atm != null) {
									spd = atm.balletSpeed_;
								}
								if (dir_ == 1) {
									ballet.x_ = x_ + sp[6];
									ballet.speed_ = spd;
								}
								else {
									ballet.x_ = x_ - sp[6];
									ballet.speed_ = -spd;
								}
								ballet.y_ = y_;
								ballet.z_ = z_ - sp[7];
								ballet.fromX_ = ballet.x_;
								ballet.fromY_ = ballet.y_;
								ballet.fromZ_ = ballet.z_;
								// In range, the end column is the target's column moved one step
								// toward the shooter. With the shooter in column 5, a target in
								// column 2 gives 3; a target in column 4 gives 5, which equals the
								// shooter's column, so it steps back to 4.
								if (target != null &&
										CheckHitAttack(target, attackId_)) {

									int[] from = apdat_.stageMap_.GetCellLocation(x_, y_);
									int[] to = apdat_.stageMap_.GetCellLocation(target.x_, target.y_);
									if (target.x_ < x_) {
										to[0]++;
										if (to[0] == from[0]) {
											to[0]--;
										}
										if (to[0] > from[0]) {
											to[0] = from[0];
										}
									}
									else {
										to[0]--;
										if (to[0] == from[0]) {
											to[0]++;
										}
										if (to[0] < from[0]) {
											to[0] = from[0];
										}
									}
									// Converting back to a cell centre makes the projectile end on
									// a grid point.
									int[] toXY = apdat_.stageMap_.GetCellCenter(to[0], to[1]);
									ballet.toX_ = toXY[0];
									ballet.toY_ = toXY[1];
								}
								else {
									// Out of range, the projectile flies 90 units forward at the
									// target's y, or its own y when there is no target, snapped to
									// the centre of that cell.
									ballet.toX_= x_ + 90 * ((dir_ == 1) ? 1: -1);
									ballet.toY_= (target != null) ? target.y_ : y_;
									int[] to = apdat_.stageMap_.GetCellLocation(
											ballet.toX_, ballet.toY_);
									int[] toXY = apdat_.stageMap_.GetCellCenter(to[0], to[1]);
									ballet.toX_ = toXY[0];
									ballet.toY_ = toXY[1];
								}
								ballet.toZ_ = 0;
								ballet.critical_ = critical_;
								apdat_.stageMap_.AddBallet(ballet);

								if (target != null) {
									UpdateDirect(target);
								}
							}
							else if (atm != null) {

								// Other move styles fly straight for (balletCellNum_ + 1) * 30
								// units, and lostFrame_ is that distance over the speed:
								// balletCellNum_ 2 at speed 6 gives 3 * 30 / 6 = 15 frames.
								Ballet ballet = new Ballet();
								ballet.human_ = this;
								ballet.attackId_ = attackId_;
								ballet.lostFrame_ = (int)((atm.balletCellNum_ + 1) * 30 / atm.balletSpeed_);
								// The start x defaults to hitXY[0] + hitXY[2] when dir_ is 1 and
								// hitXY[0] otherwise; styles 0 and 2 replace it with the sprite
								// offset.
								float[] hitXY = GetHitBodyRectXY();
								float spd = 4;
								if (atm != null) {
									spd = atm.balletSpeed_;
								}
								if (dir_ == 1) {
									ballet.x_ = hitXY[0] + hitXY[2];
									ballet.speed_ = spd;
								}
								else {
									ballet.x_ = hitXY[0];
									ballet.speed_ = -spd;
								}
								if (atm != null) {
									if (atm.balletMoveStyle_ == 0 ||
											atm.balletMoveStyle_ == 2) {
										ballet.x_ = x_ + sp[6];
									}
								}
								ballet.y_ = y_;
								ballet.z_ = z_ - sp[7];
								if (atm != null &&
										atm.balletMoveStyle_ == 4) {
									// 車が生まれるとき中心より生まれたほうが
									// 自然なので
									ballet.z_ = 0;
								}
								ballet.fromX_ = ballet.x_;
								ballet.fromY_ = ballet.y_;
								ballet.fromZ_ = ballet.z_;
								ballet.toZ_ = ballet.z_;
								if (dir_ == 1) {
									ballet.toX_ = ballet.fromX_ + (atm.balletCellNum_ + 1) * 30;
								} else {
									ballet.toX_ = ballet.fromX_ - (atm.balletCellNum_ + 1) * 30;
								}
								ballet.toY_ = ballet.fromY_;

								// Style 2 flies to the target's x instead, ends at height 0, and
								// recomputes lostFrame_ from that distance: 60 units at speed 4
								// gives 15 frames.
								if (atm != null &&
										atm.balletMoveStyle_ == 2) {
									if (target_ != null) {
										ballet.toX_ = target_.x_;
									}
									ballet.lostFrame_ =
											(int)(Math.Abs(ballet.toX_ - ballet.fromX_) /
											Math.Abs(ballet.speed_));
									ballet.toZ_ = 0;
								}
								ballet.critical_ = critical_;
								apdat_.stageMap_.AddBallet(ballet);
							}
							// critical_ is cleared after firing, and it is only rolled on frame_
							// 1, so later projectile frames of the same attack are never critical.
							critical_ = false;
						}
						// On the last animation frame the attack ends. notMoveAttackCount_ counts
						// attacks made since moveCount_ was last reset.
						if (frame % mf >= mf - 1) {
							flag_ = kairo.unity.util.BitUtil.Off(flag_, 144);
							UpdateAttackMotion(true, true, false, -1);

							ChangeState(STATE_WAIT_ATTACK);
							notMoveAttackCount_++;
							moveCount_ = 0;

							if (type_ == 1 && main.AppData.Random4battle(3) == 0) {
								// 三回に一回はターゲットをランダムに変える
								LockTarget(null);
								SetTarget(get_target_random());
							}
							// When GetSakusenTatakaikata is 2, or more than 4 plus
							// Random4battle2(2) stationary attacks were made, the human queues a
							// move to the GetEscapeCell2 cell with flag 16 on, then waits 20
							// frames in STATE_WAIT_ATTACK. A null cell leaves it in place.
							if (GetSakusenTatakaikata() == 2 ||
									notMoveAttackCount_ > 4 + main.AppData.Random4battle2(2)) {
								int[] to = GetEscapeCell2();
								if (to != null) {
									int[] xy = apdat_.stageMap_.GetCellCenter(to[0], to[1]);
									ChangeState(0);
									AddCommandFlagOn(16);
									MoveStart(xy[0], xy[1], 0, false, 0, true);
									AddCommandFlagOff(16);
									AddCommandState(STATE_WAIT_ATTACK);
									AddCommandWait(20, false);
								}
							}
							else if (target_ != null &&
									! CheckHitAttack(target_, attackId_)) {
								Action();
							}
						}
					}
				}
			}
			else if (state_ == 3 ||
					state_ == 4) {

				// A throwing attack on a target that IsDontThrown is cancelled before any frame is
				// processed.
				if (target_ != null &&
						target_.IsDontThrown() &&
						IsAttackNageru(attackId_)) {
					UpdateAttackMotion(true, false, false, attackId_);
					ChangeState(STATE_WAIT_ATTACK);
					return;
				}
				int seb = GetAttackSeb(attackId_);
				seb += (dir_ == 1) ? 0 : 1;
				Seb attackSeb = apdat_.resBody_.seb[seb];
				int mf = attackSeb.GetMaxFrame();
				frame %= mf;
				if (attackWait_ == 0) {// 攻撃インターバルでなければ

					data.AttackMotionData amd = GetAttackMotionData(attackId_);

					// About one frame-1 in 15 calls SetFukidashi with 1 or 11, but only when
					// fukidashiNo_ is -1 and the motion data fails Check(2).
					if (main.AppData.Random4battle(15, this) == 0 &&
						frame == 1 &&
						fukidashiNo_ == -1 &&
						amd != null && !amd.Check(2)) {

						int no = 0;
						if (main.AppData.Random4battle(2) == 0) {
							no = 1;
						}
						else {
							no = 11;
						}
						SetFukidashi(
								no,
								STATE_WAIT_ATTACK);
					}

					// Marker -2 and -3 are hits, and -3 also sets FLAG_DAMAGE_BACK on non-critical
					// hits. -4 is a hit that does the same and adds the victim to excludeAttack_.
					// -5 grabs the target for a throw, and -6 only plays a sound. Sprite fields 6
					// and 7 give the hit point offset.
					int[] sp = attackSeb.GetSprite(frame, 5);
					bool isCollision = sp[1] == -2;
					bool isCollision2 = sp[1] == -3;
					bool isMulti = sp[1] == -4;
					bool isThrown = sp[1] == -5;
					bool isEffect = sp[1] == -6;
					int cx = sp[6];
					int cy = sp[7];

					// When field 1 of layer 4 is -1, a -2 frame adds animation 105 at the hit
					// offset and a -3 frame adds 107.
					int[] dbgsp = attackSeb.GetSprite(frame, 4);
					if (dbgsp[1] == -1) {
						if (isCollision) {
							AddEffectGameAnimation(
									105,
									sp[6], sp[7],
									0, -1, charc.GetScale());
						}
						else if (isCollision2) {
							AddEffectGameAnimation(
									107,
									sp[6], sp[7],
									0, -1, charc.GetScale());
						}
					}

					// ジャンプ攻撃（中で浮遊用の||が入っている)
					if (kairo.unity.util.BitUtil.Check(flag_, FLAG_JUMP)) {
						// While airborne (jumpFrame_ below 20 or z_ above 1) mf is made
						// int.MaxValue so the last-frame test cannot end the attack; on landing mf
						// becomes frame + 1 so it ends on this frame.
						if (jumpFrame_ < 20) {
							// 浮遊状態
							mf = int.MaxValue;
						}
						else if (z_ > 1) {
							// 浮遊状態
							mf = int.MaxValue;
						}
						else {
							// 着地したので通常終了
							mf = frame + 1;
						}
						if (jumpFrame_ < 5) {
							// ジャンプ開始直後はスペシャルモーションは不発
							isCollision = false;
							isCollision2 = false;
							isMulti = false;
						}
					}

					// On frame_ 1 the target gets PrepareHit if in range; otherwise the human only
					// turns toward another opponent in range, without changing target_.
					if (frame_ == 1) {
						if (target_ != null) {
							if (CheckHitAttack(target_, attackId_)) {
								target_.PrepareHit(this);
							}
							else {
								Human attackTarget = GetAttackTarget();
								if (attackTarget != null &&
										attackTarget != target_ &&
										CheckHitAttack(attackTarget, attackId_)) {
									UpdateDirect(attackTarget);
								}
							}
						}
						critical_ = false;
						int critR = GetCritical();
						critR += GetStageItemValue(19);
						if (main.AppData.Random4battle(100, this) < critR) {
							// クリティカル
							critical_ = true;
							RemoveEffect(7);
							AddEffectTsuchiKemuri(charc.bodySize_);
						}
					}

					// A hit frame affects opponents that are attackable, not in excludeAttack_ and
					// pass CheckHitAttack. hitTargetType_ 1 picks one victim, and any other value
					// hits all of them.
					if (isCollision ||
						isCollision2 ||
						isMulti) {

						bool isDamage = false;
						bool isKill = false;

						// The single victim is the nearest by squared distance, with candidates 3
						// and 5 units away (9 and 25) choosing the first. The current target_ wins
						// outright as soon as it is found in range.
						if (amd.hitTargetType_ == 1) {
							Human near = null;
							for (int i = 0; i < apdat_.battleHumans_.Size(); i++) {
								Human human = apdat_.battleHumans_.ElementAt(i);
								if (human == this) {
									continue;
								}
								if (human.type_ == type_) {
									continue;
								}
								if (! human.IsAttackOk()) {
									continue;
								}
								if (excludeAttack_.Contains(human)) {
									continue;
								}

								if (CheckHitAttack(human, attackId_, false, true)) {

									if (near == null) {
										near = human;
									}
									else {
										float dst0 = (human.x_ - x_) * (human.x_ - x_) +
												(human.y_ - y_) * (human.y_ - y_);
										float dst1 = (near.x_ - x_) * (near.x_ - x_) +
												(near.y_ - y_) * (near.y_ - y_);
										if (dst0 < dst1) {
											near = human;
										}
									}
									if (target_ == human) {
										near = target_;
										break;
									}
								}
							}

							if (near != null) {
								if (! near.RandomKaihi(GetMeityuu())) {
									int damage = CalcDamage(
											near, attackId_, critical_);
									near.Damage(this, damage, critical_,
											false, (dir_ == 1) ? 2: 1,
											attackId_);

									if (! critical_) {
										if (isCollision2 || isMulti) {
											near.flag_ = kairo.unity.util.BitUtil.On(
													near.flag_, FLAG_DAMAGE_BACK);
										}
									}
									if (dir_ == 2) {
										near.AddEffectHit(
												(int)x_ + cx, (int)y_ + cy, critical_);
									}
									else {
										near.AddEffectHit(
												(int)x_ + cx, (int)y_ + cy, critical_);
									}
									// Clearing critical_ after the first damage means later
									// victims and later hit frames take normal damage.
									critical_ = false;
									if (isMulti) {
										// 別の敵に当たらないように
										excludeAttack_.AddElement(near);
									}
									isDamage = true;
								}
								else {
									// When RandomKaihi returns true no damage is dealt, but
									// isDamage is still set for a victim not already in state 7,
									// so the hit sound plays. A victim not using a skill turns to
									// the attacker, enters state 7 with its script cleared and its
									// jump flag off.
									if (near.state_ != 7) {
										isDamage = true;
										if (! isKill && near.GetHp() <= 0) {
											isKill = true;
										}
									}

									if (! near.IsSkill()) {
										near.UpdateDirect(this);
										if (near.state_ != 7) {
											near.AddEffectGuard();
										}
										near.ChangeState(7);
										near.ClearScript();
										near.flag_ = kairo.unity.util.BitUtil.Off(
											near.flag_, FLAG_JUMP);
									}
								}
								if (! isKill && near.GetHp() <= 0) {
									isKill = true;
								}
							}
						}
						else {
							// The all-hit branch applies the same damage, hit and state 7 handling
							// to every opponent in range instead of one.
							for (int i = 0; i < apdat_.battleHumans_.Size(); i++) {
								Human human = apdat_.battleHumans_.ElementAt(i);

								if (human == this) {
									continue;
								}
								if (human.type_ == type_) {
									continue;
								}
								if (! human.IsAttackOk()) {
									continue;
								}
								if (excludeAttack_.Contains(human)) {
									continue;
								}

								if (CheckHitAttack(human, attackId_, false, true)) {
									if (! human.RandomKaihi(GetMeityuu())) {
										int damage = CalcDamage(
												human, attackId_, critical_);
										human.Damage(this, damage, critical_,
											false, (dir_ == 1) ? 2: 1,
											attackId_);

										if (! critical_) {
											if (isCollision2 || isMulti) {
												human.flag_ = kairo.unity.util.BitUtil.On(
														human.flag_, FLAG_DAMAGE_BACK);
											}
										}
										if (dir_ == 2) {
											human.AddEffectHit(
													(int)x_ + cx, (int)y_ + cy, critical_);
										}
										else {
											human.AddEffectHit(
													(int)x_ + cx, (int)y_ + cy, critical_);
										}
										critical_ = false;
										if (isMulti) {
											// 別の敵に当たらないように
											excludeAttack_.AddElement(human);
										}
										isDamage = true;
										if (! isKill && human.GetHp() <= 0) {
											isKill = true;
										}
									}
									else {
										if (human.state_ != 7) {
											isDamage = true;
											if (! isKill && human.GetHp() <= 0) {
												isKill = true;
											}
										}

										if (! human.IsSkill()) {
											human.UpdateDirect(this);
											if (human.state_ != 7) {
												human.AddEffectGuard();
											}
											human.ChangeState(7);
											human.ClearScript();
											human.flag_ = kairo.unity.util.BitUtil.Off(
													human.flag_, FLAG_JUMP);
										}
									}
								}
							}
						}
						if (isDamage) {
							apdat_.PlaySe(8);
						}
					}
					else if (isThrown) {
						// A throw needs a live, in-range target that fails IsDamageMutekiState,
						// IsSkill and IsMuteki. The target then aims at this human, loses its
						// script and flag bits 176, enters state 10 at the current frame, faces
						// the thrower and drops to z 0.
						if (target_ != null &&
								target_.GetHp() > 0 &&
								! target_.IsDamageMutekiState() &&
								CheckHitAttack(target_, attackId_) &&
								! target_.IsSkill() &&
								! target_.IsMuteki()) {
							target_.SetTarget(this);
							target_.ClearScript();
							target_.flag_ = kairo.unity.util.BitUtil.Off(
								target_.flag_,
								176);
							target_.ChangeState(10, frame);

							if (dir_ == 1) {
								target_.SetDir(2);
							}
							else if (dir_ == 2) {
								target_.SetDir(1);
							}

							target_.z_ = 0;
						}
						else {

							// A failed grab costs a full attack interval and drops the target
							// before re-planning.
							attackWait_ = GetAttackInterval();
							SetTarget(null);
							ClearScript();
							Action();
						}
					}
					else if (isEffect) {
						apdat_.PlaySe(27);
					}

					// The target is dropped as soon as it is invisible or at 0 HP, even
					// mid-animation.
					if (target_ == null ||
							! target_.Visible() ||
							target_.GetHp() <= 0) {
						SetTarget(null);
					}

					// At the end, attackJumpResetId is attackId_ for projectile or jump attacks,
					// or the character's jump attack for throws that have one, and otherwise -1. A
					// later check overrides an earlier one when several apply.
					if (frame % mf >= mf - 1) {
						attackCnt_++;
						flag_ = kairo.unity.util.BitUtil.Off(
								flag_,
								144);
						int attackJumpResetId = -1;
						if(IsAttackBallet(attackId_))
						{
							attackJumpResetId = attackId_;
						}
						if(IsAttackJump(attackId_))
						{
							attackJumpResetId = attackId_;
						}
						if(IsAttackNageru(attackId_) && charc.GetJumpAttack() != -1)
						{
							attackJumpResetId = charc.GetJumpAttack();
						}
						UpdateAttackMotion(true, false, false, attackJumpResetId);

						if (state_ == 4 && target_ != null) {
							UpdateAttackPoint(target_, attackId_);
						}

						if (target_ == null ||
								! target_.Visible() ||
								target_.GetHp() <= 0) {
							SetTarget(null);
							ChangeState(STATE_WAIT_ATTACK);
						}
						else {
							ChangeState(STATE_WAIT_ATTACK);
						}
						notMoveAttackCount_++;
						moveCount_ = 0;

						if (type_ == 1 && main.AppData.Random4battle(3) == 0) {
							// 三回に一回はターゲットをランダムに変える
							LockTarget(null);
							SetTarget(get_target_random());
						}

						// In state 4, IsEncircleBody adds one more reason to move away, on top of
						// the same conditions used at the end of state 5.
						bool isEncircleBody = IsEncircleBody() &&
								state_ == 4;
						if (isEncircleBody ||
							(GetSakusenTatakaikata() == 2 ||
							 notMoveAttackCount_ > 4 + main.AppData.Random4battle2(2))) {
							int[] to = GetEscapeCell2();
							if (to != null) {
								int[] xy = apdat_.stageMap_.GetCellCenter(to[0], to[1]);
								ChangeState(0);
								AddCommandFlagOn(16);
								MoveStart(xy[0], xy[1], 0, false, 0, true);
								AddCommandFlagOff(16);
								AddCommandState(STATE_WAIT_ATTACK);
								AddCommandWait(20, false);
							}
						}
						else if (target_ != null &&
								! CheckHitAttack(target_, attackId_)) {
							Action();
						}
					}
				}
				else { // 攻撃インターバルなら
					// A nonzero attackWait_ abandons the attack at once.
					ClearScript();
					flag_ = kairo.unity.util.BitUtil.Off(
							flag_,
							176);
					ChangeState(STATE_WAIT_ATTACK);
				}
			}
			else if (state_ == 9) {
				flag_ = kairo.unity.util.BitUtil.Off(
						flag_,
						144);

				// The counter check runs on one frame only, frame_ equal to a third of the limit
				// by integer division, so a limit of 30 gives frame 10. It also needs the attacker
				// in range and FLAG_DONT_COUNTER off.
				int fld = GetFrameLimitDamage();
				// frame = GetFrameLimitDamage() / 3ならHitカウンターが
				// 発動する
				if (frame_ == fld / 3 &&
						lastDamageFrom_ != null &&
						CheckHitAttack(lastDamageFrom_, attackId_) &&
						! kairo.unity.util.BitUtil.Check(flag_, FLAG_DONT_COUNTER)) {

					// カウンター技チェック
					if (ExistNouryoku(6) && ! IsPiyoPiyo() &&
							! IsSkill()) {
						// GetNouryokuValue(6) is the percent chance. On success the human targets
						// and faces the attacker, clears attackWait_ and attacks at once, with the
						// effect scaled 200 for bodySize_ 2, 400 for 3, and 100 otherwise.
						int rate = GetNouryokuValue(6);
						if (main.AppData.Random4battle(100) < rate) {
							SetTarget(lastDamageFrom_);
							attackWait_ = 0;
							attackUniqueId_ = 0;
							UpdateDirect(lastDamageFrom_);
							ChangeState(GetAttackState(attackId_));

							int sizeRate = 100;
							if (charc.bodySize_ == 2) {
								sizeRate = 200;
							}
							if (charc.bodySize_ == 3) {
								sizeRate = 400;
							}
							AddEffectGameAnimation(
									71, 0, 0, 10, -1,
									sizeRate);
							flag_ = kairo.unity.util.BitUtil.On(
									flag_, FLAG_COUNTER);
							SetFukidashi(8, 10);
						}
					}
				}
				else if (frame >= fld) {
					// Once the damage limit is reached the human dies at 0 HP, enters state 11
					// while IsPiyoPiyo, or goes back to waiting.
					if (GetHp() <= 0) {
						KillHuman(lastDamageFrom_);
					}
					else if (IsPiyoPiyo()) {
						ChangeState(11);
					}
					else {
						ChangeState(STATE_WAIT_ATTACK);
					}
				}
			}
			else if (state_ == 8) {
				// On the last knockback frame the human dies through state 14 at 0 HP. Otherwise a
				// roll below knockbackPiyoPiyo_ sends it to state 11 unless IsHighTension, and
				// that chance is zero when the last attack's damageType_ is 1. If already
				// IsPiyoPiyo it also enters state 11, and in all other cases it stands up.
				int fld = GetFrameLimitKnockBack();
				if (frame >= fld - 1) {

					flag_ = kairo.unity.util.BitUtil.Off(
							flag_,
							144);

					int r = main.AppData.Random4battle(100, this);
					int knockBackPiyoPiyo = charc.knockbackPiyoPiyo_;

					// フライauは絶対にぴよらない
					if (lastDamageFromAttackId_ != -1 &&
							apdat_.attackMotionData_[lastDamageFromAttackId_].
							damageType_ == 1) {
						knockBackPiyoPiyo = 0;
					}

					if (GetHp() <= 0) {
						ChangeState(14);
						KillHuman(lastDamageFrom_);
					}
					else if (GetHp() > 0 && r < knockBackPiyoPiyo &&
							! IsHighTension()) {
						ChangeState(11);

						// The item from GetPiyopiyoItem is only added when ExistStageItem(20) is
						// false, so re-entering state 11 does not stack it.
						if (! ExistStageItem(20)) {
							data.StageItemData sd =
									data.StageItemData.GetPiyopiyoItem();
							AddStageItem(sd, sd.value_, sd.frame_, sd.count_, false);
						}

						// Opponents in state 0 or 2 that are visible, alive, not jumping, and
						// targeting either this human or nothing, drop their script and re-plan at
						// once. Those left in state 0 have BitUtil.On(flag_, 16) applied.
						for (int i = 0; i < apdat_.battleHumans_.Size(); i++) {
							Human human = apdat_.battleHumans_.ElementAt(i);
							if (human.type_ == type_) {
								// 敵同士なら関係ない
								continue;
							}
							if (! human.Visible()) {
								continue;
							}
							if (human.GetHp() <= 0) {
								continue;
							}
							if (human.target_ != null && human.target_ != this) {
								continue;
							}
							if (kairo.unity.util.BitUtil.Check(human.flag_, FLAG_JUMP)) {
								continue;
							}
							if (human.state_ == 0 ||
								human.state_ == 2) {
								// 攻撃開始位置へ戻す,攻撃態勢に入っているのもす
								// ぐにおろす
								human.ClearScript();
								human.Action();
								if (human.state_ == 0) {
									// キャラによってはこの時点でANTINATIONとなるかもしれないので
									human.flag_ =
											kairo.unity.util.BitUtil.On(
													human.flag_,
													16);
								}
							}
						}
					}
					else if (IsPiyoPiyo()) {
						ChangeState(11);
					}
					else {
						ChangeState(STATE_STAND_UP);
					}
				}
			}
			else if (state_ == 7) {
				// State 7 lasts until frame 16, then the human waits to attack.
				if (frame >= 16) {
					ChangeState(STATE_WAIT_ATTACK);
				}
			}
			else if (state_ == 14) {
				// On frame 1, state 14 plays sound 42 and adds animation 109 unless
				// FLAG_LAST_ENEMY is set; at frame 8 it becomes STATE_DEATH.
				if (frame == 1) {

					if (! kairo.unity.util.BitUtil.Check(flag_, FLAG_LAST_ENEMY)) {
						AddEffectGameAnimation(109, 0, 0, 0, -1, charc.GetScale());
					}
					apdat_.PlaySe(42);
				}
				if (frame >= 8) {
					ChangeState(STATE_DEATH);
				}
			}
			else if (state_ == 11) {
				flag_ = kairo.unity.util.BitUtil.Off(
						flag_,
						144);
				// State 11 holds until IsPiyoPiyo turns false.
				if (! IsPiyoPiyo()) {
					ChangeState(STATE_WAIT_ATTACK);
				}
			}
			else if (state_ == STATE_STAND_UP) {
				flag_ = kairo.unity.util.BitUtil.Off(
						flag_,
						144);

				// Standing up ends on the last frame of the character's stand-up animation by
				// queueing STATE_WAIT_ATTACK as a command rather than changing state directly.
				int seb = charc.GetSebStandUp();
				int mf = apdat_.resBody_.seb[seb].GetMaxFrame();
				if (frame >= mf - 1) {
					AddCommandState(STATE_WAIT_ATTACK);
				}
			}
			else if (state_ == 19) {
				// State 19 spawns a ring of projectiles on frame_ 1 when balletType_ is 4:
				// loopNum_ of them if it is above 1, otherwise 8, spaced every 360 / max degrees.
				data.AttackMotionData atm = GetAttackMotionData(attackId_);
				int breakFrame = 1;
				if (frame_ == breakFrame &&
						atm.balletType_ == 4) {
					int max = 8;
					if (atm.loopNum_ > 1) {
						max = atm.loopNum_;
					}

					for (int i = 0; i < max; i++) {
						Ballet ballet = new Ballet();
						ballet.human_ = this;
						ballet.attackId_ = attackId_;
						ballet.lostFrame_ = (int)(atm.balletCellNum_ * 30 / atm.balletSpeed_);
						ballet.element_ = GetElement();
						float spd = 4;
						if (atm != null) {
							spd = atm.balletSpeed_;
						}
						if (dir_ == 1) {
							ballet.speed_ = spd;
						}
						else {
							ballet.speed_ = -spd;
						}
						if (dir_ == 1) {
							// Angles mirror by facing. With max 8, dir_ 1 gives 180, 135, 90 and
							// on down to -135, while other facings give 0, 45, 90 and on up to
							// 315.
							ballet.degree_ = 180 - (360 / max) * i;
						}
						else {
							ballet.degree_ = (360 / max) * i;
						}
						ballet.x_ = x_;
						ballet.y_ = y_;
						// Each projectile starts at 150 percent of the character's height and 24
						// units out along its angle, with the y offset quartered, and heads for
						// target_ or else GetAttackTarget.
						ballet.z_ = z_ + charc.height_ * 150 / 100;
						ballet.fromX_ = ballet.x_;
						ballet.fromY_ = ballet.y_;
						ballet.fromZ_ = ballet.z_;
						double angle = ballet.degree_ / 180.0 * Math.PI;
						int dx = 24;

						ballet.x_ = ballet.fromX_ + (float)(dx * java.lang.JMath.Cos(angle));
						ballet.y_ = ballet.fromY_ + (float)(dx * java.lang.JMath.Sin(angle)) / 4;
						Human target = target_;
						if (target == null) {
							target = GetAttackTarget();
						}
						ballet.toZ_ = target.z_ +
								 target.GetCharacter().height_ / 2;
						ballet.toY_ = target.y_;
						ballet.toX_ = target.x_;
						ballet.target_ = target;

						apdat_.stageMap_.AddBallet(ballet);

						// Starting frames are staggered: dir_ 1 counts down from max - 1, and
						// other facings use degree_ / 10.
						if (dir_ == 1) {
							ballet.frame_ = max - i - 1;
						}
						else {
							ballet.frame_ = ballet.degree_ / 10;
						}
					}
				}
				// After the spawn frame, the state ends only when no projectile with balletType_ 4
				// from any owner remains on the map. The human then goes to state 2, waits 10 plus
				// Random4battle(20, this) frames, and returns to state 0.
				if (frame_ > breakFrame) {
					int cnt = 0;
					for (int i = 0;
							i < apdat_.stageMap_.ballets_.Size(); i++) {
						Ballet ballet = apdat_.stageMap_.ballets_.
								ElementAt(i);
						data.AttackMotionData atm2 =
								apdat_.attackMotionData_[ballet.attackId_];
						if (atm2.balletType_ == 4) {
							cnt++;
						}
					}
					if (cnt == 0) {
						attackCnt_++;

						UpdateAttackMotion(true, true, false, -1);
						SetTarget(null);
						ChangeState(2);
						AddCommandWait(
								main.AppData.Random4battle(20, this)+10, false);
						AddCommandState(0);
					}
				}
			}
			else if (state_ == 20) {
				flag_ = kairo.unity.util.BitUtil.Off(
						flag_,
						144);

				// State 20 runs a skill, and re-plans instead when skill_ is empty.
				if (skill_.Size() == 0) {
					Action();
					return;
				}

				data.AttackMotionData atm = apdat_.attackMotionData_[attackId_];
				data.StageItemData itemData = null;
				int seb = atm.seb_;
				// When the motion names an item, its animation index is shifted by charc.type_ *
				// 2.
				if (atm.item_ != -1) {
					// スキルは敵の攻撃アニメを利用
					itemData = apdat_.stageItemData_[atm.item_];
					seb += charc.type_ * 2;
				}

				// 攻撃用のＳＥＢ
				Seb attackSeb = apdat_.resBody_.seb[seb];
				int[] sp = attackSeb.GetSprite(frame, 5);
				bool isCollision = sp[1] == -2;
				bool isCollision2 = sp[1] == -3;
				int cx = sp[6];
				int cy = sp[7];
				int mf = attackSeb.GetMaxFrame();

				// On frame 1 of a type 5 motion that fails Check(2), SetFukidashi is called with
				// 1000 plus the motion id.
				if (! atm.Check(2) &&
						atm.type_ == 5 &&
						frame == 1) {
					SetFukidashi(1000 + atm.id_, 19);
				}

				// Each -2 or -3 frame calls UseItem, so an animation with several marked frames
				// uses the item once per marked frame.
				if (isCollision || isCollision2) {

					// ステージアイテム使用開始
					apdat_.stageMap_.UseItem(itemData, this,
							target_, GetAttackSkill(attackId_));
				}
				// When the skill animation ends the target is dropped and the human waits
				// Random4battle(20, this) frames before returning to state 0.
				if (frame % mf >= mf - 1) {
					UpdateAttackMotion(true, true, false, -1);

					SetTarget(null);
					ChangeState(STATE_WAIT_ATTACK);
					AddCommandWait(main.AppData.Random4battle(20, this), false);
					AddCommandState(0);
				}
			}
			else if (state_ == STATE_ESCAPE) {
				// Each frame, STATE_ESCAPE moves x_ by an eased amount against the facing
				// direction, and from frame_ 12 on the human is set to STATE_DEATH.
				x_ += Graph.Easing(
						10,
						0,
						12, frame_, 20) * ((dir_ == 1) ? -1: 1);
				if (frame_ >= 12) {
					ChangeState(STATE_DEATH);
				}
			}
		}
	}
}
