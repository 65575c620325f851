/*
 * Wraps the native web view in WebBoxPlugin. Create returns null when the plugin's create fails,
 * and the constructor calls the plugin's create as well. SetViewRect maps logical coordinates to
 * screen pixels before passing them on.
 */
using kairo.unity.ui;
using surface;

namespace main
{
    /**
	 * ネイティブのWebView
	 */
	public class WebBox
	{
	    public WebBox()
	    {
	        native.WebBoxPlugin.Create();
	    }
	    
		/// <summary>
		/// 作成
		/// </summary>
		public static WebBox Create()
		{
		    var result = native.WebBoxPlugin.Create();
            if (!result)
            {
                return null;
            }
            return new WebBox();
		}

		/**
		 * 表示範囲を設定
		 * サイズは論理解像度で指定
		 */
		public void SetViewRect(int x, int y, int width, int height)
		{
			this.SetViewRect(null, x, y, width, height);
		}
	    public void SetViewRect(Graphics g, int x, int y, int width, int height)
		{
			if (g != null)
			{
				x += g.GetOriginX();
				y += g.GetOriginY();
			}

			var view = GameView.GetInstance();
			// Adds the view offset and scales by its percentage: origin 30, scale 200, x 10 gives
			// 30 + 20 = 50. The extra 0.01 keeps float error from rounding down.
			x = view.GetX() + (int)(x * view.GetScaleRatio() / 100.0f + 0.01f);
			y = view.GetY() + (int)(y * view.GetScaleRatio() / 100.0f + 0.01f);
			width = (int)(width * view.GetScaleRatio() / 100.0f + 0.01f);
			height = (int)(height * view.GetScaleRatio() / 100.0f + 0.01f);
            native.WebBoxPlugin.SetViewRect(x, y, width, height);
		}
	    
	    public void LoadUrl(string url)
		{
		    native.WebBoxPlugin.LoadUrl(url);
		}

	    public void Dispose()
		{
		    native.WebBoxPlugin.Dispose();
		}
    
		public bool Visible()
		{
			return native.WebBoxPlugin.Visible();
		}

		public void SetVisible(bool visible)
		{
			native.WebBoxPlugin.SetVisible(visible);
		}
	
	}
}
