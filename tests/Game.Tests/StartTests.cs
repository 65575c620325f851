using System;
using System.IO;
using System.IO.Compression;
using Xunit;

namespace Game.Tests
{
	// The start from main.Main through the boot and the terms to the title (the hub and a battle: BattleTests).
	public class StartTests
	{
		[Fact]
		public void FirstBootShowsTheTermsThenTheTitleAndTheSecondTheHouseAdThenTheTitle()
		{
			string save = HostRun.NewSave();
			string first = HostRun.Run(save, "frames 60", "touch 20:120,182", "touch 40:120,100");
			Assert.Contains("请阅读并同意用户守则。", first);
			Assert.Contains("存档转移", first);
			Assert.Matches("好友ID  [1-9][0-9,]+", first);
			string second = HostRun.Run(save, "frames 60", "touch 10:120,140", "touch 40:120,100");
			Assert.DoesNotContain("请阅读并同意用户守则。", second);
			Assert.Contains("[browser] ", second.Substring(second.IndexOf("推荐应用")));
			Assert.Contains("存档转移", second);
		}

		// A newer latest version on the server: the boot asks for the version-up, opens the store and ends.
		[Fact]
		public void ANewerVersionOnTheServerSendsToTheStore()
		{
			string save = HostRun.NewSave();
			File.WriteAllText(HostRun.Server(save, "version.txt"), "102");
			string output = HostRun.Run(save, "frames 60", "key 20:SELECT");
			Assert.Contains("进行版本升级。", output);
			Assert.Contains("[browser] market://details?id=", output);
			Assert.Contains("== terminated", output);
		}

		[Fact]
		public void AMissingTableEndsInTheBootsOwnErrorText()
		{
			string res = Path.Combine(Path.GetDirectoryName(HostRun.NewSave()), "res");
			foreach (string file in Directory.GetFiles(Path.Combine(AppContext.BaseDirectory, "res"), "*", SearchOption.AllDirectories))
			{
				string to = Path.Combine(res, Path.GetRelativePath(Path.Combine(AppContext.BaseDirectory, "res"), file));
				Directory.CreateDirectory(Path.GetDirectoryName(to));
				File.Copy(file, to);
			}
			using (ZipArchive zip = ZipFile.Open(Path.Combine(res, "rs1", "0.dat"), ZipArchiveMode.Update))
				zip.GetEntry("zisseki.txt").Delete();
			string output = HostRun.Run(HostRun.NewSave(), "frames 30", "res " + res);
			Assert.Contains("读取失败。", output);
			Assert.DoesNotContain("请阅读并同意用户守则。", output);
		}
	}
}
