// Stand-in for the kairo framework's SurfaceBase: a screen area whose touch areas, registered while it draws, get the host's touches.
using System.Collections.Generic;
using kairo.unity.ui;

namespace kairo.unity.surface
{
	public class SurfaceBase
	{
		private readonly List<TouchComponent> components_ = new List<TouchComponent>();
		private readonly List<TouchEvent> events_ = new List<TouchEvent>();
		private readonly List<long> touching_ = new List<long>();
		private int x_, y_, width_ = 240, height_ = 280;
		private float scale_ = 100;
		private bool down_;

		public bool registTouch;
		public int lastTouchX, lastTouchY;

		public SurfaceBase()
		{
			IApplication app = IApplication.GetCurrentApp();
			if (app != null) SetSize(app.GetWidth(), app.GetHeight());
		}

		public virtual bool IsGameSurface() { return false; }
		public virtual void Draw(Graphics g) { }
		public virtual void DoEnd() { }
		public virtual void OnKeyDown(int key) { }
		public virtual void RotateClear() { }
		protected virtual void OnTouchEvent(TouchEvent e) { }

		public int GetX() { return x_; }
		public int GetY() { return y_; }
		public int GetWidth() { return width_; }
		public int GetHeight() { return height_; }
		public void SetLocation(int x, int y) { x_ = x; y_ = y; }
		public void SetSize(int width, int height) { width_ = width; height_ = height; }
		public void SetHeight(int height) { height_ = height; }
		public void SetScaleRatio(float scale) { scale_ = scale; }
		public float GetScaleRatio() { return scale_; }
		public int GetGameWidth() { return (int)(width_ * 100 / scale_ + 0.01f); }
		public int GetGameHeight() { return (int)(height_ * 100 / scale_ + 0.01f); }

		// Touch areas are registered anew each time the surface draws.
		public virtual void BeginTouchRegist(Graphics g)
		{
			components_.Clear();
			registTouch = true;
		}

		public virtual void EndTouchRegist(Graphics g)
		{
			registTouch = false;
		}

		public TouchComponent AddTouchComponent(int id, int x, int y, int w, int h, int value, TouchOption option)
		{
			TouchComponent c = new TouchComponent { id = id, x = x, y = y, width = w, height = h, value = value, option = option };
			components_.Add(c);
			return c;
		}

		public void ClearTouchComponent() { components_.Clear(); }
		public int GetComponentLength() { return components_.Count; }
		public TouchComponent GetComponent(int index) { return components_[index]; }

		public TouchComponent GetComponentId(int id)
		{
			return components_.Find(c => c.id == id);
		}

		// Host: the touch areas registered by the last draw.
		public IList<TouchComponent> GetComponents() { return components_.AsReadOnly(); }

		public bool IsTouch() { return down_; }
		public bool CheckTouch(int id) { return touching_.Exists(k => TouchComponent.GetId(k) == id); }
		public bool CheckTouch(int id, int value) { return touching_.Contains(TouchComponent.GetKey(id, value)); }
		public bool CheckFirstTouch(int id) { return CheckTouch(id); }
		public bool CheckFirstTouch(int id, int value) { return CheckTouch(id, value); }

		// The event of this touch of the given component id (or key) and type, or null.
		public TouchEvent GetTouchEventId(int id, int type)
		{
			return events_.Find(e => e.component.id == id && e.type == type);
		}

		public TouchEvent GetTouchEventKey(long key, int type)
		{
			return events_.Find(e => e.component.GetKey() == key && e.type == type);
		}

		// A finger down: every area under it gets DOWN, PRESS and REPEAT (a drag area only if nothing else is there, a "touch anywhere" area only if no button is). A finger up: UP (or RELEASE if it left the area), then LEAVE.
		public virtual void OnReceiveTouchEvent(MotionEvent motion)
		{
			int px = (int)((motion.x - x_) * 100 / scale_);
			int py = (int)((motion.y - y_) * 100 / scale_);
			events_.Clear();
			if (motion.action == MotionEvent.ACTION_DOWN)
			{
				if (motion.x < x_ || motion.y < y_ || motion.x >= x_ + width_ || motion.y >= y_ + height_) return;
				down_ = true;
				lastTouchX = px;
				lastTouchY = py;
				touching_.Clear();
				// A drag area (a camera, a list) under a button or a list line leaves the touch to it; so does a "touch anywhere"
				// area (flag 0x400, GameView's ID_DLGCMD) under a button.
				bool button = components_.Exists(c => c.Contains(px, py) && !Drag(c));
				bool plain = components_.Exists(c => c.Contains(px, py) && !Drag(c) && !Anywhere(c));
				foreach (TouchComponent c in components_)
				{
					if (!c.Contains(px, py) || (button && Drag(c)) || (plain && Anywhere(c))) continue;
					touching_.Add(c.GetKey());
					AddEvent(TouchEvent.DOWN, c, px, py);
					AddEvent(TouchEvent.PRESS, c, px, py);
					AddEvent(TouchEvent.REPEAT, c, px, py);
				}
			}
			else
			{
				if (!down_) return;
				foreach (TouchComponent c in components_)
				{
					if (!touching_.Contains(c.GetKey())) continue;
					AddEvent(c.Contains(px, py) ? TouchEvent.UP : TouchEvent.RELEASE, c, px, py);
					AddEvent(TouchEvent.LEAVE, c, px, py);
				}
			}
			foreach (TouchEvent e in events_.ToArray()) OnTouchEvent(e);
			if (motion.action != MotionEvent.ACTION_DOWN)
			{
				down_ = false;
				touching_.Clear();
			}
		}

		private static bool Drag(TouchComponent c)
		{
			return c.option != null && c.option.dragCell != null;
		}

		private static bool Anywhere(TouchComponent c)
		{
			return c.option != null && (c.option.flag & 0x400) != 0;
		}

		private void AddEvent(int type, TouchComponent c, int px, int py)
		{
			events_.Add(new TouchEvent { type = type, component = c, x = px, y = py });
		}
	}
}
