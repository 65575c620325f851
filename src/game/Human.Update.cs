/*
 * Advances one Human by a single frame. Update counts down timers, then either finishes a pending
 * damage wait or runs Script and a per-state branch that steps frame_ and applies state-specific
 * pushes along x_ and z_. After that it handles the jump arc, hovering or falling on z_, and
 * facing. Last, it adds vx_/vy_ to the position once, resets them to zero and ages params_.
 * Velocity set earlier in the frame, including by Script, therefore moves the Human for this frame
 * only. UpdateParameter ages the fukidashi timer on its own schedule.
 */
namespace game {
	using util = kairo.unity.util;

	public partial class Human {

		public void Update() {
			data.Character chr = this.GetCharacter();

			// Reset every frame, so whatever sets overwriteSeb_ must set it again on each frame it
			// is wanted.
			this.overwriteSeb_ = -1;

			if (this.tyokuzen_muki_henkou_frame_ > 0) {
				this.tyokuzen_muki_henkou_frame_--;
			}

			// While damageSpWait_ is positive, Script and all state logic are skipped. On the
			// frame it reaches zero the Human is killed if HP is 0 or less, otherwise it enters
			// state 8. For example, a value of 3 skips three frames, and the third decrement
			// triggers the decision.
			if (this.damageSpWait_ > 0) {
				this.damageSpWait_--;
				if (this.damageSpWait_ == 0) {
					if (this.GetHp() <= 0) {
						KillHuman(lastDamageFrom_);
					} else {
						this.ChangeState(8);
					}
				}
			} else {
				Script();


				// State 1 skips everything below, including the timer countdowns, velocity
				// application and UpdateParams.
				if (this.state_ == 1) {
					// なにもしない
				} else {
					int _frameAdd = 1;
					// At move speed 4 or more the walk animation advances two frames per update.
					if (this.GetMoveSpeed() >= 4) {
						_frameAdd = 2;
					}

					if (this.state_ == 0 && (vx_ != 0 || vy_ != 0)) {
						this.frame_ = (this.frame_ + _frameAdd) % int.MaxValue;

						// Event 49 runs only for characters with flag 512, while x_ is inside the
						// stage and CheckAlreadyEvent(49) is false.
						if (chr.Check(512)
							&& (this.x_ >= apdat_.stageMap_.GetStageLeft() && this.x_ <= apdat_.stageMap_.GetStageRight())  // ステージ内
							&& !apdat_.CheckAlreadyEvent(49)) {
							apdat_.ExecEvent(49, null, null);
						}

					} else if (this.state_ == 3) {
						this.frame_++;

					} else if (this.state_ == 4) {// 突進
						this.frame_++;
						if (this.attackWait_ == 0) {
							// Airborne rush after frame 10: moves 6 forward and drops z_ by 4 per
							// frame down to 0, so z_ 12 lands in three frames.
							if (this.GetSky() > 0 && this.z_ > 0 && this.frame_ >= 10) {
								float _addx = 6 * (this.dir_ == 1 ? 1 : -1);
								this.x_ = main.AppData.Clamp(this.x_ + _addx, this.GetWalkLimitLeft() + 5, this.GetWalkLimitRight() - 5);
								this.z_ = main.AppData.ClampMin((int)this.z_ - 4, 0);
							} else if (util.BitUtil.Check(flag_, Human.FLAG_JUMP) == false) {
								int _sebIndex = this.GetAttackSeb(this.attackId_);
								// The attack sequence for facing 1 is at the base index, and the
								// other facing uses the next index.
								_sebIndex += this.dir_ == 1 ? 0 : 1;
								kairo.unity.ui.Seb _seb = apdat_.resBody_.seb[_sebIndex];
								int _maxFrame = _seb.GetMaxFrame();
								int frame = this.GetFrame();
								frame %= _maxFrame;
								int[] _la = _seb.GetSprite(frame, 5);
								// The rush only slides on animation frames whose layer-5 sprite
								// entry has -4 in slot 1.
								bool _dash = _la[1] == -4;

								bool _mx = this.ExistHitMovingInfo(this.attackId_);
								// Attacks without hit moving info slide on every frame.
								if (_mx == false) {
									_dash = true;
								}
								if (_dash) {
									float _addx = this.GetMoveSpeed() * (this.dir_ == 1 ? 1 : -1);
									this.x_ = main.AppData.Clamp(this.x_ + _addx, this.GetWalkLimitLeft() + 5, this.GetWalkLimitRight() - 5);
								}
							}
						}
					} else if (this.state_ == 8) {
						this.frame_++;

						if (this.frame_ == 1) {
							apdat_.PlaySe(16);
						}

						// ごっさかえし
						int _FrmMax = this.GetFrameLimitKnockBack(1);
						if (this.frame_ < _FrmMax && util.BitUtil.Check(this.flag_, Human.FLAG_LAST_ENEMY) && this.GetHp() <= 0) {
							// 最後の敵は後ろに下がらない
						} else if (this.frame_ < _FrmMax && chr.type_ != 4) {
							int _val = 8;
							// Knockback eases from 8 toward 0 over _FrmMax frames, signed against
							// dir_ so the push goes opposite the facing, clamped 5 inside the walk
							// limits.
							float _addx = kairo.unity.graph.Graph.Easing(_val, 0, _FrmMax, this.frame_, 80) * (this.dir_ == 1 ? -1 : 1);
							this.x_ = main.AppData.Clamp(this.x_ + _addx, this.GetWalkLimitLeft() + 5, this.GetWalkLimitRight() - 5);
						}

						if (this.frame_ == 9) {
							this.AddEffectTsuchiKemuri(chr.bodySize_);
						}
					} else if (this.state_ == 10) {
						this.frame_++;
						int _sebIndex = chr.GetSebThrown();
						kairo.unity.ui.Seb _seb = apdat_.resBody_.seb[_sebIndex];
						// State 10 moves only on frames whose sprite entry carries -7, so the push
						// and the height arc follow the animation data.
						int[] _la = _seb.GetSprite(this.frame_, 5);
						bool _isMove = _la[1] == -7;
						int _maxFrame = _seb.GetMaxFrame() - 1;

						if (_isMove) {
							int _val = 14;
							float _addx = kairo.unity.graph.Graph.Easing(_val, 2, _maxFrame, this.frame_, 20) * (this.dir_ == 1 ? -1 : 1);
							this.x_ = main.AppData.Clamp(this.x_ + _addx, this.GetWalkLimitLeft() + 5, this.GetWalkLimitRight() - 5);

							// The height arc is offset by 6 frames from frame_.
							this.z_ = main.AppData.GetParabolaValue(36, 20, this.frame_ - 6);
						}
						if (this.frame_ == 26) {
							this.AddEffectTsuchiKemuri(chr.bodySize_);
						}


					} else if (this.state_ == 9) {
						this.frame_++;
						// Back push starts at frame 2 and only when FLAG_DAMAGE_BACK is set; state
						// 7 below applies the same push without that flag check.
						if (this.frame_ >= 2 && util.BitUtil.Check(this.flag_, Human.FLAG_DAMAGE_BACK) && chr.type_ != 4) {
							// ごっさかえし
							int _val = 8;
							float _addx = kairo.unity.graph.Graph.Easing(chr.GetDamageMoveX(), 0, _val, this.frame_ - 2, 20) * (this.dir_ == 1 ? -1 : 1);
							this.x_ = main.AppData.Clamp(this.x_ + _addx, this.GetWalkLimitLeft() + 5, this.GetWalkLimitRight() - 5);
						}

					} else if (this.state_ == 11) {
						this.frame_++;
					} else if (this.state_ == 16) {
						this.frame_++;
					} else if (this.state_ == Human.STATE_WAIT_SEARCH) {
						this.frame_++;
					} else if (this.state_ == 7) {
						this.frame_++;
						if (this.frame_ >= 2 && chr.type_ != 4) {
							// ごっさかえし
							int _val = 8;
							float _addx = kairo.unity.graph.Graph.Easing(chr.GetDamageMoveX(), 0, _val, this.frame_ - 2, 20) * (this.dir_ == 1 ? -1 : 1);
							this.x_ = main.AppData.Clamp(this.x_ + _addx, this.GetWalkLimitLeft() + 5, this.GetWalkLimitRight() - 5);
						}
					} else if (this.state_ == 2) {
						this.frame_++;
					} else if (this.state_ == Human.STATE_WAIT_ATTACK) {
						this.frame_++;
						// Repositioning is only decided once the script queue is empty, so a
						// queued Move runs to completion first.
						if (this.script_.Size() == 0) {
							// 攻撃対象者がいなくなっていないか？
							if (this.target_ != null) {
								// A target that is hidden or has HP 0 or less is dropped and a new
								// one chosen before positions are read.
								if (this.target_.Visible() == false || this.target_.GetHp() <= 0) {
									this.LockTarget(null);// 自象を攻撃しているEnemyを開放する
									this.SetTarget(this.GetAttackTarget());
									if (this.target_ != null) {
										this.UpdateAttackPoint(this.target_, this.attackId_);
									}
								}
							}
							// 攻撃対象者のポジションを調整して攻撃開始
							int[] pos = apdat_.stageMap_.GetCellLocation(x_, y_);
							int[] posTarget = null;
							if (this.target_ != null) {
								posTarget = apdat_.stageMap_.GetCellLocation(target_.x_, target_.y_);
							}
							bool _isEncircle = this.IsEncircleBodyWaitState();
							// Type 4 characters never reposition here.
							if (chr.type_ != 4) {
								// Skill attacks start at once from the current position and set
								// FLAG_DASH_HIGH.
								if (apdat_.attackMotionData_[this.attackId_].IsSkill()) {
									// 飛び道具の場合 周りを囲っている場合は調整しない
									this.ClearScript();
									if (this.target_ != null) {
										this.UpdateAttackPoint(this.target_, this.attackId_, this.attackXi_, this.attackYi_);
									}
									this.Action();
									this.flag_ = util.BitUtil.On(this.flag_, Human.FLAG_DASH_HIGH);
								} else if (_isEncircle) {
									this.flag_ = util.BitUtil.On(this.flag_, Human.FLAG_CHECK_ONHUMAN);// 攻撃対象位置の近い人を移動させない
									this.SetCorrectWait(100);
									this.ClearScript();
									if (this.target_ != null) {// move系をデフォの動作に変えないと配置がずれて正しい位置に行かない）
										this.UpdateAttackMotion(false, false, true);
										this.UpdateAttackPoint(this.target_, this.attackId_, this.attackXi_, this.attackYi_);
									}
									this.Action();
								} else {
									// When CheckLot passes, the Human either attacks in place
									// because the cell centre lies outside its walk limits, or
									// moves to the cell centre if not already there.
									if (apdat_.stageMap_.CheckLot(pos[0], pos[1])) {
										int[] _posCenter = apdat_.stageMap_.GetCellCenter(pos[0], pos[1]);
										if (_posCenter[0] < this.GetWalkLimitLeft() || _posCenter[0] > this.GetWalkLimitRight()) {
											// 行動不能地点
											flag_ = kairo.unity.util.BitUtil.Off(flag_, Human.FLAG_CHECK_ONHUMAN);
											this.SetCorrectWait(100);
											this.ClearScript();
											this.Action();
										} else if (_posCenter[0] != (int)this.x_ || _posCenter[1] != (int)this.y_) {
											this.Move(_posCenter[0], _posCenter[1], 0f);
										}
									} else {
										this.SetCorrectWait(100);
										// Otherwise it moves 5 cells toward the middle of the map
										// width, then the cell row is compared with 123 and 171 to
										// choose y 129 or 165.
										if (pos[0] > apdat_.stageMap_.GetWidthNum() / 2) {
											int[] _posCenter = apdat_.stageMap_.GetCellCenter(pos[0] - 5, pos[1]);
											this.Move(_posCenter[0], _posCenter[1], 0f);
										} else {
											int[] _posCenter = apdat_.stageMap_.GetCellCenter(pos[0] + 5, pos[1]);
											this.Move(_posCenter[0], _posCenter[1], 0f);
										}
										if (pos[1] < 123) {
											Move(x_, 129f, 0f);
										} else if (pos[1] > 171) {
											Move(x_, 165f, 0f);
										}
									}
								}
							}
						}

					} else if (this.state_ == 17) {
						int _sebIndex = this.GetAttackSeb(this.attackId_);
						_sebIndex += dir_ == 1 ? 0 : 1;
						kairo.unity.ui.Seb _seb = apdat_.resBody_.seb[_sebIndex];
						int frame = this.GetFrame();
						int[] _la = _seb.GetSprite(frame, 5);
						// State 17 advances frame_ only on frames whose sprite entry has -1 in
						// slot 1, so it holds on any other frame.
						if (_la[1] == -1) {
							this.frame_++;
						}
					} else if (this.state_ == 20) {
						this.frame_++;
					} else if (this.state_ == 19) {
						this.frame_++;
					} else if (this.state_ == Human.STATE_STAND_UP) {
						this.frame_++;
					} else if (this.state_ == 5) {
						this.frame_++;
					} else if (this.state_ == 14) {
						this.frame_++;
						if (this.frame_ == 9) {
							this.AddEffectTsuchiKemuri(chr.bodySize_);
						}
					} else if (this.state_ == Human.STATE_ESCAPE) {
						this.frame_++;
					} else {
						// Any state not listed keeps frame_ at 0.
						this.frame_ = 0;
					}


					// These countdowns pause while the Human is not visible.
					if (Visible()) {
						if (correctWait_ > 0) {
							correctWait_--;
						}
						if (hpEffFrame_ > 0) {
							hpEffFrame_--;
						}
						if (hpSpEffFrame_ > 0) {
							hpSpEffFrame_--;
						}
					}

					if (util.BitUtil.Check(flag_, Human.FLAG_JUMP)) {
						jumpFrame_ = (jumpFrame_ + 1) % int.MaxValue;
						// A jumpVx_ of 0 faces direction 2.
						if (jumpVx_ > 0) {
							SetDir(1);
						} else {
							SetDir(2);
						}

						if (jumpFrame_ == 5) {
							apdat_.PlaySe(27);
						}
						// No vertical motion for the first 5 jump frames, and the sound plays on
						// frame 5 as the arc begins.
						if (jumpFrame_ >= 5) {
							float _ansZ;
							_ansZ = main.AppData.GetParabolaValue(jumpTopZ_, jumpTime_, jumpFrame_);
							if (_ansZ <= 0) {
								z_ = 0;
							} else {
								z_ = _ansZ;
								// A positive jumpStopZ_ lets x_/y_ move past the walk limits
								// during the arc.
								if (jumpStopZ_ > 0) {
									x_ = x_ + jumpVx_;
									y_ = y_ + jumpVy_;
								} else {
									x_ = main.AppData.Clamp(x_ + jumpVx_, GetWalkLimitLeft(), GetWalkLimitRight());
									y_ = main.AppData.Clamp(y_ + jumpVy_, GetWalkLimitTop(), GetWalkLimitBottom());
								}
							}
							// Landing is checked only past half of jumpTime_ after the 5 start
							// frames. For example, jumpTime_ 20 first allows landing at jumpFrame_
							// 16, since 16 - 5 = 11 > 10.
							if (jumpFrame_ - 5 > jumpTime_ / 2 && (int)z_ <= 0) { // Z位置が最初の位置以下になったら
								jumpFrame_ = 0;
								flag_ = util.BitUtil.Off(flag_, Human.FLAG_JUMP);
								// Ending with jumpStopZ_ sets z_ to it and shifts y_ by the same
								// amount, then clears it.
								if (jumpStopZ_ > 0) {
									z_ = jumpStopZ_;
									y_ = y_ + jumpStopZ_;
									jumpStopZ_ = 0f;
								}
							}
						}
					} else if (GetSky() > 0) {

						jumpFrame_ = (jumpFrame_ + 1) % int.MaxValue;
						if (this.state_ == 0
							|| this.state_ == 2
							|| this.state_ == Human.STATE_WAIT_ATTACK
							|| this.state_ == 5
							|| this.state_ == 3
							|| this.state_ == 20
							|| this.state_ == 19
							) {
							// Hovering states rise 2 per frame to GetSky() - 4 and then bob.
							if (z_ < GetSky() - 4) {
								z_ = main.AppData.Clamp(z_ + 2f, 0, GetSky() - 4);
								jumpFrame_ = 0;
							} else {
								// After the reset jumpFrame_ starts at 1, so frames 1–8 give 0–3
								// (up 1 each) and frames 9–16 give 4–7 (down 1 each): a 16-frame
								// cycle.
								if ((jumpFrame_ - 1) / 2 % 8 < 4) {
									z_ = z_ + 1;
								} else {
									z_ = z_ - 1;
								}
								z_ = main.AppData.Clamp(z_, 0f, GetSky());
							}
						} else if (this.IsDamageState() && this.state_ != 9) {
							// Damage states other than 9 sink 2 per frame.
							z_ = main.AppData.Clamp(z_ - 2f, 0, GetSky());
						} else if (this.state_ == 4 && this.frame_ < 10) {
							// The first 10 frames of a sky rush rise 2 per frame and step 1
							// opposite the facing.
							z_ += 2f;
							if (dir_ == 1) {
								x_ = main.AppData.Clamp(x_ - 1, GetWalkLimitLeft(), GetWalkLimitRight());
							} else {
								x_ = main.AppData.Clamp(x_ + 1, GetWalkLimitLeft(), GetWalkLimitRight());
							}
						}
					} else if (z_ > 0 && this.state_ != 10) {
						jumpFrame_ = (jumpFrame_ + 1) % int.MaxValue;
						// Fall speed eases with jumpFrame_, which keeps counting here and is not
						// reset when z_ reaches 0.
						float _fallZ = kairo.unity.graph.Graph.Easing(1.3f, 8f, 10f, jumpFrame_, 80f);
						z_ -= _fallZ;
						if (z_ <= 0) {
							z_ = 0;
						}
					}


					// Facing from vx_ is checked at most once every 8 frames. The counter reloads
					// even when vx_ is 0, and the top of Update decrements it.
					if (util.BitUtil.Check(flag_, Human.FLAG_JUMP) == false && this.IsDamageState() == false && this.tyokuzen_muki_henkou_frame_ <= 0) {
						if (vx_ < 0) {
							this.SetDir(2);
						} else if (vx_ > 0) {
							this.SetDir(1);
						}
						this.tyokuzen_muki_henkou_frame_ = 8;
					}
					// In states 0, 2 and STATE_WAIT_ATTACK, a living target overrides that facing.
					if (this.target_ != null && this.target_.GetHp() > 0
						&& (this.state_ == 0 || this.state_ == 2 || this.state_ == Human.STATE_WAIT_ATTACK)) {

						if (util.BitUtil.Check(flag_, Human.FLAG_JUMP) == false && this.IsDamageState() == false) {
							UpdateDirect(this.target_);
						}
					}
					this.x_ = this.x_ + this.vx_;
					this.y_ = this.y_ + this.vy_;
					this.vx_ = 0;
					this.vy_ = 0;
					this.UpdateParams();
				}
			}

		}



		public void UpdateParameter() {
			if (this.fukidashiNo_ != -1) {
				// fukidashiTime_ is incremented before the comparison, so the balloon clears on
				// the frame the count reaches fukidashiTimeMax_.
				if ((this.fukidashiTime_ += 1) >= this.fukidashiTimeMax_) {
					this.fukidashiNo_ = -1;
				}
			}
		}

		public void UpdateParams() {
			// Iterating backwards keeps indices valid while entries are removed. Slot 2 counts
			// down, so an entry holding 1 is removed on this same call.
			for (int i = params_.Size() - 1; i >= 0; i--) {
				int[] Vin = params_.ElementAt(i);
				Vin[2]--;
				if (Vin[2] <= 0) {
					params_.RemoveElementAt(i);
				}
			}
		}


	}
}
