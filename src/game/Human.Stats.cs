/*
 * Handles the combat side of a Human. It sorts attacks by fields of their AttackMotionData and
 * groups state_ values, keeps a timed list of visual effects, and keeps a list of stage items
 * whose effect codes feed the stat getters. It also derives stats, experience, level, price and
 * HP. Effects are int arrays in effects_: the Add* methods append them, UpdateEffect ages and
 * expires them each tick, and DrawEffect renders them, with both branching on element 0. Stage
 * items are {id, value, frame, count} arrays in items_, which the Get*(lv, bonus) getters read
 * through GetStageItemValue. For type_ 0 humans, HP may go to a shared stage total rather than
 * hp_.
 */
using System;
using kairo.unity;
using kairo.unity.ui;
using kairo.unity.util;
using kairo.unity.graph;
using main;
using data;
using cfg;
using java.util;
namespace game
{
	public partial class Human
	{
		/// <summary>
		/// Only type_ 3 is a jump attack. type_ 3 also counts as moving in IsAttackMoving, and
		/// type_ 0, 2 or any other value gives false.
		/// </summary>
		public bool IsAttackJump(int attackId)
		{
			// attackId indexes attackMotionData_ directly, so it must be a valid index; there is
			// no -1 handling here, unlike CalcDamage.
			AttackMotionData a = apdat_.attackMotionData_[attackId];
			if(a.type_ == 0)
			{
				return false;
			}
			else if(a.type_ == 1)
			{
				return false;
			}else if(a.type_ == 2)
			{
				return false;
			}
			else if(a.type_ == 3)
			{
				return true;
			}
			return false;
		}
		public bool IsAttackNageru(int attackId)
		{
			AttackMotionData a = apdat_.attackMotionData_[attackId];
			// Decided only by AttackMotionData.Check(4); type_ is not consulted.
			if(a.Check(4))
			{
				return true;
			}
			return false;
		}
		/// <summary>
		/// True for type_ 1 and type_ 3, so a jump attack is also a moving attack.
		/// </summary>
		public bool IsAttackMoving(int attackId)
		{
			AttackMotionData a = apdat_.attackMotionData_[attackId];
			if(a.type_ == 0)
			{
				return false;
			}
			else if(a.type_ == 1)
			{
				return true;
			}else if(a.type_ == 2)
			{
				return false;
			}
			else if(a.type_ == 3)
			{
				return true;
			}
			return false;
		}
		/// <summary>
		/// Only type_ 2 counts here.
		/// </summary>
		public bool IsAttackBallet(int attackId)
		{
			AttackMotionData a = apdat_.attackMotionData_[attackId];
			if(a.type_ == 0)
			{
				return false;
			}
			else if(a.type_ == 1)
			{
				return false;
			}else if(a.type_ == 2)
			{
				return true;
			}
			else if(a.type_ == 3)
			{
				return false;
			}
			return false;
		}
		/// <summary>
		/// type_ 8 and type_ 5 both count as special; these values are outside the 0 to 3 range
		/// used by the checks above.
		/// </summary>
		public bool IsAttackSpecial(int attackId)
		{
			AttackMotionData a = apdat_.attackMotionData_[attackId];
			if(a.type_ == 8)
			{
				return true;
			}
			if(a.type_ == 5)
			{
				return true;
			}
			return false;
		}
		public bool IsAttackBalletNone(int attackId)
		{
			AttackMotionData a = apdat_.attackMotionData_[attackId];
			if(a.balletMoveStyle_ == 3)
			{
				return true;
			}
			return false;
		}
		public bool IsAttackBalletYamanari(int attackId)
		{
			AttackMotionData a = apdat_.attackMotionData_[attackId];
			if(a.balletMoveStyle_ == 1)
			{
				return true;
			}
			return false;
		}
		/// <summary>
		/// Straight is the fallback case: any balletMoveStyle_ other than 3 and 1 (for example 0 or
		/// 2) counts as straight.
		/// </summary>
		public bool IsAttackBalletStraight(int attackId)
		{
			if(!IsAttackBalletNone(attackId) &&
				!IsAttackBalletYamanari(attackId))
			{
				return true;
			}
			return false;
		}
		/// <summary>
		/// The set is the IsDamageMutekiState set plus state 9, so a Human in state 9 is in a
		/// damage state but not a muteki one.
		/// </summary>
		public bool IsDamageState()
		{
			if(state_==9 ||
				state_==8 ||
				state_==STATE_DEATH ||
				state_==10 ||
				state_==STATE_STAND_UP ||
				state_==14)
				return true;
			return false;
		}
		public bool IsDamageMutekiState()
		{
			if(state_==8 ||
				state_==STATE_DEATH ||
				state_==10 ||
				state_==STATE_STAND_UP ||
				state_==14)
				return true;
			return false;
		}
		/// <summary>
		/// States 3, 4, 5, 19 and 20 count as attacking; GetFrame also returns the raw frame_ for
		/// 4, 5, 19 and 20.
		/// </summary>
		public bool IsAttackState()
		{
			if(state_==3 ||
				state_==4 ||
				state_==5 ||
				state_==20 ||
				state_==19)
				return true;
			return false;
		}
		public void ClearEffect()
		{
			effects_.RemoveAllElements();
		}
		public void UpdateEffect()
		{
			// Walks backwards so RemoveElementAt(i) does not shift an unvisited element into slot
			// i and skip it.
			for(int i=effects_.Size()-1;i>=0;i--)
			{
				int[] effect = effects_.ElementAt(i);
				// The default of 30 only lasts for kinds that no branch below matches; kinds 0, 5
				// and 6 overwrite it with element 3, the length stored when they were added.
				int maxFrame = 30;
				// Kinds 0, 5 and 6 first count down their wait in element 2; while waiting, the
				// frame counter in element 1 does not advance and the entry cannot expire.
				if(effect[0]==0 ||
					effect[0]==5)
				{
					if(effect[2]>0)
					{
						effect[2]--;
						continue;
					}
					maxFrame = effect[3];
				}
				if(effect[0]==6)
				{
					if(effect[2]>0)
					{
						effect[2]--;
						continue;
					}
					maxFrame = effect[3];
				}
				// The frame counter advances once per call. For example, a kind 3 damage number is
				// removed on the 22nd call, when element 1 reaches 22.
				effect[1]++;
				if(effect[0]==3)
				{
					maxFrame = 22;
				}
				else if(effect[0]==2)
				{
					maxFrame = 8;
				}
				else if(effect[0]==1)
				{
					maxFrame = 6;
				}
				else if(effect[0]==8)
				{
					maxFrame = 8;
				}
				else if(effect[0]==7)
				{
					// Kind 7 reads its length from sheet 110 on every tick rather than storing it.
					maxFrame = apdat_.resGame_.seb[110].GetMaxFrame();
				}
				else if(effect[0]==9)
				{
					maxFrame = 20;
				}
				if(effect[1]>=maxFrame){
					effects_.RemoveElementAt(i);
				}
			}
		}
		/// <summary>
		/// Removes every entry whose kind equals id, not just the first.
		/// </summary>
		public void RemoveEffect(int id)
		{
			for(int i=effects_.Size()-1;i>=0;i--)
			{
				int[] effect = effects_.ElementAt(i);
				if(effect[0]==id)
				{
					effects_.RemoveElementAt(i);
				}
			}
		}
		/// <summary>
		/// Layout is {kind 0, frame, wait, length of the resCom_ sheet, sheet index, offX, offY,
		/// layer, scale}. A layer of -1 makes DrawEffect use the DrawSebScale2 overload without a
		/// layer argument.
		/// </summary>
		public void AddEffectComAnimation(int seb, int offX, int offY, int wait, int layer=-1, int scale=100)
		{
			effects_.AddElement(new int[]{0, 0, wait, apdat_.resCom_.seb[seb].GetMaxFrame(), seb, offX, offY, layer, scale});
		}
		/// <summary>
		/// Same layout as the kind 0 effect, but kind 5 reads its length and frames from resGame_
		/// instead of resCom_.
		/// </summary>
		public void AddEffectGameAnimation(int seb, int offX, int offY, int wait, int layer=-1, int scale=100)
		{
			effects_.AddElement(new int[]{5, 0, wait, apdat_.resGame_.seb[seb].GetMaxFrame(), seb, offX, offY, layer, scale});
		}
		public void AddEffectHighTension(int offX, int offY, int wait)
		{
			// Kind 6 always uses sheet 22, and its offsets sit at elements 4 and 5 instead of 5
			// and 6.
			effects_.AddElement(new int[]{6, 0, wait, apdat_.resGame_.seb[22].GetMaxFrame(), offX, offY});
		}
		public void AddEffectDamage(int value, int sebId)
		{
			// Kind 3 stores the number at element 4 and the image set at element 5; wait and
			// length are 0, because UpdateEffect fixes kind 3 at 22 frames.
			effects_.AddElement(new int[]{3, 0, 0, 0, value, sebId});
		}
		public void AddEffectDamageShort(int value, int sebId)
		{
			// Kind 2 is the shorter version of the kind 3 number: 8 frames, and half the rise
			// height in DrawEffect.
			effects_.AddElement(new int[]{2, 0, 0, 0, value, sebId});
		}
		/// <summary>
		/// Keeps at most one hit spark by first removing kinds 1 and 8. The cx and cy arguments are
		/// overwritten, so the position always comes from x_, y_, z_ and the body size.
		/// </summary>
		public void AddEffectHit(int cx, int cy, bool critical)
		{
			Character c = GetCharacter();
			RemoveEffect(1);
			RemoveEffect(8);
			int type = 1;
			if(critical){
				type = 8;
			}
			cx = (int)x_;
			// The spark sits half a body width ahead of the facing side. For example, x_ 100,
			// width 20 and dir_ 1 give cx 110 plus a random offset in the same direction.
			cx += c.GetBodyWidth()/2 * (dir_==1?1:-1);
			cx += AppData.Random(4)*(dir_==1?1:-1);
			cy = (int)y_-(int)z_-c.GetBodyHeight() + AppData.Random2(6);
			effects_.AddElement(new int[]{type, 0, 0, 0, cx, cy});
		}
		public void AddEffectTsuchiKemuri(int bodysize)
		{
			// The body size is later used as the sprite index when DrawEffect looks up sheet 110.
			effects_.AddElement(new int[]{7, 0, 0, 0, bodysize});
			apdat_.PlaySe(25);
		}
		public void AddEffectGuard()
		{
			effects_.AddElement(new int[]{9, 0, 0, 0});
		}
		public void DrawEffect(Graphics g, int x, int y)
		{
			for(int i=0;i<effects_.Size();i++)
			{
				int[] effect = effects_.ElementAt(i);
				// Entries still waiting are not drawn; only kinds 0, 5 and 6 are ever created with
				// a nonzero wait.
				if(effect[2]>0){
					continue;
				}
				// Kinds 0 and 5 share the same drawing code, drawing relative to the x,y
				// arguments; they differ only in the resource set used.
				if(effect[0]==0)
				{
					int frame = effect[1];
					int seb = effect[4];
					int ox = effect[5];
					int oy = effect[6];
					int layer = effect[7];
					int scale = effect[8];
					if(layer==-1){
						apdat_.DrawSebScale2(g,x+ox,y+oy,apdat_.resCom_.seb[seb],frame,scale);
					}else{
						apdat_.DrawSebScale2(g,x+ox,y+oy,apdat_.resCom_.seb[seb],frame,layer,scale);
					}
				}
				else if(effect[0]==5)
				{
					int frame = effect[1];
					int seb = effect[4];
					int ox = effect[5];
					int oy = effect[6];
					int layer = effect[7];
					int scale = effect[8];
					if(layer==-1){
						apdat_.DrawSebScale2(g,x+ox,y+oy,apdat_.resGame_.seb[seb],frame,scale);
					}else{
						apdat_.DrawSebScale2(g,x+ox,y+oy,apdat_.resGame_.seb[seb],frame,layer,scale);
					}
				}
				else if(effect[0]==6)
				{
					int frame = effect[1];
					int ox = effect[4];
					int oy = effect[5];
					// Draws layers 0, 1, 3 and 4 of sheet 22. When layer 1's sprite marker is -2,
					// layer 1 is drawn with render mode 1 and a value taken from sprite[2], and
					// mode 0 is restored afterwards so later draws are unaffected.
					int[] sprite = apdat_.resGame_.seb[22].GetSprite(frame,2);
					apdat_.resGame_.seb[22].DrawFrame(g,x+ox,y+oy,apdat_.resGame_.img,frame,0);
					int aura = 0x99;
					if(sprite[1]==-2){
						g.SetRenderMode(1,aura,255-sprite[2]);
					}
					apdat_.resGame_.seb[22].DrawFrame(g,x+ox,y+oy,apdat_.resGame_.img,frame,1);
					if(sprite[1]==-2){
						g.SetRenderMode(0,255,0);
					}
					apdat_.resGame_.seb[22].DrawFrame(g,x+ox,y+oy,apdat_.resGame_.img,frame,3);
					apdat_.resGame_.seb[22].DrawFrame(g,x+ox,y+oy,apdat_.resGame_.img,frame,4);
				}
				else if(effect[0]==3)
				{
					int cx = (int)x_;
					// The number is drawn above the head at x_, not at the x argument, and rises
					// by a Graph.Easing offset driven by the frame counter.
					int cy = (int)y_-GetCharacter().height_-Graph.Easing(2,MyConfig.damageHeight_,20,effect[1],80)-2;
					int value = effect[4];
					int sebId = effect[5];
					
					apdat_.DrawNumImage(g,sebId,value,cx,cy,0,2);
				}
				else if(effect[0]==2)
				{
					int cx = (int)x_;
					int cy = (int)y_-GetCharacter().height_-Graph.Easing(2,MyConfig.damageHeight_/2,10,effect[1],80)-2;
					int value = effect[4];
					int sebId = effect[5];
					
					apdat_.DrawNumImage(g,sebId,value,cx,cy,0,2);
				}
				else if(effect[0]==1)
				{
					// Kinds 1 and 8 are drawn at the absolute coordinates stored by AddEffectHit,
					// ignoring the x,y arguments.
					int cx = effect[4];
					int cy = effect[5];
					apdat_.resGame_.seb[104].DrawFrame(g,cx,cy,apdat_.resGame_.img,effect[1],-1);
				}
				else if(effect[0]==8)
				{
					int cx = effect[4];
					int cy = effect[5];
					apdat_.resGame_.seb[106].DrawFrame(g,cx,cy,apdat_.resGame_.img,effect[1],-1);
				}
				else if(effect[0]==7)
				{
					int cx = x;
					int cy = y;
					int[] sprite = apdat_.resGame_.seb[110].GetSprite(effect [4], 0);
					int scale = sprite[4];
					if(effect[2]==2){
						scale *= 2;
						cx -= sprite[4]/2;
					}else if(effect[2]==3){
						scale *= 4;
						cx -= sprite[4];
					}
					
					apdat_.DrawSebScale(g,cx,cy,scale,sprite[5],apdat_.resGame_.seb[110],effect[1],-1,-1,-1,-1);
				}
				else if(effect[0]==9)
				{
					int cx = x;
					// Uses the x argument with the same rising offset as the kind 3 number,
					// drawing frame 1 of sheet 31.
					int cy = y-GetCharacter().height_-Graph.Easing(2,MyConfig.damageHeight_,20,effect[1],80)-2;
					apdat_.resGame_.seb[31].DrawFrame(g,cx,cy,apdat_.resGame_.img,1,-1);
				}
			}
		}
		
		/// <summary>
		/// The horizontal bounds follow the stage view with a 16-pixel margin on each side. For
		/// example, viewX_ 200 and viewW_ 240 give left 216, right 424 and width 208.
		/// </summary>
		public int GetWalkLimitLeft()
		{
			return apdat_.stageMap_.viewX_+16;
		}
		public int GetWalkLimitWidth()
		{
			return GetWalkLimitRight()-(GetWalkLimitLeft());
		}
		public int GetWalkLimitHeight()
		{
			return GetWalkLimitBottom()-(GetWalkLimitTop());
		}
		public int GetWalkLimitRight()
		{
			return apdat_.stageMap_.viewX_+apdat_.stageMap_.viewW_-16;
		}
		public int GetWalkLimitTop()
		{
			// The vertical band is fixed at 125 to 169, so GetWalkLimitHeight is always 44.
			return 125;
		}
		public int GetWalkLimitBottom()
		{
			return 169;
		}
		/// <summary>
		/// An attackId of -1 means no motion data, so the unmodified GetPower is used. With an id,
		/// damageType_ 1 switches to GetChiryoku, and the skill's GetValue, or else the motion's
		/// value_, scales the result as a percentage. For example, power 80 and value 150 give 120.
		/// </summary>
		public int CalcDamage(Human target, int attackId, bool critical)
		{
			AttackMotionData con = null;
			if(attackId!=-1){
				con = apdat_.attackMotionData_[attackId];
			}
			int power = GetPower();
			if(con!=null&&con.damageType_==1){
				power = GetChiryoku();
			}
			if(attackId!=-1&&attackId<apdat_.attackMotionData_.Length){
				Skill a = GetAttackSkill(attackId);
				if(a!=null){
					power = power*a.GetValue()/100;
				}else{
					power = power*con.value_/100;
				}
			}
			int defence = target.GetDefence();
			// Defence, both elements, the critical flag and IsHighTension are all handed to the
			// stage map, which produces the final number.
			int total = apdat_.stageMap_.CalcDamage(this, target, power, defence, GetElement(), target.GetElement(), critical, IsHighTension());
			return total;
		}
		/// <summary>
		/// Scans from the end, so it returns the most recently added entry whose item has the
		/// effect code, or null if there is none.
		/// </summary>
		public int[] GetStageItem(int item_kouka)
		{
			for(int i=items_.Size()-1;i>=0;i--){
				int[] item = items_.ElementAt(i);
				StageItemData data = apdat_.stageItemData_[item[0]];
				if(data.CheckItemKouka(item_kouka)){
					return item;
				}
			}
			return null;
		}
		/// <summary>
		/// Sums element 1 over every matching entry, so stacked items add up; the result is 0 when
		/// none match.
		/// </summary>
		public int GetStageItemValue(int item_kouka){
			int v = 0;
			for(int i=items_.Size()-1;i>=0;i--){
				int[] item = items_.ElementAt(i);
				StageItemData data = apdat_.stageItemData_[item[0]];
				if(data.CheckItemKouka(item_kouka)){
					v += item[1];
				}
			}
			return v;
		}
		public int GetStageItemFrame(int item_kouka){
			int v = 0;
			for(int i=items_.Size()-1;i>=0;i--){
				int[] item = items_.ElementAt(i);
				StageItemData data = apdat_.stageItemData_[item[0]];
				if(data.CheckItemKouka(item_kouka)){
					v += item[2];
				}
			}
			return v;
		}
		public int GetStageItemCount(int item_kouka){
			int v = 0;
			for(int i=items_.Size()-1;i>=0;i--){
				int[] item = items_.ElementAt(i);
				StageItemData data = apdat_.stageItemData_[item[0]];
				if(data.CheckItemKouka(item_kouka)){
					v += item[3];
				}
			}
			return v;
		}
		public void AddStageItem(StageItemData item, int value, int frame, int count, bool playse=true)
		{
			// The entry takes value, frame and count from the arguments, not from the item's own
			// value_, frame_ and count_ fields.
			items_.AddElement(new int[]{item.id_, value, frame, count});
			if(playse){
				apdat_.PlaySe(35);
			}
		}
		/// <summary>
		/// Builds a copy of this Human with the same type_ and characterIndex_, registers it in
		/// humans_ and battleHumans_, and copies the level before InitBattle. It is placed at this
		/// Human's x_ and y_ facing dir_ 1, with flag bit 2 set and the item's default values.
		/// </summary>
		public Human AddStageItemBunshin(StageItemData item, bool playse=true)
		{
			Human bunshin = new Human(type_, characterIndex_);
			apdat_.humans_.AddElement(bunshin);
			apdat_.battleHumans_.AddElement(bunshin);
			bunshin.level_ = (SecureInt)GetLevel();
			bunshin.InitBattle();
			bunshin.ChangeState(0);
			bunshin.x_ = x_;
			bunshin.y_ = y_;
			bunshin.SetDir(1);
			bunshin.flag_ = BitUtil.On(bunshin.flag_, 2);
			bunshin.items_.AddElement(new int[]{item.id_, item.value_, item.frame_, item.count_});
			// A type_ 1 copy also joins the enemy list of the same stageIndex_.
			if(bunshin.type_ == 1){
				bunshin.stageIndex_ = stageIndex_;
				Vector<Human> list = apdat_.stageMap_.stageEnemies_.ElementAt(stageIndex_);
				list.AddElement(bunshin);
			}
			// Rebuilds the Nouryoku list from this Human's list, copying the data, enable_ and
			// equip state into fresh Nouryoku objects.
			bunshin.nouryoku_.RemoveAllElements();
			for(int i=0;i < nouryoku_.Size();i++)
			{
				Nouryoku src = nouryoku_.ElementAt(i);
				Nouryoku dst = new Nouryoku(src.GetData(), src.enable_);
				bunshin.nouryoku_.AddElement(dst);
				if(src.IsEquip()){
					dst.Equip();
				}else{
					dst.UnEquip();
				}
			}
			if(playse){
				apdat_.PlaySe(35);
			}
			return bunshin;
		}
		
		/// <summary>
		/// Matches on the item's type_ field, unlike the next method, which matches on effect code.
		/// </summary>
		public void RemoveStageItemByItemType(int item_type)
		{
			for(int i=items_.Size()-1;i>=0;i--){
				int[] item = items_.ElementAt(i);
				StageItemData data = apdat_.stageItemData_[item[0]];
				if(data.type_ == item_type){
					items_.RemoveElementAt(i);
				}
			}
		}
		public void RemoveStageItemByItemKouka(int kouka_type)
		{
			for(int i=items_.Size()-1;i>=0;i--){
				int[] item = items_.ElementAt(i);
				StageItemData data = apdat_.stageItemData_[item[0]];
				if(data.CheckItemKouka(kouka_type)){
					items_.RemoveElementAt(i);
				}
			}
		}
		/// <summary>
		/// Removes every entry with this item's id_, so stacked copies all go.
		/// </summary>
		public void RemoveStageItem(StageItemData item)
		{
			for(int i=items_.Size()-1;i>=0;i--){
				int[] arr = items_.ElementAt(i);
				if(arr[0] == item.id_){
					items_.RemoveElementAt(i);
				}
			}
		}
		public void UpdateStageItem()
		{
			for(int i=items_.Size()-1;i>=0;i--){
				int[] item = items_.ElementAt(i);
				StageItemData data = apdat_.stageItemData_[item[0]];
				// A frame_ of -1 in the item data means no time limit, so the entry is neither
				// counted down nor removed here.
				if(data.frame_ == -1){
					continue;
				}
				item[2]--;
				if(item[2]<=0){
					items_.RemoveElementAt(i);
				}
				else if(data.CheckItemKouka(23))
				{
					if(item[2]%40==0)
					{
						int dmgPer = GetHpMax()*5/100;
						int dmgLow = 1;
						int dmg = dmgPer+AppData.Random4battle(5);
						if(dmg <= 0){
							dmg = dmgLow+AppData.Random4battle(5);
						}
						Damage(this, dmg, false, false, dir_, false, -1, true);
						
						SubCountStageItem(23);
					}
				}
			}
		}
		/// <summary>
		/// A count of -1 means unlimited. Otherwise every matching entry loses one count and is
		/// removed when its count reaches 0.
		/// </summary>
		public void SubCountStageItem(int kouka_type){
			for(int i=items_.Size()-1;i>=0;i--){
				int[] item = items_.ElementAt(i);
				if(item[3]==-1){
					continue;
				}
				StageItemData data = apdat_.stageItemData_[item[0]];
				if(data.CheckItemKouka(kouka_type))
				{
					item[3]--;
					if(item[3]<=0){
						items_.RemoveElementAt(i);
					}
				}
			}
		}
		public bool ExistStageItem(int kouka_type){
			for(int i=items_.Size()-1;i>=0;i--){
				int[] item = items_.ElementAt(i);
				StageItemData data = apdat_.stageItemData_[item[0]];
				if(data.CheckItemKouka(kouka_type))
				{
					return true;
				}
			}
			return false;
		}
		public int GetFrame()
		{
			// States 0, 2, STATE_WAIT_ATTACK, 16 and STATE_WAIT_SEARCH scale frame_ by the
			// motion's motionSpeed_ percentage; for example, frame_ 30 at speed 50 gives 15. All
			// other states return frame_ as is, apart from looping skills in state 3.
			int maxFrame = frame_ * GetMotion().motionSpeed_ / 100;
			if(state_==0){
				return maxFrame;
			}
			if(state_==1){
				return frame_;
			}
			if(state_==14){
				return frame_;
			}
			if(state_==STATE_DEATH){
				return frame_;
			}
			if(state_==3){
				if(IsSkill()){
					AttackMotionData con = GetSkill().GetAttackMotionData();
					if(con.loopStartFrame_ != -1)
					{
						// For example, with loop start 10, loop length 4, loop count 3 and resume
						// 14: frame_ 0 to 9 pass through, 10 to 21 cycle through 10, 11, 12 and
						// 13, and 22 onward continue from 14, so frame_ 25 gives 17.
						int totalframe = con.loopStartFrame_+con.loopNum_*con.loopFrameNum_+(GetFrameLimitAttack(con.id_)-con.loopResumeFrame_)+1;
						if(frame_<con.loopStartFrame_){
							return frame_;
						}
						else if(frame_>=con.loopStartFrame_+con.loopNum_*con.loopFrameNum_){
							int frame = con.loopResumeFrame_+(frame_-(con.loopStartFrame_+con.loopNum_*con.loopFrameNum_));
							return frame;
						}
						else
						{
							int frame = con.loopStartFrame_+(frame_-con.loopStartFrame_)%con.loopFrameNum_;
							return frame;
						}
					}
				}
				return frame_;
			}
			if(state_==8){
				return frame_;
			}
			if(state_==2 || state_==STATE_WAIT_ATTACK){
				return maxFrame;
			}
			if(state_==16){
				return maxFrame;
			}
			if(state_==STATE_WAIT_SEARCH){
				return maxFrame;
			}
			if(state_==9){
				return frame_;
			}
			if(state_==4){
				return frame_;
			}
			if(state_==10){
				return frame_;
			}
			if(state_==11){
				return frame_;
			}
			if(state_==20){
				return frame_;
			}
			if(state_==19){
				return frame_;
			}
			if(state_==STATE_STAND_UP){
				return frame_;
			}
			if(state_==5){
				return frame_;
			}
			
			return frame_;
		}		
		public int GetAttackInterval()
		{
			int interval = apdat_.stageMap_.GetAttackInterval(this);
			int eff = GetStageItemValue(17);
			// Effect code 17 shortens the interval by its percentage; for example, 60 with a 25%
			// item gives 45.
			interval -= interval*eff/100;

			return interval;
		}
		public int GetHpMax()
		{
			return GetHpMax(GetLevel(), true);
		}
		/// <summary>
		/// With bonus, the effect code 14 percentage applies first and Nouryoku 0 is then added
		/// flat. For example, base 200 with 10% becomes 220, then 250 with +30.
		/// </summary>
		public int GetHpMax(int lv, bool bonus)
		{
			Character c = GetCharacter();
			int max = c.GetHpMax(lv);
			if(bonus){
				int ex = GetStageItemValue(14);
				max += max*ex/100;
				
				max += GetNouryokuValue(0);
			}
			return max;
		}
		/// <summary>
		/// A type_ 0 Human returns its full HpMax when there is no stage map, its own hp_ on map
		/// type 1 or as a bunshin, and otherwise the shared resident total. Every other type_
		/// returns hp_.
		/// </summary>
		public int GetHp(){
			if(type_==0){
				if(apdat_.stageMap_==null){
					return GetHpMax();
				}
				if(apdat_.stageMap_.mapData_.type_ == 1){
					return hp_;
				}else{
					if(IsBunshin()){
						return hp_;
					}else{
						return apdat_.stageMap_.GetStageResidentsTotalHP();
					}
				}
			}else{
				return hp_;
			}
		}
		public int GetMpMax()
		{
			return GetMpMax(GetLevel(), true);
		}
		public int GetMpMax(int lv, bool bonus)
		{
			Character c = GetCharacter();
			int max = c.GetMpMax(lv);
			if(bonus){
				max += GetNouryokuValue(1);
			}
			return max;
		}
		public int GetPower()
		{
			return GetPower(GetLevel(), true);
		}
		/// <summary>
		/// The extra is the effect code 11 percentage, plus Nouryoku 2 as a flat amount, plus a
		/// SakusenData percentage, plus an element bonus for type_ 0 only. The total is floored at
		/// 1. For example, base 100 with a 20% item and +5 gives 125 before the other terms.
		/// </summary>
		public int GetPower(int lv, bool bonus)
		{
			Character c = GetCharacter();
			int power = c.GetPower(lv);
			if(bonus){
				int ex = GetStageItemValue(11);
				int eff = power*ex/100;
				eff += GetNouryokuValue(2);
				eff += power*SakusenData.TATAKAIKATA_BONUS_KOUGEKI[GetSakusenTatakaikata()]/100;
				if(type_ == 0){
					eff += apdat_.GetElementBonusValue(GetElement());
				}
				
				power = AppData.ClampMin(power+eff,1);
			}
			return power;
		}
		public int GetDefence()
		{
			return GetDefence(GetLevel(), true);
		}
		/// <summary>
		/// Follows the same pattern as GetPower, using effect code 12 and Nouryoku 3, with no
		/// element bonus; the result is floored at 1.
		/// </summary>
		public int GetDefence(int lv, bool bonus)
		{
			Character c = GetCharacter();
			int defence = c.GetDefence(lv);
			if(bonus){
				int ex = GetStageItemValue(12);
				int eff = defence*ex/100;
				eff += GetNouryokuValue(3);
				eff += defence*SakusenData.TATAKAIKATA_BONUS_KOUGEKI[GetSakusenTatakaikata()]/100;
				
				defence = AppData.ClampMin(defence+eff, 1);
			}
			return defence;
		}
		public int GetSpeed()
		{
			return GetSpeed(GetLevel(), true);
		}
		/// <summary>
		/// Unlike power and defence, speed has no floor, so large negative bonuses can drive it to
		/// 0 or below.
		/// </summary>
		public int GetSpeed(int lv, bool bonus)
		{
			Character c = GetCharacter();
			int speed = c.GetSpeed(lv);
			if(bonus){
				int ex = GetStageItemValue(13);
				speed += speed*ex/100;
				speed += GetNouryokuValue(4);
			}
			return speed;
		}
		public int GetKaihi()
		{
			return GetKaihi(GetLevel(), true);
		}
		/// <summary>
		/// The effect code 15 value and Nouryoku 22 are added flat rather than as percentages, and
		/// Zekkoutyou and high tension each add 50% of the base. IsZehhutyou discards every bonus
		/// and takes a quarter of the base, so 40 becomes 10. The final check keeps the result at
		/// least 1 even without bonus.
		/// </summary>
		public int GetKaihi(int lv, bool bonus)
		{
			Character c = GetCharacter();
			int kaihi = c.GetKaihi(lv);
			if(bonus){
				int ex = GetStageItemValue(15);
				ex += GetNouryokuValue(22);
				ex += kaihi*SakusenData.TATAKAIKATA_BONUS_KAIHI[GetSakusenTatakaikata()]/100;
				if(IsZekkoutyou()){
					ex += kaihi*50/100;
				}
				if(IsHighTension()){
					ex += kaihi*50/100;
				}
				
				if(IsZehhutyou()){
					kaihi = kaihi*25/100;
				}else{
					kaihi = AppData.ClampMin(kaihi+ex,1);
				}
			}
			if(kaihi < 1)
			{
				kaihi = 1;
			}
			return kaihi;
		}
		public int GetMeityuu()
		{
			return GetMeityuu(GetLevel(), true);
		}
		/// <summary>
		/// Follows the same structure as GetKaihi, but with no stage item term: the bonuses are
		/// Nouryoku 21, a SakusenData percentage and 50% each for high tension and Zekkoutyou.
		/// </summary>
		public int GetMeityuu(int lv, bool bonus)
		{
			Character c = GetCharacter();
			int meityuu = c.GetMeityuu(lv);
			if(bonus){
				int ex = 0;
				ex += GetNouryokuValue(21);
				ex += meityuu*SakusenData.TATAKAIKATA_BONUS_MEITYUU[GetSakusenTatakaikata()]/100;
				if(IsHighTension()){
					ex += meityuu*50/100;
				}
				if(IsZekkoutyou()){
					ex += meityuu*50/100;
				}
				if(IsZehhutyou()){
					meityuu = meityuu*25/100;
				}else{
					meityuu = AppData.ClampMin(meityuu+ex,1);
				}
			}
			if(meityuu < 1)
			{
				meityuu = 1;
			}
			return meityuu;
		}
		public int GetChiryoku()
		{
			return GetChiryoku(GetLevel(), true);
		}
		/// <summary>
		/// The effect code 16 percentage, Nouryoku 5 and 50% for high tension are added; the result
		/// is floored at 1.
		/// </summary>
		public int GetChiryoku(int lv, bool bonus)
		{
			Character c = GetCharacter();
			int chiryoku = c.GetChiryoku(lv);
			if(bonus){
				int ex = 0;
				int v2 = GetStageItemValue(16);
				ex += chiryoku*v2/100;
				ex += GetNouryokuValue(5);

				if(IsHighTension()){
					ex += chiryoku*50/100;
				}
				
				chiryoku = AppData.ClampMin(chiryoku+ex, 1);
			}
			return chiryoku;
		}
		public int GetCritical()
		{
			return GetCritical(GetLevel(), true);
		}
		/// <summary>
		/// High tension and Zekkoutyou each add half the base, but never less than 5. For example,
		/// a base of 6 gains 5 rather than 3 from each. IsZehhutyou forces 0 after the floor of 1
		/// has been applied.
		/// </summary>
		public int GetCritical(int lv, bool bonus)
		{
			Character c = GetCharacter();
			int cv = c.GetCritical(lv);
			if(bonus){
				int ex = 0;
				ex += GetNouryokuValue(19);
				if(IsHighTension())
				{
					ex += AppData.ClampMin(cv*50/100, 5);
				}
				if(IsZekkoutyou())
				{
					ex += AppData.ClampMin(cv*50/100, 5);
				}
				cv = AppData.ClampMin(cv+ex, 1);
				
				if(IsZehhutyou()){
					cv = 0;
				}
			}
			return cv;
		}
		public int GetCost()
		{
			int cost = 0;
			// Only equipped Nouryoku count toward the cost.
			for(int i=0;i<nouryoku_.Size();i++)
			{
				Nouryoku n = nouryoku_.ElementAt(i) as Nouryoku;
				if(n.IsEquip()){
					cost += n.GetCost();
				}
			}
			return cost;
		}
		public int GetCostMax()
		{
			return GetCostMax(GetLevel(), true);
		}
		/// <summary>
		/// The bonus flag is accepted but does not change the result.
		/// </summary>
		public int GetCostMax(int lv, bool bonus)
		{
			Character c = GetCharacter();
			int max = c.GetCostMax(lv);
			return max;
		}
		/// <summary>
		/// _cache_price of -1 marks the cache as stale. UpdatePriceCache must be called again if
		/// the level or bonus day changes, because this method only fills an empty cache.
		/// </summary>
		public int GetPrice()
		{
			if(_cache_price == -1){
				UpdatePriceCache();
			}
			return _cache_price;
		}
		public void UpdatePriceCache(){
			int baseLv = 10;
			// The scale is 100% at level 1 and grows by 10 points per level, with 50 more on bonus
			// days. For example, level 5 with price_ 200 gives 280, or 380 on a bonus day.
			int baseValue = 100+(GetLevel()-1)*baseLv;
			
			if(apdat_.IsBonusDayKaitoriKakaku())
			{
				baseValue += 50;
			}
			_cache_price = (int)(GetCharacter().price_*baseValue/100f);
		}
		/// <summary>
		/// The first result is cached regardless of target, so later calls with a target of a
		/// different element return the same value until UpdateGouseiExp clears the cache. A
		/// matching element adds 50% of the base, and bonus days add 25%.
		/// </summary>
		public int GetGouseiExp(Human target)
		{
			if(_cache_gousei_exp != -1){
				return _cache_gousei_exp;
			}
			int exp = GetCharacter().GetGouseiExp((int)level_);
			if(target.GetElement() == GetElement()){
				exp += GetCharacter().GetGouseiExp((int)level_)*50/100;
			}
			if(apdat_.IsBonusDayGouseiExp()){
				exp += GetCharacter().GetGouseiExp((int)level_)*25/100;
			}
			_cache_gousei_exp = exp;
			return _cache_gousei_exp;
		}
		public void UpdateGouseiExp(){
			_cache_gousei_exp = -1;
		}
		public int GetGouseiPrice()
		{
			int baseLv = 10;
			// Uses the same level scale as UpdatePriceCache, but with no bonus-day term.
			int baseValue = 100+((int)level_-1)*baseLv;
			return (int)(GetCharacter().gouseiPrice_*baseValue/100f);
		}
		public int GetJumpDistance(){
			return (int)(GetMoveSpeed()*15.0f);
		}
		/// <summary>
		/// Counts the frames within the attack's limit whose layer 5 sprite marker is -4; if any
		/// are found, only those frames move. The sheet index is one higher when not facing dir_ 1.
		/// For example, speed 2 with 5 marked frames facing left gives -10.
		/// </summary>
		public float GetMovingDistance(int attackId)
		{
			int frame = GetFrameLimitAttack(attackId);
			int seb = GetAttackSeb(attackId);
			seb+= dir_==1?0:1;
			Seb anim = apdat_.resBody_.seb[seb];
			int count = 0;
			for(int i=0;i<frame;i++)
			{
				int[] sprite = anim.GetSprite(i,5);
				if(sprite[1]==-4){
					count++;
				}
			}
			if(count>0){
				frame = count;
			}
			float v = GetMoveSpeed()*(dir_==1?1:-1);
			return v*frame;
		}
		public int GetSky()
		{
			return GetCharacter().sky_;
		}
		public bool IsDontThrown(){
			if(GetCharacter().Check(16)){
				return true;
			}
			return false;
		}
		public bool IsDontDash(){
			if(GetCharacter().Check(8)){
				return true;
			}
			return false;
		}
		
		public void AddExp(int exp)
		{
			// Carries leftover experience across several levels. For example, needing 100 with
			// exp_ 80 and adding 50 levels up once and leaves exp_ 30. Experience beyond the level
			// cap is discarded.
			while(exp>0 && GetLevel() < GetLevelMax())
			{
				int next = GetNextExp(GetLevel());
				int r = next-(int)exp_;
				if(exp >= r){
					AddLv(1);
					exp -= r;
					exp_ = (SecureInt)0;
				}else{
					exp_ = (SecureInt)((int)exp_+exp);
					exp = 0;
				}
			}
		}
		public int GetLevelMax()
		{
			return GetCharacter().GetLevelMax();
		}
		public int AddLv(int add)
		{
			// Clamps the level to 0 to GetLevelMax, then enables every disabled Nouryoku whose
			// acquisition level in the KoseiData has been reached. It never disables any.
			level_ = (SecureInt)AppData.Clamp(GetLevel()+add, 0, GetLevelMax());
			KoseiData k = GetKosei();
			for(int i=0;i<nouryoku_.Size();i++)
			{
				Nouryoku n = nouryoku_.ElementAt(i);
				if(n.enable_){
					continue;
				}
				if((int)level_ >= k.GetSyuutokuLevel(n.GetData())){
					n.enable_ = true;
				}
			}
			return (int)level_;
		}
		public int GetNextExp(int lv)
		{
			Character c = GetCharacter();
			int i = lv+1;
			if(i > GetLevelMax()){
				//最大レベル
				return -1;
			}
			// Returns exp_ of the first non-null levelUpData_ row in the character's lvTableIndex_
			// group whose level_ equals the current level, or -1 if no row matches.
			for(int j=0;j<apdat_.levelUpData_.Length;j++){
				if(apdat_.levelUpData_[j]==null)
					continue;
				if(apdat_.levelUpData_[j].group_ != c.lvTableIndex_)
					continue;
				if(apdat_.levelUpData_[j].level_ ==GetLevel())
				{
					return apdat_.levelUpData_[j].exp_;
				}
			}
			return -1;
		}
		
		public int GetFirstScriptId()
		{
			// With no scripts, 1 is returned instead of calling GetFirstScript.
			if(script_.Size()==0){
				return 1;
			}
			int[] script = GetFirstScript();
			int id = script[0];
			return id;
		}
		
		public void LockTarget(Human isLock)
		{
			lock_ = isLock;
		}
		
		public bool IsAttackOk()
		{
			if(!Visible()){
				return false;
			}
			if(BitUtil.Check(flag_,FLAG_APPEAR_STAGE)){
				return false;
			}
			return true;
		}
		
		public bool RandomKaihi(int meityuu)
		{
			// The roll returns true when this Human avoids the hit. It always fails when airborne
			// with a sky_ of 0, in a damage state or IsPiyoPiyo, and always succeeds in state 7 or
			// when meityuu does not exceed GetKaihi.
			if(GetSky()==0 && z_ > 0){
				return false;
			}
			if(IsDamageState()){
				return false;
			}
			if(IsPiyoPiyo()){
				return false;
			}
			if(state_==7){
				return true;
			}
			int rv = meityuu - GetKaihi();
			if(rv > 0)
			{
				// Otherwise, for example with meityuu 100 and kaihi 20, this Human avoids the hit
				// when Random4battle(100, this) returns below 20.
				return AppData.Random4battle(meityuu, this)<GetKaihi();
			}
			return true;
		}
		
		public void AddHp(int add)
		{
			// For a type_ 0 Human that is not a bunshin, healing goes to the shared resident
			// total. Its own hp_ changes only as a bunshin or on map type 1, capped at HpMax.
			// oldHp_ and hpEffFrame_ 25 are set first, so the bar can animate from the old value.
			if(type_==0){
				if(!IsBunshin() && apdat_.stageMap_!=null){
					apdat_.stageMap_.AddStageResidentsTotalHP(add);
				}
				if(IsBunshin() || (apdat_.stageMap_!=null && apdat_.stageMap_.mapData_.type_ == 1)){
					oldHp_ = hp_;
					hpEffFrame_ = 25;
					hp_ = AppData.ClampMax(hp_+add, GetHpMax());
				}
			}else{
				oldHp_ = hp_;
				hpEffFrame_ = 25;
				hp_ = AppData.ClampMax(hp_+add, GetHpMax());
			}
		}
		public void SubHp(int sub)
		{
			// hp_ never drops below 0. A type_ 0 Human that is not a bunshin loses both the team
			// total and its own hp_ on map type 1, only the shared total on other maps, and
			// nothing at all when there is no stage map.
			if(type_==0){
				if(IsBunshin()){
					oldHp_ = hp_;
					hpEffFrame_ = 25;
					hp_ = AppData.ClampMin(hp_-sub,0);
				}else{
					if(apdat_.stageMap_!=null){
						if(apdat_.stageMap_.mapData_.type_ == 1)
						{
							apdat_.stageMap_.SubStageResidentsTotalHPDantaisen(sub);
							oldHp_ = hp_;
							hpEffFrame_ = 25;
							hp_ = AppData.ClampMin(hp_-sub,0);
						}else{
							apdat_.stageMap_.SubStageResidentsTotalHP(sub);
						}
					}
				}
			}else{
				// Other types also reduce the stage enemy total, which dereferences stageMap_
				// without a null check.
				apdat_.stageMap_.SubStageEnemyTotalHP(sub);
				oldHp_ = hp_;
				hpEffFrame_ = 25;
				hp_ = AppData.ClampMin(hp_-sub,0);
			}
		}
	}
}
