/*
 * Draws a sub form each frame, and skips it while it waits, is hidden until active, or is covered.
 * It is covered when a form above it, in the unbroken run of id-4 forms directly on top of it, has
 * a column-3 config value other than -1. That column picks the layout: -1 pins the form to the
 * origin with an optional scaled backdrop, and the values 1, 2, 3, 4 and 8 each pick a header
 * frame. The content is then drawn through _draw with a shifted origin, followed by overlays in
 * screen coordinates.
 */
using java.lang;
using java.util;
using kairo.studio;
using kairo.unity.form;
using kairo.unity.kmap;
using kairo.unity.ui;
using kairo.unity.util;
using kairo.unity.view;

namespace form
{

	public partial class SubForm : MyFormBase
	{
		public override void Draw(Graphics g)
		{
			base.Draw(g);
			if (untilActiveHide_ || wait_ > 0)
			{
				return;
			}
			bool hidden = false;
			int formIndex = FormManager.GetInstance().GetFormIndex(this);
			// Walks from the top form down to just above this one, and stops at the first form
			// whose id is not 4.
			for (int i = FormManager.GetInstance().GetFormsNum() - 1; i > formIndex; i--)
			{
				kairo.unity.form.FormBase formBase = FormManager.GetInstance().GetForm(i);
				if (formBase.GetId() != 4)
				{
					break;
				}
				SubForm subForm = (SubForm)formBase;
				if (configData_[subForm.type_][3] != -1)
				{
					hidden = true;
					break;
				}
			}
			if (hidden)
			{
				return;
			}
			if (configData_[this.type_][3] == -1)
			{
				this.VIEW_X = 0;
				this.VIEW_Y = 0;
			}
			if (configData_[this.type_][3] == -1 && this.formMan_.GetTopForm() == this && this.apdat_.save_ != null && (int)this.apdat_.save_.ints[main.SaveDataManager.SUB_IMAGE_QUALITY] != 0)
			{
				apdat_.DrawSebScale(g, 0, 0, apdat_.resInterface_.seb[30], 0, view_.GetGameWidth(), view_.GetGameHeight());
			}
			int dx = this.VIEW_X;
			int dy = this.VIEW_Y;
			if (this.feedInFrame_ < FEED_IN_FRAME_END)
			{
				// The slide-in offset shrinks by 2 pixels a frame: with 3 frames left, dy grows by
				// 6.
				dy += (FEED_IN_FRAME_END - this.feedInFrame_) * 2;
			}
			if (configData_[this.type_][3] == 1)
			{
				// The header uses VIEW_Y rather than dy, so it does not slide in with the content.
				this.apdat_.resInterface_.seb[46].DrawFrame(g, 0f, (float)(this.VIEW_Y - 1), this.apdat_.resInterface_.img, 1, -1);
			}
			else if (configData_[this.type_][3] == 2)
			{
				this.apdat_.resInterface_.seb[46].DrawFrame(g, 0f, (float)(this.VIEW_Y - 1), this.apdat_.resInterface_.img, 2, -1);
			}
			else if (configData_[this.type_][3] == 3)
			{
				this.apdat_.resInterface_.seb[46].DrawFrame(g, 0f, (float)(this.VIEW_Y - 1), this.apdat_.resInterface_.img, 5, -1);
			}
			else if (configData_[this.type_][3] == 4)
			{
				this.apdat_.resInterface_.seb[50].DrawFrame(g, 0f, (float)(this.VIEW_Y - 1), this.apdat_.resInterface_.img, 6, -1);
			}
			else if (configData_[this.type_][3] == 8)
			{
				this.apdat_.resInterface_.seb[46].DrawFrame(g, 0f, (float)(this.VIEW_Y - 1), this.apdat_.resInterface_.img, 1, -1);
			}
			g.SetOrigin(dx, dy);
			try
			{
				this._draw(g);
			}
			catch (System.Exception ex)
			{
				kairo.unity.util.Log.Info(ex);
				throw ex;
			}
			finally
			{
				// Resetting the origin here keeps the overlays below in screen coordinates, even
				// when _draw throws.
				g.SetOrigin(0, 0);
			}
			if (configData_[this.type_][3] != -1)
			{
				this.apdat_.DrawTopInfo(g);
			}
			if (this.apdat_.IsTopForm(this))
			{
				this.apdat_.DrawSoftMenu(g, this.canvas_.GetSoftLabelL(), this.canvas_.GetSoftLabelR());
			}
			if (this.apdat_.IsTopForm(this))
			{
				this.apdat_.DrawAutoSaveInfo(g);
			}
			if (this.th_ != null || this.friendForm_ != null)
			{
				this.view_.ClearTouchComponent();
				system.form.ConnectForm.DrawConnect(g);
			}
		}
	}
}
