// Stand-in for the kairo framework's IApplication (the Unity application object): the host creates the game and runs its frames.
using kairo.unity.form;

namespace kairo.unity.ui
{
	public class IApplication
	{
		private static IApplication current_;

		private int width_ = 240, height_ = 280;
		private int orientation_;
		private bool terminated_;
		private bool laidOut_;

		public static IApplication GetCurrentApp() { return current_; }

		public void Init(IApplication app) { current_ = app; }

		protected virtual void OnCreate() { }
		protected virtual void OnUpdate() { }
		protected virtual void OnDraw() { }
		protected virtual void OnSuspend() { }
		protected virtual void OnResume() { }
		protected virtual void OnDestroy() { }

		public virtual FormManagerBase GetFormManager() { return null; }

		public void SetViewport(int width, int height)
		{
			width_ = width;
			height_ = height;
		}

		public int[] GetViewport() { return new int[] { width_, height_ }; }
		public int GetWidth() { return width_; }
		public int GetHeight() { return height_; }
		public bool IsSide() { return false; }
		public float GetScaleRatio(bool x) { return 100; }
		public void SetResolutionScaleRatio(int ratio) { System.Console.WriteLine("[app] resolution " + ratio + "%"); }
		public int GetOrientation() { return orientation_; }
		public void SetOrientation(int orientation) { orientation_ = orientation; }
		public bool Focus() { return true; }
		public string GetPackageName() { return "com.example.tatakau"; }

		// There is no other thread for the UI: the work runs at once.
		public void RunOnUiThread(System.Action action, bool wait)
		{
			action();
		}

		public object RunOnUiThread(System.Func<object> func, bool wait)
		{
			return func();
		}

		public void Terminate()
		{
			if (terminated_) return;
			terminated_ = true;
			OnDestroy();
		}

		// Host: true once the game has called Terminate().
		public bool IsTerminated() { return terminated_; }

		// Host: starts the application (Unity's start).
		public void Create()
		{
			OnCreate();
		}

		// Host: the application goes to the background (Unity's pause).
		public void Suspend()
		{
			OnSuspend();
		}

		// Host: one frame. Touches go to the surfaces, the keys are decided, then OnUpdate and OnDraw; with no form left the application ends.
		public void Frame()
		{
			if (terminated_) return;
			Canvas canvas = Canvas.GetInstance();
			canvas.DispatchTouches();
			canvas.DecideKeyState();
			OnUpdate();
			// laid out after the first form's first update, as on the device: the service and the saves are up (the banner asks IsAdmobOff)
			if (!laidOut_ && canvas.GetSurfaceManager() != null && GetFormManager() != null && GetFormManager().GetFormsNum() > 0)
			{
				laidOut_ = true;
				canvas.GetSurfaceManager().AdjustSurfaceLayout();
			}
			if (GetFormManager() != null && GetFormManager().GetFormsNum() == 0) Terminate();
			if (!terminated_) OnDraw();
		}
	}
}
