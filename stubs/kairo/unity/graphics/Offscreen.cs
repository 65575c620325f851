// Stand-in for the kairo framework's Offscreen (a render texture): a blank image; its render methods run once a frame before the screen.
using System.Collections.Generic;
using kairo.unity.ui;

namespace kairo.unity.graphics
{
	public class Offscreen
	{
		public delegate bool RenderMethod(Graphics g, Offscreen offscreen);
		public delegate void GetLayoutMethod(out int width, out int height, out Image.Format format, out Image.Filter filter);

		private static readonly List<Offscreen> live_ = new List<Offscreen>();

		private readonly RenderMethod render_, statics_;
		private readonly GetLayoutMethod layout_;
		private Graphics g_;

		public Image Image { get; private set; }
		public bool IsEmpty { get; private set; } = true;

		private Offscreen(RenderMethod render, RenderMethod statics, GetLayoutMethod layout)
		{
			render_ = render;
			statics_ = statics;
			layout_ = layout;
			Layout();
		}

		public static Offscreen CreateOffscreen(RenderMethod render, RenderMethod statics, GetLayoutMethod layout, int flags)
		{
			Offscreen o = new Offscreen(render, statics, layout);
			lock (live_) live_.Add(o);
			return o;
		}

		internal static void RenderAll(Graphics g)
		{
			Offscreen[] list;
			lock (live_) list = live_.ToArray();
			foreach (Offscreen o in list)
			{
				o.g_ = g;
				o.Layout();
				if (o.render_(g, o)) o.IsEmpty = false;
			}
		}

		private void Layout()
		{
			int w, h;
			Image.Format format;
			Image.Filter filter;
			layout_(out w, out h, out format, out filter);
			if (Image == null || Image.GetWidth() != w || Image.GetHeight() != h) Image = new Image(w, h);
		}

		public void RenderStatics()
		{
			statics_(g_, this);
		}

		public void SetStaticsTransform(int x, int y, int z, float sx, float sy) { }
		public void SetDynamicsTransform(int x, int y, int z, float sx, float sy) { }

		public void Dispose()
		{
			lock (live_) live_.Remove(this);
		}
	}
}
