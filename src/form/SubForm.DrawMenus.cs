/*
 * Draws one frame of a sub-form, choosing what to draw from the form's type_ field. Each branch
 * lays out its own panels and text and registers its own touch regions with GameView.AddTouch, so
 * the layout a frame draws and the input it accepts stay in step. Most branches return as soon as
 * they finish. Counters such as frame_, draw_ and loopCounter_ drive the looping animations and
 * reveals, while page_, select_ and touchScroll_ choose which content and which highlighted row
 * are shown. News and wait screens go to DrawNews, and any type not handled here goes to _draw2.
 */
using kairo.unity.ui;
using kairo.unity.util;

namespace form
{
    public partial class SubForm : MyFormBase
    {
        /// <summary>
        /// Handles each form type in its own branch, in order: dialogs, the three menus, talk,
        /// event, config, manual, news/wait, the debug time screen, the terms screen and ticket
        /// history. Types that match none of these go to _draw2. A branch that draws a full screen
        /// returns at once. Render-mode and clip changes are undone inside the branch that makes
        /// them, so the next frame starts from a clean state.
        /// </summary>
        private void _draw(Graphics g)
        {
            // The flag stays false when no save data is loaded, so this read does not depend on a
            // save existing.
            bool highQuality = false;
            if (apdat_.save_ != null)
            {
                highQuality = apdat_.save_.ints[main.SaveDataManager.SUB_IMAGE_QUALITY] != 0;
            }
            Font font = g.GetFont();
            // Dialog, save and no-menu forms share one layout: a boxed text area with a row of
            // buttons centred beneath it.
            if (type_ == TYPE_DIALOG || type_ == TYPE_SAVE || type_ == TYPE_NO_MYMENU)
            {
                int[] draws = DrawDialog(g, null, WNDFLAG_BOX);
                // The text is inset 3 pixels on every side, so its area is the box size minus 6 in
                // each dimension.
                TextLayout.Draw(g, text_, (float)(draws[WNDRET_BOX_LEFT] + 3), (float)(draws[WNDRET_BOX_TOP] + 3), (float)(draws[WNDRET_BOX_WIDTH] - 6), (float)(draws[WNDRET_BOX_HEIGHT] - 6), main.AppData.COLOR_BLACK, 4, 34);
                int w = 80;
                int btnTop = draws[WNDRET_BOX_BOTTOM] + 6;
                for (int i = 0; i < selectButtons_.Length; i++)
                {
                    // The buttons are spaced w = 80 apart and centred on VIEW_W / 2. With 3
                    // buttons, the offset (3 - 1) * 80 / 2 = 80 puts the lefts at VIEW_W/2 - 80,
                    // VIEW_W/2 and VIEW_W/2 + 80. A single button sits exactly at VIEW_W / 2.
                    int btnLeft = (VIEW_W / 2 - (selectButtons_.Length - 1) * w / 2 + i * w);
                    // ORing the index into 131072 gives each button its own touch value, with i in
                    // the low bits.
                    int[] draw = AddCommandButtonSmallCenter(g, btnLeft, btnTop, selectButtons_[i], 131072 | i);
                }
                return;
            }
            if (type_ == TYPE_MENU_RESIDENT)
            {
                DrawMenu(g);
                return;
            }
            if (type_ == TYPE_MENU_SHOP)
            {
                DrawMenu(g);
                return;
            }
            if (type_ == TYPE_MENU_OTHER)
            {
                DrawMenu(g);
                // Frame 1 of seb[70] sets the size. Entries 2 and 3 of its bounding rect give the
                // width and height used below to centre the friend-ID text.
                int w = apdat_.resInterface_.seb[70].GetBoundingRect(1)[2];
                int h2 = apdat_.resInterface_.seb[70].GetBoundingRect(1)[3];
                int btnLeft = 45;
                // Centres the frame vertically inside the bottom 46-pixel strip. For example, h2 =
                // 30 gives btnTop = VIEW_H - 46 + 8.
                int btnTop = VIEW_H - 46 + (46 - h2) / 2;
                apdat_.resInterface_.seb[70].DrawFrame(g, (float)btnLeft, (float)btnTop, apdat_.resInterface_.img, 1);
                g.SetColor(main.AppData.COLOR_WHITE);
                g.PushFont(10);
                // The friend ID is read as a string, parsed to a long and comma-grouped before it
                // is put into the label.
                string friendIdText = StringUtil.Replace(LT("好友ID  <0>"), main.AppData.CommaSeparate(java.lang.JLong.ParseLong(system.friend.MyFriend.GetInstance().GetFriendID())));
                g.DrawString(friendIdText, (float)(btnLeft + w / 2), (float)(btnTop + h2 / 2), 34);
                g.PopFont();
                // The clip ends 2 pixels above the frame's lower edge. The figure is drawn from
                // below that edge, so only the part reaching up above the line shows. The PopClip
                // after the draw must pair with this ClipRect.
                g.ClipRect(0, 0, VIEW_W, btnTop + h2 - 2);
                // Only the first entry of editResidents_ is drawn here, so this branch needs at
                // least one edited resident to exist.
                apdat_.editResidents_[0].GetCharacter().DrawPanelChara(g, btnLeft + 12, btnTop + h2 + 4);
                g.PopClip();
                return;
            }
            if (type_ == TYPE_TALK)
            {
                // This lookup is checked for null below and falls back to entry 0 when the talk
                // has no human speaker.
                data.Character character = apdat_.characters_[humanCharaIndex_];
                int h = apdat_.resInterface_.seb[80].GetBoundingRect()[3];
                int i = 0;
                // Centres the talk frame vertically. Its left edge stays at 0.
                int j = (VIEW_H - h) / 2;
                apdat_.resInterface_.seb[80].DrawFrame(g, (float)i, (float)j, apdat_.resInterface_.img);
                // Sprite entries 6 and 7 place the text. Entries 4 and 5 are added past them so
                // the end marker sits just beyond the text area's far corner.
                int[] ints = apdat_.resInterface_.seb[80].GetSprite(0, 1);
                textLay_.Draw(g, (float)(i + ints[6]), (float)(j + ints[7]));
                // The marker only appears once the text layout reports it has finished.
                if (textLay_.IsEnd())
                {
                    apdat_.resCom_.seb[8].Draw(g, (float)(i + ints[6] + ints[4] + 8), (float)(j + ints[7] + ints[5] - 6), apdat_.resCom_.img);
                }
                g.SetColor(Graphics.GetColorOfRGB(28, 61, 25));
                // A human speaker takes priority. Otherwise the name and portrait come from the
                // character data.
                if (human_ != null)
                {
                    main.AppData.DrawStringShadow(g, human_.GetName(), VIEW_W / 2, j + h - 28, main.AppData.COLOR_WHITE, main.AppData.COLOR_BLACK, 2);
                    int marked = 1;
                    human_.GetCharacter().DrawScale(g, (i + 240 - 38), (j + h - 4), 0, marked, 0, 200);
                }
                else
                {
                    if (character == null)
                    {
                        character = apdat_.characters_[0];
                    }
                    main.AppData.DrawStringShadow(g, character.name_, VIEW_W / 2, j + h - 28, main.AppData.COLOR_WHITE, main.AppData.COLOR_BLACK, 2);
                    // talk_ chooses the portrait: -2 draws none, -1 draws the character itself at
                    // scale 200, and any other value is passed to DrawCommonCharacter as its
                    // portrait index.
                    if (character.talk_ != -2)
                    {
                        if (character.talk_ != -1)
                        {
                            apdat_.DrawCommonCharacter(g, (i + 240 - 38), (j + h - 4), 49, character.talk_, 200);
                        }
                        else
                        {
                            character.DrawScale(g, (i + 240 - 38), (j + h - 4), 0, 1, 0, 200);
                        }
                    }
                }
                // Registers the whole-screen touch used to advance the talk. It is added even when
                // no portrait is drawn.
                surface.GameView.AddTouch(2);
                return;
            }
            if (type_ == TYPE_EVENT)
            {
                // Forms stacked under another form skip the event banner entirely, so only the
                // topmost one animates it.
                if (!apdat_.IsTopForm(this)) return;
                // page_ indexes both eventIds_ and eventTexts_, so these two lists must be at
                // least page_ + 1 long.
                int event_ = eventIds_[page_];
                int passedResultH = 168;
                int h3 = 56;
                // Every call from here to the matching SetRenderMode() is drawn with the blended
                // render mode. The plain mode is restored right after the band is drawn.
                g.SetRenderMode(1, 192, 63);
                int[] clientRetAry2 = main.AppData.FillRect3(g, -3f, (VIEW_H - passedResultH) / 2, VIEW_W + 6, passedResultH, Graphics.GetColorOfRGB(115, 165, 195), main.AppData.COLOR_WHITE, Graphics.GetColorOfRGB(230, 100, 171));
                g.SetRenderMode();
                // The white strip for the event text starts 100 pixels below the top of the
                // coloured band.
                int[] resultRetAry = main.AppData.FillRect(g, 0, clientRetAry2[1] + 100, VIEW_W, h3, main.AppData.COLOR_WHITE);
                int submenuH = 84;
                int submenuW = passedResultH + 16;
                // The picture box is 184 wide (168 + 16) and 84 tall. It is centred horizontally
                // on the band and drawn 12 pixels below its top.
                int[] submenuRetAry = main.AppData.DrawRect2(g, clientRetAry2[0] + (clientRetAry2[2] - submenuW) / 2, clientRetAry2[1] + 12, submenuW - 1, submenuH - 1, Graphics.GetColorOfRGB(177, 8, 96), Graphics.GetColorOfRGB(93, 109, 149));
                // The clip is inset 2 pixels from the box edge, so the background and scaled
                // sprites cannot cover the border. PopClip below must pair with it.
                g.ClipRect(submenuRetAry[0] + 2, submenuRetAry[1] + 2, submenuRetAry[2] - 3, submenuRetAry[3] - 3);
                apdat_.resBG_.seb[8].DrawFrame(g, (float)(submenuRetAry[0] - 20), (float)(submenuRetAry[1] - 41), apdat_.resBG_.img);
                apdat_.DrawSebScale2(g, submenuRetAry[0] + 44, submenuRetAry[1] + 1 + 80 + 18, apdat_.resCom_.seb[65], 0, 300, null, null);
                apdat_.DrawSebScale2(g, submenuRetAry[0] + submenuRetAry[2] - 44, submenuRetAry[1] + 1 + 80 + 18, apdat_.resCom_.seb[65], 1, 300, null, null);
                g.PopClip();
                resEvents_[event_].seb[1].DrawFrame(g, (float)(clientRetAry2[0] + clientRetAry2[2] / 2), (float)(clientRetAry2[1] - 10), resEvents_[event_].img);
                // Four copies of the same animation are drawn around the box. Offsetting frame_ by
                // 0, 3 and 6 before the modulo puts them out of step. The modulo keeps each frame
                // index within the sprite's frame count.
                int clip = frame_ % apdat_.resCom_.seb[167].GetMaxFrame();
                apdat_.resCom_.seb[167].DrawFrame(g, submenuRetAry[0] - 22, submenuRetAry[1] - 8, apdat_.resCom_.img, clip);
                clip = (frame_ + 3) % apdat_.resCom_.seb[167].GetMaxFrame();
                apdat_.resCom_.seb[167].DrawFrame(g, submenuRetAry[0] - 10, submenuRetAry[1] + submenuRetAry[3] + 4, apdat_.resCom_.img, clip);
                clip = (frame_ + 6) % apdat_.resCom_.seb[167].GetMaxFrame();
                apdat_.resCom_.seb[167].DrawFrame(g, submenuRetAry[0] + submenuRetAry[2] + 12, submenuRetAry[1] - 16, apdat_.resCom_.img, clip);
                clip = (frame_ + 6) % apdat_.resCom_.seb[167].GetMaxFrame();
                apdat_.resCom_.seb[167].DrawFrame(g, submenuRetAry[0] + submenuRetAry[2] + 22, submenuRetAry[1] + submenuRetAry[3] - 4, apdat_.resCom_.img, clip);
                // The text strip is revealed 3 pixels per frame and capped at its 56-pixel height.
                // At frame 10 the visible height is 30; from frame 19 on (57 ≥ 56) it is the full
                // 56.
                int scrollMax = frame_ * 3;
                if (scrollMax >= h3)
                {
                    scrollMax = h3;
                }
                // SetClip limits the height to the revealed amount, giving the wipe-down effect.
                // ClearClip removes it once the text is drawn.
                g.SetClip(resultRetAry[0], resultRetAry[1], resultRetAry[2], scrollMax);
                g.PushFont(10);
                TextLayout.Draw(g, eventTexts_[page_], resultRetAry[0], resultRetAry[1], resultRetAry[2], resultRetAry[3], Graphics.GetColorOfRGB(37, 35, 54), 4, 34);
                g.PopFont();
                g.ClearClip();
                // The end marker appears from frame 17, when 51 of the 56 pixels are visible.
                if (frame_ >= 17)
                {
                    apdat_.resCom_.seb[8].Draw(g, resultRetAry[0] + resultRetAry[2] - 5, resultRetAry[1] + resultRetAry[3] - 5, apdat_.resCom_.img);
                }
                surface.GameView.AddTouch(2);
                return;
            }
            if (type_ == TYPE_CONFIG)
            {
                // The config screen has one row per CONFIG_NAMES entry, 35 pixels apart. Volume
                // rows show a number with a slider. Every other row shows its choices side by
                // side, with arrows on each side.
                int[] windowRetAry = DrawWindow(g, LT("设定"), 0);
                int labelX = windowRetAry[WNDRET_BOX_LEFT] + 10;
                int labelY = windowRetAry[WNDRET_BOX_TOP] + 31;
                int labelH = 35;
                // valueX and arwRX bound the value column. Both the choice layout and the slider
                // span are worked out from these two edges.
                int valueX = labelX + 65;
                int arwRX = windowRetAry[WNDRET_BOX_RIGHT] - 15;
                for (int i = 0; i < CONFIG_NAMES.Length; i++)
                {
                    // The highlight width under the label depends on the row, and in the Jp()
                    // layout it follows the label text. The other layout always uses a fixed 56.
                    int tw = 36;
                    if (i == CONFIG_BGM || i == CONFIG_SE)
                    {
                        tw = 54;
                    }
                    else if (i == CONFIG_ORIENTATION)
                    {
                        tw = 48;
                    }
                    if (select_ == i)
                    {
                        g.SetColor(149, 221, 254);
                        if (Jp())
                        {
                            g.FillRect(labelX - 1, labelY - 1, tw + 2, 14);
                        }
                        else
                        {
                            g.FillRect(labelX - 1, labelY - 1, 56, 14);
                        }
                    }
                    int x5 = labelX + 30;
                    // This region reaches from 120 pixels off the left edge to x5. Touching the
                    // label side of a row selects that row.
                    surface.GameView.AddTouch(g, 6, -120, labelY - 6, 120 + x5, labelH, 131072 | i);
                    g.SetColor(30, 30, 30);
                    g.DrawString(CONFIG_NAMES[i], labelX, labelY);
                    // val is the row's current setting, read through GetTouchValue on the row's
                    // value key.
                    int val = GetTouchValue(CONFIG_VALUES[i]);
                    // Reversed rows are shown flipped, so a stored 0 lights choice 1 and a stored
                    // 1 lights choice 0. The (val + 1) % 2 flip only works as a swap for two-way
                    // settings.
                    if (CONFIG_VALUE_REVERSE[i])
                    {
                        val = (val + 1) % 2;
                    }
                    // Volume rows draw the number and add three touch regions: one left of the
                    // number, one from just left of the right arrow to the far right, and a drag
                    // slider between them.
                    if (i == CONFIG_BGM || i == CONFIG_SE)
                    {
                        g.SetColor(Graphics.GetColorOfRGB(30, 30, 30));
                        g.DrawString(val, valueX - 12, labelY, 4);
                        surface.GameView.AddTouch(g, 21, x5, labelY - 10, valueX + 20 - x5, labelH, 131072 | i, kairo.unity.surface.TouchOption.Create().ExtendValues(65552));
                        surface.GameView.AddTouch(g, 20, arwRX - 20, labelY - 10, 240, labelH, 131072 | i, kairo.unity.surface.TouchOption.Create().ExtendValues(65554));
                        // The slider is 50 wide. It can travel across arwRX - valueX - 50 pixels,
                        // starting from valueX + 25 in screen coordinates.
                        surface.GameView.AddTouch(g, 19, valueX + (arwRX - valueX - 50) / 2, labelY - 10, 50, labelH, CONFIG_VALUES[i], kairo.unity.surface.TouchOption.Drag(g.GetOriginX() + valueX + 25, g.GetOriginY(), arwRX - valueX - 50, 0, 6, 0).Flag(4).ExtendValues(131072 | i));
                    }
                    else
                    {
                        for (int j = 0; j < CONFIG_VALUE_NAMES[i].Length; j++)
                        {
                            // The value column is split into equal parts, one per choice. ClampMin
                            // keeps the divisor at 2 or more, so a single-choice row still gets
                            // only half the column.
                            int[] area = apdat_.GetEvenlyDivisionArea(valueX, arwRX, 2, j, main.AppData.ClampMin(CONFIG_VALUE_NAMES[i].Length, 2));
                            bool on = false;
                            // Orientation stores -1 for the first choice. Any other stored value
                            // lights the second choice.
                            if (i == CONFIG_ORIENTATION)
                            {
                                if (j == 0 && val == -1)
                                {
                                    on = true;
                                }
                                if (j == 1 && val != -1)
                                {
                                    on = true;
                                }
                            }
                            else if (val == j)
                            {
                                on = true;
                            }
                            if (on)
                            {
                                // The highlight is 48 wide for rows with two choices and 24 for
                                // rows with three. It is centred on the choice with 3 extra pixels
                                // on each side.
                                int hlW = 48;
                                if (CONFIG_VALUE_NAMES[i].Length == 3)
                                {
                                    hlW = 24;
                                }
                                g.SetColor(149, 221, 254);
                                g.FillRect(area[0] + (area[1] - area[0]) / 2 - (hlW + 4) / 2 - 1, labelY - 1, hlW + 4 + 2, 14);
                            }
                            g.SetColor(30, 30, 30);
                            // The first speed choice is greyed while entry 8 of the system save is
                            // 0. The continue below then skips its touch region, so it cannot be
                            // picked.
                            if (i == CONFIG_SPEED && j == 0 && apdat_.sysSave_.ints[8] == 0)
                            {
                                g.SetColor(128, 128, 128);
                            }
                            // Under the ad-enabled trial config the first orientation choice is
                            // only drawn grey. The help text further down explains why.
                            if (i == CONFIG_ORIENTATION && j == 0 && kairo.common.cfg.Config.ADMOB_ENABLE && kairo.common.cfg.Config.TRIAL_VERSION)
                            {
                                g.SetColor(128, 128, 128);
                            }
                            g.DrawString(CONFIG_VALUE_NAMES[i][j], area[0] + (area[1] - area[0]) / 2, labelY, 2);
                            if (i == CONFIG_SPEED && j == 0 && apdat_.sysSave_.ints[8] == 0) continue;
                            int v1;
                            // v1 is the value a touch on this choice will store. For orientation
                            // the first choice stores -1 and the second the app's current
                            // orientation; other rows store the choice index, flipped back for
                            // reversed rows.
                            if (i == CONFIG_ORIENTATION)
                            {
                                if (j == 0)
                                {
                                    v1 = -1;
                                }
                                else
                                {
                                    v1 = app_.GetOrientation();
                                }
                            }
                            else
                            {
                                v1 = j;
                                if (CONFIG_VALUE_REVERSE[i])
                                {
                                    v1 = (v1 + 1) % 2;
                                }
                            }
                            // The first choice's region starts at x5, so it also covers the gap
                            // after the label. The last choice's region runs 240 pixels to the
                            // right. Choices in between cover their own area plus 2 pixels on each
                            // side.
                            if (j == 0)
                            {
                                surface.GameView.AddTouch(g, 6, x5, labelY - 6, area[1] + 2 - x5, labelH, Tv(CONFIG_VALUES[i], v1), kairo.unity.surface.TouchOption.Create().ExtendValues(131072 | i));
                            }
                            else if (j == CONFIG_VALUE_NAMES[i].Length - 1)
                            {
                                surface.GameView.AddTouch(g, 6, area[0] - 2, labelY - 6, 240, labelH, Tv(CONFIG_VALUES[i], v1), kairo.unity.surface.TouchOption.Create().ExtendValues(131072 | i));
                            }
                            else
                            {
                                surface.GameView.AddTouch(g, 6, area[0] - 2, labelY - 6, area[1] - area[0] + 4, labelH, Tv(CONFIG_VALUES[i], v1), kairo.unity.surface.TouchOption.Create().ExtendValues(131072 | i));
                            }
                        }
                        // loopCounter_ % 20 / 5 runs 0 to 3 and repeats. The two arrows move
                        // outward by that much, one frame step per 5 counts.
                        apdat_.resInterface_.DrawSeb(g, valueX - 7 - loopCounter_ % 20 / 5, labelY - 1, 23, 3);
                        apdat_.resInterface_.DrawSeb(g, arwRX + loopCounter_ % 20 / 5, labelY - 1, 23, 1);
                    }
                    labelY += labelH;
                }
                // Help text for the selected row goes under the window. Each case draws two lines
                // and returns.
                labelY = windowRetAry[WNDRET_BOX_BOTTOM] + 4;
                g.SetColor(main.AppData.COLOR_WHITE);
                if (select_ == CONFIG_QUALITY)
                {
                    g.DrawString(LT("设定为速度优先后部分特效以及"), windowRetAry[WNDRET_BOX_LEFT] + 15, labelY, 17);
                    g.DrawString(LT("显示将被删除"), windowRetAry[WNDRET_BOX_LEFT] + 15, labelY + 18, 17);
                    return;
                }
                if (select_ == CONFIG_SPEED)
                {
                    g.DrawString(LT("变更游戏的行动速度"), windowRetAry[WNDRET_BOX_LEFT] + 15, labelY, 17);
                    g.SetColor(Graphics.GetColorOfRGB(200, 0, 0));
                    g.DrawString(LT("通关后可以变更"), windowRetAry[WNDRET_BOX_LEFT] + 15, labelY + 18);
                    return;
                }
                if (select_ == CONFIG_BGM || select_ == CONFIG_SE)
                {
                    g.DrawString(LT("设定游戏中的音量"), windowRetAry[WNDRET_BOX_LEFT] + 15, labelY, 17);
                    g.DrawString(LT(""), windowRetAry[WNDRET_BOX_LEFT] + 15, labelY + 18, 17);
                    return;
                }
                if (select_ == CONFIG_ORIENTATION)
                {
                    if (kairo.common.cfg.Config.ADMOB_ENABLE && kairo.common.cfg.Config.TRIAL_VERSION)
                    {
                        g.DrawString(LT("横向画面模式"), windowRetAry[WNDRET_BOX_LEFT] + 15, labelY, 17);
                        g.DrawString(LT("需要购买正式版才能使用！！"), windowRetAry[WNDRET_BOX_LEFT] + 15, labelY + 18, 17);
                        return;
                    }
                    g.DrawString(LT("根据手机的朝向"), windowRetAry[WNDRET_BOX_LEFT] + 15, labelY, 17);
                    g.DrawString(LT("设定是否旋转画面"), windowRetAry[WNDRET_BOX_LEFT] + 15, labelY + 18, 17);
                    return;
                }
            }
            else
            {
                if (type_ == TYPE_MANUAL)
                {
                    int wndFlag = 0;
                    int[] draws = DrawFillWindow(g, null, wndFlag);

                    // The counter wraps to 0 once it reaches int.MaxValue, so it never overflows.
                    // The step from int.MaxValue - 1 gives int.MaxValue % int.MaxValue = 0.
                    arwFrame_ = (arwFrame_ + 1) % int.MaxValue;

                    // The page arrows move outward by 0 to 3 pixels in step with draw_. The
                    // margins widen their touch areas beyond the sprite.
                    int lx = draws[WNDRET_LEFT] + 48 - draw_ % 20 / 5;
                    int rx = draws[WNDRET_RIGHT] - 48 + draw_ % 20 / 5;
                    surface.GameView.AddTouch(g, 1, lx, draws[WNDRET_TOP] + 12, apdat_.resCom_.seb[42], 3, 16, kairo.unity.surface.TouchOption.Create().Margin(20, 20, 40, 40));
                    surface.GameView.AddTouch(g, 1, rx, draws[WNDRET_TOP] + 12, apdat_.resCom_.seb[42], 1, 18, kairo.unity.surface.TouchOption.Create().Margin(20, 20, 40, 40));

                    int[] barRetAry = apdat_.DrawBox(g, draws[WNDRET_LEFT] + 13, draws[WNDRET_TOP] + 34, 216, 152, Graphics.GetColorOfRGB(255, 255, 255));

                    // page_ + 1 is added as a number before the tab is appended. Page 0 of 5 gives
                    // "1\t5", filling placeholders <0> and <1>.
                    string desc = StringUtil.Replace("玩法　<0>/<1>", page_ + 1 + "\t" + apdat_.manualTexts_.Length);
                    g.PushFont(10);
                    g.SetColor(main.AppData.COLOR_WHITE);
                    g.DrawString(desc, draws[WNDRET_LEFT] + draws[WNDRET_WIDTH] / 2, draws[WNDRET_TOP] + 13, 2);
                    g.PopFont();

                    // The last manual page is a credits page and shows no text layout. The white
                    // box is drawn again as a figure mask so the sprite and characters stay inside
                    // it until ClearFigureClip.
                    if (page_ == apdat_.manualTexts_.Length - 1)
                    {
                        g.SetFigureClipBegin(true);
                        apdat_.DrawBox(g, draws[WNDRET_LEFT] + 13, draws[WNDRET_TOP] + 34, 216, 152, Graphics.GetColorOfRGB(255, 255, 255));
                        g.SetFigureClipEnd();

                        // The credits banner always uses the first event's resource, whatever
                        // page_ is.
                        int event_ = eventIds_[0];
                        apdat_.DrawSebScale2(g, barRetAry[0] + barRetAry[2] / 2, barRetAry[1] - 4, resEvents_[event_].seb[4], draw_ % resEvents_[event_].seb[4].GetMaxFrame(), 50, null, null);

                        int lcount = 0;
                        // Only non-null characters that pass Check(2) count. The first two of them
                        // are drawn 30 pixels left and right of centre, and any after that are
                        // counted but not drawn.
                        for (int i = 0; i < apdat_.characters_.Length; i++)
                        {
                            if (apdat_.characters_[i] == null) continue;
                            if (!apdat_.characters_[i].Check(2)) continue;

                            int seb = apdat_.characters_[i].GetSebWait();

                            // Both figures take their frame count from the seb the character
                            // reports as its wait animation, so the animation loops with draw_.
                            if (lcount == 0) apdat_.characters_[i].Draw(g, barRetAry[0] + barRetAry[2] / 2 - 30, barRetAry[1] + 90, 0, seb, draw_ % apdat_.resBody_.seb[seb].GetMaxFrame());
                            if (lcount == 1) apdat_.characters_[i].Draw(g, barRetAry[0] + barRetAry[2] / 2 + 30, barRetAry[1] + 90, 0, seb + 1, draw_ % apdat_.resBody_.seb[seb].GetMaxFrame());
                            lcount++;
                        }

                        g.ClearFigureClip();
                        g.SetColor(Graphics.GetColorOfRGB(30, 30, 30));
                        g.SetColor(main.AppData.COLOR_BLACK);
                        // The title gets the trial suffix only when TRIAL_VERSION is set.
                        // Otherwise an empty string follows the space.
                        g.DrawString(LT("放学后斗士俱乐部") + " " + (kairo.common.cfg.Config.TRIAL_VERSION ? LT("Lite版") : string.Empty), (barRetAry[0] + barRetAry[2] / 2), (barRetAry[1] + barRetAry[3] - 6 - 16), 66);
                        g.DrawString(LT("(C)开罗游戏"), (barRetAry[0] + barRetAry[2] / 2), (barRetAry[1] + barRetAry[3] - 6), 66);
                    }
                    else
                    {
                        // Pages other than the last show the current manual text in the white box.
                        textLay_.Draw(g, barRetAry[0] + 6, barRetAry[1] + 16);
                    }

                    surface.GameView.AddTouch(2, kairo.unity.surface.TouchOption.Create(2));
                    return;
                }
                if (type_ == TYPE_NEWS || type_ == TYPE_WAIT)
                {
                    DrawNews(g);
                }
                else
                {
                    if (type_ == TYPE_DEBUG_TIMEADVANCE)
                    {
                        int tw3 = 200;
                        int th = 160;
                        // The debug time window is 200 by 160. The rest of it is drawn only when
                        // mode_ is 1.
                        int[] draws3 = DrawWindow(g, tw3, th, LT("デバッグ用 時間調整"), 8, 32, 21, WNDFLAG_BOX);
                        int x = draws3[WNDRET_BOX_LEFT] + 10;
                        int y = GetBoxHeaderY(draws3[WNDRET_BOX_TOP]);
                        if (mode_ == 1)
                        {
                            y = draws3[WNDRET_BOX_TOP] + 20;
                            g.SetColor(60, 100, 200);
                            g.DrawString(LT("经过时间"), 120, y, 2);
                            y += 32;
                            // Adds value1_ hours to the stored day and hour and carries whole days
                            // out of the hours. For example, day 3 at hour 20 plus 10 gives 30
                            // hours, which becomes day 4 at hour 6.
                            int v = value1_;
                            int ad = list1_[4];
                            int ah = list1_[3] + v;
                            ad += ah / 24;
                            ah %= 24;
                            g.SetColor(30, 30, 30);
                            g.DrawString2(LT("<0>日 <co=160,160,160></co> <1>小时", Format(ad, 3) + "\t" + Format(ah, 2)), 120, y, 2);
                            y += 32;
                            // The offset being edited is shown as "+value" in a 40 by 12 box. The
                            // arrows on each side of it are the controls that change it.
                            string al = "+" + value1_;
                            int iw = main.AppData.ClampMin(g.GetFont().StringWidth(al), 24) + 4;
                            g.SetColor(main.AppData.COLOR_BLACK);
                            int[] lessRetAry = main.AppData.FillRect(g, 100, y, 40, 12, (main.AppData.COLOR_AQUA));
                            TextLayout.Draw(g, al, lessRetAry[0] + 1, lessRetAry[1] + 1, lessRetAry[2] - 2, lessRetAry[3] - 2, main.AppData.COLOR_BLACK, 0, 34);
                            y = GetBoxFooterY(draws3[WNDRET_BOX_BOTTOM]);
                            g.SetColor(60, 100, 200);
                            g.DrawString(LT("触摸开始游戏"), 120, y, 2);
                            surface.GameView.AddTouch(2, kairo.unity.surface.TouchOption.Create(2));
                            // The left and right arrows sit 15 pixels left of and 5 pixels right
                            // of the value box, centred on its height. Their margins extend
                            // outward so they are easier to hit.
                            surface.GameView.AddTouch(g, 1, lessRetAry[0] - 15, lessRetAry[1] + lessRetAry[3] / 2 - 8, apdat_.resCom_.seb[42], 3, 16, kairo.unity.surface.TouchOption.Create(4).Margin(50, 0, 50, 50));
                            surface.GameView.AddTouch(g, 1, lessRetAry[0] + lessRetAry[2] + 5, lessRetAry[1] + lessRetAry[3] / 2 - 8, apdat_.resCom_.seb[42], 1, 18, kairo.unity.surface.TouchOption.Create(4).Margin(0, 50, 50, 50));
                            return;
                        }
                    }
                    else if (type_ == TYPE_KIYAKU)
                    {
                        // The panel's vertical offset and its alpha both come from Graph.Easing on
                        // frame_, so it slides into place and fades in as frame_ advances.
                        int div3 = (VIEW_H - 144) / 2 + kairo.unity.graph.Graph.Easing(10, 0, 10, frame_, 0);
                        int alpha31 = kairo.unity.graph.Graph.Easing(10, 255, 10, frame_, 80);
                        // Blended rendering stays on for the whole terms panel and is switched
                        // back just before the return.
                        g.SetRenderMode(1, alpha31, 255 - alpha31);
                        int[] clientRetAry3 = main.AppData.FillRect4(g, (VIEW_W - 228) / 2, div3, 228, 144, Graphics.GetColorOfRGB(210, 133, 209), Graphics.GetColorOfRGB(210, 133, 209), Graphics.GetColorOfRGB(253, 152, 252), Graphics.GetColorOfRGB(253, 152, 252));
                        g.SetColor(main.AppData.COLOR_WHITE);
                        g.DrawString(LT("在开始游戏前……"), clientRetAry3[0] + clientRetAry3[2] / 2, clientRetAry3[1] + 15, 2);
                        g.DrawString(LT("请阅读并同意用户守则。"), clientRetAry3[0] + clientRetAry3[2] / 2, clientRetAry3[1] + 35, 2);
                        // Two buttons are stacked: a wide confirm bar and, 31 pixels lower, a
                        // taller button to agree and start. Their touch values, 131172 and 131173,
                        // tell the two apart.
                        int[] resultRetAry3 = main.AppData.FillRect(g, clientRetAry3[0] + (clientRetAry3[2] - 146) / 2, clientRetAry3[1] + 58, 146, 22, Graphics.GetColorOfRGB(197, 54, 212));
                        main.AppData.DrawGradation(g, resultRetAry3[0] + 1, resultRetAry3[1] + 1, resultRetAry3[2] - 2, resultRetAry3[3] - 2, Graphics.GetColorOfRGB(245, 199, 248), Graphics.GetColorOfRGB(234, 143, 241));
                        TextLayout.Draw(g, LT("确认"), resultRetAry3[0], resultRetAry3[1], resultRetAry3[2], resultRetAry3[3], main.AppData.COLOR_WHITE, 0, 34);
                        surface.GameView.AddTouch(g, 32, resultRetAry3[0], resultRetAry3[1], resultRetAry3[2], resultRetAry3[3], 131172, kairo.unity.surface.TouchOption.Create().Margin());
                        int rw2 = 105;
                        int rh = 42;
                        resultRetAry3 = main.AppData.FillRect(g, clientRetAry3[0] + (clientRetAry3[2] - rw2) / 2, clientRetAry3[1] + 58 + 31, rw2, rh, Graphics.GetColorOfRGB(115, 115, 115));
                        main.AppData.DrawGradation(g, resultRetAry3[0] + 1, resultRetAry3[1] + 1, resultRetAry3[2] - 2, resultRetAry3[3] - 2, Graphics.GetColorOfRGB(178, 206, 255), Graphics.GetColorOfRGB(93, 152, 255));
                        main.AppData.DrawStringBold(g, LT("同意开始游戏"), resultRetAry3[0] + resultRetAry3[2] / 2, resultRetAry3[1] + resultRetAry3[3] / 2, Graphics.GetColorOfRGB(1, 43, 113), main.AppData.COLOR_WHITE, 34);
                        surface.GameView.AddTouch(g, 32, resultRetAry3[0], resultRetAry3[1], resultRetAry3[2], resultRetAry3[3], 131173, kairo.unity.surface.TouchOption.Create().Margin());
                        g.SetRenderMode();
                        return;
                    }
                    else if (type_ == TYPE_TICKET_RIREKI)
                    {
                        int smallW = 229;
                        int normalH = 188;
                        // The list panel is 206 by 127, centred in the height left above a
                        // 46-pixel strip. The title bar sits 36 pixels above it and the status bar
                        // 18 pixels below it.
                        int[] mainWindowRetAry2 = main.AppData.FillRect3(g, (VIEW_W - 206) / 2, (VIEW_H - 127 - 46) / 2, 206, 127, Graphics.GetColorOfRGB(214, 219, 230), Graphics.GetColorOfRGB(181, 186, 206), main.AppData.COLOR_WHITE);
                        int[] logTypeAreaRetAry = main.AppData.FillRect3(g, (VIEW_W - 223) / 2, mainWindowRetAry2[1] - 36, 223, 18, Graphics.GetColorOfRGB(66, 89, 189), Graphics.GetColorOfRGB(123, 134, 181), Graphics.GetColorOfRGB(222, 231, 255));
                        string title;
                        // Page 0 lists purchased ticket sets from ary2_. Page 1 lists the coin log
                        // from ary1_, and its title states the 50-entry limit.
                        if (page_ == 0)
                        {
                            title = LT("券的购买状况");
                            TextLayout.Draw(g, title, logTypeAreaRetAry[0], logTypeAreaRetAry[1], logTypeAreaRetAry[2], (logTypeAreaRetAry[3]), main.AppData.COLOR_BLACK, 0, 34);
                        }
                        else
                        {
                            title = StringUtil.Replace(LT("券的增减状况   最近<0>件"), java.lang.JString.ValueOf(50));
                            TextLayout.Draw(g, title, logTypeAreaRetAry[0], logTypeAreaRetAry[1], logTypeAreaRetAry[2], (logTypeAreaRetAry[3]), main.AppData.COLOR_BLACK, 0, 34);
                        }
                        int[] usingValueAreaRetAry = main.AppData.FillRect3(g, (VIEW_W - 223) / 2, mainWindowRetAry2[1] + mainWindowRetAry2[3] + 18, 223, 18, Graphics.GetColorOfRGB(66, 89, 189), Graphics.GetColorOfRGB(123, 134, 181), Graphics.GetColorOfRGB(222, 231, 255));
                        // The page-switch arrows sit 35 pixels in from each screen edge and move
                        // outward with draw_.
                        surface.GameView.AddTouch(g, 1, 35 - draw_ % 20 / 5, logTypeAreaRetAry[1] + 3, apdat_.resCom_.seb[42], 0, 16);
                        surface.GameView.AddTouch(g, 1, VIEW_W - 35 + draw_ % 20 / 5, logTypeAreaRetAry[1] + 3, apdat_.resCom_.seb[42], 1, 18);
                        int listTop3 = mainWindowRetAry2[1] + 4;
                        int listX6 = mainWindowRetAry2[0] + 4;
                        int maxViewH2 = numMaxViewH_;
                        int touchY = 0;
                        // The vertical scroll is updated with 17-pixel rows before anything is
                        // drawn, so touchScroll_ is current when the rows are placed.
                        ScrollList(17, touchY, false, false);
                        int scrA = 0;
                        int scrB = maxViewH2;
                        int linesNum = GetLinesNum();
                        int maxViewH3 = listViewH_;
                        int allH = linesNum * 17;
                        // The scroll bar is shown only when the rows fill or overflow the view.
                        // For example, 8 rows give 136 pixels of content.
                        if (allH >= maxViewH3)
                        {
                            apdat_.DrawVerticalScroll(g, listX6 + TICKET_SHOP_LIST_W + 6, listTop3, 3, maxViewH3 + scrA, -touchScroll_, allH, maxViewH3);
                        }
                        // Rows drawn with the scroll offset are clipped to the list view. The
                        // PopClip after the loop ends this clip.
                        g.ClipRect(0, listTop3, 240, maxViewH3);
                        // Once a drag has started, the drag region covers a large area far beyond
                        // the screen, so the drag keeps going when the finger leaves the list.
                        if (view_.CheckFirstTouch(17))
                        {
                            surface.GameView.AddTouch(g, 17, -1000, -1000, 2000, 2000, 0, kairo.unity.surface.TouchOption.Drag(1, 1).Flag(32));
                        }
                        else
                        {
                            surface.GameView.AddTouch(g, 17, listX6, listTop3, TICKET_SHOP_LIST_W * numMaxViewW_, maxViewH3, 0, kairo.unity.surface.TouchOption.Drag(1, 1).Flag(1));
                        }
                        ScrollListH(TICKET_SHOP_LIST_W, touchY, false, false);
                        system.billing.ui.BillingManager billing = system.billing.ui.BillingManager.GetInstance();
                        system.coin.MyCoin mycoin = system.coin.MyCoin.GetInstance();
                        int year = main.AppData.GetYear();
                        int month = main.AppData.GetMonth();
                        int date = main.AppData.GetDate();
                        system.coin.ui.CoinSet selectSet = null;
                        // The loop runs up to the larger of numElements_ and
                        // TICKET_SHOP_LIST_Y_NUM. Empty slots still get their separator line, and
                        // the content checks further down skip them.
                        for (int i = 0; i < numElements_ || i < TICKET_SHOP_LIST_Y_NUM; i++)
                        {
                            int lNum = i;
                            int x5 = listX6;
                            int drawY = listTop3 + i * 17 + touchScroll_;
                            // The selected row is highlighted only while the list has entries.
                            if (i == select_)
                            {
                                if (page_ == 0 && numElements_ > 0 || page_ == 1 && numElements_ > 0)
                                {
                                    g.SetColor(148, 231, 206);
                                    g.FillRect(x5, drawY, 198, 17);
                                }
                            }
                            g.SetColor(Graphics.GetColorOfRGB(191, 216, 234));
                            g.DrawLine(x5, drawY + 17, x5 + TICKET_SHOP_LIST_W - 1, drawY + 17);
                            // Rows more than one row above the view, or more than one row below
                            // it, are skipped after their separator is drawn.
                            if (drawY < listTop3 + -17)
                            {
                                continue;
                            }
                            if (drawY > listTop3 + 17 * (TICKET_SHOP_LIST_Y_NUM + 1))
                            {
                                continue;
                            }
                            if (page_ == 1)
                            {
                                int x7 = 0;
                                int x8 = 1;
                                int x9 = 2;
                                int x13 = 3;
                                if (i >= numElements_)
                                {
                                    continue;
                                }
                                // Each log record holds a time, a type index into LOGTYPENAMES,
                                // and the balance before and after.
                                system.coin.ui.CoinLogRecord log = (system.coin.ui.CoinLogRecord)ary1_.ElementAt(i);
                                long t = log.Time.Get();
                                int type4 = log.Type.Get();
                                int before = log.Before.Get();
                                int after = log.After.Get();
                                int lY = main.AppData.GetYear(t);
                                int lM = main.AppData.GetMonth(t);
                                int lD = main.AppData.GetDate(t);
                                int lh = main.AppData.GetHour(t);
                                int lm = main.AppData.GetMinute(t);
                                string dateTime = string.Empty;
                                // Entries from today show hour:minute, for example 9:05. Older
                                // entries show month/day, for example 3/07.
                                if (year == lY && month == lM && date == lD)
                                {
                                    dateTime = string.Concat(lh, ":", StringUtil.FormatString(string.Empty + lm, 2, '0'));
                                }
                                else
                                {
                                    dateTime = string.Concat(lM, "/", StringUtil.FormatString(string.Empty + lD, 2, '0'));
                                }
                                g.SetColor(main.AppData.COLOR_BLACK);
                                g.DrawString(dateTime, x5 + 34, drawY + 4, 4);
                                // A row is drawn in red when the balance did not go up, that is,
                                // when after is not greater than before.
                                g.SetColor(after > before ? main.AppData.COLOR_BLACK : main.AppData.COLOR_RED);
                                g.DrawString(system.coin.MyCoin.LOGTYPENAMES[type4], x5 + 40, drawY + 4);
                                // The amount column switches every 40 frames between
                                // "before⇒after" and the signed change. For example, 10 then 7
                                // shows as "10⇒7" and then as "-3".
                                if (frame_ / 40 % 2 == 0)
                                {
                                    g.DrawString(LT("<0>⇒<1>", before + "\t" + after), x5 + 134, drawY + 4);
                                }
                                else
                                {
                                    string p2;
                                    int diff = after - before;
                                    if (diff >= 0)
                                    {
                                        p2 = "+";
                                    }
                                    else
                                    {
                                        diff = -diff;
                                        p2 = "-";
                                    }
                                    g.DrawString(p2 + diff, x5 + 134, drawY + 4);
                                }
                            }
                            else
                            {
                                if (page_ == 0)
                                {
                                    // Page 0 reads from ary2_ and guards by its own size. The
                                    // row's set is remembered as selectSet when it is the selected
                                    // row, for the status bar below.
                                    if (i >= ary2_.Size())
                                    {
                                        continue;
                                    }
                                    system.coin.ui.CoinSet set = (system.coin.ui.CoinSet)ary2_.ElementAt(i);
                                    if (i == select_)
                                    {
                                        selectSet = set;
                                    }
                                    system.billing.ui.BillingItem item = system.billing.MyBilling.GetInstance().GetItem(set.ItemId);
                                    string itemName = item.GetName();
                                    // Items that provide tickets are named by their ticket count
                                    // instead of the item's own name.
                                    if (item.GetProvisionType().Equals("ticket"))
                                    {
                                        int v = item.GetProvisionValue();
                                        itemName = LT("券<0>张组合", java.lang.JString.ValueOf(v));
                                    }
                                    long purchaseTime7 = set.PurchaseTime;
                                    int lY = main.AppData.GetYear(purchaseTime7);
                                    int lM = main.AppData.GetMonth(purchaseTime7);
                                    int lD = main.AppData.GetDate(purchaseTime7);
                                    int lh = main.AppData.GetHour(purchaseTime7);
                                    int lm = main.AppData.GetMinute(purchaseTime7);
                                    int ls = main.AppData.GetSecond(purchaseTime7);
                                    string dateTimeStr = string.Empty;
                                    // Purchases from today show hour:minute:second. Older ones
                                    // show year/month/day with two-digit month and day.
                                    if (year == lY && month == lM && date == lD)
                                    {
                                        dateTimeStr = string.Concat(new object[]{lh, ":", StringUtil.FormatString(string.Empty + lm, 2, '0'), ":", StringUtil.FormatString(string.Empty + ls, 2, '0')});
                                    }
                                    else
                                    {
                                        dateTimeStr = string.Concat(new object[]{lY, "/", StringUtil.FormatString(string.Empty + lM, 2, '0'), "/", StringUtil.FormatString(string.Empty + lD, 2, '0')});
                                    }
                                    // Sets with 0 remaining days are drawn grey. Negative and
                                    // positive values are drawn black.
                                    if (set.RemainDays >= 0)
                                    {
                                        g.SetColor(set.RemainDays > 0 ? main.AppData.COLOR_BLACK : Graphics.GetColorOfRGB(128, 128, 128));
                                    }
                                    else
                                    {
                                        g.SetColor(main.AppData.COLOR_BLACK);
                                    }
                                    g.DrawString(itemName, x5 + 13, drawY + 4);
                                    g.DrawString(dateTimeStr, x5 + 179, drawY + 4, 4);
                                }
                            }
                            // Each row gets a scroll-aware touch region, 17 pixels tall and
                            // TICKET_SHOP_LIST_W wide, keyed by its index.
                            AddScrollListTouch(g, x5, drawY, TICKET_SHOP_LIST_W, 17, listTop3, maxViewH3, i, 5, 131072, 41);
                        }
                        // An empty list shows a message for the current page inside the panel.
                        if (numElements_ == 0)
                        {
                            g.SetColor(main.AppData.COLOR_BLACK);
                            string p = LT("没有购买过券");
                            if (page_ == 1)
                            {
                                p = LT("没有券的增减状况");
                            }
                            TextLayout.Draw(g, p, mainWindowRetAry2[0] + 4, mainWindowRetAry2[1] + 4, mainWindowRetAry2[2] - 8, mainWindowRetAry2[3] - 8, main.AppData.COLOR_BLACK, 0, 34);
                        }
                        if (numElements_ > 0)
                        {
                            // The cursor sprite follows the selected row, using the same 17-pixel
                            // step and scroll offset as the rows.
                            apdat_.resCom_.seb[1].Draw(g, listX6 - 8, listTop3 + 8 + select_ * 17 + touchScroll_, apdat_.resCom_.img);
                        }
                        g.PopClip();
                        string desc3 = string.Empty;
                        // On page 0 the status bar shows the selected set's remaining tickets and
                        // validity when a set is selected and its RemainDays is not negative. In
                        // every other case it shows the default caption.
                        if (page_ == 0)
                        {
                            desc3 = LT("正常收取的全部商品。");
                            system.billing.ui.BillingItem item = null;
                            if (selectSet != null)
                            {
                                item = system.billing.MyBilling.GetInstance().GetItem(selectSet.ItemId);
                            }
                            if (item != null && selectSet.RemainDays >= 0)
                            {
                                if (selectSet.RemainDays >= 0)
                                {
                                    string v2 = LT("已使用");
                                    // With tickets left, the count goes on the left. The validity
                                    // text goes on the right: expired at 0 or fewer days, or the
                                    // days remaining.
                                    if (0 < selectSet.Num)
                                    {
                                        v2 = LT("还有 <0>张", selectSet.Num);
                                        string s = string.Empty;
                                        if (selectSet.RemainDays <= 0)
                                        {
                                            s = LT("过了有效期限");
                                        }
                                        if (0 < selectSet.RemainDays)
                                        {
                                            s = LT("有效期间 <0>天", selectSet.RemainDays);
                                        }
                                        TextLayout.Draw(g, s, usingValueAreaRetAry[0], usingValueAreaRetAry[1], usingValueAreaRetAry[2] - 10, usingValueAreaRetAry[3], main.AppData.COLOR_BLACK, 0, 36);
                                    }
                                    TextLayout.Draw(g, v2, usingValueAreaRetAry[0] + 10, usingValueAreaRetAry[1], usingValueAreaRetAry[2], usingValueAreaRetAry[3], main.AppData.COLOR_BLACK, 0, 33);
                                }
                                else
                                {
                                    TextLayout.Draw(g, desc3, usingValueAreaRetAry[0], usingValueAreaRetAry[1], usingValueAreaRetAry[2], usingValueAreaRetAry[3], main.AppData.COLOR_BLACK, 0, 36);
                                }
                            }
                            else
                            {
                                TextLayout.Draw(g, desc3, usingValueAreaRetAry[0], usingValueAreaRetAry[1], usingValueAreaRetAry[2], usingValueAreaRetAry[3], main.AppData.COLOR_BLACK, 0, 34);
                            }
                        }
                        else
                        {
                            desc3 = LT("最近的券活动・使用履历");
                            TextLayout.Draw(g, desc3, usingValueAreaRetAry[0], usingValueAreaRetAry[1], usingValueAreaRetAry[2], usingValueAreaRetAry[3], main.AppData.COLOR_BLACK, 0, 34);
                        }
                        // Puts the render mode back to its default before returning.
                        g.SetRenderMode();
                        return;
                    }
                    else
                    {
                        // Types not handled above, including TYPE_DEBUG_TIMEADVANCE outside mode
                        // 1, do not reach this call. Only the remaining types are drawn by _draw2.
                        _draw2(g);
                    }
                }
            }
        }
    }
}
