// The console host: Unity's part and no more. It creates main.Main, runs its frames with the keys and touches queued for them,
// answers native dialogs and input panels from queues, and gives what the last frame drew.
using System.Collections.Generic;
using kairo.unity.form;
using kairo.unity.io;
using kairo.unity.surface;
using kairo.unity.ui;

namespace host
{
	public class GameHost
	{
		// Key codes (the key bit is 1 << code): 0-9 the digits, 10 '*', 11 '#', 16 LEFT, 17 UP, 18 RIGHT, 19 DOWN, 20 SELECT, 21 SOFT1, 22 SOFT2.
		public static readonly Dictionary<string, int> KEYS = new Dictionary<string, int>
		{
			{ "*", 10 }, { "#", 11 }, { "LEFT", 16 }, { "UP", 17 }, { "RIGHT", 18 }, { "DOWN", 19 }, { "SELECT", 20 }, { "SOFT1", 21 }, { "SOFT2", 22 },
		};

		private readonly List<int[]> keys_ = new List<int[]>();
		private readonly List<int[]> touches_ = new List<int[]>();
		private readonly List<int[]> clocks_ = new List<int[]>();
		private IApplication app_;

		// Frames run so far; the next frame has this number.
		public int FrameCount { get; private set; }

		public GameHost(string saveFolder, string resourceFolder = null)
		{
			RecordStore.SaveFolder = saveFolder;
			if (resourceFolder != null) RecordStore.ResourceFolder = resourceFolder;
			System.IO.Directory.CreateDirectory(saveFolder);
		}

		// Sets the device's clock to noon of the day (a test replays a game on the day it was made: the game's bonuses go by weekday).
		public static void SetDate(System.DateTime day)
		{
			java.lang.JSystem.ClockOffset = new System.DateTimeOffset(day.Date.AddHours(12)).ToUnixTimeMilliseconds() - System.DateTimeOffset.UtcNow.ToUnixTimeMilliseconds();
		}

		// Makes the game's dice the same on every run (a test replays a game): each of AppData's random generators is seeded.
		public static void Seed(int seed)
		{
			foreach (string name in new[] { "random_", "random2_", "random4battle_", "random4battle2_" })
				typeof(main.AppData).GetField(name, System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static).SetValue(null, new System.Random(seed++));
		}

		// Holds the key down from the frame for the given number of frames.
		public void Key(int frame, int code, int frames = 1)
		{
			keys_.Add(new int[] { frame, 1 << code, frames });
		}

		// A finger down at the game point (x, y) at the frame, lifted the given number of frames later.
		public void Touch(int frame, int x, int y, int frames = 1)
		{
			touches_.Add(new int[] { frame, x, y, frames });
		}

		// The button code for the next native dialog (1 OK, 4 Yes, 8 No).
		public void Answer(int button)
		{
			lock (Dialog.Answers) Dialog.Answers.Enqueue(button);
		}

		// Sets the device's clock forward by the seconds at the frame.
		public void Clock(int frame, int seconds)
		{
			clocks_.Add(new int[] { frame, seconds });
		}

		// The text for the next input panel.
		public void Text(string text)
		{
			lock (kfw.panel.MainPanel.Texts) kfw.panel.MainPanel.Texts.Enqueue(text);
		}

		public void Start()
		{
			app_ = new main.Main();
			app_.Create();
		}

		// The game goes to the background (the device's home key).
		public void Suspend()
		{
			app_.Suspend();
		}

		// Runs one frame; false once the game has terminated.
		public bool Step()
		{
			if (app_ == null) Start();
			if (app_.IsTerminated()) return false;
			Canvas canvas = Canvas.GetInstance();
			foreach (int[] k in keys_)
			{
				if (k[0] == FrameCount) canvas.KeyDown(k[1], false);
				if (k[0] + k[2] == FrameCount) canvas.KeyUp(k[1]);
			}
			foreach (int[] t in touches_)
			{
				if (t[0] == FrameCount) canvas.PostTouch(new MotionEvent(MotionEvent.ACTION_DOWN, t[1], t[2]));
				if (t[0] + t[3] == FrameCount) canvas.PostTouch(new MotionEvent(MotionEvent.ACTION_UP, t[1], t[2]));
			}
			foreach (int[] c in clocks_) if (c[0] == FrameCount) java.lang.JSystem.ClockOffset += c[1] * 1000L;
			app_.Frame();
			java.lang.JThread.WaitIdle(20000);
			FrameCount++;
			return !app_.IsTerminated();
		}

		// Runs frames until the game terminates or the count is reached; true if still running.
		public bool Run(int frames)
		{
			for (int i = 0; i < frames; i++)
			{
				if (!Step()) return false;
			}
			return true;
		}


		// The strings the last frame drew, in drawing order.
		public IList<string> Strings { get { return Graphics.GetDrawnStrings(); } }

		// Every native dialog shown so far ("title: text").
		public IList<string> Dialogs { get { return Dialog.Shown; } }

		public FormBase TopForm { get { return app_ == null || app_.GetFormManager() == null ? null : app_.GetFormManager().GetTopForm(); } }

		// The touch areas the last frame registered: "id value x,y wxh" in game points.
		public List<string> TouchAreas()
		{
			List<string> list = new List<string>();
			kairo.unity.SurfaceManagerBase surfaces = Canvas.GetInstance().GetSurfaceManager();
			if (surfaces == null) return list;
			foreach (SurfaceBase s in surfaces.surfaceList_)
			{
				foreach (TouchComponent c in s.GetComponents())
				{
					list.Add(c.id + " 0x" + c.value.ToString("x") + " " + c.x + "," + c.y + " " + c.width + "x" + c.height);
				}
			}
			return list;
		}
	}
}
