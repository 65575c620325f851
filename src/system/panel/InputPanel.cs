using kairo.unity.ui;

namespace system.panel
{
	public class InputPanel : kfw.panel.MainPanel
	{
	    public InputPanel()
		{
		}
	    
		public InputPanel(string label, string defaultText) : base(label, defaultText, 14, 2  ,null)
		{
		}

		public InputPanel(string label, string defaultText, int maxLength) : base(label, defaultText, maxLength, 2, null)
		{
		}

		public InputPanel(string label, string defaultText, int maxLength, int type, string itemName) : base(label, defaultText, maxLength, type, itemName)
		{
		}

		//------------------------------------------------------------
		//オーバーライド
		//------------------------------------------------------------

		public override string Show(Canvas canvas)
		{
		    return base.Show(canvas);
		}
	    
		public override void Show(Canvas canvas, OnFinishMethod onFinishMethod)
		{
		    base.Show(canvas, onFinishMethod);
		}
	}
}
