using System;
using System.Diagnostics;
using System.IO;

namespace Game.Tests
{
	// Starts the game the README's way: the host in its own process (the game's state is static), on a save folder, with
	// the game's dice seeded and the device's day fixed, so that a run repeats.
	public static class HostRun
	{
		static readonly string BIN = AppContext.BaseDirectory;
		// The day the runs were made (a Thursday): the game's bonuses (drops, prices, stamina) go by weekday.
		public const string DAY = "2026-12-10";

		public static string NewSave()
		{
			string dir = Path.Combine(Path.GetTempPath(), "tatakau-" + Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(dir);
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
	}
}
