// Stand-in for the kairo framework's touch types: touch areas (TouchComponent) with options, the events they get, the raw finger event.
namespace kairo.unity.surface
{
	// What a touch changes in a form: values by type (0xTTTT0000) and index.
	public class TouchValueAccessor
	{
		public virtual int GetTouchValue(int type, int index) { return 0; }
		public int GetTouchValue(int type) { return GetTouchValue(type, 0); }
		public virtual void SetTouchValue(int type, int value) { }
	}

	// A raw finger event at a screen point, given by the host.
	public class MotionEvent
	{
		public const int ACTION_DOWN = 0;
		public const int ACTION_UP = 1;

		public readonly int action, x, y;

		public MotionEvent(int action, int x, int y)
		{
			this.action = action;
			this.x = x;
			this.y = y;
		}
	}

	public class TouchEvent
	{
		public const int DOWN = 0;
		public const int HOLD = 1;
		public const int REPEAT = 2;
		public const int ENTER = 3;
		public const int RELEASE = 4;
		public const int PRESS = 5;
		public const int LEAVE = 6;
		public const int CANCEL = 7;
		public const int MOVE = 10;
		public const int UP = 13;

		public int type;
		public TouchComponent component;
		public int x, y, dx, dy, pinch;
	}

	public class TouchOption
	{
		public const int ANIMATION = 1 << 0;
		public const int BACK_ANIMATION = 1 << 1;
		public const int COVER = 1 << 2;
		public const int VIBRATE = 1 << 3;
		public const int NO_TOUCH = 1 << 11;
		public const int SYNCHRONIZE = 1 << 5;
		public const int WITHOUT_KEYCLICK = 1 << 6;
		public const int QUEUE_ANIMATION = 1 << 7;
		public const int GRADATION_BACK = 1 << 8;
		public const int NO_MARKER_HIT = 1 << 9;
		public const int MARGIN0 = 1 << 12;
		public const int MARGIN_12 = 1 << 13;

		public int flag;
		public int[] margin;
		public int[] args;
		public int[] dragCell;
		public float dragGridH;
		public int collisionBits;
		public int[] extendValues;
		public int[] keys;

		public static TouchOption Create() { return new TouchOption(); }
		public static TouchOption Create(int flag) { return new TouchOption { flag = flag }; }
		public static TouchOption Create(int[] args) { return new TouchOption { args = args }; }

		public static TouchOption Drag(int cellsX, int cellsY)
		{
			return new TouchOption { dragCell = new int[] { 0, 0, 0, 0, cellsX, cellsY } };
		}

		public static TouchOption Drag(int x, int y, int w, int h, int cellsX, int cellsY)
		{
			return new TouchOption { dragCell = new int[] { x, y, w, h, cellsX, cellsY } };
		}

		public TouchOption Flag(int flag)
		{
			this.flag = flag;
			return this;
		}

		// Touch margins left, right, top, bottom.
		public TouchOption Margin(int left = 0, int right = 0, int top = 0, int bottom = 0)
		{
			margin = new int[] { left, right, top, bottom };
			return this;
		}

		// More values set with the component's value.
		public TouchOption ExtendValues(params int[] values)
		{
			extendValues = values;
			return this;
		}
	}

	public class TouchComponent
	{
		public const int TCOLLISION_UNMARKER = 1 << 16;

		public int id, x, y, width, height, value;
		public TouchOption option;
		public int paintX, paintY, paintFrame;

		// The key of an id and a value.
		public static long GetKey(int id, int value) { return ((long)id << 32) | (uint)value; }
		public static int GetId(long key) { return (int)(key >> 32); }

		public long GetKey() { return GetKey(id, value); }
		public int GetPriority() { return 0; }
		public bool Check(int flag) { return option != null && (option.flag & flag) != 0; }

		public void SetPaint(int x, int y) { paintX = x; paintY = y; }
		public void SetPaint(int x, int y, int frame) { paintX = x; paintY = y; paintFrame = frame; }

		internal bool Contains(int px, int py)
		{
			return px >= x && px < x + width && py >= y && py < y + height;
		}
	}
}
