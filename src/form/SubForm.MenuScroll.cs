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
private void ScrollControl(int num, int showMax)
{
if (num <= 0)
{
return;
}
if (this.canvas_.CheckKeyRepeat(131072))
{
this.select_ = (this.select_ - 1 + num) % num;
}
else
{
if (this.canvas_.CheckKeyRepeat(524288))
{
this.select_ = (this.select_ + 1) % num;
}
}
this.ScrollUpdate(num, showMax);
}

public void ScrollUpdate(int num, int showMax)
{
this.ScrollUpdate(num, showMax, this.select_);
}

public void ScrollUpdate(int num, int showMax, int value)
{
if (num <= 0)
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
while (this.scrollValue_ > 0 && num < this.scrollValue_ + showMax)
{
this.scrollValue_--;
}
}

private void DrawScroll(Graphics g, int[] wnd, int num, int showMax, int expand)
{
this.apdat_.DrawVerticalScroll(g, wnd[MyFormBase.WNDRET_BOX_RIGHT] + 2, wnd[MyFormBase.WNDRET_BOX_TOP] + 1, 3, wnd[MyFormBase.WNDRET_BOX_BOTTOM] - wnd[MyFormBase.WNDRET_BOX_TOP] - 2 + expand, this.scrollValue_, num - 1, showMax);
}

private void DrawScroll(Graphics g, int[] wnd, int num, int showMax, int expand, int value)
{
this.apdat_.DrawVerticalScroll(g, wnd[MyFormBase.WNDRET_BOX_RIGHT] + 2, wnd[MyFormBase.WNDRET_BOX_TOP] + 1, 3, wnd[MyFormBase.WNDRET_BOX_BOTTOM] - wnd[MyFormBase.WNDRET_BOX_TOP] - 2 + expand, value, num - 1, showMax);
}

private void DrawHorizontalScroll(Graphics g, int[] wnd, int y, int num, int showMax)
{
this.apdat_.DrawHorizontallScroll(g, wnd[MyFormBase.WNDRET_BOX_RIGHT] + 2, wnd[MyFormBase.WNDRET_BOX_TOP] + 1, 3, wnd[MyFormBase.WNDRET_BOX_BOTTOM] - wnd[MyFormBase.WNDRET_BOX_TOP] - 2, this.scrollValue_, num - 1, showMax);
}

private void AddMenu(int menuId, int state)
{
if (this.menus_ == null)
{
this.menus_ = new int[0][];
}
int[][] array = new int[this.menus_.Length + 1][];
if (this.menus_.Length > 0)
{
JSystem.Arraycopy(this.menus_, 0, array, 0, this.menus_.Length);
}
array[array.Length - 1] = new int[]
{
menuId,
state
};
this.menus_ = array;
}

public void DrawMenu(Graphics g)
{
int num = 180;
int num2 = 32;
int num3 = 1;
int num4 = this.menus_.Length;
int num5 = num + 10;
int num6 = num2 + 4;
for (int i = 0; i < this.menus_.Length; i++)
{
int[] array = this.menus_[i];
int num7 = 0;
int num8 = i;
int num9 = (VIEW_W - num5 * num3 + (num5 - num)) / 2 + num7 * num5;
int num10 = (VIEW_H - 46 - num6 * num4 + (num6 - num2)) / 2 + num8 * num6;
int num11 = Graph.Easing(1, num, 5, this.frame_, 80);
int num14 = Graph.Easing(1, num2, 5, this.frame_, 80);
if (this.frame2_ > 0 && array[0] != this.selectMenu_)
{
num11 = Graph.Easing(num, 0, 5, this.frame2_, 80);
num14 = Graph.Easing(num2, 0, 5, this.frame2_, 80);
if (num11 <= 0)
{
continue;
}
}
bool flag = true;
if (array[0] == 0 && !this.apdat_.CheckAlreadyEvent(16))
{
flag = false;
}
if (array[0] == 1 && !this.apdat_.CheckAlreadyEvent(30))
{
flag = false;
}
if (array[0] == 9 && !this.apdat_.CheckAlreadyEvent(28))
{
flag = false;
}
string text = SubForm.MENU_STR[array[0]];
if (!flag)
{
text = "？？？？";
}
int[] array2 = AppData.DrawMenuBox(g, num9, num10, num11, num14, false, !flag);
if (flag)
{
int num15 = (num14 >= num2 - 4) ? (num2 - 4) : num14;
if (array[0] == 1)
{
num15 = ((num14 * 5 < num2) ? (num14 + 5) : num2);
}
g.ClipRect((float)(array2[0] + 1), 0f, (float)(array2[2] - 3), (float)(num10 + num15), true);
if (array[0] == 6)
{
this.apdat_.resCom_.seb[159].DrawFrame(g, (float)(num9 + 30 - 12), (float)(num10 + num2 - 4), this.apdat_.resCom_.img, 30, -1);
}
if (array[0] == 9)
{
this.apdat_.resCom_.seb[57].DrawFrame(g, (float)(num9 + 30 - 12), (float)(num10 + num2 - 4), this.apdat_.resCom_.img, 0, -1);
}
if (array[0] == 7)
{
this.apdat_.DrawSebScale2(g, (float)(num9 + 30 - 27), (float)(num10 - 1), this.apdat_.resInterface_.seb[138], 0, 200, null, null);
}
if (array[0] == 8)
{
this.apdat_.resInterface_.seb[136].DrawFrame(g, (float)(num9 + 30 - 21), (float)(num10 + 5), this.apdat_.resInterface_.img, 0, -1);
}
if (array[0] == 10)
{
this.apdat_.resGame_.seb[44].DrawFrame(g, (float)(num9 + 30 - 29), (float)(num10 + 3), this.apdat_.resGame_.img, 4, -1);
}
if (array[0] == 4)
{
int num16 = 0;
for (int j = 0; j < this.apdat_.editResidents_.Length; j++)
{
if (this.apdat_.editResidents_[j] != null)
{
Human human = this.apdat_.editResidents_[j];
if (human.GetCharacter().bodySize_ == 1)
{
int num17 = num9 + 15 + num16 * 18;
human.GetCharacter().DrawPanelChara(g, num17, num10 + num2);
num16++;
if (num16 >= 2)
{
break;
}
}
}
}
}
if (array[0] == 0)
{
int num18 = 300;
data.Character character = this.apdat_.characters_[num18];
int num19 = character.GetAttackMotionArray(false)[0][1];
int num20 = this.apdat_.attackMotionData_[num19].seb_;
Seb seb = this.apdat_.resBody_.seb[num20];
int num21 = -1;
for (int k = 0; k < seb.GetMaxFrame(); k++)
{
int[] sprite = seb.GetSprite(k, 5);
if (sprite[1] != -1)
{
num21 = k;
break;
}
}
character.Draw(g, num9 + 30 - 15, num10 + num2, 0, num20, num21);
}
if (array[0] == 1)
{
this.apdat_.resCom_.seb[157].DrawFrame(g, (float)(num9 + 4), (float)(num10 + 2), this.apdat_.resCom_.img, 27, -1);
}
if (array[0] == 2)
{
this.apdat_.resInterface_.seb[137].DrawFrame(g, (float)(num9 + 8 + 1), (float)(num10 + 5), this.apdat_.resInterface_.img, 0, -1);
}
if (array[0] == 3)
{
this.apdat_.resGame_.seb[17].DrawFrame(g, (float)(num9 + 30 - 15 + 2), (float)(num10 + num2 - 4), this.apdat_.resGame_.img, 0, -1);
}
if (array[0] == 5)
{
this.apdat_.resCom_.seb[65].DrawFrame(g, (float)(num9 + 30 - 15), (float)(num10 + num2), this.apdat_.resCom_.img, 0, -1);
this.apdat_.resCom_.seb[65].DrawFrame(g, (float)(num9 + 30 - 15 + 23), (float)(num10 + num2), this.apdat_.resCom_.img, 1, -1);
}
g.PopClip();
}
g.ClipRect((float)(array2[0] + 1), (float)array2[1], (float)(array2[2] - 3), (float)(array2[3] - 2), true);
AppData.DrawStringShadow(g, text, (float)(num9 + num / 2), (float)(num10 + num2 / 2), AppData.COLOR_WHITE, AppData.COLOR_BLACK, 34);
if (!flag)
{
this.apdat_.resCom_.seb[108].DrawFrame(g, (float)(num9 + 30 - 12), (float)(num10 + 10), this.apdat_.resCom_.img, 0, -1);
}
bool flag2 = false;
int num22 = 0;
if (array[0] == 4)
{
num22 = this.apdat_.residents_.Size();
}
if (array[0] == 5)
{
num22 = this.apdat_.GetResidentFriendList().Size();
}
if (array[0] == 2)
{
for (int l = 0; l < this.apdat_.stageItemData_.Length; l++)
{
if (this.apdat_.stageItemData_[l] != null)
{
num22 += this.apdat_.stageItemData_[l].GetStock();
}
}
}
if (array[0] == 11)
{
flag2 = true;
}
if (array[0] == 3 && this.apdat_.ExistNewResident())
{
flag2 = true;
}
if (array[0] == 4 && this.apdat_.ExistNewResident())
{
flag2 = true;
}
if (array[0] == 0 && !this.apdat_.CheckAlreadyEvent(19))
{
flag2 = false;
}
if (array[0] == 1 && !this.apdat_.CheckAlreadyEvent(31))
{
flag2 = false;
}
if (array[0] == 9 && !this.apdat_.CheckAlreadyEvent(28))
{
flag2 = false;
for (int m = 0; m < this.apdat_.stageItemData_.Length; m++)
{
if (this.apdat_.stageItemData_[m] != null && this.apdat_.stageItemData_[m].level_ <= this.apdat_.GetItemShopLevel() && this.apdat_.stageItemData_[m].purchaseNew_)
{
flag2 = true;
break;
}
}
}
if (flag && flag2 && this.update_ / 10 % 2 == 0)
{
this.apdat_.resCom_.seb[85].DrawFrame(g, (float)(array2[0] + 2), (float)(array2[1] + 2), this.apdat_.resCom_.img, 0, -1);
}
if (num22 > 0)
{
this.apdat_.resInterface_.seb[4].DrawFrame(g, (float)(num9 + num - 16), (float)(num10 + num2 / 2), this.apdat_.resInterface_.img, 0, -1);
this.apdat_.DrawNumImage(g, 21, string.Empty, (long)num22, string.Empty, num9 + num - 16, num10 + num2 / 2, 0, 34);
}
g.PopClip();
if (flag && this.frame_ >= 10 && this.selectMenu_ == -1)
{
surface.GameView.AddTouch(g, 32, array2[0], array2[1], array2[2], array2[3], 131072 | i);
}
if (flag && this.frame_ >= 10 && this.selectMenu_ == -1)
{
if (array[0] == 0 && this.apdat_.yuudouTextData_[3].state_ == 1)
{
this.apdat_.resCom_.seb[1].Draw(g, (float)array2[0], (float)(array2[1] + array2[3] / 2), this.apdat_.resCom_.img, -1);
}
if (array[0] == 1 && this.apdat_.yuudouTextData_[6].state_ == 1)
{
this.apdat_.resCom_.seb[1].Draw(g, (float)array2[0], (float)(array2[1] + array2[3] / 2), this.apdat_.resCom_.img, -1);
}
if (array[0] == 9 && this.apdat_.yuudouTextData_[5].state_ == 1)
{
this.apdat_.resCom_.seb[1].Draw(g, (float)array2[0], (float)(array2[1] + array2[3] / 2), this.apdat_.resCom_.img, -1);
}
}
}
}

private int[] FrameMenu()
{
return this.FrameMenu(-1);
}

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
if (this.canvas_.CheckKeyPulse(1048576) || ((this.type_ == 32 || this.type_ == 33 || this.type_ == 34) && this.canvas_.CheckKeyPulse(262144)))
{
this.formMan_.DrawAllForms();
return this.menus_[this.select_];
}
if (this.apdat_.IsPushSoftLabel(3) || ((this.type_ == 32 || this.type_ == 33 || this.type_ == 34) && this.canvas_.CheckKeyPulse(65536)))
{
this.result_ = backResult;
base.Pop();
}
return null;
}

private void SetEvent(int index)
{
int num = this.eventIds_[index];
if (this.resEvents_[num] == null)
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
Log.Info("img" + num + ".inf\tseb" + num + ".inf", null);
}
this.resEvents_[num] = new ResourceManager("img" + num + ".inf", "seb" + num + ".inf", null, null, null, null, null);
this.resEvents_[num].Load(RecordStore.ReadRecord(1, 4), 3);
this.frame_ = 0;
if (this.eventAnim_ != null)
{
for (int j = 0; j < this.eventAnim_.Length; j++)
{
this.eventAnim_[j] = 0;
}
}
if (num == 0)
{
this.jingle_ = 7;
}
if (num == 1)
{
this.jingle_ = 5;
}
}
}

public bool IsMenu()
{
return this.type_ == 32 || this.type_ == 33 || this.type_ == 34;
}

public static int GetBoxHeaderY(int boxTop)
{
return boxTop - 16;
}

public static int GetBoxFooterY(int boxBottom)
{
return boxBottom + 4;
}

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

private void DrawMeter(Graphics g, int x, int y, int value, int max, int scaleNum, bool rev)
{
value = AppData.Clamp(value, 0, max);
x -= 28;
y -= 2;
g.SetColor(Graphics.GetColorOfRGB(0, 0, 0));
g.FillRect((float)(x + 28), (float)(y + 2), (float)(scaleNum * 2 + 3), 8f);
g.SetColor(Graphics.GetColorOfRGB(64, 64, 64));
g.FillRect((float)(x + 29), (float)(y + 3), (float)(scaleNum * 2 + 1), 6f);
int num = max / scaleNum;
int num2 = value;
int num3 = x + 30;
if (rev)
{
num3 += (scaleNum - 1) * 2;
}
for (int i = 0; i < scaleNum; i++)
{
int num4 = 4;
g.SetColor(Graphics.GetColorOfRGB(32, 32, 32));
g.FillRect((float)num3, (float)(y + 4), 1f, (float)num4);
int num5 = AppData.ClampMax(num2 * num4 / num, num4);
if (num5 > 0)
{
g.SetColor(Graphics.GetColorOfRGB(64, 255, 128));
g.FillRect((float)num3, (float)(y + 4 + num4 - num5), 1f, (float)num5);
}
num2 -= num;
if (rev)
{
num3 -= 2;
}
else
{
num3 += 2;
}
}
}

public override bool CheckMainWindow()
{
return false;
}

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
if (this.type_ == 13 && component.id == 32)
{
if ((component.value & -65536) == 786432)
{
this.select2_ = (component.value & 65535);
return false;
}
}
else
{
if (this.type_ == TYPE_RECYCLE_SHOP)
{
bool result = true;
int num = this.page_;
int num2 = this.page_;
if (component.id == 33 && (component.value & -65536) == 1114112)
{
if (e.type == 5)
{
num2 = (component.value & 65535);
}
result = false;
}
if (num2 != num)
{
this.page_ = num2;
this.scrollValue_ = 0;
this.select_ = -1;
this.ary1_ = (Vector)this.ary2_.ElementAt(this.page_);
this.touchScroll_ = 0;
this.numElements_ = this.ary1_.Size();
this.numMaxElements_ = this.numElements_;
}
return result;
}
if (this.type_ == 12)
{
bool result2 = true;
int num3 = this.page_;
int num4 = this.page_;
if (component.id == 33 && (component.value & -65536) == 1114112)
{
if (e.type == 5)
{
num4 = (component.value & 65535);
}
result2 = false;
}
if (num4 != num3)
{
this.page_ = num4;
this.scrollValue_ = 0;
this.select_ = -1;
this.ary1_ = (Vector)((Vector)this.ary2_.ElementAt(this.page_));
this.touchScroll_ = 0;
this.numElements_ = this.ary1_.Size();
this.numMaxElements_ = this.numElements_;
}
return result2;
}
if (this.type_ == 52)
{
bool result3 = true;
int num5 = this.page_;
int num6 = this.page_;
if (component.id == 33 && (component.value & -65536) == 1114112)
{
if (e.type == 5)
{
num6 = (component.value & 65535);
}
result3 = false;
}
if (num6 != num5)
{
this.page_ = num6;
this.scrollValue_ = 0;
this.select_ = -1;
this.ary1_ = (Vector)this.ary2_.ElementAt(this.page_);
this.touchScroll_ = 0;
this.numElements_ = this.ary1_.Size();
this.numMaxElements_ = this.numElements_;
}
return result3;
}
if (this.type_ == 68)
{
bool result4 = true;
int num7 = this.page_;
int num8 = this.page_;
if (component.id == 33 && (component.value & -65536) == 1114112)
{
if (e.type == 5)
{
num8 = (component.value & 65535);
}
result4 = false;
}
if (num8 != num7)
{
this.page_ = num8;
this.scrollValue_ = 0;
this.select_ = -1;
this.ary1_ = (Vector)this.ary2_.ElementAt(this.page_);
this.touchScroll_ = 0;
this.numElements_ = this.ary1_.Size();
this.numMaxElements_ = this.numElements_;
}
return result4;
}
if (this.type_ == 17 || this.type_ == 18 || this.type_ == TYPE_RESIDENT_CELL_LIST || this.type_ == TYPE_SYUGYOU_RESIDENT_LIST || this.type_ == 42 || this.type_ == TYPE_ITEM_RESIDENT_LIST || this.type_ == TYPE_RESIDENT_RECYCLE_LIST || this.type_ == 67)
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
SubForm subForm = new SubForm(10);
Vector vector = new Vector();
vector.AddElement(this.human_);
subForm.ary1_ = vector;
subForm.human_ = this.human_;
subForm.page_ = 0;
base.Push(subForm);
return false;
}
if (e.type == 13 && JSystem.CurrentTimeMillis() - this.touchBegin_ > 1000L && (component.value & 65535) < this.list1_.Length && this.list1_[component.value & 65535] != -1)
{
this.touchBegin_ = 0L;
SubForm subForm2 = new SubForm(10);
Vector vector2 = new Vector();
vector2.AddElement(this.apdat_.GetHuman(this.list1_[component.value & 65535]));
subForm2.ary1_ = vector2;
subForm2.human_ = this.apdat_.GetHuman(this.list1_[component.value & 65535]);
subForm2.page_ = 0;
base.Push(subForm2);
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
if (this.type_ == 16)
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
SubForm subForm3 = new SubForm(TYPE_FRIEND_INFO);
Vector vector3 = new Vector();
vector3.AddElement(this.apdat_.editResidents_[this.select_]);
subForm3.ary1_ = vector3;
subForm3.human_ = this.apdat_.editResidents_[this.select_];
subForm3.page_ = this.select_;
subForm3.value1_ = 2;
base.Push(subForm3);
}
else
{
SubForm subForm4 = new SubForm(10);
Vector vector4 = new Vector();
vector4.AddElement(this.apdat_.editResidents_[this.select_]);
subForm4.ary1_ = vector4;
subForm4.human_ = this.apdat_.editResidents_[this.select_];
subForm4.page_ = this.select_;
base.Push(subForm4);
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
if (this.type_ == 15)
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
SubForm subForm5 = new SubForm(TYPE_FRIEND_INFO);
subForm5.ary1_ = new Vector();
subForm5.ary1_.AddElement(this.apdat_.editResidents_[this.select_]);
subForm5.human_ = this.apdat_.editResidents_[this.select_];
subForm5.page_ = this.select_;
subForm5.value1_ = 2;
base.Push(subForm5);
}
else
{
SubForm subForm6 = new SubForm(10);
subForm6.ary1_ = new Vector();
subForm6.ary1_.AddElement(this.apdat_.editResidents_[this.select_]);
subForm6.human_ = this.apdat_.editResidents_[this.select_];
subForm6.page_ = this.select_;
base.Push(subForm6);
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
if (this.type_ == TYPE_ITEM_SHOP)
{
bool result5 = true;
int num9 = this.page_;
int num10 = this.page_;
if (component.id == 33 && (component.value & -65536) == 1114112)
{
if (e.type == 5)
{
num10 = (component.value & 65535);
}
result5 = false;
}
if (num10 != num9)
{
this.page_ = num10;
this.scrollValue_ = 0;
this.select_ = -1;
this.ary1_ = (Vector)this.ary2_.ElementAt(this.page_);
this.touchScroll_ = 0;
this.numElements_ = this.ary1_.Size();
this.numMaxElements_ = this.numElements_;
}
return result5;
}
if (this.type_ == 56)
{
bool result6 = true;
int num11 = this.page_;
int num12 = this.page_;
if (component.id == 33 && (component.value & -65536) == 1114112)
{
if (e.type == 5)
{
num12 = (component.value & 65535);
}
result6 = false;
}
if (num12 != num11)
{
this.page_ = num12;
this.scrollValue_ = 0;
this.select_ = -1;
Vector vector5 = (Vector)this.ary1_.ElementAt(this.page_);
this.touchScroll_ = 0;
this.numElements_ = vector5.Size();
this.numMaxElements_ = this.numElements_;
this.ary3_ = vector5;
}
return result6;
}
}
}
}
}
}
}
return true;
}

public bool ListNagaoshi()
{
if (this.type_ == 17 || this.type_ == 18 || this.type_ == TYPE_RESIDENT_CELL_LIST || this.type_ == TYPE_SYUGYOU_RESIDENT_LIST || this.type_ == 42 || this.type_ == TYPE_ITEM_RESIDENT_LIST || this.type_ == 67)
{
this.touchBegin_ = 0L;
SubForm subForm = new SubForm(10);
subForm.ary1_ = this.ary3_;
subForm.human_ = (Human)this.ary3_.ElementAt(this.select_);
subForm.page_ = this.select_;
base.Push(subForm);
return false;
}
return true;
}

public SubForm MakeSubMenu(int type, int x, int y, int menuIndex)
{
return new SubForm(type, x, y)
{
submenuParent_ = this,
submenuIndex_ = menuIndex
};
}

public void UpdateMenuLayout()
{
int num = this.view_.GetGameHeight();
if (this.pad_.GetMode() == 3)
{
num -= (int)(44f * this.pad_.GetScaleRatio() / this.view_.GetScaleRatio() + 10f);
}
int num2 = this.y_ + this.menus_.Length * 26;
if (this.submenuParent_ != null)
{
num2 = this.submenuParent_.y_ + this.submenuParent_.menus_.Length * 25;
}
if (num < num2)
{
this.menuHeight_ = 24;
}
else
{
this.menuHeight_ = 26;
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

public static SubForm MakeNotes(string caption, string text)
{
return new SubForm(9)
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
