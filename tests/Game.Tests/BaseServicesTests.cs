using System.Collections.Generic;
using System.IO;
using Xunit;

namespace Game.Tests
{
	// The base services from the hub (form.GameForm), through the host: shops, settings, texts, saves, the login bonus.
	public class BaseServicesTests
	{
		// A new game up to the hub (terms, title, name): up by frame 264.
		static readonly string[] NEW_GAME = { "touch 30:100,180", "key 150:SELECT", "key 200:SELECT", "touch 230:140,175", "touch 260:140,200", "text 测试" };
		// 商店 > 点券商店, a shop code of the server stand-in (购物代码), back at the shop menu by frame 680.
		static readonly string[] GIFT = {
			"touch 300:120,145", "key 340:SELECT", "key 400:SELECT", "key 450:SELECT", "key 500:SELECT",
			"key 560:SOFT1", "text GIFT1", "key 620:SELECT", "key 640:SOFT2", "key 680:SELECT",
		};
		// A saved game from the title to the hub (up by frame 150), whether the house ad shows first or not.
		static readonly string[] CONTINUE = { "key 3:SELECT", "touch 40:200,30", "key 80:SELECT" };

		// A new game; with a gift the server gives it (GIFT runs), else the hub's menu `menu` opens at 300. Then the lines.
		static string Play(string save, string gift, int menu, params string[] lines)
		{
			List<string> s = new List<string>(NEW_GAME);
			if (gift != null)
			{
				File.WriteAllText(Path.Combine(Directory.CreateDirectory(Path.Combine(Path.GetDirectoryName(save), "server")).FullName, "gifts.txt"), "GIFT1\t" + gift + "\n");
				s.AddRange(GIFT);
			}
			else s.Add("touch 300:120," + (menu == 0 ? 96 : 105 + menu * 20));
			s.AddRange(lines);
			return HostRun.Run(save, s.ToArray());
		}

		static string Keys(int frame, params string[] keys)
		{
			List<string> s = new List<string>();
			foreach (string k in keys) s.Add("key " + (frame += 20) + ":" + k);
			return string.Join("\n", s);
		}

		// 商店 > 扩张斗士BOX: 800 tickets for six more places.
		[Fact]
		public void BoxExpansionSpends800TicketsForSixPlaces()
		{
			string o = Play(HostRun.NewSave(), "ticket_1000", 2, "frames 900", Keys(700, "DOWN", "DOWN", "SELECT", "SELECT", "SELECT", "SELECT"));
			Assert.Contains("点券 1000", o);
			Assert.Contains("斗士BOX扩张了！", o);
			Assert.Contains("点券 200", o);
			Assert.Contains("现在最多能容纳26个。", o);
		}

		// 商店 refusals: the box without 800 tickets, stamina when full, the item shop without the money.
		[Fact]
		public void ShopsRefuseWhenShort()
		{
			string save = HostRun.NewSave();
			string o = Play(save, null, 2, "frames 720", Keys(320, "DOWN", "DOWN", "SELECT", "SELECT", "RIGHT", "SELECT", "RIGHT", "SELECT", "UP", "SELECT", "SELECT", "DOWN", "DOWN", "SELECT", "SELECT", "SELECT", "SELECT", "SELECT"));
			Assert.Contains("哎？券不够啊。", o);
			Assert.Contains("现在最多能容纳20个。", o);
			Assert.Contains("体力满了", o);
			Assert.Contains("回复药", o);
			Assert.Contains("钱不够。", o);
		}

		// 其他 > 设定: picture quality (the game save), BGM and SE volume (the system save) are there on the next start.
		[Fact]
		public void SettingsAreKeptInTheSaves()
		{
			string save = HostRun.NewSave();
			string o = Play(save, null, 3, "frames 600", Keys(320, "DOWN", "DOWN", "SELECT", "RIGHT", "DOWN", "RIGHT", "DOWN", "LEFT", "SOFT2", "SOFT2"));
			Assert.Contains("[app] resolution 50%", o);
			Assert.DoesNotContain("得到了50点券", o);
			o = HostRun.Run(save, "frames 300", "key 3:SELECT", "touch 40:200,30", "key 80:SELECT", "touch 150:120,165", Keys(170, "DOWN", "DOWN", "SELECT", "RIGHT"));
			Assert.Contains("BG\n4\n音效\n2\n", o);
			Assert.Contains("[app] resolution 100%", o);
		}

		// 其他 > 玩法: the pages of manual.txt.
		[Fact]
		public void ManualShowsThePagesOfItsTable()
		{
			string o = Play(HostRun.NewSave(), null, 3, "frames 480", Keys(320, "DOWN", "DOWN", "DOWN", "SELECT", "RIGHT"));
			Assert.Contains("玩法　1/3\n欢迎来到放学后格斗俱乐部！\n培养斗士，去各地出击吧。", o);
			Assert.Contains("玩法　2/3\n【出击】", o);
		}

		// 商店 > 道具商店, the first time: event 29 shows a news and a talk of news.txt and talk.txt.
		[Fact]
		public void ItemShopsFirstVisitShowsNewsAndTalkOfTheirTables()
		{
			string o = Play(HostRun.NewSave(), null, 2, "frames 500", Keys(320, "DOWN", "DOWN", "DOWN", "SELECT", "SELECT", "SELECT"));
			Assert.Contains("欢迎\n感谢您游玩放学后格斗俱乐部！", o);
			Assert.Contains("先去出击吧！", o);
			Assert.Contains("加油！", o);
		}

		// The login bonus: a holder of the pass (here a gift of the server) gets it on the hub, which checks each frame, once a day.
		[Fact]
		public void LoginBonusIsGivenOnceADay()
		{
			string o = Play(HostRun.NewSave(), "item_on", 2, "frames 860", Keys(680, "SOFT2", "SELECT", "SOFT2", "SELECT", "SELECT"));
			Assert.Contains("斗士通行证\n有效了！", o);
			Assert.Contains("得到了50点券", o);
			Assert.DoesNotContain("点券 100", o);
		}
	}
}
