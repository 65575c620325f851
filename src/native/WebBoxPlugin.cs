#if UNITY_IPHONE && !UNITY_EDITOR
#endif	
using kairo.unity.ui;
using UnityEngine;

namespace native
{
	public static class WebBoxPlugin
	{
	    private static AndroidJavaClass WebBox;
	    static WebBoxPlugin()
	    {
	        WebBox = new AndroidJavaClass("plugin.WebBox");
	    }
        public static bool Create()
		{
		    return (bool) IApplication.GetCurrentApp().RunOnUiThread(() =>
        			{
        				WebBox.CallStatic("create");
        				return true;
            		}, true
        		);
		}

		/**
		 * 表示範囲を設定
		 */
		public static void SetViewRect(int x, int y, int width, int height)
		{
		    IApplication.GetCurrentApp().RunOnUiThread(() =>
        			{
        				WebBox.CallStatic("setViewRect", x, y, width, height);
            		}, true
			);
		}
	    
	    public static void LoadUrl(string url)
		{
		    IApplication.GetCurrentApp().RunOnUiThread(() =>
        			{
        				WebBox.CallStatic("loadUrl", url);
            		}, true
        		);
		}

	    public static void Dispose()
		{
		    IApplication.GetCurrentApp().RunOnUiThread(() =>
        			{
        				WebBox.CallStatic("dispose");
            		}, true
			);
		}
    
		public static bool Visible()
		{
			return (bool) IApplication.GetCurrentApp().RunOnUiThread(() =>
        			{
        				return WebBox.CallStatic<bool>("visible");
            		}, true
			);
		}

		public static void SetVisible(bool visible)
		{
		    IApplication.GetCurrentApp().RunOnUiThread(() =>
        			{
        				WebBox.CallStatic("setVisible", visible);
            		}, true
			);
		}
	
	}
}
