// Stand-in for the kairo framework's SurfaceManagerBase: the list of surfaces; drawing one registers its touch areas.
using System.Collections.Generic;
using kairo.unity.surface;
using kairo.unity.ui;

namespace kairo.unity
{
	public class SurfaceManagerBase
	{
		public List<SurfaceBase> surfaceList_ = new List<SurfaceBase>();

		public virtual void AdjustSurfaceLayout() { }

		public void CheckScreenRotation(bool force)
		{
			AdjustSurfaceLayout();
		}

		public virtual void Draw(Graphics g)
		{
			foreach (SurfaceBase s in surfaceList_.ToArray())
			{
				s.BeginTouchRegist(g);
				s.Draw(g);
				s.EndTouchRegist(g);
			}
			DrawComponents(g);
		}

		// Shows the touch areas (nothing to show in the stand-in).
		public virtual void DrawComponents(Graphics g) { }
	}
}
