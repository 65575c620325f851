/*
 * Runs one frame of input handling for a SubForm and chooses its behaviour from type_, returning
 * whatever Push or Pop returned when the form stack changes and true otherwise. A child form is
 * kept in dialog_ (or friendForm_) when it is pushed. On later frames the parent reads the child's
 * type_, result_, human_, page_ or lists, applies the outcome and clears dialog_, so most branches
 * deal with a returned child before they read new key input. Cursor and choice state sits in
 * select_, select2_, select3_, page_, the value, list and array fields, and game state is changed
 * through apdat_. Three branches start a JThread and poll threadState_ on later frames: 1 means
 * running, 2 means finished and 3 means failed. Once the type branches are done, soft label 3 pops
 * this form and soft label 30 pops all sub forms.
 */
namespace form
{
	using AppData = main.AppData;
	using BitUtil = kairo.unity.util.BitUtil;
	using Config = kairo.common.cfg.Config;
	using Graph = kairo.unity.graph.Graph;
	using Http = kairo.unity.io.Http;
	using Syugyou = game.Syugyou;
	using Log = kairo.unity.util.Log;
	using SecureInt = kairo.unity.util.SecureInt;
	using StringUtil = kairo.unity.util.StringUtil;

	public partial class SubForm : MyFormBase
	{
		/// <summary>
		/// Returns the value of Push or Pop when a branch opens or closes a form, and true when the
		/// frame ends without either; some branches call Push or Pop, ignore what it returns and
		/// still return true.
		/// </summary>
		private bool Update2()
		{
			// Resident detail view: pages through the humans in ary1_, keeps human_ on the current
			// page, and opens the skill or nouryoku list for that human.
			if (type_ == TYPE_RESIDENT_INFO)
			{
				// A non-null dialog_ means a child pushed below has returned to this form, so its
				// outcome is applied before this frame's input is read.
				if (dialog_ != null)
				{
					if (dialog_.type_ == TYPE_SKILL_LIST)
					{
						// A result_ of -1 means the skill list was cancelled, so the current
						// skillIndex_ is kept.
						if (dialog_.result_ != -1)
						{
							human_.skillIndex_ = dialog_.result_;
						}
					}
					else if (dialog_.type_ == TYPE_NOURYOKU_LIST)
					{
						// The nouryoku list child may have equipped or unequipped entries, so the
						// cached equip list is fetched again, the scroll is reset to the top and
						// both scroll counts are set to the new size.
						ary2_ = (java.util.Vector)human_.GetEquipNouryokuList(true);
						touchScroll_ = 0;
						numElements_ = ary2_.Size();
						numMaxElements_ = numElements_;
					}
					// Cleared so that the child's outcome is applied on this frame only.
					dialog_ = null;
				}
				// Saved so that the equip list is rebuilt only on a frame where the page really
				// changed.
				int oldPage = page_;
				// The modulo keeps frame_ inside 0 to int.MaxValue - 1: a value of int.MaxValue -
				// 1 steps to 0 instead of growing past the int range.
				frame_ = (frame_ + 1) % int.MaxValue;
				if (canvas_.CheckKeyRepeat(65536))
				{
					// The list size is added before the modulo because C# % keeps the sign of its
					// left operand; with 5 humans on page 0, (0 - 1 + 5) % 5 gives 4, so the page
					// wraps to the last human.
					page_ = (page_ - 1 + ary1_.Size()) % ary1_.Size();
					human_ = (game.Human)ary1_.ElementAt(page_);
				}
				else if (canvas_.CheckKeyRepeat(262144))
				{
					// Steps forward with wrap-around: with 5 humans on page 4, (4 + 1 + 5) % 5
					// gives 0.
					page_ = (page_ + 1 + ary1_.Size()) % ary1_.Size();
					human_ = (game.Human)ary1_.ElementAt(page_);
				}
				// Each page shows a different human, so the equip list, scroll position and scroll
				// counts are rebuilt for the new human_.
				if (page_ != oldPage)
				{
					ary2_ = (java.util.Vector)human_.GetEquipNouryokuList(true);
					touchScroll_ = 0;
					numElements_ = ary2_.Size();
					numMaxElements_ = numElements_;
				}
				// select_ holds a button code. Code 1000 opens the skill list and 2000 the
				// nouryoku list for human_, while 300 flips favorite_ and leaves the form open.
				if (canvas_.CheckKeyPulse(1048576))
				{
					if (select_ == 1000)
					{
						// The child gets the same human_ so that it lists that human's data, and
						// dialog_ keeps the reference so the result block above can read it once
						// the child returns.
						dialog_ = new global::form.SubForm(TYPE_SKILL_LIST);
						dialog_.human_ = human_;
						return Push(dialog_);
					}
					else if (select_ == 2000)
					{
						dialog_ = new global::form.SubForm(TYPE_NOURYOKU_LIST);
						dialog_.human_ = human_;
						return Push(dialog_);
					}
					else if (select_ == 300)
					{
						// favorite_ matters elsewhere: the resident list and powerup list branches
						// refuse to select a human whose favorite_ is set.
						human_.favorite_ = !human_.favorite_;
					}
				}
			}
			else if (type_ == TYPE_NEW_RESIDENT)
			{
				// New-resident screen: it advances the seb[8] animation and frame_ on every frame
				// and closes on the 1048576 key pulse.
				apdat_.resCom_.seb[8].Frame();
				frame_ = (frame_ + 1) % int.MaxValue;
				if (canvas_.CheckKeyPulse(1048576))
				{
					return Pop();
				}
			}
			// A second if/else chain starts here, so a RESIDENT_INFO or NEW_RESIDENT form matches
			// none of these tests and moves on to the soft-label checks at the end.
			if (type_ == TYPE_FRIEND_INFO)
			{
				int oldPage = page_;
				// The yes/no dialog pushed for button 2000 below returns 0 for its first button,
				// which confirms removing human_ from the game and from the paged list.
				if (dialog_ != null && dialog_.result_ == 0)
				{
					// editResidents_ slot 3 is cleared first if it holds this human, so no team
					// slot keeps a removed human.
					if (apdat_.editResidents_[3] == human_)
					{
						apdat_.editResidents_[3] = null;
					}
					apdat_.RemoveHuman(human_);
					ary1_.RemoveElement(human_);
					// select_ still holds 2000 from the press that opened the dialog. If the
					// removal left the list empty there is no page to show, so the form closes
					// before any index is read.
					if (select_ == 2000 && ary1_.Size() == 0)
					{
						return Pop();
					}
					// Clamps the page to the new last index: with 3 humans on page 2, removing one
					// leaves 2 humans, so page_ becomes 1.
					if (page_ >= ary1_.Size())
					{
						page_ = ary1_.Size() - 1;
					}
					// human_ is moved to the entry now at page_, so any parent that reads human_
					// after the pop does not get the removed human.
					human_ = (game.Human)ary1_.ElementAt(page_);
					dialog_ = null;
					return Pop();
				}
				frame_ = (frame_ + 1) % int.MaxValue;
				if (canvas_.CheckKeyRepeat(65536))
				{
					page_ = (page_ - 1 + ary1_.Size()) % ary1_.Size();
					human_ = (game.Human)ary1_.ElementAt(page_);
				}
				else if (canvas_.CheckKeyRepeat(262144))
				{
					page_ = (page_ + 1 + ary1_.Size()) % ary1_.Size();
					human_ = (game.Human)ary1_.ElementAt(page_);
				}
				if (page_ != oldPage)
				{
					ary2_ = (java.util.Vector)human_.GetEquipNouryokuList(true);
					touchScroll_ = 0;
					numElements_ = ary2_.Size();
					numMaxElements_ = numElements_;
				}
				// Buttons 4000 and 3000 both close with result_ 1, while 2000 asks for
				// confirmation first and the removal itself happens in the block above on a later
				// frame.
				if (canvas_.CheckKeyPulse(1048576))
				{
					if (select_ == 4000)
					{
						result_ = 1;
						return Pop();
					}
					else if (select_ == 2000)
					{
						dialog_ = MakeDialog("要告别吗？", BUTTONSTR_HAI_IIE);
						return Push(dialog_);
					}
					else if (select_ == 3000)
					{
						result_ = 1;
						return Pop();
					}
				}
			}
			else if (type_ == TYPE_STAGE_RESULT)
			{
				// The registration dialog is pushed only after the rewards have been applied
				// below, so its answer becomes this form's result_ and the form closes.
				if (dialog_ != null && dialog_.type_ == TYPE_FRIEND_TOUROKU_KAKUNIN)
				{
					result_ = dialog_.result_;
					return Pop();
				}
				else if (frame2_ > 0)
				{
					frame2_--;
					if (frame2_ == 0)
					{
						return Push(new global::form.SubForm(TYPE_HONBU_LEVEL_UP));
					}
					else
					{
						return true;
					}
				}
				frame_ = (frame_ + 1) % int.MaxValue;
				// colNum is the reward count divided by 5 and rounded up: 12 rewards give 12 / 5 =
				// 2 with remainder 2, so 3 pages.
				int colNum = ary1_.Size() / 5;
				if (ary1_.Size() % 5 != 0)
				{
					colNum++;
				}
				// Unlike the resident views, paging here reacts to key pulses and not key repeats,
				// and it wraps within colNum.
				if (canvas_.CheckKeyPulse(65536))
				{
					page_ = (page_ - 1 + colNum) % colNum;
				}
				else if (canvas_.CheckKeyPulse(262144))
				{
					page_ = (page_ + 1 + colNum) % colNum;
				}
				// The rank is read before any experience is added, so a rank change caused by this
				// frame's addition can be detected below.
				int oldRank = apdat_.GetRank();
				int expDiff = 0;

				// list1_[2] holds the frame at which the count-up starts, and value3_ holds the
				// experience still to add; f counts frames from that start.
				if (frame_ >= list1_[2] && value3_ > 0)
				{
					int f = frame_ - list1_[2];
					// Each frame adds the difference between two points on an easing curve that
					// runs from 0 to the stage experience over 20 frames, for the difficulty in
					// save_.ints[67]. Values below 0, which can occur for f - 1 on the first
					// frame, are raised to 0.
					int befExpValue = Graph.Easing(0, apdat_.stageMap_.mapData_.GetExp((int)apdat_.save_.ints[67]), 20, f - 1, 0);
					int nowExpValue = Graph.Easing(0, apdat_.stageMap_.mapData_.GetExp((int)apdat_.save_.ints[67]), 20, f, 0);
					if (befExpValue < 0)
					{
						befExpValue = 0;
					}
					if (nowExpValue < 0)
					{
						nowExpValue = 0;
					}
					expDiff = nowExpValue - befExpValue;
					// After the curve has flattened, the two values are equal and the step would
					// be 0, so whatever remains in value3_ is moved in one step and the count-up
					// ends.
					if (f != 0 && befExpValue == nowExpValue && expDiff == 0 && value3_ > 0)
					{
						expDiff = value3_;
					}
					// The step is capped at what remains and at the experience left to the next
					// rank. With value3_ 50, a step of 30 and 10 left to rank up, expDiff becomes
					// 10, the rank rises, and the other 40 follows once the 20-frame pause has
					// ended.
					if (expDiff > value3_)
					{
						expDiff = value3_;
					}
					int diff = apdat_.GetNextExpHonbu(apdat_.GetRank()) - apdat_.GetExp();
					if (expDiff > diff)
					{
						expDiff = diff;
					}
					// value3_ falls and value4_ rises by the same amount, so their sum stays fixed
					// while the experience moves.
					value3_ -= expDiff;
					value4_ += expDiff;
					apdat_.AddExpHonbu(expDiff);
				}
				// On a rank change, stamina is refilled to its maximum, save_.ints[18] is reset to
				// 0, sound 19 plays and the frame2_ countdown starts that leads to the level-up
				// form.
				if (apdat_.GetRank() != oldRank)
				{
					apdat_.AddStamina(apdat_.GetStaminaMax());
					apdat_.save_.ints[18] = new SecureInt(0);
					frame2_ = 20;
					apdat_.PlaySe(19);
				}
				// Rewards are applied only once frame_ has reached list1_[3], value3_ is used up
				// and IsPushSoftLabel(3, 1048576) reports true.
				if (frame_ >= list1_[3] && value3_ <= 0 && apdat_.IsPushSoftLabel(3, 1048576))
				{
					// Map groups of type 1 also get waitSecond_ set to 14400. The MAP_LIST branch
					// refuses a sortie while a map's waitSecond_ is above -1.
					apdat_.stageMap_.mapData_.ChangeState(2);
					if (apdat_.stageMap_.mapData_.GetMapGroupData().type_ == 1)
					{
						apdat_.stageMap_.mapData_.waitSecond_ = 14400L;
					}

					// save_.ints[67] is copied from select2_ in the MAP_LIST branch, and its value
					// 0, 1 or 2 selects which of the three clear flags is set.
					if ((int)apdat_.save_.ints[67] == 0)
					{
						apdat_.stageMap_.mapData_.clear_ = true;
					}
					if ((int)apdat_.save_.ints[67] == 1)
					{
						apdat_.stageMap_.mapData_.clearHard_ = true;
					}
					if ((int)apdat_.save_.ints[67] == 2)
					{
						apdat_.stageMap_.mapData_.clearVeryHard_ = true;
					}
					if (apdat_.stageMap_.mapData_.GetMapGroupData().type_ == 1)
					{
						// The SecureInt is converted to int, incremented and wrapped in a new
						// SecureInt, the same pattern used for every save_.ints counter in this
						// method.
						apdat_.save_.ints[52] = (SecureInt)((int)apdat_.save_.ints[52] + 1);
					}
					apdat_.AddMoney(apdat_.stageMap_.rewardMoney_);
					apdat_.AddResearchPoint((int)apdat_.stageMap_.rewardResearchPoint_);

					// First pass: rewards of type 0 become new residents. Type 5, 6 and 7 rewards
					// are handled in the second loop below.
					for (int j = 0; j < ary1_.Size(); j++)
					{
						game.Reward reward = (game.Reward)ary1_.ElementAt(j);
						if (reward.type_ == 0)
						{
							game.Human human = apdat_.AddResident(reward.value_);
							// The level is half the map level plus 1, plus AppData.Random(2),
							// clamped to 1 through two thirds of the character's GetLevelMaxSyoki.
							// A map level of 9 gives a base of 5, and a GetLevelMaxSyoki of 30
							// gives a cap of 20.
							int levelMin = apdat_.stageMap_.mapData_.level_ / 2 + 1;
							human.level_ = (SecureInt)AppData.Clamp(levelMin + AppData.Random(2), 1, human.GetCharacter().GetLevelMaxSyoki() * 2 / 3);
							human.InitializeKosei2Nouryoku();
							// Rare residents get their own NEW_RESIDENT form. Push's return value
							// is ignored and the loop goes on, so one frame can push several of
							// these forms.
							if (reward.IsRare())
							{
								SubForm rsub = new SubForm(TYPE_NEW_RESIDENT);
								rsub.human_ = human;
								rsub.value2_ = 1;
								Push(rsub);
							}
						}
					}
					// Second pass: types 5 and 6 add a Takarabako, built from a character or a
					// stage item with the value 7200L, to apdat_.takarabako_, and type 7 adds one
					// unit of stock at once and shows ITEM_GET for rare items.
					for (int j = 0; j < ary1_.Size(); j++)
					{
						game.Reward reward = (game.Reward)ary1_.ElementAt(j);
						if (reward.type_ == 5)
						{
							game.Takarabako takarabako = new game.Takarabako(apdat_.characters_[reward.value_], 7200L);
							apdat_.takarabako_.AddElement(takarabako);
						}
						if (reward.type_ == 6)
						{
							game.Takarabako takarabako = new game.Takarabako(apdat_.stageItemData_[reward.value_], 7200L);
							apdat_.takarabako_.AddElement(takarabako);
						}
						if (reward.type_ == 7)
						{
							apdat_.stageItemData_[reward.value_].AddStock(1);
							if (reward.IsRare())
							{
								SubForm rsub = new SubForm(TYPE_ITEM_GET);
								rsub.value1_ = reward.value_;
								rsub.value2_ = 1;
								Push(rsub);
							}
						}
					}
					// editResidents_ slot 3 holds the leader used on this stage. Bit 2 of its
					// friend flag is set by rebuilding the SecureInt, and if that human is not yet
					// in apdat_.friends_, registration is offered before the form closes.
					game.Human leaderResident = apdat_.editResidents_[3];
					if (leaderResident != null)
					{
						int flag = leaderResident.friend_.flag_.Get();
						flag = BitUtil.On(flag, 2);
						leaderResident.friend_.flag_ = new SecureInt(flag);
						if (!apdat_.friends_.Contains(leaderResident))
						{
							dialog_ = new global::form.SubForm(TYPE_FRIEND_TOUROKU_KAKUNIN);
							dialog_.human_ = leaderResident;
							return Push(dialog_);
						}
					}
					// Pop's return value is ignored and true is returned, so the frame ends
					// without reaching the soft-label checks.
					result_ = 0;
					Pop();
					return true;
				}
			}
			else if (type_ == TYPE_MAPGROUP_LIST)
			{
				// Map group list: a map list child that returns anything but -1 passes its result
				// up, which closes this list as well; -1 keeps this list open.
				if (dialog_ != null)
				{
					int result = dialog_.result_;
					dialog_ = null;
					if (result != -1)
					{
						result_ = result;
						return Pop();
					}
				}
				// select_ is range-checked because it can be -1 or outside the list when nothing
				// is picked.
				if (canvas_.CheckKeyPulse(1048576) && select_ >= 0 && select_ < ary1_.Size())
				{
					data.MapGroupData mapGroup = (data.MapGroupData)ary1_.ElementAt(select_);
					// Both results are set to -1 first, so backing out of the map list leaves it
					// and this form reporting a cancel.
					result_ = -1;
					dialog_ = new global::form.SubForm(TYPE_MAP_LIST);
					dialog_.value1_ = mapGroup.id_;
					dialog_.result_ = -1;
					return Push(dialog_);
				}
			}
			else if (type_ == TYPE_MAP_LIST)
			{
				if (dialog_ != null)
				{
					// A confirmed sortie returns the map id held in the confirmation child's
					// value1_ and sets bgm_ to 54.
					if (dialog_.type_ == TYPE_SYUTUDOU_KAKUNIN)
					{
						if (dialog_.result_ != -1)
						{
							result_ = dialog_.value1_;
							apdat_.bgm_ = 54;
							return Pop();
						}
					}
					else if (dialog_.type_ == TYPE_FRIEND_SENTAKU_LIST)
					{
						if (dialog_.result_ != -1)
						{
							apdat_.editResidents_[3] = dialog_.human_;
						}
						data.MapData mapData = (data.MapData)ary1_.ElementAt(select_);
						dialog_ = new global::form.SubForm(TYPE_SYUTUDOU_KAKUNIN);
						dialog_.value1_ = mapData.id_;
						return Push(dialog_);
					}
					// Children of any other type, such as message dialogs or the stamina prompt,
					// need nothing more than clearing.
					dialog_ = null;
				}
				// The difficulty in select2_ is written to save_.ints[67] on every frame; the
				// stage result branch later reads it back to pick the experience and clear flag.
				apdat_.save_.ints[67] = (SecureInt)select2_;
				if (canvas_.CheckKeyPulse(1048576))
				{
					// A non-zero select3_ means the sortie button was hit. The checks run in
					// order: wait time, then stamina, then whether a leader is needed.
					if (select3_ != 0)
					{
						data.MapData mapData = (data.MapData)ary1_.ElementAt(select_);
						// A waitSecond_ above -1 blocks the sortie, and the message shows the
						// remaining time formatted by GetTimeString.
						if (mapData.waitSecond_ > -1L)
						{
							string str = StringUtil.Replace("还有<0>\n无法出击。", apdat_.GetTimeString(mapData.waitSecond_));
							return Push(MakeDialog(str));
						}
						if (apdat_.GetStamina() < mapData.GetStamina())
						{
							// The stamina prompt is not stored in dialog_, so its answer is not
							// read back by this branch.
							return Push(new global::form.SubForm(TYPE_CONFIRM_STAMINA_KAIHUKU));
						}
						// Maps of type 1, or a team whose slot 3 is already filled, go straight to
						// confirmation; otherwise a friend has to be chosen first.
						if (mapData.type_ == 1 || apdat_.editResidents_[3] != null)
						{
							dialog_ = new global::form.SubForm(TYPE_SYUTUDOU_KAKUNIN);
							dialog_.value1_ = mapData.id_;
							return Push(dialog_);
						}
						else
						{
							dialog_ = new global::form.SubForm(TYPE_FRIEND_SENTAKU_LIST);
							return Push(dialog_);
						}
					}
				}
				else if (apdat_.IsPushSoftLabel(3))
				{
					// Cancelling the map list reports -1 and also sets bgm_ to 54.
					result_ = -1;
					apdat_.bgm_ = 54;
					return Pop();
				}
			}
			else if (type_ == TYPE_CANCEL)
			{
				// Button-row dialog: the 262144 and 65536 keys move select_ cyclically over
				// selectButtons_, and the 1048576 pulse, or key state 64 when Config.DEBUG_CMD is
				// set, returns the chosen index.
				frame_ = (frame_ + 1) % int.MaxValue;
				if (canvas_.CheckKeyRepeat(262144))
				{
					// With 2 buttons, index 1 steps to (1 + 1) % 2 = 0, and stepping back from 0
					// gives (0 - 1 + 2) % 2 = 1.
					select_ = (select_ + 1) % selectButtons_.Length;
				}
				else if (canvas_.CheckKeyRepeat(65536))
				{
					select_ = (select_ - 1 + selectButtons_.Length) % selectButtons_.Length;
				}
				else if (canvas_.CheckKeyPulse(1048576) || (Config.DEBUG_CMD && canvas_.CheckKeyState(64)))
				{
					result_ = select_;
					return Pop();
				}
			}
			else if (type_ == TYPE_CONFIRM_CONTINUE)
			{
				// A ticket-shortage child is simply dismissed. A cancel-confirm child that returns
				// 0 closes this form with the current select_.
				if (dialog_ != null)
				{
					if (dialog_.type_ == TYPE_TICKET_TARINAI)
					{
						dialog_ = null;
					}
					else if (dialog_.type_ == TYPE_CANCEL && dialog_.result_ == 0)
					{
						result_ = select_;
						return Pop();
					}
					dialog_ = null;
				}

				if (canvas_.CheckKeyRepeat(262144))
				{
					select_ = (select_ + 1) % selectButtons_.Length;
				}
				else if (canvas_.CheckKeyRepeat(65536))
				{
					select_ = (select_ - 1 + selectButtons_.Length) % selectButtons_.Length;
				}
				else if (canvas_.CheckKeyPulse(1048576) || (Config.DEBUG_CMD && canvas_.CheckKeyState(64)))
				{
					// Button 0 continues the stage for 150 medals; any other button asks for
					// confirmation through a CANCEL dialog.
					if (select_ == 0)
					{
						if (apdat_.GetMedal() < 150)
						{
							dialog_ = new global::form.SubForm(TYPE_TICKET_TARINAI);
							return Push(dialog_);
						}
						// The CONTINUE form is pushed before the stage is reset; Push's return
						// value is ignored and the branch goes on.
						Push(new global::form.SubForm(TYPE_CONTINUE));
						result_ = select_;
						// HP and MP totals for the stage residents are set back to their maximums.
						apdat_.stageMap_.SetStageResidentsTotalHP(apdat_.stageMap_.GetStageResidentsTotalHPMax());
						apdat_.stageMap_.SetStageResidentsTotalMP(apdat_.stageMap_.GetStageResidentsTotalMPMax());

						// A second_ of -1 is copied unchanged. Any other value is multiplied by 20
						// and 19 is added, so 90 gives 1819.
						if (apdat_.stageMap_.mapData_.second_ == -1)
						{
							apdat_.frmStage_.nokoriSecondFrame_ = apdat_.stageMap_.mapData_.second_;
						}
						else
						{
							apdat_.frmStage_.nokoriSecondFrame_ = apdat_.stageMap_.mapData_.second_ * 20 + 19;
						}
						// Team members that are non-null, of type_ 0 and not IsBunshin are reset
						// to state 0 and placed again. Their target cell comes from the stage's
						// left edge plus a CHARA_POS offset, with j wrapped by the CHARA_POS
						// length.
						for (int j = 0; j < apdat_.editResidents_.Length; j++)
						{
							game.Human human = apdat_.editResidents_[j];
							if (human == null)
							{
								continue;
							}
							if (human.type_ == 0 && !human.IsBunshin())
							{
								human.ChangeState(0);
								int[] cell = apdat_.stageMap_.GetCellLocation(apdat_.stageMap_.GetStageLeft() + game.StageMap.CHARA_POS[j % game.StageMap.CHARA_POS.Length][0], 123 + game.StageMap.CHARA_POS[j % game.StageMap.CHARA_POS.Length][1]);
								int[] pos = apdat_.stageMap_.GetCellCenter(cell[0], cell[1]);
								// The start x is the cell centre minus the CHARA_POS x offset,
								// minus half of any game width beyond 240 and minus the body
								// width; the queued move then takes the human to the cell centre,
								// and the state command adds 16.
								human.x_ = pos[0] - game.StageMap.CHARA_POS[j][0] - (view_.GetGameWidth() - 240) / 2 - human.GetCharacter().GetBodyWidth();
								human.y_ = pos[1];
								human.AddCommandFlagOn(1024);
								human.AddCommandMove2(pos[0], pos[1], 0);
								human.AddCommandState(16);
								human.UpdateAttackMotion(false, false, false, -1);
							}
						}
						// Only enemies of the current stage index that still have HP above 0 get
						// their frame, script and state reset.
						java.util.Vector<game.Human> enemys = apdat_.stageMap_.stageEnemies_.ElementAt(apdat_.stageMap_.stageIndex_);
						for (int m = 0; m < enemys.Size(); m++)
						{
							game.Human enemy = enemys.ElementAt(m);
							if (enemy.GetHp() > 0)
							{
								enemy.frame_ = 0;
								enemy.ClearScript();
								enemy.ChangeState(16);
							}
						}
						// Humans in battleHumans_ that are not of type_ 0 are skipped; the rest
						// lose items whose effect is KOUKATYPE_PIYOPIYO or KOUKATYPE_DOKU.
						for (int n = 0; n < apdat_.battleHumans_.Size(); n++)
						{
							game.Human human = apdat_.battleHumans_.ElementAt(n);
							if (human.type_ != 0)
							{
								continue;
							}
							human.RemoveStageItemByItemKouka(data.StageItemData.KOUKATYPE_PIYOPIYO);
							human.RemoveStageItemByItemKouka(data.StageItemData.KOUKATYPE_DOKU);
						}
						// All bullets are cleared, then the 150 medals are charged and the
						// continue counter in save_.ints[64] is raised, clamped by ClampMax.
						apdat_.stageMap_.ballets_.RemoveAllElements();
						apdat_.SubMedal(150);
						apdat_.save_.ints[64] = (SecureInt)AppData.ClampMax((int)apdat_.save_.ints[64] + 1, int.MaxValue);
						return Pop();
					}
					else
					{
						dialog_ = new global::form.SubForm(TYPE_CANCEL);
						return Push(dialog_);
					}
				}
			}
			else if (type_ == TYPE_CONTINUE)
			{
				if (canvas_.CheckKeyPulse(1048576) || (Config.DEBUG_CMD && canvas_.CheckKeyState(64)))
				{
					return Pop();
				}
			}
			else if (type_ == TYPE_TICKET_TARINAI)
			{
				// Ticket-shortage dialog: button 0 opens BillingForm(2) on top and keeps this
				// dialog, while other buttons close it with -1.
				if (canvas_.CheckKeyRepeat(262144))
				{
					select_ = (select_ + 1) % selectButtons_.Length;
				}
				else if (canvas_.CheckKeyRepeat(65536))
				{
					select_ = (select_ - 1 + selectButtons_.Length) % selectButtons_.Length;
				}
				else if (canvas_.CheckKeyPulse(1048576) || (Config.DEBUG_CMD && canvas_.CheckKeyState(64)))
				{
					if (select_ == 0)
					{
						return Push(new system.form.BillingForm(2));
					}
					else
					{
						result_ = -1;
						return Pop();
					}
				}
			}
			else if (type_ == TYPE_CONFIRM_STAMINA_KAIHUKU)
			{
				// Stamina refill for 100 medals. Without enough medals the ticket-shortage form is
				// pushed and this dialog stays open.
				frame_ = (frame_ + 1) % int.MaxValue;
				if (canvas_.CheckKeyRepeat(262144))
				{
					select_ = (select_ + 1) % selectButtons_.Length;
				}
				else if (canvas_.CheckKeyRepeat(65536))
				{
					select_ = (select_ - 1 + selectButtons_.Length) % selectButtons_.Length;
				}
				else if (canvas_.CheckKeyPulse(1048576) || (Config.DEBUG_CMD && canvas_.CheckKeyState(64)))
				{
					if (select_ == 0)
					{
						if (apdat_.GetMedal() < 100)
						{
							return Push(new global::form.SubForm(TYPE_TICKET_TARINAI));
						}
						// After paying, stamina is filled to GetStaminaMax, save_.ints[18] is
						// reset, counter save_.ints[65] is raised and SaveAll stores everything
						// before the result form is pushed.
						apdat_.SubMedal(100);
						apdat_.AddStamina(apdat_.GetStaminaMax());
						apdat_.save_.ints[18] = new SecureInt(0);
						apdat_.save_.ints[65] = (SecureInt)AppData.ClampMax((int)apdat_.save_.ints[65] + 1, int.MaxValue);
						system.BririlinService.GetInstance().SaveAll();
						Push(new global::form.SubForm(TYPE_STAMINA_KAIHUKU));
					}
					// Runs for either button, so button 0 closes with 0 after paying and other
					// buttons close without any change.
					result_ = select_;
					return Pop();
				}
			}
			else if (type_ == TYPE_STAMINA_KAIHUKU)
			{
				if (canvas_.CheckKeyPulse(1048576))
				{
					return Pop();
				}
			}
			else if (type_ == TYPE_HONBU_LEVEL_UP)
			{
				if (canvas_.CheckKeyPulse(1048576))
				{
					return Pop();
				}
			}
			else if (type_ == TYPE_CONFIRM_RESIDENT_BOX_KAKUTYOU)
			{
				// Resident box expansion for 800 medals: AddResidentBox(6) is called, counter
				// save_.ints[66] is raised and the game is saved. Saving comes after the result
				// form is pushed in this branch.
				frame_ = (frame_ + 1) % int.MaxValue;
				if (canvas_.CheckKeyRepeat(262144))
				{
					select_ = (select_ + 1) % selectButtons_.Length;
				}
				else if (canvas_.CheckKeyRepeat(65536))
				{
					select_ = (select_ - 1 + selectButtons_.Length) % selectButtons_.Length;
				}
				else if (canvas_.CheckKeyPulse(1048576))
				{
					if (select_ == 0)
					{
						if (apdat_.GetMedal() < 800)
						{
							return Push(new global::form.SubForm(TYPE_TICKET_TARINAI));
						}
						apdat_.SubMedal(800);
						apdat_.AddResidentBox(6);
						Push(new global::form.SubForm(TYPE_RESIDENT_BOX_KAKUTYOU));
						apdat_.save_.ints[66] = (SecureInt)AppData.ClampMax((int)apdat_.save_.ints[66] + 1, int.MaxValue);
						system.BririlinService.GetInstance().SaveAll();
					}
					result_ = select_;
					return Pop();
				}
			}
			else if (type_ == TYPE_RESIDENT_BOX_KAKUTYOU)
			{
				if (canvas_.CheckKeyPulse(1048576) || (Config.DEBUG_CMD && canvas_.CheckKeyState(64)))
				{
					return Pop();
				}
			}
			else if (type_ == TYPE_RESIDENT_BOX_TARINAI)
			{
				// Box-full dialog: value1_ is the number of free places needed. After any child
				// returns, the dialog closes once the limit minus the resident count is at least
				// value1_; with a limit of 60, 57 residents and value1_ 3, 3 <= 3 closes it.
				if (dialog_ != null)
				{
					if (value1_ <= apdat_.GetResidentLimitNum() - apdat_.residents_.Size())
					{
						return Pop();
					}
					dialog_ = null;
				}
				if (canvas_.CheckKeyRepeat(262144))
				{
					select_ = (select_ + 1) % selectButtons_.Length;
				}
				else if (canvas_.CheckKeyRepeat(65536))
				{
					select_ = (select_ - 1 + selectButtons_.Length) % selectButtons_.Length;
				}
				else if (canvas_.CheckKeyPulse(1048576) || (Config.DEBUG_CMD && canvas_.CheckKeyState(64)))
				{
					// Button 0 checks the 800 medals before asking for confirmation, button 1
					// opens fusion and button 2 opens the sell list with no selection.
					if (select_ == 0)
					{
						if (apdat_.GetMedal() < 800)
						{
							return Push(new global::form.SubForm(TYPE_TICKET_TARINAI));
						}
						dialog_ = new global::form.SubForm(TYPE_CONFIRM_RESIDENT_BOX_KAKUTYOU);
						return Push(dialog_);
					}
					else if (select_ == 1)
					{
						dialog_ = new global::form.SubForm(TYPE_RESIDENT_GOUSEI);
						return Push(dialog_);
					}
					else if (select_ == 2)
					{
						dialog_ = new global::form.SubForm(TYPE_RESIDENT_CELL_LIST);
						dialog_.select_ = -1;
						return Push(dialog_);
					}
					return Push(dialog_);
				}
			}
			else if (type_ == TYPE_EDIT_TEAM)
			{
				// Event 15 runs once, after events 10 and 12 have both run.
				if (!apdat_.CheckAlreadyEvent(15) && apdat_.CheckAlreadyEvent(10) && apdat_.CheckAlreadyEvent(12))
				{
					apdat_.ExecEvent(15, null, null);
				}
				if (dialog_ != null)
				{
					// The resident list returns an index into apdat_.residents_, while the friend
					// list hands back the human itself in human_.
					if (dialog_.type_ == TYPE_RESIDENT_LIST && dialog_.result_ != -1)
					{
						apdat_.editResidents_[select_] = apdat_.residents_.ElementAt(dialog_.result_);
					}
					else if (dialog_.type_ == TYPE_FRIEND_LIST && dialog_.result_ != -1)
					{
						apdat_.editResidents_[select_] = dialog_.human_;
					}
					else if (dialog_.type_ == TYPE_EDIT_ITEM && dialog_.result_ != -1)
					{
						// When slot select3_ already holds an item, that item gets its stock back
						// and is removed. The new item, looked up by the id returned from the edit
						// list, is appended at the end and loses one unit of stock.
						if (select3_ < apdat_.editStageItem_.Size())
						{
							data.StageItemData oldItemData = (data.StageItemData)apdat_.editStageItem_.ElementAt(select3_);
							oldItemData.AddStock(1);
							apdat_.editStageItem_.RemoveElementAt(select3_);
						}
						data.StageItemData itemData = (data.StageItemData)apdat_.stageItemData_[dialog_.result_];
						apdat_.editStageItem_.AddElement(itemData);
						itemData.SubStock(1);
					}
					dialog_ = null;
				}
				if (canvas_.CheckKeyPulse(1048576))
				{
					// select2_ holds a button other than the team grid, and -1 means no such
					// button. 1000 fills the item list automatically, and a value of 100 or more
					// edits item slot select2_ - 100.
					if (select2_ != -1)
					{
						if (select2_ == 1000)
						{
							select2_ = -1;
							// The items already listed are counted first. An item with both
							// effects adds to both counts here, but in the fill loops below it
							// only counts for the kind being added.
							int mpItemCount = 0;
							int hpItemCount = 0;
							for (int j = 0; j < apdat_.editStageItem_.Size(); j++)
							{
								data.StageItemData itemData = (data.StageItemData)apdat_.editStageItem_.ElementAt(j);
								if (itemData.CheckItemKouka(data.StageItemData.KOUKATYPE_MP_KOTEI))
								{
									mpItemCount++;
								}
								if (itemData.CheckItemKouka(data.StageItemData.KOUKATYPE_HP_KOTEI))
								{
									hpItemCount++;
								}
							}
							// Item data is scanned from the highest index down, adding MP_KOTEI
							// items until there are 2 of them or 5 items in all. With an empty
							// list, an item at index 40 with stock 1 and one at index 20 with
							// stock 3, one of each is added and mpItemCount becomes 2.
							for (int idx = apdat_.stageItemData_.Length - 1; idx >= 0; idx--)
							{
								data.StageItemData stageItemData = apdat_.stageItemData_[idx];
								if (stageItemData == null)
								{
									continue;
								}
								if (!stageItemData.CheckItemKouka(data.StageItemData.KOUKATYPE_MP_KOTEI))
								{
									continue;
								}
								if (stageItemData.GetStock() <= 0)
								{
									continue;
								}
								while (stageItemData.GetStock() > 0 && mpItemCount < 2 && apdat_.editStageItem_.Size() < 5)
								{
									apdat_.editStageItem_.AddElement(stageItemData);
									stageItemData.SubStock(1);
									mpItemCount++;
								}
								// The scan stops early only when both the MP count and the list
								// size have reached their limits.
								if (mpItemCount >= 2 && apdat_.editStageItem_.Size() >= 5)
								{
									break;
								}
							}
							// The same fill is repeated for HP_KOTEI items, with the limit of 5
							// shared with the MP items already added.
							for (int i = apdat_.stageItemData_.Length - 1; i >= 0; i--)
							{
								data.StageItemData stageItemData = apdat_.stageItemData_[i];
								if (stageItemData == null)
								{
									continue;
								}
								if (!stageItemData.CheckItemKouka(data.StageItemData.KOUKATYPE_HP_KOTEI))
								{
									continue;
								}
								if (stageItemData.GetStock() <= 0)
								{
									continue;
								}
								while (stageItemData.GetStock() > 0 && hpItemCount < 2 && apdat_.editStageItem_.Size() < 5)
								{
									apdat_.editStageItem_.AddElement(stageItemData);
									stageItemData.SubStock(1);
									hpItemCount++;
								}
								if (hpItemCount >= 2 && apdat_.editStageItem_.Size() >= 5)
								{
									break;
								}
							}
						}
						else
						{
							int oldSelect = select2_;
							select2_ = -1;
							if (oldSelect >= 100)
							{
								select3_ = oldSelect - 100;
								dialog_ = new global::form.SubForm(TYPE_EDIT_ITEM);
								return Push(dialog_);
							}
						}
					}
					else
					{
						// Slot 3 opens the friend list with its current occupant and value1_ 1.
						// Other slots open the resident list with ary2_ holding the humans in the
						// other slots, which that list refuses to return.
						if (select_ == 3)
						{
							dialog_ = new global::form.SubForm(TYPE_FRIEND_LIST);
							dialog_.human_ = apdat_.editResidents_[select_];
							dialog_.value1_ = 1;
							return Push(dialog_);
						}
						else
						{
							dialog_ = new global::form.SubForm(TYPE_RESIDENT_LIST);
							java.util.Vector list = new java.util.Vector();
							for (int i = 0; i < apdat_.editResidents_.Length; i++)
							{
								if (apdat_.editResidents_[i] != null && i != select_)
								{
									list.AddElement(apdat_.editResidents_[i]);
								}
							}
							dialog_.ary2_ = list;
							dialog_.human_ = apdat_.editResidents_[select_];
							return Push(dialog_);
						}
					}
				}
				// Leaving needs at least one team member; the loop only checks whether any slot is
				// filled. Soft label 3 closes this form and soft label 30 closes every sub form.
				if (apdat_.IsPushSoftLabel(3) || apdat_.IsPushSoftLabel(30))
				{
					game.Human human = null;
					for (int j = 0; j < apdat_.editResidents_.Length; j++)
					{
						if (apdat_.editResidents_[j] != null)
						{
							human = apdat_.editResidents_[j];
						}
					}
					if (human == null)
					{
						return Push(MakeDialog("请选择要使用的斗士"));
					}
					if (apdat_.IsPushSoftLabel(3))
					{
						return Pop();
					}
					else
					{
						PopAllSubForms();
						return true;
					}
				}
			}
			else if (type_ == TYPE_SYUTUDOU_KAKUNIN)
			{
				// Events 53 and 54 each run once, as soon as any team member reports IsZehhutyou
				// or IsZekkoutyou.
				if (!apdat_.CheckAlreadyEvent(53))
				{
					for (int j = 0; j < apdat_.editResidents_.Length; j++)
					{
						if (apdat_.editResidents_[j] == null)
						{
							continue;
						}
						if (apdat_.editResidents_[j].IsZehhutyou())
						{
							apdat_.ExecEvent(53, null, null);
							break;
						}
					}
				}
				if (!apdat_.CheckAlreadyEvent(54))
				{
					for (int j = 0; j < apdat_.editResidents_.Length; j++)
					{
						if (apdat_.editResidents_[j] == null)
						{
							continue;
						}
						if (apdat_.editResidents_[j].IsZekkoutyou())
						{
							apdat_.ExecEvent(54, null, null);
							break;
						}
					}
				}
				// friendForm_ is set only when the sortie form is pushed below, so finding it
				// non-null means that form has returned. The map's stamina cost is deducted and
				// the form closes with 0.
				if (friendForm_ != null)
				{
					friendForm_ = null;
					data.MapData mapData = apdat_.mapData_[value1_];
					apdat_.SubStamina(mapData.GetStamina());
					result_ = 0;
					return Pop();
				}
				else if (dialog_ != null)
				{
					if (dialog_.type_ == TYPE_RESIDENT_LIST)
					{
						if (dialog_.result_ != -1)
						{
							apdat_.editResidents_[select_] = apdat_.residents_.ElementAt(dialog_.result_);
						}
					}
					else if (dialog_.type_ == TYPE_EDIT_ITEM)
					{
						// The item slot is replaced the same way as in the team editor: the old
						// item gets its stock back and is removed, and the new one is appended and
						// loses one unit.
						if (dialog_.result_ != -1)
						{
							if (select3_ < apdat_.editStageItem_.Size())
							{
								data.StageItemData oldItemData = (data.StageItemData)apdat_.editStageItem_.ElementAt(select3_);
								oldItemData.AddStock(1);
								apdat_.editStageItem_.RemoveElementAt(select3_);
							}
							data.StageItemData itemData = (data.StageItemData)apdat_.stageItemData_[dialog_.result_];
							apdat_.editStageItem_.AddElement(itemData);
							itemData.SubStock(1);
						}
					}
					else if (dialog_.type_ == TYPE_FRIEND_SENTAKU_LIST)
					{
						// A friend picked for the leader slot is stored at select_, which is 3
						// when this child is opened.
						if (dialog_.result_ != -1)
						{
							apdat_.editResidents_[select_] = dialog_.human_;
						}
					}
					dialog_ = null;
				}
				// Button handling matches the team editor, including the automatic item fill,
				// except for the friend picker and the sortie start below.
				if (canvas_.CheckKeyPulse(1048576))
				{
					if (select2_ != -1)
					{
						if (select2_ == 1000)
						{
							// The automatic fill works as in the team editor: up to 2 MP_KOTEI and
							// 2 HP_KOTEI items, and 5 items at most.
							select2_ = -1;
							int mpItemCount = 0;
							int hpItemCount = 0;
							for (int j = 0; j < apdat_.editStageItem_.Size(); j++)
							{
								data.StageItemData itemData = (data.StageItemData)apdat_.editStageItem_.ElementAt(j);
								if (itemData.CheckItemKouka(data.StageItemData.KOUKATYPE_MP_KOTEI))
								{
									mpItemCount++;
								}
								if (itemData.CheckItemKouka(data.StageItemData.KOUKATYPE_HP_KOTEI))
								{
									hpItemCount++;
								}
							}
							for (int i = apdat_.stageItemData_.Length - 1; i >= 0; i--)
							{
								data.StageItemData stageItemData = apdat_.stageItemData_[i];
								if (stageItemData == null)
								{
									continue;
								}
								if (!stageItemData.CheckItemKouka(data.StageItemData.KOUKATYPE_MP_KOTEI))
								{
									continue;
								}
								if (stageItemData.GetStock() <= 0)
								{
									continue;
								}
								while (stageItemData.GetStock() > 0 && mpItemCount < 2 && apdat_.editStageItem_.Size() < 5)
								{
									apdat_.editStageItem_.AddElement(stageItemData);
									stageItemData.SubStock(1);
									mpItemCount++;
								}
								if (mpItemCount >= 2 && apdat_.editStageItem_.Size() >= 5)
								{
									break;
								}
							}
							for (int i = apdat_.stageItemData_.Length - 1; i >= 0; i--)
							{
								data.StageItemData stageItemData = apdat_.stageItemData_[i];
								if (stageItemData == null)
								{
									continue;
								}
								if (!stageItemData.CheckItemKouka(data.StageItemData.KOUKATYPE_HP_KOTEI))
								{
									continue;
								}
								if (stageItemData.GetStock() <= 0)
								{
									continue;
								}
								while (stageItemData.GetStock() > 0 && hpItemCount < 2 && apdat_.editStageItem_.Size() < 5)
								{
									apdat_.editStageItem_.AddElement(stageItemData);
									stageItemData.SubStock(1);
									hpItemCount++;
								}
								if (hpItemCount >= 2 && apdat_.editStageItem_.Size() >= 5)
								{
									break;
								}
							}
						}
						else
						{
							// A select2_ below 100 that is neither -1 nor 1000 starts the sortie.
							// The leader in slot 3 is added to apdat_.humans_ if GetHuman cannot
							// find its id, then the game is saved and the ready form is pushed and
							// kept in friendForm_.
							int oldSelect = select2_;
							select2_ = -1;
							if (oldSelect >= 100)
							{
								select3_ = oldSelect - 100;
								dialog_ = new global::form.SubForm(TYPE_EDIT_ITEM);
								return Push(dialog_);
							}
							if (apdat_.editResidents_[3] != null && apdat_.GetHuman(apdat_.editResidents_[3].id_) == null)
							{
								apdat_.humans_.Add(apdat_.editResidents_[3]);
							}
							system.BririlinService.GetInstance().SaveAll();
							friendForm_ = new system.form.FriendForm(system.form.FriendForm.TYPE_READY);
							return Push(friendForm_);
						}
					}
					else
					{
						// Here slot 3 opens the friend picker that FRIEND_SENTAKU_LIST provides,
						// whose result is stored in the block above.
						if (select_ == 3)
						{
							dialog_ = new global::form.SubForm(TYPE_FRIEND_SENTAKU_LIST);
							return Push(dialog_);
						}
						else
						{
							dialog_ = new global::form.SubForm(TYPE_RESIDENT_LIST);
							java.util.Vector list = new java.util.Vector();
							for (int i = 0; i < apdat_.editResidents_.Length; i++)
							{
								if (apdat_.editResidents_[i] != null && i != select_)
								{
									list.AddElement(apdat_.editResidents_[i]);
								}
							}
							dialog_.ary2_ = list;
							dialog_.human_ = apdat_.editResidents_[select_];
							return Push(dialog_);
						}
					}
				}
				// Both exits clear slot 3, so a friend chosen on this screen is dropped when the
				// player backs out.
				if (apdat_.IsPushSoftLabel(30))
				{
					apdat_.editResidents_[3] = null;
					PopAllSubForms();
					return true;
				}
				else if (apdat_.IsPushSoftLabel(3))
				{
					apdat_.editResidents_[3] = null;
					return Pop();
				}
			}
			else if (type_ == TYPE_SAKUSEN_LIST)
			{
				// Tactics list: each press stores select_ in save_.ints[27]. When that value is 3,
				// the keys change the per-member settings kept in save_.ints.
				if (canvas_.CheckKeyPulse(1048576))
				{
					apdat_.save_.ints[27] = (SecureInt)select_;
				}
				if ((int)apdat_.save_.ints[27] == 3)
				{
					// n = select2_ / 100 picks the entry and the parity of select2_ picks the
					// array. Both key codes apply the same change: even values step save_.ints[29
					// + n] down and odd values step save_.ints[33 + n] up, inside 0 to 2. With
					// select2_ 201 and a value of 2, (2 + 1 + 3) % 3 = 0 is stored in
					// save_.ints[35].
					int expandindex = select2_ / 100;
					if (canvas_.CheckKeyRepeat(65536))
					{
						if (select2_ % 2 == 0)
						{
							apdat_.save_.ints[29 + expandindex] = (SecureInt)(((int)apdat_.save_.ints[29 + expandindex] - 1 + 3) % 3);
						}
						else
						{
							apdat_.save_.ints[33 + expandindex] = (SecureInt)(((int)apdat_.save_.ints[33 + expandindex] + 1 + 3) % 3);
						}
					}
					else if (canvas_.CheckKeyRepeat(262144))
					{
						if (select2_ % 2 == 0)
						{
							apdat_.save_.ints[29 + expandindex] = (SecureInt)(((int)apdat_.save_.ints[29 + expandindex] - 1 + 3) % 3);
						}
						else
						{
							apdat_.save_.ints[33 + expandindex] = (SecureInt)(((int)apdat_.save_.ints[33 + expandindex] + 1 + 3) % 3);
						}
					}
				}
				if (apdat_.IsPushSoftLabel(3))
				{
					// value1_ holds the setting from when the list opened. If it changed, battle
					// residents that are neither using a skill nor attacking lose their locked
					// target and current target.
					if (value1_ != (int)apdat_.save_.ints[27])
					{
						java.util.Vector<game.Human> members = apdat_.GetBattleResidentList();
						for (int k = 0; k < members.Size(); k++)
						{
							game.Human human = members.ElementAt(k);
							if (human.IsSkill())
							{
								continue;
							}
							if (human.IsAttackState())
							{
								continue;
							}
							human.LockTarget(null);
							human.SetTarget(null);
						}
					}
					result_ = -1;
					return Pop();
				}
			}
			else if (type_ == TYPE_RESIDENT_LIST || type_ == TYPE_RESIDENT_CELL_LIST || type_ == TYPE_NOURYOKU_SYUUTOKU_RESIDENT_LIST || type_ == TYPE_ITEM_RESIDENT_LIST || type_ == TYPE_SYUGYOU_RESIDENT_LIST || type_ == TYPE_GOUSEI_RESIDENT_LIST || type_ == TYPE_RESIDENT_RECYCLE_LIST || type_ == TYPE_RESIDENT_LIST_SKILL_RESET || type_ == TYPE_RESIDENT_LIST_NOURYOKU_RESET)
			{
				// Shared resident list for nine types: ary3_ is the list shown, ary2_ holds either
				// humans that are refused or the humans being selected, depending on the type,
				// value1_ is the sort key and value2_ the mode: 0 pick, 1 info, 2 reset.
				if (dialog_ != null)
				{
					if (dialog_.type_ == TYPE_TERM_LIST)
					{
						// A sort key picked in the term list resorts ary3_. Except for the sell,
						// Syugyou and recycle lists, the first entry of ary2_ stays first while
						// the rest are sorted: with A, C, B and head A, the order becomes A, then
						// C and B sorted.
						if (dialog_.result_ != -1)
						{
							value1_ = dialog_.result_;
							ary3_ = apdat_.SortResidentList(ary3_, value1_);
							if (ary2_.Size() > 0)
							{
								if (type_ != TYPE_RESIDENT_CELL_LIST && type_ != TYPE_SYUGYOU_RESIDENT_LIST && type_ != TYPE_RESIDENT_RECYCLE_LIST)
								{
									object head = ary2_.FirstElement();
									ary2_.RemoveElementAt(0);
									ary2_ = apdat_.SortResidentList(ary2_, value1_);
									ary2_.InsertElementAt(head, 0);
								}
							}
						}
					}
					else if (dialog_.type_ == TYPE_RESIDENT_INFO)
					{
						// Paging inside the info or ability-learning view moves the cursor here to
						// the human last shown there.
						select_ = dialog_.page_;
					}
					else if (dialog_.type_ == TYPE_NOURYOKU_SYUUTOKU_RESIDENT_LIST)
					{
						select_ = dialog_.page_;
					}
					else if (dialog_.type_ == TYPE_CONFIRM_CELL)
					{
						// A sale confirmed with 0 removes every selected human from the game and
						// from ary3_, pays the sum of their prices (100 and 250 give 350), clears
						// the selection and plays sound 36.
						if (dialog_.result_ == 0)
						{
							int total = 0;
							for (int j = 0; j < ary2_.Size(); j++)
							{
								game.Human human = (game.Human)ary2_.ElementAt(j);
								total += human.GetPrice();
								apdat_.RemoveHuman(human);
								ary3_.RemoveElement(human);
							}
							apdat_.AddMoney(total);
							ary2_.RemoveAllElements();
							apdat_.PlaySe(36);
						}
					}
					else if (type_ == TYPE_RESIDENT_RECYCLE_LIST)
					{
						if (dialog_.result_ == 0)
						{
							result_ = 1;
							return Pop();
						}
					}
					else if (type_ == TYPE_RESIDENT_LIST_SKILL_RESET)
					{
						if (dialog_.result_ == 0)
						{
							game.Human human = (game.Human)ary3_.ElementAt(select_);
							result_ = apdat_.residents_.IndexOf(human);
							return Pop();
						}
					}
					else if (type_ == TYPE_RESIDENT_LIST_NOURYOKU_RESET)
					{
						if (dialog_.result_ == 0)
						{
							game.Human human = (game.Human)ary3_.ElementAt(select_);
							result_ = apdat_.residents_.IndexOf(human);
							return Pop();
						}
					}
					dialog_ = null;
				}
				if (canvas_.CheckKeyPulse(1048576))
				{
					// select2_ 2 is the confirm button and 3 the clear button, which only empties
					// the selection on the sell list; any other value falls to the mode given by
					// value2_.
					if (select2_ == 2)
					{
						select2_ = 0;
						if (type_ == TYPE_RESIDENT_CELL_LIST)
						{
							// The sale confirmation gets the selection and its total price, and
							// its answer is handled in the block above.
							if (ary2_.Size() > 0)
							{
								dialog_ = new global::form.SubForm(TYPE_CONFIRM_CELL);
								dialog_.ary1_ = ary2_;
								int total = 0;
								for (int j = 0; j < ary2_.Size(); j++)
								{
									game.Human human = (game.Human)ary2_.ElementAt(j);
									total += human.GetPrice();
								}
								dialog_.value1_ = total;
								return Push(dialog_);
							}
							else
							{
								return Push(MakeDialog("没有选择斗士"));
							}
						}
						else if (type_ == TYPE_SYUGYOU_RESIDENT_LIST)
						{
							if (ary2_.Size() > 0)
							{
								result_ = 1;
								return Pop();
							}
							else
							{
								return Push(MakeDialog("没有选择斗士"));
							}
						}
						else if (type_ == TYPE_RESIDENT_RECYCLE_LIST)
						{
							// The recycle exchange needs exactly
							// RECYCLE_KOUKAN_TERM_VALUE[value3_] humans. With a requirement of 3
							// and 1 selected, diff is 2 and the message shows 2.
							int diff = AppData.RECYCLE_KOUKAN_TERM_VALUE[value3_] - ary2_.Size();
							if (diff > 0)
							{
								string str = StringUtil.Replace("请再选择★3.5以上的斗士\n<co=25,85,255><0>人</co>", java.lang.JString.ValueOf(diff));
								return Push(MakeDialog(str));
							}
							else
							{
								dialog_ = MakeDialog("要交换吗？", BUTTONSTR_HAI_IIE);
								return Push(dialog_);
							}
						}
					}
					else if (select2_ == 3)
					{
						select2_ = 0;
						if (type_ == TYPE_RESIDENT_CELL_LIST)
						{
							ary2_.RemoveAllElements();
						}
					}
					else if (value2_ == 0)
					{
						// Pick mode: each check pushes a message and leaves the selection
						// unchanged, so the first check that fails decides which message is shown.
						if (select_ >= 0 && select_ < ary3_.Size())
						{
							game.Human human = (game.Human)ary3_.ElementAt(select_);
							if (type_ == TYPE_NOURYOKU_SYUUTOKU_RESIDENT_LIST || type_ == TYPE_SYUGYOU_RESIDENT_LIST)
							{
								if (apdat_.GetBattleResidentIndex(human) != -1)
								{
									return Push(MakeDialog("出击的斗士\n无法选择。"));
								}
							}
							if (type_ == TYPE_RESIDENT_CELL_LIST || type_ == TYPE_NOURYOKU_SYUUTOKU_RESIDENT_LIST || type_ == TYPE_SYUGYOU_RESIDENT_LIST)
							{
								if (apdat_.IsSyugyouHuman(human))
								{
									return Push(MakeDialog("修行中的斗士\n无法选择。"));
								}
							}
							if (type_ == TYPE_RESIDENT_LIST && value2_ == 0 && apdat_.IsSyugyouHuman(human))
							{
								return Push(MakeDialog("修行中的斗士\n无法选择。"));
							}
							if (type_ == TYPE_RESIDENT_CELL_LIST || type_ == TYPE_RESIDENT_RECYCLE_LIST)
							{
								if (apdat_.IsBattleMember(human))
								{
									return Push(MakeDialog("出击的斗士\n无法出售。"));
								}
							}
							if (type_ == TYPE_RESIDENT_CELL_LIST || type_ == TYPE_NOURYOKU_SYUUTOKU_RESIDENT_LIST || type_ == TYPE_SYUGYOU_RESIDENT_LIST || type_ == TYPE_RESIDENT_RECYCLE_LIST)
							{
								if (human.favorite_)
								{
									return Push(MakeDialog("中意登录的斗士\n无法出售。"));
								}
							}
							if (type_ == TYPE_NOURYOKU_SYUUTOKU_RESIDENT_LIST && ary1_.Contains(human))
							{
								return Push(MakeDialog("选择学习能力的斗士。"));
							}
							// The count limits apply only when adding a human: 3 for Syugyou, 10
							// for selling, the exchange requirement for recycling. A human already
							// in ary2_ can still be removed.
							if (type_ == TYPE_SYUGYOU_RESIDENT_LIST && ary2_.Size() >= 3 && ary2_.IndexOf(human) == -1)
							{
								return Push(MakeDialog(StringUtil.Replace("最多可以选择\n<0>人。", java.lang.JString.ValueOf(3))));
							}
							if (type_ == TYPE_RESIDENT_CELL_LIST && ary2_.Size() >= 10 && ary2_.IndexOf(human) == -1)
							{
								return Push(MakeDialog(StringUtil.Replace("最多可以选择\n<0>人。", java.lang.JString.ValueOf(10))));
							}
							if (type_ == TYPE_RESIDENT_RECYCLE_LIST && ary2_.Size() >= AppData.RECYCLE_KOUKAN_TERM_VALUE[value3_] && ary2_.IndexOf(human) == -1)
							{
								return Push(MakeDialog("无法再选择了"));
							}
							if (type_ == TYPE_RESIDENT_RECYCLE_LIST && !human.GetCharacter().IsRare())
							{
								return Push(MakeDialog("请选择★3.5以上的\n斗士。"));
							}
							if (type_ == TYPE_GOUSEI_RESIDENT_LIST && ary2_.IndexOf(human) != -1)
							{
								dialog_ = MakeDialog("无法选择");
								return Push(dialog_);
							}
							if (type_ == TYPE_RESIDENT_LIST && ary2_.IndexOf(human) != -1)
							{
								dialog_ = MakeDialog("无法选择");
								return Push(dialog_);
							}
							// These three types toggle membership in ary2_ and keep the list open;
							// the others return the human's index in apdat_.residents_ rather than
							// in the sorted ary3_.
							if (type_ == TYPE_RESIDENT_CELL_LIST || type_ == TYPE_SYUGYOU_RESIDENT_LIST || type_ == TYPE_RESIDENT_RECYCLE_LIST)
							{
								if (ary2_.IndexOf(human) != -1)
								{
									ary2_.RemoveElement(human);
								}
								else
								{
									ary2_.AddElement(human);
								}
							}
							else
							{
								result_ = apdat_.residents_.IndexOf(human);
								return Pop();
							}
						}
					}
					else if (value2_ == 1)
					{
						// Info mode opens RESIDENT_INFO over the whole ary3_, starting on the
						// selected human; its page_ comes back through the block above.
						game.Human human = (game.Human)ary3_.ElementAt(select_);
						if (human != null)
						{
							SubForm sub = new SubForm(TYPE_RESIDENT_INFO);
							sub.ary1_ = ary3_;
							sub.human_ = (game.Human)ary3_.ElementAt(select_);
							sub.page_ = select_;
							return Push(sub);
						}
					}
					else if (value2_ == 2)
					{
						if (select_ >= 0 && select_ < ary3_.Size())
						{
							game.Human human = (game.Human)ary3_.ElementAt(select_);
							int skillMax = 0;
							if (type_ == TYPE_RESIDENT_LIST_SKILL_RESET)
							{
								// The first skill is kept by the reset, so skill_.Size() - 1
								// skills can be returned; if that is 0 there is nothing to reset.
								skillMax = human.skill_.Size() - 1;
								if (skillMax == 0)
								{
									return Push(MakeDialog("没有使用道具学会的\n技能"));
								}
								string str = StringUtil.Replace("要让选中的斗士的\n<co=25,85,255><0>个</co>技能变回道具吗？", java.lang.JString.ValueOf(skillMax));
								dialog_ = MakeDialog(str, BUTTONSTR_HAI_IIE);
								return Push(dialog_);
							}
							else if (type_ == TYPE_RESIDENT_LIST_NOURYOKU_RESET)
							{
								// Abilities whose id appears in column 1 of the kosei table are
								// not counted. With kosei ids 4 and 9 and a human holding 4, 9 and
								// 12, the count is 1.
								data.KoseiData kosei = human.GetKosei();
								for (int i = 0; i < human.nouryoku_.Size(); i++)
								{
									game.Nouryoku nouryoku = human.nouryoku_.ElementAt(i);
									data.NouryokuData nouryokuData = nouryoku.GetData();
									bool isKosei = false;
									for (int j = 0; j < kosei.nouryoku_.Length; j++)
									{
										if (kosei.nouryoku_[j][1] == nouryokuData.id_)
										{
											isKosei = true;
											break;
										}
									}
									if (!isKosei)
									{
										skillMax++;
									}
								}
								if (skillMax == 0)
								{
									return Push(MakeDialog("没有使用道具学会的\n技能"));
								}
								string str = StringUtil.Replace("要让选中的斗士的\n<co=25,85,255><0>个</co>能力变回道具吗？", java.lang.JString.ValueOf(skillMax));
								dialog_ = MakeDialog(str, BUTTONSTR_HAI_IIE);
								return Push(dialog_);
							}
							// Reached only for other types in mode 2, which return the index
							// without any question.
							result_ = apdat_.residents_.IndexOf(human);
							return Pop();
						}
					}
					// Any confirm press that did not leave this frame resets select2_ to -1.
					select2_ = -1;
				}
				else if (apdat_.IsPushSoftLabel(32))
				{
					// Soft label 32 opens the sort chooser with the current sort key already
					// selected.
					select2_ = 0;
					dialog_ = new global::form.SubForm(TYPE_TERM_LIST);
					dialog_.text_ = "斗士的排序";
					dialog_.text2_ = TEXT_EDIT_SORT;
					dialog_.select_ = value1_;
					return Push(dialog_);
				}
			}
			else if (type_ == TYPE_RESIDENT_POWERUP_LIST)
			{
				// Material picker with 18 residents per page: totalPage is the resident limit
				// divided by 18 and rounded up, so a limit of 40 gives 3 pages.
				int totalPage = apdat_.GetResidentLimitNum() / 18;
				if (apdat_.GetResidentLimitNum() % 18 != 0)
				{
					totalPage++;
				}
				if (dialog_ != null)
				{
					if (dialog_.type_ == TYPE_TERM_LIST)
					{
						if (dialog_.result_ != -1)
						{
							value1_ = dialog_.result_;
							ary3_ = apdat_.SortResidentList(ary3_, value1_);
						}
					}
					else if (dialog_.type_ == TYPE_RESIDENT_INFO)
					{
						select_ = dialog_.page_;
						// Returning from the info view moves the cursor and switches to the page
						// that contains it.
						page_ = select_ / 18;
					}
					dialog_ = null;
				}
				if (canvas_.CheckKeyPulse(65536))
				{
					page_ = (page_ - 1 + totalPage) % totalPage;
				}
				else if (canvas_.CheckKeyPulse(262144))
				{
					page_ = (page_ + 1 + totalPage) % totalPage;
				}
				else if (canvas_.CheckKeyPulse(1048576))
				{
					// select2_ 2 confirms the chosen materials; the ids stay in list1_ for the
					// parent to read.
					if (select2_ == 2)
					{
						result_ = 1;
						return Pop();
					}
					if (select_ >= 0 && select_ < ary3_.Size())
					{
						game.Human human = (game.Human)ary3_.ElementAt(select_);
						// The human being powered up, humans in ary2_ (the team), humans in
						// Syugyou and favourites cannot be used as material.
						if (human == human_)
						{
							dialog_ = MakeDialog("强化的斗士\n无法选择");
							return Push(dialog_);
						}
						if (ary2_.IndexOf(human) != -1)
						{
							dialog_ = MakeDialog("出击的都是\n无法选择");
							return Push(dialog_);
						}
						if (apdat_.IsSyugyouHuman(human))
						{
							return Push(MakeDialog("修行中的斗士\n无法选择。"));
						}
						if (human.favorite_)
						{
							return Push(MakeDialog("中意登录的斗士\n无法出售。"));
						}
						// Filled slots are counted, but the tapped human's own slot is not, so a
						// chosen human can still be removed when all 4 slots are full. With [5, 7,
						// -1, 9] and id 7 tapped, the count is 2, slot 1 is cleared and value2_
						// moves to 1.
						int chosenCount = 0;
						int equipIndex = -1;
						for (int idx = 0; idx < list1_.Length; idx++)
						{
							if (list1_[idx] != -1)
							{
								chosenCount++;
							}
							if (list1_[idx] == human.id_)
							{
								chosenCount--;
								equipIndex = idx;
							}
						}
						if (chosenCount >= 4)
						{
							return Push(MakeDialog(StringUtil.Replace("最多可以选择\n<0>个。", java.lang.JString.ValueOf(4))));
						}
						if (equipIndex != -1)
						{
							list1_[equipIndex] = -1;
						}
						else
						{
							list1_[value2_] = human.id_;
						}
						// value2_ moves to the lowest free slot; when all slots are full it keeps
						// its old value.
						for (int idx = 0; idx < list1_.Length; idx++)
						{
							if (list1_[idx] == -1)
							{
								value2_ = idx;
								break;
							}
						}
					}
					select2_ = -1;
				}
				else if (apdat_.IsPushSoftLabel(32))
				{
					select2_ = 0;
					dialog_ = new global::form.SubForm(TYPE_TERM_LIST);
					dialog_.text_ = "斗士的排序";
					dialog_.text2_ = TEXT_EDIT_SORT;
					dialog_.select_ = value1_;
					return Push(dialog_);
				}
			}
			else if (type_ == TYPE_CONFIRM_CELL)
			{
				if (canvas_.CheckKeyPulse(1048576))
				{
					result_ = select_;
					return Pop();
				}
			}
			else if (type_ == TYPE_TERM_LIST)
			{
				ScrollControl(selectButtons_.Length, selectButtons_.Length);
				if (canvas_.CheckKeyPulse(1048576))
				{
					result_ = select_;
					return Pop();
				}
			}
			else if (type_ == TYPE_RESIDENT_GOUSEI)
			{
				// Fusion screen: event 19 runs once. list1_ holds up to 4 material ids, with -1
				// for empty slots, and human_ is the resident being powered up.
				if (!apdat_.CheckAlreadyEvent(19))
				{
					apdat_.ExecEvent(19, null, null);
				}
				if (dialog_ != null)
				{
					if (dialog_.type_ == TYPE_GOUSEI_RESIDENT_LIST)
					{
						if (dialog_.result_ != -1)
						{
							int index = dialog_.result_;
							game.Human human = apdat_.residents_.ElementAt(index);
							// A human picked from the fusion list becomes the base only when the
							// base button 7 opened the list.
							if (select_ == 7)
							{
								this.human_ = human;
							}
						}
					}
					else if (dialog_.type_ == TYPE_RESIDENT_POWERUP_LIST)
					{
						if (dialog_.result_ != -1)
						{
							// The chosen ids are compacted to the front in their old order: [-1,
							// 5, -1, 9] becomes [5, 9, -1, -1].
							for (int i = 0; i < list1_.Length; i++)
							{
								list1_[i] = -1;
							}
							int count = 0;
							for (int j = 0; j < dialog_.list1_.Length; j++)
							{
								if (dialog_.list1_[j] == -1)
								{
									continue;
								}
								list1_[count++] = dialog_.list1_[j];
							}
						}
					}
					dialog_ = null;
				}
				// Advances the seb[8] animation and frame_ on every frame, whether or not anything
				// is selected.
				apdat_.resCom_.seb[8].Frame();
				frame_ = (frame_ + 1) % int.MaxValue;
				if (canvas_.CheckKeyPulse(1048576))
				{
					// Slots 0 to 3 open the material picker with a copy of the other slots. The
					// tapped slot is left at -1, and value2_ starts at that slot but moves to a
					// lower free slot if one exists: with [5, -1, 9, -1] and slot 2 tapped,
					// value2_ becomes 1.
					if (select_ >= 0 && select_ < 4)
					{
						dialog_ = new global::form.SubForm(TYPE_RESIDENT_POWERUP_LIST);
						dialog_.text_ = "使用斗士";
						dialog_.list1_ = new int[4];
						for (int i = 0; i < dialog_.list1_.Length; i++)
						{
							dialog_.list1_[i] = -1;
						}
						for (int j = 0; j < list1_.Length; j++)
						{
							if (select_ == j)
							{
								continue;
							}
							dialog_.list1_[j] = list1_[j];
						}
						if (dialog_.list1_[select_] == -1)
						{
							dialog_.value2_ = select_;
							for (int i = 0; i < select_; i++)
							{
								if (dialog_.list1_[i] == -1)
								{
									dialog_.value2_ = i;
									break;
								}
							}
						}
						dialog_.human_ = this.human_;
						dialog_.select_ = -1;
						java.util.Vector list = new java.util.Vector();
						for (int i = 0; i < apdat_.editResidents_.Length; i++)
						{
							if (apdat_.editResidents_[i] != null)
							{
								list.AddElement(apdat_.editResidents_[i]);
							}
						}
						// The team members go into ary2_, and the picker refuses any human found
						// there.
						dialog_.ary2_ = list;
						return Push(dialog_);
					}
					else if (select_ == 7)
					{
						// The current materials go into ary2_ of the base picker so that a
						// material cannot also be chosen as the base.
						dialog_ = new global::form.SubForm(TYPE_GOUSEI_RESIDENT_LIST);
						dialog_.value2_ = 0;
						dialog_.text_ = "要强化谁？";
						dialog_.ary2_ = new java.util.Vector();
						for (int i = 0; i < list1_.Length; i++)
						{
							if (list1_[i] == -1)
							{
								continue;
							}
							dialog_.ary2_.AddElement(apdat_.GetHuman(list1_[i]));
						}
						return Push(dialog_);
					}
					else if (select_ == 5)
					{
						dialog_ = MakeDialog("还有");
						return Push(dialog_);
					}
					else if (select_ == 6)
					{
						// Fusion needs a base, at least one material and a base below its maximum
						// level. GetGouseiExp and GetGouseiPrice are summed over the materials
						// before the money check.
						if (human_ == null)
						{
							return Push(MakeDialog("请选择强化的斗士。"));
						}
						int humanNum = 0;
						for (int j = 0; j < list1_.Length; j++)
						{
							if (list1_[j] != -1)
							{
								humanNum++;
							}
						}
						if (humanNum == 0)
						{
							return Push(MakeDialog("请选择斗士。"));
						}
						if (human_.GetLevel() >= human_.GetLevelMax())
						{
							return Push(MakeDialog("最高等级了。"));
						}
						int total = 0;
						int priceTotal = 0;
						for (int j = 0; j < list1_.Length; j++)
						{
							game.Human subHuman = apdat_.GetHuman(list1_[j]);
							if (subHuman == null)
							{
								continue;
							}
							total += subHuman.GetGouseiExp(human_);
							priceTotal += subHuman.GetGouseiPrice();
						}
						if (apdat_.GetMoney() < priceTotal)
						{
							return Push(MakeDialog("钱不够。"));
						}
						java.util.Vector subs = new java.util.Vector();
						for (int j = 0; j < list1_.Length; j++)
						{
							game.Human subHuman = apdat_.GetHuman(list1_[j]);
							if (subHuman == null)
							{
								continue;
							}
							// Materials are removed from the residents and from the battle team,
							// the price is charged, and the powerup animation gets the total
							// experience and the removed humans before the slots are cleared.
							apdat_.RemoveHuman(subHuman);
							apdat_.RemoveBattleResident(subHuman);
							subs.AddElement(subHuman);
						}
						apdat_.SubMoney(priceTotal);
						SubForm sub = new SubForm(TYPE_RESIDENT_POWERUP);
						sub.human_ = human_;
						sub.value1_ = total;
						sub.ary1_ = subs;
						for (int j = 0; j < list1_.Length; j++)
						{
							list1_[j] = -1;
						}
						return Push(sub);
					}
				}
			}
			else if (type_ == TYPE_RESIDENT_POWERUP)
			{
				// The only child here is the event dialog opened at the end of this branch, so its
				// return closes the animation.
				if (dialog_ != null)
				{
					dialog_ = null;
					return Pop();
				}
				apdat_.resCom_.seb[8].Frame();
				// A base already at its maximum level takes no more experience: value3_ is emptied
				// and frame_ jumps past the end of the animation.
				if (human_.GetLevel() >= human_.GetLevelMax())
				{
					value3_ = 0;
					frame_ = value2_ + POWERUP_FRAME;
				}
				// frame2_ is the pause after a level-up. jingle_ is set to 7 when it reaches 80,
				// and it then holds at 1 until a key press: a press above 1 jumps to 1, and a
				// press at 1 ends the pause.
				if (frame2_ > 0)
				{
					frame2_--;
					if (frame2_ == 80)
					{
						jingle_ = 7;
					}
					if (frame2_ == 0)
					{
						frame2_ = 1;
					}
					if (canvas_.CheckKeyPulse(1048576))
					{
						if (frame2_ > 1)
						{
							frame2_ = 1;
						}
						else
						{
							frame2_ = 0;
						}
					}
					return true;
				}
				// A press before the animation's end frame value2_ runs the frame step value2_ -
				// frame_ times at once: at frame 10 of 70 it runs 60 times, so every timed event
				// fires in that one frame.
				int speed = 1;
				if (frame_ < value2_ && canvas_.CheckKeyPulse(1048576))
				{
					speed = value2_ - frame_;
				}
				for (int j = 0; j < speed; j++)
				{
					frame_ = (frame_ + 1) % int.MaxValue;
					// Each qlist2_ entry starts at frame 5 + idx * 4 and bounces up to 3 times.
					// The bounce count n sets milli to 50, then 50 / (n * 4) (12 and then 6), and
					// the period to 20 / (n + 1) (20, 10, 6). A bounce is counted when the value
					// falls from above to 0 or below.
					for (int idx = 0; idx < qlist2_.Length; idx++)
					{
						if (frame_ < 5 + idx * 4)
						{
							continue;
						}
						if (qlist2_[idx][1] < 3)
						{
							qlist2_[idx][0] = (qlist2_[idx][0] + 1) % int.MaxValue;
							int milli = 50;
							if (qlist2_[idx][1] > 0)
							{
								milli = 50 / (qlist2_[idx][1] * 4);
							}
							float old = flist1_[idx];
							flist1_[idx] = AppData.GetParabolaValue(milli, 20 / (qlist2_[idx][1] + 1), qlist2_[idx][0] % (20 / (qlist2_[idx][1] + 1) + 1));
							if (old > flist1_[idx] && flist1_[idx] <= 0)
							{
								qlist2_[idx][1]++;
								qlist2_[idx][0] = 0;
							}
						}
					}
					// list2_ holds trigger frames and list3_ the experience for each. count is the
					// number of entries per material, and the last entry of each group plays sound
					// 15: 12 entries over 3 materials give count 4, so indexes 3, 7 and 11 play 15
					// and the others play 8.
					for (int idx = 0; idx < list2_.Length; idx++)
					{
						if (frame_ == list2_[idx])
						{
							int count = list2_.Length / ary1_.Size();
							if (idx % count == count - 1)
							{
								apdat_.PlaySe(15);
							}
							else
							{
								apdat_.PlaySe(8);
							}
							value1_ += list3_[idx];
							value3_ += list3_[idx];
						}
					}
					// A qlist3_ entry whose [0] is -2 marks a segment from the previous entry's
					// frame to its own frame, during which fvalue1_ grows by 30 in equal steps;
					// frames 40 to 50 add 3 per frame.
					for (int idx = 1; idx < qlist3_.Length; idx++)
					{
						if (qlist3_[idx][0] == -2)
						{
							if (frame_ >= qlist3_[idx - 1][1] && frame_ < qlist3_[idx][1])
							{
								fvalue1_ += 30.0f / (qlist3_[idx][1] - qlist3_[idx - 1][1]);
								break;
							}
						}
					}
				}
				int oldLevel = human_.GetLevel();
				int expDiff = 0;
				// The experience transfer is the same as in the stage result, but runs over 60
				// frames up to value1_. After frame 60 any remainder moves in one step, and each
				// step is capped at the experience left to the next level.
				if (frame_ >= value2_ && value3_ > 0)
				{
					int f = frame_ - value2_;
					int befExpValue = Graph.Easing(0, value1_, 60, f - 1, 0);
					int nowExpValue = Graph.Easing(0, value1_, 60, f, 0);
					expDiff = nowExpValue - befExpValue;
					if (f > 60 && nowExpValue == befExpValue && value3_ > 0)
					{
						expDiff = value3_;
					}
					if (expDiff > value3_)
					{
						expDiff = value3_;
					}
					int diff = human_.GetNextExp(human_.GetLevel()) - (int)human_.exp_;
					if (expDiff > diff)
					{
						expDiff = diff;
					}
					value3_ -= expDiff;
					human_.AddExp(expDiff);
				}
				if (human_.GetLevel() != oldLevel)
				{
					frame2_ = POWERUP_FRAME;
					apdat_.PlaySe(19);
				}
				if (frame_ >= value2_ && value3_ == 0 && canvas_.CheckKeyPulse(1048576))
				{
					// The first time the animation finishes, event 20 runs and its dialog is kept,
					// so the form closes when that dialog returns; later runs close at once.
					if (!apdat_.CheckAlreadyEvent(20))
					{
						dialog_ = apdat_.ExecEvent(20, null, null);
						return true;
					}
					else
					{
						return Pop();
					}
				}
			}
			else if (type_ == TYPE_MENU_RESIDENT)
			{
				// The returned child's type_ is compared with the literals 67 and 17, and select2_
				// records which menu entry opened it: entry 0 goes on to fusion and entry 1 to
				// ability learning for the resident that was returned.
				if (dialog_ != null)
				{
					int type = dialog_.type_;
					int result = dialog_.result_;
					dialog_ = null;
					if (select2_ == 0)
					{
						if (type == 67 && result != -1)
						{
							game.Human human = apdat_.residents_.ElementAt(result);
							SubForm sub = new SubForm(TYPE_RESIDENT_GOUSEI);
							sub.human_ = human;
							return Push(sub);
						}
					}
					else if (select2_ == 1)
					{
						if (type == 17 && result != -1)
						{
							game.Human human = apdat_.residents_.ElementAt(result);
							SubForm sub = new SubForm(TYPE_NOURYOKU_SYUUTOKU);
							sub.human_ = human;
							return Push(sub);
						}
					}
				}
				// FrameMenu's choice is delayed: frame2_ counts up to 10 before the entry opens.
				// Setting it back to -1 means the next choice takes 11 frames to act.
				if (selectMenu_ != -1)
				{
					frame2_ = (frame2_ + 1) % int.MaxValue;
					if (frame2_ >= 10)
					{
						int index = selectMenu_;
						selectMenu_ = -1;
						frame2_ = -1;
						if (index == 0)
						{
							dialog_ = new global::form.SubForm(TYPE_GOUSEI_RESIDENT_LIST);
							dialog_.value2_ = 0;
							dialog_.text_ = "要强化谁？";
							apdat_.bgm_ = 4;
							return Push(dialog_);
						}
						if (index == 1)
						{
							dialog_ = new global::form.SubForm(TYPE_RESIDENT_LIST);
							dialog_.value2_ = 2;
							dialog_.text_ = "要让谁学习能力？";
							apdat_.bgm_ = 4;
							return Push(dialog_);
						}
						if (index == 2)
						{
							return Push(new global::form.SubForm(TYPE_ITEM_LIST));
						}
						if (index == 3)
						{
							return Push(new global::form.SubForm(TYPE_RESIDENT_CELL_LIST));
						}
						if (index == 4)
						{
							SubForm sub = new SubForm(TYPE_RESIDENT_LIST);
							sub.value2_ = 1;
							return Push(sub);
						}
						if (index == 5)
						{
							SubForm sub = new SubForm(TYPE_FRIEND_LIST);
							return Push(sub);
						}
					}
				}
				// FrameMenu returns null or an array whose element 0 is the chosen entry; select2_
				// keeps it so the result block above can tell which entry opened the child.
				int[] frameMenuRet = FrameMenu();
				if (frameMenuRet != null)
				{
					int index = frameMenuRet[0];
					select2_ = index;
					selectMenu_ = index;
				}
				// Event 18 runs once, after event 17 and once frame_ has reached 10.
				if (frame_ >= 10 && apdat_.CheckAlreadyEvent(17) && !apdat_.CheckAlreadyEvent(18))
				{
					apdat_.ExecEvent(18, null, null);
				}
			}
			else if (type_ == TYPE_MENU_SHOP)
			{
				// Shop menu entries 6 to 10 open billing, the stamina refill (refused when stamina
				// is already full), box expansion, the item shop and the recycle shop, with the
				// same 10-frame delay.
				if (selectMenu_ != -1)
				{
					frame2_ = (frame2_ + 1) % int.MaxValue;
					if (frame2_ >= 10)
					{
						int index = selectMenu_;
						selectMenu_ = -1;
						frame2_ = -1;
						if (index == 6)
						{
							return Push(new system.form.BillingForm(2));
						}
						else if (index == 7)
						{
							if (apdat_.GetStamina() >= apdat_.GetStaminaMax())
							{
								return Push(MakeDialog("体力满了"));
							}
							return Push(new global::form.SubForm(TYPE_CONFIRM_STAMINA_KAIHUKU));
						}
						else if (index == 8)
						{
							return Push(new global::form.SubForm(TYPE_CONFIRM_RESIDENT_BOX_KAKUTYOU));
						}
						else if (index == 9)
						{
							return Push(new global::form.SubForm(TYPE_ITEM_SHOP));
						}
						else if (index == 10)
						{
							return Push(new global::form.SubForm(TYPE_RECYCLE_SHOP_TOP));
						}
					}
				}
				int[] frameMenuRet = FrameMenu();
				if (frameMenuRet != null)
				{
					int index = frameMenuRet[0];
					selectMenu_ = index;
				}
			}
			else if (type_ == TYPE_MENU_OTHER)
			{
				// The exit dialog is tagged with dialogId_ 200, and its first button (0) removes
				// every form.
				if (dialog_ != null && dialog_.dialogId_ == 200 && dialog_.result_ == 0)
				{
					return formMan_.RemoveAllForms();
				}
				if (selectMenu_ != -1)
				{
					frame2_ = (frame2_ + 1) % int.MaxValue;
					if (frame2_ >= 10)
					{
						int index = selectMenu_;
						selectMenu_ = -1;
						frame2_ = -1;
						if (index == 11)
						{
							return Push(new system.form.FriendForm(system.form.FriendForm.TYPE_MENU));
						}
						else if (index == 12)
						{
							// Renaming uses an InputPanel whose callback runs after Show returns.
							// The name is taken only when it is not blank and
							// IsEffectiveRegistName accepts it, and the finally block restores
							// this type's soft labels from configData_ either way.
							text_ = system.friend.MyFriend.GetInstance().GetFriendName();
							system.panel.InputPanel panel = new system.panel.InputPanel(system.BririlinText.LT("名字(全角8字)"), text_, 16, 2, null);
							panel.SetItemName(system.BririlinText.LT("名字(全角8字)").Trim());
							panel.Show(canvas_, delegate(string ret)
							{
								try
								{
									if (ret != null && ret.Length > 0)
									{
										text_ = ret;
									}
									if (text_.Trim().Length == 0)
									{
										Push(MakeDialog(system.BririlinText.LT("请输入空格以外的字符")));
										return;
									}
									if (!system.friend.ui.FriendData.IsEffectiveRegistName(text_))
									{
										Push(MakeDialog(system.BririlinText.LT("有无法使用的文字")));
										return;
									}
									system.friend.MyFriend.GetInstance().SetFriendName(text_);
								}
								catch (System.Exception e)
								{
									throw e;
								}
								finally
								{
									int i = configData_[type_][0];
									int j = configData_[type_][1];
									SetSoftLabel(main.AppData.softLabels_[i], main.AppData.softLabels_[j], null, null);
								}
							});
							return true;
						}
						else if (index == 13)
						{
							return Push(new global::form.SubForm(TYPE_CONFIG));
						}
						else if (index == 14)
						{
							return Push(new global::form.SubForm(TYPE_MANUAL));
						}
						else if (index == 15)
						{
							dialog_ = MakeDialog("结束游戏", BUTTONSTR_HAI_IIE, 1);
							dialog_.dialogId_ = 200;
							return Push(dialog_);
						}
						else if (index == 16)
						{
							// Opens Config.URL_SITE in the browser and keeps the menu open.
							kairo.unity.ui.Canvas.OpenBrowser(Config.URL_SITE);
							return true;
						}
					}
				}
				int[] frameMenuRet = FrameMenu();
				if (frameMenuRet != null)
				{
					int index = frameMenuRet[0];
					selectMenu_ = index;
				}
			}
			else if (type_ == TYPE_SKILL_LIST)
			{
				if (canvas_.CheckKeyPulse(1048576))
				{
					// The skill list returns the highlighted index, which the resident view stores
					// as skillIndex_.
					result_ = select_;
					return Pop();
				}
			}
			else if (type_ == TYPE_NOURYOKU_LIST)
			{
				if (canvas_.CheckKeyPulse(1048576))
				{
					// Enabled abilities toggle on each press. Equipping needs the current cost
					// plus the ability's cost to stay within GetCostMax: at 8 of 10, an ability
					// that costs 3 is refused.
					data.KoseiData kosei = human_.GetKosei();
					game.Nouryoku nouryoku = (game.Nouryoku)ary1_.ElementAt(select_);
					if (nouryoku.enable_)
					{
						if (nouryoku.IsEquip())
						{
							nouryoku.UnEquip();
						}
						else
						{
							if (human_.GetCost() + nouryoku.GetCost() <= human_.GetCostMax())
							{
								nouryoku.Equip();
							}
							else
							{
								return Push(MakeDialog("COST不足。"));
							}
						}
					}
				}
			}
			else if (type_ == TYPE_EDIT_ITEM)
			{
				if (canvas_.CheckKeyPulse(1048576))
				{
					// Only items of type_ 1 can go into a battle item slot, and the list returns
					// the item id, which the editors use to index stageItemData_.
					data.StageItemData itemData = (data.StageItemData)ary1_.ElementAt(select_);
					if (itemData.type_ == 1)
					{
						result_ = itemData.id_;
						return Pop();
					}
					return Push(MakeDialog("无法选择除战斗用之外的道具。"));
				}
			}
			else if (type_ == TYPE_ITEM_LIST)
			{
				// The item list reacts to returned children: skill and ability learning, the two
				// reset items, or a refresh after anything else.
				if (dialog_ != null)
				{
					if (dialog_.type_ == TYPE_ITEM_RESIDENT_LIST)
					{
						if (dialog_.result_ != -1)
						{
							data.StageItemData itemData = (data.StageItemData)ary1_.ElementAt(select_);
							game.Human human = apdat_.residents_.ElementAt(dialog_.result_);
							dialog_ = null;
							// A skill book is refused when the resident already knows the skill,
							// cannot use it by character type, or has a different element; an
							// element_ of -1 matches every element. Stock is taken before the
							// learning form is pushed.
							if (itemData.type_ == 2)
							{
								for (int j = 0; j < human.skill_.Size(); j++)
								{
									game.Skill skill = (game.Skill)human.skill_.ElementAt(j);
									if (skill.GetAttackMotionData().id_ == itemData.skill_)
									{
										return Push(MakeDialog("已经学会了。"));
									}
								}
								if (!itemData.IsItemUseCharaType(human.GetCharacter().type_))
								{
									return Push(MakeDialog("选中的斗士\n无法学习。"));
								}
								if (itemData.element_ != -1 && itemData.element_ != human.GetElement())
								{
									return Push(MakeDialog("属性不对，\n无法学习。"));
								}
								itemData.SubStock(1);
								dialog_ = new global::form.SubForm(TYPE_ITEM_SKILL_OBOETA);
								dialog_.value1_ = itemData.id_;
								dialog_.human_ = human;
								return Push(dialog_);
							}
							else if (itemData.type_ == 3)
							{
								// For ability books, only an ability that is both present and
								// enabled counts as known, so a disabled copy can be learned
								// again.
								for (int j = 0; j < human.nouryoku_.Size(); j++)
								{
									game.Nouryoku nouryoku = human.nouryoku_.ElementAt(j);
									if (nouryoku.enable_ && nouryoku.GetData().id_ == itemData.nouryoku_)
									{
										return Push(MakeDialog("已经学会了。"));
									}
								}
								itemData.SubStock(1);
								dialog_ = new global::form.SubForm(TYPE_ITEM_NOURYOKU_OBOETA);
								dialog_.value1_ = itemData.id_;
								dialog_.human_ = human;
								return Push(dialog_);
							}
						}
					}
					else if (dialog_.type_ == TYPE_RESIDENT_LIST_SKILL_RESET)
					{
						if (dialog_.result_ != -1)
						{
							// One reset item is used. Skills are removed from the last down to
							// index 1, so RemoveElementAt never shifts entries still to be
							// visited, and each skill returns one unit of stock to the first item
							// whose skill_ matches.
							data.StageItemData itemData = (data.StageItemData)ary1_.ElementAt(select_);
							itemData.SubStock(1);
							game.Human human = apdat_.residents_.ElementAt(dialog_.result_);
							int skillMax = 0;
							for (int j = human.skill_.Size() - 1; j >= 1; j--)
							{
								game.Skill skill = (game.Skill)human.skill_.ElementAt(j);
								for (int idx = 0; idx < apdat_.stageItemData_.Length; idx++)
								{
									if (apdat_.stageItemData_[idx] == null)
									{
										continue;
									}
									if (apdat_.stageItemData_[idx].skill_ != skill.attackId_)
									{
										continue;
									}
									apdat_.stageItemData_[idx].AddStock(1);
									break;
								}
								human.skill_.RemoveElementAt(j);
								skillMax++;
							}
							// skillIndex_ is set to 0 because only the first skill is left, and
							// the item list is rebuilt with the cursor cleared.
							human.skillIndex_ = 0;
							string str = StringUtil.Replace("<0>个技能\n变回了道具", java.lang.JString.ValueOf(skillMax));
							Push(MakeDialog(str));
							apdat_.PlaySe(14);
							ary1_ = (java.util.Vector)apdat_.GetResidentItemList();
							touchScroll_ = 0;
							numElements_ = ary1_.Size();
							numMaxElements_ = numElements_;
							select_ = -1;
							page_ = 0;
						}
					}
					else if (dialog_.type_ == TYPE_RESIDENT_LIST_NOURYOKU_RESET)
					{
						if (dialog_.result_ != -1)
						{
							// The same reset for abilities: every ability not in the kosei table
							// is removed, from the end backwards, and gives one unit of stock back
							// to the first item whose nouryoku_ matches.
							data.StageItemData itemData = (data.StageItemData)ary1_.ElementAt(select_);
							itemData.SubStock(1);
							game.Human human = apdat_.residents_.ElementAt(dialog_.result_);
							data.KoseiData kosei = human.GetKosei();
							int nouryokuMax = 0;
							for (int j = human.nouryoku_.Size() - 1; j >= 0; j--)
							{
								game.Nouryoku nouryoku = human.nouryoku_.ElementAt(j);
								data.NouryokuData nouryokuData = nouryoku.GetData();
								bool isKosei = false;
								for (int idx = 0; idx < kosei.nouryoku_.Length; idx++)
								{
									if (kosei.nouryoku_[idx][1] == nouryokuData.id_)
									{
										isKosei = true;
										break;
									}
								}
								if (!isKosei)
								{
									for (int idx = 0; idx < apdat_.stageItemData_.Length; idx++)
									{
										if (apdat_.stageItemData_[idx] == null)
										{
											continue;
										}
										if (apdat_.stageItemData_[idx].nouryoku_ != nouryokuData.id_)
										{
											continue;
										}
										apdat_.stageItemData_[idx].AddStock(1);
										break;
									}
									human.nouryoku_.RemoveElementAt(j);
									nouryokuMax++;
								}
							}
							string str = StringUtil.Replace("<0>个能力\n变回了道具", java.lang.JString.ValueOf(nouryokuMax));
							Push(MakeDialog(str));
							apdat_.PlaySe(14);
							ary1_ = (java.util.Vector)apdat_.GetResidentItemList();
							touchScroll_ = 0;
							numElements_ = ary1_.Size();
							numMaxElements_ = numElements_;
							select_ = -1;
							page_ = 0;
						}
					}
					else
					{
						// Any other returned child, such as the learning forms, may have changed
						// stock, so the list is rebuilt.
						ary1_ = (java.util.Vector)apdat_.GetResidentItemList();
						touchScroll_ = 0;
						numElements_ = ary1_.Size();
						numMaxElements_ = numElements_;
						select_ = -1;
						page_ = 0;
					}
					dialog_ = null;
				}
				if (canvas_.CheckKeyPulse(1048576))
				{
					data.StageItemData itemData = (data.StageItemData)ary1_.ElementAt(select_);
					// Types 2 and 3 pick a resident first, type 5 runs its effect, and every other
					// type is refused as a battle item.
					if (itemData.type_ == 2 || itemData.type_ == 3)
					{
						dialog_ = new global::form.SubForm(TYPE_ITEM_RESIDENT_LIST);
						dialog_.value3_ = itemData.id_;
						return Push(dialog_);
					}
					else if (itemData.type_ == 5)
					{
						if (itemData.CheckItemKouka(data.StageItemData.KOUKATYPE_SKILL_RESET))
						{
							dialog_ = new global::form.SubForm(TYPE_RESIDENT_LIST_SKILL_RESET);
							dialog_.value1_ = 0;
							dialog_.value2_ = 2;
							return Push(dialog_);
						}
						else if (itemData.CheckItemKouka(data.StageItemData.KOUKATYPE_NOURYOKU_RESET))
						{
							dialog_ = new global::form.SubForm(TYPE_RESIDENT_LIST_NOURYOKU_RESET);
							dialog_.value1_ = 0;
							dialog_.value2_ = 2;
							return Push(dialog_);
						}
						else if (itemData.itemScript_.Length > 0)
						{
							itemData.SubStock(1);
							if (itemData.CheckItemKouka(data.StageItemData.KOUKATYPE_ZEHHUTYOU_KAIHUKU))
							{
								apdat_.ExecuteScript(itemData.itemScript_, false, null, null, 0);
								for (int j = 0; j < apdat_.residents_.Size(); j++)
								{
									game.Human human = apdat_.residents_.ElementAt(j);
									human.KaihukuZehhutyou();
								}
							}
							ary1_ = (java.util.Vector)apdat_.GetResidentItemList();
							touchScroll_ = 0;
							numElements_ = ary1_.Size();
							numMaxElements_ = numElements_;
							select_ = -1;
							page_ = 0;
						}
						else
						{
							return Push(MakeDialog("好奇怪"));
						}
					}
					else
					{
						return Push(MakeDialog("无法使用战斗用的道具。"));
					}
				}
			}
			else if (type_ == TYPE_ITEM_RESIDENT_LIST)
			{
				if (canvas_.CheckKeyPulse(1048576))
				{
					// Returns the index in apdat_.residents_, because ary3_ may be sorted
					// differently.
					game.Human human = (game.Human)ary3_.ElementAt(select_);
					result_ = apdat_.residents_.IndexOf(human);
					return Pop();
				}
			}
			else if (type_ == TYPE_NOURYOKU_SYUUTOKU)
			{
				// Ability learning has pages: 0 idle, 1 animation, 2 apply, 3 done. Event 31 runs
				// once when it opens.
				if (!apdat_.CheckAlreadyEvent(31))
				{
					apdat_.ExecEvent(31, null, null);
				}
				if (page_ == 1 || page_ == 2)
				{
					frame_ = (frame_ + 1) % int.MaxValue;
					if (page_ == 1)
					{
						// Each ary2_ entry is {progress, delay}. The delay counts down first; when
						// progress leaves 0, sound 36 plays, and at 48 the entry is removed. The
						// list is walked backwards so that removals are safe.
						for (int j = ary2_.Size() - 1; j >= 0; j--)
						{
							int[] ary = (int[])ary2_.ElementAt(j);
							if (ary[1] > 0)
							{
								ary[1]--;
							}
							else
							{
								if (ary[0] == 0)
								{
									apdat_.PlaySe(36);
								}
								ary[0]++;
								if (ary[0] >= 48)
								{
									ary2_.RemoveElementAt(j);
								}
							}
						}
						// Once every entry has finished, the apply page starts with frame_ at 0.
						if (ary2_.Size() == 0)
						{
							page_ = 2;
							frame_ = 0;
						}
					}
					else if (page_ == 2)
					{
						if (frame_ == 1)
						{
							apdat_.PlaySe(19);
						}
						// At frame 30 each chosen ability is turned on if the learner already has
						// it (compared by reference) or added as a new Nouryoku. The donor human2_
						// is then removed from the game and the lists are cleared.
						if (frame_ >= 30)
						{
							for (int j = 0; j < ary1_.Size(); j++)
							{
								data.NouryokuData nouryokuData = (data.NouryokuData)ary1_.ElementAt(j);
								bool found = false;
								for (int k = 0; k < human_.nouryoku_.Size(); k++)
								{
									game.Nouryoku nouryoku = human_.nouryoku_.ElementAt(k);
									if ((object)nouryoku.GetData() == nouryokuData)
									{
										nouryoku.enable_ = true;
										found = true;
										break;
									}
								}
								if (found)
								{
									continue;
								}
								game.Nouryoku newNouryoku = new game.Nouryoku(nouryokuData, true);
								human_.nouryoku_.AddElement(newNouryoku);
							}
							page_ = 3;
							frame_ = 0;
							apdat_.RemoveHuman(human2_);
							human2_ = null;
							ary1_ = null;
							ary2_ = null;
							if (!apdat_.CheckAlreadyEvent(52))
							{
								apdat_.ExecEvent(52, null, null);
							}
						}
					}
				}
				if (dialog_ != null)
				{
					if (dialog_.type_ == TYPE_RESIDENT_LIST && dialog_.result_ != -1)
					{
						human_ = apdat_.residents_.ElementAt(dialog_.result_);
					}
					// Choosing the donor opens the ability list straight away, with the donor as
					// its human_ and the learner as its human2_.
					if (dialog_.type_ == TYPE_NOURYOKU_SYUUTOKU_RESIDENT_LIST && dialog_.result_ != -1)
					{
						human2_ = apdat_.residents_.ElementAt(dialog_.result_);
						dialog_ = new global::form.SubForm(TYPE_NOURYOKU_SYUUTOKU_LIST);
						dialog_.human_ = human2_;
						dialog_.human2_ = human_;
						return Push(dialog_);
					}
					if (dialog_.type_ == TYPE_NOURYOKU_SYUUTOKU_LIST)
					{
						// A cancelled ability list also forgets the donor; otherwise the chosen
						// abilities in ary3_ become ary1_.
						if (dialog_.result_ == -1)
						{
							human2_ = null;
							ary1_ = null;
						}
						else
						{
							ary1_ = dialog_.ary3_;
						}
					}
					dialog_ = null;
				}
				if (page_ != 1 && page_ != 2 && canvas_.CheckKeyPulse(1048576))
				{
					page_ = 0;
					frame_ = 0;
					if (select_ == 100)
					{
						// Button 100 picks the learner and 200 the donor. The donor list's ary2_
						// starts with the learner, whom its sort keeps in front.
						dialog_ = new global::form.SubForm(TYPE_RESIDENT_LIST);
						dialog_.value2_ = 2;
						dialog_.text_ = "要让谁学习能力？";
						return Push(dialog_);
					}
					else if (select_ == 200)
					{
						dialog_ = new global::form.SubForm(TYPE_NOURYOKU_SYUUTOKU_RESIDENT_LIST);
						dialog_.value2_ = 0;
						dialog_.ary2_ = new java.util.Vector();
						dialog_.ary2_.AddElement(human_);
						return Push(dialog_);
					}
					else if (select_ == 300)
					{
						// Button 300 charges the sum of the chosen abilities' money_ and starts
						// the animation with delays 4, 14, 24 and so on. Nothing happens when no
						// abilities are chosen.
						int priceTotal = 0;
						if (ary1_ != null)
						{
							for (int j = 0; j < ary1_.Size(); j++)
							{
								data.NouryokuData nouryokuData = (data.NouryokuData)ary1_.ElementAt(j);
								priceTotal += nouryokuData.money_;
							}
							if (apdat_.GetMoney() < priceTotal)
							{
								return Push(MakeDialog("钱不够。"));
							}
							apdat_.SubMoney(priceTotal);
							page_ = 1;
							ary2_ = new java.util.Vector();
							for (int j = 0; j < ary1_.Size(); j++)
							{
								int[] movAry = new int[2];
								movAry[1] = 4 + j * 10;
								ary2_.AddElement(movAry);
							}
						}
					}
				}
			}
			else if (type_ == TYPE_NOURYOKU_SYUUTOKU_LIST)
			{
				if (canvas_.CheckKeyPulse(1048576))
				{
					// A non-zero select2_ confirms: an empty choice returns -1, and otherwise the
					// total money_ is checked and the number of chosen abilities is returned.
					if (select2_ != 0)
					{
						if (ary3_.Size() == 0)
						{
							result_ = -1;
							return Pop();
						}
						int priceTotal = 0;
						for (int j = 0; j < ary3_.Size(); j++)
						{
							data.NouryokuData nouryokuData = (data.NouryokuData)ary3_.ElementAt(j);
							priceTotal += nouryokuData.money_;
						}
						if (priceTotal > apdat_.GetMoney())
						{
							return Push(MakeDialog("钱不够。"));
						}
						result_ = ary3_.Size();
						return Pop();
					}
					data.NouryokuData nData = (data.NouryokuData)ary1_.ElementAt(select_);
					// An ability found in ary4_, ary5_ or ary2_ cannot be toggled; any other one
					// is added to or removed from ary3_.
					if (!ary4_.Contains(nData) && !ary5_.Contains(nData) && !ary2_.Contains(nData))
					{
						if (ary3_.Contains(nData))
						{
							ary3_.RemoveElement(nData);
						}
						else
						{
							ary3_.AddElement(nData);
						}
					}
				}
			}
			else if (type_ == TYPE_TAKARABAKO_LIST)
			{
				// Box list: event 12 runs once. select2_ 100 opens the box at select_.
				if (!apdat_.CheckAlreadyEvent(12))
				{
					apdat_.ExecEvent(12, null, null);
				}
				if (canvas_.CheckKeyPulse(1048576))
				{
					if (select2_ == 100)
					{
						select2_ = -1;
						game.Takarabako takarabako = (game.Takarabako)ary1_.ElementAt(select_);
						// A box of type_ 2 shows a movie through ShowMovie instead of being
						// opened.
						if (takarabako.type_ == 2)
						{
							system.form.TapjoyForm.ShowMovie();
							return true;
						}
						if (apdat_.GetMedal() < takarabako.GetTicket())
						{
							dialog_ = new global::form.SubForm(TYPE_TICKET_TARINAI);
							return Push(dialog_);
						}
						// Type 0 boxes add a resident (event 13 gets its id the first time) and
						// raise counter save_.ints[61]. Type 1 boxes add one unit of stock and
						// raise save_.ints[62] or [63], depending on the item type.
						if (takarabako.type_ == 0)
						{
							game.Human human = apdat_.AddResident(takarabako.id_);
							SubForm sub = new SubForm(TYPE_NEW_RESIDENT);
							sub.human_ = human;
							Push(sub);
							if (!apdat_.CheckAlreadyEvent(13))
							{
								apdat_.ExecEvent(13, null, new int[]
								{
								human.id_
								});
							}
							apdat_.save_.ints[61] = (SecureInt)AppData.ClampMax((int)apdat_.save_.ints[61] + 1, int.MaxValue);
						}
						else if (takarabako.type_ == 1)
						{
							SubForm sub = new SubForm(TYPE_ITEM_GET);
							sub.value1_ = takarabako.id_;
							sub.value2_ = 1;
							Push(sub);
							takarabako.GetStageItemData().AddStock(1);
							if (takarabako.GetStageItemData().type_ == 2)
							{
								apdat_.save_.ints[62] = (SecureInt)AppData.ClampMax((int)apdat_.save_.ints[62] + 1, int.MaxValue);
							}
							else if (takarabako.GetStageItemData().type_ == 3)
							{
								apdat_.save_.ints[63] = (SecureInt)AppData.ClampMax((int)apdat_.save_.ints[63] + 1, int.MaxValue);
							}
						}
						// The ticket cost is charged only after the content is granted. The game
						// is saved, and the box is removed from the game list and from ary1_
						// before the scroll counts are reset.
						apdat_.SubMedal(takarabako.GetTicket());
						system.BririlinService.GetInstance().SaveAll();
						apdat_.takarabako_.RemoveElement(takarabako);
						ary1_.RemoveElementAt(select_);
						touchScroll_ = 0;
						numElements_ = ary1_.Size();
						numMaxElements_ = numElements_;
						scrollValue_ = 0;
					}
					// Any confirm press ends the frame here, so the soft-label checks at the end
					// are skipped on that frame.
					return true;
				}
				if (apdat_.IsPushSoftLabel(30))
				{
					// Leaving clears new_ on every box and removes type 2 entries from ary1_ in
					// reverse order.
					for (int j = 0; j < ary1_.Size(); j++)
					{
						game.Takarabako takarabako = (game.Takarabako)ary1_.ElementAt(j);
						takarabako.new_ = false;
					}
					for (int j = ary1_.Size() - 1; j >= 0; j--)
					{
						game.Takarabako takarabako = (game.Takarabako)ary1_.ElementAt(j);
						if (takarabako.type_ == 2)
						{
							ary1_.RemoveElementAt(j);
						}
					}
					PopAllSubForms();
					return true;
				}
				else if (apdat_.IsPushSoftLabel(3))
				{
					for (int j = 0; j < ary1_.Size(); j++)
					{
						game.Takarabako takarabako = (game.Takarabako)ary1_.ElementAt(j);
						takarabako.new_ = false;
					}
					for (int j = ary1_.Size() - 1; j >= 0; j--)
					{
						game.Takarabako takarabako = (game.Takarabako)ary1_.ElementAt(j);
						if (takarabako.type_ == 2)
						{
							ary1_.RemoveElementAt(j);
						}
					}
					return Pop();
				}
			}
			else if (type_ == TYPE_ITEM_SHOP)
			{
				if (!apdat_.CheckAlreadyEvent(29))
				{
					apdat_.ExecEvent(29, null, null);
				}
				frame_ = (frame_ + 1) % int.MaxValue;
				apdat_.resCom_.seb[8].Frame();
				// A scroll drag of more than 4 since the last frame drops the selection, so
				// releasing after a drag does not buy anything.
				if (java.lang.JMath.Abs(value4_ - touchScroll_) > 4)
				{
					select_ = -1;
				}
				value4_ = touchScroll_;
				if (select_ != -1 && canvas_.CheckKeyPulse(1048576))
				{
					// value2_ 1 marks the effect after a purchase; the next press only clears it.
					if (value2_ == 1)
					{
						value2_ = 0;
					}
					else if (select_ >= 0 && select_ < ary1_.Size())
					{
						data.StageItemData itemData = (data.StageItemData)ary1_.ElementAt(select_);
						// purchaseType_ 0 charges money and any other value charges medals, which
						// opens the ticket-shortage form when they are too few.
						if (itemData.purchaseType_ == 0)
						{
							if (apdat_.GetMoney() < itemData.price_)
							{
								return Push(MakeDialog("钱不够。"));
							}
							apdat_.SubMoney(itemData.price_);
						}
						else
						{
							if (apdat_.GetMedal() < itemData.price_)
							{
								SubForm sub = new SubForm(TYPE_TICKET_TARINAI);
								return Push(sub);
							}
							apdat_.SubMedal(itemData.price_);
						}
						// Buy returns a dialog or null. Only null plays sound 36 and starts the
						// purchase effect, but the game is saved in both cases.
						dialog_ = itemData.Buy();
						if (dialog_ == null)
						{
							apdat_.PlaySe(36);
							frame_ = 0;
							value2_ = 1;
						}
						system.BririlinService.GetInstance().SaveAll();
					}
				}
				if (apdat_.IsPushSoftLabel(30))
				{
					// Leaving clears purchaseNew_ on every item in each group of ary2_.
					for (int j = 0; j < ary2_.Size(); j++)
					{
						java.util.Vector ary = (java.util.Vector)ary2_.ElementAt(j);
						for (int i = 0; i < ary.Size(); i++)
						{
							data.StageItemData itemData2 = (data.StageItemData)ary.ElementAt(i);
							itemData2.purchaseNew_ = false;
						}
					}
					PopAllSubForms();
					return true;
				}
				else if (apdat_.IsPushSoftLabel(3))
				{
					for (int j = 0; j < ary2_.Size(); j++)
					{
						java.util.Vector ary = (java.util.Vector)ary2_.ElementAt(j);
						for (int i = 0; i < ary.Size(); i++)
						{
							data.StageItemData itemData2 = (data.StageItemData)ary.ElementAt(i);
							itemData2.purchaseNew_ = false;
						}
					}
					return Pop();
				}
			}
			else if (type_ == TYPE_ITEM_GET)
			{
				frame_ = (frame_ + 1) % int.MaxValue;
				apdat_.resCom_.seb[8].Frame();
				if (canvas_.CheckKeyPulse(1048576))
				{
					return Pop();
				}
			}
			else if (type_ == TYPE_ITEM_SKILL_OBOETA)
			{
				frame_ = (frame_ + 1) % int.MaxValue;
				apdat_.resCom_.seb[8].Frame();
				// Presses during the first 10 frames are ignored, and a press before frame 60
				// jumps to 60. The skill is added only on a press after that, and event 25 runs
				// once.
				if (canvas_.CheckKeyPulse(1048576) && frame_ >= 10)
				{
					if (frame_ < 60)
					{
						frame_ = 60;
					}
					else
					{
						data.StageItemData itemData = apdat_.stageItemData_[value1_];
						game.Skill skill = new game.Skill(apdat_.attackMotionData_[itemData.skill_]);
						human_.skill_.AddElement(skill);
						if (!apdat_.CheckAlreadyEvent(25))
						{
							apdat_.ExecEvent(25, null, null);
						}
						return Pop();
					}
				}
			}
			else if (type_ == TYPE_ITEM_NOURYOKU_OBOETA)
			{
				frame_ = (frame_ + 1) % int.MaxValue;
				apdat_.resCom_.seb[8].Frame();
				if (canvas_.CheckKeyPulse(1048576) && frame_ >= 10)
				{
					if (frame_ < 60)
					{
						frame_ = 60;
					}
					else
					{
						data.StageItemData itemData = apdat_.stageItemData_[value1_];
						// The ability is turned on if the human already has it (compared by
						// reference), otherwise it is added. Event 27 runs once.
						data.NouryokuData nouryokuData = apdat_.nouryokuData_[itemData.nouryoku_];
						bool found = false;
						for (int j = 0; j < human_.nouryoku_.Size(); j++)
						{
							game.Nouryoku nouryoku = human_.nouryoku_.ElementAt(j);
							if ((object)nouryoku.GetData() == nouryokuData)
							{
								nouryoku.enable_ = true;
								found = true;
								break;
							}
						}
						if (!found)
						{
							game.Nouryoku newNouryoku = new game.Nouryoku(nouryokuData, true);
							human_.nouryoku_.AddElement(newNouryoku);
						}
						if (!apdat_.CheckAlreadyEvent(27))
						{
							apdat_.ExecEvent(27, null, null);
						}
						return Pop();
					}
				}
			}
			else if (type_ == TYPE_ZISSEKI)
			{
				// Achievement list: event 22 runs once. A completed entry pays medals (pointType_
				// 0), research points (1) or runs its first execScript_ (any other value); save
				// errors are only logged when Config.PRINT is set.
				if (!apdat_.CheckAlreadyEvent(22))
				{
					apdat_.ExecEvent(22, null, null);
				}
				if (canvas_.CheckKeyPulse(1048576))
				{
					if (select_ >= 0 && select_ < ary1_.Size())
					{
						data.ZissekiData zissekiData = (data.ZissekiData)ary1_.ElementAt(select_);
						if (zissekiData.IsTassei())
						{
							if (zissekiData.pointType_ == 0)
							{
								apdat_.AddMedal(zissekiData.point_, 0);
								SubForm sub = new SubForm(TYPE_ZISSEKI_GET);
								sub.value1_ = zissekiData.point_;
								Push(sub);
								try
								{
									system.BririlinService.GetInstance().SaveAll();
								}
								catch (System.Exception e)
								{
									if (Config.PRINT)
									{
										Log.Info(e);
									}
								}
							}
							else if (zissekiData.pointType_ == 1)
							{
								apdat_.AddResearchPoint(zissekiData.point_);
								SubForm sub = new SubForm(TYPE_ZISSEKI_GET_RESEARCH_POINT);
								sub.value1_ = zissekiData.point_;
								Push(sub);
								try
								{
									system.BririlinService.GetInstance().SaveAll();
								}
								catch (System.Exception e2)
								{
									if (Config.PRINT)
									{
										Log.Info(e2);
									}
								}
							}
							else
							{
								apdat_.ExecuteScript(zissekiData.execScript_[0], false, null, null);
								try
								{
									system.BririlinService.GetInstance().SaveAll();
								}
								catch (System.Exception e3)
								{
									if (Config.PRINT)
									{
										Log.Info(e3);
									}
								}
							}
							// count_ is raised after the reward is paid, and the frame ends
							// without any pop.
							zissekiData.count_++;
							return true;
						}
					}
				}
			}
			else if (type_ == TYPE_ZISSEKI_GET || type_ == TYPE_TICKET_GET || type_ == TYPE_ZISSEKI_GET_RESEARCH_POINT || type_ == TYPE_GETSUGAKU_LOGIN_BONUS || type_ == TYPE_RESEARCH_POINT_GET)
			{
				frame_ = (frame_ + 1) % int.MaxValue;
				// With Config.DEBUG_CMD, key state 64 sets frame_ to 17 on every frame. A press
				// before frame 60 jumps to 60, and the next one closes the popup, running event 23
				// once for achievement rewards.
				if (Config.DEBUG_CMD && canvas_.CheckKeyState(64))
				{
					frame_ = 17;
				}
				apdat_.resCom_.seb[8].Frame();
				if (canvas_.CheckKeyPulse(1048576))
				{
					if (frame_ < 60)
					{
						frame_ = 60;
					}
					else
					{
						if (type_ == TYPE_ZISSEKI_GET && !apdat_.CheckAlreadyEvent(23))
						{
							apdat_.ExecEvent(23, null, null);
						}
						return Pop();
					}
				}
			}
			else if (type_ == TYPE_MENU_TYUUDAN)
			{
				if (dialog_ != null)
				{
					// Any result from the cancel dialog, including a no, is passed up and closes
					// this menu.
					if (dialog_.type_ == TYPE_CANCEL)
					{
						result_ = dialog_.result_;
						return Pop();
					}
					dialog_ = null;
				}
				if (selectMenu_ != -1)
				{
					frame2_ = (frame2_ + 1) % int.MaxValue;
					if (frame2_ >= 10)
					{
						int index = selectMenu_;
						selectMenu_ = -1;
						frame2_ = -1;
						// Entry 17 asks for confirmation, 18 closes the menu, and 13 and 14 open
						// the config and manual forms, each after the 10-frame menu delay.
						if (index == 17)
						{
							dialog_ = new global::form.SubForm(TYPE_CANCEL);
							return Push(dialog_);
						}
						else if (index == 18)
						{
							return Pop();
						}
						else if (index == 13)
						{
							return Push(new global::form.SubForm(TYPE_CONFIG));
						}
						else if (index == 14)
						{
							return Push(new global::form.SubForm(TYPE_MANUAL));
						}
					}
				}
				int[] frameMenuRet = FrameMenu();
				if (frameMenuRet != null)
				{
					int index = frameMenuRet[0];
					select2_ = index;
					selectMenu_ = index;
				}
			}
			else if (type_ == TYPE_NEW_GAME)
			{
				// While the server refresh thread runs, the frame ends here. Success (2) pushes
				// the ready form, and failure (3) only resets the state because the thread has
				// already pushed an error dialog.
				if (threadState_ == 1)
				{
					return true;
				}
				else if (threadState_ == 2)
				{
					threadState_ = 0;
					friendForm_ = new system.form.FriendForm(system.form.FriendForm.TYPE_READY);
					return Push(friendForm_);
				}
				else if (threadState_ == 3)
				{
					threadState_ = 0;
				}
				if (friendForm_ != null)
				{
					// The ready form is pushed again until it returns a result other than -1, and
					// then the new-game form closes.
					if (friendForm_.result_ != -1)
					{
						return Pop();
					}
					friendForm_ = new system.form.FriendForm(system.form.FriendForm.TYPE_READY);
					return Push(friendForm_);
				}
				if (canvas_.CheckKeyPulse(262144))
				{
					// page_ selects the starting character from ary1_ and wraps in both
					// directions.
					page_ = (page_ + 1) % ary1_.Size();
				}
				else if (canvas_.CheckKeyPulse(65536))
				{
					page_ = (page_ - 1 + ary1_.Size()) % ary1_.Size();
				}
				if (canvas_.CheckKeyPulse(1048576))
				{
					if (select_ == 100)
					{
						// Button 100 edits the name, using text2_ as the default. The callback
						// copies a non-blank name that IsEffectiveRegistName accepts into text2_
						// and restores the soft labels in finally.
						text_ = text2_;
						system.panel.InputPanel panel = new system.panel.InputPanel(system.BririlinText.LT("名字(全角8字)"), text_, 16, 2, null);
						panel.SetItemName(system.BririlinText.LT("名字(全角8字)").Trim());
						panel.Show(canvas_, delegate(string ret)
						{
							try
							{
								if (ret != null && ret.Length > 0)
								{
									text_ = ret;
								}
								if (text_.Trim().Length == 0)
								{
									Push(MakeDialog(system.BririlinText.LT("请输入空格以外的字符")));
									return;
								}
								if (!system.friend.ui.FriendData.IsEffectiveRegistName(text_))
								{
									Push(MakeDialog(system.BririlinText.LT("有无法使用的文字")));
									return;
								}
								text2_ = text_;
							}
							catch (System.Exception e)
							{
								throw e;
							}
							finally
							{
								int i = configData_[type_][0];
								int j = configData_[type_][1];
								SetSoftLabel(main.AppData.softLabels_[i], main.AppData.softLabels_[j], null, null);
							}
						});
						return true;
					}
					else if (select_ == 200 && text2_.Length > 0)
					{
						// Button 200 works only with a name. It starts a new game, stores the
						// name, sets and initialises the leader's character, and then refreshes
						// server info on a JThread that reports through threadState_.
						system.BririlinService.GetInstance().NewGame(false);
						system.friend.MyFriend.GetInstance().SetFriendName(text2_);
						data.Character character = (data.Character)ary1_.ElementAt(page_);
						game.Human leader = apdat_.GetLeader();
						leader.characterIndex_ = character.id_;
						leader.InitializeValue();
						th_ = new java.lang.JThread(delegate()
						{
							try
							{
								apdat_.RefreshServerInfo();
								threadState_ = 2;
							}
							catch (System.Exception e)
							{
								if (Config.PRINT)
								{
									Log.Info(e);
								}
								threadState_ = 3;
								Push(MakeErrorDialog(Http.PopErrorText(), null));
							}
							finally
							{
								th_ = null;
							}
						});
						th_.Start();
						threadState_ = 1;
						return true;
					}
				}
			}
			else if (type_ == TYPE_FRIEND_SENTAKU_LIST)
			{
				// Friend picker: the same thread states as for friend search. A result with no
				// human says no friend was found; otherwise the friend is added to the MyFriend
				// list if missing and registration is offered.
				if (threadState_ == 1)
				{
					return true;
				}
				else if (threadState_ == 2)
				{
					threadState_ = 0;
					SetSoftLabel(main.AppData.softLabels_[configData_[type_][0]], main.AppData.softLabels_[configData_[type_][1]], null, null);
					if (human2_ == null)
					{
						return Push(MakeDialog(MyFormBase.LT("没有找到指定ID的好友。")));
					}

					if (!system.friend.MyFriend.GetInstance().friends_.Contains(human2_.friend_))
					{
						system.friend.MyFriend.GetInstance().friends_.AddElement(human2_.friend_);
					}
					dialog_ = new global::form.SubForm(TYPE_FRIEND_TOUROKU_KAKUNIN);
					dialog_.human_ = human2_;
					return Push(dialog_);
				}
				else if (threadState_ == 3)
				{
					threadState_ = 0;
					// A failed search resets page_ and closes the picker.
					page_ = 0;
					return Pop();
				}
				// When the friend-data form returns, every friend's human that is not already in
				// the equip list ary1_[1] is appended to the list ary1_[0], and the scroll counts
				// follow that list.
				if (friendForm_ != null)
				{
					java.util.Vector listAry = (java.util.Vector)ary1_.ElementAt(0);
					java.util.Vector equipAry = (java.util.Vector)ary1_.ElementAt(1);
					friendForm_ = null;
					system.friend.MyFriend friendInstance = system.friend.MyFriend.GetInstance();
					for (int idx = 0; idx < friendInstance.friends_.Size(); idx++)
					{
						system.friend.ui.Friend friend = (system.friend.ui.Friend)friendInstance.friends_.ElementAt(idx);
						if (equipAry.Contains(friend.GetHuman()))
						{
							continue;
						}
						listAry.AddElement(friend.GetHuman());
					}
					numElements_ = listAry.Size();
					numMaxElements_ = numElements_;
				}
				if (!apdat_.CheckAlreadyEvent(43))
				{
					apdat_.ExecEvent(43, null, null);
				}
				if (dialog_ != null)
				{
					if (dialog_.type_ == TYPE_FRIEND_TOUROKU_KAKUNIN)
					{
						if (dialog_.result_ == 0)
						{
							human_ = dialog_.human_;
							result_ = 1;
							return Pop();
						}
					}
					else if (dialog_.type_ == TYPE_FRIEND_INFO && dialog_.result_ != -1)
					{
						human_ = dialog_.human_;
						result_ = 1;
						return Pop();
					}
					dialog_ = null;
				}
				// value1_ 0 on the first frame starts the friend-data fetch once and is then set
				// to 1.
				if (value1_ == 0)
				{
					value1_ = 1;
					friendForm_ = new system.form.FriendForm(system.form.FriendForm.TYPE_FRIEND_DATA);
					return Push(friendForm_);
				}
				else if (canvas_.CheckKeyPulse(1048576))
				{
					if (select2_ != 0)
					{
						// A non-zero select2_ opens ID entry. The player's own ID is refused, and
						// a known friend who is already a resident or still has recast time is
						// refused; otherwise a thread fetches that ID with CgiGetFriendDataList.
						select2_ = 0;
						canvas_.UpdateSoftLabel();
						text_ = string.Empty;
						system.panel.InputPanel panel = new system.panel.InputPanel(system.BririlinText.LT("好友的ID"), text_, 12, 0, system.BririlinText.LT("好友的ID ").Trim());
						panel.Show(canvas_, delegate(string ret)
						{
							try
							{
								if (ret != null && ret.Equals(system.friend.MyFriend.GetInstance().GetFriendID()))
								{
									Push(MakeDialog(MyFormBase.LT("这是您的好友ID。")));
									return;
								}
								if (ret != null && ret.Length > 0)
								{
									text_ = ret;
								}
								if (text_ != null && text_.Trim().Length > 0)
								{
									system.friend.ui.Friend getFriend = system.friend.MyFriend.GetInstance().GetFriend(text_);
									if (getFriend != null)
									{
										game.Human getHuman = getFriend.GetHuman();
										if (apdat_.GetResidentFriendList().Contains(getHuman))
										{
											Push(MakeDialog(MyFormBase.LT("已经入学了。")));
											return;
										}
										if (apdat_.GetFriendRecastTime(getFriend) > -1)
										{
											string recastText = StringUtil.Replace("再过<0>之后\n可以使用。", apdat_.GetTimeString(apdat_.GetFriendRecastTime(getFriend)));
											Push(MakeDialog(recastText));
											return;
										}
									}
									human2_ = null;
									th_ = new java.lang.JThread(delegate()
									{
										try
										{
											java.util.Vector<string> friendIDs = new java.util.Vector<string>();
											friendIDs.AddElement(text_);
											// Only the first returned friend is used, and human2_
											// stays null when nothing is returned, which the state
											// 2 block above reports.
											java.util.Vector<system.friend.ui.Friend> ret2 = system.friend.MyFriend.GetInstance().CgiGetFriendDataList(friendIDs, false);
											if (ret2.Size() > 0)
											{
												system.friend.ui.Friend friend = ret2.FirstElement();
												human2_ = friend.GetHuman();
											}
											threadState_ = 2;
										}
										catch (System.Exception e)
										{
											if (Config.PRINT)
											{
												Log.Info(e);
											}
											// On failure the state is set to 3, this form is
											// popped and an error dialog is pushed.
											threadState_ = 3;
											Pop();
											Push(MakeErrorDialog(Http.PopErrorText(), null));
										}
										finally
										{
											th_ = null;
										}
									});
									th_.Start();
									threadState_ = 1;
								}
							}
							catch (System.Exception e)
							{
								throw e;
							}
							finally
							{
								SetSoftLabel(main.AppData.softLabels_[configData_[type_][0]], main.AppData.softLabels_[configData_[type_][1]], null, null);
								formMan_.DrawAllForms();
							}
						});
						return true;
					}
					// Picking from the current page refuses a friend whose recast time is above -1
					// and shows the remaining time; otherwise human_ is returned with 1.
					java.util.Vector ary = (java.util.Vector)ary1_.ElementAt(page_);
					game.Human human = (game.Human)ary.ElementAt(select_);
					if (apdat_.GetFriendRecastTime(human.friend_) > -1)
					{
						string str = StringUtil.Replace("再过<0>之后\n可以使用。", apdat_.GetTimeString(apdat_.GetFriendRecastTime(human.friend_)));
						return Push(MakeDialog(str));
					}
					human_ = human;
					result_ = 1;
					return Pop();
				}
			}
			else if (type_ == TYPE_FRIEND_LIST)
			{
				// Friend list: the thread states are handled as in the friend picker.
				if (threadState_ == 1)
				{
					return true;
				}
				else if (threadState_ == 2)
				{
					threadState_ = 0;
					SetSoftLabel(main.AppData.softLabels_[configData_[type_][0]], main.AppData.softLabels_[configData_[type_][1]], null, null);
					if (human2_ == null)
					{
						return Push(MakeDialog(LT("没有找到指定ID的好友。")));
					}

					if (!system.friend.MyFriend.GetInstance().friends_.Contains(human2_.friend_))
					{
						system.friend.MyFriend.GetInstance().friends_.AddElement(human2_.friend_);
					}
					dialog_ = new global::form.SubForm(TYPE_FRIEND_TOUROKU_KAKUNIN);
					dialog_.human_ = human2_;
					return Push(dialog_);
				}
				else if (threadState_ == 3)
				{
					threadState_ = 0;
					page_ = 0;
					return Pop();
				}
				if (dialog_ != null)
				{
					if (dialog_.type_ == TYPE_FRIEND_TOUROKU_KAKUNIN)
					{
						// A friend registered with 0 is appended to ary3_, and the scroll and
						// cursor are reset to the new size.
						if (dialog_.result_ == 0)
						{
							ary3_.AddElement(dialog_.human_);
							numElements_ = (((java.util.Vector)ary1_.ElementAt(page_)).Size());
							numMaxElements_ = numElements_;
							touchScroll_ = 0;
							numElements_ = ary3_.Size();
							numMaxElements_ = numElements_;
							select_ = -1;
						}
					}
					else
					{
						// ary4_ is a copy of ary3_ made when the info view opened. A different
						// size means a friend was removed there, so the list is refreshed;
						// otherwise a result other than -1 returns the selected friend.
						if (ary3_.Size() != ary4_.Size())
						{
							numElements_ = (((java.util.Vector)ary1_.ElementAt(page_)).Size());
							numMaxElements_ = numElements_;
							touchScroll_ = 0;
							numElements_ = ary3_.Size();
							numMaxElements_ = numElements_;
							select_ = -1;
						}
						else if (dialog_.result_ != -1)
						{
							human_ = (game.Human)ary3_.ElementAt(select_);
							result_ = 1;
							return Pop();
						}
					}
					dialog_ = null;
				}
				if (canvas_.CheckKeyPulse(1048576))
				{
					// select3_ other than -1 opens the info view for the selected friend and
					// passes value1_ as 1 if it was 0 and 0 if it was 1.
					if (select3_ != -1)
					{
						select3_ = -1;
						dialog_ = new global::form.SubForm(TYPE_FRIEND_INFO);
						dialog_.ary1_ = ary3_;
						dialog_.human_ = (game.Human)ary3_.ElementAt(select_);
						dialog_.page_ = select_;

						ary4_ = new java.util.Vector();
						for (int j = 0; j < ary3_.Size(); j++)
						{
							ary4_.AddElement(ary3_.ElementAt(j));
						}
						if (value1_ == 1)
						{
							dialog_.value1_ = 0;
						}
						if (value1_ == 0)
						{
							dialog_.value1_ = 1;
						}
						return Push(dialog_);
					}
					else if (select2_ != 0)
					{
						select2_ = 0;
						// Searching for a new ID is refused once apdat_.friends_ has reached
						// GetFriendLimitNum.
						if (apdat_.friends_.Size() >= apdat_.GetFriendLimitNum())
						{
							return Push(MakeDialog("好友满了。"));
						}
						canvas_.UpdateSoftLabel();
						text_ = string.Empty;
						system.panel.InputPanel panel = new system.panel.InputPanel(system.BririlinText.LT("好友的ID"), text_, 12, 0, system.BririlinText.LT("好友的ID ").Trim());
						panel.Show(canvas_, delegate(string ret)
						{
							try
							{
								if (ret != null && ret.Equals(system.friend.MyFriend.GetInstance().GetFriendID()))
								{
									Push(MakeDialog(LT("这是您的好友ID。")));
									return;
								}
								if (ret != null && ret.Length > 0)
								{
									text_ = ret;
								}
								if (text_ != null && text_.Trim().Length > 0)
								{
									system.friend.ui.Friend getFriend = system.friend.MyFriend.GetInstance().GetFriend(text_);
									if (getFriend != null)
									{
										game.Human getHuman = getFriend.GetHuman();
										if (apdat_.GetResidentFriendList().Contains(getHuman))
										{
											Push(MakeDialog(LT("已经入学了。")));
											return;
										}
									}
									human2_ = null;
									th_ = new java.lang.JThread(delegate()
									{
										try
										{
											java.util.Vector<string> friendIDs = new java.util.Vector<string>();
											friendIDs.AddElement(text_);
											java.util.Vector<system.friend.ui.Friend> ret2 = system.friend.MyFriend.GetInstance().CgiGetFriendDataList(friendIDs, false);
											if (ret2.Size() > 0)
											{
												system.friend.ui.Friend friend = ret2.FirstElement();
												human2_ = friend.GetHuman();
											}
											threadState_ = 2;
										}
										catch (System.Exception e)
										{
											if (Config.PRINT)
											{
												Log.Info(e);
											}
											threadState_ = 3;
											Pop();
											Push(MakeErrorDialog(Http.PopErrorText(), null));
										}
										finally
										{
											th_ = null;
										}
									});
									th_.Start();
									threadState_ = 1;
								}
							}
							catch (System.Exception e)
							{
								throw e;
							}
							finally
							{
								SetSoftLabel(main.AppData.softLabels_[configData_[type_][0]], main.AppData.softLabels_[configData_[type_][1]], null, null);
								formMan_.DrawAllForms();
							}
						});
						return true;
					}
					else if (value1_ == 1)
					{
						// In value1_ 1 mode a friend still in recast is refused; value1_ 0 opens
						// the info view and any other case returns the selected friend.
						game.Human getHuman = (game.Human)ary3_.ElementAt(select_);
						if (apdat_.GetFriendRecastTime(getHuman.friend_) > -1)
						{
							string str = StringUtil.Replace("再过<0>之后\n可以使用。", apdat_.GetTimeString(apdat_.GetFriendRecastTime(getHuman.friend_)));
							return Push(MakeDialog(str));
						}
					}
					if (value1_ == 0)
					{
						ary4_ = new java.util.Vector();
						for (int j = 0; j < ary3_.Size(); j++)
						{
							ary4_.AddElement(ary3_.ElementAt(j));
						}
						dialog_ = new global::form.SubForm(TYPE_FRIEND_INFO);
						dialog_.ary1_ = ary3_;
						dialog_.human_ = (game.Human)ary3_.ElementAt(select_);
						dialog_.page_ = select_;

						dialog_.value1_ = 1;
						return Push(dialog_);
					}
					human_ = (game.Human)ary3_.ElementAt(select_);
					result_ = 1;
					return Pop();
				}
			}
			else if (type_ == TYPE_FRIEND_OWAKARE_LIST)
			{
				if (dialog_ != null)
				{
					// The first returned child decides: a result other than -1 passes result_ and
					// human_ up, and the list closes either way.
					if (dialog_.result_ != -1)
					{
						result_ = dialog_.result_;
						human_ = dialog_.human_;
					}
					return Pop();
				}
				if (canvas_.CheckKeyPulse(1048576))
				{
					dialog_ = new global::form.SubForm(TYPE_FRIEND_INFO);
					dialog_.ary1_ = ary3_;
					dialog_.human_ = (game.Human)ary3_.ElementAt(select_);
					dialog_.page_ = select_;
					dialog_.value1_ = 1;
					return Push(dialog_);
				}
			}
			else if (type_ == TYPE_FRIEND_TOUROKU_KAKUNIN)
			{
				if (dialog_ != null)
				{
					// A yes (0) from any child other than the goodbye list opens that list for
					// human_.
					if (dialog_.type_ != TYPE_FRIEND_OWAKARE_LIST && dialog_.result_ == 0)
					{
						dialog_ = new global::form.SubForm(TYPE_FRIEND_OWAKARE_LIST);
						dialog_.human_ = human_;
						return Push(dialog_);
					}
					dialog_ = null;
				}
				frame_ = (frame_ + 1) % int.MaxValue;
				if (canvas_.CheckKeyRepeat(262144))
				{
					select_ = (select_ + 1) % selectButtons_.Length;
				}
				else if (canvas_.CheckKeyRepeat(65536))
				{
					select_ = (select_ - 1 + selectButtons_.Length) % selectButtons_.Length;
				}
				else if (canvas_.CheckKeyPulse(1048576) || (Config.DEBUG_CMD && canvas_.CheckKeyState(64)))
				{
					if (select_ == 0)
					{
						// When the resident friends number more than the limit (21 against a limit
						// of 20), the player is asked to say goodbye to one. Otherwise bit 1 is
						// set on the friend flag, the human is added and 0 is returned.
						if (apdat_.GetResidentFriendList().Size() > apdat_.GetFriendLimitNum())
						{
							dialog_ = MakeDialog("好友满了。\n要和其他的好友告别吗？", BUTTONSTR_HAI_IIE);
							return Push(dialog_);
						}
						int flag = human_.friend_.flag_.Get();
						flag = BitUtil.On(flag, 1);
						human_.friend_.flag_ = new SecureInt(flag);
						apdat_.AddFriend(human_);
						result_ = 0;
						return Pop();
					}
					else
					{
						result_ = 1;
						return Pop();
					}
				}
			}
			else if (type_ == TYPE_FRIEND_BONUS)
			{
				// A friend confirmed in the info view goes on to registration. Leaving with soft
				// label 3 clears bit 12 in the flags of every listed friend.
				if (dialog_ != null && dialog_.type_ == TYPE_FRIEND_INFO)
				{
					if (dialog_.result_ != -1)
					{
						dialog_ = null;
						game.Human human = (game.Human)ary3_.ElementAt(select_);
						SubForm sub = new global::form.SubForm(TYPE_FRIEND_TOUROKU_KAKUNIN);
						sub.human_ = human;
						return Push(sub);
					}
					dialog_ = null;
				}
				if (canvas_.CheckKeyPulse(1048576))
				{
					dialog_ = new global::form.SubForm(TYPE_FRIEND_INFO);
					dialog_.ary1_ = ary3_;
					dialog_.human_ = (game.Human)ary3_.ElementAt(select_);
					dialog_.page_ = select_;
					dialog_.value1_ = 3;
					return Push(dialog_);
				}
				else if (apdat_.IsPushSoftLabel(3))
				{
					for (int j = 0; j < ary3_.Size(); j++)
					{
						game.Human human = (game.Human)ary3_.ElementAt(j);
						if (BitUtil.Check(human.friend_.flag_.Get(), 12))
						{
							int flag = human.friend_.flag_.Get();
							flag = BitUtil.Off(flag, 12);
							human.friend_.flag_ = new SecureInt(flag);
						}
					}
					return Pop();
				}
			}
			else if (type_ == TYPE_SYUGYOU_LIST)
			{
				// Syugyou list: event 42 runs once. A confirmed setup calls Setup on the selected
				// slot with the map group and humans, and a yes on the purchase question pays
				// GetOpenCost, enables the slot, runs event 48 and saves.
				if (!apdat_.CheckAlreadyEvent(42))
				{
					apdat_.ExecEvent(42, null, null);
				}
				if (dialog_ != null)
				{
					if (dialog_.type_ == TYPE_SYUGYOU_CONFIRM)
					{
						if (dialog_.result_ != -1)
						{
							game.Syugyou syugyou = (game.Syugyou)ary1_.ElementAt(select_);
							syugyou.Setup(apdat_.mapgroupData_[dialog_.value1_], dialog_.ary1_);
						}
					}
					else
					{
						if (dialog_.result_ == 0)
						{
							game.Syugyou syugyou = (game.Syugyou)ary1_.ElementAt(select_);
							apdat_.SubMedal(syugyou.GetOpenCost());
							syugyou.enable_ = true;
							apdat_.ExecEvent(48, null, null);
							system.BririlinService.GetInstance().SaveAll();
						}
					}
					dialog_ = null;
				}
				// Every frame any finished Syugyou opens its result screen before input is read,
				// starting with the lowest index.
				for (int j = 0; j < apdat_.syugyouList_.Size(); j++)
				{
					game.Syugyou syugyou = apdat_.syugyouList_.ElementAt(j);
					if (syugyou.IsFinish())
					{
						SubForm sub = new SubForm(TYPE_SYUGYOU_RESULT);
						sub.value1_ = j;
						return Push(sub);
					}
				}
				if (canvas_.CheckKeyPulse(1048576))
				{
					// A disabled slot offers purchase if enough medals are held. An enabled slot
					// with no mapgroup_ opens setup; a busy slot does nothing.
					game.Syugyou syugyou = (game.Syugyou)ary1_.ElementAt(select_);
					if (!syugyou.enable_)
					{
						if (apdat_.GetMedal() < syugyou.GetOpenCost())
						{
							SubForm sub = new global::form.SubForm(TYPE_TICKET_TARINAI);
							return Push(sub);
						}
						string str = StringUtil.Replace("要用<0>张券\n扩张修行箱吗？", java.lang.JString.ValueOf(syugyou.GetOpenCost()));
						dialog_ = MakeDialog(str, BUTTONSTR_HAI_IIE);
						return Push(dialog_);
					}
					else if (syugyou.mapgroup_ == null)
					{
						dialog_ = new global::form.SubForm(TYPE_SYUGYOU_CONFIRM);
						return Push(dialog_);
					}
				}
			}
			else if (type_ == TYPE_SYUGYOU_MAPGROUP_LIST)
			{
				if (canvas_.CheckKeyPulse(1048576))
				{
					// Returns the id of the chosen map group.
					data.MapGroupData mapGroup = (data.MapGroupData)ary1_.ElementAt(select_);
					result_ = mapGroup.id_;
					return Pop();
				}
			}
			else if (type_ == TYPE_SYUGYOU_CONFIRM)
			{
				if (dialog_ != null)
				{
					// value1_ holds the chosen map group id, and ary1_ the humans returned in the
					// resident list's ary2_.
					if (dialog_.type_ == TYPE_SYUGYOU_RESIDENT_LIST)
					{
						if (dialog_.result_ != -1)
						{
							ary1_ = dialog_.ary2_;
						}
					}
					else if (dialog_.type_ == TYPE_SYUGYOU_MAPGROUP_LIST && dialog_.result_ != -1)
					{
						value1_ = dialog_.result_;
					}
					dialog_ = null;
				}
				if (canvas_.CheckKeyPulse(1048576))
				{
					// Button 100 picks a group, and 200 picks humans but asks for a group first
					// while value1_ is -1. Button 300 charges the number of humans times the
					// group's syugyouMoney_: 3 humans at 200 cost 600.
					if (select_ == 100)
					{
						dialog_ = new global::form.SubForm(TYPE_SYUGYOU_MAPGROUP_LIST);
						return Push(dialog_);
					}
					else if (select_ == 200)
					{
						if (value1_ == -1)
						{
							dialog_ = new global::form.SubForm(TYPE_SYUGYOU_MAPGROUP_LIST);
							return Push(dialog_);
						}
						dialog_ = new global::form.SubForm(TYPE_SYUGYOU_RESIDENT_LIST);
						dialog_.ary2_ = ary1_;
						dialog_.value4_ = value1_;
						return Push(dialog_);
					}
					else if (select_ == 300)
					{
						int price = ary1_.Size() * apdat_.mapgroupData_[value1_].syugyouMoney_;
						if (apdat_.GetMoney() < price)
						{
							return Push(MakeDialog("钱不够。"));
						}
						apdat_.SubMoney(price);
						result_ = 0;
						return Pop();
					}
				}
			}
			else if (type_ == TYPE_SYUGYOU_RESULT)
			{
				// Syugyou result: page 0 waits for a key press. On the next page ResultUpdate runs
				// on every frame from frame 20, and after IsResultFinish a key press grants type
				// 5, 6 and 7 rewards as the stage result does, then resets the slot and closes.
				frame_ = (frame_ + 1) % int.MaxValue;
				apdat_.resCom_.seb[8].Frame();

				Syugyou syugyou = apdat_.syugyouList_.ElementAt(value1_);
				if (page_ == 0)
				{
					if (canvas_.CheckKeyPulse(1048576))
					{
						page_ = 1;
						frame_ = 0;
					}
				}
				else if (frame_ >= 20)
				{
					syugyou.ResultUpdate();
					if (syugyou.IsResultFinish() && canvas_.CheckKeyPulse(1048576))
					{
						for (int j = 0; j < syugyou.rewards_.Size(); j++)
						{
							game.Reward reward = syugyou.rewards_.ElementAt(j);
							if (reward.type_ == 5)
							{
								game.Takarabako takarabako = new game.Takarabako(apdat_.characters_[reward.value_], 7200L);
								apdat_.takarabako_.AddElement(takarabako);
							}
							if (reward.type_ == 6)
							{
								game.Takarabako takarabako = new game.Takarabako(apdat_.stageItemData_[reward.value_], 7200L);
								apdat_.takarabako_.AddElement(takarabako);
							}
							if (reward.type_ == 7)
							{
								apdat_.stageItemData_[reward.value_].AddStock(1);
							}
						}
						syugyou.Reset();
						return Pop();
					}
				}
			}
			else if (type_ == TYPE_HEYA_LIST)
			{
				if (dialog_ != null)
				{
					// The confirmation returns an index into ary1_, and the id of the room at that
					// index is passed up.
					if (dialog_.type_ == TYPE_HEYA_CONFIRM && dialog_.result_ != -1)
					{
						data.HeyaData heya = (data.HeyaData)ary1_.ElementAt(dialog_.result_);
						result_ = heya.id_;
						return Pop();
					}
					dialog_ = null;
				}
				if (canvas_.CheckKeyPulse(1048576))
				{
					data.HeyaData nowHeya = apdat_.heyaData_[value1_];
					data.HeyaData selectHeya = (data.HeyaData)ary1_.ElementAt(select_);
					// Only rooms with the same size_ as the current room value1_ can be chosen.
					if (nowHeya.size_ != selectHeya.size_)
					{
						string str = StringUtil.Replace("请选择<0>格的房间", java.lang.JString.ValueOf(nowHeya.size_));
						return Push(MakeDialog(str));
					}
					dialog_ = new global::form.SubForm(TYPE_HEYA_CONFIRM);
					dialog_.ary1_ = ary1_;
					dialog_.page_ = select_;
					return Push(dialog_);
				}
			}
			else if (type_ == TYPE_HEYA_LEVEL_UP)
			{
				// Room level-up: page 0 handles the purchase and page 1 the animation. Button 1
				// cancels, and a room already at levelMax_ closes at once.
				if (page_ == 1)
				{
					frame_ = (frame_ + 1) % int.MaxValue;
					apdat_.resCom_.seb[8].Frame();
				}
				if (canvas_.CheckKeyPulse(1048576))
				{
					if (page_ == 0)
					{
						if (select_ == 1)
						{
							result_ = -1;
							return Pop();
						}
						data.HeyaData heya = apdat_.heyaData_[value1_];
						if (heya.level_ >= heya.levelMax_)
						{
							return Pop();
						}
						if (apdat_.GetResearchPoint() < apdat_.gakkou_.GetHeyaPrice(heya.id_))
						{
							return Push(MakeDialog("斗士徽章不够"));
						}
						// Research points are paid, jingle_ 7 plays, page 1 starts and the game is
						// saved. Save errors are only logged when Config.PRINT is set.
						apdat_.SubResearchPoint(apdat_.gakkou_.GetHeyaPrice(heya.id_));
						jingle_ = 7;
						page_ = 1;
						frame_ = 0;
						try
						{
							system.BririlinService.GetInstance().SaveAll();
						}
						catch (System.Exception e)
						{
							if (Config.PRINT)
							{
								Log.Info(e);
							}
						}
					}
					else
					{
						data.HeyaData heya = apdat_.heyaData_[value1_];
						// A key press on page 1 raises the level by one, up to levelMax_, and goes
						// back to page 0.
						heya.level_ = AppData.ClampMax(heya.level_ + 1, heya.levelMax_);
						page_ = 0;
					}
				}
				// During the first 50 frames of the animation the frame ends here, which skips the
				// soft-label checks.
				if (page_ == 1 && frame_ < 50)
				{
					return true;
				}
			}
			else if (type_ == TYPE_HEYA_CONFIRM)
			{
				// Pages through the candidate rooms. Confirming pays the price of the room shown,
				// saves and returns page_.
				if (canvas_.CheckKeyPulse(65536))
				{
					page_ = (page_ - 1 + ary1_.Size()) % ary1_.Size();
				}
				if (canvas_.CheckKeyPulse(262144))
				{
					page_ = (page_ + 1 + ary1_.Size()) % ary1_.Size();
				}
				if (canvas_.CheckKeyPulse(1048576))
				{
					if (select_ == 1)
					{
						result_ = -1;
						return Pop();
					}
					data.HeyaData heya = (data.HeyaData)ary1_.ElementAt(page_);
					if (apdat_.GetResearchPoint() < apdat_.gakkou_.GetHeyaPrice(heya.id_))
					{
						return Push(MakeDialog("斗士徽章不够"));
					}
					apdat_.SubResearchPoint(apdat_.gakkou_.GetHeyaPrice(heya.id_));
					result_ = page_;
					try
					{
						system.BririlinService.GetInstance().SaveAll();
					}
					catch (System.Exception e)
					{
						if (Config.PRINT)
						{
							Log.Info(e);
						}
					}
					return Pop();
				}
			}
			else if (type_ == TYPE_HEYA_KAIHOU_CONFIRM)
			{
				if (canvas_.CheckKeyPulse(1048576))
				{
					if (select_ == 1)
					{
						result_ = -1;
						return Pop();
					}
					// Only checks that enough research points exist before returning page_;
					// nothing is paid in this branch.
					data.HeyaData heya = apdat_.heyaData_[value1_];
					if (apdat_.GetResearchPoint() < apdat_.gakkou_.GetHeyaPrice(heya.id_))
					{
						return Push(MakeDialog("斗士徽章不够"));
					}
					result_ = page_;
					return Pop();
				}
			}
			else if (type_ == TYPE_RECYCLE_SHOP_TOP)
			{
				if (canvas_.CheckKeyPulse(1048576))
				{
					// The chosen tab index goes to the recycle shop as value1_.
					SubForm sub = new SubForm(TYPE_RECYCLE_SHOP);
					sub.value1_ = select_;
					return Push(sub);
				}
			}
			else if (type_ == TYPE_RECYCLE_SHOP)
			{
				if (dialog_ != null)
				{
					if (dialog_.result_ != -1)
					{
						// Resident exchange removes the chosen humans and adds one unit of the
						// item. Item exchange takes the counts in list1_ from each item and gives
						// a new resident on page 0 or one unit of an item on page 1; the game is
						// saved each time.
						if (dialog_.type_ == TYPE_RESIDENT_RECYCLE_LIST)
						{
							for (int j = 0; j < dialog_.ary2_.Size(); j++)
							{
								game.Human human = (game.Human)dialog_.ary2_.ElementAt(j);
								apdat_.RemoveHuman(human);
							}
							data.StageItemData itemData = (data.StageItemData)ary1_.ElementAt(select_);
							itemData.AddStock(1);
							SubForm sub = new SubForm(TYPE_ITEM_GET);
							sub.value1_ = itemData.id_;
							sub.value2_ = 1;
							Push(sub);
							try
							{
								system.BririlinService.GetInstance().SaveAll();
							}
							catch (System.Exception e)
							{
								if (Config.PRINT)
								{
									Log.Info(e);
								}
							}
						}
						else if (dialog_.type_ == TYPE_ITEM_RECYCLE_LIST && page_ == 0)
						{
							for (int j = 0; j < dialog_.ary1_.Size(); j++)
							{
								if (dialog_.list1_[j] <= 0)
								{
									continue;
								}
								data.StageItemData useItem = (data.StageItemData)dialog_.ary1_.ElementAt(j);
								useItem.SubStock(dialog_.list1_[j]);
							}
							data.Character character = (data.Character)ary1_.ElementAt(select_);
							game.Human human = apdat_.AddResident(character.id_);
							SubForm sub = new SubForm(TYPE_NEW_RESIDENT);
							sub.human_ = human;
							Push(sub);
							try
							{
								system.BririlinService.GetInstance().SaveAll();
							}
							catch (System.Exception e)
							{
								if (Config.PRINT)
								{
									Log.Info(e);
								}
							}
						}
						else if (dialog_.type_ == TYPE_ITEM_RECYCLE_LIST && page_ == 1)
						{
							for (int j = 0; j < dialog_.ary1_.Size(); j++)
							{
								if (dialog_.list1_[j] <= 0)
								{
									continue;
								}
								data.StageItemData useItem = (data.StageItemData)dialog_.ary1_.ElementAt(j);
								useItem.SubStock(dialog_.list1_[j]);
							}
							data.StageItemData itemData = (data.StageItemData)ary1_.ElementAt(select_);
							itemData.AddStock(1);
							SubForm sub = new SubForm(TYPE_ITEM_GET);
							sub.value1_ = itemData.id_;
							sub.value2_ = 1;
							Push(sub);
							try
							{
								system.BririlinService.GetInstance().SaveAll();
							}
							catch (System.Exception e)
							{
								if (Config.PRINT)
								{
									Log.Info(e);
								}
							}
						}
					}
					dialog_ = null;
				}
				if (canvas_.CheckKeyPulse(1048576))
				{
					// Each page opens its exchange list with value1_ passed on as the index into
					// RECYCLE_KOUKAN_TERM_VALUE.
					if (page_ == 0)
					{
						dialog_ = new global::form.SubForm(TYPE_ITEM_RECYCLE_LIST);
						dialog_.value1_ = value1_;
						dialog_.value2_ = 0;
						return Push(dialog_);
					}
					else if (page_ == 1)
					{
						dialog_ = new global::form.SubForm(TYPE_ITEM_RECYCLE_LIST);
						dialog_.value1_ = value1_;
						dialog_.value2_ = 1;
						return Push(dialog_);
					}
					else if (page_ == 2)
					{
						dialog_ = new global::form.SubForm(TYPE_RESIDENT_RECYCLE_LIST);
						dialog_.value1_ = 0;
						dialog_.value3_ = value1_;
						return Push(dialog_);
					}
				}
			}
			else if (type_ == TYPE_ITEM_RECYCLE_LIST)
			{
				if (dialog_ != null)
				{
					// A yes (0) on the exchange question returns 1, which the recycle shop treats
					// as a completed exchange.
					if (dialog_.result_ == 0)
					{
						result_ = 1;
						return Pop();
					}
					dialog_ = null;
				}
				// list1_ holds the amount of each item to give. The 65536 key lowers the selected
				// amount, inside 0 to its stock.
				if (canvas_.CheckKeyRepeat(65536))
				{
					data.StageItemData itemData = (data.StageItemData)ary1_.ElementAt(select_);
					list1_[select_] = AppData.Clamp(list1_[select_] - 1, 0, itemData.GetStock());
				}
				else if (canvas_.CheckKeyRepeat(262144))
				{
					// The 262144 key raises the selected amount only while the total is below the
					// requirement: with a requirement of 5 and amounts 2 and 3, nothing changes.
					int total = 0;
					for (int j = 0; j < list1_.Length; j++)
					{
						total += list1_[j];
					}
					int remain = AppData.RECYCLE_KOUKAN_TERM_VALUE[value1_] - total;
					if (remain > 0)
					{
						data.StageItemData itemData = (data.StageItemData)ary1_.ElementAt(select_);
						list1_[select_] = AppData.Clamp(list1_[select_] + 1, 0, itemData.GetStock());
					}
				}
				if (canvas_.CheckKeyPulse(1048576) && select2_ != 0)
				{
					dialog_ = MakeDialog("要交换吗？", BUTTONSTR_HAI_IIE);
					return Push(dialog_);
				}
			}
			else if (type_ == TYPE_SKIP_SETSUMEI)
			{
				if (canvas_.CheckKeyPulse(1048576))
				{
					// Any confirm press returns 0.
					result_ = 0;
					return Pop();
				}
			}
			// Reached by every form that did not return above: soft label 3 closes this form and
			// soft label 30 closes all sub forms.
			if (apdat_.IsPushSoftLabel(3))
			{
				return Pop();
			}
			else if (apdat_.IsPushSoftLabel(30))
			{
				PopAllSubForms();
				return true;
			}
			return true;

		}
	}
}
