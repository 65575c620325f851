/*
 * Creates one surface manager that owns three surfaces: the game view, the game pad and the ad
 * banner. Setup records the starting orientation, registers the manager with the canvas, loads
 * view and pad data from a stored archive, and fills the static fields. AdjustSurfaceLayout then
 * sizes and places each surface from the app size, scale percentages and ad height. Setup must run
 * first, since the layout and draw methods read view_, gpad_ and gban_.
 */
using kairo.unity.ui;
using kairo.unity.ad;
using kairo.unity.surface;
using System;
using java.lang;
using kairo.unity.util;
using kairo.unity.form;
using kairo.unity.io;
using main;
using kairo.common.cfg;
using system;
using system.surface;
using kairo.unity;

namespace surface
{
public class SurfaceManager : SurfaceManagerBase
{

/// <summary>
/// Set once by Setup; later Setup calls return early.
/// </summary>
internal static SurfaceManager instance_;

public static GameView view_;
public static GamePad gpad_;
public static GameBanner gban_;
/// <summary>
/// True when the app was landscape at setup, with the test inverted when IsSide is true;
/// AdjustSurfaceLayout compares against it to detect rotation.
/// </summary>
internal bool wide_;
internal bool layoutMode_;
bool _full_screen;

SurfaceManager()
{
}

public static void Setup()
{
	if(instance_ != null)
		return;
		
	instance_ = new SurfaceManager();
	
	IApplication app = IApplication.GetCurrentApp();
	if(!app.IsSide()) 
		instance_.wide_ = (app.GetWidth() > app.GetHeight());
	else
		instance_.wide_ = (app.GetWidth() < app.GetHeight());
	
	Canvas canvas = Canvas.GetInstance();
	canvas.SetSurfaceManager(instance_);
	JarInflater jar = null;
	try {
		// Any exception while reading or loading is swallowed, so the surfaces are still added;
		// the finally block closes the inflater either way.
		jar = new JarInflater(Storage.Read(3, false, "system.dat"));
		GameView.Load(jar);
		GamePad.Load(jar);
			
	} catch (Exception e) {
	} finally {
		if(jar != null)
			jar.Close();
		jar = null;	
	}
	
	instance_.surfaceList_.Add(view_ = GameView.GetInstance());
	instance_.surfaceList_.Add(gpad_ = GamePad.GetInstance());
	instance_.surfaceList_.Add(gban_ = GameBanner.GetInstance());
	
}

public override void AdjustSurfaceLayout()
{
	AppData appdata = AppData.GetInstance();
	Canvas canvas = Canvas.GetInstance();
	TouchEffectManager tem = TouchEffectManager.GetInstance();
	global::form.FormManager formM = global::form.FormManager.GetInstance();
	
	// With no form open, nothing is laid out.
	if(formM.GetFormsNum() == 0)
		return;
	
	FormBase form = formM.GetForm(0);
	// A pad height of zero marks the first layout; only then does the code pause after switching
	// to fullscreen.
	bool isGamePadResized = (gpad_.GetHeight()==0);
	
	UpdateAdMobView();
	
	if(!canvas.IsGetStatusBarHeight())
		canvas.GetStatusBarHeight();
	if(!canvas.IsGetStatusBarPosition())
		canvas.GetStatusBarPosition();
	
	IApplication app = IApplication.GetCurrentApp();
	
	// 画面の向きスタート
	int appWidth = app.GetWidth();
	int appHeight = app.GetHeight();
	int viewWidth = canvas.GetWidth2();
	int viewHeight = canvas.GetHeight2();
	
	// Swaps sizes when the current shape differs from the setup shape, e.g. wide_ false, not side,
	// 800x480 becomes 480x800.
	if(
		(!wide_ && ((!app.IsSide() && appWidth > appHeight) || (app.IsSide() && appWidth < appHeight))) ||
		(wide_ && ((!app.IsSide() && appWidth < appHeight) || (app.IsSide() && appWidth > appHeight)))
	) {
		int tmp = appWidth;
		appWidth = appHeight;
		appHeight = tmp;
		tmp = viewWidth;
		viewWidth = viewHeight;
		viewHeight = tmp;
	}
	
	// Ad height is reserved when AD_SIZE is 4 or the layout is portrait, and only while ads are
	// enabled.
	if(Config.AD_SIZE == 4 || appHeight > appWidth) {
		
		if(Config.ADMOB_ENABLE) {
			appHeight  -= AdMobView.GetAdHeight();
			viewHeight -= AdMobView.GetAdHeight();
		}
	}
	
	// ゲーム画面＆ゲームパッドの初期化
	float xScale = app.GetScaleRatio(true);
	// Scales are percentages: xScale 200 gives ratio 480, so the pad scale is 480*100/320 = 150.
	float ratio  = (float)(240 * xScale / 100);
	float def_size = 320;
	
	view_.SetScaleRatio(app.GetScaleRatio(false));
	gpad_.SetScaleRatio(ratio * 100 / def_size);
	
	int old_viewWidth = view_.GetWidth();
	int old_viewHeight = view_.GetHeight();
	int old_gpadWidth = gpad_.GetWidth();
	int old_gpadHeight = gpad_.GetHeight();
	
	float viewScaleRatio = view_.GetScaleRatio();
	float gpadScaleRatio = gpad_.GetScaleRatio();
	
	// A square view of 240 times the scale percentage; the +0.01f keeps a value like 359.9999 from
	// truncating to 359.
	view_.SetSize((int)(240*viewScaleRatio/100+0.01f), (int)(240*viewScaleRatio/100+0.01f));
	gpad_.SetSize(view_.GetWidth(), viewHeight);
	
	int size_full = (int)(GamePad.SIZE_FULL * gpadScaleRatio/100 + 0.01f);
	int size_normal = (int)(GamePad.SIZE_PLAIN* gpadScaleRatio/100 + 0.01f);
	int size_min = (int)(GamePad.SIZE_PLAIN_MIN* gpadScaleRatio/100 + 0.01f);
	
	int freeHeight = appHeight - view_.GetHeight(); 
	int gamepadMode = gpad_.GetMode();

	if(gamepadMode != gpad_.GetMode()) 
		gpad_.SetMode(gamepadMode);
		
	
	int viewStatusbarHeight=0;

	gpad_.SetHeight(viewStatusbarHeight);
	
	bool v = true;
	// Forces fullscreen; on first layout it sleeps 100 ms before the canvas size is read again
	// below.
	if(v != canvas.IsFullscreen()) {
		canvas.Fullscreen(v);
		if(isGamePadResized) {
			try{ JThread.Sleep(100); } catch(Exception e){}
		}
		
	}
	
	viewWidth = canvas.GetWidth2();
	viewHeight = canvas.GetHeight2();
	
	// Only viewHeight is reduced here, because appHeight already had the ad height removed above.
	if(Config.AD_SIZE == 4 || appHeight > appWidth) {
		if(Config.ADMOB_ENABLE) {
			viewHeight -= AdMobView.GetAdHeight();
		}
	}
	
	
	if(gamepadMode == 2) {
		view_.SetSize(viewWidth, viewHeight);
		view_.SetLocation(0, 0);
	} else {
		// In layout mode the view height is capped at the scaled second viewport value; the view
		// is centred horizontally and bottom-aligned, e.g. viewWidth 720 and view width 360 give x
		// = 180.
		int viewport_full = 0;
		if(layoutMode_) { 
			int[] viewport = app.GetViewport();
			viewport_full = (int)(viewport[1]*viewScaleRatio/100 + 0.01f);
		}
		
		
		view_.SetHeight(viewHeight - viewStatusbarHeight);
		if(viewport_full > 0 && view_.GetHeight() > viewport_full) view_.SetHeight(viewport_full);

		view_.SetLocation((viewWidth - view_.GetWidth()) / 2, viewHeight - (view_.GetHeight() + viewStatusbarHeight));
	}
	
	//ゲームパッドの配置
	gpad_.SetSize(viewWidth, viewHeight);
	gpad_.SetLocation((viewWidth - gpad_.GetWidth()) / 2, 0);
	
	
	if(view_.GetY() < 0) {
		view_.SetLocation(view_.GetX(), 0);
	}
	
	// Touch effects for a surface are dropped when its size changed.
	if(old_gpadWidth != gpad_.GetWidth() || old_gpadHeight != gpad_.GetHeight()) {
		tem.RemoveSurface(gpad_);
	}
	
	if(old_viewWidth != view_.GetWidth() || old_viewHeight != view_.GetHeight()) {
		tem.RemoveSurface(view_);
	}
	
	


	// The banner sits just below the view area, spanning the app width.
	gban_.SetLocation(0, viewHeight);
	gban_.SetSize(appWidth, AdMobView.GetAdHeight());
}

public override void Draw(Graphics g)
{
	Canvas canvas = Canvas.GetInstance();
	TouchEffectManager tem = TouchEffectManager.GetInstance();
	
	base.Draw(g);
	
	// Touch effects are drawn over the surfaces, then advanced one frame.
	tem.Draw(g);
	
	tem.Frame();
}

public override void DrawComponents(Graphics g)
{
	// Base components are drawn only when touch ranges are visible and the pad or view is being
	// touched.
	if(gpad_.visibleTouchRange_ ) {
		if(gpad_.IsTouch() || view_.IsTouch()){
			base.DrawComponents(g);
		}
	}
}

public void UpdateAdMobView()
{
	Canvas canvas = Canvas.GetInstance();
	BririlinService service = BririlinService.GetInstance();
	system.billing.MyBilling billing = system.billing.MyBilling.GetInstance();
	
	// Ad enabling is recomputed only once the service is initialised; IS_CAPTURE then forces it
	// off either way.
	if(service.IsInit())
	Config.ADMOB_ENABLE = (
		!Config.UNITY_EDITOR &&
		!AppData.GetInstance().IsAdmobOff() &&
		IApplication.GetCurrentApp().GetFormManager().IsCapturing() == false
	);

	if(cfg.MyConfig.IS_CAPTURE) {
		Config.ADMOB_ENABLE = false;
	}
	
	canvas.UpdateAdMobView();

	// Reset to 65 on every call.
	GamePad.SIZE_PLAIN = 65;

}

public void SetLayoutMode(bool enable)
{
	// Takes effect on the next AdjustSurfaceLayout.
	layoutMode_ = enable;
}

public bool IsLayoutMode()
{
	return layoutMode_;
}
}
}
