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

	// Boots the game in this process to the title (the boot loads the tables from res/), on a new save folder, on the runs' day;
	// after, the game ends, the device's clock is put back and the folder deleted.
	public class GameBoot : IDisposable
	{
		readonly long clock_ = java.lang.JSystem.ClockOffset;
		readonly string save_ = HostRun.NewSave();

		public GameBoot()
		{
			host.GameHost.SetDate(DateTime.Parse(HostRun.DAY));
			new host.GameHost(save_, Path.Combine(AppContext.BaseDirectory, "res")).Run(60);
		}

		public void Dispose()
		{
			form.FormManager.GetInstance().RemoveAllForms();
			java.lang.JSystem.ClockOffset = clock_;
			Directory.Delete(Path.GetDirectoryName(save_), true);
		}
	}

	// The script executor of the game's core (AppData), in-process.
	[Collection("InProcessGame")]
	public class CoreTests : IClassFixture<GameBoot>
	{
		static AppData A { get { return AppData.GetInstance(); } }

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
