/*
 * Runs one decision step for a battle character and works out the grid cells it may attack from.
 * Action keeps or picks a target and asks UpdateAttackPoint for a cell that suits the current
 * attack id. It then checks that the cell can be reached through the stage map's route tree and
 * queues movement and attack-preparation commands. When movement fails it retries with another
 * cell, then falls back to waiting or escaping. Each Get*AttackPoints method builds a list of
 * {cellX, cellY, offsetX, offsetY} entries around the target's cell for one kind of attack, and
 * UpdateAttackPoint and DecideAttackPoint choose among them while avoiding cells that living
 * humans cover or that same-type humans already claim. Choosing a point writes attackXi_ and
 * attackYi_; Action passes them back as the excluded offset to force a different slot, and other
 * humans read them to avoid taking the same slot.
 */
using UnityEngine;
using kairo;
using kairo.unity;
using kairo.unity.ui;
using java.lang;
using main;
using data;
using java.util;
using kairo.unity.util;

namespace game {
	/**
	 * ゲーム内人間型キャラクター
	 */
	public partial class Human {
		
		/**
		 * 行動する
		 */
		public bool Action() {
			// 行動前にフラグを落とす
			flag_ = BitUtil.Off(flag_, 144);
			
			// These counters change on every call, including calls that return early below.
			notMoveAttackCount_ = 0;
			moveCount_++;
			
			Character cdat = GetCharacter();
			
			// Read once and used twice: when no target can be chosen, and in the idle branch at
			// the end; when true, the character switches to state 2 instead of looking for a new
			// target.
			bool finish = apdat_.stageMap_.IsStageFinish(apdat_.stageMap_.stageIndex_);
			
			// 行動前で敵がロストしていた時保存しておく
			Human lostHuman = target_;
			
			// アクションスクリプト停止中
			if (state_ == 0 && BitUtil.Check(flag_, FLAG_JUMP)) {
				// ジャンプ攻撃待ち
				return true;
			}
			
			// Truncates the position to whole units so the cell lookups and distance tests below
			// work on integer coordinates; 123.7 becomes 123.
			x_ = (int)x_;
			y_ = (int)y_;
			
			// 敵には個別の動きを選ばせる
			if (cdat.type_ == 4) {
				
				// 自樹脂の周りにいる一番近い攻撃対象を取得する
				Human attackTarget = GetAttackTarget();
				
				// For this character type, having no candidate means waiting in STATE_WAIT_ATTACK;
				// this branch never reaches the path-finding further down.
				if (attackTarget == null) {
					ChangeState(STATE_WAIT_ATTACK);
					return true;
				}
				
				// 敵との距離が２マス以上の時
				bool over_dis = JMath.Abs(attackTarget.x_ - x_) >= 60f;
				
				// 予め行っていた関連する準備状態をキャンセルする
				UpdateAttackMotion(false, false, over_dis, -1);
				
				// 攻撃点を決める
				SetTarget(attackTarget);
				
				// This type only aims and changes state here; it never queues movement in this
				// method.
				ChangeState(STATE_WAIT_ATTACK);
				
				return true;
			}
			
			// ロックされている場合
			if (lock_ != null) {
				// A lock overrides whatever target was kept from the previous step.
				SetTarget(lock_);
			} else {
				// When the current target is fighting someone other than this character, a
				// non-projectile attacker picks the nearest candidate again; an attacker whose
				// attack id is a projectile keeps its target.
				if (target_ != null && target_.target_ != null &&
					target_.target_ != this && !IsAttackBallet(attackId_)) {
					// 攻撃対象の子分になっていた
					SetTarget(GetAttackTarget());
				}
			}
			
			// 優先順位１　攻撃目標を選ぶ
			if (target_ == null) {
				
				// On a finished stage no new target is sought, so target_ stays null and the idle
				// branch at the end runs as well.
				if (finish) {
					ChangeState(2);
				} else if (lock_ != null) {
					SetTarget(lock_);
				} else {
					// 周りにいる一番近い攻撃対象を取得する
					Human attackTarget = GetAttackTarget();
					if (attackTarget == null) {
						ChangeState(2);
						return true;
					}
					
					// 飛道具の場合は別のキャラのターゲットを強引に取る
					if (IsAttackBallet(attackId_)) {
						attackTarget = GetAttackTarget();
					}
					
					// 攻撃相手が誰も攻撃していない時
					if (attackTarget.target_ == null && x_ >= apdat_.stageMap_.GetStageLeft() &&
						x_ <= apdat_.stageMap_.GetStageLeft() + 240) {
						// 攻撃相手がほかのキャラにロックされていない時
						if (attackTarget.lock_ == null || attackTarget.lock_ == this)
							attackTarget.SetTarget(this);
					}
					// The target is set in every case. The target is only made to target this
					// character back when it has no target of its own, is not locked to someone
					// else, and this character's x lies between the stage's left edge and 240 to
					// its right. For example, with the left edge at 0, x 250 gives no retaliation.
					SetTarget(attackTarget);
				}
				
			}
			
			// target_ is either the one kept from the previous step or one chosen just now; a
			// finished stage or a lock-free miss can leave it null, which sends control to the
			// idle branch.
			if (target_ != null) {
				
				// 敵との距離が２マス以上の時
				bool over_dis = JMath.Abs(target_.x_ - x_) >= 60f;
				
				// lostHuman is the target from before this call, so these adjustments run only
				// when the step began with no target, that is, right after a new one was chosen.
				if (lostHuman == null) {
					if (over_dis && target_.target_ == this &&
					    !target_.IsDamageState() && !IsSkill()) {
						// 予め行っていた関連する準備状態をキャンセルする
						UpdateAttackMotion(false, false, over_dis, -1);
					}
					
					// GetJumpAttack returning -1 leaves attackId_ unchanged. Because attackId_ can
					// change here, the attack points computed next use the jump layout.
					if (target_.GetSky() != 0 && !target_.IsDamageState()) {
						int anothrtJumpAttack = cdat.GetJumpAttack();
						if (anothrtJumpAttack != -1) {
							// 相手がジャンプ状態なら可能ならジャンプ攻撃する(自分の攻撃目標は変えない)
							attackId_ = anothrtJumpAttack;
						}
					}
				}
				
				// 目標に関する最適な攻撃点を探し出す(セルが攻撃対象と同じの場合は除外する)=============================================
				int[] nowAttack_cell = apdat_.stageMap_.GetCellLocation(x_, y_);
				// Returns {cellX, cellY, ...} and, as a side effect, stores the chosen slot's
				// offset from the target in attackXi_ and attackYi_.
				int[] nextAttack_cell = UpdateAttackPoint(target_, attackId_);
				int[] center = apdat_.stageMap_.GetCellCenter(nextAttack_cell[0], nextAttack_cell[1]);
				
				// Computed once and reused by every surrounded-state branch below.
				bool circle_state = IsEncircleBodyWaitState();
				
				if (circle_state && !IsSkill()) {
					// The recomputed point is not assigned back: nextAttack_cell and center still
					// hold the earlier point, and only the side effect on attackXi_ and attackYi_
					// carries forward.
					UpdateAttackMotion(false, false, true, -1);
					
					if (target_ != null) {
						UpdateAttackPoint(target_, attackId_);
					}
				}
				
				// If the attack already reaches from here, no movement is queued and the character
				// goes straight to waiting to attack. This shortcut is skipped while surrounded,
				// so that the reposition logic below runs instead.
				if (CheckHitAttack(target_, attackId_) && !circle_state) {
					
					ClearScript();
					
					// 攻撃が相手のもつれなしのセルの場合
					if (!IsAttackBallet(attackId_)) {
						int[] tgt_cell = apdat_.stageMap_.GetCellLocation(target_.x_, target_.y_);
						// PrepareHit is called only when the target stands in a different cell;
						// two humans sharing a cell do not trigger it, and projectile attacks
						// never call it here.
						if (tgt_cell[0] != nowAttack_cell[0] || tgt_cell[1] != nowAttack_cell[1]) {
							target_.PrepareHit(this);
						}
					}
					
					ChangeState(STATE_WAIT_ATTACK);
					
					return true;
				}
				
				// The first surrounded pass with no correction wait running starts a wait of 100
				// and turns FLAG_CHECK_ONHUMAN on; the check just below can turn the flag off
				// again in the same call.
				if (circle_state && correctWait_ == 0) {
					SetCorrectWait(100);
					flag_ = BitUtil.On(flag_, FLAG_CHECK_ONHUMAN);
				}
				
				// If the chosen cell is the one we already stand in but the attack still misses,
				// the current offset is passed as the exclusion so that another slot is picked.
				// Example: standing in slot (1,0) that misses, every candidate with offset (1,0)
				// is skipped.
				if (!CheckHitAttack(target_, attackId_) && nowAttack_cell[0] == nextAttack_cell[0] && nowAttack_cell[1] == nextAttack_cell[1]) {
					nextAttack_cell = UpdateAttackPoint(target_, attackId_, attackXi_, attackYi_);
					center = apdat_.stageMap_.GetCellCenter(nextAttack_cell[0], nextAttack_cell[1]);
				}
				
				// A surrounded character told to stay put is moved to another slot; the wait
				// restarts and the flag is cleared.
				if (circle_state && nowAttack_cell[0] == nextAttack_cell[0] && nowAttack_cell[1] == nextAttack_cell[1]) {
					nextAttack_cell = UpdateAttackPoint(target_, attackId_, attackXi_, attackYi_);
					center = apdat_.stageMap_.GetCellCenter(nextAttack_cell[0], nextAttack_cell[1]);
					
					SetCorrectWait(100);
					flag_ = BitUtil.Off(flag_, FLAG_CHECK_ONHUMAN);
				}
				//	=============================================
				
				// 移動しセルの座標を変化させる=================
				int[][][] trees = apdat_.stageMap_.GetRouteMapDFS(nextAttack_cell[0], nextAttack_cell[1], false);
				// The route tree is indexed [y][x] and built from the destination; int.MaxValue at
				// our own cell means no path. Both sides then drop the pairing (the target only if
				// it was targeting us), and Action returns false.
				if (trees[nowAttack_cell[1]][nowAttack_cell[0]][0] == int.MaxValue) {
					Log.Info("@@ 没有路啊" + GetName() + " "
							+ nowAttack_cell[0] + " " + nowAttack_cell[1] + " "
							+ nextAttack_cell[0] + " " + nextAttack_cell[1]);
					StageMap.PrintRouteNode(trees);
					ClearScript();
					if (target_ != null && target_.target_ == this) {
						target_.SetTarget(null);
					}
					SetTarget(null);
					return false;
				}
				// The script is cleared again before movement is queued, so that commands from the
				// shortcut checks above do not mix with the move.
				ClearScript();
				
				bool invalidMoveCancel = false;
				// By operator precedence this reads as (projectile and target in state 11) or far
				// or surrounded; any of these brackets the move with command flag 16.
				if (IsAttackBallet(attackId_) && target_.state_ == 11
						|| (over_dis || circle_state)) {
					invalidMoveCancel = true;
				}
				
				// 次の攻撃候補セルと現在のセルが違えば移動する
				bool finishMove = false;
				// MoveStart is called only when the destination differs from the current cell.
				// When they are equal, finishMove stays false and the retry block below runs.
				if (nextAttack_cell[0] != nowAttack_cell[0] || nextAttack_cell[1] != nowAttack_cell[1]) {
					if (invalidMoveCancel) {
						// Flag 16 is switched on just around this MoveStart call and off right
						// after it.
						AddCommandFlagOn(16);
					}
					// The final argument is true while a correction wait is running or a skill is
					// active.
					finishMove = MoveStart(center[0], center[1],
							0, false, 0, correctWait_ != 0 || IsSkill());
					if (invalidMoveCancel) {
						AddCommandFlagOff(16);
					}
				}
				
				// First attempt failed or was skipped: cancel the preparation, release the
				// attacker id, and try once more with a different slot.
				if (!finishMove) {

					// もしかしたら噛みつく状態だけど噛みつく状態はでAddCommandで設定してたので攻撃目標とセル間が離れた時噛み付かないかも
					// 予め行っていた関連する準備状態をキャンセルする
					UpdateAttackMotion(false, false, true, -1);
					
					if (target_ != null) {
						UpdateAttackPoint(target_, attackId_);
					}
					// 移動にいけない場合は攻撃者Idをリセットしておく(リセットしないとほかの敵が攻撃者にならない)
					UpdateAttackUniqueId();
					// 歩行行動を削除
					ClearScript();
					
					// Excludes the offset that the UpdateAttackPoint call just above stored, so
					// the retry picks a different slot whenever one exists.
					nextAttack_cell = UpdateAttackPoint(target_, attackId_, attackXi_, attackYi_);
					center = apdat_.stageMap_.GetCellCenter(nextAttack_cell[0], nextAttack_cell[1]);
					
					if (nextAttack_cell[0] != nowAttack_cell[0] || nextAttack_cell[1] != nowAttack_cell[1]) {
						if (invalidMoveCancel) {
							AddCommandFlagOn(16);
						}
						// The retry always passes true as the final argument, unlike the first
						// attempt.
						finishMove = MoveStart(center[0], center[1],
											0, false, 0, true);
						if (invalidMoveCancel) {
							AddCommandFlagOff(16);
						}
					}
					
					// Both attempts failed: the target is dropped and a wait of 100 is set. A
					// surrounded character then tries to escape; any other character just waits.
					if (!finishMove) {
						// 予め行っていた関連する準備状態をキャンセルする
						UpdateAttackMotion(false, false, true, -1);
						
						// 歩行行動を削除
						ClearScript();
						// 目標を削除
						SetTarget(null);
	
						// しばらく待機する
						SetCorrectWait(100);
						if (circle_state) {
							// 先に手を出したほうを優先する
							UpdateAttackMotion(false, false, over_dis, attackId_);
							
							// Null means no escape cell was found.
							int[] esc_cell = GetEscapeCell();
							
							if (esc_cell != null) {
								// 逃げられる場合
								center = apdat_.stageMap_.GetCellCenter(esc_cell[0], esc_cell[1]);
								
								// 逃げるまで待機する
								ChangeState(0);
								
								// The same flag-16 bracket as the regular moves, applied here
								// without any condition.
								AddCommandFlagOn(16);
								finishMove = MoveStart(center[0], center[1],
													0, false, 0, true);
								AddCommandFlagOff(16);
								
								// Queued after the escape move, so the return to STATE_WAIT_ATTACK
								// and the pause of 20 come after it.
								AddCommandState(STATE_WAIT_ATTACK);
								AddCommandWait(20, false);
							} else {
								// 逃げられない場合
								ChangeState(STATE_WAIT_ATTACK);
								AddCommandWait(20, false);
							}
						} else {
							ChangeState(STATE_WAIT_ATTACK);
							AddCommandWait(20, false);
						}
						
						// Every failure path returns false; the paths that succeed or go idle
						// return true.
						return false;
					}
				}
				
				// 攻撃準備スクリプト
				AddCommandState(STATE_WAIT_ATTACK);
				// Attack preparation is queued after any movement commands added above, and the
				// current state is then set to 0.
				AddCommandPrepareHit();
				
				ChangeState(0);
			} else {
				// 優先順位２　特別な予定が何もなければ立ち尽くす
				if (finish) {
					// Same finished-stage rule as when choosing a target: state 2 instead of 0.
					ChangeState(2);
				} else {
					ChangeState(0);
				}
			}
			return true;
		}
		
		/**
		 * 攻撃モーションに渡された動く部分の情報があるか
		 */
		public bool ExistHitMovingInfo(int movingAttackId) {
			// Looks up the attack's animation index; the entry that follows is used for the other
			// facing.
			int nseb = GetAttackSeb(movingAttackId);
			// dir_ 1 uses the base index, and any other direction uses base + 1.
			nseb += (dir_ == 1) ? 0 : 1;
			Seb seb = apdat_.resBody_.seb[nseb];
			int frame_num = seb.GetMaxFrame();
			bool found = false;
			
			// Scans sprite slot 5 of each frame and stops at the first one whose second value is
			// -4. It returns false when no frame matches or when the animation has zero frames.
			for (int j = 0; j < frame_num; j++) {
				int[] spdat = seb.GetSprite(j, 5);
				found = spdat[1] == -4;
				if (found) {
					break;
				}
			}
			return found;
		}
		
		/**
		 * 通常攻撃点を取り出す
		 */
		public Vector<int[]> GetAttackPoints(Human target) {
			// A null target yields an empty list, which the choosers treat as "no candidate
			// points".
			Vector<int[]> ret = new Vector<int[]>();
			if (target == null) {
				return ret;
			}
			
			int[] tlocation = apdat_.stageMap_.GetCellLocation(target.x_, target.y_);
			Character cdat = GetCharacter();
			Character tdat = target.GetCharacter();
			// Uses the row for the larger of the two body sizes. Example: an attacker of size 2
			// against a target of size 1 uses row 2.
			int[][] lsizes_defalt = AppData.ATK_LOCATION[tdat.bodySize_];
			if (cdat.bodySize_ > tdat.bodySize_) { // サイズ１向けに近さを変更する必要がある
				lsizes_defalt = AppData.ATK_LOCATION[cdat.bodySize_];
			}
			// Cells that the target's body covers, as offsets from its own cell; candidates
			// landing on them are rejected below.
			int[][] lsizes_target = AppData.BODY_CELL_LOCATION[tdat.bodySize_];
			
			// Each table entry is an offset from the target's cell. Points are kept only when
			// CheckLot passes and they fall outside the target's body, and are stored as {cellX,
			// cellY, offsetX, offsetY}.
			for (int i = 0; i < lsizes_defalt.Length; i++) {
				int cx = tlocation[0] + lsizes_defalt[i][0];
				int cy = tlocation[1] + lsizes_defalt[i][1];
				int xi = lsizes_defalt[i][0];
				int yi = lsizes_defalt[i][1];
				
				if (!apdat_.stageMap_.CheckLot(cx, cy)) {
					continue;
				}
				
				bool outsideTarget = true;
				for (int j = 0; j < lsizes_target.Length; j++) {
					// ターゲットのセルと同じセル値KIKENN
					int ex = tlocation[0] + lsizes_target[j][0];
					int ey = tlocation[1] + lsizes_target[j][1];
					
					if (cx == ex && cy == ey) {
						outsideTarget = false;
						break;
					}
				}
				
				if (!outsideTarget) {
					continue;
				}
				
				ret.AddElement(new int[] { cx, cy, xi, yi });
			}
			
			// Stage item 22 widens each original point by up to that many cells to the left and
			// right, skipping duplicates. Example: with value 1, point (5,3) with offset (1,0)
			// adds (4,3) with offset (0,0) and (6,3) with offset (2,0), if lot checks pass.
			int kougekiHaniUp = GetStageItemValue(22);
			if (kougekiHaniUp > 0) {
				// i holds the size from before widening, so appended points are not widened
				// themselves.
				for (int i = ret.Size(),k = 0; k < i; k++) {
					int[] atkarr = ret.ElementAt(k);
					for (int j = 0; j < kougekiHaniUp; j++) {
						
						// ハイドアンドシーク用
						int cx = atkarr[0] - (j + 1);
						int cy = atkarr[1];
						if (apdat_.stageMap_.CheckLot(cx, cy)) {
							bool skip = true;
							for (int k2 = 0; k2 < ret.Size(); k2++) {
								int[] atkarrb = ret.ElementAt(k2);
								if (cx == atkarrb[0] && cy == atkarrb[1]) {
									skip = false;
									break;
								}
							}
							if (skip) {
								ret.AddElement(new int[] { cx, cy, atkarr[2] - (j + 1), atkarr[3] });
							}
						}
						
						cx = atkarr[0] + (j + 1);
						cy = atkarr[1];
						if (apdat_.stageMap_.CheckLot(cx, cy)) {
							bool skip = true;
							for (int k2 = 0; k2 < ret.Size(); k2++) {
								int[] atkarrb = ret.ElementAt(k2);
								if (cx == atkarrb[0] && cy == atkarrb[1]) {
									skip = false;
									break;
								}
							}
							if (skip) {
								ret.AddElement(new int[] { cx, cy, atkarr[2] + (j + 1), atkarr[3] });
							}
						}
					}
				}
			}
			
			return ret;
		}

		/**
		 * 特殊攻撃点を4つ返す
		 */
		public Vector<int[]> GetSpecialAttackPoints(Human target, int range, bool wide_length) {
			Vector<int[]> ret = new Vector<int[]>();
			if (target == null) {
				return ret;
			}
			
			int[] tlocation = apdat_.stageMap_.GetCellLocation(target.x_, target.y_);
			Character cdat = GetCharacter();
			Character tdat = target.GetCharacter();
			int[][] lsizes_defalt = AppData.ATK_LOCATION[tdat.bodySize_];
			
			// Wide mode swaps in row 3 of the table regardless of the target's size.
			if (wide_length) { // 横に2つずらして攻撃位置ができるかどうか
				lsizes_defalt = AppData.ATK_LOCATION[3];
			}
			
			// Unlike GetAttackPoints, base points here are not filtered against the target's body
			// cells.
			for (int i = 0; i < lsizes_defalt.Length; i++) {
				int cx = tlocation[0] + lsizes_defalt[i][0];
				int cy = tlocation[1] + lsizes_defalt[i][1];
				int xi = lsizes_defalt[i][0];
				int yi = lsizes_defalt[i][1];
				
				if (!apdat_.stageMap_.CheckLot(cx, cy)) {
					continue;
				}
				
				ret.AddElement(new int[] { cx, cy, xi, yi });
			}
			
			// Runs range - 1 passes, so range 1 does no widening. Because ret.Size() is read again
			// on each iteration, points appended during a pass are extended in the same pass, and
			// the row keeps growing outward until CheckLot fails or a target body cell is reached.
			for (int i = 0; i < range - 1 ; i++) {
				for (int j = 0; j < ret.Size(); j++) {
					int[] cell = ret.ElementAt(j);
					
					// 右
					int new_cx = cell[0] + 1;
					int new_cy = cell[1];
					int new_xi = cell[2] + 1;
					int new_yi = cell[3];
					
					// Both the right and the left step skip target body cells, off-lot cells and
					// cells already listed.
					if (!target.CheckBodyCells(new_cx, new_cy) && apdat_.stageMap_.CheckLot(new_cx, new_cy)) {
						bool exist = false;
						for (int k = 0; k < ret.Size(); k++) {
							int[] cell2 = ret.ElementAt(k);
							if (cell2[0] == new_cx && cell2[1] == new_cy) {
								exist = true;
								break;
							}
						}
						if (!exist) {
							ret.AddElement(new int[] { new_cx, new_cy, new_xi, new_yi });
						}
					}
					
					// 左
					new_cx = cell[0] - 1;
					new_cy = cell[1];
					new_xi = cell[2] - 1;
					new_yi = cell[3];
					
					if (!target.CheckBodyCells(new_cx, new_cy) && apdat_.stageMap_.CheckLot(new_cx, new_cy)) {
						bool exist = false;
						for (int k = 0; k < ret.Size(); k++) {
							int[] cell2 = ret.ElementAt(k);
							if (cell2[0] == new_cx && cell2[1] == new_cy) {
								exist = true;
								break;
							}
						}
						if (!exist) {
							ret.AddElement(new int[] { new_cx, new_cy, new_xi, new_yi });
						}
					}
				}
			}
			return ret;
		}
		
		/**
		 * セルが自分の体に含まれるかチェック
		 */
		public bool CheckBodyCells(int xi, int yi) {
			Character cdat = GetCharacter();
			
			// Offsets of this character's own body cells relative to its current cell; xi and yi
			// are absolute cell coordinates.
			int[][] lsizes_defalt = AppData.BODY_CELL_LOCATION[cdat.bodySize_];
			int[] location = apdat_.stageMap_.GetCellLocation(x_, y_);
			
			for (int i = 0; i < lsizes_defalt.Length; i++) {
				int ox = location[0] + lsizes_defalt[i][0];
				int oy = location[1] + lsizes_defalt[i][1];

				if (xi == ox && yi == oy) {
					return true;
				}
			}
			return false;
		}
		
		/**
		 * ジャンプ攻撃点を返す
		 */
		public Vector<int[]> GetJumpAttackPoints(Human target) {
			
			// ジャンプ距離を計算してセル何個分か計算する
			int jLength = GetJumpDistance();
			// Cells covered by the jump, with a lower bound of 2 from ClampMin. Example: 95 / 30 =
			// 3 cells; 40 / 30 = 1, which is raised to 2.
			int cellNum = AppData.ClampMin(jLength / 30, 2);
			
			Vector< int[] > ret = new Vector<int[]>();
			if (target == null) {
				return ret;
			}
			
			int[] location = apdat_.stageMap_.GetCellLocation(target.x_, target.y_);
			Character tdat = target.GetCharacter();
			// Row 0 is used whatever the body sizes, and there is no body-overlap filter.
			int[][] lsizes_defalt = AppData.ATK_LOCATION[0];// ジャンプ攻撃専用
			
			for (int i = 0; i < lsizes_defalt.Length; i++) {
				
				int ox = location[0] + lsizes_defalt[i][0];
				int oy = location[1] + lsizes_defalt[i][1];
				
				if (!apdat_.stageMap_.CheckLot(ox, oy)) {
					continue;
				}
				
				ret.AddElement(new int[] { ox, oy, lsizes_defalt[i][0], lsizes_defalt[i][1] });
				
				if (cellNum == 1) {
					continue;
				}
				
				// Each extra cell lies one step farther from the target along each nonzero axis of
				// the offset. Example: target cell (5,5) and offset (-1,1) give base (4,6) and
				// extension (3,7) with offset (-2,2).
				for (int j = 0; j < cellNum - 1; j++) {
					int cellx = 0;
					int celly = 0;
					
					if (lsizes_defalt[i][0] > 0) {
						cellx = 1;
					}
					if (lsizes_defalt[i][0] < 0) {
						cellx = -1;
					}
					if (lsizes_defalt[i][1] > 0) {
						celly = 1;
					}
					if (lsizes_defalt[i][1] < 0) {
						celly = -1;
					}
					
					if (!apdat_.stageMap_.CheckLot(ox + cellx , oy + celly)) {
						continue;
					}
					
					ret.AddElement(new int[] { ox + cellx, oy + celly, lsizes_defalt[i][0] + cellx, lsizes_defalt[i][1] + celly});
				}
			}
			
			return ret;
		}
		
		/**
		 * 移動攻撃点を３つ返す
		 */
		public Vector<int[]> GetMovingAttackPoints(Human target, int attackId) {
			// 移動攻撃となるモーション中の移動のピクセル距離を抽出して攻撃範囲がseb何個分か計算(+1)
			int mDstance = (int) GetMovingDistance(attackId);
			// Moving distance in cells, at least 1. Example: 75 gives 2, and stage item 22 with
			// value 1 makes it 3.
			int cellNum = AppData.ClampMin(mDstance / 30, 1);
			
			// ハイドアンドシークの定数値にモーション毎の移動距離の足し算
			int kougekiHaniUp = GetStageItemValue(22);
			if (kougekiHaniUp > 0) {
				cellNum += kougekiHaniUp;
			} 
			
			Vector<int[]> ret = new Vector<int[]>();
			if (target == null) {
				return ret;
			}

			int[] location = apdat_.stageMap_.GetCellLocation(target.x_, target.y_);
			Character cdat = GetCharacter();
			Character tdat = target.GetCharacter();
			int[][] lsizes_defalt = AppData.ATK_LOCATION[tdat.bodySize_];
			
			// Same larger-body-size choice as GetAttackPoints.
			if (cdat.bodySize_ > tdat.bodySize_) { // サイズ１向けに近さを変更する必要がある
				lsizes_defalt = AppData.ATK_LOCATION[cdat.bodySize_];
			} 
			
			for (int i = 0; i < lsizes_defalt.Length; i++) {
				int cx = location[0] + lsizes_defalt[i][0];
				int cy = location[1] + lsizes_defalt[i][1];
				
				if (!apdat_.stageMap_.CheckLot(cx, cy)) {
					continue;
				}
				
				bool outsideTarget = true;
				// Rejects candidates that land on the target's body cells.
				int[][] lsizes_target = AppData.BODY_CELL_LOCATION[tdat.bodySize_];
				for (int j = 0; j < lsizes_target.Length; j++) {
					// ターゲットのセルと同じかどうか
					int ex = location[0] + lsizes_target[j][0];
					int ey = location[1] + lsizes_target[j][1];
					
					if (cx == ex && cy == ey) {
						outsideTarget = false;
						break;
					}
				}
				
				if (!outsideTarget) {
					continue;
				}
				
				ret.AddElement(new int[] {cx, cy, lsizes_defalt[i][0], lsizes_defalt[i][1]});
				
				if (cellNum == 1) {
					continue;
				}
				
				// 左右にワイド攻撃点を作成する
				for (int j = 0; j < cellNum - 1; j++) {
					int cellx = 0;
					int celly = 0;
					bool listed = true;
					
					cellx = 1;
					listed = false;
					
					for (int k = 0; k < ret.Size(); k++) {
						int[] get_dat = ret.ElementAt(k);
						if (get_dat[0] == cx + cellx && get_dat[1] == cy + celly) {
							listed = true;
						}
					}
					
					if (!listed && apdat_.stageMap_.CheckLot(cx + cellx, cy + celly)) {
						ret.AddElement(new int[] { cx + cellx, cy + celly
								, lsizes_defalt[i][0] + cellx, lsizes_defalt[i][1] + celly});
					}
					
					cellx = -1;
					listed = false;
					
					for (int k = 0; k < ret.Size(); k++) {
						int[] get_dat = ret.ElementAt(k);
						if (get_dat[0] == cx + cellx && get_dat[1] == cy + celly) {
							listed = true;
						}
					}
					
					if (!listed && apdat_.stageMap_.CheckLot(cx + cellx, cy + celly)) {
						ret.AddElement(new int[] { cx + cellx, cy + celly
								, lsizes_defalt[i][0] + cellx, lsizes_defalt[i][1] + celly});
					}
				}
			}
			
			return ret;
		}
		
		/**
		 * 飛道具攻撃点を数個渡す
		 * 
		 * 正面攻撃
		 */
		public Vector<int[]> GetBalletAttackPoints(Human target, int attackId) {
			/// 飛道具攻撃となる攻撃セル数を抽出して攻撃範囲がseb何個分か計算
			AttackMotionData attackMotionData = apdat_.attackMotionData_[attackId];
			// balletCellNum_ cells in the end: the value is multiplied by 30 and divided back,
			// then raised to at least 1.
			int balletLength = 30 * attackMotionData.balletCellNum_;
			int cellNum = AppData.ClampMin(balletLength / 30, 1);
			
			Vector<int[]> ret = new Vector<int[]>();
			if (target == null) {
				return ret;
			}
			
			int[] location = apdat_.stageMap_.GetCellLocation(target.x_, target.y_);
			Character cdat = GetCharacter();
			Character tdat = target.GetCharacter();
			// Starts from the body-cell table, not the attack-location table, so base points are
			// the target's own cells.
			int[][] lsizes_defalt = AppData.BODY_CELL_LOCATION[tdat.bodySize_];
			
			if (cdat.bodySize_ > tdat.bodySize_) { // サイズ１向けに近さを変更する必要がある
				lsizes_defalt = AppData.BODY_CELL_LOCATION[cdat.bodySize_];
			} 
			
			for (int i = 0; i < lsizes_defalt.Length; i++) {
				// Keeps only entries on the target's row (y offset 0), which limits these attacks
				// to straight horizontal lines.
				if (lsizes_defalt[i][1] != 0) {
					continue;
				}
				
				int cx = location[0] + lsizes_defalt[i][0];
				int cy = location[1] + lsizes_defalt[i][1];
				
				// Only the base point is tested with IsEncircle; the side cells added below are
				// not.
				if (apdat_.stageMap_.CheckLot(cx, cy) && 
						!IsEncircle(cx, cy)) {
					ret.AddElement(new int[] {cx, cy, lsizes_defalt[i][0], lsizes_defalt[i][1]});
				}
				
				if (cellNum == 1) {
					continue;
				}
				
				// 左右に横幅を広げた攻撃点を作成する
				for (int j = 0; j < cellNum; j++) {
					if (apdat_.stageMap_.CheckLot(cx + (j + 1), cy)) {
						ret.AddElement(new int[] { cx + (j + 1), cy, lsizes_defalt[i][0] + (j + 1), lsizes_defalt[i][1]});
					}
					if (apdat_.stageMap_.CheckLot(cx - (j + 1), cy)) {
						ret.AddElement(new int[] { cx - (j + 1), cy, lsizes_defalt[i][0] - (j + 1), lsizes_defalt[i][1]});
					}
				}
			}
			
			// もしどこにも攻撃できなかったら横から攻撃する
			if (ret.Size() == 0) {
				for (int i = 0; i < lsizes_defalt.Length; i++) {
					if (lsizes_defalt[i][1] != 0) {
						continue;
					}
					
					int cx = location[0] + lsizes_defalt[i][0];
					int cy = location[1] + lsizes_defalt[i][1];
					
					if (apdat_.stageMap_.CheckLot(cx, cy)) {
						ret.AddElement(new int[]{cx, cy, lsizes_defalt[i][0], lsizes_defalt[i][1]});
					}
					
					if (cellNum == 1) {
						continue;
					}
					
					// 左右に横幅を広げた攻撃点を作成する
					for (int j = 0; j < cellNum; j++) {
						if (apdat_.stageMap_.CheckLot(cx + (j + 1), cy)) {
							ret.AddElement(new int[] { cx + (j + 1), cy, lsizes_defalt[i][0] + (j + 1), lsizes_defalt[i][1]});
						}
						if (apdat_.stageMap_.CheckLot(cx - (j + 1), cy)) {
							ret.AddElement(new int[] { cx - (j + 1), cy, lsizes_defalt[i][0] - (j + 1), lsizes_defalt[i][1]});
						}
					}
				}
			}
			
			return ret;
		}

		/**
		 * 飛道具山なり攻撃点を渡す
		 */
		public Vector<int[]> GetBalletYamanariAttackPoints(Human target, int attackId) {
			Vector<int[]> ret = new Vector<int[]>();
			if (target == null) {
				return ret;
			}
			
			int[] location = apdat_.stageMap_.GetCellLocation(target.x_, target.y_);
						
			int[][] lsizes_defalt = GetHitBalletYamanariAttackCells(dir_, attackId_, this);
			
			// Only CheckLot filters these points; occupancy by other humans is judged later by the
			// choosers.
			for (int i = 0; i < lsizes_defalt.Length; i++) {
				int cx = location[0] + lsizes_defalt[i][0];
				int cy = location[1] + lsizes_defalt[i][1];
				
				if (!apdat_.stageMap_.CheckLot(cx, cy)) {
					continue;
				}
				
				ret.AddElement(new int[] { cx, cy, lsizes_defalt[i][0], lsizes_defalt[i][1] });
			}
			return ret;
		}
		
		/**
		 * 飛道具無振り攻撃点を渡す
		 */
		public Vector<int[]> GetBalletNoneAttackPoints(Human target, int attackId) {
			Vector<int[]> ret = new Vector<int[]>();
			if (target == null) {
				return ret;
			}
			
			int[] location = apdat_.stageMap_.GetCellLocation(target.x_, target.y_);
						
			// Passes -1 as the direction, where the yamanari variant passes dir_.
			int[][] lsizes_defalt = GetHitBalletNoneAttackCells(-1, attackId_, this);
			
			for (int i = 0; i < lsizes_defalt.Length; i++) {
				int cx = location[0] + lsizes_defalt[i][0];
				int cy = location[1] + lsizes_defalt[i][1];
				
				if (!apdat_.stageMap_.CheckLot(cx, cy)) {
					continue;
				}
				
				ret.AddElement(new int[] { cx, cy, lsizes_defalt[i][0], lsizes_defalt[i][1] });
			}
			return ret;
		}
		
		/**
		 * 最適な攻撃点を探し出す
		 */
		public int[] UpdateAttackPoint(Human target, int attackId) {
			// int.MaxValue as the excluded offset matches no table entry, so nothing is excluded.
			return UpdateAttackPoint(target, attackId, int.MaxValue, int.MaxValue);
		}
		
		/**
		 * 最適な攻撃点を探し出す
		 */
		public int[] UpdateAttackPoint(Human target, int attackId, int excludeXi, int excludeYi) {
			// 現在のセル
			int[] nowCell = apdat_.stageMap_.GetCellLocation(x_, y_);
			
			Vector<int[]> points = null;
			// Jump is tested first, then moving, then the three projectile kinds. A projectile id
			// that is none of those kinds falls through to the ordinary points.
			if (IsAttackJump(attackId)) {
				points = GetJumpAttackPoints(target);
			} else if (IsAttackMoving(attackId)) {
				points = GetMovingAttackPoints(target, attackId);
			} else if (IsAttackBallet(attackId) && IsAttackBalletStraight(attackId)) {
				points = GetBalletAttackPoints(target, attackId);
			} else if (IsAttackBallet(attackId) && IsAttackBalletYamanari(attackId)) {
				points = GetBalletYamanariAttackPoints(target, attackId);
			} else if (IsAttackBallet(attackId) && IsAttackBalletNone(attackId)) {
				points = GetBalletNoneAttackPoints(target, attackId);
			} else {
				points = GetAttackPoints(target);
			}
			
			// 対象の攻撃セルのセルと同じならそこを優先的に攻撃する（なんか効率が悪くても近いダメージ範囲に攻撃するのが好きな敵がいる）
			for (int i = 0; i < points.Size(); i++) {
				int[] cell = points.ElementAt(i);
				
				if (cell[2] == excludeXi && cell[3] == excludeYi) {
					continue;
				}
				
				if (nowCell[0] == cell[0] && nowCell[1] == cell[1]) {
					bool exclude_flag = false;
					for (int j = 0; j < apdat_.battleHumans_.Size(); j++) {
						Human human = apdat_.battleHumans_.ElementAt(j);
						if (human == this)
							continue;
						if (human.GetHp() <= 0)
							continue;
						
						{
							// 重なりのチェック
							int[] test_cell = apdat_.stageMap_.GetCellLocation(human.x_, human.y_);
							// Humans whose own cell fails CheckLot are ignored for the overlap
							// test.
							if (!apdat_.stageMap_.CheckLot(test_cell[0], test_cell[1])) {
								continue;
							}
							
							if (test_cell[0] == cell[0] && test_cell[1] == cell[1]) {
								exclude_flag = true;
								break;
							}
							
							Character cdat = human.GetCharacter();
							int[][] tsizes = AppData.BODY_CELL_LOCATION[cdat.bodySize_];
							for (int k = 0; k < tsizes.Length; k++) {
								int tx = test_cell[0] + tsizes[k][0];
								int ty = test_cell[1] + tsizes[k][1];
								
								if (!apdat_.stageMap_.CheckLot(tx, ty)) {
									continue;
								}
								
								if (tx == cell[0] && ty == cell[1]) {
									exclude_flag = true;
									break;
								}
							}
						}
					}
					if (!exclude_flag) {
						int[] ret = new int[3];
						ret[0] = cell[0];
						ret[1] = cell[1];
						ret[2] = i;
						
						attackXi_ = cell[2];
						attackYi_ = cell[3];
						
						return ret;
					}
				}
			}
			
			// 対象のセルが重ならない位置セルを優先する
			for (int i = 0; i < points.Size(); i++) {
				int[] cell = points.ElementAt(i);
				
				if (cell[2] == excludeXi && cell[3] == excludeYi) {
					continue;
				}
				
				// 他の敵がなくターゲットが違った時のみ優先
				for (int j = 0; j < apdat_.battleHumans_.Size(); j++) {
					Human reckonTarget = apdat_.battleHumans_.ElementAt(j);
					if (reckonTarget == this)
						continue;
					if (reckonTarget.type_ != type_)
						continue;
					if (reckonTarget.GetHp() <= 0)
						continue;
					
					int[] reckon_cell = apdat_.stageMap_.GetCellLocation(reckonTarget.x_, reckonTarget.y_);
					
					if (reckon_cell[0] == cell[0] && reckon_cell[1] == cell[1]
							&& cell[2] == reckonTarget.attackXi_ && cell[3] == reckonTarget.attackYi_
						&& nowCell[0] == cell[0] && nowCell[1] == cell[1]
						&& id_ < reckonTarget.id_
					) {
						int[] ret = new int[3];
						ret[0] = cell[0];
						ret[1] = cell[1];
						ret[2] = i;
						
						attackXi_ = cell[2];
						attackYi_ = cell[3];
						
						return ret;
					}
				}
			}
			
			// With no early pick, the nearest free point is chosen.
			return DecideAttackPoint(target, attackId, true, excludeXi, excludeYi);
		}
		
		/**
		 * 最適な攻撃点を探し出す
		 */
		public int[] DecideAttackPoint(Human target, int attackId, bool to_near, int excludeXi, int excludeYi) {
			// ret[2] stays 0 here, unlike the index returned by UpdateAttackPoint.
			int[] ret = new int[3];
			
			Vector<int[]> points = null;
			if (IsAttackJump(attackId)) {
				points = GetJumpAttackPoints(target);
			} else if (IsAttackMoving(attackId)) {
				points = GetMovingAttackPoints(target, attackId);
			} else if (IsAttackBallet(attackId) && IsAttackBalletStraight(attackId)) {
				points = GetBalletAttackPoints(target, attackId);
			} else if (IsAttackBallet(attackId) && IsAttackBalletYamanari(attackId)) {
				points = GetBalletYamanariAttackPoints(target, attackId);
			} else if (IsAttackBallet(attackId) && IsAttackBalletNone(attackId)) {
				points = GetBalletNoneAttackPoints(target, attackId);
			} else {
				points = GetAttackPoints(target);
			}
			
			// 現在のセル
			int[] nowCell = apdat_.stageMap_.GetCellLocation(x_, y_);
			
			// 対象のセルが重なる位置セルを優先して排除する
			int attack_point_index = 0;
			// Finds the starting index for the search. Each excluded, covered or already-claimed
			// point moves the start to the next index, and the last such point wins. Example: with
			// 4 points where 0 and 2 are blocked, the start is 3.
			for (int i = 0; i < points.Size(); i++) {
				int[] cell = points.ElementAt(i);
				
				if (cell[2] == excludeXi && cell[3] == excludeYi) {
					attack_point_index = (i + 1) % points.Size();
					continue;
				}
				
				// 他の敵がいて、攻撃セルが重なった時
				bool exclude_flag = false;
				for (int j = 0; j < apdat_.battleHumans_.Size(); j++) {
					Human reckonTarget = apdat_.battleHumans_.ElementAt(j);
					if (reckonTarget == this)
						continue;
						
					// Type-1 humans on a different stage index are ignored in both loops.
					if (reckonTarget.type_ == 1
						&& reckonTarget.stageIndex_ != apdat_.stageMap_.stageIndex_)
						continue;
					
					if (reckonTarget.GetHp() <= 0)
						continue;
					
					int[] reckon_cell = apdat_.stageMap_.GetCellLocation(reckonTarget.x_, reckonTarget.y_);
					
					// 判定に自分を入れるかどうか
					Character cdat = reckonTarget.GetCharacter();
					int[][] tsizes = AppData.BODY_CELL_LOCATION[cdat.bodySize_];

					bool outsideBody = true;
					for (int k = 0; k < tsizes.Length; k++) {
						int rx = reckon_cell[0] + tsizes[k][0];
						int ry = reckon_cell[1] + tsizes[k][1];
						
						if (!apdat_.stageMap_.CheckLot(rx, ry)) {
							continue;
						}
						
						if (rx == cell[0] && ry == cell[1]) {
							outsideBody = false;
							break;
						}
					}
					
					if (!outsideBody) {
						attack_point_index = (i + 1) % points.Size();
						break;
					}
					
					if (reckonTarget.type_ != type_)
						continue;
					
					// 自分と同じ敵対者の攻撃枠の場合
					if (reckonTarget.target_ == target
							&& reckonTarget.attackXi_ == cell[2] && reckonTarget.attackYi_ == cell[3]) {
						attack_point_index = (i + 1) % points.Size();
						break;
					}
					
					// The inner loop stops at the first living same-type human that neither covers
					// this cell nor claims this slot, so humans later in the list are not examined
					// for this point.
					exclude_flag = true;
					break;
				}
			}
			
			int t = attack_point_index;
			
			// With no candidates, the character stays in its current cell and the offset points
			// toward the target's cell. Example: at (3,4) with the target at (5,4), the offset
			// becomes (2,0).
			if (points.Size() == 0) {
				// targetの左右上下いずれかのセル
				int[] target_cell = apdat_.stageMap_.GetCellLocation(target.x_, target.y_);
				
				ret[0] = nowCell[0];
				ret[1] = nowCell[1];
				
				attackXi_ = target_cell[0] - nowCell[0];
				attackYi_ = target_cell[1] - nowCell[1];
				return ret;
			}
			
			// 左回りで到達できる攻撃点を探し出す
			int[] attack_pt = points.ElementAt(t);
			
			// Scans every point once, starting from the chosen index. With to_near, t moves only
			// to a free point that is strictly closer by squared cell distance. Without it, t
			// takes the first free point in scan order. Example: from (0,0), a best point at (2,0)
			// has distance 4; a free (1,1) has 2 and replaces it.
			for (int i = 0; i < points.Size(); i++) {
				int n = (i + attack_point_index) % points.Size();
				
				float dis = 0;
				float dis2 = 0;
				
				int[] attack_pt1 = points.ElementAt(t);
				int[] attack_pt2 = points.ElementAt(n);
				
				if (attack_pt2[2] == excludeXi && attack_pt2[3] == excludeYi) {
					continue;
				}

				// 対象に最も近い攻撃枠を求める
				int x0 = attack_pt1[0];
				int y0 = attack_pt1[1];
				
				int x1 = attack_pt2[0];
				int y1 = attack_pt2[1];
				
				dis = (x0 - nowCell[0]) * (x0 - nowCell[0])
				                   + (y0 - nowCell[1]) * (y0 - nowCell[1]);
				
				dis2 = (x1 - nowCell[0]) * (x1 - nowCell[0])
				                   + (y1 - nowCell[1]) * (y1 - nowCell[1]);
				
				// 対象がサイズ２以上の場合自身を除く判定を加える(なぜか攻撃がもつれなくなるので)
				// 他の敵がいて、攻撃セルが重なった時
				bool exclude_flag = false;
				// Same occupancy rules as the first loop, now marking the candidate as unusable
				// for this scan.
				for (int j = 0; j < apdat_.battleHumans_.Size(); j++) {
					Human reckonTarget = apdat_.battleHumans_.ElementAt(j);
					if (reckonTarget == this)
						continue;
					
					if (reckonTarget.type_ == 1
						&& reckonTarget.stageIndex_ != apdat_.stageMap_.stageIndex_)
						continue;
				
					if (reckonTarget.GetHp() <= 0)
						continue;
					
					int[] reckon_cell = apdat_.stageMap_.GetCellLocation(reckonTarget.x_, reckonTarget.y_);
					
					// 判定に自分を入れるかどうか
					Character cdat = reckonTarget.GetCharacter();
					int[][] tsizes = AppData.BODY_CELL_LOCATION[cdat.bodySize_];
					for (int j2 = 0; j2 < tsizes.Length; j2++) {
						int rx = reckon_cell[0] + tsizes[j2][0];
						int ry = reckon_cell[1] + tsizes[j2][1];
						
						if (!apdat_.stageMap_.CheckLot(rx, ry)) {
							continue;
						}
						
						if (rx == attack_pt2[0] && ry == attack_pt2[1]) {
							exclude_flag = true;
							break;
						}
					}
					
					if (exclude_flag)
						break;
					
					// 自分と同じ敵対者の攻撃枠の場合
					if (reckonTarget.type_ != type_) {
						continue;
					}
					
					if (reckonTarget.target_ == target
							&& reckonTarget.attackXi_ == attack_pt2[2] && reckonTarget.attackYi_ == attack_pt2[3]) {
						exclude_flag = true;
						break;
					}
				}
				
				if (!exclude_flag) {
					if (to_near) {
						if (dis2 < dis) {
							t = n;
						}
					} else {
						t = n;
						break;
					}
				}
			}
			
			// If no better free point was found, t is still the starting index, even if that point
			// was blocked.
			attack_pt = points.ElementAt(t);
			
			ret[0] = attack_pt[0];
			ret[1] = attack_pt[1];
			
			attackXi_ = attack_pt[2];
			attackYi_ = attack_pt[3];
			
			return ret;
		}
		
		/**
		 * 4つある特殊攻撃point情報を指定した番号の情報で返す
		 * special.seb用
		 */
		public int[] DecideSpecialAttackPoint(Human target , int index, bool wide_length) {
			int[] ret = new int[3];
			
			// Range 4 gives three widening passes; index selects by list order, with table points
			// first and the widened cells appended after them.
			Vector<int[]> points = GetSpecialAttackPoints(target, 4, wide_length);
			
			// 指定のポイントを返す
			int[] attack_pt = points.ElementAt(index);
			
			ret[0] = attack_pt[0];
			ret[1] = attack_pt[1];
			
			attackXi_ = attack_pt[2];
			attackYi_ = attack_pt[3];
			
			return ret;
		}
		
		/**
		 * 攻撃が相手の体にヒットするセルを持っているかどうか
		 */
		public bool CheckHitAttack(Human target, int attackId) {
			// Defaults both thrown and attack to false.
			return CheckHitAttack(target, attackId, false, false);
		}
		
		/**
		 * 攻撃が相手の体にヒットするセルを持っているかどうか
		 */
		public bool CheckHitAttack(Human target, int attackId, bool thrown, bool attack) {
			return CheckHitAttackCells(target, attackId_, thrown, attack);
		}
		
		/**
		 * 攻撃が相手の体にヒットするセルを持っているかどうか
		 */
		public bool CheckHitAttackCells(Human target, int attackId, bool thrown, bool attack) {
			// Adds the current facing dir_ and forwards to the five-argument overload.
			return CheckHitAttackCells(target, attackId, thrown, dir_, attack);
		}
	}
}
