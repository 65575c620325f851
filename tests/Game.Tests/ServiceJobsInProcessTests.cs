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
	// Jobs that need a test's own setting (the debug keys and save button, a purchase that completes, a score of its own): each
	// boots a new game in this process on its own save folder, driven through host.GameHost, and puts back every setting it
	// flips; the saves it leaves are then started again through the host. The game's static state is not all reset by a
	// second boot, so steps wait for screens rather than count them.
	[Collection("InProcessGame")]
	public class ServiceJobsInProcessTests : IDisposable
	{
		GameHost host_;
		readonly string save_ = HostRun.NewSave();
		readonly long clock_ = java.lang.JSystem.ClockOffset;

		// The game ends (its forms finish and save into this test's folder), the device's clock is put back, the folder deleted.
		public void Dispose()
		{
			if (host_ != null) form.FormManager.GetInstance().RemoveAllForms();
			java.lang.JSystem.ClockOffset = clock_;
			Directory.Delete(Path.GetDirectoryName(save_), true);
		}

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

		void Select(int times)
		{
			for (int i = 0; i < times; i++) Key("SELECT");
		}

		// A new game of 阿勇 named 小明 on the runs' day, up to the hub. The service an earlier boot in this process logged in is
		// not carried into this install (the boot would save its data as this one's).
		AppData NewGame()
		{
			GameHost.SetDate(DateTime.Parse(HostRun.DAY));
			kairo.unity.system.KairoBase.GetInstance()?.Reboot();
			host_ = new GameHost(save_, Path.Combine(AppContext.BaseDirectory, "res"));
			WaitFor("同意开始游戏");
			Touch(100, 180);
			WaitFor("官方网站");
			Select(2);
			host_.Text("小明");
			Touch(140, 175);
			Touch(140, 203, 30);
			return AppData.GetInstance();
		}

		// 商店 > 点券商店: past the talks to the list, or to the report of what was bought
		void TicketShop()
		{
			Touch(120, 145);
			Key("SELECT");
			SelectWhile("SubForm:0");
			host_.Run(40);
		}

		// Out of the ticket shop, then into it again: what was bought is given.
		void TicketShopAgain()
		{
			Key("SOFT2");
			SelectWhile("SubForm:0");
			Key("SELECT");
			SelectWhile("SubForm:0");
			host_.Run(40);
		}

		// The next start of the save, to its hub.
		string Restart()
		{
			return HostRun.Run(save_, "frames 210", "key 2:SELECT", "key 200:SELECT");
		}

		// The pass: the test's own gift (a shop code; the server refuses it from gifts.txt) turns the ads off; the game is quit
		// in the shop. The next day's start gives one login bonus, saved at once: quit then and started again that day, none.
		[Fact]
		public void ThePassGivenByTheTestGivesTheLoginBonusOnceADay()
		{
			AppData a = NewGame();
			TicketShop();
			try
			{
				server.GameServer.TestNextGift = "item_on";
				host_.Text("ANY");
				Key("SOFT1", 40);
				Select(2);
			}
			finally
			{
				server.GameServer.TestNextGift = null;
			}
			Assert.Contains("斗士通行证\n有效了！", Screen);
			Assert.True(a.IsAdmobOff());
			// the next day: one bonus (the hub checks once the day is current), then the run ends
			string o = HostRun.Run(save_, "frames 210", "clock 1:86400", "key 2:SELECT", "key 200:SELECT");
			Assert.Contains("[ad] AdMobView banner off", o);
			Assert.Contains("得到了50点券", o);
			Assert.DoesNotContain("点券 100", o);
			// that day again: the bonus was saved when given
			o = HostRun.Run(save_, "frames 210", "clock 1:86400", "key 2:SELECT", "key 200:SELECT");
			Assert.Contains("点券 50", o);
			Assert.DoesNotContain("得到了50点券", o);
		}

		// Key 0 in a menu opens the debug menu; RIGHT on 资金 adds 10000; closing the menu saves.
		[Fact]
		public void DebugMenuCheatAddsMoneyThatTheNextStartHas()
		{
			AppData a = NewGame();
			Config.DEBUG_CMD_DEV = true;
			try
			{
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
			Assert.Contains("金钱 10,000", Restart());
		}

		// The manual save (SubForm 5) is the developer's "save" button, drawn with Config.DEBUG; the next start has what it saved.
		[Fact]
		public void ManualSaveButtonSavesTheGame()
		{
			NewGame().AddMoney(500);
			Config.DEBUG = true;
			surface.GamePad.debugButtonMode_ = 1;
			try
			{
				host_.Run(1);
				Touch(228, 36);
			}
			finally
			{
				Config.DEBUG = false;
				surface.GamePad.debugButtonMode_ = 0;
			}
			Assert.Contains("游戏保存完成", Screen);
			Assert.Contains("金钱 500", Restart());
		}

		// A purchase the test completes; its 200 tickets come with the report when the shop opens again, in the coin log and
		// the purchase log (the shop's DEBUG key); a pack that would pass 99999 tickets is not sold.
		[Fact]
		public void CompletedTicketPurchaseGivesTheTicketsLogsThemAndKeepsTheCap()
		{
			AppData a = NewGame();
			TicketShop();
			try
			{
				GooglePlay.GooglePlayBilling.TestCompleteNextPurchase = true;
				Key("SELECT", 30);
				Assert.Equal(0, a.GetMedal());
				TicketShopAgain();
				Assert.Contains("券200张\n报告\n道具顺利送达", Screen);
				Key("SELECT");
				Assert.Equal(200, a.GetMedal());
				CoinLogRecord log = MyCoin.GetInstance().logs_[0];
				Assert.Equal(new object[] { "商店", 0, 200 }, new object[] { MyCoin.LOGTYPENAMES[log.Type.Get()], log.Before.Get(), log.After.Get() });
				Config.DEBUG = true;
				Key("#");
				Config.DEBUG = false;
				string purchases = host_.Dialogs[host_.Dialogs.Count - 1];
				Assert.StartsWith("过去的购买记录: ", purchases);
				Assert.Contains("ticket_200_case0", purchases);
				a.AddMedal(99700, 0);
				GooglePlay.GooglePlayBilling.TestCompleteNextPurchase = true;
				Key("SELECT");
				Assert.Contains("点券超过了上限99,999张。", Screen);
				Assert.True(GooglePlay.GooglePlayBilling.TestCompleteNextPurchase);
			}
			finally
			{
				Config.DEBUG = false;
				GooglePlay.GooglePlayBilling.TestCompleteNextPurchase = false;
			}
		}

		// The subscription (the 7th line), bought, is given when the shop opens again: the ads go off, and the next start asks for
		// none. The store's subscription is given up after, so that later boots in this process have none.
		[Fact]
		public void CompletedSubscriptionTurnsTheAdsOff()
		{
			AppData a = NewGame();
			TicketShop();
			try
			{
				for (int i = 0; i < 6; i++) Key("DOWN");
				GooglePlay.GooglePlayBilling.TestCompleteNextPurchase = true;
				Select(2);
				TicketShopAgain();
				Key("SELECT");
				Assert.True(a.IsAdmobOff());
				Key("SELECT");
			}
			finally
			{
				GooglePlay.GooglePlayBilling.TestCompleteNextPurchase = false;
				foreach (string[] p in GooglePlay.GooglePlayBilling.GetPurchases())
					GooglePlay.GooglePlayBilling.ConsumePurchase(System.Text.Json.JsonDocument.Parse(p[0]).RootElement.GetProperty("purchaseToken").GetString());
			}
			string o = Restart();
			Assert.Contains("[ad] AdMobView banner off", o);
			Assert.DoesNotContain("InterstitialAd", o);
		}

		// 800 tickets for the box expansion; the balance falls and the coin log has it.
		[Fact]
		public void SpendingTicketsIsLogged()
		{
			AppData a = NewGame();
			a.AddMedal(1000, 0);
			Touch(120, 145);
			Key("DOWN");
			Key("DOWN");
			Select(2);
			Assert.Equal(200, a.GetMedal());
			CoinLogRecord log = MyCoin.GetInstance().logs_[0];
			Assert.Equal(new object[] { "游戏", 1000, 200 }, new object[] { MyCoin.LOGTYPENAMES[log.Type.Get()], log.Before.Get(), log.After.Get() });
		}

		// A score of its own (no present code keeps one) is registered; the rank the server gives is shown.
		[Fact]
		public void RankingRegistersTheScore()
		{
			NewGame().SetHighScore(1234);
			Touch(120, 265);
			Key("SELECT");
			Assert.Contains("1名/1名", Screen);
			Assert.Equal("1234", File.ReadAllLines(HostRun.Server(save_, "scores.txt"))[0].Split('\t')[2]);
		}
	}
}
