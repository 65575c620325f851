using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using Xunit;

namespace Game.Tests
{
	// The base services from the hub (form.GameForm), through the host: shops, settings, texts, saves, the login bonus.
	public class BaseServicesTests
	{
		// 商店 > 点券商店, a shop code of the server stand-in (购物代码), back at the shop menu by frame 680.
		static readonly string[] GIFT = {
			"touch 300:120,145", "key 340:SELECT", "key 400:SELECT", "key 450:SELECT", "key 500:SELECT",
			"key 560:SOFT1", "text GIFT1", "key 620:SELECT", "key 640:SOFT2", "key 680:SELECT",
		};
		// A new game whose first stage (商店街入口, no helper) is fought with SELECTs and taps; back on the hub by 2550 with
		// 17/20 stamina and the money of the clear. Then the lines, with the gift in the server stand-in.
		static string AfterAStage(string gift, params string[] lines)
		{
			return HostRun.Run(HostRun.Gift(HostRun.NewSave(), gift), HostRun.NewGame("勇者").Append("touch 170:120,105").Concat(HostRun.STAGE)
				.Append("key 2510:SOFT2").Append("key 2530:SOFT2").Concat(HostRun.Fight(330, 2520)).Concat(lines).ToArray());
		}

		// A new game (up by 150); with a gift the server gives it (GIFT runs), else the hub's menu `menu` opens at 300. Then the lines.
		static string Play(string save, string gift, int menu, params string[] lines)
		{
			List<string> s = new List<string>(HostRun.NewGame("测试"));
			if (gift != null) s.AddRange(GIFT);
			else s.Add("touch 300:120," + (menu == 0 ? 96 : 105 + menu * 20));
			s.AddRange(lines);
			return HostRun.Run(HostRun.Gift(save, gift), s.ToArray());
		}

		// The keys, one every 20 frames after the frame.
		static string Keys(int frame, params string[] keys)
		{
			List<string> s = new List<string>();
			foreach (string k in keys) s.Add("key " + (frame += 20) + ":" + k);
			return string.Join("\n", s);
		}

		// 商店 > 点券商店 after a shop code's tickets: the ticket count opens 券的购买状况 (none bought), RIGHT its log.
		[Fact]
		public void TicketCountOpensTheTicketHistory()
		{
			string o = HostRun.Run(HostRun.Gift(HostRun.NewSave(), "ticket_2000"), HostRun.NewGame("测试").Concat(GIFT.Take(8))
				.Concat(new[] { "touch 640:200,10", "key 700:RIGHT", "frames 720" }).ToArray());
			Assert.Contains("券的购买状况\n没有购买过券", o);
			Assert.Contains("券的增减状况   最近50件", o);
			Assert.Contains("0⇒2000", o);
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

		// 商店 after a stage: 体力回复 fills the stamina for 100 tickets (a shop code's); 道具商店 sells for the money.
		[Fact]
		public void StaminaRecoveryAndItemShopAfterAStage()
		{
			string o = AfterAStage("ticket_1000", "frames 3220", string.Join("\n", GIFT.Select(l => HostRun.Shift(l, 2250))), "key 2950:DOWN",
				Keys(2950, "SELECT", "SELECT", "SELECT", "DOWN", "DOWN", "SELECT", "SELECT", "SELECT", "SELECT", "SELECT"));
			Assert.Contains("体力 17/20\n点券 1000", o);
			Assert.Contains("体力 20/20\n点券 900", o);
			Assert.Contains("本部的体力回满了！", o);
			long[] money = HostRun.Money(o).Distinct().ToArray();
			Assert.Equal(money[money.Length - 2] - 50, money[money.Length - 1]);
		}

		// 商店 refusals: the box without 800 tickets, stamina when full, the item shop without the money.
		[Fact]
		public void ShopsRefuseWhenShort()
		{
			string o = Play(HostRun.NewSave(), null, 2, "frames 720", Keys(320, "DOWN", "DOWN", "SELECT", "SELECT", "RIGHT", "SELECT", "RIGHT", "SELECT", "UP", "SELECT", "SELECT", "DOWN", "DOWN", "SELECT", "SELECT", "SELECT", "SELECT", "SELECT"));
			Assert.Contains("哎？券不够啊。", o);
			Assert.Contains("现在最多能容纳20个。", o);
			Assert.Contains("体力满了", o);
			Assert.Contains("回复药", o);
			Assert.Contains("钱不够。", o);
		}

		// 商店 > 回收商店 ×3 > 换斗士: the new game's three 回复药 are traded for a fighter (阿勇) and are gone.
		[Fact]
		public void RecycleShopTradesItemsForAFighter()
		{
			string o = Play(HostRun.NewSave(), null, 2, "frames 730", Keys(320, "DOWN", "DOWN", "DOWN", "DOWN", "SELECT", "SELECT", "SELECT", "RIGHT", "RIGHT", "RIGHT"),
				"touch 600:140,255", "key 630:SELECT", "key 680:SELECT", "key 720:SELECT");
			Assert.Contains("回复药 3/3\n-\n+\n交换 3/3", o);
			Assert.Contains("新斗士GET!!", o);
			Assert.Contains("交换的道具\n-\n+\n交换 0/3", o);
		}

		// 回收商店 refusals: ×5 with three 回复药 can't be traded; 用斗士换 asks for five fighters of ★3.5 and up.
		[Fact]
		public void RecycleShopRefusesWhenShort()
		{
			string o = Play(HostRun.NewSave(), null, 2, "frames 670", Keys(320, "DOWN", "DOWN", "DOWN", "DOWN", "SELECT"), "touch 450:120,104",
				Keys(460, "SELECT", "RIGHT", "RIGHT", "RIGHT", "RIGHT"), "touch 580:140,255", "key 600:SOFT2", "touch 630:195,250", "key 650:SELECT");
			Assert.Contains("回复药 3/3\n-\n+\n交换 3/5", o);
			Assert.DoesNotContain("要交换吗？", o);
			Assert.Contains("请再选择★3.5以上 5个人", o);
		}

		// 其他 > 设定: picture quality (the game save), BGM and SE volume (the system save) are there on the next start.
		[Fact]
		public void SettingsAreKeptInTheSaves()
		{
			string save = HostRun.NewSave();
			string o = Play(save, null, 3, "frames 600", Keys(320, "DOWN", "DOWN", "SELECT", "RIGHT", "DOWN", "RIGHT", "DOWN", "LEFT", "SOFT2", "SOFT2"));
			Assert.Contains("[app] resolution 50%", o);
			Assert.DoesNotContain("得到了50点券", o);
			// the title to the hub (at the saved quality), with or without the house ad first; 其他 > 设定, quality changed again
			o = HostRun.Run(save, "frames 300", "key 3:SELECT", "touch 40:200,30", "key 80:SELECT", "touch 150:120,165", Keys(170, "DOWN", "DOWN", "SELECT", "RIGHT"));
			Assert.Contains("[app] resolution 50%", o);
			Assert.Contains("BG\n4\n音效\n2\n", o);
			Assert.Contains("[app] resolution 100%", o);
		}

		// 其他 > 玩法 by touch: the pages of manual.txt by its arrows (right round to 1/4, left from 1/4 to the credits), a touch
		// elsewhere closes it.
		[Fact]
		public void ManualShowsThePagesOfItsTable()
		{
			string o = Play(HostRun.NewSave(), null, 3, "touch 330:120,145", "touch 370:200,60", "touch 390:200,60", "touch 410:200,60",
				"touch 430:200,60", "touch 450:60,60", "touch 470:120,200", "frames 480");
			string pages = string.Concat(Regex.Matches(o, "玩法　(\\d)/4").Select(m => m.Groups[1].Value));
			Assert.Equal("123414", Regex.Replace(pages, "(.)\\1+", "$1"));
			Assert.DoesNotContain("玩法　", o.Substring(o.LastIndexOf("== frame")));
			Assert.Contains("玩法　1/4\n欢迎来到放学后格斗俱乐部！\n培养斗士，去各地出击吧。", o);
			Assert.Contains("玩法　3/4\n【团体战】", o);
			Assert.Contains("玩法　4/4\n放学后斗士俱乐部", o);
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

		// An event scene: the clear of 商店街入口 runs event 300 (its term met) on the next sortie: evtmsgs.txt's text.
		[Fact]
		public void MapClearsEventShowsItsScene()
		{
			string o = AfterAStage("", "frames 2720", "touch 2550:120,96", "touch 2570:120,100", "touch 2590:80,250", "key 2610:SOFT2", "touch 2630:80,250");
			Assert.Contains("体力 14/20", o);
			Assert.Contains("地图出现了！", o);
		}
	}
}
