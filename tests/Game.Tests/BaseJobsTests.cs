using System.Collections.Generic;
using System.IO;
using game;
using main;
using Xunit;

namespace Game.Tests
{
	// The base work from the hub (form.GameForm), through the host: school, training, treasure boxes, achievements, fighters.
	public class BaseJobsTests
	{
		// A new game up to the hub (terms, title, name); the hub is up by frame HUB with 出击 selected.
		static readonly string[] NEW_GAME = { "touch 40:100,180", "key 140:SELECT", "key 160:SELECT", "touch 190:130,170", "text 小明", "touch 210:130,200", "answer 1" };
		const int HUB = 223;
		// Then 2000 tickets from a shop code in the ticket shop (商店 > 点券商店 > 购物代码), from HUB; the hub is back by
		// HUB + 230 with 商店 selected.
		static readonly string[] GIFT = {
			"key 0:DOWN", "key 3:DOWN", "key 7:SELECT", "key 17:SELECT", "key 37:SELECT", "key 47:SELECT", "key 57:SELECT",
			"key 87:SOFT1", "text GIFT1", "answer 1", "key 117:SELECT", "key 147:SOFT2", "key 162:SOFT2", "key 177:SELECT", "key 202:LEFT",
		};

		// The line with its frame moved on by the frames.
		static string Shift(string line, int by)
		{
			string[] p = line.Split(' ');
			if (p[0] == "frames") return "frames " + (int.Parse(p[1]) + by);
			int c = p[1].IndexOf(':');
			return c < 0 ? line : p[0] + " " + (int.Parse(p[1].Substring(0, c)) + by) + p[1].Substring(c);
		}

		// Opens hub menu item `menu` (0 出击 ... 8 排名), with 2000 tickets first if asked; the menu opens at frame 31 of the
		// lines, whose frames count from the first key on the hub.
		static string Play(bool tickets, int menu, params string[] lines)
		{
			string save = HostRun.NewSave();
			List<string> s = new List<string>(NEW_GAME);
			int f = HUB;
			if (tickets)
			{
				File.WriteAllText(Path.Combine(Directory.CreateDirectory(Path.Combine(Path.GetDirectoryName(save), "server")).FullName, "gifts.txt"), "GIFT1\tticket_2000\n");
				foreach (string l in GIFT) s.Add(Shift(l, f));
				f += 230;
				menu -= 2;
			}
			for (int i = 0; i < menu; i++) s.Add("key " + (f + i * 3) + ":DOWN");
			s.Add("key " + (f + 30) + ":SELECT");
			foreach (string l in lines) s.Add(Shift(l, f));
			return HostRun.Run(save, s.ToArray());
		}

		// 学校: a closed 空地 (the second room) becomes another room of its size; the floor shows the limits AppData computes.
		[Fact]
		public void SchoolRoomChangesItsType()
		{
			string o = Play(false, 4, "frames 237", "touch 57:110,110", "touch 77:70,145", "touch 97:60,100", "touch 117:90,130");
			Assert.Contains("斗士BOX\n20人\n好友最大数\n5人\n体力回复时间\n5:00\n体力最大值\n20个", o);
			Assert.Contains("校长室\nLv1/1 0徽章", o);
			Assert.Contains("校长室\n学费\n/h\n校长的房间。", o);
		}

		// 学校 refusal: a room whose price is more than the badges (research points).
		[Fact]
		public void SchoolRoomRefusedWithoutBadges()
		{
			string o = Play(false, 4, "frames 157", "touch 57:110,110", "touch 77:70,145", "touch 97:60,160", "touch 117:90,130");
			Assert.Contains("教室\nLv1/5 100徽章", o);
			Assert.Contains("斗士徽章不够", o);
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

		// 宝箱: the video box goes to the ad stand-in.
		[Fact]
		public void VideoBoxShowsTheAd()
		{
			string o = Play(false, 5, "frames 97", "touch 57:130,255");
			Assert.Contains("动画宝箱", o);
			Assert.Contains("InterstitialAd.Show YOUR_AD_UNIT_ID", o);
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

		// 斗士 > 查看斗士BOX: the box, then a fighter's details.
		[Fact]
		public void FighterBoxShowsTheFighter()
		{
			string o = Play(false, 1, "frames 117", "key 47:DOWN", "key 50:DOWN", "key 53:DOWN", "key 56:DOWN", "key 62:SELECT", "key 87:SELECT");
			Assert.Contains("斗士BOX", o);
			Assert.Contains("斗士情报\n阿勇", o);
		}

		// 斗士 refusals: the only fighter can't be sold; fusing needs a fighter to fuse; the team's fighter can't teach an ability.
		[Fact]
		public void FighterSellFuseAndTeachingRefused()
		{
			string learn = Play(false, 1, "frames 157", "key 47:DOWN", "key 62:SELECT", "key 87:SELECT", "touch 117:130,120", "key 142:SELECT");
			Assert.Contains("学习能力\n阿勇\n+\n学习", learn);
			Assert.Contains("出击的斗士\n无法选择。", learn);
			Assert.Contains("无法出售。", Play(false, 1, "frames 117", "key 47:DOWN", "key 50:DOWN", "key 53:DOWN", "key 62:SELECT", "key 87:SELECT", "key 97:SELECT"));
			string o = Play(false, 1, "frames 137", "key 62:SELECT", "key 87:SELECT", "touch 117:130,150");
			Assert.Contains("强化斗士\n阿勇", o);
			Assert.Contains("请选择斗士。", o);
		}
	}

	// The treasure box prices (J10), in-process: 500 tickets a fighter box, 300 an item box, 50 less on Sunday.
	[Collection("InProcessGame")]
	public class BaseJobsRuleTests : IClassFixture<GameBoot>
	{
		[Fact]
		public void BoxesCost50TicketsLessOnSunday()
		{
			AppData a = AppData.GetInstance();
			Takarabako chara = new Takarabako(a.characters_[0]), item = new Takarabako(a.stageItemData_[0]);
			try
			{
				for (int d = 0; d < 7; d++)
				{
					java.lang.JSystem.ClockOffset = d * 86400000L;
					int less = a.GetDayOfWeek() == 1 ? 50 : 0;
					Assert.Equal(new[] { 500 - less, 300 - less }, new[] { chara.GetTicket(), item.GetTicket() });
				}
			}
			finally
			{
				java.lang.JSystem.ClockOffset = 0;
			}
		}
	}
}
