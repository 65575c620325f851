using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading;

[assembly: Game.Tests.DeleteSaves]

namespace Game.Tests
{
	// Starts the game the README's way: the host in its own process (the game's state is static), on a save folder, with
	// the game's dice seeded and the device's day fixed, so that a run repeats.
	public static class HostRun
	{
		static readonly string BIN = AppContext.BaseDirectory;
		// The day the runs were made (a Thursday): the game's bonuses (drops, prices, stamina) go by weekday.
		public const string DAY = "2026-12-10";

		// The folders the running test made (its save folders, their server and sibling folders): deleted after it (DeleteSaves).
		internal static readonly AsyncLocal<List<string>> MADE = new AsyncLocal<List<string>>();

		public static string NewSave()
		{
			string dir = Path.Combine(Path.GetTempPath(), "tatakau-" + Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(dir);
			MADE.Value?.Add(dir);
			return Path.Combine(dir, "save");
		}

		// Runs the host with the script lines (host options without "--") and returns what it printed.
		public static string Run(string save, params string[] script)
		{
			string file = save + "-" + Guid.NewGuid().ToString("N") + ".txt";
			File.WriteAllLines(file, script);
			ProcessStartInfo psi = new ProcessStartInfo("dotnet");
			foreach (string a in new[] { Path.Combine(BIN, "Host.dll"), "--save", save, "--res", Path.Combine(BIN, "res"), "--script", file, "--seed", "1", "--date", DAY })
				psi.ArgumentList.Add(a);
			psi.RedirectStandardOutput = true;
			psi.RedirectStandardError = true;
			psi.StandardOutputEncoding = System.Text.Encoding.UTF8;
			using (Process p = Process.Start(psi))
			{
				System.Threading.Tasks.Task<string> err = p.StandardError.ReadToEndAsync();
				string output = p.StandardOutput.ReadToEnd();
				p.WaitForExit();
				return output + err.Result;
			}
		}

		// A new game named `name` (terms, title, the first starter 阿勇, name, OK): the hub is up by frame 150 with 出击 selected.
		public static string[] NewGame(string name)
		{
			return new[] { "touch 40:100,180", "key 60:SELECT", "key 80:SELECT", "text " + name, "touch 110:140,175", "touch 130:140,203" };
		}

		// From the hub's 出击: 商店街 → 商店街入口 → 出动, no helper (back), 出动.
		public static readonly string[] STAGE = { "touch 190:120,100", "touch 210:80,250", "key 230:SOFT2", "touch 250:80,250" };

		// The line with "@" as each frame from `from` on, by `step`, before `to`.
		public static IEnumerable<string> Every(int from, int to, int step, string line)
		{
			for (int f = from; f < to; f += step) yield return line.Replace("@", "" + f);
		}

		// A battle fought to the frame: SELECT goes through the tutorials, the result and the dialogs (and the title, a house
		// ad may come first on a second start); a tap on the field goes on to the next stage.
		public static IEnumerable<string> Fight(int from, int to)
		{
			return Every(from, to, 10, "key @:SELECT").Concat(Every(from + 5, to, 15, "touch @:10,100"));
		}

		// The line with its frame moved on by the frames.
		public static string Shift(string line, int by)
		{
			string[] p = line.Split(' ');
			if (p[0] == "frames") return "frames " + (int.Parse(p[1]) + by);
			int c = p[1].IndexOf(':');
			return c < 0 ? line : p[0] + " " + (int.Parse(p[1].Substring(0, c)) + by) + p[1].Substring(c);
		}

		// The file in the server stand-in's folder (<save>/../server), the folder made.
		public static string Server(string save, string file)
		{
			return Path.Combine(Directory.CreateDirectory(Path.Combine(Path.GetDirectoryName(save), "server")).FullName, file);
		}

		// The shop code GIFT1 of the server stand-in gives the gift.
		public static string Gift(string save, string gift)
		{
			File.WriteAllText(Server(save, "gifts.txt"), "GIFT1\t" + gift + "\n");
			return save;
		}

		// The values of the hub's money lines, in order.
		public static long[] Money(string o)
		{
			return Regex.Matches(o, "金钱 ([0-9,]+)").Select(m => long.Parse(m.Groups[1].Value.Replace(",", ""))).ToArray();
		}
	}

	// Each test deletes the folders it made once it has run.
	public class DeleteSavesAttribute : Xunit.Sdk.BeforeAfterTestAttribute
	{
		public override void Before(System.Reflection.MethodInfo methodUnderTest)
		{
			HostRun.MADE.Value = new List<string>();
		}

		public override void After(System.Reflection.MethodInfo methodUnderTest)
		{
			foreach (string dir in HostRun.MADE.Value) if (Directory.Exists(dir)) Directory.Delete(dir, true);
		}
	}
}
