/*
 * Draws numbers, times and fractions on a Graphics surface as sprite frames from the resNum_
 * sprite sets, and supplies helpers for menu boxes, text history, time strings and resident,
 * character and item lists. Every number drawer follows the same path: measure digits by repeated
 * division by ten, compute a total width, shift x and y by the anchor bits, then draw one frame
 * per character left to right. Anchor bit 2 centres horizontally and bit 4 right-aligns; bit 32
 * centres vertically and bit 64 bottom-aligns. Header and footer characters map to frame c - 48,
 * so '0' is frame 0, and a space advances without drawing.
 */
using System;
using System.Linq;
using kairo.unity.form;
using kairo.unity.ui;
using kairo.unity.util;
using data;
using form;
using game;
using java.lang;
using java.util;

namespace main
{
	public partial class AppData : SaveRecorder
	{
		/// <summary>
		/// Draws header, optional frame 13, digits and footer, each at scale percent of the frame-0
		/// sprite size through DrawSebScale2, and returns the anchored left x. Example: value -305,
		/// no header or footer, w 10, padding 2, centred: three digits plus the sign slot give
		/// 4*12-2 = 46 px, so x moves left 23, and the digits come out as 305/100=3, 5/10=0, 5/1=5.
		/// </summary>
		public int DrawNumImageScale(Graphics g, int seb, string header, long value, string footer, int x, int y, int padding, int anchor, int scale)
		{
			var spr = resNum_.seb[seb].GetSprite(0, 0);
			var w = spr[4] * scale / 100;
			var h = spr[5] * scale / 100;
			var isM = false;
			if (value < 0)
			{
				value *= -1;
				isM = true;
			}
			// max ends as the place value of the leading digit, such as 100 for 305, so the draw
			// loop can peel digits from the left.
			long digitCount = 1;
			long max = 1;
			var v = value;
			while (v / 10 > 0L)
			{
				v /= 10;
				max *= 10;
				digitCount++;
			}
			var l = digitCount + StringEx.Length(header) + StringEx.Length(footer);
			if (isM)
			{
				l += 1;
			}
			// The last glyph has no trailing padding, hence the subtraction of one padding.
			l = l * (w + padding) - padding;
			if ((anchor & 2) != 0)
			{
				x -= (int)(l / 2);
			}
			else if ((anchor & 4) != 0)
			{
				x -= (int)l;
			}
			if ((anchor & 32) != 0)
			{
				y -= h / 2;
			}
			else if ((anchor & 64) != 0)
			{
				y -= h;
			}
			var x2 = x;
			for (int i = 0; i < StringEx.Length(header); i++)
			{
				var c = StringEx.CharAt(header, i);
				if (c != ' ')
				{
					DrawSebScale2(g, x, y, resNum_.seb[seb], c - 48, scale);
				}
				x += w + padding;
			}
			// Frame 13 is drawn only when the sprite set has more than 13 frames, yet the width
			// above reserves its slot whenever the value is negative.
			if (isM && 13 < resNum_.seb[seb].GetMaxFrame())
			{
				DrawSebScale2(g, x, y, resNum_.seb[seb], 13, scale);
				x += w + padding;
			}
			var nowValue = value;
			long n = 0;
			while (n < digitCount)
			{
				DrawSebScale2(g, x, y, resNum_.seb[seb], (int)(nowValue / max), scale);
				nowValue %= max;
				max /= 10;
				x += w + padding;
				n += 1;
			}
			for (int j = 0; j < StringEx.Length(footer); j++)
			{
				var c = StringEx.CharAt(footer, j);
				if (c != ' ')
				{
					DrawSebScale2(g, x, y, resNum_.seb[seb], c - 48, scale);
				}
				x += w + padding;
			}
			return x2;
		}

		/// <summary>
		/// Draws a seconds count as h, colon-style groups, using frame 10 as a separator that
		/// advances only 5 px. Example: 3725 gives hour 1, min 2, sec 5.
		/// </summary>
		public int DrawTimeImage(Graphics g, long second, int x, int y, int anchor, int seb)
		{
			var spr = resNum_.seb[seb].GetSprite(0, 0);
			var w = spr[4];
			var h = spr[5];
			var hour = second / 3600;
			var min = second % 3600 / 60;
			var sec = second % 60;
			// Width reserves GetFig(hour) slots plus two GetFig(99) slots, plus 10 px for the two
			// 5-px separators; with no hours only the minute and second slots and one separator
			// count.
			var l = GetFig(hour) + GetFig(99) + GetFig(99);
			l = l * w + 10;
			if (hour == 0L)
			{
				l = GetFig(99) + GetFig(99);
				l = l * w + 5;
			}
			if ((anchor & 2) != 0)
			{
				x -= l / 2;
			}
			else if ((anchor & 4) != 0)
			{
				x -= l;
			}
			if ((anchor & 32) != 0)
			{
				y -= h / 2;
			}
			else if ((anchor & 64) != 0)
			{
				y -= h;
			}
			var x2 = x;
			if (hour > 0L)
			{
				DrawNumImage(g, seb, hour, x, y, 0, 1);
				x += GetFig(hour) * w;
				resNum_.seb[seb].DrawFrame(g, x, y, resNum_.img, 10, -1);
				x += 5;
			}
			// When GetFig reports 1 for the minutes, a frame-0 glyph is drawn first so the field
			// fills the slot sized by GetFig(99); the seconds below get the same treatment.
			if (GetFig(min) == 1)
			{
				resNum_.seb[seb].DrawFrame(g, x, y, resNum_.img, 0, -1);
				x += w;
			}
			DrawNumImage(g, seb, min, x, y, 0, 1);
			x += GetFig(min) * w;
			resNum_.seb[seb].DrawFrame(g, x, y, resNum_.img, 10, -1);
			x += 5;
			if (GetFig(sec) == 1)
			{
				resNum_.seb[seb].DrawFrame(g, x, y, resNum_.img, 0, -1);
				x += w;
			}
			DrawNumImage(g, seb, sec, x, y, 0, 1);
			return x2;
		}

		/// <summary>
		/// Splits the value by 100 into a whole part and a two-place remainder, so 1234 draws 12,
		/// frame 10, then 34, and 1205 draws 12, frame 10, frame 0, 5.
		/// </summary>
		public int DrawMillTimeImage(Graphics g, long second, int x, int y, int anchor, int seb)
		{
			var spr = resNum_.seb[seb].GetSprite(0, 0);
			var w = spr[4];
			var h = spr[5];
			var sec = second / 100;
			var mill = second % 100;
			var l = GetFig(sec) + GetFig(99);
			l = l * w + 5;
			if ((anchor & 2) != 0)
			{
				x -= l / 2;
			}
			else if ((anchor & 4) != 0)
			{
				x -= l;
			}
			if ((anchor & 32) != 0)
			{
				y -= h / 2;
			}
			else if ((anchor & 64) != 0)
			{
				y -= h;
			}
			var x2 = x;
			DrawNumImage(g, seb, sec, x, y, 0, 1);
			x += GetFig(sec) * w;
			resNum_.seb[seb].DrawFrame(g, x, y, resNum_.img, 10, -1);
			x += 5;
			if (GetFig(mill) == 1)
			{
				resNum_.seb[seb].DrawFrame(g, x, y, resNum_.img, 0, -1);
				x += w;
			}
			DrawNumImage(g, seb, mill, x, y, 0, 1);
			return x2;
		}

		/// <summary>
		/// Draws num, then frame 23, then max, for example 3 and 10 as the two numbers around frame
		/// 23.
		/// </summary>
		public int DrawSlushNum(Graphics g, int seb, int x, int y, int num, int max, int anchor)
		{
			var spr = resNum_.seb[seb].GetSprite(0, 0);
			var w = spr[4];
			var h = spr[5];
			// The separator's width comes from the bounding rect of frame 23 rather than the digit
			// width, with 2 px added as spacing around it.
			var slushWidth = resNum_.seb[seb].GetBoundingRect(23)[2];
			var l = GetFig(num) * w + GetFig(max) * w + slushWidth + 2;
			if ((anchor & 2) != 0)
			{
				x -= l / 2;
			}
			else if ((anchor & 4) != 0)
			{
				x -= l;
			}
			if ((anchor & 32) != 0)
			{
				y -= h / 2;
			}
			else if ((anchor & 64) != 0)
			{
				y -= h;
			}
			var tx = x;
			var x2 = x;
			DrawNumImage(g, seb, string.Empty, num, string.Empty, tx, y, 0, 1);
			tx += GetFig(num) * w;
			// Frame 23 is placed 1 px right and 1 px up of the digit baseline.
			resNum_.seb[seb].DrawFrame(g, tx + 1, y - 1, resNum_.img, 23, -1);
			tx += slushWidth + 2;
			DrawNumImage(g, seb, string.Empty, max, string.Empty, tx, y, 0, 1);
			return x2;
		}

		/// <summary>
		/// Draws a leading frame 13 for negative values or frame 12 otherwise, then digits and
		/// footer, unscaled through DrawFrame.
		/// </summary>
		public int DrawNumImagePlusMinus(Graphics g, int seb, long value, string footer, int x, int y, int padding, int anchor)
		{
			var spr = resNum_.seb[seb].GetSprite(0, 0);
			var w = spr[4];
			var h = spr[5];
			var isM = false;
			if (value < 0)
			{
				value *= -1;
				isM = true;
			}
			long digitCount = 1;
			long max = 1;
			var v = value;
			while (v / 10 > 0L)
			{
				v /= 10;
				max *= 10;
				digitCount++;
			}
			// The +1 reserves the leading frame slot, which is counted whether or not that frame
			// exists in the sprite set.
			var l = digitCount + StringEx.Length(footer) + 1;
			l = l * (w + padding) - padding;
			if ((anchor & 2) != 0)
			{
				x -= (int)(l / 2);
			}
			else if ((anchor & 4) != 0)
			{
				x -= (int)l;
			}
			if ((anchor & 32) != 0)
			{
				y -= h / 2;
			}
			else if ((anchor & 64) != 0)
			{
				y -= h;
			}
			var x2 = x;
			if (isM)
			{
				if (13 < resNum_.seb[seb].GetMaxFrame())
				{
					resNum_.seb[seb].DrawFrame(g, x, y, resNum_.img, 13, -1);
					x += w + padding;
				}
			}
			else if (12 < resNum_.seb[seb].GetMaxFrame())
			{
				resNum_.seb[seb].DrawFrame(g, x, y, resNum_.img, 12, -1);
				x += w + padding;
			}
			var nowValue = value;
			long n = 0;
			while (n < digitCount)
			{
				resNum_.seb[seb].DrawFrame(g, x, y, resNum_.img, (int)(nowValue / max), -1);
				nowValue %= max;
				max /= 10;
				x += w + padding;
				n += 1;
			}
			for (var i = 0; i < StringEx.Length(footer); i++)
			{
				var c = StringEx.CharAt(footer, i);
				if (c != ' ')
				{
					resNum_.seb[seb].DrawFrame(g, x, y, resNum_.img, (int)(c - 48), -1);
				}
				x += w + padding;
			}
			return x2;
		}

		/// <summary>
		/// Draws digits in groups of three with frame 10 between the groups; the separator width w1
		/// is taken from the frame-10 sprite and the digit width w2 from frame 0.
		/// </summary>
		public int DrawNumConnmaImage(Graphics g, int seb, string header, long value, string footer, int x, int y, int padding, int anchor)
		{
			var r1_l = resNum_.seb[seb].GetSprite(10, 0);
			var w1 = r1_l[4];
			var r2_l = resNum_.seb[seb].GetSprite(0, 0);
			var w2 = r2_l[4];
			var h = r2_l[5];
			int digitCount = 1;
			long maxValue = 1;
			var v = value;
			while (v / 10 > 0)
			{
				v /= 10;
				maxValue *= 10;
				digitCount++;
			}
			int width = 0;
			if (StringEx.Length(header) > 0)
			{
				width++;
			}
			if (StringEx.Length(footer) > 0)
			{
				width++;
			}
			width += digitCount;
			width = width * (w2 + padding) - padding;
			// One separator per full group after the first: 7 digits give (7-1)/3 = 2 separators.
			width += (w1 * ((digitCount - 1) / 3));
			if (BitUtil.Check(anchor, 2))
			{
				x -= width / 2;
			}
			else if (BitUtil.Check(anchor, 4))
			{
				x -= width;
			}
			if ((anchor & 32) != 0)
			{
				y -= h / 2;
			}
			else if ((anchor & 64) != 0)
			{
				y -= h;
			}
			var ox = x;
			for (int i = 0; i < StringEx.Length(header); i++)
			{
				var ch = StringEx.CharAt(header, i);
				if (ch != ' ')
				{
					resNum_.seb[seb].DrawFrame(g, x, y, resNum_.img, ch - 48, -1);
				}
				x += w2 + padding;
			}
			var nowMaxValue = value;
			// Index of the digit after which the first separator goes. For 1234567: 7 - 6 - 1 = 0,
			// so frame 10 follows digits 0 and 3, and the check against digitCount - 1 keeps one
			// from trailing the last digit, giving 1 234 567.
			long connmaPriceCount = digitCount - (digitCount - 1) / 3 * 3 - 1;
			for (int i = 0; i < digitCount; i++)
			{
				resNum_.seb[seb].DrawFrame(g, x, y, resNum_.img, (int)(nowMaxValue / maxValue), -1);
				nowMaxValue %= maxValue;
				maxValue /= 10;
				x += w2 + padding;
				if (i == connmaPriceCount && i < digitCount - 1)
				{
					resNum_.seb[seb].DrawFrame(g, x, y, resNum_.img, 10, -1);
					connmaPriceCount += 3;
					x += w1 + padding;
				}
			}
			for (int i = 0; i < StringEx.Length(footer); i++)
			{
				var ch = StringEx.CharAt(footer, i);
				if (ch != ' ')
				{
					resNum_.seb[seb].DrawFrame(g, x, y, resNum_.img, ch - 48, -1);
				}
				x += w2 + padding;
			}
			return ox;
		}

		/// <summary>
		/// Draws the value with frame 18 placed before its last digit, padding to at least two
		/// digits so 5 draws as 0 then 5 and 1234 draws 123 then 4.
		/// </summary>
		public int DrawNumDotImage(Graphics g, int seb, string header, long value, string footer, int x, int y, int padding, int anchor)
		{
			var r1_l = resNum_.seb[seb].GetSprite(10, 0);
			var w1 = r1_l[4];
			var r2_l = resNum_.seb[seb].GetSprite(0, 0);
			var w2 = r2_l[4];
			var h = r2_l[5];
			int digitCount = 1;
			long max = 1;
			long v = value;
			while (v / 10 > 0L)
			{
				v /= 10;
				max *= 10;
				digitCount++;
			}
			// Forcing two digits with max 10 makes a single-digit value draw a leading 0 before
			// the last digit.
			if (digitCount < 2)
			{
				digitCount = 2;
				max = 10;
			}
			var dotStart = 0;
			if (StringEx.Length(header) > 0)
			{
				dotStart++;
			}
			if (StringEx.Length(footer) > 0)
			{
				dotStart++;
			}
			dotStart += digitCount;
			dotStart = dotStart * (w2 + padding) - padding;
			dotStart += w1;
			if (BitUtil.Check(anchor, 2))
			{
				x -= dotStart / 2;
			}
			else if (BitUtil.Check(anchor, 4))
			{
				x -= dotStart;
			}
			if (BitUtil.Check(anchor, 32))
			{
				y -= h / 2;
			}
			else if (BitUtil.Check(anchor, 64))
			{
				y -= h;
			}
			var ox = x;
			for (var i = 0; i < StringEx.Length(header); i++)
			{
				var ch = StringEx.CharAt(header, i);
				if (ch != ' ')
				{
					resNum_.seb[seb].DrawFrame(g, x, y, resNum_.img, ch - 48, -1);
				}
				x += w2 + padding;
			}
			var nowValue = value;
			var dotIndex = digitCount - 2;
			var x2 = 0;
			for (var i = 0; i < digitCount; i++)
			{
				resNum_.seb[seb].DrawFrame(g, x, y, resNum_.img, (int)(nowValue / max), -1);
				nowValue %= max;
				max /= 10;
				x += w2 + padding;
				// x2 records where frame 18 goes once the loop is done, and the 3-px shift opens
				// room for it before the final digit.
				if (i == dotIndex)
				{
					x2 = x;
					x += 3;
				}
			}
			resNum_.seb[seb].DrawFrame(g, x2, y, resNum_.img, 18, -1);
			for (var i = 0; i < StringEx.Length(footer); i++)
			{
				var ch = StringEx.CharAt(footer, i);
				if (ch != ' ')
				{
					resNum_.seb[seb].DrawFrame(g, x, y, resNum_.img, ch - 48, -1);
				}
				x += w2 + padding;
			}
			return ox;
		}

		/// <summary>
		/// Draws the value partway from from_value to to_value, in the same grouped style as
		/// DrawNumConnmaImage, with frame clamped to count so the result never passes to_value.
		/// Example: 100 to 200 at frame 30 of 60 gives rate 0.5 and draws 150.
		/// </summary>
		public void DrawNumAnimation(Graphics g, int seb, string header, long from_value, long to_value, string footer, int x, int y, int padding, int anchor, int frame, int count)
		{
			if (count < frame)
			{
				frame = count;
			}
			var w1 = resNum_.seb[seb].GetSprite(10, 0)[4];
			var w2 = resNum_.seb[seb].GetSprite(0, 0)[4];
			var diff = to_value - from_value;
			var digitCount = 1;
			var maxValue = 1;
			var v = diff;
			// The progress ratio is computed in float, so large differences lose precision before
			// truncation to long.
			var rate = (float)frame / (float)count;
			while (v / 10 > 0L)
			{
				v /= 10;
				maxValue *= 10;
				digitCount++;
			}
			// With unit 1, diff % unit is 0 and / unit * unit leaves the value unchanged, so
			// nowValue is from_value plus the truncated fraction of diff.
			long unit = 1;
			var nowValue = from_value + diff % unit + (long)((float)diff * rate) / unit * unit;
			// The digit count and place value are measured again on the interpolated value; those
			// measured on diff above are not used for drawing.
			digitCount = 1;
			maxValue = 1;
			v = nowValue;
			while (v / 10 > 0L)
			{
				v /= 10;
				maxValue *= 10;
				digitCount++;
			}
			var width = 0;
			if (StringEx.Length(header) > 0)
			{
				width++;
			}
			if (StringEx.Length(footer) > 0)
			{
				width++;
			}
			width += digitCount;
			width = width * (w2 + padding) - padding;
			width += (w1 * ((digitCount - 1) / 3));
			// Only the horizontal anchor bits are applied here; y is used as given.
			if (BitUtil.Check(anchor, 2))
			{
				x -= width / 2;
			}
			else if (BitUtil.Check(anchor, 4))
			{
				x -= width;
			}
			for (var i = 0; i < StringEx.Length(header); i++)
			{
				var c = StringEx.CharAt(header, i);
				if (c != ' ')
				{
					resNum_.seb[seb].DrawFrame(g, x, y, resNum_.img, c - 48, -1);
				}
				x += w2 + padding;
			}
			v = nowValue;
			var connmaCount = digitCount - (digitCount - 1) / 3 * 3 - 1;
			for (var i = 0; i < digitCount; i++)
			{
				resNum_.seb[seb].DrawFrame(g, x, y, resNum_.img, (int)(v / maxValue), -1);
				v %= maxValue;
				maxValue /= 10;
				x += w2 + padding;
				if (i == connmaCount && i < digitCount - 1)
				{
					resNum_.seb[seb].DrawFrame(g, x, y, resNum_.img, 10, -1);
					connmaCount += 3;
					x += w1 + padding;
				}
			}
			for (var i = 0; i < StringEx.Length(footer); i++)
			{
				var c = StringEx.CharAt(footer, i);
				if (c != ' ')
				{
					resNum_.seb[seb].DrawFrame(g, x, y, resNum_.img, c - 48, -1);
				}
				x += w2 + padding;
			}
		}

		/// <summary>
		/// Picks the SakusenData entry whose index is stored in save_.ints[27]; an out-of-range
		/// saved value throws.
		/// </summary>
		public SakusenData GetSakusen()
		{
			return sakusenData_[(int)save_.ints[27]];
		}

		/// <summary>
		/// Draws the button with the default edge and fill colours of the full overload.
		/// </summary>
		public static int[] DrawCommandButton01(Graphics g, string txt, float x, float y, float w, float h)
		{
			return DrawCommandButton01(g, txt, x, y, w, h, 
				Graphics.GetColorOfRGB(68, 68, 64),
				Graphics.GetColorOfRGB(117, 117, 117),
				Graphics.GetColorOfRGB(228, 227, 225),
				Graphics.GetColorOfRGB(140, 140, 169),
				Graphics.GetColorOfRGB(208, 208, 208));
		}

		/// <summary>
		/// Draws four nested outlines, each inset by a pixel, fills the inner area, lays out txt in
		/// black inside it when non-null, and returns the button rectangle as x, y, w, h.
		/// </summary>
		public static int[] DrawCommandButton01(Graphics g, string txt, float x, float y, float w, float h, int edge_color1, int edge_color2, int edge_color3, int edge_color4, int color)
		{
			DrawRect(g, x, y, w - 1f, h - 1f, edge_color1);
			DrawRect(g, x + 1f, y + 1f, w - 3f, h - 3f, edge_color2);
			DrawRect(g, x + 1f, y + 1f, w - 4f, h - 4f, edge_color3);
			DrawRect(g, x + 2f, y + 2f, w - 5f, h - 5f, edge_color4);

			g.SetColor(color);
			g.FillRect(x + 2f, y + 2f, w - 5f, h - 5f);

			if (txt != null)
			{
				TextLayout.Draw(g, txt, x + 2f, y + 2f, w - 4f, h - 4f, Graphics.GetColorOfRGB(0, 0, 0), 0, 0x22);
			}
			// The returned array comes from the rotating static pool _srect and is overwritten
			// after _srect.Length further calls, so a caller that keeps the rectangle must copy
			// it.
			_srect[_srectIndex][0] = (int)x;
			_srect[_srectIndex][1] = (int)y;
			_srect[_srectIndex][2] = (int)w;
			_srect[_srectIndex][3] = (int)h;
			var r = _srect[_srectIndex];
			_srectIndex = (_srectIndex + 1) % _srect.Length;
			return r;
		}

		/// <summary>
		/// Refills and returns the single shared _battle_residents vector with the non-null
		/// editResidents_ slots in slot order; each call clears the list handed out by the previous
		/// call.
		/// </summary>
		public Vector<Human> GetBattleResidentList()
		{
			_battle_residents.RemoveAllElements();
			for (int i = 0; i < editResidents_.Length; i++)
			{
				if (editResidents_[i] != null)
				{
					_battle_residents.AddElement(editResidents_[i]);
				}
			}
			return _battle_residents;
		}

		/// <summary>
		/// Pops every form whose id is 4 or 8, scanning from the top index down so a pop does not
		/// shift the indices still to be visited; it always returns true.
		/// </summary>
		public bool RemoveAllSubForms()
		{
			var formManager = FormManager.GetInstance();
			var num = formManager.GetFormsNum();
			for (int i = num - 1; i > -1; i--)
			{
				var formBase = formManager.GetForm(i);
				if (formBase.GetId() == 4)
				{
					formManager.Pop(formBase);
				}
				else if (formBase.GetId() == 8)
				{
					formManager.Pop(formBase);
				}
			}
			return true;
		}

		/// <summary>
		/// Draws frame data.icon_ of resCom_ sprite set 53 at x, y.
		/// </summary>
		public void DrawSkillStar(Graphics g, AttackMotionData data, int x, int y)
		{
			resCom_.seb[53].DrawFrame(g, x, y, resCom_.img, data.icon_, -1);
		}

		/// <summary>
		/// Builds a new vector each call holding, in humans_ order, the humans whose friend_ is
		/// set.
		/// </summary>
		public Vector GetResidentFriendList()
		{
			var vector = new Vector();
			for (int i = 0; i < humans_.Size(); i++)
			{
				var human = humans_.ElementAt(i);
				if (human.friend_ != null)
				{
					vector.AddElement(human);
				}
			}
			return vector;
		}

		/// <summary>
		/// Formats seconds through localized templates, passing the values tab-separated as the
		/// template arguments. Minutes and seconds are zero-padded to two places only when a larger
		/// unit comes before them, so 3725 gives 1, 02, 05 and 42 gives plain 42.
		/// </summary>
		public string GetTimeString(long second)
		{
			var hour = second / 3600;
			var min = second % 3600 / 60;
			var sec = second % 60;
			if (hour > 0L)
			{
				return Language.LT("<0>小时<1>分<2>秒", hour + "\t" + StringUtil.FormatString(JString.ValueOf(min), 2, '0') + "\t" + StringUtil.FormatString(JString.ValueOf(sec), 2, '0'));
			}
			if (min > 0L)
			{
				return Language.LT("<0>分<1>秒", min + "\t" + StringUtil.FormatString(JString.ValueOf(sec), 2, '0'));
			}
			return Language.LT("<0>秒", sec);
		}

		/// <summary>
		/// Uses h:mm:ss directly when there are hours, and the same localized minute and second
		/// templates as GetTimeString otherwise.
		/// </summary>
		public string GetTimeString2(long second)
		{
			var hour = second / 3600;
			var min = second % 3600 / 60;
			var sec = second % 60;
			if (hour > 0)
			{
				return hour + ":" + StringUtil.FormatString(JString.ValueOf(min), 2, '0') + ":" + StringUtil.FormatString(JString.ValueOf(sec), 2, '0');
			}
			if (min > 0)
			{
				return Language.LT("<0>分<1>秒", min + "\t" + StringUtil.FormatString(JString.ValueOf(sec), 2, '0'));
			}
			return Language.LT("<0>秒", JString.ValueOf(sec));
		}

		/// <summary>
		/// Colon-only variant: h:mm:ss for hours, the m:ss template for minutes, and a seconds
		/// template ending in a colon otherwise.
		/// </summary>
		public string GetTimeString3(long second)
		{
			var hour = second / 3600;
			var min = second % 3600 / 60;
			var sec = second % 60;
			if (hour > 0)
			{
				return hour + ":" + StringUtil.FormatString(JString.ValueOf(min), 2, '0') + ":" + StringUtil.FormatString(JString.ValueOf(sec), 2, '0');
			}
			if (min > 0)
			{
				return Language.LT("<0>:<1>", min + "\t" + StringUtil.FormatString(JString.ValueOf(sec), 2, '0'));
			}
			return Language.LT("<0>:", JString.ValueOf(sec));
		}

		/// <summary>
		/// Draws a box in one of three colour schemes, with disable taking precedence over select.
		/// FillRect3 fills the body at h - 2 and returns the rectangle used for the trims: two
		/// one-pixel highlight rows at the top and a 2-px dark strip under the body. It returns a
		/// new array of the input rectangle.
		/// </summary>
		public static int[] DrawMenuBox(Graphics g, int x, int y, int w, int h, bool select=false, bool disable=false)
		{
			if (disable)
			{
				var r = FillRect3(g, x, y, w, h - 2, Graphics.GetColorOfRGB(54, 78, 130), Graphics.GetColorOfRGB(132, 156, 173), Graphics.GetColorOfRGB(99, 113, 153));
				g.SetColor(132, 156, 173);
				g.FillRect(r[0] + 1, r[1], r[2] - 2, 1f);
				g.SetColor(163, 184, 189);
				g.FillRect(r[0] + 1, r[1] + 1, r[2] - 2, 1f);
				g.SetColor(54, 78, 130);
				g.FillRect(r[0], r[1] + r[3], r[2], 2F);
				return new int[]
				{
					x, y, w, h
				};
			}
			else
			{
				if (select)
				{
					var r = FillRect3(g, x, y, w, h - 2, Graphics.GetColorOfRGB(169, 92, 9), Graphics.GetColorOfRGB(249, 223, 0), Graphics.GetColorOfRGB(249, 188, 0));
					g.SetColor(249, 223, 0);
					g.FillRect(r[0] + 1, r[1], r[2] - 2, 1f);
					g.SetColor(255, 255, 255);
					g.FillRect(r[0] + 1, r[1] + 1, r[2] - 2, 1f);
					g.SetColor(169, 92, 9);
					g.FillRect(r[0], r[1] + r[3], r[2], 2F);
					return new int[]
					{
						x, y, w, h
					};
				}
				var r2 = FillRect3(g, x, y, w, h - 2, Graphics.GetColorOfRGB(9, 46, 122), Graphics.GetColorOfRGB(20, 187, 254), Graphics.GetColorOfRGB(54, 118, 255));
				g.SetColor(54, 118, 255);
				g.FillRect(r2[0] + 1, r2[1], r2[2] - 2, 1f);
				g.SetColor(255, 255, 255);
				g.FillRect(r2[0] + 1, r2[1] + 1, r2[2] - 2, 1f);
				g.SetColor(9, 46, 122);
				g.FillRect(r2[0], r2[1] + r2[3], r2[2], 2F);
				return new int[]
				{
					x, y, w, h
				};
			}
		}

		/// <summary>
		/// Same layout and state handling as DrawMenuBox; only the normal-state colours differ.
		/// </summary>
		public static int[] DrawListBox(Graphics g, int x, int y, int w, int h, bool select=false, bool disable=false)
		{
			if (disable)
			{
				var r = FillRect3(g, x, y, w, h - 2, Graphics.GetColorOfRGB(54, 78, 130), Graphics.GetColorOfRGB(132, 156, 173), Graphics.GetColorOfRGB(99, 113, 153));
				g.SetColor(132, 156, 173);
				g.FillRect(r[0] + 1, r[1], r[2] - 2, 1f);
				g.SetColor(163, 184, 189);
				g.FillRect(r[0] + 1, r[1] + 1, r[2] - 2, 1f);
				g.SetColor(54, 78, 130);
				g.FillRect(r[0], r[1] + r[3], r[2], 2F);
				return new int[]
				{
					x, y, w, h
				};
			}
			else
			{
				if (select)
				{
					var r = FillRect3(g, x, y, w, h - 2, Graphics.GetColorOfRGB(169, 92, 9), Graphics.GetColorOfRGB(249, 223, 0), Graphics.GetColorOfRGB(249, 188, 0));
					g.SetColor(249, 223, 0);
					g.FillRect(r[0] + 1, r[1], r[2] - 2, 1f);
					g.SetColor(255, 255, 255);
					g.FillRect(r[0] + 1, r[1] + 1, r[2] - 2, 1f);
					g.SetColor(169, 92, 9);
					g.FillRect(r[0], r[1] + r[3], r[2], 2F);
					return new int[]
					{
						x, y, w, h
					};
				}
				var r2 = FillRect3(g, x, y, w, h - 2, Graphics.GetColorOfRGB(24, 53, 98), Graphics.GetColorOfRGB(255, 255, 255), Graphics.GetColorOfRGB(239, 250, 255));
				g.SetColor(255, 255, 255);
				g.FillRect(r2[0] + 1, r2[1], r2[2] - 2, 1f);
				g.SetColor(255, 255, 255);
				g.FillRect(r2[0] + 1, r2[1] + 1, r2[2] - 2, 1f);
				g.SetColor(24, 53, 98);
				g.FillRect(r2[0], r2[1] + r2[3], r2[2], 2F);
				return new int[]
				{
					x, y, w, h
				};
			}
		}

		/// <summary>
		/// Unlinks only the first history entry with this yuudouId_, setting its id to -1 and
		/// frame_ to 100 while keeping the entry in the list.
		/// </summary>
		public void RemoveYuudouHistory(int yuudouId)
		{
			for (int i = 0; i < history_.Size(); i++)
			{
				var textHistory = history_.ElementAt(i);
				if (textHistory.yuudouId_ == yuudouId)
				{
					textHistory.yuudouId_ = -1;
					textHistory.frame_ = 100;
					break;
				}
			}
		}

		/// <summary>
		/// Removes the first history entry with this yuudouId_ from the list; the break right after
		/// the removal keeps the loop from running on with shifted indices.
		/// </summary>
		public void RemoveYuudouHistoryForce(int yuudouId)
		{
			for (int i = 0; i < history_.Size(); i++)
			{
				var textHistory = history_.ElementAt(i);
				if (textHistory.yuudouId_ == yuudouId)
				{
					history_.RemoveElement(textHistory);
					break;
				}
			}
		}

		/// <summary>
		/// Inserts the entry at index, then sets frame_ to 100 on every entry except the last four
		/// whose frame_ is below 100 and that have no yuudouId_ link. Example: with 6 entries,
		/// indices 0 and 1 are checked.
		/// </summary>
		public void InsertTextHistory(string text, Human human, int index, int yuudouId=-1, int money=0)
		{
			var textHistory = new TextHistory(text, human, yuudouId, money);
			history_.InsertElementAt(textHistory, index);
			for (int i = 0; i < history_.Size() - 4; i++)
			{
				var textHistory2 = history_.ElementAt(i);
				if (textHistory2.frame_ < 100)
				{
					if (textHistory2.yuudouId_ == -1)
					{
						textHistory2.frame_ = 100;
					}
				}
			}
		}

		/// <summary>
		/// Appends the entry, then sets frame_ to 100 on all but the last four entries whose frame_
		/// is below 100, whether or not they carry a yuudouId_ link.
		/// </summary>
		public void AddTextHistory(string text, Human human, int yuudouId=-1, int money=0)
		{
			var textHistory = new TextHistory(text, human, yuudouId, money);
			history_.AddElement(textHistory);
			for (int i = 0; i < history_.Size() - 4; i++)
			{
				var textHistory2 = history_.ElementAt(i);
				if (textHistory2.frame_ < 100)
				{
					textHistory2.frame_ = 100;
				}
			}
		}

		/// <summary>
		/// Returns true on the first entry whose text_ compares equal through string.CompareTo, a
		/// culture-sensitive comparison; text must not be null since the call is made on it.
		/// </summary>
		public bool ExistSameTextHistory(string text)
		{
			for (int i = 0; i < history_.Size(); i++)
			{
				var textHistory = history_.ElementAt(i);
				if (text.CompareTo(textHistory.text_) == 0)
				{
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// Only syugyou entries with a non-null mapgroup_ are searched; the object casts make each
		/// match a reference comparison rather than any overloaded equality.
		/// </summary>
		public bool IsSyugyouHuman(Human human)
		{
			for (int i = 0; i < syugyouList_.Size(); i++)
			{
				var syugyou = syugyouList_.ElementAt(i);
				if (syugyou.mapgroup_ != null)
				{
					for (int j = 0; j < syugyou.residents_.Size(); j++)
					{
						var resident = syugyou.residents_.ElementAt(j);
						if ((object)resident == (object)human)
						{
							return true;
						}
					}
				}
			}
			return false;
		}

		/// <summary>
		/// Reference comparison over every slot, including empty ones, so passing null returns true
		/// whenever any slot is null.
		/// </summary>
		public bool IsBattleMember(Human human)
		{
			for (int i = 0; i < editResidents_.Length; i++)
			{
				if ((object)editResidents_[i] == (object)human)
				{
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// A star of -1 accepts every star value. Characters must be non-null and rare, and any
		/// that pass Check(1024) are left out.
		/// </summary>
		public Vector<data.Character> GetRareCharacterList(int star)
		{
			var vector = new Vector<data.Character>();
			for (int i = 0; i < characters_.Length; i++)
			{
				if (characters_[i] != null)
				{
					if (star == -1 || characters_[i].star_ == star)
					{
						if (characters_[i].IsRare())
						{
							if (!characters_[i].Check(1024))
							{
								vector.AddElement(characters_[i]);
							}
						}
					}
				}
			}
			return vector;
		}

		/// <summary>
		/// Collects type_ 2 items whose linked attackMotionData_ entry is rare and, unless star is
		/// -1, has a matching star_.
		/// </summary>
		public Vector<StageItemData> GetItemSkillList(int star)
		{
			var vector = new Vector<StageItemData>();
			for (int i = 0; i < stageItemData_.Length; i++)
			{
				if (stageItemData_[i] != null)
				{
					if (stageItemData_[i].type_ == 2)
					{
						if (attackMotionData_[stageItemData_[i].skill_].IsRare())
						{
							if (star == -1 || attackMotionData_[stageItemData_[i].skill_].star_ == star)
							{
								vector.AddElement(stageItemData_[i]);
							}
						}
					}
				}
			}
			return vector;
		}

		/// <summary>
		/// Same filter as GetItemSkillList, but for type_ 3 items, checking rarity and star_ on the
		/// linked nouryokuData_ entry.
		/// </summary>
		public Vector<StageItemData> GetItemNouryokuList(int star)
		{
			var vector = new Vector<StageItemData>();
			for (int i = 0; i < stageItemData_.Length; i++)
			{
				if (stageItemData_[i] != null)
				{
					if (stageItemData_[i].type_ == 3)
					{
						if (nouryokuData_[stageItemData_[i].nouryoku_].IsRare())
						{
							if (star == -1 || nouryokuData_[stageItemData_[i].nouryoku_].star_ == star)
							{
								vector.AddElement(stageItemData_[i]);
							}
						}
					}
				}
			}
			return vector;
		}
	}
}
