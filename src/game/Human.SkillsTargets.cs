/*
 * Runs a battle character's skill use, path planning, body-overlap tests, opponent selection and
 * ability lists, all reading and writing the shared apdat_ state (stage map, battleHumans_, motion
 * and ability tables). UseSkill is the main entry. It resolves a target through GetAttackTarget,
 * which picks one of the get_target_* strategies from the plan value GetSakusenNeraikata returns.
 * It then either walks toward the target with MoveStart or enters the attack state at once.
 * MoveStart refreshes the stage map's occupancy, turns a cell route into pixel waypoints and
 * queues them as move commands. The IsEncircle* checks compare body-cell tables from
 * AppData.BODY_CELL_LOCATION, and the ability helpers filter nouryoku_ by equip state and learn
 * level.
 */
namespace game
{
    using UnityEngine;
    using system.friend.ui;
    using kairo.unity.scene;
    using kairo.unity.ui;
    using kairo.unity.view;
    using kairo.unity.util;
    using kairo.unity.math;
    using java.lang;
    using java.util;
    using kairo.unity.sound;
    using data;
    using main;

    /// <summary>
    /// キャラクタークラス
    /// </summary>
    public partial class Human
    {
        /// <summary>
        /// Humans with type_ 0 keep no HP of their own here: the value goes into the stage map's
        /// shared residentHP_, and a clone (IsBunshin) instead has its own hp_ forced to 0 whatever
        /// value is passed. Every other type stores hp in hp_. When stageMap_ is null, a type_ 0
        /// call changes nothing.
        /// </summary>
        public void SetHp(int hp)
        {
            if (type_ == 0) // default House
            {
                if (apdat_.stageMap_ != null)
                {
                    if (IsBunshin())
                    {
                        hp_ = 0;
                    }
                    else
                    {
                        apdat_.stageMap_.residentHP_ = hp;
                    }
                }
            }
            else
            {
                hp_ = hp;
            }
        }

        /// <summary>
        /// 属性を取得する
        /// </summary>
        /// <returns>属性</returns>
        public int GetElement()
        {
            return GetCharacter().element_;
        }

        /// <summary>
        /// Returns 199 for every mp_level.
        /// </summary>
        public int GetTensionFrameLimit(int mp_level)
        {
            return 199;
        }

        public void HighTension()
        {
            AddEffectHighTension(0, 0, 0);
        }

        public bool IsHighTension()
        {
            // High tension is read only from whether GetStageItem(6) returns an array; the array's
            // contents are not inspected.
            int[] args = GetStageItem(6);
            return (args != null);
        }

        /// <summary>
        /// Starts the current skill against target, or against GetAttackTarget() when target is
        /// null. GetSkill() must return a skill here because its attackId_ is read at once. Order
        /// of work: reset frame and wait counters, resolve and set the target, clear effects and
        /// FLAG_CHECK_ONHUMAN, queue either a move-then-attack or a direct attack, play the cast
        /// animation and sound, and for type_ 0 pay the motion's mp_.
        /// </summary>
        public void UseSkill(Human target)
        {
            Character chara = GetCharacter();

            frame_ = 0;
            attackWait_ = 0;
            Skill skill = GetSkill();
            AttackMotionData attackMotion = apdat_.attackMotionData_[skill.attackId_];
            attackId_ = skill.attackId_;

            if (target == null)
            {
                target = GetAttackTarget();
                if (target == null)
                {
                    // With no target anywhere, the motion is re-picked through UpdateAttackMotion
                    // with the attack wait reset and the current attackId_ passed as exclude;
                    // nothing is cast and no MP is paid.
                    UpdateAttackMotion(true, false, false, attackId_);
                    return;
                }
            }
            if (attackMotion.type_ == 5)
            {
                StageItemData data = apdat_.stageItemData_[attackMotion.item_];
                if (!data.Check(2) && target == null
                    && data.Check(4))
                {
                    return;
                }
            }
            Human oldTarget = target;
            if (target != null)
            {
                // SetTarget resets attackXi_/attackYi_ to int.MaxValue when the target changes;
                // those fields are read as the approach cell offset after UpdateAttackPoint runs
                // below.
                SetTarget(target);
            }

            ClearEffect();
            flag_ = BitUtil.Off(flag_, FLAG_CHECK_ONHUMAN);
            SetCorrectWait(100);

            // 攻撃モーションの条件をチェック
            if (attackMotion.type_ != 5 &&
                attackMotion.type_ != 8)
            {

                // For motion types other than 5 and 8, a target outside hit range makes the
                // character walk first. UpdateAttackPoint sets attackXi_/attackYi_, the
                // destination is the center of the target's cell shifted by that offset, and the
                // queue becomes state 0, the move, then the attack state. In range, the attack
                // state is entered at once.
                if (target != null && !CheckHitAttack(target, attackId_))
                {
                    ClearScript();
                    UpdateAttackPoint(target, attackId_);

                    // 移動先の座標
                    int[] cell = apdat_.stageMap_.GetCellLocation(target.x_, target.y_);
                    // Example: target in cell (6,3) with attackXi_ -1 and attackYi_ 0 gives the
                    // center of cell (5,3).
                    int[] center = apdat_.stageMap_.GetCellCenter(cell[0] + attackXi_, cell[1] + attackYi_);

                    // ステータス変更
                    AddCommandState(0);
                    // light_check is true, so MoveStart ignores FLAG_CHECK_ONHUMAN and routes with
                    // type -1.
                    MoveStart(center[0], center[1], 0, false, 0, true);
                    AddCommandState(GetAttackState(attackId_));
                }
                else
                {
                    ClearScript();
                    // The bits of mask 176 in flag_ are cleared only when GetSky() returns 0.
                    if (GetSky() == 0)
                    {
                        flag_ = BitUtil.Off(flag_, 176);
                    }
                    ChangeState(GetAttackState(attackId_), 0, true);
                }
            }
            else
            {
                // Motion types 5 and 8 skip the range test and movement: they enter
                // STATE_WAIT_ATTACK, wait 20 via AddCommandWait, then switch to the attack state.
                ClearScript();
                if (GetSky() == 0)
                {
                    flag_ = BitUtil.Off(flag_, 176);
                }

                // ステータス変更
                ChangeState(STATE_WAIT_ATTACK);
                AddCommandWait(20);
                AddCommandState(GetAttackState(attackId_));
            }

            // Animation scale follows body size: bodySize_ 2 gives 200, 3 gives 400, any other
            // value 100.
            int scale = 100;
            if (chara.bodySize_ == 2)
            {
                scale = 200;
            }
            if (chara.bodySize_ == 3)
            {
                scale = 400;
            }

            // 演出
            AddEffectGameAnimation(71, 0, 0, 10, -1, scale);

            // 音
            apdat_.PlaySe(19);

            attackWait_ = 0;
            // Only type_ 0 pays MP, and it comes from the stage map's shared resident pool rather
            // than from this character.
            if (type_ == 0)
            {
                apdat_.stageMap_.SubStageResidentsTotalMP(attackMotion.mp_);
            }
        }

        /// <summary>
        /// 移動開始
        ///
        /// ※最短経路を通り、直線になるように調整する
        /// </summary>
        /// <param name="x">開始位置</param>
        /// <param name="y">開始位置</param>
        /// <param name="rapid">加速タイプ</param>
        /// <param name="justStop">即停止するか</param>
        /// <param name="offset">ずらす必要があるとき（キャラが進む向きに依存する）</param>
        /// <param name="light_check">移動待ち行動有効</param>
        /// <returns></returns>
        public bool MoveStart(int x, int y, int rapid, bool justStop, int offset, bool light_check)
        {
            // Plans a route from the current position to pixel point (x,y) and queues it as move
            // commands. It returns false and queues no command when the route map marks the goal
            // unreachable. Both ends are converted to cells and clamped into the map first, so a
            // point off the map routes to the nearest edge cell.
            int[] cell1 = apdat_.stageMap_.GetCellLocation((int)x_, (int)y_);
            int x1 = AppData.Clamp(cell1[0], 0, apdat_.stageMap_.GetWidthNum() - 1);
            int y1 = AppData.Clamp(cell1[1], 0, apdat_.stageMap_.GetHeightNum() - 1);
            int[] cell2 = apdat_.stageMap_.GetCellLocation(x, y);
            int x2 = AppData.Clamp(cell2[0], 0, apdat_.stageMap_.GetWidthNum() - 1);
            int y2 = AppData.Clamp(cell2[1], 0, apdat_.stageMap_.GetHeightNum() - 1);

            // The start/goal bounding box is padded by 5 cells per side and clipped to the map:
            // start (2,4) and goal (9,1) on a 12x10 map give xs 0, xe 11, ys 0, ye 9.
            int xs = -1, ys = -1, xe = -1, ye = -1;
            // _way is emptied here, before routing, so it never holds nodes from an earlier call.
            _way.RemoveAllElements();

            // 戦場の範囲を最短化する
            if (x1 <= x2)
            {
                xs = x1 - 5;
                xe = x2 + 5;
            }
            else
            {
                xs = x2 - 5;
                xe = x1 + 5;
            }

            if (y1 <= y2)
            {
                ys = y1 - 5;
                ye = y2 + 5;
            }
            else
            {
                ys = y2 - 5;
                ye = y1 + 5;
            }

            if (xs < 0)
            {
                xs = 0;
            }
            if (xe >= apdat_.stageMap_.GetWidthNum())
            {
                xe = apdat_.stageMap_.GetWidthNum() - 1;
            }
            if (ys < 0)
            {
                ys = 0;
            }
            if (ye >= apdat_.stageMap_.GetHeightNum())
            {
                ye = apdat_.stageMap_.GetHeightNum() - 1;
            }
            // キャラマップを生成
            apdat_.stageMap_.UpdateOnHumans(this, light_check);

            // Occupancy is rebuilt just before routing so the route map sees current positions.
            // The mover's type_ reaches GetRouteMap only when light_check is false and
            // FLAG_CHECK_ONHUMAN is set; otherwise it passes -1.
            int type = -1;
            if (!light_check && BitUtil.Check(flag_, FLAG_CHECK_ONHUMAN))
            {
                type = type_;
            }
            // 経路リストを生成
            int[][][] pMap = apdat_.stageMap_.GetRouteMap(x1, y1, x2, y2, dir_, false, type, light_check);
            // pMap is indexed [y][x]. In a node, [0] equal to int.MaxValue marks it unreached, [2]
            // and [3] are its cell x and y, and [4] and [5] point to the parent's x and y, with
            // [5] == -1 ending the chain.
            int[] node = pMap[y2][x2];

            // 行き止まりチェック
            bool failure = node[0] == int.MaxValue;
            if (failure)
            {
                Log.Info("@@ moveStart 失敗 " + GetName() + " " + x2 + " " + y2 + " " + x1 + " " + y1, null);
                StageMap.PrintRouteNode(pMap);
                return false;
            }

            // どれだけ横にずらさないとグラフィックが分からない
            if (node != null)
            {
                // The goal pixel is shifted by offset along the last step's cell direction. With
                // step dx 1, dy 0 and offset 1, x gains 2 and y gains 1; with dx 0, dy 1, x loses
                // 2 and y gains 1. Offset 0 leaves the goal unchanged.
                int off = (x2 - node[2]);
                int off2 = (y2 - node[3]);
                x += (off - off2) * 2 * offset;
                y += (off + off2) * 1 * offset;
            }

            // Follows parent links from goal back to start, inserting each node at the front so
            // _way ends ordered start to goal.
            while (node != null)
            {
                _way.InsertElementAt(node, 0);
                if (node[5] == -1)
                {
                    break;
                }
                node = pMap[node[5]][node[4]];
            }

            // 詰んだので行動しないと入力
            if (failure)
            {
                _way.AddElement(pMap[y2][x2]);
            }

            // Not(→↓→)
            for (int i = _way.Size() - 3; i >= 0; i--)
            {
                // Drops the middle node of any three that advance by the same cell step, keeping
                // only turning points: (3,4),(4,4),(5,4) give r1 = r3 = -1 and r2 = r4 = 0, so
                // (4,4) is removed. Scanning from the back keeps the indices still to be visited
                // valid after a removal.
                int[] n1 = (int[])_way.ElementAt(i);
                int[] n2 = (int[])_way.ElementAt(i + 1);
                int[] n3 = (int[])_way.ElementAt(i + 2);
                int r1 = n1[2] - n2[2];
                int r2 = n1[3] - n2[3];
                int r3 = n2[2] - n3[2];
                int r4 = n2[3] - n3[3];
                if (r1 == r3 && r2 == r4)
                {
                    _way.RemoveElementAt(i + 1);
                }
            }

            // Turns cells into pixel waypoints at cell centers. The first is replaced by the exact
            // current position and the last by the shifted goal. A one-node route ends up holding
            // the goal, because the last-node rule runs after the first-node rule.
            _lines.RemoveAllElements();
            for (int j = 0; j < _way.Size(); j++)
            {
                int[] n1 = (int[])_way.ElementAt(j);
                int[] center = apdat_.stageMap_.GetCellCenter(n1[2], n1[3]);
                int[] data = new int[2];
                JSystem.Arraycopy(center, 0, data, 0, 2);
                if (j == 0)
                {
                    data[0] = (int)this.x_;
                    data[1] = (int)this.y_;
                }
                if (j == _way.Size() - 1)
                {
                    data[0] = x;
                    data[1] = y;
                }
                _lines.AddElement(data);
            }

            // Not(『/』→ ↓→)
            int xOld1 = (int)this.x_;
            int yOld1 = (int)this.y_;
            // A waypoint is dropped when KairoMath.DotProduct over the previous point, this
            // waypoint and the next one is negative and this waypoint lies in the same cell as the
            // previous point. j then steps back so the following waypoint is compared with the
            // same previous point.
            for (int j = 0; j < _lines.Size(); j++)
            {
                int[] n1 = (int[])_lines.ElementAt(j);
                if (j + 1 < _lines.Size())
                {
                    int[] n2 = (int[])_lines.ElementAt(j + 1);
                    int val = KairoMath.DotProduct(xOld1, yOld1, n1[0], n1[1], n2[0], n2[1]);
                    if (val < 0)
                    {
                        int[] data = apdat_.stageMap_.GetCellLocation(xOld1, yOld1);
                        int xOld2 = data[0];
                        int yOld2 = data[1];
                        data = apdat_.stageMap_.GetCellLocation(n1[0], n1[1]);
                        if (xOld2 == data[0] && yOld2 == data[1])
                        {
                            _lines.RemoveElementAt(j);
                            j--;
                            continue;
                        }
                    }
                }
                xOld1 = n1[0];
                yOld1 = n1[1];
            }

            // 不要な座標があれば、省略（基本的に先頭は不要）
            if (_lines.Size() > 0)
            {
                // A leading waypoint equal to the current position is removed, so no zero-length
                // move is queued.
                int[] data = (int[])_lines.FirstElement();
                if (data[0] == (int)x_ && data[1] == (int)y_)
                {
                    _lines.RemoveElementAt(0);
                }
            }

            // 終了ステータス変更（ずれを算出）
            xOld1 = (int)this.x_;
            yOld1 = (int)this.y_;

            // Each remaining waypoint becomes one AddCommandMove with the given rapid type, in
            // list order.
            for (int j = 0; j < _lines.Size(); j++)
            {
                int[] n1 = (int[])_lines.ElementAt(j);

                // 移動の向き・距離から移動を算出
                int xd = n1[0] - xOld1;
                int yd = n1[1] - yOld1;
                int count = System.Math.Abs(System.Math.Abs(xd / 2) - System.Math.Abs(yd));

                AddCommandMove(n1[0], n1[1], rapid);

                xOld1 = n1[0];
                yOld1 = n1[1];
            }

            return true;
        }

        /// <summary>
        /// Faces the target horizontally: dir 1 when the target's x is larger, otherwise 2. A gap
        /// under 4 keeps the current direction, so the character does not flip while nearly
        /// aligned. A null target changes nothing.
        /// </summary>
        public void UpdateDirect(Human target)
        {
            if (target == null)
            {
                return;
            }

            double disX = System.Math.Abs(x_ - target.x_);
            if (disX < 4d)
            {
                // 誤差のない範囲、変更しない
                return;
            }

            // 向きを変更する
            if (x_ < target.x_)
            {
                SetDir(1);
            }
            else
            {
                SetDir(2);
            }
        }

        /// <summary>
        /// 囲まれているかチェック
        /// （他にすでに重なっている場合も囲まれている）
        /// </summary>
        /// <returns>囲まれているか</returns>
        public bool IsEncircleBody()
        {
            // Returns true when any other visible, living human in battleHumans_ stands in this
            // character's cell or covers one of its body cells. Type_ 1 humans on another stage
            // index are ignored. Body cells of this character that fail CheckLot are not compared.
            Character chara = GetCharacter();
            int[] pXY1 = apdat_.stageMap_.GetCellLocation(x_, y_);
            int[][] bodies = AppData.BODY_CELL_LOCATION[chara.bodySize_];

            for (int i = 0; i < apdat_.battleHumans_.Size(); i++)
            {
                Human target = apdat_.battleHumans_.ElementAt(i);
                if (target == this)
                {
                    continue;
                }
                if (!target.Visible() || target.GetHp() <= 0)
                {
                    continue;
                }
                if (target.type_ == 1 && target.stageIndex_ != apdat_.stageMap_.stageIndex_)
                {
                    continue;
                }

                // ボディチェック
                int[] pXY2 = apdat_.stageMap_.GetCellLocation(target.x_, target.y_);
                if (pXY2[0] == pXY1[0] && pXY2[1] == pXY1[1])
                {
                    return true;
                }

                // 重なるかの判定基準が変わる
                Character chara2 = target.GetCharacter();
                // A body of size 2 or more ignores smaller bodies except for the same-cell test
                // above; for example, size 3 against size 1 skips the cell comparison.
                if (chara.bodySize_ > chara2.bodySize_ && chara.bodySize_ >= 2)
                {
                    continue;
                }
                int[][] bodies2 = AppData.BODY_CELL_LOCATION[chara2.bodySize_];
                // Bodies larger than size 2 are compared using the size-2 cell table.
                if (chara2.bodySize_ > 2)
                {
                    bodies2 = AppData.BODY_CELL_LOCATION[2];
                }

                for (int j = 0; j < bodies.Length; j++)
                {
                    int x1 = pXY1[0] + bodies[j][0];
                    int y1 = pXY1[1] + bodies[j][1];
                    if (!apdat_.stageMap_.CheckLot(x1, y1))
                    {
                        continue;
                    }
                    for (int k = 0; k < bodies2.Length; k++)
                    {
                        int x2 = pXY2[0] + bodies2[k][0];
                        int y2 = pXY2[1] + bodies2[k][1];

                        if (x1 == x2 && y1 == y2)
                        {
                            return true;
                        }
                    }
                }
            }

            return false;
        }


        public bool IsEncircleBodyWaitState()
        {
            // Waiting variant: it returns false once moveCount_ reaches 2, and it only counts
            // humans in state 2, STATE_WAIT_ATTACK or 11. Unlike IsEncircleBody, the other human's
            // full body table is used with no cap at size 2.
            if (moveCount_ >= 2)
            {
                // 1 回までは許可する
                return false;
            }

            Character chara = GetCharacter();
            int[] pXY1 = apdat_.stageMap_.GetCellLocation(x_, y_);
            int[][] bodies = AppData.BODY_CELL_LOCATION[chara.bodySize_];

            for (int i = 0; i < apdat_.battleHumans_.Size(); i++)
            {
                Human target = apdat_.battleHumans_.ElementAt(i);
                if (target == this)
                {
                    continue;
                }
                if (!target.Visible() || target.GetHp() <= 0)
                {
                    continue;
                }
                if (target.type_ == 1
                    && target.stageIndex_ != apdat_.stageMap_.stageIndex_)
                {
                    continue;
                }
                if (target.state_ != 2
                    && target.state_ != STATE_WAIT_ATTACK
                    && target.state_ != 11)
                {
                    continue;
                }

                // ボディチェック
                int[] pXY2 = apdat_.stageMap_.GetCellLocation(target.x_, target.y_);
                if (pXY2[0] == pXY1[0] && pXY2[1] == pXY1[1])
                {
                    return true;
                }

                // 重なるかの判定基準が変わる
                Character chara2 = target.GetCharacter();
                if (chara.bodySize_ > chara2.bodySize_ && chara.bodySize_ >= 2)
                {
                    continue;
                }
                int[][] bodies2 = AppData.BODY_CELL_LOCATION[chara2.bodySize_];

                for (int j = 0; j < bodies.Length; j++)
                {
                    int x1 = pXY1[0] + bodies[j][0];
                    int y1 = pXY1[1] + bodies[j][1];
                    if (!apdat_.stageMap_.CheckLot(x1, y1))
                    {
                        continue;
                    }
                    for (int k = 0; k < bodies2.Length; k++)
                    {
                        int x2 = pXY2[0] + bodies2[k][0];
                        int y2 = pXY2[1] + bodies2[k][1];

                        if (x1 == x2 && y1 == y2)
                        {
                            return true;
                        }
                    }
                }
            }

            return false;
        }


        /// <summary>
        /// インデックスのセルが囲われているか
        /// </summary>
        /// <returns>囲まれているか</returns>
        public bool IsEncircle(int xi, int yi)
        {
            // Tells whether cell (xi,yi) is covered by any in-lot body cell of another visible,
            // living human; this character's own body is never counted.
            for (int i = 0; i < apdat_.battleHumans_.Size(); i++)
            {
                Human target = apdat_.battleHumans_.ElementAt(i);
                if (target == this)
                {
                    continue;
                }
                if (target.type_ == 1
                    && target.stageIndex_ != apdat_.stageMap_.stageIndex_)
                {
                    continue;
                }
                if (!target.Visible() || target.GetHp() <= 0)
                {
                    continue;
                }

                Character chara2 = target.GetCharacter();
                int[][] bodies = AppData.BODY_CELL_LOCATION[chara2.bodySize_];
                int[] pXY2 = apdat_.stageMap_.GetCellLocation(target.x_, target.y_);

                for (int i2 = 0; i2 < bodies.Length; i2++)
                {
                    int x1 = pXY2[0] + bodies[i2][0];
                    int y1 = pXY2[1] + bodies[i2][1];
                    if (!apdat_.stageMap_.CheckLot(x1, y1))
                    {
                        continue;
                    }
                    if (xi == x1 && yi == y1)
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// 目の前に攻撃できる敵がいるか
        /// </summary>
        /// <returns>攻撃できる敵</returns>
        public bool CheckAttackHumans()
        {
            // The test itself is done by the stage map for this human.
            return apdat_.stageMap_.CheckAttackOtherHuman(this);
        }

        public void SetTarget(Human target)
        {
            // A new target, including null, invalidates the cached attack cell offset by setting
            // attackXi_/attackYi_ to int.MaxValue; setting the same target again keeps the offset.
            if (target_ != target)
            {
                // ターゲットの変更があれば、位置補正有効
                attackXi_ = int.MaxValue;
                attackYi_ = int.MaxValue;
            }
            target_ = target;
            // lock_ takes the first non-null target and is not replaced here by later ones;
            // get_target returns lock_ before applying any other rule.
            if (lock_ == null && target != null)
            {
                lock_ = target;
            }
        }

        public void SetDir(int dir)
        {
            // The direction change is logged only for the character whose index equals
            // _debugCharacterIndex.
            if (characterIndex_ == _debugCharacterIndex)
            {
                Log.Info("@@ " + GetName() + " " + dir_ + " " + dir, null);
            }
            dir_ = dir;
        }

        /// <summary>
        /// 逃げる場所を取得
        /// </summary>
        /// <returns>逃げる場所</returns>
        public int[] GetEscapeCell()
        {
            // Refreshes occupancy, then returns the first cell from GetArroundCell with argument 3
            // whose onHumans_ entry is 0, as {x, y}; onHumans_ is indexed [y][x]. It returns null
            // when no listed cell is free.
            apdat_.stageMap_.UpdateOnHumans();
            int[] xy1 = apdat_.stageMap_.GetCellLocation(x_, y_);

            Vector<int[]> cells = apdat_.stageMap_.GetArroundCell(xy1[0], xy1[1], 3);
            for (int i = 0; i < cells.Size(); i++)
            {
                int[] args = cells.ElementAt(i);
                if (apdat_.stageMap_.onHumans_[args[1]][args[0]] == 0)
                {
                    return args;
                }
            }
            return null;
        }


        /// <summary>
        /// 逃げる場所を取得
        /// </summary>
        /// <returns>逃げる場所</returns>
        public int[] GetEscapeCell2()
        {
            apdat_.stageMap_.UpdateOnHumans();
            int[] xy1 = apdat_.stageMap_.GetCellLocation(x_, y_);

            // Same search with argument 4, but the scan starts at a random index and wraps: with 8
            // cells and offset 5 it checks indices 5, 6, 7, 0 … 4, so the choice among free cells
            // varies.
            Vector<int[]> cells = apdat_.stageMap_.GetArroundCell(xy1[0], xy1[1], 4);
            int offset = AppData.Random4battle(cells.Size());
            for (int i = 0; i < cells.Size(); i++)
            {
                int index = (i + offset) % cells.Size();
                int[] args = cells.ElementAt(index);
                if (apdat_.stageMap_.onHumans_[args[1]][args[0]] == 0)
                {
                    return args;
                }
            }
            return null;
        }

        /// <summary>
        /// 現在セットしているスキルを取得する
        /// </summary>
        /// <returns></returns>
        public Skill GetSkill()
        {
            // Returns null for skillIndex_ -1 or any index past the end of skill_.
            if (skillIndex_ == -1 || skillIndex_ >= skill_.Size())
            {
                return null;
            }
            return (Skill)skill_.ElementAt(skillIndex_);
        }

        /// <summary>
        /// 対象のスキルを取得する
        /// </summary>
        /// <returns></returns>
        public Skill GetAttackSkill(int attackId)
        {
            // Returns the first skill whose attackId_ matches, or null if none does.
            for (int i = 0; i < skill_.Size(); i++)
            {
                Skill skill = (Skill)skill_.ElementAt(i);
                if (attackId == skill.attackId_)
                {
                    return skill;
                }
            }
            return null;
        }

        public void SetCorrectWait(int wait)
        {
            correctWait_ = wait;
        }

        /// <summary>
        /// 待機状態で、スキル状態ではないかを調べる
        /// </summary>
        /// <returns></returns>
        public bool IsOKSkill()
        {
            // Returns false when the current attackId_ belongs to one of this character's skills,
            // when the character is dead or hidden, or in state 8 or 11. It is true only for a
            // non-skill attack by a living, visible character.
            Skill skill = GetAttackSkill(attackId_);
            if (skill != null)
            {
                return false;
            }
            if (GetHp() <= 0 || !Visible())
            {
                return false;
            }
            if (state_ == 8 || state_ == 11)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// スキルを使うかどうかの判定
        /// </summary>
        /// <returns></returns>
        public bool IsSkill()
        {
            return IsSkill(attackId_);
        }

        public bool IsSkill(int attackId)
        {
            // Out-of-range ids, negative ones included, are not skills; otherwise check 8 on the
            // attack motion data decides.
            if (attackId < 0 || attackId >= apdat_.attackMotionData_.Length)
            {
                return false;
            }
            return apdat_.attackMotionData_[attackId].Check(8);
        }

        /// <summary>
        /// 攻撃対象を選択するアルゴリズムルーチン
        /// </summary>
        /// <returns></returns>
        public Human GetAttackTarget()
        {
            // A type_ 1 human on a map whose sakusen_ is -1 always uses get_target. Others follow
            // GetSakusenNeraikata: 0 uses get_target_near, 1 get_target_affinity, 2
            // get_target_bunsan, and any other value (including -1) get_target. A null result
            // falls back to get_target_random, which can still return null.
            Human target = null;
            if (type_ == 1 && apdat_.stageMap_.mapData_.sakusen_ == -1)
            {
                target = get_target();
            }
            else
            {
                int neraikata = GetSakusenNeraikata();
                if (neraikata == 0) {
                    target = get_target_near();
                } else if (neraikata == 1) {
                    target = get_target_affinity();
                } else if (neraikata == 2) {
                    target = get_target_bunsan();
                } else {
                    target = get_target();
                }
            }
            if (target == null)
            {
                target = get_target_random();
            }
            return target;
        }

        public Human get_target_affinity()
        {
            return get_target_affinity(false);
        }

        public Human get_target_affinity(bool only_target)
        {
            // Candidates are opponents (different type_) that are visible, have hp_ above 0, lie
            // inside the lot, are on the current stage when type_ is 1, and have element affinity
            // 0 with this character. Type_ 0 draws them from stageMap_.GetEnemies(), other types
            // from the battle resident list. The scan starts at a random index and wraps.
            Human target = null;
            Human target2 = null;
            Vector<Human> list;
            if (type_ == 0) {
                list = apdat_.stageMap_.GetEnemies();
            } else {
                list = apdat_.GetBattleResidentList();
            }

            // IDによるライン生成
            int offset = AppData.Random4battle(list.Size());
            Vector<Human> list2 = new Vector<Human>();
            for (int i = 0; i < list.Size(); i++) {
                int index = (i + offset) % list.Size();
                Human target1 = list.ElementAt(index);
                if (target1.type_ == type_) {
                    continue;
                }
                if (!target1.Visible()) {
                    continue;
                }
                if (target1.hp_ <= 0) {
                    continue;
                }
                if (target1.type_ == 1 && target1.stageIndex_ != apdat_.stageMap_.stageIndex_) {
                    continue;
                }
                int[] xy = apdat_.stageMap_.GetCellLocation(target1.x_, target1.y_);
                if (!apdat_.stageMap_.CheckLot(xy[0], xy[1])) {
                    continue;
                }

                if (apdat_.GetElementAffinity(GetElement(), target1.GetElement()) != 0) {
                    continue;
                }

                // With only_target, returns the first candidate in rotated order that some member
                // of list holds as target_. If no candidate is targeted, the last candidate seen
                // is returned.
                if (only_target) {
                    bool isTarget = false;
                    for (int j = 0; j < list.Size(); j++) {
                        Human target3 = list.ElementAt(j);
                        if (target3.target_ == target1) {
                            isTarget = true;
                        }
                    }
                    if (isTarget) {
                        return target1;
                    } else {
                        target2 = target1;
                    }
                    continue;
                }
                list2.AddElement(target1);
            }

            if (only_target && target2 != null) {
                return target2;
            }

            // Picks the candidate with the fewest pursuers in battleHumans_, keeping the earlier
            // one on ties: can = {2,0,0} selects index 1.
            if (list2.Size() > 0) {
                int[] can = new int[list2.Size()];
                for (int i = 0; i < list2.Size(); i++) {
                    Human target1 = list2.ElementAt(i);
                    for (int j = 0; j < apdat_.battleHumans_.Size(); j++) {
                        Human target2_1 = apdat_.battleHumans_.ElementAt(j);
                        if (target2_1.target_ == target1) {
                            can[i]++;
                        }
                    }
                }
                int index = 0;
                for (int i = 1; i < can.Length; i++) {
                    if (can[index] > can[i]) {
                        index = i;
                    }
                }
                target = list2.ElementAt(index);
            }
            // If no candidate passed the filters, falls back to get_target_random.
            if (target == null) {
                target = get_target_random();
            }

            return target;
        }

        public Human get_target_bunsan()
        {
            // Applies the same filters as get_target_affinity without the element test and picks
            // the least-targeted candidate. Type_ 0 draws from GetAvailableEnemyList(-1). An empty
            // source list returns null at once, leaving the random fallback to GetAttackTarget.
            Human target = null;
            Human target2 = null;
            Vector<Human> list;
            if (type_ == 0) {
                list = apdat_.stageMap_.GetAvailableEnemyList(-1);
            } else {
                list = apdat_.GetBattleResidentList();
            }
            if (list.Size() == 0) {
                return null;
            }
            Vector<Human> list2 = new Vector<Human>();

            int offset = AppData.Random4battle(list.Size());
            for (int i = 0; i < list.Size(); i++) {
                int index = (i + offset) % list.Size();
                Human target1 = list.ElementAt(index);
                if (target1.type_ == type_) {
                    continue;
                }
                if (!target1.Visible()) {
                    continue;
                }
                if (target1.hp_ <= 0) {
                    continue;
                }
                if (target1.type_ == 1 && target1.stageIndex_ != apdat_.stageMap_.stageIndex_) {
                    continue;
                }
                int[] xy = apdat_.stageMap_.GetCellLocation(target1.x_, target1.y_);
                if (!apdat_.stageMap_.CheckLot(xy[0], xy[1])) {
                    continue;
                }

                list2.AddElement(target1);
            }

            if (list2.Size() > 0) {
                int[] can = new int[list2.Size()];
                for (int i = 0; i < list2.Size(); i++) {
                    Human target1 = list2.ElementAt(i);
                    for (int j = 0; j < apdat_.battleHumans_.Size(); j++) {
                        Human target2_1 = apdat_.battleHumans_.ElementAt(j);
                        if (target2_1.target_ == target1) {
                            can[i]++;
                        }
                    }
                }
                int index = 0;
                for (int i = 1; i < can.Length; i++) {
                    if (can[index] > can[i]) {
                        index = i;
                    }
                }
                target = list2.ElementAt(index);
            }
            if (target == null) {
                target = get_target_random();
            }

            return target;
        }

        public Human get_target()
        {
            // A locked target is returned without the visibility, HP and lot checks used below.
            if (lock_ != null)
            {
                return lock_;
            }

            // すでに追われている場合は、その状態を継続
            for (int i = 0; i < apdat_.battleHumans_.Size(); i++)
            {
                // First pass: keeps any visible, living, in-lot opponent that is already chasing
                // this character (its target_ is this), skipping ones still appearing
                // (FLAG_APPEAR_STAGE). This pass does not test stageIndex_.
                Human target = apdat_.battleHumans_.ElementAt(i);
                if (target.type_ == type_)
                {
                    // 敵のみ
                    continue;
                }
                if (!target.Visible())
                {
                    continue;
                }
                if (target.GetHp() <= 0)
                {
                    continue;
                }
                int[] xy = apdat_.stageMap_.GetCellLocation(target.x_, target.y_);
                if (!apdat_.stageMap_.CheckLot(xy[0], xy[1]))
                {
                    continue;
                }
                if (BitUtil.Check(target.flag_, FLAG_APPEAR_STAGE))
                {
                    // 出現中
                    continue;
                }

                if (target.target_ == this)
                {
                    return target;
                }
            }

            // 追われていないもの中から将来的なターゲット対象を算出する
            Human result = null;
            // Second pass: a candidate is rejected when some living, visible human of this
            // character's type and stage is in a mutual target pair with it. Of the rest, the
            // smallest vertical distance |y_ difference| wins, with ties going to the first in
            // battleHumans_ order.
            for (int i = 0; i < apdat_.battleHumans_.Size(); i++)
            {
                Human target1 = apdat_.battleHumans_.ElementAt(i);
                if (target1.type_ == type_)
                {
                    // 敵のみ
                    continue;
                }
                if (!target1.Visible())
                {
                    continue;
                }
                if (target1.GetHp() <= 0)
                {
                    continue;
                }
                int[] xy = apdat_.stageMap_.GetCellLocation(target1.x_, target1.y_);
                if (!apdat_.stageMap_.CheckLot(xy[0], xy[1]))
                {
                    continue;
                }
                if (BitUtil.Check(target1.flag_, FLAG_APPEAR_STAGE))
                {
                    // 出現中
                    continue;
                }

                bool isOK = true;
                for (int j = 0; j < apdat_.battleHumans_.Size(); j++)
                {
                    Human target2 = apdat_.battleHumans_.ElementAt(j);
                    if (target2.type_ != type_)
                    {
                        // 対象外
                        continue;
                    }
                    if (!target2.Visible())
                    {
                        continue;
                    }
                    if (target2.GetHp() <= 0)
                    {
                        continue;
                    }
                    if (target2.type_ == 1
                        && target2.stageIndex_ != apdat_.stageMap_.stageIndex_)
                    {
                        continue;
                    }
                    // お互いが入れ子ならターゲット対象を探す
                    if (target2.target_ == target1 && target1.target_ == target2)
                    {
                        isOK = false;
                        break;
                    }
                }

                if (!isOK)
                {
                    continue;
                }
                if (result == null)
                {
                    result = target1;
                }
                else
                {
                    // 近い方を探す
                    float dis1 = System.Math.Abs(result.y_ - y_);
                    float dis2 = System.Math.Abs(target1.y_ - y_);
                    if (dis2 < dis1)
                    {
                        result = target1;
                    }
                }
            }

            // With no candidate left, falls back to get_target_near.
            if (result == null)
            {
                result = get_target_near();
            }
            return result;
        }

        public Human get_target_random()
        {
            Human result = null;
            // Scans from an offset given by Random4battle(size, this). The loop runs to the end
            // instead of stopping, so the result is the last qualifying opponent in that rotated
            // order. An empty or fully filtered list gives null.
            int offset = AppData.Random4battle(apdat_.battleHumans_.Size(), this);
            for (int j = 0; j < apdat_.battleHumans_.Size(); j++)
            {
                int index = (j + offset) % apdat_.battleHumans_.Size();
                Human target1 = apdat_.battleHumans_.ElementAt(index);
                if (target1.type_ == type_)
                {
                    continue;
                }
                if (!target1.Visible())
                {
                    continue;
                }
                if (target1.GetHp() <= 0)
                {
                    continue;
                }
                int[] xy = apdat_.stageMap_.GetCellLocation(target1.x_, target1.y_);
                if (!apdat_.stageMap_.CheckLot(xy[0], xy[1]))
                {
                    continue;
                }
                if (target1.type_ == 1
                    && target1.stageIndex_ != apdat_.stageMap_.stageIndex_)
                {
                    continue;
                }
                result = target1;
            }
            return result;
        }

        public Human get_target_near()
        {
            // Picks the nearest opponent by squared distance on x_/y_; no square root is needed
            // because only the order matters. An opponent (3,4) away scores 25 and beats one (6,0)
            // away at 36. Ties keep the earlier human.
            Human result = null;
            for (int i = 0; i < apdat_.battleHumans_.Size(); i++)
            {
                Human target1 = apdat_.battleHumans_.ElementAt(i);
                if (target1.type_ == type_)
                {
                    continue;
                }
                if (!target1.Visible())
                {
                    continue;
                }
                if (target1.GetHp() <= 0)
                {
                    continue;
                }
                if (target1.type_ == 1
                    && target1.stageIndex_ != apdat_.stageMap_.stageIndex_)
                {
                    continue;
                }

                int[] xy = apdat_.stageMap_.GetCellLocation(target1.x_, target1.y_);
                if (!apdat_.stageMap_.CheckLot(xy[0], xy[1]))
                {
                    continue;
                }

                if (result == null)
                {
                    result = target1;
                }
                else
                {
                    // 近い方を探す
                    float dis1 = (result.x_ - x_) * (result.x_ - x_)
                        + (result.y_ - y_) * (result.y_ - y_);
                    float dis2 = (target1.x_ - x_) * (target1.x_ - x_)
                        + (target1.y_ - y_) * (target1.y_ - y_);

                    if (dis2 < dis1)
                    {
                        result = target1;
                    }
                }
            }
            return result;
        }

        public Human get_target_far()
        {
            // Same filters as get_target_near, but keeps the largest squared distance.
            Human result = null;
            for (int i = 0; i < apdat_.battleHumans_.Size(); i++)
            {
                Human target1 = apdat_.battleHumans_.ElementAt(i);
                if (target1.type_ == type_)
                {
                    continue;
                }
                if (!target1.Visible())
                {
                    continue;
                }
                if (target1.GetHp() <= 0)
                {
                    continue;
                }
                if (target1.type_ == 1
                    && target1.stageIndex_ != apdat_.stageMap_.stageIndex_)
                {
                    continue;
                }

                int[] xy = apdat_.stageMap_.GetCellLocation(target1.x_, target1.y_);
                if (!apdat_.stageMap_.CheckLot(xy[0], xy[1]))
                {
                    continue;
                }

                if (result == null)
                {
                    result = target1;
                }
                else
                {
                    // 遠い方を探す
                    float dis1 = (result.x_ - x_) * (result.x_ - x_)
                        + (result.y_ - y_) * (result.y_ - y_);
                    float dis2 = (target1.x_ - x_) * (target1.x_ - x_)
                        + (target1.y_ - y_) * (target1.y_ - y_);

                    if (dis2 > dis1)
                    {
                        result = target1;
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// 装備スキルを取得する
        /// </summary>
        public Vector<Nouryoku> GetEquipNouryokuList(bool equip = true)
        {
            // Returns abilities whose equip state equals equip. It drops those that are not
            // enabled and whose learn level from GetSyuutokuLevel exceeds GetLevelMax(). A
            // disabled ability learnable by the max level is still listed.
            KoseiData kosei = GetKosei();
            Vector<Nouryoku> result = new Vector<Nouryoku>();
            for (int i = 0; i < nouryoku_.Size(); i++)
            {
                Nouryoku noryoku = (Nouryoku)nouryoku_.ElementAt(i);
                if (equip != noryoku.IsEquip())
                {
                    continue;
                }
                if (!noryoku.enable_ && GetLevelMax() < kosei.GetSyuutokuLevel(noryoku.GetData()))
                {
                    continue;
                }
                result.AddElement(noryoku);
            }
            return result;
        }

        public Vector<Nouryoku> GetEquipNouryokuListAll()
        {
            // Same filter as GetEquipNouryokuList, without the equip test.
            KoseiData kosei = GetKosei();
            Vector<Nouryoku> result = new Vector<Nouryoku>();
            for (int i = 0; i < nouryoku_.Size(); i++)
            {
                Nouryoku noryoku = (Nouryoku)nouryoku_.ElementAt(i);
                if (!noryoku.enable_ && GetLevelMax() < kosei.GetSyuutokuLevel(noryoku.GetData()))
                {
                    continue;
                }
                result.AddElement(noryoku);
            }
            return result;
        }

        public void InitializeKosei2Nouryoku()
        {
            // Rebuilds nouryoku_ from the KoseiData table as a new list. Each ability is enabled
            // when GetLevel() reaches its learn level. Such abilities are equipped in table order
            // while GetCost() plus the ability's cost stays within GetCostMax().
            KoseiData kosei = GetKosei();
            nouryoku_ = new Vector<Nouryoku>();

            for (int i = 0; i < kosei.nouryoku_.Length; i++)
            {
                Nouryoku noryoku = new Nouryoku(kosei.GetNouryokuData(i),
                        (GetLevel() >= kosei.GetSyuutokuLevel(i)));
                nouryoku_.AddElement(noryoku);
                if (GetLevel() >= kosei.GetSyuutokuLevel(i)
                        && GetCost() + noryoku.GetData().cost_ <= GetCostMax())
                {
                    // 低レベルの特殊能力を先に付加する（強制セット）
                    noryoku.Equip();
                }
            }
        }

        public KoseiData GetKosei()
        {
            // Both lookups index the apdat_ tables by values held in the Character record.
            return apdat_.koseiData_[GetCharacter().kosei_];
        }

        public MotionData GetMotion()
        {
            return apdat_.motionData_[GetCharacter().motion_];
        }

        public int GetParam(int p)
        {
            // Maps 0 to 6 to HP max, MP max, power, defence, GetChiryoku, speed and cost max; any
            // other p gives 0.
            if (p == 0)
            {
                return GetHpMax();
            }
            if (p == 1)
            {
                return GetMpMax();
            }
            if (p == 2)
            {
                return GetPower();
            }
            if (p == 3)
            {
                return GetDefence();
            }
            if (p == 4)
            {
                return GetChiryoku();
            }
            if (p == 5)
            {
                return GetSpeed();
            }
            if (p == 6)
            {
                return GetCostMax();
            }
            return 0;
        }

        /// <summary>
        /// 次の攻撃モーションを取得する (能力は変更しない)
        /// </summary>
        /// <param name="update_attack_wait">攻撃待ち時間を適切に設定する</param>
        /// <param name="update_attack_cnt">攻撃回数を設定する</param>
        public void UpdateAttackMotion(bool update_attack_wait, bool update_attack_cnt,
                bool far = false, int exclude = -1)
        {

            // スキル判定
            bool effect = false;
            // effect records whether, for type_ 0, the attack held before this call was a skill.
            if (type_ == 0 && IsSkill())
            {
                effect = true;
            }

            // An equipped ability of type 8 forces its attack motion unless far is set, and in
            // that case exclude has no effect. Otherwise GetNextAttackMotion chooses the motion
            // using far and exclude.
            if (!far && GetNouryokuByType(8) != null)
            {
                // 能力優先
                AttackMotionData data = GetNouryokuByType(8)
                        .GetData().GetAttackMotionData();
                attackId_ = data.id_;
            }
            else
            {
                attackId_ = GetNextAttackMotion(far, exclude);
            }

            // attackWait_ and attackCnt_ change only when their matching flag is set.
            if (update_attack_wait)
            {
                attackWait_ = GetAttackInterval();
            }
            if (update_attack_cnt)
            {
                attackCnt_++;
            }

            // スキルとし延期したので、使用していなかった時（お礼エフェクト）
            if (effect && !IsSkill() && apdat_.CheckAlreadyEvent(33) && !apdat_.CheckAlreadyEvent(34))
            {
                // Events 34 and 35 fire when a skill was held before and the newly chosen motion
                // is not a skill. They run only if event 33 has already run and 34 has not, so
                // they fire at most once.
                apdat_.ExecEvent(34, null, null);
                apdat_.ExecEvent(35, null, null);
            }
        }

        /// <summary>
        /// 分身しているかを調べる
        /// </summary>
        /// <returns>しているか</returns>
        public bool IsBunshin()
        {
            // Clone state is mask 2 of flag_; SetHp uses it to zero a clone's own HP.
            return BitUtil.Check(flag_, 2);
        }

        public bool IsMuteki()
        {
            return ExistStageItem(8);
        }

        public bool IsPiyoPiyo()
        {
            return ExistStageItem(20);
        }

        public bool IsDoku()
        {
            return ExistStageItem(23);
        }

        /// <summary>
        /// レベルを取得する
        /// </summary>
        /// <returns></returns>
        public int GetLevel()
        {
            // A friend's level is capped at the leader's level: level_ 25 with a level-20 leader
            // returns 20. Non-friends return level_ cast to int.
            if (friend_ != null)
            {
                // Ｆはユーザーのレベルを超えない
                if ((int)level_ > apdat_.GetLeader().GetLevel())
                {
                    return apdat_.GetLeader().GetLevel();
                }
                return (int)level_;
            }
            return (int)level_;
        }

        /// <summary>
        /// 対象の能力の値を取得する
        /// </summary>
        public int GetNouryokuValue(int type)
        {
            // Sums value_ over equipped abilities of the given type: two such entries with values
            // 5 and 10 give 15, and none gives 0.
            int result = 0;
            for (int i = 0; i < nouryoku_.Size(); i++)
            {
                Nouryoku noryoku = (Nouryoku)nouryoku_.ElementAt(i);
                if (!noryoku.IsEquip())
                {
                    continue;
                }
                if (noryoku.GetData().type_ != type)
                {
                    continue;
                }
                result += noryoku.GetData().value_;
            }
            return result;
        }

        /// <summary>
        /// 対象の能力が存在するか調べる
        /// </summary>
        public bool ExistNouryoku(int type)
        {
            // True as soon as one equipped ability of the type is found.
            for (int i = 0; i < nouryoku_.Size(); i++)
            {
                Nouryoku noryoku = (Nouryoku)nouryoku_.ElementAt(i);
                if (!noryoku.IsEquip())
                {
                    continue;
                }
                if (noryoku.GetData().type_ != type)
                {
                    continue;
                }
                return true;
            }
            return false;
        }

        /// <summary>
        /// 対象の能力が存在するか調べる
        /// </summary>
        public Nouryoku GetNouryokuByType(int type)
        {
            // Returns the first equipped ability of the type in list order; UpdateAttackMotion
            // uses it with type 8.
            for (int i = 0; i < nouryoku_.Size(); i++)
            {
                Nouryoku noryoku = (Nouryoku)nouryoku_.ElementAt(i);
                if (!noryoku.IsEquip())
                {
                    continue;
                }
                if (noryoku.GetData().type_ != type)
                {
                    continue;
                }
                return noryoku;
            }
            return null;
        }

        public int GetSakusenNeraikata()
        {
            // Returns -1 when there are no battle humans. For type_ 0, save slot 27 equal to 3
            // reads a per-resident value from slot 29 plus the resident's battle index (index 2
            // reads slot 31), and a human missing from the resident list gets -1. Any other value
            // uses GetSakusen(). For other types, the map's sakusen_ indexes sakusenData_ unless
            // it is 3 or -1, which give -1.
            if (apdat_.battleHumans_ == null || apdat_.battleHumans_.Size() == 0)
            {
                return -1;
            }
            if (type_ == 0)
            {
                if ((int)apdat_.save_.ints[27] == 3)
                {
                    int i = apdat_.GetBattleResidentIndex(this);
                    if (i != -1)
                    {
                        return (int)apdat_.save_.ints[29 + i];
                    }
                }
                else
                {
                    return apdat_.GetSakusen().neraikata_;
                }
            }
            else if (apdat_.stageMap_.mapData_.sakusen_ != 3
                 && apdat_.stageMap_.mapData_.sakusen_ != -1)
            {
                return apdat_.sakusenData_[apdat_.stageMap_.mapData_.sakusen_].neraikata_;
            }
            return -1;

        }
    }
}
