using System;
using java.lang;
using java.util;
using kairo.common.cfg;
using kairo.unity.ui;
using kairo.unity.util;
using game;
using main;

namespace form
{
	public partial class SubForm : MyFormBase
	{
		public static SubForm MakeTalkHuman(int msgId, int humanIndex, string arg)
		{
			AppData aPDat = AppData.GetInstance();
			string text = AppData.talks_[msgId];
			if (arg != null)
			{
				text = StringUtil.Replace(text, arg);
			}
			if (aPDat.save_ != null)
			{
				text = StringUtil.Replace(text, "<name>", (string)aPDat.save_.strs[0]);
			}
			string[] fields = StringUtil.Split(text, "\t");
			SubForm subForm = new SubForm();
			subForm.talkArg_ = arg;
			subForm.type_ = TYPE_TALK;
			subForm.x_ = 0;
			subForm.y_ = 0;
			subForm.select_ = 0;
			subForm.human_ = aPDat.GetHuman(humanIndex);
			subForm.nextIndex_ = JInteger.ParseInt(fields[1]);
			subForm.textAry_ = new string[fields.Length - 2];
			JSystem.Arraycopy(fields, 2, subForm.textAry_, 0, fields.Length - 2);
			subForm.textIdx_ = 0;
			subForm.textLay_ = new TextLayout();
			subForm.textLay_.SetSize(184, 82);
			subForm.textLay_.SetSpeed(3000);
			subForm.textLay_.SetColor(AppData.COLOR_BLACK);
			subForm.textLay_.SetLineSpace(10);
			subForm.textLay_.SetText(subForm.textAry_[subForm.textIdx_]);
			return subForm;
		}

		public static SubForm MakeEvent(string eventText, string arg)
		{
			AppData aPDat = AppData.GetInstance();
			eventText = StringUtil.Replace(eventText, arg);
			if (aPDat.save_ != null)
			{
				eventText = StringUtil.Replace(eventText, "<name>", (string)aPDat.save_.strs[0]);
			}
			string[] scenes = StringUtil.Split(eventText, "\t");
			SubForm subForm = new SubForm();
			subForm.eventIds_ = new int[scenes.Length];
			subForm.eventTexts_ = new string[scenes.Length];
			for (int i = 0; i < scenes.Length; i++)
			{
				string[] pair = StringUtil.Split(scenes[i], "&", false, false, false);
				subForm.eventIds_[i] = JInteger.ParseInt(pair[0]);
				subForm.eventTexts_[i] = pair[1];
			}
			subForm.type_ = TYPE_EVENT;
			subForm.x_ = 0;
			subForm.y_ = 0;
			subForm.select_ = 0;
			subForm.eventAnim_ = new int[4];
			return subForm;
		}

		public static SubForm MakeNews(int id, string arg)
		{
			AppData aPDat = AppData.GetInstance();
			string text = StringUtil.Replace(aPDat.newsTexts_[id], arg);
			if (aPDat.save_ != null)
			{
				text = StringUtil.Replace(text, "<name>", (string)aPDat.save_.strs[0]);
			}
			SubForm subForm = new SubForm();
			subForm.type_ = TYPE_NEWS;
			subForm.x_ = 0;
			subForm.y_ = 0;
			subForm.select_ = 0;
			subForm.text_ = text;
			subForm.textLay_ = new TextLayout();
			subForm.textLay_.SetSize(158, 106);
			subForm.textLay_.SetColor(Graphics.GetColorOfRGB(80, 79, 75));
			subForm.textLay_.SetLineSpace(6);
			subForm.textLay_.SetText(text);
			subForm.textLay_.Flush();
			subForm.page_ = 0;
			subForm.pagesNum_ = (subForm.textLay_.GetHeight() + 6) / 18 / 6;
			if ((subForm.textLay_.GetHeight() + 6) / 18 % 6 != 0)
			{
				subForm.pagesNum_++;
			}
			subForm.text_ = aPDat.newsTitles_[id];
			return subForm;
		}

		public override bool Init()
		{
			base.Init();
			if (Config.PRINT)
			{
				Log.Info("SubForm.init " + type_);
			}
			apdat_ = AppData.GetInstance();
			canvas_ = Canvas.GetInstance();
			formMan_ = FormManager.GetInstance();
			canvas_.DecideKeyState();
			pad_.SetMode(3);
			VIEW_W = view_.GetGameWidth();
			VIEW_X = (view_.GetGameWidth() - VIEW_W) / 2;
			VIEW_Y = apdat_.GetTopBarHeight();
			VIEW_H = view_.GetGameHeight() - VIEW_Y;
			jingle_ = -1;
			frame_ = 0;
			if (SubForm.configData_[type_][4] != 0)
			{
				feedInFrame_ = 0;
			}
			if (type_ == TYPE_RESIDENT_GOUSEI || type_ == TYPE_RESIDENT_POWERUP_LIST)
			{
				apdat_.bgm_ = 4;
			}
			else if (type_ == TYPE_MAPGROUP_LIST)
			{
				apdat_.bgm_ = 6;
			}
			SetSoftLabel(AppData.softLabels_[SubForm.configData_[type_][0]], AppData.softLabels_[SubForm.configData_[type_][1]], null, null);
			if (type_ == TYPE_MANUAL)
			{
				textLay_ = new TextLayout();
				textLay_.SetSize(204, 120);
				textLay_.SetLineSpace(6);
				textLay_.SetColor(Graphics.GetColorOfRGB(30, 30, 30));
				textLay_.SetText(apdat_.manualTexts_[page_]);
				textLay_.Flush();
				resEvents_ = new ResourceManager[13];
				eventIds_ = new int[] { 3 };
				SetEvent(0);
			}
			else if (type_ == TYPE_SAVE)
			{
				InitDialog(LT("游戏保存中"), string.Empty);
			}
			else
			{
				if (type_ == TYPE_NEWS)
				{
					return true;
				}
				if (type_ == TYPE_EVENT)
				{
					resEvents_ = new ResourceManager[13];
					SetEvent(0);
				}
				else
				{
					return Init2();
				}
			}
			return true;
		}
	}
}
