using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Xunit;

namespace Game.Tests
{
	// The jobs from the title: new game, continue, delete, save transfer, support, official site and quit.
	public class TitleJobsTests
	{
		const string HUB = "小明\n金钱 0\n体力 20/20";

		// First boot: a new game of the second starter (小美) named 小明; then 其他 opened and closed saves the game.
		static void NewGame(string save)
		{
			HostRun.Run(save, HostRun.NewGame("小明").Concat(new[] { "touch 100:230,115", "touch 150:100,165", "key 160:SOFT2", "frames 170" }).ToArray());
		}

		// A later boot: a touch on 返回 closes the house ad a second boot may show; the title's menu is up by frame 180.
		static string Run(string save, params string[] script)
		{
			return HostRun.Run(save, new[] { "touch 5:230,272" }.Concat(script).ToArray()).Replace("\r", "");
		}

		// The fighter list (斗士 menu, third entry) opened at the frame.
		static string[] Fighters(int at)
		{
			return new[] { "touch " + at + ":100,125", "key " + (at + 20) + ":DOWN", "key " + (at + 25) + ":DOWN", "key " + (at + 30) + ":DOWN", "key " + (at + 40) + ":SELECT" };
		}

		static string Sibling(string save)
		{
			return Path.Combine(Path.GetDirectoryName(save), "save2");
		}

		[Fact]
		public void NewGameAsksTheNameRefusesAnEmptyOneCutsALongOneAndReachesTheHub()
		{
			string o = Run(HostRun.NewSave(), "frames 330", "touch 20:120,182", "touch 180:80,180", "touch 200:140,175", "text ",
				"touch 230:140,205", "touch 260:140,175", "text 小明一二三四五六七八九十", "touch 300:140,215");
			Assert.Contains("选择斗士\n阿勇", o);
			Assert.Contains("请输入空格以外的字符", o);
			Assert.EndsWith(HUB.Replace("小明", "小明一二三四五六") + "\n点券 0\n出击\n斗士\n商店\n其他\n学校\n宝箱\n修行\n成就\n排名\n", o);
		}

		[Fact]
		public void ContinueLoadsTheSavedGameThroughTheFriendCheck()
		{
			string save = HostRun.NewSave();
			NewGame(save);
			string o = Run(save, new[] { "frames 320", "touch 200:80,180" }.Concat(Fighters(250)).ToArray());
			Assert.Contains("通信中", o);
			Assert.Contains(HUB, o);
			Assert.DoesNotContain("名字(全角8字)", o);
			Assert.Contains("小美", o);
		}

		// The second boot shows the house ad first; delete (keys: the title draws no touch for it) → 是, 了解, 结束 → 是; a new run.
		[Fact]
		public void DeleteMarksTheSlotEmptyAndTheNextStartMakesANewGame()
		{
			string save = HostRun.NewSave();
			NewGame(save);
			string o = Run(save, "frames 300", "key 200:DOWN", "key 205:DOWN", "key 210:SELECT", "touch 230:100,190", "touch 250:140,205", "touch 270:230,272",
				"touch 290:100,190");
			Assert.Contains("== frame 1 ==\n推荐应用", o);
			Assert.Contains("删除存档吗？\n是\n否", o);
			Assert.Contains("存档删除", o);
			Assert.Contains("== terminated at frame 29", o);
			o = Run(save, "frames 250", "touch 200:80,180");
			Assert.Contains("选择斗士", o);
			Assert.Contains("名字(全角8字)", o);
		}

		[Fact]
		public void SaveTransferSendsACodeAndTheOtherDeviceReceivesTheGame()
		{
			string save = HostRun.NewSave();
			NewGame(save);
			string sent = Run(save, "frames 260", "touch 200:120,257", "touch 220:120,195", "touch 240:100,190");
			string code = Regex.Match(sent, "存档密码『(\\w+)』").Groups[1].Value;
			Assert.NotEqual("", code);
			string o = Run(Sibling(save), "touch 20:120,182", "touch 180:120,257", "touch 200:120,223", "text " + code, "answer 1", "touch 600:80,180", "key 610:SOFT2", "frames 900");
			Assert.Contains("存档转移完毕。\n请重新启动游戏", o);
			Assert.Contains(HUB, o.Substring(o.IndexOf("读取中", o.IndexOf("存档转移完毕"))));
			// the sending device asks the state every ten seconds, and says nothing when the asking fails
			File.Delete(HostRun.Server(save, "mig.txt"));
			Directory.CreateDirectory(HostRun.Server(save, "mig.txt"));
			o = Run(save, "frames 300", "clock 250:11");
			Assert.Contains("通信中", o);
			Assert.DoesNotContain("无法通信", o);
		}

		[Fact]
		public void SupportSendsTheSaveAndReceivesItBackByCode()
		{
			string save = HostRun.NewSave();
			NewGame(save);
			// The support form by touch: 官方网站 held for over 5 s.
			string sent = Run(save, "frames 40000", "touch 180:20,272x40", "clock 200:6", "touch 300:120,108", "touch 320:100,190", "answer 1");
			Assert.Contains("发送存档\n发送所有的数据", sent);
			Assert.Contains("发送存档完毕", sent);
			string code = Regex.Match(sent, "receive code (\\d+)").Groups[1].Value;
			Assert.True(File.Exists(HostRun.Server(save, Path.Combine("sp", code + ".bin"))));
			string got = Run(Sibling(save), "frames 40000", "touch 20:120,182", "key 180:#x100", "touch 300:120,143", "text " + code, "answer 4", "answer 1");
			Assert.Contains("接收完毕。\n结束游戏", got);
			Assert.Contains(HUB, Run(Sibling(save), "frames 250", "touch 200:80,180"));
		}

		[Fact]
		public void OfficialSiteOpensTheBrowserAndQuitEndsOnYes()
		{
			string o = Run(HostRun.NewSave(), "frames 300", "touch 20:120,182", "touch 180:20,272", "touch 200:230,272", "touch 230:180,190", "touch 250:230,272", "touch 270:100,190");
			Assert.Single(Regex.Matches(o, "\\[browser\\] " + kairo.common.cfg.Config.URL_SITE));
			Assert.Equal(2, Regex.Matches(o, "结束游戏\n是\n否").Count);
			Assert.Contains("== terminated at frame 27", o);
		}

		// Rules and error paths the jobs rest on.

		[Fact]
		public void ABadSaveRecordIsRestoredFromTheBackupAndBothBadFailToLoad()
		{
			string save = HostRun.NewSave();
			NewGame(save);
			File.WriteAllBytes(Path.Combine(save, "rs0", "1.dat"), new byte[] { 1, 2, 3 });
			Assert.Contains(HUB, Run(save, "frames 250", "touch 200:80,180"));
			File.WriteAllBytes(Path.Combine(save, "rs0", "1.dat"), new byte[] { 1, 2, 3 });
			File.WriteAllBytes(Path.Combine(save, "rs0", "3.dat"), new byte[] { 1, 2, 3 });
			Assert.Contains("读取失败", Run(save, "frames 250", "touch 200:80,180"));
		}

		[Fact]
		public void AWrongCodeEndsInTheErrorTextForTransferAndSupport()
		{
			string save = HostRun.NewSave();
			string o = Run(save, "frames 250", "touch 20:120,182", "touch 180:120,257", "touch 200:120,223", "text WRONGCODE", "touch 230:140,205");
			Assert.Contains("存档密码不正确。", o);
			Assert.DoesNotContain("发生了错误。", o);
			Assert.Contains("[dialog] 失败: 不存在指定数据。", Run(save, "frames 40000", "key 180:#x100", "touch 300:120,143", "text 1"));
			// support data that breaks off ("save", a record of 100 bytes that holds 3) is a failure, not 接收完毕
			File.WriteAllBytes(HostRun.Server(save, Path.Combine("sp", "2.bin")), new byte[] { 115, 97, 118, 101, 1, 1, 0, 0, 0, 0, 100, 1, 2, 3 });
			o = Run(save, "frames 40000", "key 180:#x100", "touch 300:120,143", "text 2");
			Assert.Contains("[dialog] 失败: 发生了错误。", o);
			Assert.DoesNotContain("接收完毕", o);
		}
	}
}
