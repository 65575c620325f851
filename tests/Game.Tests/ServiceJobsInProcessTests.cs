using System;
using System.IO;
using host;
using kairo.common.cfg;
using main;
using system.coin;
using system.coin.ui;
using Xunit;

namespace Game.Tests
{
	// Jobs that need a test's own setting (the debug keys and save button, a purchase that completes, a score of its own): one boot
	// in this process, driven through host.GameHost; the saves it leaves are then started again through the host. The game's
	// static state is not all reset by a second boot (CoreTests boots too), so steps wait for screens rather than count them.
	[Collection("InProcessGame")]
	public class ServiceJobsInProcessTests
	{
		GameHost host_;

		string Screen { get { return string.Join("\n", host_.Strings); } }

		void Key(string key, int frames = 15)
		{
			int code;
			host_.Key(host_.FrameCount, GameHost.KEYS.TryGetValue(key, out code) ? code : int.Parse(key));
			host_.Run(frames);
		}

		void Touch(int x, int y, int frames = 15)
		{
			host_.Touch(host_.FrameCount, x, y);
			host_.Run(frames);
		}

		void WaitFor(string text)
		{
			for (int i = 0; i < 600 && !Screen.Contains(text); i++) host_.Run(1);
			host_.Run(10);
		}

		// SELECT while the top form is `top` (the shop keeper's talks, a bonus)
		void SelectWhile(string top)
		{
			for (int i = 0; i < 10 && host_.TopForm.ToString() == top; i++) Key("SELECT");
		}

		// 点券商店 from the shop menu: past the talks to the list, or to the report of what was bought
		void Shop()
		{
			Key("SELECT");
			SelectWhile("SubForm:0");
			host_.Run(40);
		}

		void Select(int times)
		{
			for (int i = 0; i < times; i++) Key("SELECT");
		}

		// The pass: the test's own gift (a shop code; the server refuses it from gifts.txt) turns the ads off; the game is quit
		// in the shop. The next day's start gives one login bonus, saved at once: quit then and started again that day, none.
		[Fact]
		public void ThePassGivenByTheTestGivesTheLoginBonusOnceADay()
		{
			string save = HostRun.NewSave();
			long clock = java.lang.JSystem.ClockOffset;
			GameHost.SetDate(DateTime.Parse(HostRun.DAY));
			try
			{
				host_ = new GameHost(save, Path.Combine(AppContext.BaseDirectory, "res"));
				WaitFor("同意开始游戏");
				Touch(100, 180);
				WaitFor("官方网站");
				Select(2);
				host_.Text("小明");
				Touch(140, 175);
				Touch(140, 203, 30);
				Touch(120, 145);
				Shop();
				server.GameServer.TestNextGift = "item_on";
				host_.Text("ANY");
				Key("SOFT1", 40);
				Select(2);
				Assert.Contains("斗士通行证\n有效了！", Screen);
				Assert.True(AppData.GetInstance().IsAdmobOff());
			}
			finally
			{
				server.GameServer.TestNextGift = null;
				java.lang.JSystem.ClockOffset = clock;
				// the next boot in this process starts without this game's forms (a menu saves when it ends) and service data
				form.FormManager.GetInstance().RemoveAllForms();
				system.BririlinService.GetInstance().Reboot();
			}
			// the next day: one bonus (the hub checks once the day is current), then the run ends
			string o = HostRun.Run(save, "frames 210", "clock 1:86400", "key 2:SELECT", "key 200:SELECT");
			Assert.Contains("[ad] AdMobView banner off", o);
			Assert.Contains("得到了50点券", o);
			Assert.DoesNotContain("点券 100", o);
			// that day again: the bonus was saved when given
			o = HostRun.Run(save, "frames 210", "clock 1:86400", "key 2:SELECT", "key 200:SELECT");
			Assert.Contains("点券 50", o);
			Assert.DoesNotContain("得到了50点券", o);
		}

		[Fact]
		public void DebugCheatPurchasesSpendingRankingAndTheAdsOffSubscription()
		{
			string save = HostRun.NewSave();
			AppData a;
			Config.DEBUG_CMD_DEV = true;
			try
			{
				host_ = new GameHost(save, Path.Combine(AppContext.BaseDirectory, "res"));
				WaitFor("同意开始游戏");
				Touch(100, 180);
				WaitFor("官方网站");
				Select(2);
				host_.Text("小明");
				Touch(140, 175);
				Touch(140, 203, 30);
				a = AppData.GetInstance();
				// J24: key 0 in a menu opens the debug menu; RIGHT on 资金 adds 10000; closing the menu saves
				Touch(120, 165);
				Key("0");
				Assert.IsType<form.DebugForm>(host_.TopForm);
				Key("DOWN");
				Key("RIGHT");
				Key("SOFT2");
				Key("SOFT2");
			}
			finally
			{
				Config.DEBUG_CMD_DEV = false;
			}
			Assert.Equal(10000L, a.GetMoney());
			// J22: the manual save (SubForm 5) is the developer's "save" button, drawn with Config.DEBUG
			Config.DEBUG = true;
			surface.GamePad.debugButtonMode_ = 1;
			host_.Run(1);
			Touch(228, 36);
			Config.DEBUG = false;
			surface.GamePad.debugButtonMode_ = 0;
			Assert.Contains("游戏保存完成", Screen);
			Key("SELECT");
			// J13: a purchase the test completes; its 200 tickets come with the report when the shop opens again, in the coin log
			Touch(120, 145);
			Shop();
			GooglePlay.GooglePlayBilling.TestCompleteNextPurchase = true;
			Key("SELECT", 30);
			Assert.Equal(0, a.GetMedal());
			Key("SOFT2");
			SelectWhile("SubForm:0");
			Shop();
			Assert.Contains("券200张\n报告\n道具顺利送达", Screen);
			Key("SELECT");
			Assert.Equal(200, a.GetMedal());
			CoinLogRecord log = MyCoin.GetInstance().logs_[0];
			Assert.Equal(new[] { MyCoin.LOGTYPE_SHOP, 0, 200 }, new[] { log.Type.Get(), log.Before.Get(), log.After.Get() });
			// the purchase log (the shop's DEBUG key)
			Config.DEBUG = true;
			Key("#");
			Config.DEBUG = false;
			Assert.Contains(host_.Dialogs, d => d.StartsWith("过去的购买记录: 1") && d.Contains("ticket_200_case0"));
			// the cap: a pack that would pass 99999 tickets is not sold
			a.AddMedal(99700, 0);
			GooglePlay.GooglePlayBilling.TestCompleteNextPurchase = true;
			Key("SELECT");
			Assert.Contains("点券超过了上限99,999张。", Screen);
			Assert.True(GooglePlay.GooglePlayBilling.TestCompleteNextPurchase);
			Key("SELECT");
			// the subscription (the 7th line): bought, then given when the shop opens again; the ads go off
			for (int i = 0; i < 6; i++) Key("DOWN");
			Select(2);
			Key("SOFT2");
			SelectWhile("SubForm:0");
			Shop();
			Key("SELECT");
			Assert.True(a.IsAdmobOff());
			Key("SELECT");
			// J14: 800 tickets for the box; the balance falls and the coin log has it
			Key("SOFT2");
			SelectWhile("SubForm:0");
			Key("DOWN");
			Key("DOWN");
			Select(2);
			Assert.Equal(99100, a.GetMedal());
			log = MyCoin.GetInstance().logs_[0];
			Assert.Equal(new[] { MyCoin.LOGTYPE_GAME, 99900, 99100 }, new[] { log.Type.Get(), log.Before.Get(), log.After.Get() });
			Key("SELECT");
			Key("SOFT2", 100);
			SelectWhile("SubForm:75");
			// J19: a score of its own (no present code keeps one) is registered; the rank the server gives is shown
			a.SetHighScore(1234);
			Touch(120, 265);
			Key("SELECT");
			Assert.Contains("1名/1名", Screen);
			Assert.Equal("1234", File.ReadAllLines(Path.Combine(Path.GetDirectoryName(save), "server", "scores.txt"))[0].Split('\t')[2]);
			// J26: the device's home key suspends the game (Main.OnSuspend dispatches the page views); it goes on after
			host_.Suspend();
			Assert.True(host_.Run(2));
			// the saves: the next start shows the cheat's money, and with the subscription asks for no ad
			string o = HostRun.Run(save, "frames 210", "key 2:SELECT", "key 200:SELECT");
			Assert.Contains("金钱 10,000", o);
			Assert.Contains("[ad] AdMobView banner off", o);
			Assert.DoesNotContain("InterstitialAd", o);
		}
	}
}
