// Stand-in for the kairo framework's FormManagerBase: the stack of forms; the top form is initialised once, then updated each frame.
using System.Collections.Generic;
using kairo.unity.graphics;
using kairo.unity.ui;

namespace kairo.unity.form
{
	public class FormManagerBase
	{
		private readonly List<FormBase> forms_ = new List<FormBase>();
		private int targetFps_ = 20;
		private FormBase current_;

		public bool Push(FormBase form)
		{
			lock (forms_)
			{
				form.inited_ = false;
				forms_.Add(form);
			}
			return true;
		}

		// Removes the top form.
		public bool Pop()
		{
			FormBase top = GetTopForm();
			return top != null && Pop(top);
		}

		// Removes the form (Finish) and resumes the form that comes to the top.
		public bool Pop(FormBase form)
		{
			bool top;
			lock (forms_)
			{
				int i = forms_.IndexOf(form);
				if (i < 0) return false;
				top = i == forms_.Count - 1;
				forms_.RemoveAt(i);
			}
			form.Finish();
			FormBase next = GetTopForm();
			if (top && next != null && next.inited_)
			{
				next.ShowSoftLabel();
				next.Resume();
			}
			return true;
		}

		public bool RemoveAllForms()
		{
			FormBase form;
			while ((form = GetTopForm()) != null)
			{
				lock (forms_) forms_.Remove(form);
				form.Finish();
			}
			return true;
		}

		// Ends every form and starts the given one as the only form.
		public bool ChangeCurrentForm(FormBase form, bool keep)
		{
			RemoveAllForms();
			return Push(form);
		}

		public FormBase GetTopForm()
		{
			lock (forms_) return forms_.Count > 0 ? forms_[forms_.Count - 1] : null;
		}

		// The form being initialised, updated or drawn now (the top form otherwise).
		public FormBase GetCurrentForm()
		{
			return current_ ?? GetTopForm();
		}

		public FormBase GetForm(int index)
		{
			lock (forms_) return index >= 0 && index < forms_.Count ? forms_[index] : null;
		}

		public int GetFormIndex(FormBase form)
		{
			lock (forms_) return forms_.IndexOf(form);
		}

		public int GetFormsNum()
		{
			lock (forms_) return forms_.Count;
		}

		public void SetTargetFps(int fps) { targetFps_ = fps; }
		public int GetTargetFps() { return targetFps_; }
		public string GetFps() { return "" + targetFps_; }
		public virtual bool IsCapturing() { return false; }
		public virtual bool IsPause() { return false; }

		// One frame of the top form: Init once after it came to the top, then Update.
		public void Execute()
		{
			FormBase form = current_ = GetTopForm();
			try
			{
				if (form != null && !form.inited_)
				{
					form.Init();
					form.inited_ = true;
				}
				form = current_ = GetTopForm();
				if (form != null && form.inited_) form.Update();
			}
			finally
			{
				current_ = null;
			}
		}

		// Draws the screen: offscreens, then the surfaces (which draw the forms), or the forms alone.
		public void OnDraw()
		{
			Graphics g = Graphics.BeginFrame();
			Offscreen.RenderAll(g);
			SurfaceManagerBase surfaces = Canvas.GetInstance().GetSurfaceManager();
			if (surfaces != null) surfaces.Draw(g); else Draw(g);
		}

		// Unity draws only in its render step: the next OnDraw draws every form (drawing now would catch a form mid-Init).
		public void DrawAllForms()
		{
		}

		// Draws the initialised forms from the topmost main window up.
		public virtual void Draw(Graphics g)
		{
			FormBase[] list;
			lock (forms_) list = forms_.ToArray();
			int from = 0;
			for (int i = list.Length - 1; i > 0; i--)
			{
				if (list[i].inited_ && list[i].CheckMainWindow()) { from = i; break; }
			}
			try
			{
				for (int i = from; i < list.Length; i++)
				{
					current_ = list[i];
					if (list[i].inited_) list[i].Draw(g);
				}
			}
			finally
			{
				current_ = null;
			}
		}
	}
}
