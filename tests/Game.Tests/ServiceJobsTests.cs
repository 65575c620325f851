using System;
using System.IO;
using System.Linq;
using Xunit;

namespace Game.Tests
{
	// Jobs that reach outside services, through the host and the stand-ins: friends, the ticket shop, ranking, ads.
	public class ServiceJobsTests
	{
		// A new game named `name` to the hub, 其他 opened and closed (saved), by frame 170; then the lines.
		static string New(string save, string name, params string[] lines)
		{
			return HostRun.Run(save, HostRun.NewGame(name).Concat(new[] { "touch 150:120,165", "key 160:SOFT2" }).Concat(lines).ToArray());
		}

		// A saved game from the title to the hub by frame 205 (a house ad, if any, is closed first).
		static string Again(string save, params string[] lines)
		{
			return HostRun.Run(save, new[] { "key 2:SELECT", "key 200:SELECT" }.Concat(lines).ToArray());
		}

		static string FriendId(string save, string name)
		{
			return File.ReadAllLines(HostRun.Server(save, "users.txt")).Select(l => l.Split('\t')).First(u => u[2] == name)[1];
		}

		// 好友: 小红 finds 小明 at random and applies; 小明 approves, picks her as a helper (56) and in the battle gets
		// the new-friend bonus and the play-time bonus (her 45 minutes on the server); after the win he declines to register
		// her (59, 否) and 好友一览 stays empty.
		[Fact]
		public void FriendAppliedApprovedPickedAsHelperGivesTheBonuses()
		{
			string a = HostRun.NewSave(), b = Path.Combine(Path.GetDirectoryName(a), "b");
			New(a, "小明", "frames 170");
			string o = New(b, "小红", "frames 300", "touch 200:120,165", "key 220:SELECT", "key 240:DOWN", "key 245:DOWN", "key 250:SELECT", "key 270:SELECT");
			Assert.Contains("向「小明」\n发送好友申请吗？", o);
			Assert.Contains("已发送好友申请。", o);
			string users = HostRun.Server(a, "users.txt");
			File.WriteAllLines(users, File.ReadAllLines(users).Select(l => l.Replace("\t小红\t0\t", "\t小红\t45\t")));
			o = Again(a, new[] { "frames 1450", "touch 250:120,165", "key 270:SELECT", "key 290:SELECT", "key 310:SELECT", "key 330:SELECT", "key 340:SOFT2", "key 350:SOFT2",
				"touch 370:120,96", "key 390:SELECT", "touch 410:80,250", "key 430:SELECT", "touch 450:80,250", "key 500:SELECT" }
				.Concat(HostRun.Fight(510, 1265)).Concat(new[] { "touch 1280:180,125", "touch 1400:120,125", "touch 1420:120,217" }).ToArray());
			Assert.Contains("「小红」\n发来了好友申请。", o);
			Assert.Contains("和「小红」成为了好友。", o);
			Assert.Contains("旋风腿\nMP\n旋风腿\nMP", o);
			Assert.Contains("新好友奖励\n获得了7张券", o);
			Assert.Contains("好友游戏时间奖励\n获得了1张券", o);
			Assert.Contains("登录好友\n小红", o);
			Assert.Contains("排名\n好友一览\n关闭", o);
		}

		// 好友: 小红 applies to 小明's id; 小明 refuses and the request is gone from the server.
		[Fact]
		public void FriendSearchedByIdAndRefused()
		{
			string a = HostRun.NewSave(), b = Path.Combine(Path.GetDirectoryName(a), "b");
			New(a, "小明", "frames 170");
			string o = New(b, "小红", "frames 300", "touch 200:120,165", "key 220:SELECT", "key 240:DOWN", "key 250:SELECT", "text " + FriendId(a, "小明"), "key 270:SELECT");
			Assert.Contains("向「小明」\n发送好友申请吗？", o);
			o = Again(a, "frames 340", "touch 250:120,165", "key 270:SELECT", "key 290:SELECT", "key 300:RIGHT", "key 310:SELECT");
			Assert.Contains("好友申请 (1)", o);
			Assert.Contains("好友申请 (0)", o);
			Assert.Empty(File.ReadAllText(HostRun.Server(a, "rel.txt")).Trim());
		}

		// 好友一览: 小明, a friend of 小红 on the server, takes her as a helper (56), wins and registers her (59, SELECT); the list
		// (57, 斗士 item 5) shows her, her info (60) says farewell, and the list is empty then and at the next start.
		[Fact]
		public void FriendListShowsTheRegisteredHelperAndFarewellRemovesThem()
		{
			string save = HostRun.NewSave();
			New(save, "小明", "frames 170");
			File.AppendAllText(HostRun.Server(save, "users.txt"), "u2\t222222222\t小红\t0\trank=1&chara=0&level=1&skill=2&nouryoku=1%260\t0\n");
			File.WriteAllText(HostRun.Server(save, "rel.txt"), FriendId(save, "小明") + "\t222222222\t3\n");
			// 出击 → 商店街 → 商店街入口 → 出动 → 小红 → 出动; SELECT and a tap on the field take the battle, the result and 59
			Again(save, new[] { "frames 3000", "touch 220:120,96", "key 240:SELECT", "touch 260:80,250", "touch 280:120,74", "touch 295:80,250" }.Concat(HostRun.Fight(300, 3000)).ToArray());
			string o = Again(save, "frames 360", "touch 220:120,125", "touch 240:120,217", "touch 260:120,74", "touch 280:80,250", "touch 300:100,193", "key 320:SOFT2", "key 340:SOFT2");
			Assert.Contains("排名\n好友一览\n小红", o);
			Assert.Contains("要告别吗？", o);
			Assert.Contains("排名\n好友一览\n关闭", o);
			Assert.Contains("排名\n好友一览\n关闭", Again(save, "frames 260", "touch 220:120,125", "touch 240:120,217"));
		}

		// 点券商店: the packs and the subscription are listed; a purchase ends unpaid at the billing stand-in, no tickets.
		[Fact]
		public void ShopPurchaseEndsUnpaidWithoutTickets()
		{
			string o = New(HostRun.NewSave(), "小明", "frames 330", "touch 200:120,145", "key 220:SELECT", "key 250:SELECT", "key 270:SELECT", "key 290:SELECT", "key 310:SELECT");
			Assert.Contains(string.Concat(Enumerable.Repeat("张\n查看价格\n", 6)) + "斗士通行证\n查看价格", o);
			Assert.Contains("[billing] purchase ticket_200_case0: unpaid", o);
			Assert.DoesNotContain("点券 200", o);
		}

		// 购物代码: the server's code for the pass is refused (only billing gives it); its code for tickets gives them.
		[Fact]
		public void ShopCodeRefusedThenGiven()
		{
			string save = HostRun.NewSave();
			File.WriteAllText(HostRun.Server(save, "gifts.txt"), "GIFT100\tticket_100\nPASS1\titem_on\n");
			string o = New(save, "小明", "frames 440", "touch 200:120,145", "key 220:SELECT", "key 250:SELECT", "key 270:SELECT", "key 290:SELECT",
				"key 320:SOFT1", "text PASS1", "key 350:SELECT", "key 370:SOFT1", "text GIFT100", "key 400:SELECT", "key 420:SELECT");
			Assert.Contains("商店码不正确。", o);
			Assert.Contains("券100张\n报告\n道具顺利送达", o);
			Assert.Contains("点券 100", o);
		}

		// 排名: the weekly and all-time pages list what the server holds; with no score of its own nothing is registered.
		[Fact]
		public void RankingPagesListTheServersScores()
		{
			string save = HostRun.NewSave();
			File.WriteAllText(HostRun.Server(save, "users.txt"), "u1\t111111111\t阿强\t0\t\t0\nu2\t222222222\t阿花\t0\t\t0\n");
			File.WriteAllText(HostRun.Server(save, "scores.txt"), "0\tu1\t5000\t" + DateTimeOffset.UtcNow.ToUnixTimeMilliseconds() + "\n0\tu2\t7000\t1000\n");
			string o = New(save, "小明", "frames 330", "touch 200:120,265", "key 220:SELECT", "key 240:SELECT", "key 260:DOWN", "key 270:SELECT", "key 280:SELECT",
				"key 300:SOFT2", "key 305:DOWN", "key 310:SELECT");
			Assert.Contains("OP无法登录。", o);
			Assert.Contains("最近一周的排名\n1名\n阿强\n5,000P\n", o);
			Assert.Contains("1名\n阿花\n7,000P\n2名\n阿强\n5,000P", o);
			Assert.Equal(2, File.ReadAllLines(HostRun.Server(save, "scores.txt")).Length);
		}

		// 广告: without the subscription the ad stand-in is asked for the banner and, from the second start, the interstitial
		// (unless the house ad took that start; it does not show twice running).
		[Fact]
		public void AdsAreAskedWithoutTheSubscription()
		{
			string save = HostRun.NewSave();
			string o = New(save, "小明", "frames 170");
			Assert.Contains("[ad] AdMobView banner on", o);
			Assert.DoesNotContain("InterstitialAd", o);
			o = Again(save, "frames 20") + Again(save, "frames 20");
			Assert.Contains("[ad] InterstitialAd.Show YOUR_INTERSTITIAL_AD_UNIT_ID", o);
		}
	}
}
