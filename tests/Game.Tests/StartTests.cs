using System;
using System.IO;
using System.IO.Compression;
using Xunit;

namespace Game.Tests
{
	// Issue 8 and 9: the start from main.Main through the boot, the terms and the title to the hub.
	public class StartTests
	{
		[Fact]
		public void FirstBootShowsTheTermsThenTheTitleAndTheSecondGoesStraightToTheTitle()
		{
			string save = HostRun.NewSave();
			string first = HostRun.Run(save, "frames 60", "touch 20:120,182", "key 40:SELECT");
			Assert.Contains("请阅读并同意用户守则。", first);
			Assert.Contains("存档转移", first);
			string second = HostRun.Run(save, "frames 40", "key 15:SELECT");
			Assert.DoesNotContain("请阅读并同意用户守则。", second);
			Assert.Contains("存档转移", second);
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

		[Fact]
		public void ANewGameReachesTheHubAndAChosenMapStartsTheStageBattle()
		{
			string output = HostRun.Run(HostRun.NewSave(), "frames 330", "touch 20:120,182", "key 120:SELECT", "key 150:SELECT",
				"text 小明", "touch 170:140,175", "touch 200:140,203", "key 220:SELECT", "key 240:SELECT", "touch 260:80,250");
			Assert.Contains("出击", output);
			Assert.Contains("选择斗士", output);
		}
	}
}
