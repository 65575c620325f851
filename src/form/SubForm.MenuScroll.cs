/*
 * Drives the list and menu screens of this form: keyboard and touch selection with a scrolling
 * window, a centred column of animated menu boxes, per-frame menu input, event resource loading,
 * command and meter drawing, and touch dispatch by form type. AddMenu fills menus_, which DrawMenu
 * lays out and FrameMenu indexes, so at least one entry must be added before either runs.
 * ScrollControl moves select_ and then ScrollUpdate moves scrollValue_ to keep that row visible.
 * GetTouchValue and SetTouchValue let touch components read and write select_, scrollValue_, page_
 * and related fields through a code in the upper 16 bits of their value. OnTouchEvent uses
 * touchBegin_ to time long presses and page_ with ary2_ to swap list pages.
 */
using data;
using game;
using java.lang;
using java.util;
using kairo.common.cfg;
using kairo.common.util;
using kairo.csharp;
using kairo.csharp.app;
using kairo.csharp.framework;
using kairo.csharp.loader;
using kairo.unity.form;
using kairo.unity.graph;
using kairo.unity.http;
using kairo.unity.io;
using kairo.unity.key;
using kairo.unity.metrics;
using kairo.unity.net;
using kairo.unity.surface;
using kairo.unity.ui;
using kairo.unity.util;
using main;
using surface;

namespace form
{
public partial class SubForm : MyFormBase
{
/// <summary>
/// Steps select_ by one with wraparound on key codes 131072 and 524288, then scrolls to keep it
/// visible; returning early when count is 0 avoids a modulo by zero.
/// </summary>
private void ScrollControl(int count, int showMax)
{
if (count <= 0)
{
return;
}
if (this.canvas_.CheckKeyRepeat(131072))
{
// Adding count before the modulo keeps the result non-negative, because C# % keeps the sign of the
// dividend: count 5 and select_ 0 give (0 - 1 + 5) % 5 = 4.
this.select_ = (this.select_ - 1 + count) % count;
}
else
{
if (this.canvas_.CheckKeyRepeat(524288))
{
this.select_ = (this.select_ + 1) % count;
}
}
this.ScrollUpdate(count, showMax);
}

public void ScrollUpdate(int count, int showMax)
{
this.ScrollUpdate(count, showMax, this.select_);
}

/// <summary>
/// Moves scrollValue_, the first visible row, just far enough that value falls in rows scrollValue_
/// to scrollValue_ + showMax - 1. Example: count 10, showMax 4, scrollValue_ 0 and value 6 give 6
/// &gt;= 4, so scrollValue_ = 6 - 3 = 3 and rows 3 to 6 are shown.
/// </summary>
public void ScrollUpdate(int count, int showMax, int value)
{
if (count <= 0)
{
return;
}
if (value >= this.scrollValue_ + showMax)
{
this.scrollValue_ = value - (showMax - 1);
}
if (value < this.scrollValue_)
{
this.scrollValue_ = value;
}
// Pulls the window back so it does not run past the last row, stopping at 0. Example: count 5,
// showMax 4 and scrollValue_ 3 step down to 1, where 5 < 5 fails; when count < showMax it ends at
// 0.
while (this.scrollValue_ > 0 && count < this.scrollValue_ + showMax)
{
this.scrollValue_--;
}
}

/// <summary>
/// Puts a 3-pixel-wide bar 2 pixels right of the window box, running from one pixel below its top
/// to two pixels short of its bottom plus expand. wnd must be indexed by the WNDRET_BOX_*
/// constants. The bar gets the first visible row, the last index (count - 1) and the number of
/// visible rows.
/// </summary>
private void DrawScroll(Graphics g, int[] wnd, int count, int showMax, int expand)
{
this.apdat_.DrawVerticalScroll(g, wnd[MyFormBase.WNDRET_BOX_RIGHT] + 2, wnd[MyFormBase.WNDRET_BOX_TOP] + 1, 3, wnd[MyFormBase.WNDRET_BOX_BOTTOM] - wnd[MyFormBase.WNDRET_BOX_TOP] - 2 + expand, this.scrollValue_, count - 1, showMax);
}

/// <summary>
/// Same geometry as above, but takes the scroll position from the caller instead of scrollValue_.
/// </summary>
private void DrawScroll(Graphics g, int[] wnd, int count, int showMax, int expand, int value)
{
this.apdat_.DrawVerticalScroll(g, wnd[MyFormBase.WNDRET_BOX_RIGHT] + 2, wnd[MyFormBase.WNDRET_BOX_TOP] + 1, 3, wnd[MyFormBase.WNDRET_BOX_BOTTOM] - wnd[MyFormBase.WNDRET_BOX_TOP] - 2 + expand, value, count - 1, showMax);
}

private void DrawHorizontalScroll(Graphics g, int[] wnd, int y, int count, int showMax)
{
this.apdat_.DrawHorizontallScroll(g, wnd[MyFormBase.WNDRET_BOX_RIGHT] + 2, wnd[MyFormBase.WNDRET_BOX_TOP] + 1, 3, wnd[MyFormBase.WNDRET_BOX_BOTTOM] - wnd[MyFormBase.WNDRET_BOX_TOP] - 2, this.scrollValue_, count - 1, showMax);
}

/// <summary>
/// Appends a {menuId, state} pair by copying into an array one longer, creating an empty array on
/// first use. Call order sets the on-screen order and which pair FrameMenu returns for each index.
/// Duplicate ids are kept.
/// </summary>
private void AddMenu(int menuId, int state)
{
if (this.menus_ == null)
{
this.menus_ = new int[0][];
}
int[][] menus = new int[this.menus_.Length + 1][];
if (this.menus_.Length > 0)
{
JSystem.Arraycopy(this.menus_, 0, menus, 0, this.menus_.Length);
}
menus[menus.Length - 1] = new int[]
{
menuId,
state
};
this.menus_ = menus;
}

/// <summary>
/// Draws every menus_ entry as a 180x32 box in one centred column. Boxes grow in while frame_
/// rises, and once frame2_ is set all but the chosen box shrink out. Each box gets an id-specific
/// icon, its label, an optional count badge and blinking new mark, and a touch area. menus_ must be
/// non-null.
/// </summary>
public void DrawMenu(Graphics g)
{
int boxW = 180;
int boxH = 32;
int columns = 1;
int rows = this.menus_.Length;
int stepX = boxW + 10;
int stepY = boxH + 4;
for (int i = 0; i < this.menus_.Length; i++)
{
int[] menu = this.menus_[i];
int col = 0;
int row = i;
// Centres the column: the width of all columns less the trailing 10-pixel gap is taken from
// VIEW_W. With one column this is (VIEW_W - 190 + 10) / 2 = (VIEW_W - 180) / 2, which centres a
// 180-pixel box.
int x = (VIEW_W - stepX * columns + (stepX - boxW)) / 2 + col * stepX;
// Centres the block vertically in VIEW_H minus 46 pixels. With 3 rows the block is 3 * 36 - 4 =
// 104 pixels tall, and row i sits 36 * i below its top.
int y = (VIEW_H - 46 - stepY * rows + (stepY - boxH)) / 2 + row * stepY;
// Width and height ease up from 1 to full size as frame_ rises; FrameMenu advances frame_ once per
// call.
int w = Graph.Easing(1, boxW, 5, this.frame_, 80);
int h = Graph.Easing(1, boxH, 5, this.frame_, 80);
// selectMenu_ is compared with the menu id, not the index. Unchosen boxes shrink toward 0 and are
// skipped once their width reaches 0, so they also register no touch area.
if (this.frame2_ > 0 && menu[0] != this.selectMenu_)
{
w = Graph.Easing(boxW, 0, 5, this.frame2_, 80);
h = Graph.Easing(boxH, 0, 5, this.frame2_, 80);
if (w <= 0)
{
continue;
}
}
// Ids 0, 1 and 9 stay locked until events 16, 30 and 28 have been seen. Locked entries show the
// placeholder label, use the disabled box style and skip their icon.
bool enabled = true;
if (menu[0] == 0 && !this.apdat_.CheckAlreadyEvent(16))
{
enabled = false;
}
if (menu[0] == 1 && !this.apdat_.CheckAlreadyEvent(30))
{
enabled = false;
}
if (menu[0] == 9 && !this.apdat_.CheckAlreadyEvent(28))
{
enabled = false;
}
// MENU_STR is indexed by menu id, so every id passed to AddMenu must be a valid index into it.
string label = SubForm.MENU_STR[menu[0]];
if (!enabled)
{
label = "？？？？";
}
int[] box = AppData.DrawMenuBox(g, x, y, w, h, false, !enabled);
if (enabled)
{
// Icons are clipped to the inner box height, or to h while the box is still growing. Id 1 uses its
// own rule: while h * 5 < 32 (h up to 6) the clip is h + 5, so h = 4 gives 9; otherwise it is the
// full 32.
int clipH = (h >= boxH - 4) ? (boxH - 4) : h;
if (menu[0] == 1)
{
clipH = ((h * 5 < boxH) ? (h + 5) : boxH);
}
// The clip starts at 0 rather than at the box top, so icons may rise above the box but are cut off
// at y + clipH.
g.ClipRect((float)(box[0] + 1), 0f, (float)(box[2] - 3), (float)(y + clipH), true);
if (menu[0] == 6)
{
this.apdat_.resCom_.seb[159].DrawFrame(g, (float)(x + 30 - 12), (float)(y + boxH - 4), this.apdat_.resCom_.img, 30, -1);
}
if (menu[0] == 9)
{
this.apdat_.resCom_.seb[57].DrawFrame(g, (float)(x + 30 - 12), (float)(y + boxH - 4), this.apdat_.resCom_.img, 0, -1);
}
if (menu[0] == 7)
{
this.apdat_.DrawSebScale2(g, (float)(x + 30 - 27), (float)(y - 1), this.apdat_.resInterface_.seb[138], 0, 200, null, null);
}
if (menu[0] == 8)
{
this.apdat_.resInterface_.seb[136].DrawFrame(g, (float)(x + 30 - 21), (float)(y + 5), this.apdat_.resInterface_.img, 0, -1);
}
if (menu[0] == 10)
{
this.apdat_.resGame_.seb[44].DrawFrame(g, (float)(x + 30 - 29), (float)(y + 3), this.apdat_.resGame_.img, 4, -1);
}
// Shows up to two party members from editResidents_ whose character has bodySize_ 1, 18 pixels
// apart. Null slots and other sizes are skipped.
if (menu[0] == 4)
{
int drawn = 0;
for (int j = 0; j < this.apdat_.editResidents_.Length; j++)
{
if (this.apdat_.editResidents_[j] != null)
{
Human human = this.apdat_.editResidents_[j];
if (human.GetCharacter().bodySize_ == 1)
{
int charaX = x + 15 + drawn * 18;
human.GetCharacter().DrawPanelChara(g, charaX, y + boxH);
drawn++;
if (drawn >= 2)
{
break;
}
}
}
}
}
// Draws character 300 posed in its first attack motion. The pose is the first frame whose
// GetSprite(k, 5)[1] is not -1; if none is found, attackFrame stays -1.
if (menu[0] == 0)
{
int charaId = 300;
data.Character character = this.apdat_.characters_[charaId];
int motionId = character.GetAttackMotionArray(false)[0][1];
int sebId = this.apdat_.attackMotionData_[motionId].seb_;
Seb seb = this.apdat_.resBody_.seb[sebId];
int attackFrame = -1;
for (int k = 0; k < seb.GetMaxFrame(); k++)
{
int[] sprite = seb.GetSprite(k, 5);
if (sprite[1] != -1)
{
attackFrame = k;
break;
}
}
character.Draw(g, x + 30 - 15, y + boxH, 0, sebId, attackFrame);
}
if (menu[0] == 1)
{
this.apdat_.resCom_.seb[157].DrawFrame(g, (float)(x + 4), (float)(y + 2), this.apdat_.resCom_.img, 27, -1);
}
if (menu[0] == 2)
{
this.apdat_.resInterface_.seb[137].DrawFrame(g, (float)(x + 8 + 1), (float)(y + 5), this.apdat_.resInterface_.img, 0, -1);
}
if (menu[0] == 3)
{
this.apdat_.resGame_.seb[17].DrawFrame(g, (float)(x + 30 - 15 + 2), (float)(y + boxH - 4), this.apdat_.resGame_.img, 0, -1);
}
if (menu[0] == 5)
{
this.apdat_.resCom_.seb[65].DrawFrame(g, (float)(x + 30 - 15), (float)(y + boxH), this.apdat_.resCom_.img, 0, -1);
this.apdat_.resCom_.seb[65].DrawFrame(g, (float)(x + 30 - 15 + 23), (float)(y + boxH), this.apdat_.resCom_.img, 1, -1);
}
// Ends the icon clip so the label clip below starts fresh; each ClipRect here is paired with a
// PopClip.
g.PopClip();
}
// box holds the drawn rectangle as left, top, width and height, as its use for the clip, the touch
// area and the vertical middle shows.
g.ClipRect((float)(box[0] + 1), (float)box[1], (float)(box[2] - 3), (float)(box[3] - 2), true);
AppData.DrawStringShadow(g, label, (float)(x + boxW / 2), (float)(y + boxH / 2), AppData.COLOR_WHITE, AppData.COLOR_BLACK, 34);
if (!enabled)
{
this.apdat_.resCom_.seb[108].DrawFrame(g, (float)(x + 30 - 12), (float)(y + 10), this.apdat_.resCom_.img, 0, -1);
}
// The badge count is the resident count for id 4, the friend list size for id 5, and the summed
// stock of all non-null stage items for id 2. Id 11 is always marked new, and ids 3 and 4 are
// marked new when a new resident exists.
bool isNew = false;
int count = 0;
if (menu[0] == 4)
{
count = this.apdat_.residents_.Size();
}
if (menu[0] == 5)
{
count = this.apdat_.GetResidentFriendList().Size();
}
if (menu[0] == 2)
{
for (int l = 0; l < this.apdat_.stageItemData_.Length; l++)
{
if (this.apdat_.stageItemData_[l] != null)
{
count += this.apdat_.stageItemData_[l].GetStock();
}
}
}
if (menu[0] == 11)
{
isNew = true;
}
if (menu[0] == 3 && this.apdat_.ExistNewResident())
{
isNew = true;
}
if (menu[0] == 4 && this.apdat_.ExistNewResident())
{
isNew = true;
}
if (menu[0] == 0 && !this.apdat_.CheckAlreadyEvent(19))
{
isNew = false;
}
if (menu[0] == 1 && !this.apdat_.CheckAlreadyEvent(31))
{
isNew = false;
}
if (menu[0] == 9 && !this.apdat_.CheckAlreadyEvent(28))
{
isNew = false;
for (int m = 0; m < this.apdat_.stageItemData_.Length; m++)
{
if (this.apdat_.stageItemData_[m] != null && this.apdat_.stageItemData_[m].level_ <= this.apdat_.GetItemShopLevel() && this.apdat_.stageItemData_[m].purchaseNew_)
{
isNew = true;
break;
}
}
}
// Blinks the new mark in 10-tick phases: update_ 0 to 9 shows it, 10 to 19 hides it.
if (enabled && isNew && this.update_ / 10 % 2 == 0)
{
this.apdat_.resCom_.seb[85].DrawFrame(g, (float)(box[0] + 2), (float)(box[1] + 2), this.apdat_.resCom_.img, 0, -1);
}
// The badge appears only for a positive count, 16 pixels in from the right edge and vertically
// centred.
if (count > 0)
{
this.apdat_.resInterface_.seb[4].DrawFrame(g, (float)(x + boxW - 16), (float)(y + boxH / 2), this.apdat_.resInterface_.img, 0, -1);
this.apdat_.DrawNumImage(g, 21, string.Empty, (long)count, string.Empty, x + boxW - 16, y + boxH / 2, 0, 34);
}
g.PopClip();
// The touch area is added only for enabled boxes, after 10 frames of grow-in and before any choice
// is made. Its value puts the index i (not the menu id) in the low 16 bits under code 131072,
// which GetTouchValue and SetTouchValue map to select_.
if (enabled && this.frame_ >= 10 && this.selectMenu_ == -1)
{
surface.GameView.AddTouch(g, 32, box[0], box[1], box[2], box[3], 131072 | i);
}
if (enabled && this.frame_ >= 10 && this.selectMenu_ == -1)
{
// Draws a guide marker at the left middle of the box for ids 0, 1 and 9 while yuudouTextData_
// entries 3, 6 and 5 have state_ 1.
if (menu[0] == 0 && this.apdat_.yuudouTextData_[3].state_ == 1)
{
this.apdat_.resCom_.seb[1].Draw(g, (float)box[0], (float)(box[1] + box[3] / 2), this.apdat_.resCom_.img, -1);
}
if (menu[0] == 1 && this.apdat_.yuudouTextData_[6].state_ == 1)
{
this.apdat_.resCom_.seb[1].Draw(g, (float)box[0], (float)(box[1] + box[3] / 2), this.apdat_.resCom_.img, -1);
}
if (menu[0] == 9 && this.apdat_.yuudouTextData_[5].state_ == 1)
{
this.apdat_.resCom_.seb[1].Draw(g, (float)box[0], (float)(box[1] + box[3] / 2), this.apdat_.resCom_.img, -1);
}
}
}
}

private int[] FrameMenu()
{
return this.FrameMenu(-1);
}

/// <summary>
/// Runs once per frame. It advances frame_ for DrawMenu's easing and touch delay, and steps select_
/// with wraparound. Key 1048576, or 262144 in the three menu types, returns the selected pair
/// itself. Soft label 3, or key 65536 in those types, stores backResult in result_ and pops the
/// form. Otherwise it returns null. menus_ must hold at least one entry, since its length is the
/// modulus.
/// </summary>
private int[] FrameMenu(int backResult)
{
this.frame_++;
if (this.canvas_.CheckKeyRepeat(131072))
{
this.select_ = (this.select_ + this.menus_.Length - 1) % this.menus_.Length;
}
if (this.canvas_.CheckKeyRepeat(524288))
{
this.select_ = (this.select_ + 1) % this.menus_.Length;
}
if (this.canvas_.CheckKeyPulse(1048576) || ((this.type_ == TYPE_MENU_RESIDENT || this.type_ == TYPE_MENU_SHOP || this.type_ == TYPE_MENU_OTHER) && this.canvas_.CheckKeyPulse(262144)))
{
this.formMan_.DrawAllForms();
return this.menus_[this.select_];
}
// After a pop this still returns null, so callers can tell the back path from the confirm path
// only by result_.
if (this.apdat_.IsPushSoftLabel(3) || ((this.type_ == TYPE_MENU_RESIDENT || this.type_ == TYPE_MENU_SHOP || this.type_ == TYPE_MENU_OTHER) && this.canvas_.CheckKeyPulse(65536)))
{
this.result_ = backResult;
base.Pop();
}
return null;
}

/// <summary>
/// Maps index through eventIds_ to a resource slot. If that slot is empty, it disposes and clears
/// every slot so only one event's resources stay loaded, then loads the image and sprite files
/// named by the id (id 2 gives "img2.inf" and "seb2.inf"). It then resets frame_ and eventAnim_ and
/// picks a jingle for ids 0 and 1. If the slot is already loaded, nothing is reset.
/// </summary>
private void SetEvent(int index)
{
int eventId = this.eventIds_[index];
if (this.resEvents_[eventId] == null)
{
for (int i = 0; i < this.resEvents_.Length; i++)
{
if (this.resEvents_[i] != null)
{
this.resEvents_[i].Dispose();
}
this.resEvents_[i] = null;
}
if (kairo.common.cfg.Config.PRINT)
{
Log.Info("img" + eventId + ".inf\tseb" + eventId + ".inf", null);
}
this.resEvents_[eventId] = new ResourceManager("img" + eventId + ".inf", "seb" + eventId + ".inf", null, null, null, null, null);
this.resEvents_[eventId].Load(RecordStore.ReadRecord(1, 4), 3);
this.frame_ = 0;
if (this.eventAnim_ != null)
{
for (int j = 0; j < this.eventAnim_.Length; j++)
{
this.eventAnim_[j] = 0;
}
}
if (eventId == 0)
{
this.jingle_ = 7;
}
if (eventId == 1)
{
this.jingle_ = 5;
}
}
}

/// <summary>
/// Same three-type test that FrameMenu uses to enable its extra keys.
/// </summary>
public bool IsMenu()
{
return this.type_ == TYPE_MENU_RESIDENT || this.type_ == TYPE_MENU_SHOP || this.type_ == TYPE_MENU_OTHER;
}

/// <summary>
/// Header text goes 16 pixels above a box top; the footer below goes 4 pixels under its bottom.
/// </summary>
public static int GetBoxHeaderY(int boxTop)
{
return boxTop - 16;
}

public static int GetBoxFooterY(int boxBottom)
{
return boxBottom + 4;
}

/// <summary>
/// These overloads default anchor to 0 and margin to 1, then pass this form and loopCounter_ on to
/// AppData's DrawCommand.
/// </summary>
public int[] DrawCommand(Graphics g, string str, int x, int y, bool active, bool cursor)
{
return this.DrawCommand(g, str, x, y, 0, active, 1, cursor);
}

public int[] DrawCommand(Graphics g, string str, int x, int y, int anchor, bool active, bool cursor)
{
return this.DrawCommand(g, str, x, y, anchor, active, 1, cursor);
}

public int[] DrawCommand(Graphics g, string str, int x, int y, int anchor, bool active, int margin, bool cursor)
{
return this.apdat_.DrawCommand(g, str, x, y, anchor, active, margin, cursor, this, this.loopCounter_);
}

public int[] DrawCommand(Graphics g, string str, int x, int y, int w, int anchor, bool active, int margin, bool cursor)
{
return this.apdat_.DrawCommand(g, str, x, y, w, anchor, active, margin, cursor, this, this.loopCounter_);
}

private void DrawMeter(Graphics g, int x, int y, int value, int max)
{
this.DrawMeter(g, x, y, value, max, 40, false);
}

private void DrawMeter(Graphics g, int x, int y, int value, int max, int scaleNum)
{
this.DrawMeter(g, x, y, value, max, scaleNum, false);
}

/// <summary>
/// Clamps value to 0..max and draws a black frame and grey track sized for scaleNum columns 2
/// pixels apart. Each 1-pixel column fills green in proportion to what is left of the value, with
/// scaleValue = max / scaleNum per column. max must be at least scaleNum so that scaleValue is not
/// 0.
/// </summary>
private void DrawMeter(Graphics g, int x, int y, int value, int max, int scaleNum, bool rev)
{
value = AppData.Clamp(value, 0, max);
// These offsets are undone by the +28 and +2 below, so the frame's top left is the caller's x and
// y.
x -= 28;
y -= 2;
g.SetColor(Graphics.GetColorOfRGB(0, 0, 0));
g.FillRect((float)(x + 28), (float)(y + 2), (float)(scaleNum * 2 + 3), 8f);
g.SetColor(Graphics.GetColorOfRGB(64, 64, 64));
g.FillRect((float)(x + 29), (float)(y + 3), (float)(scaleNum * 2 + 1), 6f);
int scaleValue = max / scaleNum;
int rest = value;
int px = x + 30;
// In reverse mode filling starts at the rightmost column and steps left.
if (rev)
{
px += (scaleNum - 1) * 2;
}
for (int i = 0; i < scaleNum; i++)
{
int barH = 4;
g.SetColor(Graphics.GetColorOfRGB(32, 32, 32));
g.FillRect((float)px, (float)(y + 4), 1f, (float)barH);
// Example with max 100, scaleNum 40 (scaleValue 2) and value 5: rest is 5, 3, 1, -1, giving
// heights 4, 4, 2 and then no fill, because -2 fails the check below.
int fillH = AppData.ClampMax(rest * barH / scaleValue, barH);
if (fillH > 0)
{
g.SetColor(Graphics.GetColorOfRGB(64, 255, 128));
g.FillRect((float)px, (float)(y + 4 + barH - fillH), 1f, (float)fillH);
}
rest -= scaleValue;
if (rev)
{
px -= 2;
}
else
{
px += 2;
}
}
}

public override bool CheckMainWindow()
{
return false;
}

/// <summary>
/// Clears the low 16 bits (-65536 is 0xFFFF0000) so a component's index does not affect the lookup;
/// 131072 | 3 still maps to select_. Each remaining code names one selection, scroll or page field,
/// and any other code goes to the base class.
/// </summary>
public override int GetTouchValue(int type, int index)
{
type &= -65536;
switch (type)
{
case 131072:
return this.select_;

case 262144:
return this.scrollValue_;

case 1310720:
return this.scrollValue2_;

case 1376256:
return this.scrollValue3_;

case 786432:
return this.select2_;

case 851968:
return this.select3_;

case 1114112:
return this.page_;

default:
return base.GetTouchValue(type, index);
}
}

/// <summary>
/// Mirror of GetTouchValue: the same codes write the same fields, so touch dragging and tapping can
/// move selection and scroll.
/// </summary>
public override void SetTouchValue(int type, int value)
{
type &= -65536;
switch (type)
{
case 131072:
this.select_ = value;
break;

case 262144:
this.scrollValue_ = value;
break;

case 1310720:
this.scrollValue2_ = value;
break;

case 1376256:
this.scrollValue3_ = value;
break;

case 786432:
this.select2_ = value;
break;

case 851968:
this.select3_ = value;
break;

case 1114112:
this.page_ = value;
break;

default:
base.SetTouchValue(type, value);
break;
}
}

/// <summary>
/// Dispatches by component id first and then by form type. Branches that handle the touch
/// themselves return false, and everything else falls through to true. In the paging branches a
/// touch on the page tab returns false even when the page is unchanged.
/// </summary>
public override bool OnTouchEvent(TouchEvent e)
{
TouchComponent component = e.component;
if (e.component.id == 17)
{
this.OnTouchCamera(e.type, e.component.value, e);
return false;
}
if (component.id == 26 && e.type == 5)
{
if (this.GetNotes() != null)
{
this.view_.notesEffect_ = JSystem.CurrentTimeMillis();
this.canvas_.KeyDown(2048, true);
}
}
else
{
// On the map list, a component tagged with the select2_ code sets select2_ from its low 16 bits.
if (this.type_ == TYPE_MAP_LIST && component.id == 32)
{
if ((component.value & -65536) == 786432)
{
this.select2_ = (component.value & 65535);
return false;
}
}
else
{
// Paging: a tab (component 33, page_ code) changes page_ to its low 16 bits on event type 5. A
// change resets the scroll, clears select_ to -1, loads ary1_ from that page's Vector in ary2_ and
// refreshes the element counts; 1114112 | 2 selects page 2.
if (this.type_ == TYPE_RECYCLE_SHOP)
{
bool result = true;
int oldPage = this.page_;
int newPage = this.page_;
if (component.id == 33 && (component.value & -65536) == 1114112)
{
if (e.type == 5)
{
newPage = (component.value & 65535);
}
result = false;
}
if (newPage != oldPage)
{
this.page_ = newPage;
this.scrollValue_ = 0;
this.select_ = -1;
this.ary1_ = (Vector)this.ary2_.ElementAt(this.page_);
this.touchScroll_ = 0;
this.numElements_ = this.ary1_.Size();
this.numMaxElements_ = this.numElements_;
}
return result;
}
// Same paging as the recycle shop.
if (this.type_ == TYPE_MAPGROUP_LIST)
{
bool result = true;
int oldPage = this.page_;
int newPage = this.page_;
if (component.id == 33 && (component.value & -65536) == 1114112)
{
if (e.type == 5)
{
newPage = (component.value & 65535);
}
result = false;
}
if (newPage != oldPage)
{
this.page_ = newPage;
this.scrollValue_ = 0;
this.select_ = -1;
this.ary1_ = (Vector)this.ary2_.ElementAt(this.page_);
this.touchScroll_ = 0;
this.numElements_ = this.ary1_.Size();
this.numMaxElements_ = this.numElements_;
}
return result;
}
// Same paging as the recycle shop.
if (this.type_ == TYPE_ZISSEKI)
{
bool result = true;
int oldPage = this.page_;
int newPage = this.page_;
if (component.id == 33 && (component.value & -65536) == 1114112)
{
if (e.type == 5)
{
newPage = (component.value & 65535);
}
result = false;
}
if (newPage != oldPage)
{
this.page_ = newPage;
this.scrollValue_ = 0;
this.select_ = -1;
this.ary1_ = (Vector)this.ary2_.ElementAt(this.page_);
this.touchScroll_ = 0;
this.numElements_ = this.ary1_.Size();
this.numMaxElements_ = this.numElements_;
}
return result;
}
// Same paging as the recycle shop.
if (this.type_ == TYPE_HEYA_LIST)
{
bool result = true;
int oldPage = this.page_;
int newPage = this.page_;
if (component.id == 33 && (component.value & -65536) == 1114112)
{
if (e.type == 5)
{
newPage = (component.value & 65535);
}
result = false;
}
if (newPage != oldPage)
{
this.page_ = newPage;
this.scrollValue_ = 0;
this.select_ = -1;
this.ary1_ = (Vector)this.ary2_.ElementAt(this.page_);
this.touchScroll_ = 0;
this.numElements_ = this.ary1_.Size();
this.numMaxElements_ = this.numElements_;
}
return result;
}
// Long press on component 10: event type 0 records the start time. Type 13 opens the detail form
// through ListNagaoshi if over 1000 ms have passed and select_ indexes ary3_. Types 10 and 6 clear
// the timer.
if (this.type_ == TYPE_RESIDENT_LIST || this.type_ == TYPE_RESIDENT_POWERUP_LIST || this.type_ == TYPE_RESIDENT_CELL_LIST || this.type_ == TYPE_SYUGYOU_RESIDENT_LIST || this.type_ == TYPE_NOURYOKU_SYUUTOKU_RESIDENT_LIST || this.type_ == TYPE_ITEM_RESIDENT_LIST || this.type_ == TYPE_RESIDENT_RECYCLE_LIST || this.type_ == TYPE_GOUSEI_RESIDENT_LIST)
{
if (component.id == 10)
{
if (e.type == 0)
{
this.touchBegin_ = JSystem.CurrentTimeMillis();
}
if (e.type == 13 && this.touchBegin_ > 0L && JSystem.CurrentTimeMillis() - this.touchBegin_ > 1000L && this.select_ >= 0 && this.select_ < this.ary3_.Size())
{
return this.ListNagaoshi();
}
if (e.type == 10 || e.type == 6)
{
this.touchBegin_ = 0L;
}
}
}
else
{
// Here the timer starts on the first event of any type. A long press on slot 7 opens details for
// human_. On another slot it opens details for the human whose id list1_ holds there, if the slot
// is in range and not -1. Each detail form gets a one-element list and page 0.
if (this.type_ == TYPE_RESIDENT_GOUSEI)
{
if (component.id == 32)
{
if (this.touchBegin_ == 0L)
{
this.touchBegin_ = JSystem.CurrentTimeMillis();
}
if (e.type == 13 && JSystem.CurrentTimeMillis() - this.touchBegin_ > 1000L && (component.value & 65535) == 7)
{
this.touchBegin_ = 0L;
SubForm info = new SubForm(TYPE_RESIDENT_INFO);
Vector humans = new Vector();
humans.AddElement(this.human_);
info.ary1_ = humans;
info.human_ = this.human_;
info.page_ = 0;
base.Push(info);
return false;
}
if (e.type == 13 && JSystem.CurrentTimeMillis() - this.touchBegin_ > 1000L && (component.value & 65535) < this.list1_.Length && this.list1_[component.value & 65535] != -1)
{
this.touchBegin_ = 0L;
SubForm info = new SubForm(TYPE_RESIDENT_INFO);
Vector humans = new Vector();
humans.AddElement(this.apdat_.GetHuman(this.list1_[component.value & 65535]));
info.ary1_ = humans;
info.human_ = this.apdat_.GetHuman(this.list1_[component.value & 65535]);
info.page_ = 0;
base.Push(info);
return false;
}
if (e.type == 10 || e.type == 6)
{
this.touchBegin_ = 0L;
}
}
}
else
{
// Long press on component 3 opens details for editResidents_[select_]. Slot 3 opens the friend
// form with value1_ 2, and other slots open the resident form; select_ must be below
// editResidents_.Length and that slot non-null.
if (this.type_ == TYPE_SYUTUDOU_KAKUNIN)
{
if (component.id == 3)
{
if (this.touchBegin_ == 0L)
{
this.touchBegin_ = JSystem.CurrentTimeMillis();
}
if (e.type == 13 && JSystem.CurrentTimeMillis() - this.touchBegin_ > 1000L && this.select_ < this.apdat_.editResidents_.Length && this.apdat_.editResidents_[this.select_] != null)
{
this.touchBegin_ = 0L;
if (this.select_ == 3)
{
SubForm info = new SubForm(TYPE_FRIEND_INFO);
Vector humans = new Vector();
humans.AddElement(this.apdat_.editResidents_[this.select_]);
info.ary1_ = humans;
info.human_ = this.apdat_.editResidents_[this.select_];
info.page_ = this.select_;
info.value1_ = 2;
base.Push(info);
}
else
{
SubForm info = new SubForm(TYPE_RESIDENT_INFO);
Vector humans = new Vector();
humans.AddElement(this.apdat_.editResidents_[this.select_]);
info.ary1_ = humans;
info.human_ = this.apdat_.editResidents_[this.select_];
info.page_ = this.select_;
base.Push(info);
return false;
}
}
if (e.type == 10 || e.type == 6)
{
this.touchBegin_ = 0L;
}
}
}
else
{
// Only component 3 carrying the select_ code counts here. Event type 13 also clears select2_, and
// types 5, 10 and 6 reset the long-press timer.
if (this.type_ == TYPE_EDIT_TEAM)
{
if (component.id == 3)
{
if ((component.value & -65536) == 131072)
{
if (this.touchBegin_ == 0L)
{
this.touchBegin_ = JSystem.CurrentTimeMillis();
}
if (e.type == 13)
{
this.select2_ = -1;
}
if (e.type == 13 && this.touchBegin_ > 0L && JSystem.CurrentTimeMillis() - this.touchBegin_ > 1000L && this.apdat_.editResidents_[this.select_] != null)
{
this.touchBegin_ = 0L;
if (this.select_ == 3)
{
SubForm info = new SubForm(TYPE_FRIEND_INFO);
info.ary1_ = new Vector();
info.ary1_.AddElement(this.apdat_.editResidents_[this.select_]);
info.human_ = this.apdat_.editResidents_[this.select_];
info.page_ = this.select_;
info.value1_ = 2;
base.Push(info);
}
else
{
SubForm info = new SubForm(TYPE_RESIDENT_INFO);
info.ary1_ = new Vector();
info.ary1_.AddElement(this.apdat_.editResidents_[this.select_]);
info.human_ = this.apdat_.editResidents_[this.select_];
info.page_ = this.select_;
base.Push(info);
}
return false;
}
if (e.type == 5)
{
this.touchBegin_ = 0L;
}
if (e.type == 10 || e.type == 6)
{
this.touchBegin_ = 0L;
}
}
}
}
else
{
// Same paging as the recycle shop.
if (this.type_ == TYPE_ITEM_SHOP)
{
bool result = true;
int oldPage = this.page_;
int newPage = this.page_;
if (component.id == 33 && (component.value & -65536) == 1114112)
{
if (e.type == 5)
{
newPage = (component.value & 65535);
}
result = false;
}
if (newPage != oldPage)
{
this.page_ = newPage;
this.scrollValue_ = 0;
this.select_ = -1;
this.ary1_ = (Vector)this.ary2_.ElementAt(this.page_);
this.touchScroll_ = 0;
this.numElements_ = this.ary1_.Size();
this.numMaxElements_ = this.numElements_;
}
return result;
}
// Paging variant: ary1_ keeps every page, and the chosen page's Vector is stored in ary3_.
if (this.type_ == TYPE_FRIEND_SENTAKU_LIST)
{
bool result = true;
int oldPage = this.page_;
int newPage = this.page_;
if (component.id == 33 && (component.value & -65536) == 1114112)
{
if (e.type == 5)
{
newPage = (component.value & 65535);
}
result = false;
}
if (newPage != oldPage)
{
this.page_ = newPage;
this.scrollValue_ = 0;
this.select_ = -1;
Vector pageList = (Vector)this.ary1_.ElementAt(this.page_);
this.touchScroll_ = 0;
this.numElements_ = pageList.Size();
this.numMaxElements_ = this.numElements_;
this.ary3_ = pageList;
}
return result;
}
}
}
}
}
}
}
return true;
}

/// <summary>
/// Opens resident details for ary3_'s element at select_. It passes the whole list and uses select_
/// as page_, so the detail form starts on that resident. Callers must keep select_ within ary3_. It
/// returns false after pushing and true for other types.
/// </summary>
public bool ListNagaoshi()
{
if (this.type_ == TYPE_RESIDENT_LIST || this.type_ == TYPE_RESIDENT_POWERUP_LIST || this.type_ == TYPE_RESIDENT_CELL_LIST || this.type_ == TYPE_SYUGYOU_RESIDENT_LIST || this.type_ == TYPE_NOURYOKU_SYUUTOKU_RESIDENT_LIST || this.type_ == TYPE_ITEM_RESIDENT_LIST || this.type_ == TYPE_GOUSEI_RESIDENT_LIST)
{
this.touchBegin_ = 0L;
SubForm info = new SubForm(TYPE_RESIDENT_INFO);
info.ary1_ = this.ary3_;
info.human_ = (Human)this.ary3_.ElementAt(this.select_);
info.page_ = this.select_;
base.Push(info);
return false;
}
return true;
}

/// <summary>
/// Links the new form to this one and its row index, which UpdateMenuLayout uses to line the
/// submenu up with that row.
/// </summary>
public SubForm MakeSubMenu(int type, int x, int y, int menuIndex)
{
return new SubForm(type, x, y)
{
submenuParent_ = this,
submenuIndex_ = menuIndex
};
}

/// <summary>
/// Picks MENUHEIGHT_M when the estimated menu bottom passes the usable screen height, and
/// MENUHEIGHT_L otherwise. A submenu estimates from its parent's top and row count at 25 pixels per
/// row, then sits at parentY + index * (menuHeight_ - 1), so adjacent rows overlap by one pixel.
/// </summary>
public void UpdateMenuLayout()
{
int screenH = this.view_.GetGameHeight();
if (this.pad_.GetMode() == 3)
{
// In pad mode 3, 44 pixels of pad scaled into view units, plus a 10-pixel margin and truncated,
// are reserved at the bottom.
screenH -= (int)(44f * this.pad_.GetScaleRatio() / this.view_.GetScaleRatio() + 10f);
}
int menuBottom = this.y_ + this.menus_.Length * 26;
if (this.submenuParent_ != null)
{
menuBottom = this.submenuParent_.y_ + this.submenuParent_.menus_.Length * 25;
}
if (screenH < menuBottom)
{
this.menuHeight_ = MENUHEIGHT_M;
}
else
{
this.menuHeight_ = MENUHEIGHT_L;
}
if (this.submenuParent_ != null)
{
this.y_ = this.submenuParent_.y_ + this.submenuIndex_ * (this.menuHeight_ - 1);
}
}

public object[] GetNotes()
{
object[] result = null;
if (MyFormBase.Jp())
{
return result;
}
return result;
}

/// <summary>
/// Builds a notes form whose textAry_ holds the caption at index 0 and the body text at index 1.
/// </summary>
public static SubForm MakeNotes(string caption, string text)
{
return new SubForm(TYPE_NOTES)
{
textAry_ = new string[]
{
caption,
text
}
};
}

public override int GetHashCode()
{
return base.GetHashCode();
}
}
}
