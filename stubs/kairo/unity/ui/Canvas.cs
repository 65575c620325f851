// Stand-in for the kairo framework's Canvas (the screen and its keypad): the host sets keys and touches, forms read them as in the engine.
using System.Collections.Generic;
using kairo.unity.surface;

namespace kairo.unity.ui
{
	public class Canvas
	{
		private static readonly Canvas instance_ = new Canvas();

		private int held_, clicks_;
		private int state_, last_, pulse_, repeat_;
		private readonly int[] holdFrames_ = new int[32];
		private int repeatInterval_ = 10, doubleInterval_ = 4;
		private string softLabelL_ = "", softLabelR_ = "";
		private SurfaceManagerBase surfaceManager_;
		private bool fullscreen_;
		private readonly List<MotionEvent> touches_ = new List<MotionEvent>();

		public static Canvas GetInstance() { return instance_; }

		// Key bits held now: set by the host (KeyDown/KeyUp) or by touch handlers.
		public void KeyDown(int keys, bool click)
		{
			lock (this) { if (click) clicks_ |= keys; else held_ |= keys; }
		}

		public void KeyUp(int keys)
		{
			lock (this) held_ &= ~keys;
		}

		// Pressed for one decided frame.
		public void KeyClick(int keys)
		{
			lock (this) clicks_ |= keys;
		}

		// Takes the keys as they are now: state, the keys newly pressed (pulse), and the pulses plus auto-repeats.
		public void DecideKeyState()
		{
			lock (this)
			{
				state_ = held_ | clicks_;
				clicks_ = 0;
				pulse_ = state_ & ~last_;
				repeat_ = pulse_;
				for (int i = 0; i < 32; i++)
				{
					if ((state_ & (1 << i)) == 0) { holdFrames_[i] = 0; continue; }
					int n = holdFrames_[i]++;
					if (n >= repeatInterval_ && (n - repeatInterval_) % doubleInterval_ == 0) repeat_ |= 1 << i;
				}
				last_ = state_;
			}
		}

		public bool CheckKeyState(int keys) { return (state_ & keys) != 0; }
		public bool CheckKeyPulse(int keys) { return (pulse_ & keys) != 0; }
		public bool CheckKeyRepeat(int keys) { return (repeat_ & keys) != 0; }
		public int GetKeypadState() { return state_; }

		public void ClearKeyBuffer()
		{
			lock (this) { clicks_ = 0; pulse_ = 0; repeat_ = 0; }
		}

		public void SetKeyRepeatInterval(int frames) { repeatInterval_ = frames; }
		public void SetKeyDoubleInterval(int frames) { doubleInterval_ = frames; }

		public static bool OpenBrowser(string url)
		{
			System.Console.WriteLine("[browser] " + url);
			return true;
		}

		public void ImeOnBlock(string text, int mode, int type) { }

		internal void SetSoftLabel(string left, string right)
		{
			softLabelL_ = left ?? "";
			softLabelR_ = right ?? "";
		}

		public string GetSoftLabelL() { return softLabelL_; }
		public string GetSoftLabelR() { return softLabelR_; }
		public void UpdateSoftLabel() { }

		public void SetBackground(int color) { }
		public void SetDisplayCurrent(IApplication app) { }

		public void SetSurfaceManager(SurfaceManagerBase manager) { surfaceManager_ = manager; }
		public SurfaceManagerBase GetSurfaceManager() { return surfaceManager_; }

		// The screen is the application's viewport, at 100%.
		public int GetWidth2() { return IApplication.GetCurrentApp().GetWidth(); }
		public int GetHeight2() { return IApplication.GetCurrentApp().GetHeight(); }
		public void Fullscreen(bool on) { fullscreen_ = on; }
		public bool IsFullscreen() { return fullscreen_; }
		public bool IsGetStatusBarHeight() { return true; }
		public bool IsGetStatusBarPosition() { return true; }
		public void GetStatusBarHeight() { }
		public void GetStatusBarPosition() { }
		// The AdMob banner is asked for (or taken away) as Config.ADMOB_ENABLE says; printed, nothing is shown.
		public void UpdateAdMobView() { System.Console.WriteLine("[ad] AdMobView banner " + (kairo.common.cfg.Config.ADMOB_ENABLE ? "on" : "off")); }

		// Host: a finger goes down (MotionEvent.ACTION_DOWN) or up at a screen point; given to the surfaces at the next frame.
		public void PostTouch(MotionEvent e)
		{
			lock (touches_) touches_.Add(e);
		}

		internal void DispatchTouches()
		{
			MotionEvent[] list;
			lock (touches_) { list = touches_.ToArray(); touches_.Clear(); }
			if (surfaceManager_ == null) return;
			foreach (MotionEvent e in list)
			{
				foreach (SurfaceBase s in surfaceManager_.surfaceList_.ToArray()) s.OnReceiveTouchEvent(e);
			}
		}
	}
}
