/*
 * Draws one of several modal dialogs onto the shared Graphics each frame, picked by the form's
 * type_ field; any type not handled here goes to _draw3. Every branch first draws a window frame
 * (DrawWindow6, DrawWindow or DrawFillWindow) and then places all of its content relative to the
 * rectangle that call returns. Most branches read form state set up elsewhere, such as human_,
 * chara_, ary1_, ary2_, page_, value1_, selectButtons_, list1_ and the frame counters, and do not
 * change it. Instead they register touch regions through AddTouch and the AddCommandButton
 * helpers, whose ids (often a base value OR'd with a button index) the input code reads later.
 * Several popup branches share one fade-in recipe: while feedInFrame_ is below FEED_IN_FRAME_END
 * they draw with a blended render mode and reset it to (0, 255, 0) at the end.
 */
using System;
using kairo.unity;
using kairo.unity.graph;
using kairo.unity.ui;
using kairo.unity.util;
using kairo.unity.surface;
using game;
using data;
using java.util;

namespace form
{
	public partial class SubForm : MyFormBase
	{
		/// <summary>
		/// Per-frame renderer for this group of dialog types; it draws only and returns nothing.
		/// Branches are mutually exclusive, so adding a new type means adding an else-if here or
		/// handling it in _draw3, which is reached only when no branch matches.
		/// </summary>
		private void _draw2(Graphics g)
		{
			int x, y;
			// Resident, new-resident and friend screens share one full-window status layout; only
			// the title, paging and the bottom buttons differ between the three.
			if(type_ == TYPE_RESIDENT_INFO || type_ == TYPE_NEW_RESIDENT || type_ == TYPE_FRIEND_INFO)
			{
				int wndFlag = WNDFLAG_FILL_WINDOW;
				int page = 0;
				int pageTotal = 0;
				string title = null;
				// Only the two info types show a title and paging, using page_ and the size of
				// ary1_; the new-resident screen passes an empty title and page 0 of 0.
				if(type_ == TYPE_RESIDENT_INFO)
				{
					title = "斗士情报";
					page = page_;
					pageTotal = ary1_.Size();
				}
				else if(type_ == TYPE_FRIEND_INFO)
				{
					title = "好友情报";
					page = page_;
					pageTotal = ary1_.Size();
				}
				else
				{
					title = "";
				}
				int[] a2 = DrawWindow6(g, title, wndFlag, page, pageTotal);
				
				// The new-resident screen adds a sprite centred above the window's top edge, which
				// takes the place of the missing title.
				if(type_ == TYPE_NEW_RESIDENT)
				{
					apdat_.resCom_.seb[112].DrawFrame(g, VIEW_W/2, a2[WNDRET_TOP] - 36 + 6, apdat_.resCom_.img, 1);
				}
				
				// Display data starts from chara_ but is replaced by human_'s character and level
				// cap when human_ is set. Later parts of this branch call human_ directly (level,
				// exp, skill, cost), so they rely on human_ being present.
				Character tmp_chara = chara_;
				int tmp_chara_level_max = 0;
				if(chara_ != null) tmp_chara_level_max = tmp_chara.GetLevelMax();
				if(human_ != null)
				{
					tmp_chara = human_.GetCharacter();
					tmp_chara_level_max = human_.GetLevelMax();
				}
				
				// キャラ表示
				int[] ary5 = main.AppData.FillRect(g, a2[WNDRET_LEFT] + 14, a2[WNDRET_TOP] + 27, 95, 66, Graphics.GetColorOfRGB(52, 56, 147));
				// The background frame is drawn offset by (-90, -60) and clipped to the inside of
				// the filled rect, one pixel in on each side, so only the part inside the portrait
				// box shows.
				g.ClipRect(ary5[0] + 1, ary5[1] + 1, ary5[2] - 2, ary5[3] - 2);
				apdat_.resBG_.seb[8].DrawFrame(g, ary5[0] - 90, ary5[1] - 60, apdat_.resBG_.img, 0);
				g.PopClip();
				// The character is anchored at the horizontal centre of the portrait box, 10
				// pixels above its bottom edge.
				tmp_chara.DrawScale(g, ary5[0] + ary5[2] / 2, ary5[1] + ary5[3] - 10, 0, tmp_chara.GetSebWait());
				// On the new-resident screen the speech bubble appears after frame 10, placed
				// above the character's head by subtracting height_ from the character's foot
				// position.
				if(type_ == TYPE_NEW_RESIDENT && frame_ > 10)
				{
					apdat_.DrawFukidashi(g, ary5[0] + ary5[2] / 2, ary5[1] + ary5[3] - 10 - tmp_chara.height_, 0);
				}
				
				// 名前
				x = a2[WNDRET_LEFT] + 38;
				y = a2[WNDRET_TOP] + 9;
				
				string tmp_name = tmp_chara.name_;
				// The name and element shown both come from human_ when it is set, so a resident's
				// own values take priority over the base character's.
				if(human_ != null) tmp_name = human_.GetName();
				
				g.PushFont(10);
				g.SetColor(main.AppData.COLOR_WHITE);
				g.DrawString(tmp_name, x, y);
				g.PopFont();
				
				// 属性
				int tmp_want_element = tmp_chara.element_;
				if(human_ != null) tmp_want_element = human_.GetElement();
				
				apdat_.resCom_.seb[170].DrawFrame(g, (float)(a2[WNDRET_LEFT] + 14), (float)(a2[WNDRET_TOP] + 3), apdat_.resCom_.img, tmp_want_element);
				
				// レベル
				apdat_.resCom_.seb[103].DrawFrame(g, (float)(a2[WNDRET_LEFT] + 16), (float)(a2[WNDRET_TOP] + 25 - 32), apdat_.resCom_.img, 0);
				// The same sprite is drawn twice at the same spot under two render modes: first
				// frame 20, then frame 10 plus GetStarHyouzi. The second SetRenderMode call
				// returns to (0, 255, 0), the mode the other branches reset to.
				g.SetRenderMode(0, 0, 255);
				apdat_.resCom_.seb[126].DrawFrame(g, (float)(a2[WNDRET_LEFT] + 16 + 20), (float)(a2[WNDRET_TOP] - 9), apdat_.resCom_.img, 20);
				g.SetRenderMode(0, 255, 0);
				apdat_.resCom_.seb[126].DrawFrame(g, (float)(a2[WNDRET_LEFT] + 16 + 20), (float)(a2[WNDRET_TOP] - 9), apdat_.resCom_.img, 10 + tmp_chara.GetStarHyouzi());
				
				// レベルと経験値
				int tmp_statlas_x = ary5[0] + ary5[2] + 2;
				int tmp_statlas_x2 = tmp_statlas_x + 115;
				int tmp_statlas_y = ary5[1];
				int tmp_statlas_y2 = tmp_statlas_y + 2;
				
				// LEVEL
				apdat_.resCom_.seb[40].DrawFrame(g, (float)(tmp_statlas_x), (float)(tmp_statlas_y2), apdat_.resCom_.img, 0);
				apdat_.DrawNumImage(g, 12, "", human_.GetLevel(), "", tmp_statlas_x + 30, tmp_statlas_y2, 0, 2);
				// DrawNumImage returns an x coordinate, and the code uses it to place the
				// separator and second label to the left of the drawn level cap, so the labels
				// follow the number's width.
				int x3_ = apdat_.DrawNumImage(g, 12, "", tmp_chara_level_max, "", tmp_statlas_x2, tmp_statlas_y2, 0, 4);
				apdat_.resCom_.seb[97].DrawFrame(g, (float)(x3_ - 18 - 22), (float)(tmp_statlas_y2 - 2), apdat_.resCom_.img, 0);
				apdat_.resCom_.seb[40].DrawFrame(g, (float)(x3_ - 18), (float)(tmp_statlas_y2), apdat_.resCom_.img, 0);
				
				// EXP
				int tmp_want_exp = human_.GetNextExp(human_.GetLevel()) - (int)human_.exp_;
				if(human_.GetLevel() >= tmp_chara_level_max)
				{
					tmp_want_exp = -1;
				}
				// Whichever path is taken, x3_ ends at the left side of the value. The two labels
				// are then placed 17 and 19 pixels further left in turn.
				x3_ = tmp_statlas_x - 10;
				if(tmp_want_exp != -1)
				{
					x3_ = apdat_.DrawNumImage(g, 20, "", tmp_want_exp, "", tmp_statlas_x2, tmp_statlas_y2 + 13, 0, 4);
				}
				else
				{
					apdat_.resNum_.seb[20].DrawFrame(g, (float)(tmp_statlas_x2 - 10), (float)(tmp_statlas_y2 + 13), apdat_.resNum_.img, 13);
					// For the capped case there is no returned width, so a fixed x of
					// tmp_statlas_x2 - 11 stands in for the left edge of the glyph.
					x3_ = tmp_statlas_x2 - 11;
				}
				x3_ -= 17;
				apdat_.resCom_.seb[29].DrawFrame(g, (float)x3_, (float)(tmp_statlas_y2 + 13), apdat_.resCom_.img, 0);
				x3_ -= 19;
				apdat_.resCom_.seb[86].DrawFrame(g, (float)x3_, (float)(tmp_statlas_y2 + 13 + 1), apdat_.resCom_.img, 0);
				
				int tmp_want_y = tmp_statlas_y + 32 - 6;
				
				// スキル
				apdat_.resCom_.seb[44].DrawFrame(g, (float)tmp_statlas_x, (float)tmp_want_y, apdat_.resCom_.img, 0);
				Skill tmp_skill = human_.GetSkill();
				// The skill button uses its rectangle from indices 4 to 7 of the returned array
				// (x, y, width, height), as the star, name and MP drawing below show. The final
				// flag is true only on the resident-info screen.
				int[] ary_skill = AddCommandButtonSkill(g, tmp_statlas_x, tmp_want_y + 11, "", 132072, null, type_ == TYPE_RESIDENT_INFO);
				apdat_.DrawSkillStar(g, tmp_skill.GetAttackMotionData(), ary_skill[4] + 2, ary_skill[5] - 1);
				g.PushFont(10);
				TextLayout.Draw(g, tmp_skill.GetName(), ary_skill[4] + 20, ary_skill[5] + 3, ary_skill[6] - 8, ary_skill[7] - 15, main.AppData.COLOR_BLACK, 0, 1);
				// The MP number is right-anchored 8 pixels in from the button's right edge, and
				// the "MP" label is drawn just left of the x that comes back.
				x3_ = apdat_.DrawNumImage(g, 8, "", tmp_skill.GetMp(), "", ary_skill[4] + ary_skill[6] - 8, ary_skill[5] + 15 + 1, 0, 4);
				g.SetColor(main.AppData.COLOR_BLACK);
				g.DrawString("MP", x3_ - 1, ary_skill[5] + 15, 4);
				g.PopFont();
				
				// パラメータ
				int[] ary4 = main.AppData.FillRect2(g, ary5[0], ary5[1] + ary5[3] + 2, ary5[2], 93, Graphics.GetColorOfRGB(102, 164, 193), Graphics.GetColorOfRGB(239, 250, 255));
				
				// Seven stat rows, each 12 pixels apart. A resident's own stats are used when
				// human_ is set; otherwise the base character's GetParam(i, 1) is used.
				for(int i2=0; i2<7; i2++)
				{
					int tmp_want_para = 0;
					if(human_ != null)
					{
						tmp_want_para = human_.GetParam(i2);
					}
					else
					{
						tmp_want_para = tmp_chara.GetParam(i2, 1);
					}
					
					main.AppData.DrawString(g, Character.PARAM_NAME[i2], ary4[0] + 4, ary4[1] + 6 + 12*i2, main.AppData.COLOR_BLACK, 1, 10);
					main.AppData.DrawString(g, ":", ary4[0] + 49, ary4[1] + 6 + 12*i2, main.AppData.COLOR_BLACK, 2, 10);
					apdat_.DrawNumImage(g, 4, "", tmp_want_para, "", ary4[0] + ary4[2] - 3, ary4[1] + 6 + 12*i2, 0, 4);
				}
				
				// コスト
				int[] ary3 = main.AppData.FillRect2(g, tmp_statlas_x, ary4[1], 115, ary4[3], Graphics.GetColorOfRGB(102, 164, 193), Graphics.GetColorOfRGB(239, 250, 255));
				
				apdat_.resCom_.seb[99].DrawFrame(g, (float)ary3[0], (float)(ary3[1] + 1), apdat_.resCom_.img, 0);
				apdat_.resCom_.seb[168].DrawFrame(g, (float)(ary3[0] + 5), (float)(ary3[1] + 1 + 1), apdat_.resCom_.img, 0);
				apdat_.resNum_.seb[20].DrawFrame(g, (float)(ary3[0] + 1 + 78), (float)(ary3[1] + 2 + 2), apdat_.resNum_.img, 23);
				// The current cost is right-anchored at +76 and the maximum is drawn from +86. The
				// frame drawn at +78 sits between the two values.
				apdat_.DrawNumImage(g, 20, "", human_.GetCost(), "", ary3[0] + 1 + 76, ary3[1] + 2 + 2, 0, 4);
				apdat_.DrawNumImage(g, 20, "", human_.GetCostMax(), "", ary3[0] + 1 + 86, ary3[1] + 2 + 2, 0, 1);
				
				// 技
				int tmp_x_ = ary3[0] + 6;
				int tmp_y_ = ary3[1] + 2 + 16;
				int tmp_begin = 0;
				// ScrollList is called before listViewH_ and GetLinesNum are read, so the scroll
				// sizes used below are the ones in effect after that call.
				ScrollList(12, tmp_begin, false, false);
				
				int tmp_size = 0;
				int tmp_view_h = listViewH_;
				int tmp_num_lines = GetLinesNum();
				// Content height is the line count times the 12-pixel row height, which matches
				// the row step used when drawing the ability names.
				int tmp_max_h = tmp_num_lines * 12;
				
				// スクロールバー
				if(numElements_ > numMaxViewW_ * numMaxViewH_)
				{
					apdat_.DrawVerticalScroll00(g, ary3[0] + ary3[2] - 14 + 2, tmp_y_, 8, tmp_view_h + tmp_size, -touchScroll_, tmp_max_h, tmp_view_h);
				}
				
				g.ClipRect(0, tmp_y_, VIEW_W, listViewH_);
				
				// On the first touch of id 17, the touch area grows to a 2000-square region
				// starting at (-1000, -1000), so a drag that started in the list keeps being
				// tracked even if the finger leaves the list. Otherwise only the list area takes
				// touches.
				if(view_.CheckFirstTouch(17))
				{
					surface.GameView.AddTouch(g, 17, -1000, -1000, 2000, 2000, 0, TouchOption.Drag(1, 1).Flag(32));
				}
				else
				{
					surface.GameView.AddTouch(g, 17, tmp_x_, tmp_y_, view_.GetGameWidth(), tmp_view_h, 0, TouchOption.Drag(1, 1).Flag(1));
				}
				for(int i2=0; i2<numElements_; i2++)
				{
					// Rows outside the window from scrollValue_ - 1 to scrollValue_ + numMaxViewH_
					// + 1 are skipped. With numMaxViewW_ = 1, scrollValue_ = 3 and numMaxViewH_ =
					// 4, only rows 2 to 8 are drawn. The spare row on each side covers partly
					// scrolled rows.
					if(i2 / numMaxViewW_ < scrollValue_ - 1 || i2 / numMaxViewW_ > scrollValue_ + numMaxViewH_ + 1) continue;
					
					// Cells are 98 pixels wide and 12 pixels tall, and touchScroll_ shifts every
					// row up or down by the current drag offset.
					int tmp_want_x = tmp_x_ + i2 % numMaxViewW_ * 98;
					int tmp_want_y2 = tmp_y_ + i2 / numMaxViewW_ * 12 + touchScroll_;
					
					// numElements_ can be larger than ary2_, so grid slots past the list are
					// skipped rather than read.
					if(i2 >= ary2_.Size()) continue;
					
					Nouryoku tmp_nouryoku = (Nouryoku)ary2_.ElementAt(i2);
					
					g.PushFont(10);
					g.SetColor(main.AppData.COLOR_BLACK);
					g.DrawString(tmp_nouryoku.GetName(), tmp_want_x, tmp_want_y2, 1);
					g.PopFont();
				}
				// This releases the list clip set above, so the buttons below are not cut to the
				// list viewport.
				g.PopClip();
				
				if(type_ == TYPE_RESIDENT_INFO)
				{
					// The "变更" button is 55 pixels wide, centred in the cost panel and 24 pixels
					// above its bottom. Its touch id 133072 gets extra margin on three sides to
					// make it easier to hit.
					apdat_.resCom_.seb[76].DrawFrame(g, (float)(ary3[0] + (ary3[2] - 55) / 2), (float)(ary3[1] + ary3[3] - 24), apdat_.resCom_.img, 1);
					TextLayout.Draw(g, "变更", ary3[0] + (ary3[2] - 55) / 2, ary3[1] + ary3[3] - 24, 55, 20, main.AppData.COLOR_BLACK, 0, 34);
					
					surface.GameView.AddTouch(g, 32, ary3[0] + (ary3[2] - 55) / 2, ary3[1] + ary3[3] - 24, 55, 20, 133072, TouchOption.Create().Margin(10, 10, 0, 10));
				}
				else if(type_ == TYPE_NEW_RESIDENT)
				{
					int[] ary35_2 = apdat_.DrawBox(g, (VIEW_W - 232) / 2, a2[WNDRET_BOTTOM] + 2, 232, 24, main.AppData.COLOR_WHITE);
					TextLayout.Draw(g, "新斗士GET!!", ary35_2[0], ary35_2[1], ary35_2[2], ary35_2[3], main.AppData.COLOR_BLACK, 0, 34);
					
					// The clip ends at the banner box's bottom, so the two side sprites drawn 5
					// pixels below it show only their upper part above that edge.
					g.ClipRect(0, 0, VIEW_W, ary35_2[1] + ary35_2[3]);
					
					apdat_.DrawSebScale2(g, ary35_2[0] + 24, ary35_2[1] + ary35_2[3] + 5, apdat_.resCom_.seb[65], 0, 100, null, null);
					apdat_.DrawSebScale2(g, ary35_2[0] + ary35_2[2] - 24, ary35_2[1] + ary35_2[3] + 5, apdat_.resCom_.seb[65], 1, 100, null, null);
					
					g.PopClip();
					
					// From frame 20 on, a sprite is drawn at the banner's bottom-right corner and
					// AddTouch(2) is registered, so this screen cannot be dismissed in its first
					// frames.
					if(frame_ >= 20)
					{
						apdat_.resCom_.seb[8].Draw(g, ary35_2[0] + ary35_2[2] - 6, ary35_2[1] + ary35_2[3] - 6, apdat_.resCom_.img);
						surface.GameView.AddTouch(2);
					}
				}
				else if(type_ == TYPE_FRIEND_INFO)
				{
					// value1_ picks the friend-screen button: 1 gives a single button with id
					// 133072, and 0 gives a button with id 135072 whose final flag is true only
					// when GetFriendRecastTime returns -1 or less.
					if(value1_ == 1)
					{
						AddCommandButton(g, VIEW_X + (VIEW_W - 120) / 2, VIEW_H - 46 + 8, "告别", 0, 133072);
					}
					else if(value1_ == 0)
					{
						long tmp_want_time = apdat_.GetFriendRecastTime(human_.friend_);
						AddCommandButton(g, VIEW_X + (VIEW_W - 120) / 2, VIEW_H - 46 + 8, "确定", 0, 135072, null, tmp_want_time <= -1L);
					}
					else if(value1_ == 3)
					{
						// In mode 3 the label and flag depend on whether human_ is already in
						// friends_; the flag is the inverse of that membership.
						bool registered = apdat_.friends_.Contains(human_);
						AddCommandButton(g, VIEW_X + (VIEW_W - 120) / 2, VIEW_H - 46 + 8, registered ? "好友已登录" : "登录好友", 0, 134072, null, !registered);
					}
				}
			}
			else if(type_ == TYPE_TICKET_TARINAI)
			{
				// 券が足りない
				bool tmp_want_mosaiq = feedInFrame_ < FEED_IN_FRAME_END;
				int tmp_want_mosaiq_alpha = 255;
				if(tmp_want_mosaiq) {
					tmp_want_mosaiq_alpha = 0+(int)(feedInFrame_ * 85);
					if(tmp_want_mosaiq_alpha > 255) tmp_want_mosaiq_alpha = 255;
				}
				if(tmp_want_mosaiq) g.SetRenderMode(1, tmp_want_mosaiq_alpha, 255 - tmp_want_mosaiq_alpha);
				
				int wndFlag = WNDFLAG_BOX;
				int[] ary6 = DrawWindow(g, 240, 200, null, 13, 14, 42, 0, wndFlag);
				
				// The blend mode is set again after DrawWindow, so the text and buttons drawn next
				// use the same fade as the frame even if DrawWindow changed the mode.
				if(tmp_want_mosaiq) g.SetRenderMode(1, tmp_want_mosaiq_alpha, 255 - tmp_want_mosaiq_alpha);
				
				string tmp_want_str = StringUtil.Replace("哎？券不够啊。", java.lang.JString.ValueOf(150));
				TextLayout.Draw(g, tmp_want_str, ary6[WNDRET_BOX_LEFT], ary6[WNDRET_BOX_TOP]+30, ary6[WNDRET_BOX_WIDTH], 52, main.AppData.COLOR_BLACK, 2, 2);
				string tmp_want_str2 = StringUtil.Replace("要进入券商店吗？", java.lang.JString.ValueOf(150));
				TextLayout.Draw(g, tmp_want_str2, ary6[WNDRET_BOX_LEFT], ary6[WNDRET_BOX_TOP]+74, ary6[WNDRET_BOX_WIDTH], 52, main.AppData.COLOR_BLACK, 2, 2);
				
				int x_space = 100;
				int tmp_length_y2 = ary6[WNDRET_BOX_BOTTOM] + 6;
				int touch = 131072;
				
				for(int i2=0; i2<selectButtons_.Length; i2++)
				{
					// Buttons are centred on x = 120 with 100 pixels between centres. For two
					// buttons: 120 - (1×100)/2 = 70, then 170. The multiplication happens before
					// the division by 2.
					int tmp_length_x2 = 120 - (selectButtons_.Length - 1) * x_space / 2 + i2*x_space;
					// Each button's touch id is 131072 OR'd with its index, so the handler can
					// tell which choice was tapped.
					int[] ary7 = AddCommandButtonSmallCenter(g, tmp_length_x2, tmp_length_y2, selectButtons_[i2], touch|i2);
				}
				
				// This resets the mode to (0, 255, 0) only when the fade was in effect, which
				// leaves the default mode for whatever is drawn next.
				if(tmp_want_mosaiq) g.SetRenderMode(0, 255, 0);
			}
			else if(type_ == TYPE_CONFIRM_CELL)
			{
				// 斗士売却
				bool tmp_want_mosaiq = feedInFrame_ < FEED_IN_FRAME_END;
				int tmp_want_mosaiq_alpha = 255;
				if(tmp_want_mosaiq) {
					tmp_want_mosaiq_alpha = 0+(int)(feedInFrame_ * 85);
					if(tmp_want_mosaiq_alpha > 255) tmp_want_mosaiq_alpha = 255;
				}
				if(tmp_want_mosaiq) g.SetRenderMode(1, tmp_want_mosaiq_alpha, 255 - tmp_want_mosaiq_alpha);
				
				int wndFlag = 0;
				int tmp_window_h = 156;
				// The window grows by one 48-pixel row when more than five residents are selected,
				// which makes room for the second row of the grid below.
				if(ary1_.Size() > 5) tmp_window_h += 48;
				int[] ary11 = DrawWindow(g, 240, tmp_window_h, null, 0, 0, 0, 0, wndFlag);
				
				if(tmp_want_mosaiq) g.SetRenderMode(1, tmp_want_mosaiq_alpha, 255 - tmp_want_mosaiq_alpha);
				
				main.AppData.DrawStringShadow(g, "出售斗士", 120, ary11[WNDRET_TOP] + 6, main.AppData.COLOR_WHITE, main.AppData.COLOR_BLACK, 2);
				// value1_ is used both as the replacement value for this message and as the total
				// sale amount drawn further down.
				string tmp_want_str = StringUtil.Replace("确定要出售选中的\n所有斗士吗？", java.lang.JString.ValueOf(value1_));
				g.PushFont(10);
				TextLayout.Draw(g, tmp_want_str, ary11[WNDRET_LEFT] + 3, ary11[WNDRET_BOTTOM] - 82, ary11[WNDRET_WIDTH] - 6, 24, main.AppData.COLOR_WHITE, 2, 2);
				g.PopFont();
				
				// 合計金額
				int tmp_box_w = apdat_.resInterface_.seb[70].GetBoundingRect()[2];
				int tmp_box_h = apdat_.resInterface_.seb[70].GetBoundingRect()[3];
				int tmp_box_x = ary11[WNDRET_LEFT] + (ary11[WNDRET_WIDTH] - tmp_box_w) / 2;
				int tmp_box_y = ary11[WNDRET_BOTTOM] - 58;
				apdat_.resInterface_.seb[70].DrawFrame(g, (float)tmp_box_x, (float)tmp_box_y, apdat_.resInterface_.img, 0);
				g.PushFont(10);
				g.SetColor(main.AppData.COLOR_WHITE);
				g.DrawString("合计金额", tmp_box_x + 9, tmp_box_y + tmp_box_h / 2, 32);
				g.PopFont();
				apdat_.DrawNumMoneyImage(g, 21, "", value1_, "", tmp_box_x + tmp_box_w - 9, tmp_box_y + tmp_box_h / 2, 0, 36);
				
				// 売却する斗士
				int tmp_cols = ary1_.Size();
				if(tmp_cols > 5) tmp_cols = 5;
				int tmp_left = (ary11[WNDRET_WIDTH] - 44 * tmp_cols) / 2 - 4;
				// Only two rows are drawn, so at most the first ten entries of ary1_ appear. Entry
				// (i, j) is ary1_[i + j×5], and the break stops a row once the list runs out.
				for(int j2=0; j2<2; j2++)
				{
					int tmp_row_y = j2 * 48 + ary11[WNDRET_TOP] + 20;
					for(int i2=0; i2<tmp_cols; i2++)
					{
						int tmp_index = i2 + j2 * 5;
						if(tmp_index >= ary1_.Size()) break;
						
						int tmp_col_x = tmp_left + i2 * 44;
						Human tmp_human = (Human)ary1_.ElementAt(tmp_index);
						DrawCharaBox01(g, tmp_col_x, tmp_row_y, tmp_human, false);
						int tmp_level_x = apdat_.DrawNumImage(g, 12, "", tmp_human.GetLevel(), "", tmp_col_x + 42, tmp_row_y + 36 + 2, 0, 4);
						apdat_.resCom_.seb[40].DrawFrame(g, (float)(tmp_level_x - 2), (float)(tmp_row_y + 36 + 2), apdat_.resCom_.img, 1);
						// For a resident at its level cap, an extra sprite blinks: it is drawn
						// only while update_/10 is even, so it is on for 10 updates and off for
						// the next 10.
						if(tmp_human.GetLevel() >= tmp_human.GetLevelMax() && update_ / 10 % 2 == 0)
						{
							apdat_.resCom_.seb[121].DrawFrame(g, (float)(tmp_level_x - 1), (float)(tmp_row_y + 36 + 2 + 2), apdat_.resCom_.img, 0);
						}
					}
				}
				
				int x_space = 100;
				// The buttons sit 33 pixels above the window's bottom, inside the window, unlike
				// the other popups, which place them 6 pixels below the inner box.
				int tmp_length_y2 = ary11[WNDRET_BOTTOM] - 33;
				int touch = 131072;
				
				for(int i2=0; i2<selectButtons_.Length; i2++)
				{
					int tmp_length_x2 = 120 - (selectButtons_.Length - 1) * x_space / 2 + i2*x_space;
					int[] ary7 = AddCommandButtonSmallCenter(g, tmp_length_x2, tmp_length_y2, selectButtons_[i2], touch|i2);
				}
			}
			else if(type_ == TYPE_CANCEL
			  || type_ == TYPE_CONFIRM_CONTINUE
			  || type_ == TYPE_CONFIRM_STAMINA_KAIHUKU
			  || type_ == TYPE_CONFIRM_RESIDENT_BOX_KAKUTYOU
			  )
			{
				// Same fade-in recipe as the other popups: alpha is feedInFrame_ × 85, capped at
				// 255, and the frame and content use the same blend.
				bool tmp_want_mosaiq = feedInFrame_ < FEED_IN_FRAME_END;
				int tmp_want_mosaiq_alpha = 255;
				if(tmp_want_mosaiq) {
					tmp_want_mosaiq_alpha = 0+(int)(feedInFrame_ * 85);
					if(tmp_want_mosaiq_alpha > 255) tmp_want_mosaiq_alpha = 255;
				}
				if(tmp_want_mosaiq) g.SetRenderMode(1, tmp_want_mosaiq_alpha, 255 - tmp_want_mosaiq_alpha);
				
				int wndFlag = WNDFLAG_BOX;
				int[] ary10 = DrawWindow(g, 240, 200, null, 13, 14, 42, 0, wndFlag);
				
				if(tmp_want_mosaiq) g.SetRenderMode(1, tmp_want_mosaiq_alpha, 255 - tmp_want_mosaiq_alpha);
				
				if(type_ == TYPE_CANCEL)
				{
					TextLayout.Draw(g, "放弃这个关卡。", ary10[WNDRET_BOX_LEFT]+3, ary10[WNDRET_BOX_TOP]+11+14, ary10[WNDRET_BOX_WIDTH]-6, 12, main.AppData.COLOR_BLACK, 0, 2);
					TextLayout.Draw(g, "真的要放弃吗？", ary10[WNDRET_BOX_LEFT]+3, ary10[WNDRET_BOX_TOP]+92+14, ary10[WNDRET_BOX_WIDTH]-6, 12, main.AppData.COLOR_BLACK, 0, 2);
					
					string tmp_want_str = "这个关卡中\n取得的经验值、币、斗士\n都将无法获得。";
					TextLayout.Draw(g, tmp_want_str, ary10[WNDRET_BOX_LEFT]+3, ary10[WNDRET_BOX_TOP]+52, ary10[WNDRET_BOX_WIDTH]-6, 48, main.AppData.COLOR_RED, 4, 2);
				}
				else if(type_ == TYPE_CONFIRM_CONTINUE)
				{
					// StringUtil.Replace fills the <0> placeholder with the given value; the
					// <co=r,g,b> tags colour the inserted number.
					string tmp_want_str = StringUtil.Replace("使用<co=25,85,255><0></co>张券\n就能继续哦。", java.lang.JString.ValueOf(150));
					TextLayout.Draw(g, tmp_want_str, ary10[WNDRET_BOX_LEFT]+3, ary10[WNDRET_BOX_TOP]+11+14, ary10[WNDRET_BOX_WIDTH]-6, 28, main.AppData.COLOR_BLACK, 2, 2);
					
					string tmp_want_str2 = StringUtil.Replace("要用吗？", java.lang.JString.ValueOf(150));
					TextLayout.Draw(g, tmp_want_str2, ary10[WNDRET_BOX_LEFT]+3, ary10[WNDRET_BOX_TOP]+92+14, ary10[WNDRET_BOX_WIDTH]-6, 12, main.AppData.COLOR_BLACK, 0, 2);
					
					string tmp_want_str3 = StringUtil.Replace("那个…你现在好像有<co=183,0,0><0>张</co>券。", java.lang.JString.ValueOf(apdat_.GetMedal()));
					TextLayout.Draw(g, tmp_want_str3, ary10[WNDRET_BOX_LEFT]+3, ary10[WNDRET_BOX_TOP]+60+14, ary10[WNDRET_BOX_WIDTH]-6, 12, main.AppData.COLOR_BLACK, 0, 2);
				}
				else if(type_ == TYPE_CONFIRM_STAMINA_KAIHUKU)
				{
					string tmp_want_str = StringUtil.Replace("要使用<co=25,85,255><0></co>张券\n回复全部的体力吗？", java.lang.JString.ValueOf(100));
					TextLayout.Draw(g, tmp_want_str, ary10[WNDRET_BOX_LEFT]+3, ary10[WNDRET_BOX_TOP]+28+14, ary10[WNDRET_BOX_WIDTH]-6, 40, main.AppData.COLOR_BLACK, 8, 2);
					
					string tmp_want_str2 = StringUtil.Replace("那个…你现在好像有<co=183,0,0><0>张</co>券。", java.lang.JString.ValueOf(apdat_.GetMedal()));
					TextLayout.Draw(g, tmp_want_str2, ary10[WNDRET_BOX_LEFT]+3, ary10[WNDRET_BOX_TOP]+89+14, ary10[WNDRET_BOX_WIDTH]-6, 12, main.AppData.COLOR_BLACK, 0, 2);
				}
				else if(type_ == TYPE_CONFIRM_RESIDENT_BOX_KAKUTYOU)
				{
					// Two placeholders are filled from one tab-separated string: <0> gets 800 and
					// <1> gets 6.
					string tmp_want_str = StringUtil.Replace("使用<co=25,85,255><0></co>张券\n扩张斗士BOX<co=25,85,255><1></co>。", "" + 800 + "\t" + 6);
					TextLayout.Draw(g, tmp_want_str, ary10[WNDRET_BOX_LEFT]+3, ary10[WNDRET_BOX_TOP]+23, ary10[WNDRET_BOX_WIDTH]-6, 40, main.AppData.COLOR_BLACK, 8, 2);
					
					string tmp_want_str2 = StringUtil.Replace("现在最多能容纳<co=25,85,255><0></co>个。", java.lang.JString.ValueOf(apdat_.GetResidentLimitNum()));
					TextLayout.Draw(g, tmp_want_str2, ary10[WNDRET_BOX_LEFT]+3, ary10[WNDRET_BOX_TOP]+65+11, ary10[WNDRET_BOX_WIDTH]-6, 12, main.AppData.COLOR_BLACK, 0, 2);
					
					string tmp_want_str3 = StringUtil.Replace("你现在有<co=183,0,0><0>张</co>券。", java.lang.JString.ValueOf(apdat_.GetMedal()));
					TextLayout.Draw(g, tmp_want_str3, ary10[WNDRET_BOX_LEFT]+3, ary10[WNDRET_BOX_TOP]+98+14, ary10[WNDRET_BOX_WIDTH]-6, 12, main.AppData.COLOR_BLACK, 0, 2);
				}
				
				// These buttons are 70 pixels apart and centred on VIEW_W/2. For three buttons the
				// centres are VIEW_W/2 - 70, VIEW_W/2 and VIEW_W/2 + 70.
				int x_space = 70;
				int tmp_length_y2 = ary10[WNDRET_BOX_BOTTOM] + 6;
				
				int touch = 131072;
				
				for(int i2=0; i2<selectButtons_.Length; i2++)
				{
					int tmp_length_x2 = VIEW_W/2 - (selectButtons_.Length - 1) * x_space / 2 + i2*x_space;
					
					int[] ary7 = AddCommandButtonSmallCenter(g, tmp_length_x2, tmp_length_y2, selectButtons_[i2], touch|i2);
				}
				
				if(tmp_want_mosaiq) g.SetRenderMode(0, 255, 0);
			}
			else if(type_ == TYPE_CONTINUE
			  || type_ == TYPE_STAMINA_KAIHUKU
			  || type_ == TYPE_RESIDENT_BOX_KAKUTYOU
			  || type_ == TYPE_HONBU_LEVEL_UP
			  )
			{
				bool tmp_want_mosaiq = feedInFrame_ < FEED_IN_FRAME_END;
				int tmp_want_mosaiq_alpha = 255;
				if(tmp_want_mosaiq) {
					tmp_want_mosaiq_alpha = 0+(int)(feedInFrame_ * 85);
					if(tmp_want_mosaiq_alpha > 255) tmp_want_mosaiq_alpha = 255;
				}
				if(tmp_want_mosaiq) g.SetRenderMode(1, tmp_want_mosaiq_alpha, 255 - tmp_want_mosaiq_alpha);
				
				int wndFlag = WNDFLAG_BOX;
				int[] ary10 = DrawWindow(g, 240, 200, null, 13, 14, 42, 0, wndFlag);
				
				if(tmp_want_mosaiq) g.SetRenderMode(1, tmp_want_mosaiq_alpha, 255 - tmp_want_mosaiq_alpha);
				
				// For each result message, the text is centred in the inner box (layout flag 34),
				// and the continue and stamina variants add a pair of mirrored sprites (frames 0
				// and 1) at the box's lower corners.
				if(type_ == TYPE_CONTINUE)
				{
					g.SetColor(main.AppData.COLOR_WHITE);
					string tmp_wan_str = "太好了！\n我方的HP回满了！";
					TextLayout.Draw(g, tmp_wan_str, ary10[WNDRET_BOX_LEFT]+3, ary10[WNDRET_BOX_TOP]+3, ary10[WNDRET_BOX_WIDTH]-6, ary10[WNDRET_BOX_HEIGHT]-6, main.AppData.COLOR_BLACK, 2, 34);
					apdat_.resCom_.seb[65].DrawFrame(g, ary10[WNDRET_BOX_LEFT] + 30 - 14, ary10[WNDRET_BOX_TOP]+98, apdat_.resCom_.img, 0);
					apdat_.resCom_.seb[65].DrawFrame(g, ary10[WNDRET_BOX_RIGHT] - 30 + 14, ary10[WNDRET_BOX_TOP]+98, apdat_.resCom_.img, 1);
				}
				else if(type_ == TYPE_STAMINA_KAIHUKU)
				{
					g.SetColor(main.AppData.COLOR_WHITE);
					string tmp_wan_str = "太好了！\n本部的体力回满了！";
					TextLayout.Draw(g, tmp_wan_str, ary10[WNDRET_BOX_LEFT]+3, ary10[WNDRET_BOX_TOP]+3, ary10[WNDRET_BOX_WIDTH]-6, ary10[WNDRET_BOX_HEIGHT]-6, main.AppData.COLOR_BLACK, 10, 34);
					apdat_.resCom_.seb[65].DrawFrame(g, ary10[WNDRET_BOX_LEFT] + 30 - 14, ary10[WNDRET_BOX_TOP]+98, apdat_.resCom_.img, 0);
					apdat_.resCom_.seb[65].DrawFrame(g, ary10[WNDRET_BOX_RIGHT] - 30 + 14, ary10[WNDRET_BOX_TOP]+98, apdat_.resCom_.img, 1);
				}
				else if(type_ == TYPE_RESIDENT_BOX_KAKUTYOU)
				{
					g.SetColor(main.AppData.COLOR_WHITE);
					string tmp_wan_str = StringUtil.Replace("太好了！\n斗士BOX扩张了！\n比之前能多容纳<0>个了！", java.lang.JString.ValueOf(6));
					TextLayout.Draw(g, tmp_wan_str, ary10[WNDRET_BOX_LEFT]+3, ary10[WNDRET_BOX_TOP]+3, ary10[WNDRET_BOX_WIDTH]-6, ary10[WNDRET_BOX_HEIGHT]-6, main.AppData.COLOR_BLACK, 10, 34);
				}
				else if(type_ == TYPE_HONBU_LEVEL_UP)
				{
					g.SetColor(main.AppData.COLOR_WHITE);
					string tmp_wan_str = "本部的体力回满！！";
					
					// The gains are the stat caps at the current rank minus those at the rank
					// below. For example, if the stamina cap goes from 50 to 55, tmp_stamina_sa is
					// 5 and the stamina line is built.
					int tmp_want = apdat_.GetRank();
					int tmp_want1 = tmp_want - 1;
					int tmp_stamina_sa = apdat_.GetStaminaMax(tmp_want) - apdat_.GetStaminaMax(tmp_want1);
					int tmp_cost_sa = apdat_.GetCostMax(tmp_want) - apdat_.GetCostMax(tmp_want1);
					
					string str1 = "";
					string str2 = "";
					if(tmp_stamina_sa > 0)
					{
						str1 = StringUtil.Replace("体力UP！！<0> → <co=25,85,255><1></co>", "" + apdat_.GetStaminaMax(tmp_want1) + "\t" + apdat_.GetStaminaMax(tmp_want));
					}
					if(tmp_cost_sa > 0)
					{
						str2 = StringUtil.Replace("团体战COSTUP！！ <0> → <co=25,85,255><1></co>", "" + apdat_.GetCostMax(tmp_want1) + "\t" + apdat_.GetCostMax(tmp_want));
					}
					g.PushFont(10);
					// With no positive gain, only the headline is drawn, centred. Otherwise the
					// headline goes at +26 and each non-empty gain line at +74 and +86.
					if(tmp_stamina_sa <= 0 && tmp_cost_sa <= 0)
					{
						TextLayout.Draw(g, tmp_wan_str, ary10[WNDRET_BOX_LEFT], ary10[WNDRET_BOX_TOP], ary10[WNDRET_BOX_WIDTH], ary10[WNDRET_BOX_HEIGHT], main.AppData.COLOR_BLACK, 10, 34);
					}
					else
					{
						TextLayout.Draw(g, tmp_wan_str, ary10[WNDRET_BOX_LEFT], ary10[WNDRET_BOX_TOP]+26, ary10[WNDRET_BOX_WIDTH], ary10[WNDRET_BOX_HEIGHT], main.AppData.COLOR_BLACK, 10, 2);
						if(java.lang.StringEx.Length(str1) > 0)
							TextLayout.Draw(g, str1, ary10[WNDRET_BOX_LEFT], ary10[WNDRET_BOX_TOP]+74, ary10[WNDRET_BOX_WIDTH], ary10[WNDRET_BOX_HEIGHT], main.AppData.COLOR_BLACK, 10, 2);
						if(java.lang.StringEx.Length(str2) > 0)
							TextLayout.Draw(g, str2, ary10[WNDRET_BOX_LEFT], ary10[WNDRET_BOX_TOP]+86, ary10[WNDRET_BOX_WIDTH], ary10[WNDRET_BOX_HEIGHT], main.AppData.COLOR_BLACK, 10, 2);
					}
					g.PopFont();
					
					// page_ selects which entry of eventIds_ supplies the artwork drawn 30 pixels
					// above the window.
					int tmp_want_event_id = eventIds_[page_];
					int tmp_event_data_id2 = 1;
					resEvents_[tmp_want_event_id].seb[tmp_event_data_id2].DrawFrame(g, VIEW_W / 2, ary10[WNDRET_TOP] - 30, resEvents_[tmp_want_event_id].img, 0);
					
					apdat_.resCom_.seb[65].DrawFrame(g, ary10[WNDRET_BOX_LEFT] + 30 - 14, ary10[WNDRET_BOX_TOP]+98, apdat_.resCom_.img, 0);
					apdat_.resCom_.seb[65].DrawFrame(g, ary10[WNDRET_BOX_RIGHT] - 30 + 14, ary10[WNDRET_BOX_TOP]+98, apdat_.resCom_.img, 1);
				}
				
				// OKボタン
				int[] ary5 = AddCommandButtonOK(g, ary10[WNDRET_LEFT] + (ary10[WNDRET_WIDTH] - 120) / 2, ary10[WNDRET_BOTTOM] - 35, true, 131072);
				
				if(tmp_want_mosaiq) g.SetRenderMode(0, 255, 0);
			}
			else if(type_ == TYPE_RESIDENT_BOX_TARINAI)
			{
				bool tmp_want_mosaiq = feedInFrame_ < FEED_IN_FRAME_END;
				int tmp_want_mosaiq_alpha = 255;
				if(tmp_want_mosaiq) {
					tmp_want_mosaiq_alpha = 0+(int)(feedInFrame_ * 85);
					if(tmp_want_mosaiq_alpha > 255) tmp_want_mosaiq_alpha = 255;
				}
				if(tmp_want_mosaiq) g.SetRenderMode(1, tmp_want_mosaiq_alpha, 255 - tmp_want_mosaiq_alpha);
				
				int wndFlag = WNDFLAG_BOX;
				int[] ary10 = DrawWindow(g, 240, 200, null, 13, 14, 13, 0, wndFlag);
				
				if(tmp_want_mosaiq) g.SetRenderMode(1, tmp_want_mosaiq_alpha, 255 - tmp_want_mosaiq_alpha);
				
				// 残り斗士BOX容量
				int residents_over = apdat_.residents_.Size() - apdat_.GetResidentLimitNum();
				
				g.SetColor(main.AppData.COLOR_WHITE);
				string want_str = StringUtil.Replace("斗士BOX满了！\n有<co=183,0,0><0>个</co>装不进去……\n从三个中进行选择吧。", java.lang.JString.ValueOf(residents_over));
				TextLayout.Draw(g, want_str, ary10[WNDRET_BOX_LEFT]+3, ary10[WNDRET_BOX_TOP]+3, ary10[WNDRET_BOX_WIDTH]-6, ary10[WNDRET_BOX_HEIGHT]-6, main.AppData.COLOR_BLACK, 25, 34);
				
				int x_space = 70;
				int tmp_length_y2 = ary10[WNDRET_BOX_BOTTOM] + 6;
				int touch = 131072;
				
				for(int i2=0; i2<selectButtons_.Length; i2++)
				{
					// This uses the 70-pixel spacing but centres on 120 rather than VIEW_W/2, like
					// the ticket-shortage dialog.
					int tmp_length_x2 = 120 - (selectButtons_.Length - 1) * x_space / 2 + i2*x_space;
					
					int[] ary7 = AddCommandButtonSmallCenter(g, tmp_length_x2, tmp_length_y2, selectButtons_[i2], touch|i2);
				}
				
				if(tmp_want_mosaiq) g.SetRenderMode(0, 255, 0);
			}
			else if(type_ == TYPE_STAGE_RESULT)
			{
				// The result panel is drawn only while this form is on top, so a dialog opened
				// over it is not drawn over the counting numbers.
				if(!apdat_.IsTopForm(this)) return;
				
				int[] ary8 = DrawFillWindow(g, 0, (VIEW_H - 200 - 20) / 2 + 20, 240, 200, null);
				
				g.PushFont(10);
				g.SetColor(main.AppData.COLOR_WHITE);
				g.DrawString(apdat_.stageMap_.mapData_.name_, ary8[WNDRET_LEFT] + ary8[WNDRET_WIDTH] / 2, ary8[WNDRET_TOP] + 10, 2);
				g.PopFont();
				
				apdat_.resInterface_.seb[48].DrawFrame(g, VIEW_W / 2, ary8[WNDRET_TOP] - 20, apdat_.resInterface_.img);
				apdat_.resCom_.seb[30].DrawFrame(g, VIEW_W / 2, ary8[WNDRET_TOP] - 20 + 6, apdat_.resCom_.img);
				
				int[] ary9 = main.AppData.FillRect2(g, ary8[WNDRET_LEFT] + 10, ary8[WNDRET_TOP] + 25, ary8[WNDRET_WIDTH] - 20, 76, Graphics.GetColorOfRGB(102, 164, 193), Graphics.GetColorOfRGB(239, 250, 255));
				
				apdat_.resCom_.seb[17].DrawFrame(g, (float)(ary9[0] + 46), (float)(ary9[1] + 3), apdat_.resCom_.img);
				apdat_.resCom_.seb[165].DrawFrame(g, (float)(ary9[0] + 111), (float)(ary9[1] + 3 - 1), apdat_.resCom_.img, 1);
				long tmp_want_money = 0;
				// Each reward count shows 0 until frame_ reaches its start frame in list1_ (entry
				// 0 for money, entry 1 for research). After that, Graph.Easing works out the shown
				// value from the frames elapsed since then.
				if(frame_ >= list1_[0])
				{
					tmp_want_money = Graph.Easing(0, apdat_.stageMap_.rewardMoney_, 20, frame_ - list1_[0], 80);
				}
				apdat_.DrawNumConnmaImage(g, 21, "", tmp_want_money, "", ary9[0] + 133, ary9[1] + 3 + 1, 0, 1);
				apdat_.resCom_.seb[17].DrawFrame(g, (float)(ary9[0] + 47), (float)(ary9[1] + 3 + 14), apdat_.resCom_.img);
				apdat_.resCom_.seb[176].DrawFrame(g, (float)(ary9[0] + 111), (float)(ary9[1] + 3 + 14 - 1), apdat_.resCom_.img);
				long tmp_want_research = 0;
				if(frame_ >= list1_[1])
				{
					tmp_want_research = Graph.Easing(0, apdat_.stageMap_.rewardResearchPoint_, 20, frame_ - list1_[1], 80);
				}
				apdat_.DrawNumConnmaImage(g, 21, "", tmp_want_research, "", ary9[0] + 133, ary9[1] + 3 + 14 + 1, 0, 1);
				apdat_.resCom_.seb[17].DrawFrame(g, (float)(ary9[0] + 47), (float)(ary9[1] + 3 + 28), apdat_.resCom_.img);
				apdat_.resCom_.seb[27].DrawFrame(g, (float)(ary9[0] + 110), (float)(ary9[1] + 3 + 28 + 3), apdat_.resCom_.img);
				
				// value4_ is drawn as it is, with no easing, unlike the two counters above.
				int tmp_want_kakutyou = value4_;
				apdat_.DrawNumConnmaImage(g, 21, "", tmp_want_kakutyou, "", ary9[0] + 133, ary9[1] + 3 + 28 + 1, 0, 1);
				
				// While frame2_ is positive, the level shown for the gauge drops by one and total
				// exp is set to that level's threshold. For example, rank 5 uses level 4 and exp =
				// GetNextExpHonbu(4), so the remaining exp is 0 and the gauge reads full.
				int tmp_honbu_level = apdat_.GetRank();
				if(frame2_ > 0) tmp_honbu_level--;
				int total_exp = apdat_.GetExp();
				if(frame2_ > 0) total_exp = apdat_.GetNextExpHonbu(tmp_honbu_level);
				
				// 経験値
				long honbu_amari_next_level = apdat_.GetNextExpHonbu(tmp_honbu_level) - total_exp;
				
				// 本部レベル
				apdat_.resCom_.seb[38].DrawFrame(g, (float)(ary9[0] + 8), (float)(ary9[1] + 49), apdat_.resCom_.img);
				apdat_.DrawNumImage(g, 2, (long)apdat_.GetRank(), ary9[0] + 8 + 20, ary9[1] + 49 - 4, 0, 1);
				
				// The remaining-exp number and its label appear only below the maximum level, so
				// nothing is drawn there at the cap.
				if(tmp_honbu_level < apdat_.GetMaxHonbuLevel())
				{
					int x3_ = apdat_.DrawNumConnmaImage(g, 20, "", honbu_amari_next_level, "", ary9[0] + ary9[2] - 8, ary9[1] + 49, 0, 4);
					apdat_.resCom_.seb[29].DrawFrame(g, (float)(x3_ - 16), (float)(ary9[1] + 49), apdat_.resCom_.img, 0);
				}
				
				// 経験値ゲージ
				apdat_.DrawGaugeExp(g, ary9[0] + ary9[2] / 2, ary9[1] + 61, total_exp, apdat_.GetNextExpHonbu(tmp_honbu_level));
				
				// 報酬
				int tmp_space_x = 44;
				int tmp_begin_y = ary8[WNDRET_TOP] + 105; // 開始Y座標
				// Five reward slots per page: slot j on page_ p shows ary1_[j + p×5]. Empty slots
				// still draw their frame but skip the contents.
				for(int j2=0; j2<5; j2++)
				{
					x = ary8[WNDRET_LEFT] + 11 + j2 * tmp_space_x;
					
					apdat_.resInterface_.seb[71].DrawFrame(g, (float)(x), (float)(tmp_begin_y), apdat_.resInterface_.img);
					
					int tmp_reward_index = j2 + page_ * 5;
					if(tmp_reward_index >= ary1_.Size()) continue;
					
					Reward tmp_reward = (Reward)ary1_.ElementAt(tmp_reward_index);
					// The reward type_ picks how to draw it: 0 draws the character indexed by
					// value_, 5 and 6 draw a framed icon clipped to the slot's upper area, and 7
					// draws the stage item directly. Type 6 draws something only when the item's
					// own type_ is 2 or 3.
					if(tmp_reward.type_ == 0)
					{
						Character tmp_chara = apdat_.characters_[tmp_reward.value_];
						tmp_chara.DrawPanelChara(g, x + 21, tmp_begin_y + 54 - 5);
					}
					else if(tmp_reward.type_ == 5)
					{
						apdat_.resCom_.seb[159].DrawFrame(g, (float)(x + 21), (float)(tmp_begin_y + 54 - 5), apdat_.resCom_.img, 18);
						g.ClipRect(0, 0, VIEW_W, tmp_begin_y + 54 - 5 - 15);
						apdat_.resCom_.seb[162].DrawFrame(g, (float)(x + 21), (float)(tmp_begin_y + 54 - 5 - 15 + 8), apdat_.resCom_.img);
						g.PopClip();
						// update_/10 % 2 makes this marker bob by one pixel, switching every 10
						// updates. The rare marker below moves in the opposite direction.
						apdat_.resCom_.seb[17].DrawFrame(g, (float)(x + 21), (float)(tmp_begin_y + update_ / 10 % 2), apdat_.resCom_.img, 1);
					}
					else if(tmp_reward.type_ == 6)
					{
						StageItemData tmp_data = apdat_.stageItemData_[tmp_reward.value_];
						if(tmp_data.type_ == 2)
						{
							apdat_.resCom_.seb[159].DrawFrame(g, (float)(x + 21), (float)(tmp_begin_y + 54 - 5), apdat_.resCom_.img, 19);
							g.ClipRect(0, 0, VIEW_W, tmp_begin_y + 54 - 5 - 15);
							tmp_data.Draw(g, x + 5, tmp_begin_y + 54 - 5 - 15 + 8 - 25, 100, false);
							g.PopClip();
							apdat_.resCom_.seb[17].DrawFrame(g, (float)(x + 21), (float)(tmp_begin_y + update_ / 10 % 2), apdat_.resCom_.img, 1);
						}
						else if(tmp_data.type_ == 3)
						{
							apdat_.resCom_.seb[159].DrawFrame(g, (float)(x + 21), (float)(tmp_begin_y + 54 - 5), apdat_.resCom_.img, 20);
							g.ClipRect(0, 0, VIEW_W, tmp_begin_y + 54 - 5 - 15);
							tmp_data.Draw(g, x + 5, tmp_begin_y + 54 - 5 - 15 + 8 - 25, 100, false);
							g.PopClip();
							apdat_.resCom_.seb[17].DrawFrame(g, (float)(x + 21), (float)(tmp_begin_y + update_ / 10 % 2), apdat_.resCom_.img, 1);
						}
					}
					else if(tmp_reward.type_ == 7)
					{
						StageItemData tmp_data = apdat_.stageItemData_[tmp_reward.value_];
						tmp_data.Draw(g, x + 21 - 16 + 1, tmp_begin_y + 54 - 5 - 32, 100, true);
					}
					
					if(tmp_reward.IsRare())
					{
						apdat_.resCom_.seb[103].DrawFrame(g, (float)(x + 21), (float)(tmp_begin_y - update_ / 10 % 2), apdat_.resCom_.img, 1);
					}
				}
				
				// 了解
				int[] ary5 = AddCommandButtonOK(g, ary8[WNDRET_LEFT] + (ary8[WNDRET_WIDTH] - 120) / 2, ary8[WNDRET_BOTTOM] - 35, frame_ >= list1_[2] && !(value3_ > 0), 131072);
				// The page count rounds up, so 7 rewards give 7/5 = 1, plus 1 for the remainder,
				// making 2 pages.
				int tmp_page = ary1_.Size() / 5;
				if(ary1_.Size() % 5 != 0) tmp_page++;
				if(tmp_page > 1)
				{
					// The paging arrows exist only with more than one page. draw_ % 20 / 5 cycles
					// through 0 to 3, so the arrows slide up to 3 pixels inward and outward, in
					// opposite directions.
					int x_ = ary8[WNDRET_LEFT] + 18 - draw_ % 20/5;
					int x2_ = ary8[WNDRET_RIGHT] - 18 + draw_ % 20/5;
					surface.GameView.AddTouch(g, 1, x_, ary8[WNDRET_TOP] + 133, apdat_.resCom_.seb[42], 3, 16, TouchOption.Create(4).Margin(30, 30, 30, 30));
					surface.GameView.AddTouch(g, 1, x2_, ary8[WNDRET_TOP] + 133, apdat_.resCom_.seb[42], 1, 18, TouchOption.Create(4).Margin(30, 30, 30, 30));
				}
			}
			else if(type_ == TYPE_TERM_LIST){
				DrawFullScreenTitle(g, text_);
				
				int width = 96;
				int height = 32;
				int space_x = width+2;
				int space_y = height+2;
				// Two columns of 96 by 32 boxes with 2-pixel gaps. The grid's total width is 2×98
				// - 2 = 194, so x = (VIEW_W - 194)/2 centres it.
				x = (VIEW_W - (space_x*2 - (space_x - width))) / 2;
				// Vertical centring uses the space between a 32-pixel title and a 46-pixel bottom
				// band, based on selectButtons_.Length/2 rows and then shifted down by the title
				// height.
				y = (VIEW_H - 46 - 32 - selectButtons_.Length/2*space_y) / 2 + 32;
				for(int i2=0; i2<selectButtons_.Length; i2++) {
					int tmp_x = x + i2%2*space_x;
					int tmp_y = y + i2/2*space_y;
					
					main.AppData.DrawListBox(g, tmp_x, tmp_y, width, height, select_ == i2, false);
					if(i2 >= selectButtons_.Length) {
						y += height;
					}
					else {
						g.PushFont(10);
						TextLayout.Draw(g, selectButtons_[i2], tmp_x + width / 2, tmp_y + height / 2, main.AppData.COLOR_BLACK, 34);
						g.PopFont();
						// A non-zero list1_ entry adds a marker at the top-left of that box, and
						// select_ puts a cursor just left of the selected box.
						if(list1_[i2] != 0)
							apdat_.resCom_.seb[85].DrawFrame(g, (float)(tmp_x - 1), (float)(tmp_y - 5), apdat_.resCom_.img);
						if(select_ == i2)
							apdat_.resCom_.seb[1].Draw(g, tmp_x - 5, tmp_y + height / 2, apdat_.resCom_.img);
						// Each box's touch id is 131072 OR'd with its index, the same encoding the
						// popup buttons use.
						surface.GameView.AddTouch(g, 32, tmp_x, tmp_y, width, height, 131072 | i2);
					}
				}
			}
			else {
				// Types not handled in this method are drawn by _draw3.
				_draw3(g);
			}
		}
	}
}
