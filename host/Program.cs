// The start command: runs the game in the console, prints each screen's strings when they change.
// Options (also one a line, without "--", in a --script file): --save DIR, --res DIR, --frames N, --key FRAME:KEY[xN],
// --touch FRAME:X,Y[xN], --answer N, --text STR, --clock FRAME:SECONDS (set the device's clock forward), --seed N (the same
// dice on every run), --date YYYY-MM-DD (the device's day), --areas (print the touch areas too).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace host
{
	public static class Program
	{
		public static int Main(string[] args)
		{
			Console.OutputEncoding = System.Text.Encoding.UTF8;
			List<string[]> options = new List<string[]>();
			for (int i = 0; i < args.Length; i++)
			{
				string name = args[i].TrimStart('-');
				options.Add(new string[] { name, name == "areas" ? "" : args[++i] });
			}
			foreach (string[] o in options.ToArray())
			{
				if (o[0] != "script") continue;
				foreach (string line in File.ReadAllLines(o[1]))
				{
					string l = line.Trim();
					if (l.Length == 0 || l.StartsWith("#")) continue;
					int sp = l.IndexOf(' ');
					options.Add(sp < 0 ? new string[] { l, "" } : new string[] { l.Substring(0, sp), l.Substring(sp + 1).Trim() });
				}
			}
			string save = "save", res = null;
			int frames = 1200;
			bool areas = false;
			foreach (string[] o in options)
			{
				if (o[0] == "save") save = o[1];
				else if (o[0] == "res") res = o[1];
				else if (o[0] == "seed") GameHost.Seed(int.Parse(o[1]));
				else if (o[0] == "date") GameHost.SetDate(DateTime.Parse(o[1], System.Globalization.CultureInfo.InvariantCulture));
				else if (o[0] == "frames") frames = int.Parse(o[1]);
				else if (o[0] == "areas") areas = true;
			}
			GameHost host = new GameHost(save, res);
			foreach (string[] o in options)
			{
				if (o[0] == "answer") host.Answer(int.Parse(o[1]));
				else if (o[0] == "text") host.Text(o[1]);
				else if (o[0] == "clock") host.Clock(int.Parse(o[1].Split(':')[0]), int.Parse(o[1].Split(':')[1]));
				else if (o[0] == "key" || o[0] == "touch")
				{
					string[] a = o[1].Split(':');
					string[] h = a[1].Split('x');
					int frame = int.Parse(a[0]), hold = h.Length > 1 ? int.Parse(h[1]) : 1;
					if (o[0] == "key")
					{
						int code;
						host.Key(frame, GameHost.KEYS.TryGetValue(h[0].ToUpperInvariant(), out code) ? code : int.Parse(h[0]), hold);
					}
					else
					{
						string[] p = h[0].Split(',');
						host.Touch(frame, int.Parse(p[0]), int.Parse(p[1]), hold);
					}
				}
			}
			List<string> last = new List<string>();
			while (host.FrameCount < frames)
			{
				bool running = host.Step();
				List<string> now = host.Strings.ToList();
				if (now.Count > 0 && !now.SequenceEqual(last))
				{
					Console.WriteLine("== frame " + (host.FrameCount - 1) + " ==");
					foreach (string s in now) Console.WriteLine(s);
					if (areas) foreach (string s in host.TouchAreas()) Console.WriteLine("  [touch] " + s);
					last = now;
				}
				if (!running)
				{
					Console.WriteLine("== terminated at frame " + (host.FrameCount - 1) + " ==");
					break;
				}
			}
			Environment.Exit(0);
			return 0;
		}
	}
}
