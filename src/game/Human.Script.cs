/*
 * Runs the command at the head of this character's script queue once per update. Each command is
 * an int array whose first element picks the action: moves, state changes, waits, turns, speech
 * balloons, events, flag edits, scattered reward drops, hit preparation and jumps. Most finished
 * commands remove themselves and return false, which keeps the update going, while a true result
 * ends the character's update for this frame. Move command 0 also drives combat: it checks for
 * stage win, scans apdat_.battleHumans_ for opponents in reach, and may replace the queue with a
 * fresh move followed by queued prepare-hit and wait-attack commands. Jump sets the per-frame jump
 * values and the jump flag.
 */
using java.lang;
using kairo.unity.math;
using kairo.unity.util;
using main;
using UnityEngine;

namespace game
{
	//
	//キャラクター実装
	//
	public partial class Human
	{
		//
		//スクリプト処理
		//trueを返した時、キャラクターを更新終了にします。
		public bool _script()
		{
			int[] scr = GetFirstScript();
			int scrId = scr[0];
			int trace = 0;
			data.Character ch = GetCharacter();
			try
			{
				//移動
				if (scrId == 20)
				{
					int mapX = scr[1];
					int mapY = scr[2];
					int spd = scr[3];
					// Once Move returns true the command is popped and false is returned, so the
					// next queued command can run in the same update.
					bool b = Move(mapX, mapY, spd);
					if (b == true)
					{
						script_.RemoveElementAt(0);
							return false;
					}
				}
				//移動
				else if (scrId == 0)
				{
					// With no stage map, the stage-win, target and dash checks are skipped and
					// only the plain move below runs.
					if (apdat_.stageMap_ != null)
					{
						//ステージクリア時
						if (apdat_.stageMap_.IsStageWin(apdat_.stageMap_.stageIndex_) == true)
						{
							ClearScript();
							ChangeState(Human.STATE_WAIT_ATTACK);
							return true;
						}
						//攻撃対象がいなければ待機状態へ
						else if (apdat_.stageMap_.IsStageWin(apdat_.stageMap_.stageIndex_) == false && GetAttackTarget() == null)
						{
							ClearScript();
							ChangeState(Human.STATE_WAIT_ATTACK);
							return true;
						}
						if (type_ == 1)
						{
							//自分が見えてない時で、見えている人数が0人の時は急速移動する
							java.util.Vector<Human> enemy = apdat_.stageMap_.GetVisibleEnemy();
							// High dash turns on only when no one is visible at all.
							if (enemy.IndexOf(this) == -1 && enemy.Size() == 0)
							{
								flag_ = BitUtil.On(flag_, Human.FLAG_DASH_HIGH);
							}
							//二人以上見えていたら急速移動しない。
							if (enemy.Size() > 2 && enemy.IndexOf(this) == -1)
							{
								flag_ = BitUtil.Off(flag_, Human.FLAG_DASH_HIGH);
							}
						}
					}
					int mapX = scr[1];
					int mapY = scr[2];
					int divSpd = scr[3];
					bool ck = true;
					bool b = false;
					// Only type_ 1 characters that are not using a skill may retarget when
					// crossing cells, further below.
					bool move = type_ == 1;
					if (IsSkill() == true)
					{
						ck = true;
						move = false;
					}
					if (ck == false && correctWait_ == 0 && apdat_.stageMap_ != null && state_ != 2 && state_ != Human.STATE_WAIT_ATTACK)
					{
						if (IsAttackJump(attackId_) == true || (IsAttackBallet(attackId_) == true && IsEncircleBody() == false) || IsAttackMoving(attackId_) == true)
						{
							if (target_ != null && CheckHitAttack(target_, attackId_))
							{
								ClearScript();
								ChangeState(Human.STATE_WAIT_ATTACK);
								flag_ = BitUtil.Off(flag_, Human.FLAG_CHECK_ONHUMAN);
								return true;
							}
						}
						//当たり判定計算
						float ox = x_;
						float oy = y_;
						Human other = null;
						int size = 15;
						float oleft = ox - size / 2;
						float otop = oy - 6;
						for (int i = 0; i < apdat_.battleHumans_.Size(); i++)
						{
							Human ht = apdat_.battleHumans_.ElementAt(i);
							if (ht.type_ == 1 && ht.stageIndex_ != apdat_.stageMap_.stageIndex_)
								continue;
							if (ht.Visible() == false)
								continue;
							if (ht.GetHp() <= 0)
								continue;
							if (ht == this)
								continue;
							if (BitUtil.Check(ht.flag_, 1025) == true)
								continue;
							if (ht.state_ == 8 || ht.x_ < apdat_.stageMap_.GetStageLeft() || ht.x_ > apdat_.stageMap_.GetStageRight())
								continue;
							data.Character chr = ht.GetCharacter();
							int hitSize = 15;
							float hitLeft = ht.x_ - hitSize / 2;
							float hitTop = ht.y_ - 6;
							if (KairoMath.CheckHitRect((int)hitLeft, (int)hitTop, size, 6, (int)oleft, (int)otop, hitSize, 6) == false)
								continue;
							if (other == null)
							{
								other = ht;
							}
							else
							{
								if (ht == lock_)
								{
									other = ht;
									break;
								}
								if (JMath.Abs(ht.x_ - ox) < JMath.Abs(other.x_ - ox))
								{
									other = ht;
								}
							}
						}
						if (other != null && other.type_ != type_)
						{//ターゲットに攻撃出来る時は攻撃開始
							ClearScript();
							if (type_ == 1)
							{
								SetTarget(other);
							}
							int[] p = UpdateAttackPoint(target_, attackId_);
							int[] cl = apdat_.stageMap_.GetCellLocation(x_, y_);
							if (cl[0] == p[0] && cl[1] == p[1] && CheckHitAttack(target_, attackId_) == true)
							{
								ChangeState(Human.STATE_WAIT_ATTACK);
								flag_ = BitUtil.Off(flag_, Human.FLAG_CHECK_ONHUMAN);
								return true;
							}
							flag_ = BitUtil.On(flag_, Human.FLAG_CHECK_ONHUMAN);
							ClearScript();
							Action();
							SetCorrectWait(100);
							return true;
						}
						else if (other != null && other.type_ == type_)//重なってたら走法修正
						{
							flag_ = BitUtil.On(flag_, Human.FLAG_CHECK_ONHUMAN);
							ClearScript();
							Action();
							SetCorrectWait(100);
							return true;
						}
					}
					// When the following queued command is also a move, the retarget check below
					// runs between cells as well, not only on arrival.
					bool nextcell = false;
					//咄嗟にUターンしないようにする
					if (script_.Size() > 1)
					{
						int[] nextScr = script_.ElementAt(1);
						if (nextScr[0] == 0)
						{
							nextcell = true;
						}
					}
					b = Move(mapX, mapY, divSpd);
					// After moving, the code looks for an opponent of a different type_ on the
					// current stage that is visible, alive, has none of the 1025 mask bits set, is
					// not in state 8 and stands within the stage's left and right bounds.
					if (apdat_.stageMap_ != null && state_ != 2 && state_ != Human.STATE_WAIT_ATTACK && IsSkill() == false)//ジャンプ中は当たり判定しない
					{
						Human target = null;
						for (int i = 0; i < apdat_.battleHumans_.Size(); i++)
						{
							Human ht = apdat_.battleHumans_.ElementAt(i);
							if (ht.type_ == type_)
								continue;
							if (ht.type_ == 1 && ht.stageIndex_ != apdat_.stageMap_.stageIndex_)
								continue;
							if (ht.Visible() == false)
								continue;
							if (ht.GetHp() <= 0)
								continue;
							if (ht == this)
								continue;
							if (BitUtil.Check(ht.flag_, 1025) == true)
								continue;
							if (ht.state_ == 8 || ht.x_ < apdat_.stageMap_.GetStageLeft() || ht.x_ > apdat_.stageMap_.GetStageRight())
								continue;
							// Among candidates that CheckHitAttack accepts, whichever of lock_ or
							// target_ comes first in the list wins at once; otherwise the
							// horizontally nearest candidate is kept.
							if (CheckHitAttack(ht, attackId_) == true)
							{
								//攻撃開始
								if (ht == lock_)
								{
									target = ht;
									break;
								}
								if (ht == target_)
								{
									target = ht;
									break;
								}
								if (target == null || JMath.Abs(ht.x_ - x_) < JMath.Abs(target.x_ - x_))
								{
									target = ht;
								}
							}
						}
						if (target != null)
						{
							int[] p = UpdateAttackPoint(target, attackId_);
							int[] cl = apdat_.stageMap_.GetCellLocation(x_, y_);
							// The attack starts only if this character already stands on the
							// attack cell picked by UpdateAttackPoint and the hit check still
							// passes.
							if (cl[0] == p[0] && cl[1] == p[1] && CheckHitAttack(target, attackId_) == true)
							{//ターゲットに着いた時に攻撃出来る時は攻撃開始
								SetTarget(target);
								ClearScript();
								if (IsAttackBallet(attackId_) == false)
								{
									target_.PrepareHit(this);
								}
								ChangeState(Human.STATE_WAIT_ATTACK);
								return true;
							}
							else
							{//ターゲットに攻撃出来る時の走法修正
								// correctWait_ throttles path correction: a new Action runs only
								// when the 100 wait from the previous correction has expired.
								if (correctWait_ == 0)
								{
									flag_ = BitUtil.On(flag_, Human.FLAG_CHECK_ONHUMAN);
									SetCorrectWait(100);
									ClearScript();
									Action();
								}
								// Clearing move skips the cell-crossing retarget below, because a
								// target in reach was already handled.
								move = false;
							}
						}
					}
					if (b == true || nextcell == true)
					{
						if (target_ != null && state_ != 2 && state_ != Human.STATE_WAIT_ATTACK && apdat_.stageMap_ != null && move == true)
						{
							move = false;
							int[] cl = apdat_.stageMap_.GetCellLocation(x_, y_);
							int[] cl2 = apdat_.stageMap_.GetCellLocation(x_ + vx_, y_ + vy_);
							int[] cent = apdat_.stageMap_.GetCellCenter(cl[0], cl[1]);
							// cent2 is the center of the cell that the next step (position plus
							// velocity) would enter.
							int[] cent2 = apdat_.stageMap_.GetCellCenter(cl2[0], cl2[1]);
							//クロスマス判定
							if (vx_ > 0)
							{
								if (x_ < cent2[0] && x_ + vx_ >= cent2[0])
								{
									move = true;
								}
							}
							else if (vx_ < 0)
							{
								if (x_ > cent2[0] && x_ + vx_ <= cent2[0])
								{
									move = true;
								}
							}
							if (vy_ > 0)
							{
								if (y_ < cent2[1] && y_ + vy_ >= cent2[1])
								{
									move = true;
								}
							}
							else if (vy_ < 0)
							{
								if (y_ > cent2[1] && y_ + vy_ <= cent2[1])
								{
									move = true;
								}
							}
							if (b == true)
							{//マスに到着した時なら常に判定
								move = true;
							}
							if (correctWait_ == 0 && move == true)
							{
								int[] cls = UpdateAttackPoint(target_, attackId_);
								int[] cent3 = apdat_.stageMap_.GetCellCenter(cls[0], cls[1]);
								int[] cl3 = apdat_.stageMap_.GetCellLocation(x_, y_);
								// Already on the attack cell: the attack starts right away, and
								// false keeps this update running.
								if (cl3[0] == cls[0] && cl3[1] == cls[1])
								{//ターゲットに着いた時に攻撃出来る時は攻撃開始
									ClearScript();
									if (IsAttackBallet(attackId_) == false)
									{
										target_.PrepareHit(this);
									}
									ChangeState(Human.STATE_WAIT_ATTACK);
									return false;
								}
								//目標に届かない時は目標を捨てる
								int[][][] route = apdat_.stageMap_.GetRouteMapDFS(cls[0], cls[1], false);
								if (route[cl3[1]][cl3[0]][0] == int.MaxValue)
								{
									ClearScript();
									if (target_ != null && target_.target_ == this)
									{
										target_.SetTarget(null);
									}
									SetTarget(null);
									return true;
								}
								ClearScript();
								// correctWait_ is 0 in this branch, so the last argument reduces
								// to IsSkill().
								bool result = MoveStart(cent3[0], cent3[1], 0, false,
									0, (correctWait_ != 0 || IsSkill() == true) ? true : false);
								// If the move cannot start, the attack motion and unique id are
								// refreshed and the queue is left empty.
								if (result == false && IsSkill() == false)
								{
									UpdateAttackMotion(false, false, true);
									UpdateAttackUniqueId();
									ClearScript();
									return true;
								}
								// These are queued after the new move commands, so the hit is
								// prepared and the wait-attack state begins only after the
								// character arrives.
								AddCommandPrepareHit();
								AddCommandState(STATE_WAIT_ATTACK);
								ChangeState(0);//移動状態
								return true;
							}
						}
					}
					// Arrival with no retarget pops this move; otherwise the command stays queued
					// and the true result at the end of the method ends the update.
					if (b == true)
					{
						if (script_.Size() > 0)
						{
							script_.RemoveElementAt(0);
						}
						return false;
					}
				}
				else if (scrId == 2)
				{
					//状態変化
					ChangeState(scr[1]);
					script_.RemoveElementAt(0);
					return false;
				}
				else if (scrId == 3)
				{
					// The character is removed from the app data, so true is returned to stop
					// updating it.
					apdat_.RemoveHuman(this);
					script_.RemoveElementAt(0);
					return true;
				}
				else if (scrId == 4)
				{
					//ウェイト
					if (scr[2] == 1)
					{
						// With scr[2] equal to 1, the animation frame is held at 0 for the whole
						// wait.
						frame_ = 0;
					}
					// The counter lives in scr[1] and counts down once per call, e.g. 3 keeps the
					// command for three calls; the first two fall through and return true.
					scr[1]--;
					if (scr[1] <= 0)
					{
						script_.RemoveElementAt(0);
						return false;
					}
				}
				else if (scrId == 1)
				{
					//ターン
					SetDir(scr[1]);
					script_.RemoveElementAt(0);
					return false;
				}
				else if (scrId == 6)
				{
					//ふきだし
					fukidashiNo_ = scr[1];
					fukidashiTimeMax_ = scr[2];
					fukidashiTime_ = 0;
					script_.RemoveElementAt(0);
					return false;
				}
				else if (scrId == 7)
				{
					//イベント
					apdat_.ExecEvent(scr[1], apdat_.save_.strs[0] + "\t" + GetName(), null);
					script_.RemoveElementAt(0);
					return false;
				}
				else if (scrId == 8)
				{
					// Command 8 overwrites the entire flag word, while 9 and 10 set or clear only
					// the given bits.
					flag_ = scr[1];
					script_.RemoveElementAt(0);
					return false;
				}
				else if (scrId == 9)
				{
					flag_ = BitUtil.On(flag_, scr[1]);
					script_.RemoveElementAt(0);
					return false;
				}
				else if (scrId == 10)
				{
					flag_ = BitUtil.Off(flag_, scr[1]);
					script_.RemoveElementAt(0);
					return false;
				}
				else if (scrId == 11)
				{
					//解放
					ChangeState(0);
					script_.RemoveElementAt(0);
					return false;
				}
				else if (scrId == 12)
				{
					// The command id is stripped and the remaining values are run as a script of
					// their own by apdat_.
					int[] newscr = new int[scr.Length - 1];
					JSystem.Arraycopy(scr, 1, newscr, 0, newscr.Length);
					apdat_.ExecuteScript(newscr, false, null, null);
					script_.RemoveElementAt(0);
					return false;
				}
				else if (scrId == 14)
				{
					//報酬
					int rewardType = scr[1];
					int rewardId = scr[2];
					int count = scr[3];
					// These reward types, or any reward when type_ is 7, drop a single item at the
					// character's own position.
					if (rewardType == 0 || type_ == 7 || rewardType == 5 || rewardType == 6 || rewardType == 7 || rewardType == 2 || rewardType == 4)
					{
						apdat_.stageMap_.AddReward(rewardType, x_, y_, x_, y_, rewardId);
					}
					// Types 1 and 8 scatter count items around a ring; count > 0 keeps the 360 /
					// count division valid.
					if ((rewardType == 1 || rewardType == 8) && rewardId != -1 && count > 0)
					{
						int hit = 6;
						// Items are spaced evenly, e.g. count 4 gives angles bn, bn+90, bn+180 and
						// bn+270.
						int add = 360 / count;
						int bn = 0;
						if (count < hit)
						{
							// For small drops the ring is rotated by a random multiple of 30
							// degrees, and below the radius is random rather than the fixed 80.
							bn = main.AppData.Random4battle(hit, this) * 30;
						}
						for (int i = 0; i < count; i++)
						{
							int dir = bn + add * i;
							double rad = dir / 180.0 * JMath.PI;
							int dist = 80;
							if (count < hit)
							{
								dist = 16 + main.AppData.Random4battle(24, this);
							}
							double x = dist * JMath.Cos(rad);
							double y = dist * JMath.Sin(rad);
							// Dividing y by 3 flattens the ring into an ellipse, e.g. angle 90 at
							// distance 80 lands about 26.7 below the character.
							apdat_.stageMap_.AddReward(rewardType, x_, y_, (float)(x_ + x), (float)(y_ + y / 3), rewardId);
						}
					}
					if (script_.Size() > 0)
					{
						script_.RemoveElementAt(0);
					}
					return false;
				}
				else if (scrId == Human.SCR_ELEMNT)
				{
					int qid = scr[1];
					int count = scr[2];
					// Same ring scatter as type 1, but with reward type 3 and id qid, a rotation
					// in multiples of 60 and a random radius of 16 plus Random4battle(36).
					int add = 360 / count;
					int hit = 6;
					int no = main.AppData.Random4battle(hit, this);
					int bn = no * 60;
					for (int i = 0; i < count; i++)
					{
						int dir = bn + add * i;
						double rad = dir / 180.0 * JMath.PI;
						int dist = 80;
						//アイテムドロップ
						if (count < hit)
						{
							dist = 16 + main.AppData.Random4battle(36, this);
						}
						double x = dist * JMath.Cos(rad);
						double y = dist * JMath.Sin(rad);
						apdat_.stageMap_.AddReward(3, x_, y_, (float)(x_ + x), (float)(y_ + y / 3), qid);
					}
					if (script_.Size() > 0)
					{
						script_.RemoveElementAt(0);
					}
					return false;
				}
				else if (scrId == 19)
				{
					// Same scatter again, dropping reward type 4 with id 0.
					int count = scr[1];
					int add = 360 / count;
					int hit = 6;
					int no = main.AppData.Random4battle(hit, this);
					int bn = no * 60;
					for (int i = 0; i < count; i++)
					{
						int dir = bn + add * i;
						double rad = dir / 180.0 * JMath.PI;
						int dist = 80;
						//バレット
						if (count < hit)
						{
							dist = 16 + main.AppData.Random4battle(36, this);
						}
						double x = dist * JMath.Cos(rad);
						double y = dist * JMath.Sin(rad);
						apdat_.stageMap_.AddReward(4, x_, y_, (float)(x_ + x), (float)(y_ + y / 3), 0);
					}
					if (script_.Size() > 0)
					{
						script_.RemoveElementAt(0);
					}
					return false;
				}
				else if (scrId == 16)
				{
					//ヒット準備
					if (target_ != null)
					{
						target_.PrepareHit(this);
					}
					if (script_.Size() > 0)
					{
						script_.RemoveElementAt(0);
					}
					return false;
				}
				else if (scrId == 17)
				{
					//ジャンプ判定
					int jx = scr[1];
					int jy = scr[2];
					int jz = scr[3];
					// Jump targets are computed only for jump attacks; for any other attack the
					// command is just popped.
					if (IsAttackJump(attackId_) == true && target_ != null)
					{
						jx = 0;
						float d = JMath.Abs(x_ - target_.x_);
						// A target nearer than half the jump distance is jumped over to the
						// mirrored point, e.g. distance 100, x_ 0, target at 30 gives jx 60;
						// otherwise the full distance is jumped toward it.
						if (d < GetJumpDistance() / 2)
						{
							if (x_ < target_.x_)
							{
								jx = (int)(x_ + d * 2);
							}
							else
							{
								jx = (int)(x_ - d * 2);
							}
						}
						else
						{
							if (x_ < target_.x_)
							{
								jx = (int)x_ + GetJumpDistance();
							}
							else
							{
								jx = (int)x_ - GetJumpDistance();
							}
						}
						// The landing point is clamped to the walk limits, so it can fall short of
						// the computed value.
						jx = AppData.Clamp(jx, GetWalkLimitLeft(), GetWalkLimitRight());
						d = JMath.Abs(y_ - target_.y_);
						if (d < GetJumpDistance() / 2)
						{
							if (y_ < target_.y_)
							{
								jy = (int)(y_ + d * 2);
							}
							else
							{
								jy = (int)(y_ - d * 2);
							}
						}
						else
						{
							if (y_ < target_.y_)
							{
								jy = (int)y_ + GetJumpDistance();
							}
							else
							{
								jy = (int)y_ - GetJumpDistance();
							}
						}
						jy = AppData.Clamp(jy, GetWalkLimitTop(), GetWalkLimitBottom());
						Jump(jx, jy, jz);
					}
					else if (IsAttackJump(attackId_) == true && target_ == null)
					{//敵を検索が終わったならば、攻撃
						// Without a current target, a fresh attack target adjusts only jx; jy
						// keeps the script value, and if none is found both keep their script
						// values.
						Human at = GetAttackTarget();
						if (at != null)
						{
							jx = 0;
							float d = JMath.Abs(x_ - at.x_);
							if (d < GetJumpDistance() / 2)
							{
								if (x_ < at.x_)
								{
									jx = (int)(x_ + d * 2);
								}
								else
								{
									jx = (int)(x_ - d * 2);
								}
							}
							else
							{
								if (x_ < at.x_)
								{
									jx = (int)x_ + GetJumpDistance();
								}
								else
								{
									jx = (int)x_ - GetJumpDistance();
								}
							}
							jx = AppData.Clamp(jx, GetWalkLimitLeft(), GetWalkLimitRight());
						}
						Jump(jx, jy, jz);
					}
					if (script_.Size() > 0)
					{
						script_.RemoveElementAt(0);
					}
					return false;
				}
			}
			catch (System.Exception e)
			{
				// On any exception the scrId and trace are logged, and the method then returns
				// true with the command still queued.
				Log.Info("Human scrId:" + scrId + "\ttrace:" + trace, null);
				Log.Info(e);
			}
			finally
			{
				// insertScriptIndex_ is reset on every exit, including each return inside the try.
				insertScriptIndex_ = -1;
			}
			// Reached when a move or wait has not finished or after an exception, leaving the head
			// command queued for the next update.
			return true;
		}

		public void Jump(float tx, float ty, float topZ)
		{
			// Velocities divide by time - 5, e.g. a 150 horizontal distance gives jumpVx_ 10 per
			// frame, so 15 frames cover the full distance.
			int time = 20;
			jumpTime_ = time;
			jumpVx_ = (tx - x_) / (jumpTime_ - 5);
			jumpVy_ = (ty - y_) / (jumpTime_ - 5);
			jumpTopZ_ = topZ;
			jumpFrame_ = 0;
			// The jump flag set here is what the movement code checks to skip hit tests while
			// airborne.
			flag_ = BitUtil.On(flag_, Human.FLAG_JUMP);
		}
	}
}
