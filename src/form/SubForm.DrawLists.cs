/*
 * Draws one frame of several list-style sub-screens, chosen by type_: the map-group list, the map
 * list with its difficulty buttons, team editing and sortie confirmation, the tactics list, a
 * family of resident selection lists, and the power-up material list; any other type is handed to
 * _draw4. Most of the scrolling branches follow the same order: call ScrollList, read listViewH_
 * and GetLinesNum, draw a scrollbar if the elements overflow the visible grid, clip, register the
 * drag touch, draw only the rows near scrollValue_, then pop the clip. Selection state lives in
 * fields shared with the input side (select_, select2_, value1_ to value4_, ary1_ to ary4_,
 * list1_), and touch areas are registered during drawing with ids that OR a base constant with an
 * index. Blinking badges use (update_ / 10) % 2, so each phase lasts ten update ticks.
 */
using System;

using kairo.unity.ui;
using kairo.unity.util;
using kairo.unity.surface;

using main;
using data;
using form;
using game;
using surface;

namespace form {
	public partial class SubForm : MyFormBase {
		/// <summary>
		/// Picks the branch from type_ and registers that screen's touches while drawing it, so the
		/// areas a tap can hit match the frame just drawn.
		/// </summary>
		private void _draw3(Graphics g) {
			bool f2 = (apdat_.save_.ints[7] != 0) ? true : false;

			// Map-group list: two tabs above a single scrollable column of groups 200 pixels wide.
			if(type_ == TYPE_MAPGROUP_LIST) {						//<=変更 マップ選択
				DrawFullScreenTitle(g, "要去哪儿？");

				int topY21 = MAPGROUP_LIST_TOP;
				// Centers the 200-wide column; with a 240-wide view this gives (240 - 200) / 2 =
				// 20.
				int leftX21 = (VIEW_W - 200) / 2;
				int numMaxViewW21 = this.numMaxViewW_;
				int numMaxViewH21 = this.numMaxViewH_;
				int sp21 = 2;
				// ScrollList runs before listViewH_, GetLinesNum, touchScroll_ and scrollValue_
				// are read below, so this frame uses the metrics it leaves behind.
				this.ScrollList(28, sp21, false, false);
				String[] btnNames = new String[]{"普通", "特殊"};
				int btnW = 88;
				for(int i = 0;i < btnNames.Length;++i) {
					// Tabs are 58 wide but spaced 88 apart, so the span is 88 * (count - 1) + 58;
					// with two tabs that is 146, and in a 240-wide view the tabs start at 47 and
					// 135.
					int btnLeft = (VIEW_W - (btnW * (btnNames.Length - 1) + 58)) / 2 + btnW * i;
					// Tabs sit one tab height (28) plus 5 pixels above the list top.
					int btnY = topY21 - 28 - 5;
			
					int bi = 1;
					int col0 = (int)main.AppData.COLOR_BLACK;
					int col1 = (int)main.AppData.COLOR_WHITE;
					// The tab matching page_ uses frame 0 and white text on brown; the others use
					// frame 1 with the AppData black and white pair.
					if(page_ == i) {
						bi = 0;
						col0 = Graphics.GetColorOfRGB(255, 255, 255);
						col1 = Graphics.GetColorOfRGB(132, 50, 0);
					}
					apdat_.resInterface_.seb[45].DrawFrame(g, btnLeft, btnY, apdat_.resInterface_.img, bi, -1);
					main.AppData.DrawStringBold(g, btnNames[i], btnLeft + 29, btnY + 14, col1, col0, 34, 10);
					// The new badge blinks: it shows while update_ is 0–9, hides at 10–19, and so
					// on.
					if(apdat_.IsMapGroupNew(i) && (update_ / 10) % 2 == 0) {
						apdat_.resCom_.seb[85].DrawFrame(g, btnLeft - 1, btnY + 1, apdat_.resCom_.img, 0, -1);
					}
					// ary2_ holds one vector of groups per tab; its size is drawn as a count next
					// to the tab.
					java.util.Vector groups = (java.util.Vector)(java.util.Vector<data.MapGroupData>)ary2_.ElementAt(i);
					apdat_.DrawNumImage(g, 8, String.Empty, groups.Size(), String.Empty, btnLeft + 58 - 1, btnY + 1, 0, 4);
					// The tab index i is OR'd into the touch id so the handler can tell which tab
					// was hit; the margin widens the hit area beyond the drawn 58x28 box.
					surface.GameView.AddTouch(g, 33, btnLeft, btnY, 58,  28, 1114112 | i, TouchOption.Create().Margin(10, 10, 20, 10));
				}
				// Header strip drawn just above the list, behind its top edge.
				apdat_.resInterface_.seb[45].DrawFrame(g, 0, topY21 - 5 - 4, apdat_.resInterface_.img, 2, -1);
				apdat_.DrawSebScale(g, 0, topY21 - 5, apdat_.resInterface_.seb[55], 0, 240, -1);
				//---
				int scy = 0;
				int listH = this.listViewH_;
				int lines = this.GetLinesNum();
				// Each row is 28 high plus a 2-pixel gap, so 30 per line minus the last gap; five
				// lines give 5 * 30 - 2 = 148 for the scrollbar's content height.
				int maxY = lines * 30 - 2;
				// The scrollbar appears only when there are more elements than the visible grid
				// holds; -touchScroll_ is its position because rows move up as touchScroll_ goes
				// negative.
				if(numElements_ > numMaxViewW21 * numMaxViewH21) {
					apdat_.DrawVerticalScroll00(g, leftX21 + 200 + 1, topY21, 8, listH + scy, -touchScroll_, maxY, listH);
				}
				// Clips drawing to the list band so rows partly scrolled out are cut; popped after
				// the loop.
				g.ClipRect(0, topY21, VIEW_W, listViewH_, true);
				// While CheckFirstTouch(17) holds, the drag area is a 2000x2000 square around the
				// origin so a drag keeps tracking wherever the finger goes; otherwise a drag can
				// only start inside the list rectangle.
				if(view_.CheckFirstTouch(17)) {
					surface.GameView.AddTouch(g, 17, -1000, -1000, 2000, 2000, 0, TouchOption.Drag(1, 1).Flag(32));
				} else {
					surface.GameView.AddTouch(g, 17, leftX21, topY21, 200, listH, 0, TouchOption.Drag(1, 1).Flag(1));
				}
				for(int i = 0;i < numElements_;i++) {
					int px = leftX21 + i % numMaxViewW21 * 200;
					// touchScroll_ is added to every row so the whole list shifts together when
					// dragged.
					int py = topY21 + i / numMaxViewW21 * 30 + touchScroll_;
					if (i / numMaxViewW21 < scrollValue_ - 1 || i / numMaxViewW21 > scrollValue_ + numMaxViewH21 + 1) {
						continue;
					}
					// numElements_ may be larger than ary1_, so indexes past its end draw nothing.
					if(i >= ary1_.Size())
						continue;
					// DrawListBox returns the box rectangle, used below as x, y, width and height
					// in wk[0] to wk[3].
					int[] wk = AppData.DrawListBox(g, px, py, 200, 28, false, false);
					data.MapGroupData tmp = (data.MapGroupData)ary1_.ElementAt(i);
					g.PushFont(10);
					TextLayout.Draw(g, tmp.name_, wk[0] + 6, wk[1] + 14 - 1, AppData.COLOR_BLACK, 33);
					g.PopFont();
					// In the visible blink phase, the new badge takes precedence over the cleared
					// badge.
					if ((this.update_ / 10) % 2 == 0) {
						if (tmp.IsNew())
						{
							apdat_.resCom_.seb[85].DrawFrame(g, wk[0] - 1, wk[1], apdat_.resCom_.img, 0, -1);
						} else if(tmp.IsClear())
						{
							apdat_.resCom_.seb[84].DrawFrame(g, wk[0] - 1, wk[1], apdat_.resCom_.img, 0, -1);
						}
					}
					// Groups whose type_ is 1 get a row of five extra sprites at fixed offsets
					// from x + 124 inside the box.
					if(tmp.type_ == 1)
					{
						apdat_.resCom_.seb[103].DrawFrame(g, wk[0] + 124 - 18, wk[1] + 5 + 2, apdat_.resCom_.img, 0, -1);
						apdat_.resCom_.seb[165].DrawFrame(g, wk[0] + 124, wk[1] + 5, apdat_.resCom_.img, 1, -1);
						apdat_.resCom_.seb[176].DrawFrame(g, wk[0] + 124 + 15, wk[1] + 5 - 1, apdat_.resCom_.img, 0, -1);
						apdat_.resCom_.seb[27].DrawFrame(g, wk[0] + 124 + 15 + 18, wk[1] + 5 + 4, apdat_.resCom_.img, 0, -1);
						apdat_.resCom_.seb[123].DrawFrame(g, wk[0] + 124 + 15 + 18 + 21, wk[1] + 5, apdat_.resCom_.img, 0, -1);
					}
					// Each drawn row registers its own touch with the row index i, so tapping
					// selects by index into ary1_.
					AddScrollListTouch(g, wk[0], wk[1], wk[2], wk[3], wk[1], listH, i, 5); 
				}
				g.PopClip();
			}
			else if(type_ == TYPE_MAP_LIST) {		//<=変更 地名選択
				// value1_ is an index into mapgroupData_ in this branch.
				data.MapGroupData mapg = apdat_.mapgroupData_[value1_];

				int px = 0;
				// DrawFillWindow returns the window rectangle, read through the WNDRET_* indices
				// for every later position.
				int[] wk = DrawFillWindow(g, mapg.name_, px, 0, 0);

				int topY23 = wk[WNDRET_TOP] + 18;
				// Centers a 216-wide list: (VIEW_W - 216) / 2.
				int leftX23 = (VIEW_W - 218 + 2) / 2;
				int numMaxViewW23 = this.numMaxViewW_;
				int numMaxViewH23 = this.numMaxViewH_;
				int sp23 = 3;
				this.ScrollList(28, sp23, false, false);
				int scy = 0;
				int listH = this.listViewH_;
				int lines = this.GetLinesNum();
				// Rows here are 28 high with a 3-pixel gap, so 31 per line minus the last gap.
				int maxY = lines * 31 - 3;
				g.ClipRect(0, topY23, VIEW_W, listViewH_, true);
				if(view_.CheckFirstTouch(17)) {
					surface.GameView.AddTouch(g, 17, -1000, -1000, 2000, 2000, 0, TouchOption.Drag(1, 1).Flag(32));
				} else {
					surface.GameView.AddTouch(g, 17, leftX23, topY23, MAP_LIST_W, listH, 0, TouchOption.Drag(1, 1).Flag(1));
				}
				// The loop runs over six fixed slots rather than numElements_, so the list keeps
				// its height; slots past the end of ary1_ are drawn as boxes without content or
				// touch.
				for(int i = 0;i < 6;i++) {
					int px2 = leftX23 + i % numMaxViewW23 * MAP_LIST_STEP_X;
					int py = topY23 + i / numMaxViewW23 * 31 + touchScroll_;
					if (i / numMaxViewW23 < scrollValue_ - 1 || i / numMaxViewW23 > scrollValue_ + numMaxViewH23 + 1) {
						continue;
					}
					if(i >= ary1_.Size())
					{
						int[] boxPos = AppData.DrawListBox(g, px2, py, MAP_LIST_W, 28, false, true);
					}
					else
					{
						data.MapData tmp = (data.MapData)ary1_.ElementAt(i);
						// The box is highlighted for the selected index and gets its last flag
						// when the map has a wait time.
						int[] boxPos = AppData.DrawListBox(g, px2, py, MAP_LIST_W, 28, select_ == i, (tmp.waitSecond_ > -1));
						// A map with waitSecond_ above -1 shows a countdown instead of its stamina
						// cost; the time is drawn right-aligned at the box's right edge and the
						// returned x places the clock sprite 16 pixels to its left.
						if(tmp.waitSecond_ > -1)
						{
							long tt = tmp.waitSecond_;
							int xx = apdat_.DrawTimeImage(g, tt, boxPos[0] + boxPos[2] - 1, boxPos[1], 4, 39);
							apdat_.resCom_.seb[29].DrawFrame(g, xx - 16, boxPos[1] - 1, apdat_.resCom_.img, 0, -1);
						}
						else
						{
							apdat_.resCom_.seb[76].DrawFrame(g, boxPos[0] + boxPos[2] - 55, boxPos[1] + 3, apdat_.resCom_.img, (select_ == i ? 1 : 0), -1);
							apdat_.resCom_.seb[81].DrawFrame(g, boxPos[0] + boxPos[2] - 49, boxPos[1] + 8, apdat_.resCom_.img, 0, -1);
							g.SetColor(AppData.COLOR_BLACK);
							// The stamina cost turns red when it exceeds the player's current
							// stamina.
							if(tmp.GetStamina() > apdat_.GetStamina())
							{
								g.SetColor(AppData.COLOR_RED);
							}
							g.PushFont(10);
							g.DrawString((long)tmp.GetStamina(), boxPos[0] + boxPos[2] - 6, boxPos[1] + 8, 4);
							g.PopFont();
						}
						g.PushFont(10);
						TextLayout.Draw(g, tmp.name_, boxPos[0] + 6, boxPos[1] + 14, AppData.COLOR_BLACK, 33);
						g.PopFont();
						// Same blink as the group list: new badge first, otherwise the cleared
						// badge when state_ is 2.
						if ((this.update_ / 10) % 2 == 0) {
							if (tmp.new_)
							{
								apdat_.resCom_.seb[85].DrawFrame(g, boxPos[0], boxPos[1], apdat_.resCom_.img, 0, -1);
							} else if(tmp.state_ == 2)
							{
								apdat_.resCom_.seb[84].DrawFrame(g, boxPos[0], boxPos[1], apdat_.resCom_.img, 0, -1);
							}
						}
						// A pointer sprite sits just left of the selected row.
						if(select_ == i)
						{
							apdat_.resCom_.seb[1].Draw(g, boxPos[0] - 5, boxPos[1] + 13, apdat_.resCom_.img, -1);
						}
						AddScrollListTouch(g, boxPos[0], boxPos[1], boxPos[2], boxPos[3], boxPos[1], listH, i, 5);
					}
				}
				g.PopClip();
				
				// Outline around the difficulty area, starting 100 pixels below the list top.
				g.SetColor(108, 168, 248);
				g.DrawRect2(leftX23, topY23 + 90 + 10, 216, 66);

				g.PushFont(10);
				g.DrawString("难度", wk[WNDRET_LEFT] + wk[WNDRET_WIDTH] / 2, wk[WNDRET_TOP] + 124, 2);
				// One button per difficulty name; select2_ marks the chosen one.
				for(int i = 0;i < data.MapData.NANIDO_NAME.Length;i++) {
					int btnW = 64;
					int btnH = 38;
					int btnMarginX = 2;
					// Buttons are 64 wide with 2-pixel gaps, so three of them span 3 * 66 - 2 =
					// 196, centered in the window and stepped 66 apart.
					int btnX = wk[WNDRET_LEFT] + (wk[WNDRET_WIDTH] - (btnW + btnMarginX) * data.MapData.NANIDO_NAME.Length + btnMarginX) / 2 + i * (btnW + btnMarginX);
					int btnY = wk[WNDRET_TOP] + 124 + 14;
					int[] wk2 = AppData.DrawListBox(g, btnX, btnY, btnW, btnH, select2_ == i, false);
					// The difficulty index is OR'd into the touch id.
					surface.GameView.AddTouch(g, 32, wk2[0], wk2[1], wk2[2], wk2[3], 786432 | i);
					g.PushFont(10);
					g.SetColor(AppData.COLOR_BLACK);
					g.DrawString(data.MapData.NANIDO_NAME[i], wk2[0] + wk2[2] / 2, wk2[1] + 6, 2);
					apdat_.resCom_.seb[81].DrawFrame(g, wk2[0] + 6, wk2[1] + 20, apdat_.resCom_.img, 0, -1);
					g.SetColor(AppData.COLOR_BLUE);
					// Shows the stamina added by this difficulty as "+N", taken from
					// NANIDO_STAMINA at the same index.
					g.DrawString(StringUtil.Replace("+<0>", java.lang.JString.ValueOf(data.MapData.NANIDO_STAMINA[i])), wk2[0] + wk2[2] - 6, wk2[1] + 20, 4);
					g.PopFont();
					// Reads the selected map only when select_ is inside ary1_; difficulty 0, 1
					// and 2 show the cleared badge from clear_, clearHard_ and clearVeryHard_ in
					// turn.
					if((this.update_ / 10) % 2 == 0 && select_ < ary1_.Size()) {
						data.MapData tmp = (data.MapData)ary1_.ElementAt(select_);
						if(i == 0 && tmp.clear_) {
							apdat_.resCom_.seb[84].DrawFrame(g, wk2[0], wk2[1], apdat_.resCom_.img, 0, -1);
						}
						if(i == 1 && tmp.clearHard_) {
							apdat_.resCom_.seb[84].DrawFrame(g, wk2[0], wk2[1], apdat_.resCom_.img, 0, -1);
						}
						if(i == 2 && tmp.clearVeryHard_) {
							apdat_.resCom_.seb[84].DrawFrame(g, wk2[0], wk2[1], apdat_.resCom_.img, 0, -1);
						}
					}
				}
				// Pops the font pushed before the difficulty label; the pushes inside the loop are
				// balanced there.
				g.PopFont();
				this.AddCommandButton(g, VIEW_X + (VIEW_W - 120) / 2, VIEW_H - 46 + 8, "出动", 0, 851969);
			}
			else if(type_ == TYPE_EDIT_TEAM  || type_ == TYPE_SYUTUDOU_KAKUNIN) {		//<=変更 ユニット選択
				int[] wk4in;
				// Team editing uses a titled window; confirmation uses a fixed 240x200 window with
				// a title bar naming mapData_[value1_], so value1_ indexes mapData_ here.
				if(type_ == TYPE_EDIT_TEAM) {
					wk4in = DrawWindow8(g, "组队", 0);
				} else {
					wk4in = DrawWindow8(g, 0, (VIEW_H - 200 - 20) / 2 + 20 - 10, 240, 200, (String)null, 0);
					DrawFullScreenTitle(g, "出动确认");
					apdat_.DrawTitleBar01(g, VIEW_W / 2, wk4in[WNDRET_TOP] - 20, apdat_.mapData_[value1_].name_);
				}
				if(type_ == TYPE_SYUTUDOU_KAKUNIN && apdat_.mapData_[value1_].type_ == 1) {
					int boxW = 56;
					int boxH = 39;
					int boxW2 = 27;
					int boxMarginY = boxW2 - 1;
					int topY3 = wk4in[WNDRET_TOP] + 16;
					String[] menutxt = new String[]{String.Empty, "斗士", "好友", "合计"};
					// Row 0 is the header of element icons (frames 0 to 3 of one sprite); rows 1
					// to 3 are the labeled count rows.
					for(int i = 0;i < 4;i++) {
						int plusY = i - 1;
						int py = topY3 + i * boxMarginY;
						int c0 = Graphics.GetColorOfRGB(102, 164, 193);
						int c1 = Graphics.GetColorOfRGB(210, 234, 255);
						int c2 = Graphics.GetColorOfRGB(239, 250, 255);
						int c3 = Graphics.GetColorOfRGB(239, 250, 255);
						if(i == 0) {
							c1 = Graphics.GetColorOfRGB(34, 31, 100);
							c2 = Graphics.GetColorOfRGB(34, 31, 100);
							c3 = Graphics.GetColorOfRGB(34, 31, 100);
						}
						// Five cells are chained, each starting at the previous x + width - 1, so
						// neighbouring borders overlap by one pixel.
						int[] wk5 = AppData.FillRect2(g, wk4in[WNDRET_LEFT] + 16, py, boxW, boxW2, c0, c1);
						int[] wk6 = AppData.FillRect2(g, wk5[0] + wk5[2] - 1, py, boxH, boxW2, c0, c2);
						int[] wk7 = AppData.FillRect2(g, wk6[0] + wk6[2] - 1, py, boxH, boxW2, c0, c3);
						int[] wk8 = AppData.FillRect2(g, wk7[0] + wk7[2] - 1, py, boxH, boxW2, c0, c3);
						int[] wk9 = AppData.FillRect2(g, wk8[0] + wk8[2] - 1, py, boxH, boxW2, c0, c3);
						if(i == 0) {
							apdat_.resCom_.seb[170].DrawFrame(g, wk6[0] + 8, wk6[1] + 3, apdat_.resCom_.img, 0, -1);
							apdat_.resCom_.seb[170].DrawFrame(g, wk7[0] + 8, wk7[1] + 3, apdat_.resCom_.img, 1, -1);
							apdat_.resCom_.seb[170].DrawFrame(g, wk8[0] + 8, wk8[1] + 3, apdat_.resCom_.img, 2, -1);
							apdat_.resCom_.seb[170].DrawFrame(g, wk9[0] + 8, wk9[1] + 3, apdat_.resCom_.img, 3, -1);
						} else {
							TextLayout.Draw(g, menutxt[i], wk5[0], wk5[1], wk5[2], wk5[3], AppData.COLOR_BLACK, 0, 34);
							for(int j = 0;j < 4;j++) {
								int count = 0;
								// Row 1 counts humans without a friend_, row 2 those with one, and
								// row 3 runs both loops so it holds their sum, each for element j.
								if(i == 1 || i == 3) {
									for(int k = 0;k < apdat_.humans_.Size();k++) {
										game.Human human = apdat_.humans_.ElementAt(k);
										if(human.friend_ != null) {
											continue;
										}
										if(human.GetElement() == j) {
											count++;
										}
									}
								}
								if(i == 2 || i == 3) {
									for(int k = 0;k < apdat_.humans_.Size();k++) {
										game.Human human = apdat_.humans_.ElementAt(k);
										if(human.friend_ == null) {
											continue;
										}
										if(human.GetElement() == j) {
											count++;
										}
									}
								}
								// Maps column j to its cell so the count is centered in it.
								int[] wk2 = null;
								if(j == 0) {
									wk2 = wk6;
								}
								if(j == 1) {
									wk2 = wk7;
								}
								if(j == 2) {
									wk2 = wk8;
								}
								if(j == 3) {
									wk2 = wk9;
								}
								apdat_.DrawNumImage(g, 20, String.Empty, (long)count, AppData.NUM_NIN, wk2[0] + wk2[2] / 2, wk2[1] + wk2[3] / 2, 0, 34);
							}
						}
					}
					// The HP total covers every entry of humans_, friends included.
					int allHp = 0;
					for(int i = 0;i < apdat_.humans_.Size();i++) {
						game.Human human = apdat_.humans_.ElementAt(i);
						allHp += human.GetHpMax();
					}
					main.AppData.DrawString(g, "合计HP:", wk4in[WNDRET_LEFT] + wk4in[WNDRET_WIDTH] / 2 - 1, wk4in[WNDRET_TOP] + 125, AppData.COLOR_BLACK, 4, 10);
					apdat_.DrawNumImage(g, 20, String.Empty, (long)allHp, String.Empty, wk4in[WNDRET_LEFT] + wk4in[WNDRET_WIDTH] / 2 + 1, wk4in[WNDRET_TOP] + 125, 0, 1);
					this.AddCommandButton(g, VIEW_X + (VIEW_W - 120) / 2, wk4in[WNDRET_TOP] + 154, "出动", 0, 786433);
				} else {
					// Normal team view: the member slots, totals, item slots and the auto button.
					main.AppData.DrawString(g, "长按显示详情", wk4in[WNDRET_LEFT] + wk4in[WNDRET_WIDTH] / 2, wk4in[WNDRET_TOP] + 10, AppData.COLOR_BLACK, 2, 8);

					//---
					int topY2 = wk4in[WNDRET_TOP] + 22;
					int allHP = 0;
					int allMP = 0;
					int allATK = 0;
					int allCOST = 0;
					int leftX = 15;
					int margin = 1;
					int marginX = 53;
					// One slot per editResidents_ entry, 53 pixels apart from x = 15; an empty
					// slot uses frame 5 of the slot sprite and a filled one uses the member's
					// element as the frame.
					for(int i = 0;i < apdat_.editResidents_.Length;i++) {
						int j = 5;
						if(apdat_.editResidents_[i] != null)
						{
							j = apdat_.editResidents_[i].GetElement();
						}
						int px = leftX + marginX * i;
						apdat_.resInterface_.seb[111].DrawFrame(g, px, topY2, apdat_.resInterface_.img, j, -1);
						// Every slot, filled or empty, gets a touch with the slot index OR'd into
						// its id.
						surface.GameView.AddTouch(g, 3, px - 2, topY2, 52, CHARA_ICON02_H, 131072 | i, TouchOption.Create().Margin(0, 0, 0, 0));
						// The bouncing marker on an empty slot moves one pixel with the blink
						// phase; slot 3 shows it only in confirmation mode, other slots only when
						// residents_ has more than i members.
						if(apdat_.editResidents_[i] == null)
						{
							if(i == 3) {
								if(type_ == TYPE_SYUTUDOU_KAKUNIN) {
									apdat_.resInterface_.seb[108].DrawFrame(g, px + 26, topY2 + 50 + (update_ / 10) % 2, apdat_.resInterface_.img, 0, -1);
								}
							} else {
								if(apdat_.residents_.Size() > i) {
									apdat_.resInterface_.seb[108].DrawFrame(g, px + 26, topY2 + 50 + (update_ / 10) % 2, apdat_.resInterface_.img, 0, -1);
								}
							}
						}
						if(apdat_.editResidents_[i] == null)
						{
							continue;
						}
						game.Human human = apdat_.editResidents_[i];
						data.Character chara = human.GetCharacter();
						margin += 1;
						chara.DrawPanelChara(g, px + 26, topY2 + 69);
						int v = 0;
						if(value1_ == 1)
						{
							v = human.GetLevel();
						}
						else if(value1_ == 2)
						{
							v = human.GetHpMax();
						}
						else if(value1_ == 4)
						{
							v = human.GetPower();
						}
						else if(value1_ == 7)
						{
							v = human.GetSpeed();
						}
						else if(value1_ == 9)
						{
							v = human.GetPrice();
						}
						v = human.GetLevel();
						// The number is drawn right-aligned and the returned x places the level
						// label sprite two pixels left of it.
						int wx = apdat_.DrawNumImage(g, 12, String.Empty, (long)v, String.Empty, px + 52 - 10, topY2 + 73, 0, 4);
						apdat_.resCom_.seb[40].DrawFrame(g, wx - 2, topY2 + 73, apdat_.resCom_.img, 1, -1);
						// Good condition shows a blue label; bad condition alternates every ten
						// ticks between a red label and the health penalty.
						if(human.IsZekkoutyou())
						{
							apdat_.DrawSebScale2(g, px + 2, topY2 + 5, apdat_.resCom_.seb[160], 0, 75, null, null);
							AppData.DrawStringBold(g, "状态极佳", px + 17, topY2 + 7, AppData.COLOR_WHITE, AppData.COLOR_BLUE, 1, 10);
						} else if(human.IsZehhutyou()) {
							apdat_.DrawSebScale2(g, px + 2, topY2 + 5, apdat_.resCom_.seb[160], 1, 75, null, null);
							if((update_ / 10) % 2 == 0) {
								AppData.DrawStringBold(g, "状态极差", px + 17, topY2 + 7, AppData.COLOR_WHITE, AppData.COLOR_RED, 1, 10);
							} else {
								apdat_.resCom_.seb[29].DrawFrame(g, px + 17, topY2 + 7, apdat_.resCom_.img, 0, -1);
								// kenkou_ is negated for display, so a value of -3 is drawn as 3.
								int df = (int)human.kenkou_ * -1;
								apdat_.DrawNumImage(g, 22, String.Empty, df, AppData.NUM_KAI, px + 17 + 16, topY2 + 7, 0, 1);
							}
						}
						// Totals include only filled slots, since empty ones left the loop above.
						allHP += human.GetHpMax();
						allMP += human.GetMpMax();
						allATK += human.GetPower();
						allCOST += human.GetCostMax();
					}
					// Marker sprites above slot 0 and slot 3.
					int px4 = leftX + marginX * 0;
					apdat_.resCom_.seb[46].DrawFrame(g, px4 + 26, topY2 - 4, apdat_.resCom_.img, 1, -1);
					px4 = leftX + marginX * 3;
					apdat_.resCom_.seb[152].DrawFrame(g, px4 + 26, topY2 - 4, apdat_.resCom_.img, 1, -1);
					int areaW = 206;
					int areaH = 20;
					g.SetColor(AppData.COLOR_BLACK);
					main.AppData.DrawString(g, "合计HP:", leftX + marginX * 0, wk4in[WNDRET_TOP] + 123, AppData.COLOR_BLACK, 1, 10);
					apdat_.DrawNumImage(g, 20, String.Empty, allHP, String.Empty, leftX + marginX * 0 + 40, wk4in[WNDRET_TOP] + 123, 0, 1);
					main.AppData.DrawString(g, "合计MP:", leftX + marginX * 2, wk4in[WNDRET_TOP] + 123, AppData.COLOR_BLACK, 1, 10);
					apdat_.DrawNumImage(g, 20, String.Empty, allMP, String.Empty, leftX + marginX * 2 + 40, wk4in[WNDRET_TOP] + 123, 0, 1);
					//---
					int boxW = 56;
					int boxH = 30;
					int boxMargin = 30;
					int marginX3 = boxH + 4;
					int leftX3 = leftX + 0;
					int topY5 = wk4in[WNDRET_TOP] + 158;
					main.AppData.DrawStringBold(g, "道具", leftX + 0, wk4in[WNDRET_TOP] + 144, Graphics.GetColorOfRGB(37, 35, 74), Graphics.GetColorOfRGB(107, 167, 246), 1, 10);
					// Five item slots, 34 pixels apart; each is drawn empty first, and the item is
					// drawn over it when one is set for that index.
					for(int i = 0;i < 5;i++) {
						int px3 = leftX3 + i * marginX3;
						int py = topY5;
						g.SetColor(46, 48, 131);
						// boxH and boxMargin serve as the circle's width and height, both 30.
						g.DrawArc2(px3, py, boxH, boxMargin, 0, 360);
						g.SetColor(4,4,13);
						g.FillArc(px3 + 1, py + 1, boxH - 3, boxMargin - 3, 0, 360);
						g.SetColor(AppData.COLOR_WHITE);
						g.PushFont(10);
						g.DrawString("空", px3 + boxH / 2, py + boxMargin / 2, 34);
						g.PopFont();
						// + binds tighter than |, so the id is the base OR (100 + i); slot 2 gives
						// base | 102.
						surface.GameView.AddTouch(g, 32, px3, py, boxH, boxMargin, 786432 | 100 + i);
						if(i < apdat_.editStageItem_.Size()) {
							StageItemData tmp = apdat_.editStageItem_.ElementAt(i);
							tmp.Draw(g, px3, py, 100, true);
						}
					}
					// The auto button sits at the right edge, level with the item row.
					int[] wk2b = main.AppData.DrawListBox(g, VIEW_W - 58, wk4in[WNDRET_TOP] + 144 + 6, 36 + 8, 38, true, false);
					g.PushFont(10);
					TextLayout.Draw(g, "托管", wk2b[0] + 2, wk2b[1] + 2, wk2b[2] - 4, wk2b[3] - 7, main.AppData.COLOR_BLACK, 0, 34);
					g.PopFont();
					surface.GameView.AddTouch(g, 32, wk2b[0], wk2b[1], wk2b[2], wk2b[3], 787432);
					// The sortie button appears only when confirming a sortie.
					if(type_ == TYPE_SYUTUDOU_KAKUNIN) {
						this.AddCommandButton(g, VIEW_X + (VIEW_W - 120) / 2, VIEW_H - 46 + 8, "出动", 0, 786433);
					}
				}
			}
			else if(type_ == TYPE_SAKUSEN_LIST) {		//<=変更 作戦選択
				// Vertical origin that centers the icon row, the table and the buttons within the
				// space left above the bottom bar.
				int topY22 = (VIEW_H - 46 - 32 - CHARA_ICON02_H - 96) / 2;
				//---
				this.DrawFullScreenTitle(g, "请选择战术");
				int boxW = 44;
				// The two text columns split the width left after the 44-wide portrait column; the
				// +1 offsets the one-pixel overlap of the chained cells.
				int boxW2 = (VIEW_W - boxW) / 2 + 1;
				int boxW3 = (VIEW_W - boxW) / 2 + 1;
				int boxH = 20;
				int marginY = 19;
				//---
				int topY21 = topY22 + 40 + CHARA_ICON02_H;
				// Row 0 is the header; rows 1 to 4 show editResidents_ index i - 1, so that array
				// needs at least four entries.
				for(int i = 0;i < 5;i++) {
					int plus = i - 1;
					int py = topY21 + i * marginY;
					//
					int c0 = Graphics.GetColorOfRGB(102, 164, 193);
					int c1 = Graphics.GetColorOfRGB(210, 234, 255);
					int c2 = Graphics.GetColorOfRGB(239, 250, 255);
					int c3 = Graphics.GetColorOfRGB(239, 250, 255);
					if(i == 0) {
						c1 = Graphics.GetColorOfRGB(34, 31, 100);
						c2 = Graphics.GetColorOfRGB(34, 31, 100);
						c3 = Graphics.GetColorOfRGB(34, 31, 100);
					}
					int[] wk1 = main.AppData.FillRect2(g, 0, py, boxW, boxH, c0, c1);
					int[] wk2 = main.AppData.FillRect2(g, 0 + boxW - 1, py, boxW2, boxH, c0, c2);
					int[] wk3 = main.AppData.FillRect2(g, 0 + boxW - 1 + boxW2 - 1, py, boxW3, boxH, c0, c3);
					//
					if(i == 0) {
						TextLayout.Draw(g, "攻击的目标", wk2[0], wk2[1], wk2[2], wk2[3], AppData.COLOR_WHITE, 0, 34);
						TextLayout.Draw(g, "攻击方式", wk3[0], wk3[1], wk3[2], wk3[3], AppData.COLOR_WHITE, 0, 34);
					}
					if(i != 0) {
						if(apdat_.editResidents_[plus] == null) {
							continue;
						}
						game.Human human = apdat_.editResidents_[plus];
						data.Character chara = human.GetCharacter();
						chara.DrawBustup(g, wk1[0] + wk1[2] / 2, wk1[1] + wk1[3] - 1);
						// The saved tactic index in save_.ints[27] picks the tactic; when its
						// neraikata_ is -1, each member's values come from save slots 29 + member
						// and 33 + member, so member 2 reads slots 31 and 35.
						data.SakusenData sakusenData = apdat_.sakusenData_[(int)apdat_.save_.ints[27]];
						int neraikata = sakusenData.neraikata_;
						if(sakusenData.neraikata_ == -1)
						{
							neraikata = (int)apdat_.save_.ints[29 + plus];
						}
						int tatakaikata = sakusenData.tatakaikata_;
						if(sakusenData.neraikata_ == -1)
						{
							tatakaikata = (int)apdat_.save_.ints[33 + plus];
						}
						//
						g.PushFont(9);
						TextLayout.Draw(g, data.SakusenData.NERAIKATA_TEXT[neraikata], wk2[0], wk2[1], wk2[2], wk2[3], AppData.COLOR_BLACK, 0, 34);
						TextLayout.Draw(g, data.SakusenData.TATAKAIKATA_TEXT[tatakaikata], wk3[0], wk3[1], wk3[2], wk3[3], AppData.COLOR_BLACK, 0, 34);
						g.PopFont();
						// Cells can be edited only for tactic index 3; select2_ encodes member *
						// 100 + column (0 target, 1 style), so member 2's style column is 201.
						if((int)apdat_.save_.ints[27] == 3) {
							if(select2_ == plus * 100) {
								// The selected cell gets two arrow touches that move 0–3 pixels
								// with draw_ % 20 / 5; an unselected cell gets one touch carrying
								// its code.
								surface.GameView.AddTouch(g, 1, wk2[0] + 16 - draw_ % 20 / 5, wk2[1] + 3, apdat_.resCom_.seb[42], 3, 16, TouchOption.Create().Margin(5, 5, 0, 0));
								surface.GameView.AddTouch(g, 1, wk2[0] - 16 + wk2[2] + draw_ % 20 / 5, wk2[1] + 3, apdat_.resCom_.seb[42], 1, 18, TouchOption.Create().Margin(5, 5, 0, 0));
							} else {
								surface.GameView.AddTouch(g, 32, wk2[0], wk2[1], wk2[2], wk2[3], 786432 | (plus * 100));
							}
							if(select2_ == plus * 100 + 1) {
								surface.GameView.AddTouch(g, 1, wk3[0] + 16 - draw_ % 20 / 5, wk3[1] + 3, apdat_.resCom_.seb[42], 3, 16, TouchOption.Create().Margin(5, 5, 0, 0));
								surface.GameView.AddTouch(g, 1, wk3[0] - 16 + wk3[2] + draw_ % 20 / 5, wk3[1] + 3, apdat_.resCom_.seb[42], 1, 18, TouchOption.Create().Margin(5, 5, 0, 0));
							} else {
								surface.GameView.AddTouch(g, 32, wk3[0], wk3[1], wk3[2], wk3[3], 786432 | (plus * 100 + 1));
							}
						}
					}
				}
				//------
				int boxW3b = 105;
				int boxH3 = 40;
				int boxMarginX = boxW3b + 5;
				int boxMarginY3 = boxH3 + 5;
				// Two 105-wide buttons with a 5-pixel gap span 215, so the grid starts at (VIEW_W
				// - 215) / 2.
				int leftX3 = (VIEW_W - (boxMarginX * 2 - (boxMarginX - boxW3b))) / 2;
				int topY3 = topY22 + 40;
				for(int i = 0;i < ary1_.Size();i++) {
					int px = leftX3 + i % 2 * boxMarginX;
					int py = topY3 + i / 2 * boxMarginY3;
					SakusenData tmp = (SakusenData)ary1_.ElementAt(i);
					// The button whose index matches the saved tactic is highlighted and its text
					// turns black.
					int[] wk4 = main.AppData.DrawMenuBox(g, px, py, boxW3b, boxH3, i == (int)apdat_.save_.ints[27], false);
					int c = AppData.COLOR_WHITE;
					if(i == (int)apdat_.save_.ints[27])
					{
						c = AppData.COLOR_BLACK;
					}

					TextLayout.Draw(g, tmp.name_, wk4[0], wk4[1], wk4[2], wk4[3], c, 0, 34);
					// The tactic index is OR'd into the touch id.
					surface.GameView.AddTouch(g, 32, wk4[0], wk4[1], wk4[2], wk4[3], 131072 | i);
				}
			}
			else if(type_ == TYPE_RESIDENT_LIST || type_ == TYPE_RESIDENT_CELL_LIST || type_ == TYPE_NOURYOKU_SYUUTOKU_RESIDENT_LIST || type_ == TYPE_ITEM_RESIDENT_LIST || type_ == TYPE_SYUGYOU_RESIDENT_LIST || type_ == TYPE_GOUSEI_RESIDENT_LIST || type_ == TYPE_RESIDENT_RECYCLE_LIST || type_ == TYPE_RESIDENT_LIST_SKILL_RESET || type_ == TYPE_RESIDENT_LIST_NOURYOKU_RESET) {
				this.DrawFullScreenTitle(g, text_);
				if(type_ == TYPE_RESIDENT_RECYCLE_LIST) {
					g.PushFont(10);
					// Three of the types print a prompt at the top of the screen.
					TextLayout.Draw(g, "请选择要交换的\n斗士", VIEW_W / 2, 4, main.AppData.COLOR_WHITE, 2);
					g.PopFont();
				} else if(type_ == TYPE_RESIDENT_LIST_SKILL_RESET) {
					g.PushFont(10);
					TextLayout.Draw(g, "要重置\n谁的技能？", VIEW_W / 2, 4, main.AppData.COLOR_WHITE, 2);
					g.PopFont();
				} else if(type_ == TYPE_RESIDENT_LIST_NOURYOKU_RESET) {
					g.PushFont(10);
					TextLayout.Draw(g, "要重置\n谁的能力？", VIEW_W / 2, 4, main.AppData.COLOR_WHITE, 2);
					g.PopFont();
				}
				int topY2 = 34;
				// Cells are 54 wide including a 12-pixel gap, so four columns span 4 * 54 - 12 =
				// 204; in a 240-wide view the grid starts at 18.
				int leftX2 = (VIEW_W - (54 * numMaxViewW_ - 12)) / 2;
				int numMaxViewW2 = this.numMaxViewW_;
				int numMaxViewH2 = this.numMaxViewH_;
				int step2 = 12;
				this.ScrollList(44, step2, false, false);
				//---
				main.AppData.DrawString(g, selectButtons_[value1_], 1, 30, AppData.COLOR_BLACK, 65, 8);
				main.AppData.DrawString(g, "长按显示详情", VIEW_W - 1, 30, AppData.COLOR_BLACK, 68, 8);
				//---
				int scy = 0;
				int listH = this.listViewH_;
				int lines = this.GetLinesNum();
				// Rows are 44 high plus a 12-pixel gap, so 56 per line minus the last gap.
				int maxY = lines * 56 - 12;
				if(numElements_ > numMaxViewW2 * numMaxViewH2) {
					apdat_.DrawVerticalScroll00(g, leftX2 + 54 * numMaxViewW2 + 1 - 9, topY2, 8, listH + scy, -touchScroll_, maxY, listH);
				}
				// The clip reaches 4 pixels beyond the list on both sides so badges drawn slightly
				// outside a box aren't cut.
				g.ClipRect(0, topY2 - 4, VIEW_W, listViewH_ + 8, true);
				if(view_.CheckFirstTouch(17)) {
					surface.GameView.AddTouch(g, 17, -1000, -1000, 2000, 2000, 0, TouchOption.Drag(1, 1).Flag(32));
				} else {
					surface.GameView.AddTouch(g, 17, leftX2, topY2, view_.GetGameWidth(), listH, 0, TouchOption.Drag(1, 1).Flag(1));
				}
				for(int i = 0;i < numElements_;i++) {
					// Rows are culled before their position is computed; the rule is the same as
					// in the map-group list.
					if (i / numMaxViewW2 < scrollValue_ - 1 || i / numMaxViewW2 > scrollValue_ + numMaxViewH2 + 1) {
						continue;
					}
					int px = leftX2 + i % numMaxViewW2 * 54;
					int py = topY2 + i / numMaxViewW2 * 56 + touchScroll_;
					if(i >= ary3_.Size())
					{
						continue;
					}
					Human human = (Human)ary3_.ElementAt(i);
					int humanChange = 5;
					if(type_ == TYPE_RESIDENT_LIST || type_ == TYPE_NOURYOKU_SYUUTOKU_RESIDENT_LIST || type_ == TYPE_ITEM_RESIDENT_LIST || type_ == TYPE_GOUSEI_RESIDENT_LIST) {
						humanChange = 21;
					}
					AddScrollListTouch(g, px, py, 42, 44, topY2, listH, i, humanChange, 131072);
					// A human is dimmed when already in ary1_ or ary2_ or equal to human_, unless
					// GetBattleResidentIndex finds them; the type-specific rules below can only
					// set gray, until the value2_ check.
					bool gray = (ary1_.IndexOf(human) != -1 || ary2_.Contains(human) || human_ == human) && apdat_.GetBattleResidentIndex(human) == -1;
					// Selling and recycling dim favorites outside the battle team and every battle
					// member.
					if(type_ == TYPE_RESIDENT_CELL_LIST || type_ == TYPE_RESIDENT_RECYCLE_LIST) {
						if(apdat_.IsBattleMember(human) == false && human.favorite_ == true) {
							gray = true;
						}
					}
					if(type_ == TYPE_RESIDENT_CELL_LIST || type_ == TYPE_RESIDENT_RECYCLE_LIST) {
						if(apdat_.IsBattleMember(human) == true) {
							gray = true;
						}
					}
					// Training dims favorites outside the team and every battle member.
					if(type_ == TYPE_SYUGYOU_RESIDENT_LIST && apdat_.IsBattleMember(human) == false && human.favorite_ == true) {
						gray = true;
					}
					if(type_ == TYPE_SYUGYOU_RESIDENT_LIST && apdat_.IsBattleMember(human) == true) {
						gray = true;
					}
					// The ability-learning list dims battle members that are not already chosen in
					// ary2_.
					if(type_ == TYPE_NOURYOKU_SYUUTOKU_RESIDENT_LIST && apdat_.IsBattleMember(human) == true && ary2_.Contains(human) == false) {
						gray = true;
					}
					// Residents returned by IsSyugyouHuman are dimmed in these four lists.
					if(type_ == TYPE_RESIDENT_CELL_LIST || type_ == TYPE_NOURYOKU_SYUUTOKU_RESIDENT_LIST || type_ == TYPE_SYUGYOU_RESIDENT_LIST || type_ == TYPE_RESIDENT_RECYCLE_LIST) {
						if(apdat_.IsSyugyouHuman(human)) {
							gray = true;
						}
					}
					// When value2_ is 0, the plain resident list also dims residents in training
					// and battle members.
					if(type_ == TYPE_RESIDENT_LIST && value2_ == 0 && apdat_.IsSyugyouHuman(human)) {
						gray = true;
					}
					if(type_ == TYPE_RESIDENT_LIST && value2_ == 0 && apdat_.IsBattleMember(human)) {
						gray = true;
					}
					// Recycling dims every character that is not rare.
					if(type_ == TYPE_RESIDENT_RECYCLE_LIST && human.GetCharacter().IsRare() == false) {
						gray = true;
					}
					// value2_ 2 clears every dimming set above; the item, reset and ary4_ checks
					// below can still dim again.
					if(value2_ == 2) {
						gray = false;
					}
					// The item comes from stageItemData_[value3_]; a type 2 item dims those who
					// already have its skill, whose character type can't use it, or whose element
					// differs when the item names one.
					if(type_ == TYPE_ITEM_RESIDENT_LIST) {
						StageItemData item = apdat_.stageItemData_[value3_];
						if(item.type_ == 2) {
							bool f = true;
							for(int j = 0;j < human.skill_.Size();j++) {
								Skill s = human.skill_.ElementAt(j);
								if(s.GetAttackMotionData().id_ == item.skill_) {
									f = false;
									break;
								}
							}
							if(item.IsItemUseCharaType(human.GetCharacter().type_) == false) {
								f = false;
							}
							if(item.element_ != -1 && item.element_ != human.GetElement()) {
								f = false;
							}
							if(f == false) {
								gray = true;
							}
						} else if(item.type_ == 3) {
							bool f = true;
							for(int j = 0;j < human.nouryoku_.Size();j++) {
								Nouryoku nouryoku = human.nouryoku_.ElementAt(j);
								if(nouryoku.enable_ && nouryoku.GetData().id_ == item.nouryoku_) {
									f = false;
									break;
								}
							}
							if(f == false) {
								gray = true;
							}
						}
					}
					int resetCount = 0;
					// Skill reset counts every skill but one, so a resident with 3 skills shows 2
					// and one with a single skill is dimmed.
					if(type_ == TYPE_RESIDENT_LIST_SKILL_RESET) {
						resetCount = human.skill_.Size() - 1;
						if(resetCount == 0) {
							gray = true;
						}
					}
					// Ability reset counts abilities that are not innate, meaning their id is
					// absent from column 1 of every row of the personality's nouryoku_ table; with
					// nothing to reset, the resident is dimmed.
					if(type_ == TYPE_RESIDENT_LIST_NOURYOKU_RESET) {
						data.KoseiData kosei = human.GetKosei();
						for(int j = 0;j < human.nouryoku_.Size();j++) {
							Nouryoku nouryoku = human.nouryoku_.ElementAt(j);
							data.NouryokuData data1 = nouryoku.GetData();
							bool innate = false;
							for(int k = 0;k < kosei.nouryoku_.Length;k++) {
								if(kosei.nouryoku_[k][1] == data1.id_) {
									innate = true;
									break;
								}
							}
							if(innate == false) {
								resetCount++;
							}
						}
						if(resetCount == 0) {
							gray = true;
						}
					}
					// In the item list, residents already in ary4_ are dimmed.
					if(type_ == TYPE_ITEM_RESIDENT_LIST && ary4_.Contains(human)) {
						gray = true;
					}
					bool favorite = false;
					// In the ability-learning list, chosen residents get the highlight form of
					// DrawCharaBox01.
					if(type_ == TYPE_NOURYOKU_SYUUTOKU_RESIDENT_LIST && ary2_.Contains(human)) {
						favorite = true;
					}
					// The render mode drops to 192 for the box and returns to 255 right after, so
					// later sprites in the frame are drawn at full value.
					if(gray) {
						g.SetRenderMode(0, 192, 0);
					}
					DrawCharaBox01(g, px, py, human, favorite);
					if(gray) {
						g.SetRenderMode(0, 255, 0);
					}
					// Chosen residents show their order of choice, the position in ary2_ plus one.
					if(type_ == TYPE_RESIDENT_CELL_LIST || type_ == TYPE_SYUGYOU_RESIDENT_LIST || type_ == TYPE_RESIDENT_RECYCLE_LIST) {
						if(ary2_.Contains(human)) {
							apdat_.resInterface_.seb[109].DrawFrame(g, px, py, apdat_.resInterface_.img, 0, -1);
							int order = ary2_.IndexOf(human) + 1;
							apdat_.DrawNumImage(g, 3, String.Empty, (long)order, String.Empty, px + 35, py - 1, 0, 2);
						}
					}
					// value1_ 0 and 1 both show the level; 2 to 9 pick other stats.
					int shownValue = 0;
					if(value1_ == 0) {
						shownValue = human.GetLevel();
					} else if(value1_ == 1) {
						shownValue = human.GetLevel();
					} else if(value1_ == 2) {
						shownValue = human.GetHpMax();
					} else if(value1_ == 3) {
						shownValue = human.GetMpMax();
					} else if(value1_ == 4) {
						shownValue = human.GetPower();
					} else if(value1_ == 5) {
						shownValue = human.GetDefence();
					} else if(value1_ == 6) {
						shownValue = human.GetChiryoku();
					} else if(value1_ == 7) {
						shownValue = human.GetSpeed();
					} else if(value1_ == 8) {
						shownValue = human.GetCostMax();
					} else if(value1_ == 9) {
						shownValue = human.GetPrice();
					}
					// In the reset lists, value1_ 0 shows the count of items that can be reset
					// instead of the level.
					if(type_ == TYPE_RESIDENT_LIST_SKILL_RESET || type_ == TYPE_RESIDENT_LIST_NOURYOKU_RESET) {
						if(value1_ == 0) {
							apdat_.DrawNumImage(g, 21, String.Empty, (long)resetCount, AppData.NUM_KO, px + 42 - 6 + 2, py + 36 + 2, 0, 4);
						} else if(value1_ == 1 || value1_ == 0) {
							int wx = apdat_.DrawNumImage(g, 12, String.Empty, (long)shownValue, String.Empty, px + 42 - 6 + 2, py + 36 + 2, 0, 4);
							apdat_.resCom_.seb[40].DrawFrame(g, wx - 2, py + 36 + 2, apdat_.resCom_.img, 1, -1);
							if(human.GetLevel() >= human.GetLevelMax() && (update_ / 10) % 2 == 0) {
								apdat_.resCom_.seb[121].DrawFrame(g, wx - 1, py + 36 + 2 + 2, apdat_.resCom_.img, 0, -1);
							}
						} else {
							apdat_.DrawNumImage(g, 12, String.Empty, (long)shownValue, String.Empty, px + 42 - 6 + 2, py + 36 + 2, 0, 4);
						}
					} else if(value1_ == 1 || value1_ == 0) {
						// The level is drawn right-aligned with a level label before it and a
						// blinking badge once the level is at its maximum.
						int wx = apdat_.DrawNumImage(g, 12, String.Empty, (long)shownValue, String.Empty, px + 42 - 6 + 2, py + 36 + 2, 0, 4);
						apdat_.resCom_.seb[40].DrawFrame(g, wx - 2, py + 36 + 2, apdat_.resCom_.img, 1, -1);
						if(human.GetLevel() >= human.GetLevelMax() && (update_ / 10) % 2 == 0) {
							apdat_.resCom_.seb[121].DrawFrame(g, wx - 1, py + 36 + 2 + 2, apdat_.resCom_.img, 0, -1);
						}
					} else {
						apdat_.DrawNumImage(g, 12, String.Empty, (long)shownValue, String.Empty, px + 42 - 6 + 2, py + 36 + 2, 0, 4);
					}
					if(human.favorite_) {
						apdat_.resCom_.seb[108].DrawFrame(g, px + 42 - 16, py - 2, apdat_.resCom_.img, 0, -1);
					}
					if(type_ == TYPE_RESIDENT_LIST && human.new_ && (update_ / 10) % 2 == 0) {
						apdat_.resCom_.seb[85].DrawFrame(g, px, py, apdat_.resCom_.img, 0, -1);
					}
					// Battle members carry a blinking team label across the middle of the box.
					if(apdat_.IsBattleMember(human) && (update_ / 10) % 2 == 0) {
						main.AppData.DrawStringBold(g, "队伍", px + 21, py + 22, AppData.COLOR_BLACK, Graphics.GetColorOfRGB(255, 252, 0), 34, 9);
					}
					// Condition overlays appear only in the plain resident list; good condition
					// shows in the odd blink phase, bad condition shows its penalty in both.
					if(type_ == TYPE_RESIDENT_LIST) {
						if(human.IsZekkoutyou()) {
							if((update_ / 10) % 2 == 1) {
								apdat_.DrawSebScale2(g, px - 1, py - 1, apdat_.resCom_.seb[160], 0, 75, null, null);
								AppData.DrawStringBold(g, "非常好", px - 1 + 15, py - 1 + 2, AppData.COLOR_WHITE, AppData.COLOR_BLUE, 1, 10);
							}
						} else if(human.IsZehhutyou()) {
							apdat_.DrawSebScale2(g, px - 1, py - 1, apdat_.resCom_.seb[160], 1, 75, null, null);
							apdat_.resCom_.seb[29].DrawFrame(g, px - 1 + 14, py - 1 + 2, apdat_.resCom_.img, 0, -1);
							apdat_.DrawNumImage(g, 22, String.Empty, (int)human.kenkou_ * -1, AppData.NUM_KAI, px - 1 + 14 + 16, py - 1 + 2, 0, 1);
						}
					}
				}
				g.PopClip();
				int x22Y = VIEW_H - 46 + 1;
				// Bottom box with details of the resident at select_, when select_ is a valid
				// index.
				int[] boxPos = this.apdat_.DrawBox(g, 45, x22Y, VIEW_W - 90, 44, Graphics.GetColorOfRGB(234, 249, 255));
				//---
				if(select_ >= 0 && select_ < ary3_.Size())
				{
					Human selected = (Human)ary3_.ElementAt(select_);
					this.DrawResidentInfo(g, selected, boxPos[0] - 2, boxPos[1] + 2, boxPos[2] - 2, boxPos[3]);
				}
				//---
				int n = apdat_.resInterface_.seb[70].GetBoundingRect()[2];
				// The sprite's height centers the text of the summary bar vertically.
				int n2 = apdat_.resInterface_.seb[70].GetBoundingRect()[3];
				int offset1 = 9;
				int offset2 = VIEW_H - 46 - 29 + 3;
				// Sale total: the sum of GetPrice over everyone chosen in ary2_.
				if(type_ == TYPE_RESIDENT_CELL_LIST) {
					int price = 0;
					for (int i = 0; i < this.ary2_.Size(); i++)
					{
						Human chosen = (Human)this.ary2_.ElementAt(i);
						price += chosen.GetPrice();
					}
					apdat_.resInterface_.seb[70].DrawFrame(g, offset1, offset2, apdat_.resInterface_.img, 0, -1);
					g.PushFont(10);
					g.SetColor(AppData.COLOR_WHITE);
					g.DrawString("合计金额", offset1 + 9, offset2 + n2 / 2, 32);
					g.PopFont();
					apdat_.DrawNumMoneyImage(g, 21, String.Empty, price, String.Empty, offset1 + 144, offset2 + n2 / 2, 0, 36);
					this.AddCommandButton(g, VIEW_W / 2 + 37, VIEW_H - 46 - 29, "出售", 1, 786434);
				}
				if(type_ == TYPE_SYUGYOU_RESIDENT_LIST) {
					// Training cost is the group's syugyouMoney_ times the number chosen, with
					// value4_ picking the group; 50 each for 3 residents gives 150.
					int price = this.apdat_.mapgroupData_[value4_].syugyouMoney_ * ary2_.Size();
					apdat_.resInterface_.seb[70].DrawFrame(g, offset1, offset2, apdat_.resInterface_.img, 0, -1);
					main.AppData.DrawString(g, "合计价格", 45, VIEW_H - 46 - 25 + 6, AppData.COLOR_WHITE, 1, 10);
					apdat_.DrawNumMoneyImage(g, 21, String.Empty, price, String.Empty, VIEW_W / 2 + 33 - 4, VIEW_H - 46 - 25 + 2 + 5, 0, 4);
					this.AddCommandButton(g, VIEW_W / 2 + 33, VIEW_H - 46 - 29, "确定", 1, 786434);
				}
				if(type_ == TYPE_RESIDENT_RECYCLE_LIST) {
					// The number still needed is the requirement at value3_ minus those chosen;
					// with 5 required and 3 chosen the message asks for 2 more, and the button's
					// last argument is true only when none remain.
					int remaining = AppData.RECYCLE_KOUKAN_TERM_VALUE[value3_] - this.ary2_.Size();
					apdat_.resInterface_.seb[70].DrawFrame(g, offset1, offset2, apdat_.resInterface_.img, 0, -1);
					string msg = "交换";
					if(remaining > 0) {
						msg = StringUtil.Replace("请再选择★3.5以上 <0>个人", java.lang.JString.ValueOf(remaining));
					}
					main.AppData.DrawString(g, msg, offset1 + 4, VIEW_H - 46 - 25 + 7, AppData.COLOR_WHITE, 1, 9);
					this.AddCommandButton(g, VIEW_W / 2 + 33, VIEW_H - 46 - 29, "确定", 1, 786434, null, remaining == 0);
				}
			}
			else if(type_ == TYPE_RESIDENT_POWERUP_LIST) {		//<=変更 使用するユニットの選択
				this.DrawFullScreenTitle(g, "使用斗士");
				int cost = 0;
				int exp = 0;
				int topY2 = 34;
				int leftX2 = (VIEW_W - (54 * numMaxViewW_ - 12)) / 2;
				int numMaxViewW2 = this.numMaxViewW_;
				int numMaxViewH2 = this.numMaxViewH_;
				int step2 = 12;
				this.ScrollList(44, step2, false, false);
				//---
				main.AppData.DrawString(g, selectButtons_[value1_], 1, 30, AppData.COLOR_BLACK, 65, 8);
				main.AppData.DrawString(g, "长按显示详情", VIEW_W - 1, 30, AppData.COLOR_BLACK, 68, 8);
				//---
				int scy = 0;
				int listH = this.listViewH_;
				int lines = this.GetLinesNum();
				int maxY = lines * 56 - 12;
				if(numElements_ > numMaxViewW2 * numMaxViewH2) {
					apdat_.DrawVerticalScroll00(g, leftX2 + 54 * numMaxViewW2 + 1 - 6, topY2, 8, listH + scy, -touchScroll_, maxY, listH);
				}
				g.ClipRect(0, topY2 - 4, VIEW_W, listViewH_ + 8, true);
				if(view_.CheckFirstTouch(17)) {
					surface.GameView.AddTouch(g, 17, -1000, -1000, 2000, 2000, 0, TouchOption.Drag(1, 1).Flag(32));
				} else {
					surface.GameView.AddTouch(g, 17, leftX2, topY2, view_.GetGameWidth(), listH, 0, TouchOption.Drag(1, 1).Flag(1));
				}
				for(int i = 0;i < numElements_;i++) {
					if (i / numMaxViewW2 < scrollValue_ - 1 || i / numMaxViewW2 > scrollValue_ + numMaxViewH2 + 1) {
						continue;
					}
					int px = leftX2 + i % numMaxViewW2 * 54;
					int py = topY2 + i / numMaxViewW2 * 56 + touchScroll_;
					if(i >= ary3_.Size())
					{
						continue;
					}
					Human human = (Human)ary3_.ElementAt(i);
					AddScrollListTouch(g, px, py, 42, 44, topY2, listH, i, 5, 131072);
					//
					bool gray = false;
					// Others are dimmed when already in ary2_ or marked favorite; human_ itself is
					// exempt.
					gray = ((human_ != human) && (ary2_.IndexOf(human) != -1 || human.favorite_)) ? true : false;
					if(apdat_.IsSyugyouHuman(human)) {
						gray = true;
					}
					int selectedIndex = -1;
					// list1_ holds the chosen residents' ids, with -1 for empty entries; a match
					// gives the order shown on the badge and dims the box.
					for(int j = 0;j < list1_.Length;++j) {
						if(list1_[j] == -1) {
							continue;
						}
						if(list1_[j] == human.id_) {
							gray = true;
							selectedIndex = j;
							break;
						}
					}
					if(gray) {
						g.SetRenderMode(0, 192, 0);
					}
					// human_ is drawn in the highlight form so the target stands out among the
					// materials.
					DrawCharaBox01(g, px, py, human, (human_ == human) ? true : false);
					if(gray) {
						g.SetRenderMode(0, 255, 0);
					}
					// Only chosen residents that are drawn add to cost and exp, and the experience
					// is worked out against human_.
					if(selectedIndex != -1) {
						apdat_.resInterface_.seb[109].DrawFrame(g, px, py, apdat_.resInterface_.img, 0, -1);
						apdat_.DrawNumImage(g, 3, String.Empty, (long)(selectedIndex + 1), String.Empty, px + 35, py - 1, 0, 2);
						cost += human.GetGouseiPrice();
						exp += human.GetGouseiExp(human_);
					}
					int shownValue = 0;
					if(value1_ == 0) {
						shownValue = human.GetLevel();
					} else if(value1_ == 1) {
						shownValue = human.GetLevel();
					} else if(value1_ == 2) {
						shownValue = human.GetHpMax();
					} else if(value1_ == 3) {
						shownValue = human.GetMpMax();
					} else if(value1_ == 4) {
						shownValue = human.GetPower();
					} else if(value1_ == 5) {
						shownValue = human.GetDefence();
					} else if(value1_ == 6) {
						shownValue = human.GetChiryoku();
					} else if(value1_ == 7) {
						shownValue = human.GetSpeed();
					} else if(value1_ == 8) {
						shownValue = human.GetCostMax();
					} else if(value1_ == 9) {
						shownValue = human.GetPrice();
					}
					if(value1_ == 1 || value1_ == 0) {
						int wx = apdat_.DrawNumImage(g, 12, String.Empty, (long)shownValue, String.Empty, px + 42 - 6 + 2, py + 36 + 2, 0, 4);
						apdat_.resCom_.seb[40].DrawFrame(g, wx - 2, py + 36 + 2, apdat_.resCom_.img, 1, -1);
						if(human.GetLevel() >= human.GetLevelMax() && (update_ / 10) % 2 == 0) {
							apdat_.resCom_.seb[121].DrawFrame(g, wx - 1, py + 36 + 2 + 2, apdat_.resCom_.img, 0, -1);
						}
					} else {
						apdat_.DrawNumImage(g, 12, String.Empty, (long)shownValue, String.Empty, px + 42 - 6 + 2, py + 36 + 2, 0, 4);
					}
					if(human.favorite_) {
						apdat_.resCom_.seb[108].DrawFrame(g, px + 42 - 16, py - 2, apdat_.resCom_.img, 0, -1);
					}
					if(type_ == TYPE_RESIDENT_LIST && human.new_ && (update_ / 10) % 2 == 0) {
						apdat_.resCom_.seb[85].DrawFrame(g, px, py, apdat_.resCom_.img, 0, -1);
					}
					if(apdat_.IsBattleMember(human) && (update_ / 10) % 2 == 0) {
						main.AppData.DrawStringBold(g, "队伍", px + 21, py + 22, AppData.COLOR_BLACK, Graphics.GetColorOfRGB(255, 252, 0), 34, 9);
					}
				}
				g.PopClip();
				int x23Y = VIEW_H - 46 + 1;
				int[] boxPos = this.apdat_.DrawBox(g, 45, x23Y, VIEW_W - 90, 44, Graphics.GetColorOfRGB(234, 249, 255));
				//---
				if(select_ >= 0 && select_ < ary3_.Size())
				{
					Human selected = (Human)ary3_.ElementAt(select_);
					this.DrawResidentInfo(g, selected, boxPos[0] - 2, boxPos[1] + 2, boxPos[2] - 2, boxPos[3]);
				}
				//---
				int n = apdat_.resInterface_.seb[70].GetBoundingRect()[2];
				int n2 = apdat_.resInterface_.seb[70].GetBoundingRect()[3];
				int offset1 = 9;
				int offset2 = VIEW_H - 46 - 29 + 3;
				apdat_.resInterface_.seb[70].DrawFrame(g, offset1, offset2, apdat_.resInterface_.img, 0, -1);
				apdat_.resCom_.seb[86].DrawFrame(g, offset1 + 9, offset2 + 9, apdat_.resCom_.img, 0, -1);
				apdat_.DrawNumImage(g, 21, String.Empty, (long)exp, String.Empty, offset1 + 9 + 19, offset2 + n2 / 2, 0, 33);
				int c2 = 21;
				// The money figure switches to style 22 when the player has less money than the
				// cost.
				if(apdat_.GetMoney() < cost) {
					c2 = 22;
				}
				apdat_.DrawNumMoneyImage(g, c2, String.Empty, cost, String.Empty, offset1 + 144, offset2 + n2 / 2, 0, 36);
				this.AddCommandButton(g, VIEW_W / 2 + 37, VIEW_H - 46 - 29, "OK", 1, 786434);
			} else {
				// Types not handled here are drawn by _draw4.
				_draw4(g);
			}
		}
	}
}
