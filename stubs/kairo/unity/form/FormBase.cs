// Stand-in for the kairo framework's FormBase: a screen on the form manager's stack, with its touch values and soft labels.
using kairo.unity.surface;
using kairo.unity.ui;

namespace kairo.unity.form
{
	public class FormBase : TouchValueAccessor
	{
		public const int KEY_LEFT = 1 << 16;
		public const int KEY_UP = 1 << 17;
		public const int KEY_RIGHT = 1 << 18;
		public const int KEY_DOWN = 1 << 19;
		public const int KEY_DECIDE = 1 << 20;

		private readonly int id_;
		internal bool inited_;

		public FormBase(int id)
		{
			id_ = id;
		}

		public int GetId() { return id_; }

		// The framework keeps no process modes apart from the form id.
		public int GetProcessMode() { return id_; }

		public virtual bool Init() { return true; }
		public virtual bool Update() { return true; }
		public virtual void Draw(Graphics g) { }
		public virtual bool Resume() { return true; }
		public virtual bool Finish() { return true; }

		// A main window hides the forms under it; an overlay (a dialog) returns false.
		public virtual bool CheckMainWindow() { return true; }

		public bool Push(FormBase form)
		{
			return Manager().Push(form);
		}

		public bool Pop()
		{
			return Manager().Pop(this);
		}

		public bool IsAlive()
		{
			return Manager().GetFormIndex(this) >= 0;
		}

		// The labels are the form's own: the canvas shows them again when the form comes back to the top.
		private string[] softLabels_;
		public void SetSoftLabel(string left, string right, object leftIcon, object rightIcon)
		{
			softLabels_ = new string[] { left, right };
			Canvas.GetInstance().SetSoftLabel(left, right);
		}

		internal void ShowSoftLabel()
		{
			if (softLabels_ != null) Canvas.GetInstance().SetSoftLabel(softLabels_[0], softLabels_[1]);
		}

		private static FormManagerBase Manager()
		{
			return IApplication.GetCurrentApp().GetFormManager();
		}
	}
}
