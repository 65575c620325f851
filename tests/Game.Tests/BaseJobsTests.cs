using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using game;
using main;
using Xunit;

namespace Game.Tests
{
	// The base work from the hub (form.GameForm), through the host: school, training, treasure boxes, achievements, fighters.
	public class BaseJobsTests
	{
		// The new game's hub is waiting at frame HUB with 出击 selected.
		const int HUB = 223;
		// Then 2000 tickets from a shop code in the ticket shop (商店 > 点券商店 > 购物代码), from HUB; the hub is back by
		// HUB + 230 with 商店 selected.
		static readonly string[] GIFT = {
			"key 0:DOWN", "key 3:DOWN", "key 7:SELECT", "key 17:SELECT", "key 37:SELECT", "key 47:SELECT", "key 57:SELECT",
			"key 87:SOFT1", "text GIFT1", "answer 1", "key 117:SELECT", "key 147:SOFT2", "key 162:SOFT2", "key 177:SELECT", "key 202:LEFT",
		};

		// The hub's money lines, each value once.
		static long[] Money(string o)
		{
			return HostRun.Money(o).Distinct().ToArray();
		}

		// Opens hub menu item `menu` (0 出击 ... 8 排名), with 2000 tickets first if asked; the menu opens at frame 31 of the
		// lines, whose frames count from the first key on the hub.
		static string Play(bool tickets, int menu, params string[] lines)
		{
			return Play(false, tickets, menu, lines);
		}

		// The same after the first stage (商店街入口, no helper) fought with SELECTs and taps: it gives money, two new
		// fighters (before the leader 阿勇 in the lists, newest first) and two boxes; the hub is back by 2150 with 出击 selected.
		static string Play(bool stage, bool tickets, int menu, params string[] lines)
		{
			string save = HostRun.NewSave();
			List<string> s = new List<string>(HostRun.NewGame("小明"));
			int f = HUB;
			if (stage)
			{
				s.Add("key 253:SELECT");
				s.AddRange(HostRun.STAGE.Select(l => HostRun.Shift(l, 83)).Concat(new[] { "key 2110:SOFT2", "key 2120:SOFT2", "key 2130:SOFT2" }).Concat(HostRun.Fight(413, 2100)));
				f = 2150;
			}
			if (tickets)
			{
				HostRun.Gift(save, "ticket_2000");
				foreach (string l in GIFT) s.Add(HostRun.Shift(l, f));
				f += 230;
				menu -= 2;
			}
			for (int i = 0; i < menu; i++) s.Add("key " + (f + i * 3) + ":DOWN");
			s.Add("key " + (f + 30) + ":SELECT");
			foreach (string l in lines) s.Add(HostRun.Shift(l, f));
			return HostRun.Run(save, s.ToArray());
		}

		// 学校: a closed 空地 (the second room) may become only a room that may be placed, here for more badges (research
		// points) than there are; the floor shows the limits AppData computes.
		[Fact]
		public void SchoolRoomListOffersOnlyPlaceableRooms()
		{
			string o = Play(false, 4, "frames 157", "touch 57:110,110", "touch 77:70,145", "touch 97:60,70", "touch 117:90,130");
			Assert.Contains("斗士BOX\n20人\n好友最大数\n5人\n体力回复时间\n5:00\n体力最大值\n20个", o);
			Assert.Contains("房间\n教室\n小卖部\n保健室\n关闭", o);
			Assert.Contains("教室\nLv1/5 100徽章", o);
			Assert.Contains("斗士徽章不够", o);
		}

		// 学校 refusal: 开商店 of the closed 小卖部 (the third room) costs more badges than there are.
		[Fact]
		public void SchoolShopRefusedWithoutBadges()
		{
			string o = Play(false, 4, "frames 117", "touch 57:180,110", "touch 77:140,145", "touch 97:100,135");
			Assert.Contains("小卖部\n学费\n/h\n道具商店的商品增加。\n开商店", o);
			Assert.Contains("小卖部\nLv1/5 100徽章", o);
			Assert.Contains("斗士徽章不够", o);
		}

		// 成就 after a stage: 通关关卡 gives its research points (badges), the period's 击败敌人 its script (300 more) once,
		// however often tapped; then 学校: the closed 空地 becomes a 教室 (100 badges) that levels up (69, 200): the fighters'
		// box grows with its level. The 10 badges left can't change it into a 保健室 (its list: the other placeable rooms).
		[Fact]
		public void StageAchievementsPayBadgesThatBuildAndLevelUpAClassroom()
		{
			string o = Play(true, false, 7, "frames 580", "touch 57:60,190", "touch 67:60,190", "touch 77:60,130", "key 100:SELECT", "key 110:SELECT",
				"key 140:SOFT2", "key 190:UP", "key 193:UP", "key 196:UP", "key 210:SELECT", "touch 267:110,110", "touch 287:70,145", "touch 307:60,70",
				"touch 327:90,130", "touch 367:70,145", "touch 387:100,135", "key 450:SELECT", "touch 470:180,135", "touch 500:115,130",
				"touch 520:60,100", "touch 540:90,130");
			Assert.Contains("得到了10研究点数", o);
			Assert.Contains("斗士BOX\n21人", o);
			Assert.Contains("教室\nLv2/5 200徽章", o);
			Assert.Contains("斗士BOX\n22人", o);
			Assert.Contains("房间\n小卖部\n保健室\n关闭", o);
			Assert.Contains("保健室\nLv1/5 100徽章", o.Substring(o.IndexOf("斗士BOX\n22人")));
			Assert.Contains("斗士徽章不够", o.Substring(o.IndexOf("斗士BOX\n22人")));
		}

		// 学校 after a stage with its achievements' 310 badges: the closed 空地 becomes a 教室 that is changed into a 保健室,
		// and the closed 小卖部 opens (77, 100 badges): the item shop (商店 > 道具商店) sells the things for sale of its level.
		[Fact]
		public void StageBadgesChangeAClassroomIntoASickbayAndOpenTheShop()
		{
			string o = Play(true, false, 7, "frames 820", "touch 57:60,190", "touch 77:60,130", "key 100:SELECT", "key 110:SELECT", "key 140:SOFT2",
				"key 190:UP", "key 193:UP", "key 196:UP", "key 210:SELECT", "touch 267:110,110", "touch 287:70,145", "touch 307:60,70",
				"touch 327:90,130", "touch 367:115,130", "touch 387:60,100", "touch 407:90,130", "touch 447:180,110", "touch 467:140,145",
				"touch 487:100,135", "key 520:SOFT2", "key 560:UP", "key 563:UP", "key 580:SELECT", "key 610:DOWN", "key 613:DOWN", "key 616:DOWN",
				"key 630:SELECT", "key 660:SELECT", "key 690:SELECT", "key 720:SELECT");
			Assert.Contains("保健室\n学费\n/h\n斗士的健康增加。\n变更\n升级", o);
			Assert.Contains("小卖部\n学费\n/h\n道具商店的商品增加。\n变更\n升级", o);
			Assert.Contains("道具商店\n回复药\n旋风腿之书\n回避之书\n体力之书\n", o);
		}

		// 修行: a closed slot opens for its tickets.
		[Fact]
		public void TrainingSlotOpensForTickets()
		{
			string o = Play(true, 6, "frames 107", "touch 57:60,100", "touch 77:90,190");
			Assert.Contains("？？？？ 800张券", o);
			Assert.Contains("要用800张券\n扩张修行箱吗？", o);
			Assert.Contains("点券 1200", o);
		}

		// 修行 refusals: a slot without the tickets; a fighter of the battle team can't train.
		[Fact]
		public void TrainingRefusesWithoutTicketsAndTheTeamsFighter()
		{
			Assert.Contains("哎？券不够啊。", Play(false, 6, "frames 97", "touch 57:60,100"));
			string o = Play(false, 6, "frames 157", "touch 57:60,70", "touch 77:130,90", "touch 97:60,70", "touch 117:130,120", "key 137:SELECT");
			Assert.Contains("商店街\n斗士 0/3", o);
			Assert.Contains("出击的斗士\n无法选择。", o);
		}

		// 修行 after a stage: a new fighter (off the team) trains at 商店街 for 100; when the hour has passed (the device's
		// clock moved on) the result shows and the slot is free again.
		[Fact]
		public void TrainingGivesItsResultWhenTheTimeHasPassed()
		{
			string o = Play(true, false, 6, "frames 340", "touch 57:60,70", "touch 77:130,90", "touch 97:60,70", "touch 117:130,120", "touch 137:90,75",
				"touch 157:170,210", "touch 177:130,150", "clock 200:4000", "key 240:SELECT", "key 280:SELECT", "key 300:SELECT", "key 320:SELECT");
			Assert.Contains("商店街\n斗士 1/3\n开始 100", o);
			Assert.Contains("商店街 1人", o);
			Assert.Contains("空\n？？？？", o.Substring(o.IndexOf("修行结束")));
			long[] money = Money(o);
			Assert.Equal(money[money.Length - 2] - 100, money[money.Length - 1]);
		}

		// 宝箱: the video box goes to the ad stand-in.
		[Fact]
		public void VideoBoxShowsTheAd()
		{
			string o = Play(false, 5, "frames 97", "touch 57:130,255");
			Assert.Contains("动画宝箱", o);
			Assert.Contains("InterstitialAd.Show YOUR_AD_UNIT_ID", o);
		}

		// 宝箱 after a stage, with tickets: its first box, a fighter box, opens for its price (500 on a Thursday).
		[Fact]
		public void StageBoxOpensForItsTickets()
		{
			string o = Play(true, true, 5, "frames 120", "touch 57:60,70", "touch 77:140,260");
			Assert.Contains("点券 2000", o);
			Assert.Contains("新斗士GET!!", o);
			Assert.Contains("点券 1500", o);
		}

		// 成就: after three login days (the device's clock set forward) the login achievement gives its tickets.
		[Fact]
		public void MetAchievementIsClaimedForTickets()
		{
			string o = Play(false, 7, "frames 117", "clock 7:86400", "clock 17:86400", "touch 57:60,70");
			Assert.Contains("得到了50点券", o);
			Assert.Contains("点券 50", o);
		}

		// 成就 refusal: on the first day the login achievement can't be claimed.
		[Fact]
		public void UnmetAchievementIsNotClaimed()
		{
			string o = Play(false, 7, "frames 117", "touch 57:60,70");
			Assert.Contains("登录天数", o);
			Assert.DoesNotContain("得到了", o);
		}

		// 成就 after a stage: the daily 击败敌人(每日) pays its tickets once, however often tapped. A day later (the device's
		// clock moved on) the next sortie runs the map clear's events, which open 强化斗士, 学习能力 (斗士) and 道具商店 (商店)
		// to touch, and the daily one, met again, pays again.
		[Fact]
		public void DailyAchievementPaysOnceADayAndTheNextSortieOpensTheMenus()
		{
			List<string> s = new List<string> { "frames 2620", "touch 57:60,160", "key 90:SELECT", "key 100:SELECT", "touch 130:60,160", "key 160:SOFT2",
				"clock 170:86400", "touch 200:120,96", "touch 220:120,100", "touch 240:80,250", "key 260:SOFT2", "touch 280:80,250" };
			s.AddRange(HostRun.Fight(300, 2100));
			s.AddRange(new[] { "key 2110:SOFT2", "key 2120:SOFT2", "key 2130:SOFT2", "touch 2200:120,245", "touch 2250:60,160", "key 2290:SELECT",
				"key 2300:SELECT", "key 2330:SOFT2", "touch 2370:120,125", "touch 2400:120,37", "key 2430:SOFT2", "touch 2460:120,73", "key 2490:SOFT2",
				"key 2510:SOFT2", "touch 2540:120,145", "touch 2570:120,163" });
			string o = Play(true, false, 7, s.ToArray());
			Assert.Equal(new[] { "0", "10", "20" }, Regex.Matches(o, "点券 (\\d+)").Select(m => m.Groups[1].Value).Distinct());
			Assert.Contains("要强化谁？", o);
			Assert.Contains("要让谁学习能力？", o);
			Assert.Contains("欢迎\n感谢您游玩放学后格斗俱乐部！", o);
		}

		// 斗士 > 查看斗士BOX: the box, then a fighter's details.
		[Fact]
		public void FighterBoxShowsTheFighter()
		{
			string o = Play(false, 1, "frames 117", "key 47:DOWN", "key 50:DOWN", "key 53:DOWN", "key 56:DOWN", "key 62:SELECT", "key 87:SELECT");
			Assert.Contains("斗士BOX", o);
			Assert.Contains("斗士情报\n阿勇", o);
		}

		// 斗士 refusals: the only fighter can't be sold; fusing needs a fighter to fuse.
		[Fact]
		public void FighterSellAndFuseRefused()
		{
			Assert.Contains("无法出售。", Play(false, 1, "frames 117", "key 47:DOWN", "key 50:DOWN", "key 53:DOWN", "key 62:SELECT", "key 87:SELECT", "key 97:SELECT"));
			string o = Play(false, 1, "frames 137", "key 62:SELECT", "key 87:SELECT", "touch 117:130,150");
			Assert.Contains("强化斗士\n阿勇", o);
			Assert.Contains("请选择斗士。", o);
		}

		// 斗士 after a stage: 期间奖励 (成就, its script) gives a 体力之书; 使用道具 teaches it to the newest fighter; 学习能力 has
		// that fighter teach it to 阿勇 for 100, once for taps on 学习 and SELECT during its animation; SELECT after it stays.
		[Fact]
		public void StageFighterLearnsFromABookAndTeachesTheLeader()
		{
			string o = Play(true, false, 7, "frames 690", "touch 57:60,220", "key 90:SOFT2", "key 130:UP", "key 133:UP", "key 136:UP", "key 139:UP",
				"key 142:UP", "key 145:UP", "key 160:SELECT", "key 177:DOWN", "key 180:DOWN", "key 192:SELECT", "touch 227:60,70", "touch 267:39,75",
				"key 310:SELECT", "key 320:SELECT", "key 360:SOFT2", "key 400:UP", "key 410:SELECT", "touch 440:147,75", "touch 480:130,120",
				"touch 520:39,75", "touch 550:60,100", "touch 570:140,260", "touch 600:130,150", "touch 610:130,150", "touch 620:130,150", "key 625:SELECT",
				"key 700:SELECT", "frames 720");
			Assert.Contains("不良少年学会了「体力之书」", o);
			Assert.Contains("学习的能力\n攻击上升\n体力上升\n决定 1", o);
			Assert.Contains("学习能力\n阿勇\n不良少年\n学习", o);
			Assert.DoesNotContain("出现错误", o);
			long[] money = Money(o);
			Assert.Equal(new[] { 0, money[1], money[1] - 100 }, money);
		}

		// 斗士 after a stage: 出售 sells the older new fighter for money; 强化斗士 fuses the other into 阿勇 for money, once: the
		// result shows 阿勇's new level, and touches go through it (the level-up, the rest of the experience) and leave it.
		[Fact]
		public void StageFightersAreSoldAndFusedIntoTheLeader()
		{
			List<string> s = new List<string> { "frames 700", "key 47:DOWN", "key 50:DOWN", "key 53:DOWN", "key 62:SELECT", "touch 97:93,75", "touch 117:175,210",
				"touch 137:90,175", "key 200:SOFT2", "key 230:UP", "key 233:UP", "key 236:UP", "key 250:SELECT", "touch 290:93,75", "touch 317:65,123",
				"touch 347:39,75", "touch 367:170,210", "touch 397:140,153" };
			s.AddRange(HostRun.Every(450, 700, 20, "touch @:120,140"));
			string o = Play(true, false, 1, s.ToArray());
			Assert.Contains("确定要出售选中的\n所有斗士吗？", o);
			Assert.Contains("强化斗士\n阿勇\n不良少年\n+", o);
			Assert.Contains("强化斗士\n阿勇 Lv2\n升级了！", o);
			Assert.Contains("请选择斗士。", o);
			long[] money = Money(o);
			Assert.True(money[money.Length - 2] > money[money.Length - 3] && money[money.Length - 1] < money[money.Length - 2]);
		}
	}

	// The treasure box prices, in-process: 500 tickets a fighter box, 300 an item box, 50 less on Sunday.
	[Collection("InProcessGame")]
	public class BaseJobsRuleTests : IClassFixture<GameBoot>
	{
		[Fact]
		public void BoxesCost50TicketsLessOnSunday()
		{
			AppData a = AppData.GetInstance();
			Takarabako chara = new Takarabako(a.characters_[0]), item = new Takarabako(a.stageItemData_[0]);
			long day = java.lang.JSystem.ClockOffset;
			try
			{
				for (int d = 0; d < 7; d++)
				{
					java.lang.JSystem.ClockOffset = day + d * 86400000L;
					int less = a.GetDayOfWeek() == 1 ? 50 : 0;
					Assert.Equal(new[] { 500 - less, 300 - less }, new[] { chara.GetTicket(), item.GetTicket() });
				}
			}
			finally
			{
				java.lang.JSystem.ClockOffset = day;
			}
		}
	}
}
