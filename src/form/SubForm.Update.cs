/*
 * Runs the per-frame life of a multi-purpose popup form: `Finish` tears it down, `Update` drives
 * each frame, and `Update1` handles input for the form's current `type_`. On close, `Finish`
 * disposes resources, runs any pending delayed script, and may auto-save when no sibling `SubForm`
 * remains. `Update` redraws all forms, keeps BGM playing, and filters multi-key presses. It then
 * runs one or more logic steps through `apdat_.Update` and `Update1`. `Update1` hands any type it
 * does not handle itself to `Update2`.
 */
using System;

using util = kairo.unity.util;
using ui = kairo.unity.ui;
using kairoCfg = kairo.common.cfg;
using main;
using game;

namespace form
{
	public partial class SubForm : MyFormBase
	{
		public override bool Finish()
		{
			base.Finish();

			if (resEvents_ != null)
			{
				// Disposes the resource events from last to first and nulls each slot, so a second
				// `Finish` call finds nothing left to dispose.
				for (int i = resEvents_.Length - 1; i >= 0; i--)
				{
					if (resEvents_[i] != null)
						resEvents_[i].Dispose();
					resEvents_[i] = null;
				}
				resEvents_ = null;
			}

			// A pending delayed event still runs as the form closes. Its `rideChara_` is stored in
			// `save_.ints[5]` first, which is the slot the talk handler falls back to when a talk
			// entry's character field is -1.
			if (delayEvent_ != null && apdat_ != null && apdat_.save_ != null)
			{
				apdat_.save_.ints[5] = delayEvent_.rideChara_;
				apdat_.ExecuteScript(apdat_.GetDelayScript(delayEvent_.delayId_), true, delayEvent_.args_, delayEvent_.argi_, delayEvent_.line_);
			}
			// Closing any of these resident list views clears the `new_` flag on every resident.
			if (type_ == TYPE_RESIDENT_LIST || type_ == TYPE_RESIDENT_CELL_LIST || type_ == TYPE_NOURYOKU_SYUUTOKU_RESIDENT_LIST || type_ == TYPE_ITEM_RESIDENT_LIST || type_ == TYPE_SYUGYOU_RESIDENT_LIST || type_ == TYPE_GOUSEI_RESIDENT_LIST || type_ == TYPE_RESIDENT_POWERUP_LIST)
			{
				for (int i = 0; i < apdat_.residents_.Size(); i++)
				{
					Human human = (Human) apdat_.residents_.ElementAt(i);
					human.new_ = false;
				}
			}

			// Counts the other `SubForm`s (id 4) and notes whether an id-7 form is open, skipping
			// this form itself.
			bool stageExist = false;
			int subFormNum = 0;
			if (formMan_ != null)
			{
				for (int i = 0; i < formMan_.GetFormsNum(); i++)
				{
					kairo.unity.form.FormBase form = formMan_.GetForm(i);
					if (form == this)
						continue;
					int id = form.GetId();
					if (id == 4)
					{
						SubForm subForm = (SubForm) form;
						subFormNum++;
					}
					else if (id == 7)
					{
						stageExist = true;
					}
				}
			}

			FormManager stageFormMan = FormManager.GetInstance();
			// Auto-save runs only when this is the last `SubForm`, no id-7 form is open, and the
			// type is not one that saves or shows its own flow.
			if (apdat_ != null && apdat_.save_ != null && stageFormMan != null && subFormNum == 0 && !stageExist && type_ != TYPE_SAVE && type_ != TYPE_DIALOG && type_ != SubForm.TYPE_NEW_GAME && type_ != SubForm.TYPE_KIYAKU && type_ != SubForm.TYPE_GETSUGAKU_LOGIN_BONUS && type_ != TYPE_STAGE_RESULT)
			{
				try
				{
					bool subformExist = false;
					// The flag becomes true as soon as any form on the stage manager reports a
					// process mode other than 4, and only then is `SaveAll` called.
					for (int i = 0; i < stageFormMan.GetFormsNum(); i++)
					{
						kairo.unity.form.FormBase stageForm = stageFormMan.GetForm(i);
						int id = 4;
						if (stageForm.GetProcessMode() != id)
						{
							subformExist = true;
							break;
						}
					}
					if (subformExist)
					{
						system.BririlinService.GetInstance().SaveAll();
					}
				}
				catch (Exception ex)
				{
					if (kairoCfg.Config.PRINT)
						util.Log.Info(ex);
					// A failed auto-save is reported in a pushed dialog that includes
					// `apdat_.saveLine_`.
					Push(MakeDialog(LT("<0>【<1>】", LT("保存失败") + "\t" + apdat_.saveLine_)));
				}
			}

			if (pad_ != null)
				pad_.SetMode(3);

			return true;
		}

		public override bool Resume()
		{
			base.Resume();
			return true;
		}

		public override bool Update()
		{
			base.Update();

			// While `AcquireBalance` returns true, the rest of the frame is skipped entirely.
			if (system.form.TapjoyForm.AcquireBalance())
			{
				return true;
			}

			if (kairoCfg.Config.DEBUG_CMD_DEV && canvas_.CheckKeyPulse(1))
			{
				return formMan_.Push(new DebugForm());
			}

			// The terms screen leaves BGM alone; for the other types, each branch replays the
			// current BGM when the watched sound reports state 3.
			if (type_ == TYPE_KIYAKU)
			{
			}
			else if (apdat_.bgm_ == 54 && apdat_.resSound_.sound[55].GetState() == 3)
			{
				apdat_.PlayBgm(apdat_.bgm_);
			}
			else if (apdat_.bgm_ == 6 && apdat_.resSound_.sound[55].GetState() == 3)
			{
				apdat_.PlayBgm(apdat_.bgm_);
			}
			else if (apdat_.bgm_ == 4 && apdat_.resSound_.sound[55].GetState() == 3)
			{
				apdat_.PlayBgm(apdat_.bgm_);
			}
			else if (apdat_.bgm_ == 1 || apdat_.bgm_ == 2 || apdat_.bgm_ == 3)
			{
				if (apdat_.resSound_.sound[0].GetState() == 3)
				{
					apdat_.PlayBgm(apdat_.bgm_);
				}
			}
			FormManager stageFormMan = FormManager.GetInstance();

			untilActiveHide_ = false;

			// With `wait_` set to 2, the first frame draws, drops it to 1 and returns. The second
			// frame draws, drops it to 0 and falls through, drawing again below before handling
			// input.
			if (wait_ > 0)
			{
				formMan_.DrawAllForms();
				wait_--;
				if (wait_ > 0)
					return true;
			}

			formMan_.DrawAllForms();

			int touchStateNum = 0;//どのタッチも押していない場合は、0となる
			if (canvas_.CheckKeyState(131072))
			{
				touchStateNum++;
			}
			if (canvas_.CheckKeyState(524288))
			{
				touchStateNum++;
			}
			if (canvas_.CheckKeyState(65536))
			{
				touchStateNum++;
			}
			if (canvas_.CheckKeyState(262144))
			{
				touchStateNum++;
			}

			// Clearing the buffer means none of the pulse or repeat checks later in this frame
			// fire.
			if (touchStateNum > 1)//同時押しの場合、強制的に処理を取消
			{
				canvas_.ClearKeyBuffer();
			}


			// The notes array holds a title, a body and a notes object. The opened notes form
			// receives this form's type in `arg1_`.
			if (GetNotes() != null && canvas_.CheckKeyPulse(2048))
			{
				object[] result = GetNotes();
				SubForm sf = MakeNotes((string)result[0], (string)result[1]);
				sf.notes_ = result[2];
				sf.arg1_ = type_;
				return Push(sf);
			}

			if (formMan_.GetFormIndex(apdat_.frmStage_) != -1 && configData_[type_][0] == 30)
			{
				SetSoftLabel(AppData.softLabels_[0], AppData.softLabels_[configData_[type_][1]], null, null);
			}
			// The modulo keeps the counter non-negative: at `int.MaxValue - 1`, adding 1 gives
			// `int.MaxValue`, which becomes 0.
			loopCounter_ = (loopCounter_ + 1) % int.MaxValue;

			// A queued jingle plays once and is then cleared.
			if (jingle_ != -1)
			{
				apdat_.PlayJingle(jingle_);
			}
			jingle_ = -1;

			apdat_.resCom_.seb[0].Frame();
			apdat_.resCom_.seb[1].Frame();

			// `index1` is the number of logic steps run this frame. Debug keys raise it, and when
			// key 32 is held the second block replaces the count set by the first.
			int index1 = 1;
			if (kairoCfg.Config.DEBUG_FAST && canvas_.CheckKeyState(16))
			{
				index1 = 20;
				if (canvas_.CheckKeyState(32))
				{
					index1 *= 20;
				}
			}

			if (kairoCfg.Config.DEBUG_FAST && canvas_.CheckKeyState(32))
			{
				index1 = 4;
				if (canvas_.CheckKeyState(32))
				{
					index1 *= 2;
				}
			}
			for (int i = 0; i < index1; i++)
			{
				// The first step always runs; the extra steps run only while `Active()` returns
				// true.
				if (i == 0 || Active())
				{
					apdat_.Update(i);

					Update1();
				}
			}
			return true;
		}

		private bool Update1()
		{

			// No input is handled until the fade-in counter reaches `FEED_IN_FRAME_END`.
			if (feedInFrame_ < FEED_IN_FRAME_END)
			{
				feedInFrame_ = (feedInFrame_ + 1) % int.MaxValue;
				return true;
			}

			if (type_ == TYPE_DIALOG || type_ == TYPE_NO_MYMENU)
			{
				if (dialog_ != null)
				{
					int i = dialog_.result_;
					dialog_ = null;
				}

				if (canvas_.CheckKeyRepeat(262144))
				{
					// Selection wraps around: with 3 buttons, moving back from 0 gives (0 - 1 + 3)
					// % 3 = 2.
					select_ = (select_ + 1) % selectButtons_.Length;
				}
				else if (canvas_.CheckKeyRepeat(65536))
				{
					select_ = (select_ - 1 + selectButtons_.Length) % selectButtons_.Length;
				}
				else if (canvas_.CheckKeyPulse(1048576) || (kairoCfg.Config.DEBUG_CMD && canvas_.CheckKeyState(64)))
				{
					result_ = select_;
					return Pop();
				}
			}
			else if (type_ == TYPE_TALK)//台詞の表示
			{
				textLay_.Frame();
				apdat_.resCom_.seb[8].Frame();

				if (canvas_.CheckKeyPulse(1048576) || (kairoCfg.Config.DEBUG_CMD && canvas_.CheckKeyState(64)))
				{
					// A confirm press while text is still appearing flushes it. Once the text has
					// finished, the same press advances to the next line.
					if (textLay_.IsEnd())
					{
						textIdx_++;
						if (textIdx_ < textAry_.Length)
						{
							textLay_.SetText(textAry_[textIdx_]);
						}
						else
						{
							if (nextIndex_ == -1)
								return Pop();

							// A talk entry is tab-separated into a character index, the next entry
							// index, and then the text pages. For example, "-1\t3\ta\tb" takes the
							// character from `save_.ints[5]` (or 0 if that is also -1), sets the
							// next entry to 3, and shows "a" then "b".
							string str = AppData.talks_[nextIndex_];
							if (talkArg_ != null)
							{
								str = util.StringUtil.Replace(str, talkArg_);
							}

							string[] texts = util.StringUtil.Split(str, "\t");
							int i = java.lang.JInteger.ParseInt(texts[0]);
							if (i == -1)
								i = (int)apdat_.save_.ints[5];
							if (i == -1)
								i = 0;
							humanCharaIndex_ = i;
							nextIndex_ = java.lang.JInteger.ParseInt(texts[1]);
							textAry_ = new string[texts.Length - 2];
							java.lang.JSystem.Arraycopy(texts, 2, textAry_, 0, texts.Length - 2);
							textIdx_ = 0;

							textLay_.SetText(textAry_[textIdx_]);
						}
					}
					else
					{
						textLay_.Flush();
					}
				}
			}
			else if (type_ == TYPE_EVENT)
			{
				frame_ = (frame_ + 1) % int.MaxValue;
				if (kairoCfg.Config.DEBUG_CMD && canvas_.CheckKeyState(64))
				{
					frame_ = 17;
				}
				// Input is ignored for the first 17 frames of each event unless the debug key
				// jumps ahead; a `SetEvent` failure closes the form.
				if (frame_ >= 17)
				{
					apdat_.resCom_.seb[8].Frame();
					if (canvas_.CheckKeyPulse(1048576) || (kairoCfg.Config.DEBUG_CMD && canvas_.CheckKeyState(64)))
					{
						page_++;
						if (page_ < eventIds_.Length)
						{
							try
							{
								SetEvent(page_);
							}
							catch (Exception ex)
							{
								if (kairoCfg.Config.PRINT)
									util.Log.Info(ex);
								return Pop();
							}
						}
						else
						{
							return Pop();
						}
					}
				}
			}
			else if (type_ == TYPE_CONFIG)//環境設定
			{
				frame_ = (frame_ + 1) % 20;
				if (canvas_.CheckKeyRepeat(131072))
				{
					select_ = (select_ - 1 + CONFIG_NAMES.Length) % CONFIG_NAMES.Length;
				}
				if (canvas_.CheckKeyRepeat(524288))
				{
					select_ = (select_ + 1) % CONFIG_NAMES.Length;
				}
				int value = GetTouchValue(CONFIG_VALUES[select_], 0);
				// For reversed entries, the stored 0/1 value is flipped before editing and flipped
				// back before writing.
				if (CONFIG_VALUE_REVERSE[select_])
				{
					value = (value + 1) % 2;
				}
				// Orientation is edited as 0/1. A stored -1 reads as 0, and writing 0 stores -1
				// while writing 1 stores the app's current orientation.
				if (select_ == CONFIG_ORIENTATION)
				{
					if (value == -1)
					{
						value = 0;
					}
					else
					{
						value = 1;
					}
				}
				int value2 = value;
				// The speed entry can be changed only when `sysSave_.ints[8]` is non-zero.
				if (select_ != CONFIG_SPEED || apdat_.sysSave_.ints[8] != 0)
				{
					if (canvas_.CheckKeyRepeat(65536))
					{
						value = (value - 1 + CONFIG_VALUE_MAX[select_]) % CONFIG_VALUE_MAX[select_];
					}
					if (canvas_.CheckKeyRepeat(262144))
					{
						value = (value + 1) % CONFIG_VALUE_MAX[select_];
					}
				}
				// A value is written back only when the left/right keys actually changed it.
				if (value2 != value)
				{
					if (CONFIG_VALUE_REVERSE[select_])
					{
						value = (value + 1) % 2;
					}
					if (select_ == CONFIG_ORIENTATION)
					{
						if (value == 0)
						{
							value = -1;
						}
						else
						{
							value = app_.GetOrientation();
						}
					}
					SetTouchValue(CONFIG_VALUES[select_], value);
				}
				if (apdat_.IsPushSoftLabel(3))
				{
					try
					{
						// A failed system save is logged, and the form still closes.
						apdat_.SaveSystem();
					}
					catch (Exception ex)
					{
						if (kairoCfg.Config.PRINT)
							util.Log.Info(ex);
					}
					return Pop();
				}
			}
			else if (type_ == TYPE_MANUAL)//操作説明
			{
				frame_ = (frame_ + 1) % 20;
				frame2_ = (frame2_ + 1) % int.MaxValue;
				int prevPage = page_;
				if (canvas_.CheckKeyPulse(1048576) || canvas_.CheckKeyRepeat(262144))
				{
					page_ = (page_ + 1) % apdat_.manualTexts_.Length;
				}
				if (canvas_.CheckKeyRepeat(65536))
				{
					page_ = (page_ - 1 + apdat_.manualTexts_.Length) % apdat_.manualTexts_.Length;
				}
				if (prevPage != page_)
				{
					textLay_.SetText(apdat_.manualTexts_[page_]);
					textLay_.Flush();
				}

				if (apdat_.IsPushSoftLabel(3, 1048576))
				{
					return Pop();
				}
			}
			else if (type_ == TYPE_SAVE)//ゲーム保存
			{
				// The save state moves 0 → 1 → 2, so the first frame only advances the state and
				// `SaveAll` runs on a later frame; state 2 waits for the close input.
				if (saveState_ == 0)
				{
					saveState_ = 1;
				}
				else if (saveState_ == 1)
				{
					try
					{
						system.BririlinService.GetInstance().SaveAll();
						text_ = LT("游戏保存完成");

					}
					catch (Exception ex)
					{
						if (kairoCfg.Config.PRINT)
							util.Log.Info(ex);
						text_ = LT("保存失败") + "【" + apdat_.saveLine_ + "】" + ex;
					}
					saveState_ = 2;
				}
				else if (saveState_ == 2)
				{
					if (apdat_.IsPushSoftLabel(3, 1048576))
					{
						return Pop();
					}
				}
			}
			else if (type_ == TYPE_NEWS)//情報
			{
				frame_ = (frame_ + 1) % 20;
				if (canvas_.CheckKeyRepeat(65536))
				{
					// Left and right wrap around the pages. Confirm moves forward without wrapping
					// and closes the form after the last page.
					page_ = (page_ - 1 + pagesNum_) % pagesNum_;
				}
				if (canvas_.CheckKeyRepeat(262144))
				{
					page_ = (page_ + 1 + pagesNum_) % pagesNum_;
				}
				if (canvas_.CheckKeyPulse(1048576) || (kairoCfg.Config.DEBUG_CMD && canvas_.CheckKeyState(64)))
				{
					page_++;
					if (page_ >= pagesNum_)
						return Pop();
				}
			}
			else if (type_ == TYPE_WAIT)
			{
				// `value1_` counts down frames, and the form closes once it reaches 0.
				value1_--;
				if (value1_ <= 0)
				{
					return Pop();
				}
			}
			else if (type_ == SubForm.TYPE_DEBUG_TIMEADVANCE)//時間経過
			{
				frame_++;
				if (mode_ == 0)
				{
					// Only draws until `frame_` passes 4, then starts taking input.
					if (frame_ > 4)
					{
						mode_ = 1;
					}
					formMan_.DrawAllForms();
				}
				else
				{
					int base_ = 1;

					if (canvas_.CheckKeyRepeat(262144))
					{
						value1_ = value1_ + base_;
					}
					else if (canvas_.CheckKeyRepeat(65536))
					{
						value1_ = AppData.ClampMin(value1_ - base_, 0);
					}

					if (canvas_.CheckKeyPulse(1048576))
					{
						// `value1_` is in hours and is stored in milliseconds: 2 becomes
						// 7,200,000.
						apdat_.save_.lngs[1] = value1_ * 3600000;
						return Pop();
					}
					else if (apdat_.IsPushSoftLabel(3))
					{
						return Pop();
					}
				}
			}

			else if (type_ == SubForm.TYPE_KIYAKU)
			{
				frame_ = (frame_ + 1) % int.MaxValue;
				if (canvas_.CheckKeyPulse(1048576))
				{

					// `select_` values 100, 101 and 102 open the terms page for the current
					// language, accept the terms, or close every form.
					if (select_ == 100)
					{
						string url;
						if (kairo.unity.util.Language.Japanese())//日本語
						{
							url = "http://terms.example/android/policy/app_gm" + kairoCfg.Config.PID + "_kiyaku.html";
						}
						else
						{
							url = "http://terms.example/android/policy/en/app_gm" + kairoCfg.Config.PID + "_kiyaku.html";
						}

						if (!ui.Canvas.OpenBrowser(url))
						{
							Push(MakeDialog(system.BririlinText.LT("通信失败")));
						}
					}

					else if (select_ == 101)//同意
					{
						try
						{
							// Each flag is saved right after it is set. If either save fails, an
							// error dialog is pushed and the form stays open.
							apdat_.sysSave_.ints[12] = 1;
							apdat_.SaveSystem();
							apdat_.sysSave_.ints[13] = 1;
							apdat_.SaveSystem();
						}
						catch (Exception ex)
						{
							if (kairoCfg.Config.PRINT)
								util.Log.Info(ex);
							return Push(MakeDialog(LT("<0>【<1>】<2>", LT("保存失败") + "\t" + type_ + "\t" + ex)));
						}
						return Pop();
					}

					else if (select_ == 102)//たちさる
					{
						formMan_.RemoveAllForms();
						return true;
					}
				}
			}


			else if (type_ == SubForm.TYPE_TICKET_RIREKI)
			{
				int prevPage = page_;
				if (canvas_.CheckKeyPulse(262144))
				{
					// The page toggles between 0 and 1. Page 0 lists `ary2_` and page 1 lists
					// `ary1_`.
					page_ = (page_ + 1 + 2) % 2;
				}
				else if (canvas_.CheckKeyPulse(65536))
				{
					page_ = (page_ - 1 + 2) % 2;
				}
				else if (apdat_.IsPushSoftLabel(3))
				{
					return Pop();
				}


				if (prevPage != page_)
				{
					if (page_ == 0)
					{
						numElements_ = ary2_.Size();
					}
					else
					{
						numElements_ = ary1_.Size();
					}

					this.numMaxElements_ = numElements_;
					this.listViewH_ = 17 * this.TICKET_SHOP_LIST_Y_NUM;
					this.numMaxViewW_ = this.TICKET_SHOP_LIST_X_NUM;
					// This gives back `TICKET_SHOP_LIST_Y_NUM`, since the row height of 17 cancels
					// out.
					this.numMaxViewH_ = this.listViewH_ / 17;

					this.listBoxHeight_ = 17;
					this.space_ = 0;

					// Scroll, selection and touch scroll restart at the top whenever the page
					// changes.
					scrollValue_ = 0;
					select_ = 0;
					touchScroll_ = 0;
				}
			}
			else
			{
				// Types not handled above go to `Update2` and skip the shared soft-label checks
				// below.
				return Update2();
			}


			// After the type handler, soft label 3 closes this form and soft label 30 closes all
			// `SubForm`s.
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
