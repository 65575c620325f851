/*
 * Works out which stage-map cells an attack reaches and tests them against a target's body cells.
 * It also fills the per-frame paint record that picks the sprite set and frame for the current
 * state, draws the character with its status overlays, switches states with their side effects,
 * and queues script commands as int arrays. CheckHitAttackCells picks one of six cell builders by
 * attack kind, then compares offsets taken from each party's map cell. ChangeState calls
 * CheckHitAttackCells and can call itself, and GetBoundingRect reads the screen position that
 * UpdatePaintInfo writes. Commands are appended to script_, or inserted at insertScriptIndex_,
 * which advances after each insert so a batch keeps its order.
 */
using System;
using graph=kairo.unity.graph;
using ui=kairo.unity.ui;
using sound=kairo.unity.sound;
using util=kairo.unity.util;
using main;
using data;

namespace game {
public partial class Human {

	/// <summary>
	/// Returns true at once when attacker and target share a map cell, even for a thrown attack.
	/// Otherwise it builds attack offsets and tests each one against each target body offset.
	/// Example: attacker in cell (3,2) with offset (1,0) gives attack cell (4,2); a target in cell
	/// (4,2) with body offset (0,0) matches, so the result is true.
	/// </summary>
	public bool CheckHitAttackCells( Human target, int attackId, bool thrown, int dir ,bool attack) {
		if (target == null) {
			return false;
		}

		int[] cellAttack	= apdat_.stageMap_.GetCellLocation(x_,y_);
		int[] cellTarget	= apdat_.stageMap_.GetCellLocation(target.x_,target.y_);
		if (cellAttack[0]==cellTarget[0] && cellAttack[1]==cellTarget[1]) {
			return true;
		}
		// The thrown test comes after the same-cell test, so a thrown attack still hits a target
		// in the same cell.
		if (thrown) {
			return false;
		}

 		Character	player = GetCharacter();
		int[][]	atkLocations = null;
		// 弾打突か
		if (IsAttackBallet(attackId) && IsAttackBalletStraight(attackId)) {
			atkLocations = GetHitBalletAttackCells(dir ,attackId ,target);
		} else if (IsAttackBallet(attackId) && IsAttackBalletYamanari(attackId)) {
			atkLocations = GetHitBalletYamanariAttackCells(dir ,attackId ,target);
		} else if (IsAttackBallet(attackId) && IsAttackBalletNone(attackId)) {
			atkLocations = GetHitBalletNoneAttackCells(dir ,attackId ,target);
		} else if ( !attack && IsAttackJump(attackId)) {
			atkLocations = GetHitJumpAttackCells(dir ,attackId);

		} else if ( !attack && IsAttackMoving(attackId)) {
			atkLocations = GetHitMovingAttackCells(dir ,attackId);

		} else if (attack && IsAttackJump(attackId)) {
			// With attack set, a jump attack reaches only the attacker's own body-size cells, not
			// the swept jump area.
			atkLocations = AppData.BODY_CELL_LOCATION[player.bodySize_];
		} else if (attack && IsAttackMoving(attackId)) {
			atkLocations = GetHitAttackCells(dir ,attackId);

		} else {
			atkLocations = GetHitAttackCells(dir ,attackId);
		}

		// 攻撃可能マスに相手がいるかどうか
		Character	enemy	= target.GetCharacter();
		// The target's body offsets depend on its body size, so a larger target covers more cells
		// and is easier to reach.
		int[][]	enemyLocation	= AppData.BODY_CELL_LOCATION[enemy.bodySize_];
		for (int i=0;i<atkLocations.Length;i++) {
		    int attackCellX = cellAttack[0] + atkLocations[i][0];
		    int attackCellY = cellAttack[1] + atkLocations[i][1];
		    // Attack cells that CheckLot rejects are skipped before any comparison.
		    if ( !apdat_.stageMap_.CheckLot(attackCellX ,attackCellY)) continue;

			for (int j=0;j<enemyLocation.Length;j++) {
				int playerCellX = cellTarget[0] + enemyLocation[j][0];
				int playerCellY = cellTarget[1] + enemyLocation[j][1];

				if (attackCellX == playerCellX && attackCellY == playerCellY) {
					return true;
				}
			}
		}

		return false;

	}

	/// <summary>
	/// Picks the base offset table by body size: ATK_LOCATION_R by default, ATK_LOCATION_D for dir
	/// 2, and ATK_LOCATION whenever hitDirType_ is 1, which overrides both. It then widens the area
	/// by the attack's positive hitAddCellNum_ plus stage item value 22. Example: addCellNum 2, dir
	/// 1 and a base cell (1,0) add (2,0) and (3,0).
	/// </summary>
	public int[][] GetHitAttackCells(int dir, int attackId) {
		Character	player = GetCharacter();
		AttackMotionData	atkData = apdat_.attackMotionData_[attackId];
		int[][]	atkLocation;
		atkLocation = AppData.ATK_LOCATION_R[player.bodySize_];
		if (dir == 2/*left*/) {
			atkLocation = AppData.ATK_LOCATION_D[player.bodySize_];
		}
		if (atkData.hitDirType_ == 1 /*AttackMotionData.DIRTYPE_ALL*/) {
			atkLocation = AppData.ATK_LOCATION[player.bodySize_];
		}
		int addCellNum = 0;
		if (atkData.hitAddCellNum_ > 0) {
			addCellNum = atkData.hitAddCellNum_;
		}
		addCellNum += GetStageItemValue(22);
		// With nothing to add, the AppData table itself is returned, so callers must not write
		// into the result.
		if (addCellNum > 0) {
			// The table's inner arrays go into the vector as they are and are never written. Added
			// cells are new arrays.
			java.util.Vector<int[]> vLocations = new java.util.Vector<int[]>();
			for(int i=0; i<atkLocation.Length; i++) {
				vLocations.AddElement(atkLocation[i]);
			}
			// n is read before the loop, so only the base cells are extended, never cells added
			// during this loop.
			for(int i=0,n=vLocations.Size(); i<n; i++) {
				int[]	loc		= vLocations.ElementAt(i);
				for(int j=0; j<addCellNum; j++) {
					// A dir other than 1 or 2 with a hitDirType_ other than 1 adds no cells.
					if (dir == 2/*left*/ || atkData.hitDirType_ == 1 /*AttackMotionData.DIRTYPE_ALL*/) {
						int locX	= loc[0]-(j+1);
						int locY	= loc[1];
						bool	enable		= true;
						// This linear scan keeps each coordinate only once. Its cost grows with
						// the square of the cell count.
						for (int k=0; k<vLocations.Size(); ++k) {
							int[]	check	= vLocations.ElementAt(k);
							if (locX == check[0] && locY == check[1]) {
								enable		= false;
								break;
							}
						}
						if (enable) {
							vLocations.AddElement(new int[]{locX,locY});
						}
					}
					if (dir == 1/*right*/ || atkData.hitDirType_ == 1 /*AttackMotionData.DIRTYPE_ALL*/) {
						int locX	= loc[0]+(j+1);
						int locY	= loc[1];
						bool	enable		= true;
						for (int k=0; k<vLocations.Size(); ++k) {
							int[]	check	= vLocations.ElementAt(k);
							if (locX == check[0] && locY == check[1]) {
								enable		= false;
								break;
							}
						}
						if (enable) {
							vLocations.AddElement(new int[]{locX,locY});
						}
					}
				}
			}
			
			atkLocation = new int[vLocations.Size()][];
			for(int i=0,n=vLocations.Size(); i<n; i++) {
				atkLocation[i]	= vLocations.ElementAt(i);
			}
		}

		return atkLocation;
	}
	
	/// <summary>
	/// loopNum is jumpDistance/30, raised to at least 2. Each ATK_LOCATION offset is kept, and
	/// loopNum-1 more cells are added, pushed outward by the sign of its x and y. Example: a
	/// distance of 90 gives loopNum 3, so base (1,-1) adds (2,-2) and (3,-3), and base (0,1) adds
	/// (0,2) and (0,3).
	/// </summary>
	public int[][] GetHitJumpAttackCells(int dir ,int attackId) {
		int	jumpDistance	= GetJumpDistance();
		int		loopNum	= AppData.ClampMin((int)(jumpDistance/30) ,2);
		
		java.util.Vector<int[]>	vLocations	= new java.util.Vector<int[]>();
		
 		Character	player = GetCharacter();
		int[][]	atkLocation = AppData.ATK_LOCATION[player.bodySize_];
		for (int i=0; i<atkLocation.Length; i++) {
			vLocations.AddElement(new int[]{atkLocation[i][0], atkLocation[i][1]});
			if (loopNum == 1) continue;

			for (int j=0; j<loopNum-1; j++) {
				int	xFlg	= 0;
				int	yFlg	= 0;
				if (atkLocation[i][0] > 0) {
					xFlg	= 1;
				}
				if (atkLocation[i][0] < 0) {
					xFlg	= -1;
				}
				if (atkLocation[i][1] > 0) {
					yFlg	= 1;
				}
				if (atkLocation[i][1] < 0) {
					yFlg	= -1;
				}
				vLocations.AddElement(new int[]{atkLocation[i][0]+xFlg*(j+1), atkLocation[i][1]+yFlg*(j+1)});
			}
		}
		int[][]	hitLocaiton	= new int[vLocations.Size()][];
		for (int i=0; i<vLocations.Size(); i++) {
			hitLocaiton[i]	= vLocations.ElementAt(i);
		}
		
		return hitLocaiton;
	}
	
	/// <summary>
	/// loopNum is the moving distance divided by 30, at least 1. The base table is chosen as in
	/// GetHitAttackCells. When loopNum is above 1, each base cell gains only its x-1 and x+1
	/// neighbours, whatever loopNum is, and a neighbour is added only if it is not already present.
	/// </summary>
	public int[][] GetHitMovingAttackCells(int dir, int attackId) {
		int	movingDistance	= (int)GetMovingDistance(attackId);
		
		int		loopNum	= AppData.ClampMin((int)(movingDistance/30) ,1);
		
		java.util.Vector<int[]>	vLocations	= new java.util.Vector<int[]>();
		
 		Character	player = GetCharacter();
		AttackMotionData	atkData = apdat_.attackMotionData_[attackId];
		int[][]	atkLocation;
		atkLocation = AppData.ATK_LOCATION_R[player.bodySize_];
		if (dir == 2/*left*/) {
			atkLocation = AppData.ATK_LOCATION_D[player.bodySize_];
		}
		if (atkData.hitDirType_ == 1 /*AttackMotionData.DIRTYPE_ALL*/) {
			atkLocation = AppData.ATK_LOCATION[player.bodySize_];
		}
		for (int i=0; i<atkLocation.Length; i++) {
			vLocations.AddElement(new int[]{atkLocation[i][0], atkLocation[i][1]});
			if (loopNum == 1) continue;

			for (int j=0; j<loopNum-1; j++) {
				int	xFlg	= 0;
				int	yFlg	= 0;
				
				{
					xFlg	= 1;
					bool	chk	= false;
					for (int k=0; k<vLocations.Size(); ++k) {
						int[]	check	= vLocations.ElementAt(k);
						if (check[0] == atkLocation[i][0]+xFlg && check[1] == atkLocation[i][1]+yFlg) { chk = true; break; }
					}
					if ( !chk ) { vLocations.AddElement(new int[]{atkLocation[i][0]+xFlg, atkLocation[i][1]+yFlg}); }
					xFlg	= -1;
					chk	= false;
					for (int k=0; k<vLocations.Size(); ++k) {
						int[]	check	= vLocations.ElementAt(k);
						if (check[0] == atkLocation[i][0]+xFlg && check[1] == atkLocation[i][1]+yFlg) { chk = true; break; }
					}
					if ( !chk ) { vLocations.AddElement(new int[]{atkLocation[i][0]+xFlg, atkLocation[i][1]+yFlg}); }
				}
			}
		}

		// The same widening as in GetHitAttackCells, applied after the neighbour step, so the
		// neighbours are widened too.
		int addCellNum = 0;
		if (atkData.hitAddCellNum_ > 0) {
			addCellNum = atkData.hitAddCellNum_;
		}
		addCellNum += GetStageItemValue(22);
		if (addCellNum > 0) {
			for(int i=0,n=vLocations.Size(); i<n; i++) {
				int[]	loc		= vLocations.ElementAt(i);
				for(int j=0; j<addCellNum; j++) {
					if (dir == 2/*left*/ || atkData.hitDirType_ == 1 /*AttackMotionData.DIRTYPE_ALL*/) {
						int locX	= loc[0]-(j+1);
						int locY	= loc[1];
						bool	enable		= true;
						for (int k=0; k<vLocations.Size(); ++k) {
							int[]	check	= vLocations.ElementAt(k);
							if (locX == check[0] && locY == check[1]) {
								enable		= false;
								break;
							}
						}
						if (enable) {
							vLocations.AddElement(new int[]{locX,locY});
						}
					}
					if (dir == 1/*right*/ || atkData.hitDirType_ == 1 /*AttackMotionData.DIRTYPE_ALL*/) {
						int locX	= loc[0]+(j+1);
						int locY	= loc[1];
						bool	enable		= true;
						for (int k=0; k<vLocations.Size(); ++k) {
							int[]	check	= vLocations.ElementAt(k);
							if (locX == check[0] && locY == check[1]) {
								enable		= false;
								break;
							}
						}
						if (enable) {
							vLocations.AddElement(new int[]{locX,locY});
						}
					}
				}
			}
		}
		
		int[][]	hitLocaiton	= new int[vLocations.Size()][];
		for (int i=0; i<vLocations.Size(); i++) {
			hitLocaiton[i]	= vLocations.ElementAt(i);
		}
		
		return hitLocaiton;
	}
	
	/// <summary>
	/// 30*balletCellNum_/30 is just balletCellNum_, at least 1. The result is a straight row of
	/// that many cells at y 0. Example: balletCellNum_ 3 with a target to the left gives (-1,0),
	/// (-2,0), (-3,0).
	/// </summary>
	public int[][] GetHitBalletAttackCells(int dir ,int attackId ,Human target) {
		AttackMotionData	atkData = apdat_.attackMotionData_[attackId];
		int						distance	= 30 * atkData.balletCellNum_;
		int						loopNum		= AppData.ClampMin((int)distance / 30 ,1);
		// The array made here is overwritten row by row below. Only its length, loopNum, matters.
		int[][]					hitLocation	= java.util.JTool.MakeArray<int[][]>(new int[]{loopNum ,2});

		if (target == null) {
			int	xFlg	= 1;
			if (dir == 2/*left*/) {
				xFlg	= -1;
			}
			for(int i=0; i<hitLocation.Length;i++) {
				hitLocation[i]	= new int[]{xFlg*(i+1),0};
			}
		} else {
			// With a target, the side comes from the x positions and dir is ignored. Equal x
			// counts as right.
			int	xFlg	= 1;
			if (x_ > target.x_) {
				xFlg	= -1;
			}
			for(int i=0; i<hitLocation.Length;i++) {
				hitLocation[i]	= new int[]{xFlg*(i+1),0};
			}
		}
		return hitLocation;
	}
	
	/// <summary>
	/// Builds an area that ignores dir and target. Row i (0 to map height-1) takes 2*loopNum+1-i
	/// cells starting at x -loopNum. Row -i (i from 1) takes the same count shifted right by i.
	/// Example: loopNum 1 and height 3 give row 0: -1,0,1; row 1: -1,0; row 2: -1; row -1: 0,1; row
	/// -2: 1. Rows whose count is zero or less add nothing.
	/// </summary>
	public int[][] GetHitBalletYamanariAttackCells(int dir ,int attackId ,Human target) {
		AttackMotionData	atkData = apdat_.attackMotionData_[attackId];
		int						distance	= 30 * atkData.balletCellNum_;
		int						loopNum		= AppData.ClampMin((int)distance / 30 ,1);

		java.util.Vector<int[]>		_vLocations = new java.util.Vector<int[]>();
		int	startPosX	= 0-loopNum;
		for (int i=0; i<apdat_.stageMap_.GetHeightNum(); ++i) {
			for (int j=0; j<(loopNum*2+1)-i; ++j) {
				_vLocations.AddElement(new int[]{startPosX+j,i});
			}
		}
		for (int i=1; i<apdat_.stageMap_.GetHeightNum(); ++i) {
			for (int j=0; j<(loopNum*2+1)-i; ++j) {
				_vLocations.AddElement(new int[]{startPosX+j+i,-i});
			}
		}

		int[][]					hitLocation	= new int[_vLocations.Size()][];
		for(int i=0,n=_vLocations.Size(); i<n; i++) {
			hitLocation[i]	= _vLocations.ElementAt(i);
		}
		return hitLocation;
	}
	
	/// <summary>
	/// carryNum is the vertical span of the body's ATK_LOCATION rows plus one. The result covers
	/// columns 0..loopNum, each from row 0 up to row -(carryNum-1). The side comes from the field
	/// dir_: 1 takes the right, 2 the left, -1 both, and any other value adds nothing.
	/// </summary>
	public int[][] GetHitBalletNoneAttackCells(int dir ,int attackId ,Human target) {
		AttackMotionData	atkData = apdat_.attackMotionData_[attackId];
		int						distance	= 30 * atkData.balletCellNum_;
		int						loopNum		= AppData.ClampMin((int)distance / 30 ,1);

		int[][]	atkLocation = AppData.ATK_LOCATION[GetCharacter().bodySize_];
		int	min	= Int32.MaxValue;
		int	max	= Int32.MinValue;
		for (int i=0; i<atkLocation.Length; ++i) {
			if (atkLocation[i][1] < min) min = atkLocation[i][1];
			if (atkLocation[i][1] > max) max = atkLocation[i][1];
		}
		int	carryNum	= java.lang.JMath.Abs(max-min);
		
		java.util.Vector<int[]>		vLocation = new java.util.Vector<int[]>();
		
		carryNum += 1;
		for (int j=0;j<loopNum+1;j++) {
			if (dir_ == 1/*right*/ || dir_ == -1) {
				for (int i=0; i<carryNum; i++) {
					vLocation.AddElement(new int[]{j, -i});
				}
			}
			// Column 0 is added by the right pass and skipped by the left one. Example: loopNum 1,
			// carryNum 2, dir_ -1 gives (0,0), (0,-1), (1,0), (1,-1), (-1,0), (-1,-1).
			if (dir_ == 1/*right*/ || dir_ == -1) {
				// 重複を避ける
				if (j == 0) continue;
			}
			if (dir_ == 2/*left*/ || dir_ == -1) {
				for (int i=0; i<carryNum; i++) {
					vLocation.AddElement(new int[]{-j, -i});
				}
			}
		}
		
		int[][]						hitLocation	= new int[vLocation.Size()][];
		for(int i=0,n=vLocation.Size(); i<n; i++) {
			hitLocation[i]	= vLocation.ElementAt(i);
		}
		return hitLocation;
	}

	public float[] GetHitBodyRectXY() {
		return GetHitBodyRectXY(x_, y_, z_);
	}

	/// <summary>
	/// Returns x, y, width and height of the body box. x is its horizontal centre and y its bottom
	/// edge, so the box spans from x-width/2 and y-height down to y.
	/// </summary>
	public float[] GetHitBodyRectXY(float x ,float y,float z) {
		Character	player	= GetCharacter();
		float	rectX	= x - (player.GetBodyWidth()/2);
		float	rectY	= y - (player.GetBodyHeight());
		float[]	rect	= new float[4];
		rect[0]	= rectX;
		rect[1]	= rectY;
		rect[2]	= player.GetBodyWidth();
		rect[3]	= player.GetBodyHeight();
		return rect;
	}
	
	/// 矩形の取得
	public int[] GetBoundingRect()
	{
		// Makes a 60 by 60 box scaled by the character's percentage scale, placed left of and
		// above the position that UpdatePaintInfo stored. Example: scale 150 gives x-45, y-90, 90
		// by 90. The same _boundingrect array is returned on every call, so a held reference
		// changes with later calls.
		int	scale	= GetCharacter().GetScale();
		_boundingrect[0]	= paintInfo_[0][5] + -30*scale/100;			// x
		_boundingrect[1]	= paintInfo_[0][6] + -60*scale/100;			// y
		_boundingrect[2]	= 60*scale/100;		// w
		_boundingrect[3]	= 60*scale/100;		// h
		return _boundingrect;
	}
	
	/// <summary>
	/// Fills paintInfo_[0]. Slot 3 gets the seb index: each sprite set comes as a pair, with +0
	/// when dir_ is 1 and +1 otherwise. Slot 4 gets the frame, and slots 5 and 6 the screen
	/// position. overwriteSeb_ wins over everything. Without it, the state picks the seb and a set
	/// FLAG_JUMP overrides that choice. Last, the frame is wrapped into range and the head point is
	/// taken from the sprite data.
	/// </summary>
	public void UpdatePaintInfo( int offsetX ,int offsetY ) {
		Character	player	= GetCharacter();
		
		int	num	= 1;
		
		int	x	= GetDrawX();
		int	y	= GetDrawY();
		
		int[]	pi;
		pi	= paintInfo_[0];
		pi[0]	= 1;
		pi[1]	= -1;
		pi[2]	= y+offsetY+3;	// タイマー位置調整用
		// This walk pair is the default. States that match no branch below, including 0, keep it.
		pi[3]	= player.GetSebWalk() + (dir_==1?0:1);
		pi[4]	= GetFrame();

		pi[5]	= x + offsetX;
		pi[6]	= y + offsetY;

		if (overwriteSeb_ != -1/*USE_ORIGINAL_DATA*/) {
			pi[3]	= overwriteSeb_;
		} else {
			int	dir	= dir_;
			if (state_ == 0/*ANIM_WALK*/) {
			} else if (state_ == 3/*ANIM_ATTACK_SIGN*/ || state_ == 4/*ANIM_ATTACK*/ || state_ == 5/*ANIM_DAMAGE*/ || state_ == 17/*STATE_TO_SLEEP*/) {
				// While attackWait_ is positive, the attack states show the wait pose instead of
				// the attack motion.
				if (attackWait_ > 0) {
					int	seb	= player.GetSebWait();
					pi[3]	= seb + (dir==1?0:1);
				} else {
					int	seb		= GetAttackSeb(attackId_);
					pi[3]	= seb + (dir==1?0:1);
				}
			} else if (state_ == 9/*ANIM_THROWN*/) {
				int	seb	= player.GetSebDamage();
				pi[3]	= seb + (dir==1?0:1);
			} else if (state_ == 8/*STATE_KNOCK_BACK*/) {
				// Knock back shows the damage pose on its first frame only.
				if (frame_ == 0) {
					pi[3]	= player.GetSebDamage() + (dir==1?0:1);
				} else {
					pi[3]	= player.GetSebKnockBack() + (dir==1?0:1);
				}
			} else if (state_ == 10/*STATE_SHOOT_FLAPPING*/) {
				int	seb	= player.GetSebThrown();
				pi[3]	= seb + (dir==1?0:1);
			} else if (state_ == 11/*STATE_DOWN*/) {
				int	seb	= player.GetSebPiyoPiyo();
				pi[3]	= seb + (dir==1?0:1);
			} else if (state_ == 2/*APPEAR_FIGHTER*/ || state_ == 16/*SLEEP*/ || state_ == STATE_WAIT_ATTACK || state_ == STATE_WAIT_SEARCH) {
				int	seb	= player.GetSebWait();
				pi[3]	= seb + (dir==1?0:1);
			} else if (state_ == 20/*STATE_DARUMA_START*/) {
				// 特殊ダルマ用
				AttackMotionData	amd	= apdat_.attackMotionData_[attackId_];
				int	seb	= amd.seb_;
				// When item_ is not -1, the seb is offset by type_*2, giving each character type
				// its own pair.
				if (amd.item_ != -1/*USE_ORIGINAL_DATA*/) {
					seb	+= player.type_*2;
				}
				pi[3]	= seb + (dir==1?0:1);
			} else if (state_ == 19/*STATE_DARUMA*/) {
				// 特殊ダルマ用
				AttackMotionData	amd	= apdat_.attackMotionData_[attackId_];
				int	seb	= amd.seb_;
				if (amd.type_ == 8/*AttackMotionData.TYPE_NVRY*/) {
					seb	+= player.type_*2;
				}
				pi[3]	= seb + (dir==1?0:1);
				// The frame is held on the last frame instead of wrapping, so the pose stays once
				// the motion ends.
				if (pi[4] >= apdat_.resBody_.seb[seb].GetMaxFrame()) {
					pi[4]	= apdat_.resBody_.seb[seb].GetMaxFrame()-1;
				}
			} else if (state_ == 13/*STATE_STAND_UP*/) {
				int	seb	= player.GetSebStandUp();
				pi[3]	= seb + (dir==1?0:1);
				pi[4]	%= apdat_.resBody_.seb[seb].GetMaxFrame();
			} else if (state_ == 14/*STATE_STAND_READY*/) {
				pi[3]	= player.GetSebKnockBack() + (dir==1?0:1);
				pi[4]	= 0;
			} else if (state_ == 7/*STATE_MOVING_ATTACK*/) {
				int	seb	= player.GetSebWait();
				pi[3]	= seb + (dir==1?0:1);
				pi[4]	= 0;
			}
			
			// Tested after the state branches so that jumping overrides them. From jumpFrame_ 5 an
			// attack shows its attack seb. Before that, and in any other jump, types 0 and 1 use
			// the fixed pair at 54 and other types show the walk pair frozen at frame 0.
			if (kairo.unity.util.BitUtil.Check(flag_ ,FLAG_JUMP)) { 
				if (state_ == 4/*ANIM_ATTACK*/ && attackWait_ <= 0) {
					if (jumpFrame_ >= 5) {
						int	seb	= GetAttackSeb(attackId_);
						pi[3]	= seb + (dir==1?0:1);
						pi[4]	%= apdat_.resBody_.seb[seb].GetMaxFrame();
					} else {
						if (player.type_ == 0 /*ResourceEnemies.TYPE_PC_0*/ || player.type_ == 1/*ResourceEnemies.TYPE_PC_1*/) {
							int	seb	= 54/*R_S.S_9*/ + (dir==1?0:1);
							pi[3]	= seb;
							pi[4]	%= apdat_.resBody_.seb[seb].GetMaxFrame();
						} else {
							int	seb	= player.GetSebWalk() + (dir==1?0:1);
							pi[3]	= seb;
							pi[4]	= 0;
						}
					}
				} else if (player.type_ == 0 /*ResourceEnemies.TYPE_PC_0*/ || player.type_ == 1/*ResourceEnemies.TYPE_PC_1*/) {
					int	seb	= 54/*R_S.S_9*/ + (dir==1?0:1);
					pi[3]	= seb;
					pi[4]	%= apdat_.resBody_.seb[seb].GetMaxFrame();
				} else {
					int	seb	= player.GetSebWalk() + (dir==1?0:1);
					pi[3]	= seb;
					pi[4]	= 0;
				}
			}
			
		}
		

		if (pi[3] != -1) {
			// A missing sprite set falls back to pair 0/1 by facing. The frame is then wrapped by
			// the set's frame count.
			if (apdat_.resBody_.seb[pi[3]] == null) {
				pi[3]	= dir_ == 1 ? 0 : 1;
			}
			pi[4]	= pi[4] % apdat_.resBody_.seb[pi[3]].GetMaxFrame();
			int[][]	sprites	= apdat_.resBody_.seb[pi[3]].GetSprites(pi[4]);
			// The last sprite's entries 6 and 7 give the head offsets. Subtracting offsetX and
			// offsetY turns the screen position back into an unshifted one, and GetSky is added to
			// the head y.
			int[]	sr	= sprites[sprites.Length-1];
			headCenterX_ = pi[5] - offsetX + sr[6];
			headTopY_ = pi[6] - offsetY + sr[7] + GetSky();
		} else {
			int	_dir	= dir_ == 1 ? 0 : 1;
			int[][]	sprites	= apdat_.resBody_.seb[_dir].GetSprites(0);
			int[]	sr	= sprites[sprites.Length-1];
			headCenterX_ = pi[5] - offsetX + sr[6];
			headTopY_ = pi[6] - offsetY + sr[7] + GetSky();
		}
		
		// num is always 1 here, so paintNum_ reports a single paint record.
		paintNum_	= num;
	}
	
	/// <summary>
	/// Sharpness is turned on only at scale 100 and turned off again right after, so later draws
	/// keep the default.
	/// </summary>
	public void DrawHuman(ui.Graphics g, int x, int y, int seb, int frame) {
		Character	player	= GetCharacter();
		if (player.GetScale() == 100) g.SetSharpnessEnable(true);
		player.Draw(g, x, y, (int)z_, seb, frame, this.type_ == 1);
		if (player.GetScale() == 100) g.SetSharpnessEnable(false);
	}
	public void DrawHuman(ui.Graphics g, int x, int y, int seb, int frame, bool shadow) {
		Character	player	= GetCharacter();
		if (player.GetScale() == 100) g.SetSharpnessEnable(true);
		player.Draw(g, x, y, (int)z_, seb, frame, this.type_ == 1, shadow);
		if (player.GetScale() == 100) g.SetSharpnessEnable(false);
	}
	public void DrawHuman(ui.Graphics g, int x, int y, int seb, int frame, int scale, bool shadow) {
		Character	player	= GetCharacter();
		if (player.GetScale() == 100) g.SetSharpnessEnable(true);
		player.Draw(g, x, y, (int)z_, seb, frame, 100, this.type_ == 1, shadow);
		if (player.GetScale() == 100) g.SetSharpnessEnable(false);
	}
	
	/// <summary>
	/// Draws in layers: first an aura under the body for high tension or for type 0 during
	/// comboFever_, then the body, which fades out in STATE_ESCAPE, then the skill, Muteki,
	/// PiyoPiyo and Doku overlays, and last the effects. scy is entry 7 of sprite 2 of this frame
	/// plus 62. It anchors the overlays vertically.
	/// </summary>
	public void Draw(ui.Graphics g, int x , int y , int seb ,int frame)
	{
		Character	player = GetCharacter();

		int[]	spr	= apdat_.resBody_.seb[seb].GetSprite(frame ,2);
		int		scy	= spr[7] + 62;

		// ハイテンションか腕試し中
		if (IsHighTension()
		|| (type_ == 0/*ResourceEnemies.TYPE_PC_0*/ && apdat_.stageMap_ != null && apdat_.stageMap_.comboFever_)
		) {
			int	scale	= player.GetScale();
			if (player.bodySize_ == 2) {
				// A bodySize_ of 2 doubles the aura scale.
				scale *= 2;
			}
			// The frame cycles through three frames, one step every 10 draw counts, in a block of
			// three per element. Example: drawCounter_ 47 and element 2 give 4%3+6 = 7.
			apdat_.DrawSebScale2(g ,x ,(y - (int)z_)+scy ,apdat_.resCom_.seb[12] ,(apdat_.drawCounter_/10)%3+3*GetElement() ,scale ,null ,null);
		}

		bool	silhouette	= false;
		// 逃げ可能
		if (state_ == STATE_ESCAPE) {
			// alpha eases from 255 toward 0 over 12 frames of frame_, and the second weight is its
			// complement.
			int	alpha	= graph.Graph.Easing(255, 0, 12,frame_, 0);
			g.SetRenderMode(1, alpha, 255-alpha);
			silhouette	= true;
		}
		player.Draw(g, x, y, (int)z_, seb, frame, this.type_ == 1, false);
		if (silhouette) {
			// The render mode is reset so later draws are not faded.
			g.SetRenderMode(0, 255, 0);
		}
		
		//  奥義の表示
		if (type_ == 0/*ResourceEnemies.TYPE_PC_0*/ && IsSkill() && !IsAttackState()) {
			g.SetRenderMode(1, 32, 255);
			int	px = x;
			int	py = (y - (int)z_)+scy;
			// The skill overlay loops through 8 frames. Its scale is 200 for body size 2 and 400
			// for body size 3.
			int	spo = ((frame % 8));
			int	sca	= 100;
			if (player.bodySize_ == 2) {
				sca	= 200;
			}
			if (player.bodySize_ == 3) {
				sca	= 400;
			}
			apdat_.DrawSebScale2(g ,px ,py ,apdat_.resGame_.seb[63] ,(spo)%8 ,sca ,null ,null);
			g.SetRenderMode(0, 255, 0);
		}
		// 無敵表示
		if (IsMuteki()) {
			int	px = x;
			int	py = (y - (int)z_)+scy;
			int	spo = (apdat_.drawCounter_)%apdat_.resGame_.seb[111].GetMaxFrame();
			int	sca	= 100;
			if (player.bodySize_ == 3) {
				sca	= 200;
			}
			apdat_.DrawSebScale2(g ,px ,py ,apdat_.resGame_.seb[111] ,spo ,sca ,null ,null);
		}
		// ぴよぴよ中
		if (state_ == 11/*STATE_DOWN*/ || IsPiyoPiyo()) {
			int	max	= apdat_.resBody_.seb[60].GetMaxFrame();
			// Drawn above the head, at the top position minus z_ and height_.
			apdat_.resBody_.seb[60].DrawFrame(g, x, y - (int)z_ - player.height_, apdat_.resBody_.img, frame % max , -1);
			int	max1	= GetStageItemFrame(20);
			int	max2	= GetStageItemCount(20);
		}
		// どく状態中
		if (IsDoku()) {
			int	max	= apdat_.resGame_.seb[77].GetMaxFrame();
			apdat_.resGame_.seb[77].DrawFrame(g, x, y - (int)z_ - player.height_, apdat_.resGame_.img, frame % max , -1);
			int	max1	= GetStageItemFrame(23);
			int	max2	= GetStageItemCount(23);
		}
		
		DrawEffect(g ,x ,(y - (int)z_)+scy);

		g.SetColor(main.AppData.COLOR_RED);
	}
	
	/// <summary>
	/// Uses the aura frames without scaling. Bunshin draws at half weight, and an escape fade set
	/// later replaces that mode. The body is drawn only in states 0, STATE_DANTAISEN_ATTACK, 9 and
	/// 8, with the two middle ones as bust-up. The effects are drawn in every state.
	/// </summary>
	public void DrawStateDantaisen(ui.Graphics g, int x , int y , int seb ,int frame)
	{
		Character	player = GetCharacter();

		int[]	spr	= apdat_.resBody_.seb[seb].GetSprite(frame ,2);
		int		scy	= spr[7] + 62;

		// ハイテンションか腕試し中
		if (IsHighTension()
		|| (type_ == 0/*ResourceEnemies.TYPE_PC_0*/ && apdat_.stageMap_ != null && apdat_.stageMap_.comboFever_)
		) {
			apdat_.resCom_.seb[12].DrawFrame(g ,x ,(y - (int)z_)+scy ,apdat_.resCom_.img ,(apdat_.drawCounter_/10)%3+3*GetElement() ,-1);
		}

		bool	silhouette	= false;
		// 分身
		if (IsBunshin()) {
			g.SetRenderMode(1, 128, 127);
			silhouette	= true;
		}
		// 逃げ可能
		if (state_ == STATE_ESCAPE) {
			int	alpha	= graph.Graph.Easing(255, 0, 12,frame_, 0);
			g.SetRenderMode(1, alpha, 255-alpha);
			silhouette	= true;
		}
		
		if (state_ == 0/*ANIMW_WALK*/) {
			GetCharacter().Draw(g, x, y, (int)z_, seb, frame, this.type_ == 1, false);
		} else if (state_ == STATE_DANTAISEN_ATTACK) {
			GetCharacter().DrawBustupSeb(g ,x ,y ,seb ,frame ,false);
		} else if (state_ == 9/*ANIM_THROWN*/) {
			GetCharacter().DrawBustupSeb(g ,x ,y ,seb ,frame ,false);
		} else if (state_ == 8/*STATE_KNOCK_BACK*/) {
			GetCharacter().Draw(g, x, y, (int)z_, seb, frame, this.type_ == 1, false);
		}
		
		if (silhouette) {
			g.SetRenderMode(0, 255, 0);
		}
		
		DrawEffect(g ,x ,(y - (int)z_)+scy);
	}
	
	public bool Visible()
	{
		if (this.state_ == 1/*STATE_NONE*/ || this.state_ == STATE_DEATH || this.state_ == STATE_DANTAISEN_ATTACK) {
			return false;
		}
		return true;
	}
	
	public void ChangeState(int state)
	{
		this.ChangeState(state, 0, false);
	}

	public void ChangeState(int state, int	frame)
	{
		this.ChangeState(state, frame, false);
	}

	/// <summary>
	/// A repeat of the current state is ignored unless force is set. state_ and frame_ are set
	/// before the checks below, because IsAttackState and the later tests read them. An attack
	/// state whose target is out of reach makes the character turn toward that target.
	/// </summary>
	public void ChangeState(int state, int	frame, bool force)
	{
		if (this.state_ == state && !force)
		{
			return;
		}
		
		// Leaving state 9 clears FLAG_DAMAGE_BACK.
		if (this.state_ == 9/*ANIM_THROWN*/ && state != 9/*ANIM_THROWN*/) {
			flag_ = util.BitUtil.Off(flag_ ,FLAG_DAMAGE_BACK);
		}

		this.frame_ = frame;
		this.state_ = state;
		// attack false here, so jump and moving attacks are tested against their swept areas.
		if (IsAttackState() && target_ != null && !CheckHitAttackCells(target_ ,attackId_ ,false ,dir_ ,false)) {
			UpdateDirect(target_);
		}
		if (this.state_ == 4/*ANIM_ATTACK*/) {
			Character	player	= GetCharacter();
		
			// とび攻撃
			int	wait	= GetAttackInterval() * 10 / 100;
			// wait is 10% of the attack interval, 5 when that is 0 or less. Example: interval 40
			// gives 4, interval 9 gives 0 and therefore 5.
			if (wait <= 0) {
				wait = 5;
			}

			// とび攻撃
			if (IsAttackJump(attackId_) && !util.BitUtil.Check(flag_ , FLAG_JUMP) && !CheckAttackHumans() && this.attackWait_ < wait && CheckHitAttack(this.target_ ,attackId_)) {
			
				float	x = this.x_;
				float	y = this.y_;
					
				if (target_ != null) {
					int	distance	= GetJumpDistance();
					int	loopNum	= AppData.ClampMin((int)(distance/30) ,2);
					
					int	cellX	= 0;
					int	cellY	= 0;
					int[]	tarCell = apdat_.stageMap_.GetCellLocation(target_.x_ ,target_.y_);
					int[]	cell = apdat_.stageMap_.GetCellLocation(x_ ,y_);
					cellX	= tarCell[0];
					cellY	= tarCell[1];
					// The landing cell lies loopNum cells from the attacker toward the target on
					// each axis, or on the target's own row or column where they match. Example:
					// attacker (2,5), target (7,5) and distance 60 give loopNum 2 and cell (4,5).
					if (cell[0] < tarCell[0]) {
						cellX	= cell[0] + loopNum;
					} else if (cell[0] > tarCell[0]) {
						cellX	= cell[0] - loopNum;
					}
					if (cell[1] < tarCell[1]) {
						cellY	= cell[1] + loopNum;
					} else if (cell[1] > tarCell[1]) {
						cellY	= cell[1] - loopNum;
					}
					int[]	pos = apdat_.stageMap_.GetCellCenter(cellX ,cellY);
					x = pos[0];
					y = pos[1];
					// attackWait_ is reset only when jumping at a target.
					attackWait_	= 0;
				} else {
					if (dir_ == 1/*RIGHT*/) {
						x = (int)x_ + GetJumpDistance();
					} else {
						x = (int)x_ - GetJumpDistance();
					}
				}
				// The landing point is clamped to the walk limits in both branches.
				x = AppData.Clamp(x ,(float)GetWalkLimitLeft()		,(float)GetWalkLimitRight());
				y = AppData.Clamp(y ,(float)GetWalkLimitTop()		,(float)GetWalkLimitBottom());
				
				Jump(x ,y ,player.jumpHeight_);
				apdat_.stageMap_.UpdateHumanAttackInfo();
			
			// とび攻撃アタック終了
			} else if (IsAttackJump(attackId_)) {
				flag_ = util.BitUtil.Off(flag_ , FLAG_JUMP);
				UpdateAttackMotion(false ,false ,false ,attackId_);
				// After this nested call returns, this call goes on with state_ already
				// STATE_WAIT_ATTACK, so the later checks run again for that state.
				this.ChangeState(STATE_WAIT_ATTACK);
			}
		}
		

		// A non-skill attack sign falls back to walking when the target is out of reach and still
		// has HP.
		if (this.state_ == 3/*ANIM_ATTACK_SIGN*/ && this.target_ != null && !apdat_.attackMotionData_[attackId_].IsSkill() && !CheckHitAttack(this.target_ ,attackId_) && target_.GetHp() > 0) {
			this.ChangeState(0/*ANIM_WALK*/);
		}
		
		if (this.state_ == STATE_WAIT_ATTACK) {
			excludeAttack_.RemoveAllElements();
			
			// 新しい攻撃シーン
			if (attackUniqueIdOld_ == Int32.MaxValue) {
				UpdateAttackUniqueId();
			}
		}
		
		if (GetCharacter().Check(FLAG_TO_GATYA) && IsAttackState()) {
			UpdateAttackMotion(true ,true ,false ,-1);
			ChangeState(STATE_WAIT_ATTACK);
		}
	}
	
	private void UpdateAttackUniqueId() {
		// The modulo wraps the seed from int.MaxValue-1 to 0, so it never reaches int.MaxValue,
		// the value ChangeState checks for. Setting the old id equal to the new one stops any
		// further renewal until attackUniqueIdOld_ is set back to Int32.MaxValue.
		attackUniqueIdSeed_ = (attackUniqueIdSeed_+1) % int.MaxValue;
		attackUniqueId_	= attackUniqueIdSeed_;
		attackUniqueIdOld_	= attackUniqueId_;
	}



	public void ClearScript()
	{
		this.script_.RemoveAllElements();
		// In insert mode, later inserts start again at the front. Append mode, -1, stays as it is.
		if (insertScriptIndex_ != -1) {
			insertScriptIndex_	= 0;
		}
	}

	public void AddCommandMove2(float x ,float y , int rapid) {
		// Each command is an int array: element 0 is the opcode and the rest are its arguments.
		// Coordinates are truncated to int.
		AddCommand(new int[]{20 ,(int)x, (int)y ,rapid});
	}

	public void AddCommandMove(float x ,float y , int rapid) {
		AddCommand(new int[]{0, (int)x, (int)y ,rapid});
	}

	public void AddCommandMove(int x ,int y , int rapid) {
		AddCommand(new int[]{0, x, y ,rapid});
	}

	public void AddCommandMove(int[] pos , int rapid) {
		AddCommand(new int[]{0, pos[0], pos[1] ,rapid});
	}

	public void AddCommandMoveCorner(float x ,float y ,int rapid) {
		// Queues an L-shaped path in two legs. When the horizontal gap is smaller, the first leg
		// moves horizontally. Example: from (0,0) to (3,10) gives (3,0), then (3,10). Ties move
		// vertically first. The corner uses the position at queue time.
		if (Math.Abs(this.x_ - x) < Math.Abs(this.y_ - y)) {
			AddCommand(new int[]{0, (int)x, (int)this.y_ ,rapid});
			AddCommand(new int[]{0, (int)x, (int)y ,rapid});
		} else {
			AddCommand(new int[]{0, (int)this.x_, (int)y ,rapid});
			AddCommand(new int[]{0, (int)x, (int)y ,rapid});
		}
	}

	public void AddCommandMoveCorner(int x ,int y ,int rapid) {
		if (Math.Abs(this.x_ - x) < Math.Abs(this.y_ - y)) {
			AddCommand(new int[]{0, x, (int)this.y_ ,rapid});
			AddCommand(new int[]{0, x, y ,rapid});
		} else {
			AddCommand(new int[]{0, (int)this.x_, y ,rapid});
			AddCommand(new int[]{0, x, y ,rapid});
		}
	}

	public void AddCommandMoveCornerVH(float x ,float y , int rapid) {
		// The first leg keeps the current x, so the move is vertical first, then horizontal.
		AddCommand(new int[]{0, (int)this.x_, (int)y ,rapid});
		AddCommand(new int[]{0, (int)x, (int)y ,rapid});
	}

	public void AddCommandMoveCornerVH(int x ,int y ,int rapid) {
		AddCommand(new int[]{0, (int)this.x_, y ,rapid});
		AddCommand(new int[]{0, x, y ,rapid});
	}

	public void AddCommandMoveCornerHV(float x ,float y ,int rapid) {
		// The first leg keeps the current y, so the move is horizontal first, then vertical.
		AddCommand(new int[]{0, (int)x, (int)this.y_ ,rapid});
		AddCommand(new int[]{0, (int)x, (int)y ,rapid});
	}

	public void AddCommandMoveCornerHV(int x ,int y ,int rapid) {
		AddCommand(new int[]{0, x, (int)this.y_ ,rapid});
		AddCommand(new int[]{0, x, y ,rapid});
	}

	public void AddCommandState(int state)
	{
		AddCommand(new int[]{2, state});
	}

	public void AddCommandRemove()
	{
		AddCommand(new int[]{3});
	}

	public void AddCommandWait(int wait ,bool stopAnimation)
	{
		// stopAnimation is stored as 1 or 0.
		AddCommand(new int[]{4 ,wait ,stopAnimation?1:0});
	}

	public void AddCommandWait(int wait)
	{
		AddCommandWait(wait ,true);
	}
	
	public void AddCommandRotate(int dir) {
		AddCommand(new int[]{1, dir});
	}
	
	public void AddCommandFukidashi(int fukidashiNo ,int time) {
		AddCommand(new int[]{6 ,fukidashiNo ,time});
	}
	
	public void AddCommandEvent(int evtId) {
		AddCommand(new int[]{7 ,evtId});
	}

	public void AddCommandFlag(int flag)
	{
		AddCommand(new int[]{8, flag});
	}

	public void AddCommandFlagOn(int bits) {
		AddCommand(new int[]{9, bits});
	}

	public void AddCommandFlagOff(int bits) {
		AddCommand(new int[]{10, bits});
	}

	public void AddCommandIdle()
	{
		AddCommand(new int[]{11});
	}

	public void AddCommandScriptBind(int[] script)
	{
		// The bound script is copied after opcode 12 as one command.
		int[] script2 = new int[script.Length + 1];
		script2[0] = 12;
		java.lang.JSystem.Arraycopy(script, 0, script2, 1, script.Length);
		AddCommand(script2);
	}
	
	public void AddCommandReward(int type ,int value ,int num) {
		AddCommand(new int[]{14 ,type ,value ,num});
	}

	public void AddCommandElement(int value ,int num) {
		AddCommand(new int[]{SCR_ELEMNT ,value ,num});
	}

	public void AddCommandHeart(int num) {
		AddCommand(new int[]{19 ,num});
	}

	public void AddCommandPrepareHit() {			// 通常攻撃始まりを遅らせる
		AddCommand(new int[]{16});
	}
	
	public void AddCommandJump(int tx ,int ty ,int topZ) {			// とび攻撃
		AddCommand(new int[]{17 ,tx ,ty ,topZ});
	}
	
	public void AddCommand(int[] script) {
		// In insert mode each command goes at insertScriptIndex_ and the index then advances, so
		// commands added in a row stay in their order. Example: with index 2, A lands at 2 and B
		// at 3.
		if (insertScriptIndex_ == -1) {
			script_.AddElement(script);
		} else {
			script_.InsertElementAt(script, insertScriptIndex_);
			insertScriptIndex_++;
		}
	}
}

}
