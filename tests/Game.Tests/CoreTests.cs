using System;
using System.IO;
using data;
using main;
using Xunit;

namespace Game.Tests
{
	// In-process test classes share the game's static state: none of them runs in parallel with another.
	[CollectionDefinition("InProcessGame", DisableParallelization = true)]
	public class InProcessGame { }

	// Boots the game in this process to the title (the boot loads the tables from res/), on a new save folder.
	public class GameBoot
	{
		public GameBoot()
		{
			host.GameHost.SetDate(DateTime.Parse(HostRun.DAY));
			new host.GameHost(HostRun.NewSave(), Path.Combine(AppContext.BaseDirectory, "res")).Run(60);
		}
	}

	// The tables, the saves and the script executor of the game's core (AppData), in-process.
	[Collection("InProcessGame")]
	public class CoreTests : IClassFixture<GameBoot>
	{
		static AppData A { get { return AppData.GetInstance(); } }

		[Fact]
		public void TableLinesAndScriptsGiveTheFieldsTheGameUses()
		{
			// map.txt 0: 商店街入口, group 0, type 0, stamina 3, level 1, ..., clear "ITEM,3", second -1, stages "0,1", ..., rare "4", flag 1
			MapData m = A.mapData_[0];
			Assert.Equal(new object[] { "商店街入口", 0, 1, -1, 1 }, new object[] { m.name_, m.mapgroup_, m.level_, m.second_, m.flag_ });
			Assert.Equal(new[] { 0, 1 }, m.stage_);
			Assert.Equal(new[] { new[] { AppData.SCR_ITEM, 3 } }, m.clearScript_);
			Assert.Empty(m.termsScript_);
			// charas.txt 0: 阿勇, star 1, element 0, seb 100, params "Lv1,Lv max" pairs, no drop, flag 7 (new-game leader)
			Character c = A.characters_[0];
			Assert.Equal(new object[] { "阿勇", 1, 0, 100, 7 }, new object[] { c.name_, c.star_, c.element_, c.seb_, c.flag_ });
			Assert.Equal(new[] { 100, 400 }, c.param_[Character.PARAM_HP]);
			Assert.Empty(c.dropReward_);
			Assert.True(c.Check(2));
			// events.txt 300: terms IF_MAP_CLEAR,0, script SCENE,1;MONEY,100
			Assert.Equal(new[] { new[] { AppData.SCR_TERM_MAP_CLEAR, 0 } }, A.eventData_[300].termsScript_);
			Assert.Equal(new[] { new[] { AppData.SCR_SCENE, 1 }, new[] { AppData.SCR_MONEY, 100 } }, A.eventData_[300].script_);
		}

		[Fact]
		public void NewGameSavedAndLoadedBackKeepsNameMoneyStaminaAndTheSystemSave()
		{
			A.NewGame(0, "小明");
			A.AddMoney(1234);
			A.SubStamina(2);
			int stamina = A.GetStamina();
			A.sysSave_.ints[3] = 2;
			A.sysSave_.lngs[0] = 99999L;
			A.SaveGame(false);
			A.SaveSystem();
			A.NewGame(1, "x");
			A.InitSystemSaveData();
			Assert.True(A.LoadSystem(null));
			A.LoadGame(0);
			Assert.Equal(new object[] { "小明", 1234L, stamina }, new object[] { (string)A.save_.strs[0], A.GetMoney(), A.GetStamina() });
			Assert.Equal(new object[] { 2, 99999L, "小明", 0 }, new object[] { (int)A.sysSave_.ints[3], (long)A.sysSave_.lngs[0], (string)A.sysSave_.strs[2], (int)A.sysSave_.ints[7] });
		}

		[Fact]
		public void ScriptCommandsChangeTheSaveAsTheySay()
		{
			A.NewGame(0, "小明");
			A.SubStamina(5);
			int stamina = A.GetStamina(), medal = A.GetMedal(), stock = A.stageItemData_[3].GetStock(), residents = A.residents_.Size();
			// EVENT,300 runs events.txt 300 (SCENE,1;MONEY,100); a condition that fails stops the script
			A.ExecuteScript(EventData.ReadScript("MONEY,500;RESEARCH_POINT,7;MEDAL,3;STAMINA,2;SAVE_SET,30,9;SAVE_ADD,30,2;ITEM,3,2;CHARA,1;EVENT,300;IF_EVENT,300;MONEY,20;IF_NOT_EVENT,300;MONEY,1"));
			Assert.Equal(new object[] { 620L, 7, medal + 3, stamina + 2, 11 }, new object[] { A.GetMoney(), A.GetResearchPoint(), A.GetMedal(), A.GetStamina(), (int)A.save_.ints[30] });
			Assert.Equal(stock + 2, A.stageItemData_[3].GetStock());
			Assert.Equal(residents + 1, A.residents_.Size());
			Assert.Equal(1, A.residents_.LastElement().GetCharacter().id_);
		}
	}
}
