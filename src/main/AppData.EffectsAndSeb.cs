/*
 * Draws and advances short-lived on-screen effects, and provides the sprite, text, gauge and curve
 * helpers those effects use. Each effect is an int array in a Vector: data[0] is the effect type,
 * data[1] a step counter, data[2] a start delay, and later slots hold positions, values and
 * sprite-bank indexes. UpdateEffect runs once per update and counts down the delay, advances the
 * step and removes expired entries. DrawEffect reads the same entries and turns each type's step
 * into movement, fading or scaling. Both take a flag bitmask, so only types whose bit is set are
 * touched. Blend modes, matrices, clips, fonts and BeginTempRender/EndTempRender are set and then
 * undone in pairs around each draw.
 */
using game;
using java.lang;
using java.util;

namespace main
{

	using ResourceManager = kairo.unity.ui.ResourceManager;

	using Graph = kairo.unity.graph.Graph;

	using SaveRecorderUI = kairo.unity.ui.SaveRecorder;
	using Matrix = kairo.unity.ui.Matrix;
    using Graphics = kairo.unity.ui.Graphics;


    public partial class AppData : SaveRecorderUI
    {

      /// <summary>
      /// Draws every entry in effect whose type bit is set in flag, offsetting world positions by
      /// camX/camY. It only reads the entries; the timing values it uses (data[1] and data[2]) are
      /// changed only by UpdateEffect.
      /// </summary>
      public void DrawEffect(Graphics g, int camX, int camY, int flag, Vector<int[]> effect)
      {
    		// The render mode is saved once here and restored at the end of each loop pass, so a
    		// type that changes blending cannot affect the next entry.
    		int oldmode = g.GetRenderModeOperator();
    		int dstRatio = g.GetRenderModeDstRatio();
    		int srcRatio = g.GetRenderModeSrcRatio();
            for (int i = 0; i < effect.Size(); i++)
            {
                int[] data = effect.ElementAt(i);

                // Type n is selected by bit (1 << n) of flag. The highest type handled here is 17,
                // so all types fit in an int mask.
                if (!kairo.unity.util.BitUtil.Check(flag, (1 << data[0])))
                {
                    continue;
                }

                if (data[0] == 1)
                { //アイテムゲット時のエフェクト

                    // An entry whose data[2] delay is still positive is not drawn yet.
                    // UpdateEffect counts the delay down and only starts advancing data[1] once it
                    // reaches zero.
                    if (data[2] > 0) continue;

                    int val = data[6];

                    int width = 9;
                    // The width is based on the plain digit count plus 9, and commas add nothing
                    // to it. For val 1234 the width is 9 + 4*8 = 41, so the text starts 20 px left
                    // of the anchor.
                    width += StringEx.Length(JString.ValueOf(val)) * 8;

                    int sx = camX + data[4] - width / 2;
                    // The vertical lift comes from Graph.Easing applied to step data[1]. The extra
                    // -2 moves the text up by a fixed amount.
                    int sy = camY + data[5] - Graph.Easing(2, 10, 4, data[1], 100)-2;

                    // The comma-separated string is what gets drawn. Only digit characters use up
                    // horizontal space.
                    string str = CommaSeparate(val);
                    int seb = 20;
                    bool bCom = false;
                    for (int j = 0; j < StringEx.Length(str); j++)
                    {
                        char c = StringEx.CharAt(str, j);
                        // A comma draws no glyph of its own. It sets bCom, so the next digit also
                        // draws frame 10 two pixels to its left, overlapping the 8 px digit cell.
                        if (c == ',')
                        {
                          bCom = true;
                          continue;
                        }

                        // Digit frames are indexed by the character's value minus '0', so frame 0
                        // through frame 9 are the digits.
                        resNum_.seb[seb].DrawFrame(g, sx, sy, resNum_.img, c - '0', -1);

                        if (bCom)
                        {
                            resNum_.seb[seb].DrawFrame(g, sx - 2, sy, resNum_.img, 10, -1);
                            bCom = false;
                        }

                        // Each digit advances by a fixed 8 px, which matches the 8 px per digit
                        // used for the width above.
                        sx += 8;
                    }
                    // Frame 14 is drawn right after the last digit, at the x reached by the loop.
                    resNum_.seb[seb].DrawFrame(g, sx, sy, resNum_.img, 14, -1); //エクスクラメーション

                }
                else if (data[0] == 10)
    				{ //スタミナ増加しました

                    if (data[2] > 0) continue;

                    int x = camX + data[4];
                    // The rise is eased from data[1], as in type 1. The amount comes from the rise
                    // used here, not from the number's width.
                    int y = camY + data[5] - Graph.Easing(2, 21, 4, data[1], 100); //縦移動

                    int val = data[6];
                    int seb = data[7];
                    int align = data[8];

                    // This is drawn without a sign or suffix. The alignment comes from the entry's
                    // own data[8].
                    DrawNumImage(g, seb, string.Empty, val, string.Empty, x, y, 0, align);

                }
                else if (data[0] == 11)
                { //数値増加しました

                    if (data[2] > 0) continue;

                    int addMode = data[1];
                    int x = camX + data[4];
                    int y = camY + data[5];

                    // data[1] is the step counter, so during steps 2 and 3 the number is lifted by
                    // 2 px. Before and after those steps it sits at the base position, which gives
                    // a small bounce.
                    if (addMode < 2)
                    {
                    }
                    else if (addMode < 4)
                    {
                        y -= 2;
                    }

                    int val = data[6];
                    int seb = data[7];
                    int align = data[8];

                    // The sign prefix depends only on whether val is negative. Zero gets NUM_PLUS.
                    string str = NUM_PLUS;
                    if (val < 0)
                    {
                        str = NUM_MINUS;
                    }

                    DrawNumImage(g, seb, str, val, string.Empty, x, y, 0, align);

                }
                else if (data[0] == 15)
                { //%増加しました

                    if (data[2] > 0) continue;

                    int addMode = data[1];
                    int x = camX + data[4];
                    int y = camY + data[5];

                    if (addMode < 2)
                    {
                    }
                    else if (addMode < 4)
                    {
                        y -= 2;
                    }

                    int val = data[6];
                    int seb = data[7];
                    int align = data[8];

                    string str = NUM_PLUS;
                    if (val < 0)
                    {
                        str = NUM_MINUS;
                    }

                    // This is the same as type 11 except that NUM_PERCENT is passed as the suffix.
                    DrawNumImage(g, seb, str, val, NUM_PERCENT, x, y, 0, align);

                }
                else if (data[0] == 12) //EFFECT_TICKET_INCREASE
                { //マップのスタミナ回復の数値

                    if (data[2] > 0) continue;

                    int x = camX + data[4];
                    // The rise is eased from the step counter. Unlike types 10 and 11, the
                    // alignment is fixed at 4 instead of read from data[8].
                    int y = camY + data[5] - Graph.Easing(2, 12, 5, data[1], 100); //縦移動

                    int val = data[6];
                    int seb = data[7];

                    string str = NUM_PLUS;
                    if (val < 0)
                    {
                        str = NUM_MINUS;
                    }

                    int alpha = 255;
                    // This fades in over the first six steps: step 0 gives 255*40/100 = 102, step
                    // 5 gives 255*90/100 = 229, and from step 6 the entry is fully opaque.
                    if (data[1] < 6)
                    {
                        alpha = 255 * (data[1] * 10 + 40) / 100;
                    }

                    if (alpha != 255)
                    {
                        // Mode 1 with src alpha and dst 255-alpha blends the number and the icon
                        // over the background. The mode is reset at the end of this block.
                        g.SetRenderMode(1, alpha, 255 - alpha);
                    }

                    // DrawNumImage returns an x coordinate, which is used to place the icon just
                    // after the number.
                    int numX = DrawNumImage(g, seb, str, val, string.Empty, x, y, 0, 4);

                    // The icon is drawn 16 px left of the returned x and 2 px higher, in the same
                    // blend mode as the number.
                    resGame_.seb[21].DrawFrame(g, numX - 16, y - 2, resGame_.img, 1, -1);
                    if (alpha != 255)
                    {
                        g.SetRenderMode(0, 255, 0);
                    }
                }
                else if (data[0] == 3)
                { //味方ダメージ数値

                    int x = camX + data[4];
                    // Unlike most types this has no data[2] check, so it draws while its delay
                    // counts down. The rise height comes from cfg.MyConfig.damageHeight_.
                    int y = camY + data[5] - Graph.Easing(2, cfg.MyConfig.damageHeight_, 20, data[1], 80) - 2;

                    int val = data[6];
                    int seb = data[7];

                    int width = 0;
                    width += StringEx.Length(JString.ValueOf(val)) * 8;

                    DrawNumImage(g, seb, val, x, y, 0, 2);

                }
                else if (data[0] == 14)
                { //敵ダメージ数値

                    int x = camX + data[4];
                    // This matches type 3 except for the Easing argument 8 instead of 20.
                    // UpdateEffect also gives this type a lifetime of 8 steps instead of 22.
                    int y = camY + data[5] - Graph.Easing(2, cfg.MyConfig.damageHeight_, 8, data[1], 80) - 2;

                    int val = data[6];
                    int seb = data[7];

                    int width = 0;
                    width += StringEx.Length(JString.ValueOf(val)) * 8;

                    DrawNumImage(g, seb, val, x, y, 0, 2);

                }
                else if (data[0] == 5)
                { //敵の近回りダメージエフェクト

                    // Type 5 uses data[4] and data[5] without the camera offset, and it has no
                    // delay check. The number drifts 20 px sideways over TIME steps while it
                    // follows a parabola.
                    int TIME = 12;
                    int offset = data[1];
                    int val = data[6];
                    int seb = data[7];
                    int dir = data[8];

                    // 始点
                    float fx1 = data[4];
                    float fy1 = data[5];
                    // 終点(片側によける)
                    float fx2 = fx1 + ((dir == 1) ? 20 : -20);
                    float fy2 = data[5];
                    // 放物線の距離
                    float dlenX = (fx2 - fx1) / TIME;
                    float dlenY = (fy2 - fy1) / TIME;
                    // 今のｘ、ｙ座標
                    float px = (int)(fx1 + dlenX * offset);
                    float py = (int)(fy1 + dlenY * offset);
                    // 放物線の高さ計算
                    float height;
                    // Two arcs are used. For steps 0–11 the arc has height 48 over 12 steps,
                    // peaking at tx 5–6 and landing at 11. From step 12, tx restarts at 0 for a
                    // bounce of height 16 over 10 steps, landing at tx 9.
                    int tx = offset;
                    if (offset >= TIME)
                    {
                        tx -= TIME;
                    }
                    if (offset >= TIME)
                    {
                        height = GetParabolaValue(16, 10, tx);
                    }
                    else
                    {
                        height = GetParabolaValue(48, TIME, tx);
                    }
                    // Fading starts only with the second arc. Alpha is eased from the steps
                    // counted since the bounce began.
                    if (offset >= TIME)
                    {
                        int alpha = Graph.Easing(255, 0, 10, offset - TIME, 0);
                        g.SetRenderMode(1, alpha, 255 - alpha);
                    }
                    DrawNumImage(g, seb, val, (int)px, (int)(py - height), 0, 2);
                    // The mode is reset to normal even when no fade was set, so the whole block
                    // leaves blending at mode 0.
                    g.SetRenderMode(0, 255, 0);

                }
                else if (data[0] == 4)
    				{ //罠や宝箱の数値
                    // Type 4 reveals the number digit by digit. Digit d starts at step 2d, and
                    // each digit runs its own animation on nstep = step - 2d.
                    int step = data[1];

                    int val = data[6];
                    int seb = data[7];

                    int width = 0;
                    width += StringEx.Length(JString.ValueOf(val)) * 8;

                    int x = camX + data[4];
                    int y = camY + data[5];

                    // fig is used as the digit count: mod starts at 10^(fig-1). Each slot is twice
                    // the width of frame 0's bounding rect, and the whole number is centered on x.
                    int fig = GetFig(val);
                    int width2 = resNum_.seb[seb].GetBoundingRect(0)[2] * 2;
                    int sx = x - (width2 * fig / 2);
                    // The left edge is clamped to 12 so a number centered near the left border
                    // stays visible.
                    if (sx < 12)
                    {
                        sx = 12;
                    }

                    int mod = 1;
                    for (int j = 0; j < fig - 1; j++)
                    {
                        mod *= 10;
                    }
                    for (int digit = 0; digit < fig && mod > 0; digit++)
                    {
                        // A digit that has not started yet is skipped before val and mod are
                        // updated. Every later digit has an even higher start step, so all of them
                        // are skipped too and the value is never split wrongly. Example: at step 3
                        // with val 305, digits 3 and 0 are drawn and 5 is not.
                        if (step < (digit + 1 - 1) * 2)
                        {
                            continue;
                        }
                        int nstep = step - (digit + 1 - 1) * 2;
                        // This peels off the leading digit. For val 305 and mod 100: now = 3, val
                        // becomes 5 and mod 10; then now = 0; then now = 5.
                        int now = val / mod;
                        val -= now * mod;
                        mod /= 10;

                        int dir = 0;
                        // During each digit's first 8 steps it is drawn 1 px higher.
                        if (nstep < 8)
                        {
                            dir = -1;
                        }

                        int scale = Graph.Easing(100, 20, 4, nstep, 0);

                        int alpha = Graph.Easing(SP_ALPHA, 255, 4, nstep, 0);
                        // From step 30 on, the alpha is eased from step - 30 for every digit. This
                        // overrides the per-digit fade-in so the whole number fades out together.
                        if (step >= 30)
                        {
                            alpha = Graph.Easing(255, 0, 6, step - 30, 0);
                        }

                        if (alpha != 255)
                        {
                            g.SetRenderMode(1, alpha, 255 - alpha);
                        }
                        DrawNumImageScale(g, seb, string.Empty, now, string.Empty, sx, y + dir, 0, 34, scale);
                        if (alpha != 255)
                        {
                            g.SetRenderMode(0, 255, 0);
                        }
                        // The x position advances only for digits that were drawn, by one slot
                        // width.
                        sx += width2;
                    }
                }
                else if (data[0] == 6)
                {
    					//絆アップ、絆ダウンを表示

                    if (data[2] > 0) continue;

                    int type = data[1];
                    // For types 6 and 7 the layout differs: data[1] is the frame, data[4] the bank
                    // index, and data[5] and data[6] the position.
                    int seb = data[4];
                    int x = camX + data[5];
                    int y = camY + data[6];

                    // UpdateEffect increments data[1] each step, so the drawn frame changes each
                    // step until data[1] passes the lifetime in data[3].
                    resCom_.seb[seb].DrawFrame(g, x, y, resCom_.img, type, -1);

                }
                else if (data[0] == 7)
                {
                    if (data[2] > 0) continue;

                    int type = data[1];
                    int seb = data[4];
                    int x = camX + data[5];
                    int y = camY + data[6];

                    resGame_.seb[seb].DrawFrame(g, x, y, resGame_.img, type, -1);

                }
                else if (data[0] == 13)
                {
                    // ！

                    if (data[2] > 0) continue;

                    int time = data[1];

                    int x = camX + data[4];
                    int y = camY + data[5];

                    // Alpha is eased from 0 up to 255 from the step counter, and the sprite is
                    // drawn blended.
                    int alpha = Graph.Easing(0, 255, 60, time, 80);

                    g.SetRenderMode(1, alpha, 255 - alpha);
                    resGame_.seb[23].DrawFrame(g, x, y, resGame_.img, 0, -1); //宝箱に！が表示
                    g.SetRenderMode(0, 255, 0);

                }
                else if (data[0] == 17)
                {
                    //starマーク

                    if (data[2] > 0) continue;

                    int time = data[1];

                    int x = camX + data[4];
                    int y = camY + data[5];

                    // The mark fades in to 200 and, from step 32, fades back down from 200.
                    // UpdateEffect removes it after step 40.
                    int alpha = Graph.Easing(0, 200, 8, time, 80);

                    if (time >= 32)
                    {
                        alpha = Graph.Easing(200, 0, 8, time - 32, 80);
                    }

                    g.SetRenderMode(1, alpha, 255 - alpha);
                    // Two sprites are drawn at 20% scale through DrawSebScale2. They are placed 40
                    // px apart, starting 50 px left of the anchor.
                    DrawSebScale2(g, x - 50, y, resCom_.seb[103],0, 20);

                    DrawSebScale2(g, x - 50 + 40, y, resCom_.seb[17],0, 20);

                    // There are four sparkles around the mark. Each takes its frame from the step
                    // plus a phase (0, 3, 6, 6), wrapped by the bank's frame count, so they
                    // twinkle out of step.
                    int kFrame = time % resCom_.seb[RESCOM_SEB_KIRAKIRA00].GetMaxFrame();
                    resCom_.seb[RESCOM_SEB_KIRAKIRA00].DrawFrame(g, x - 22 - 20, y - 8 + 5, resCom_.img, kFrame, -1);

                    kFrame = (time + 3) % resCom_.seb[RESCOM_SEB_KIRAKIRA00].GetMaxFrame();
                    resCom_.seb[RESCOM_SEB_KIRAKIRA00].DrawFrame(g, x - 10 - 20, y + 12 + 4 + 5, resCom_.img, kFrame, -1);

                    kFrame = (time + 6) % resCom_.seb[RESCOM_SEB_KIRAKIRA00].GetMaxFrame();
                    resCom_.seb[RESCOM_SEB_KIRAKIRA00].DrawFrame(g, x + 12 + 20, y - 16 + 5, resCom_.img, kFrame, -1);

                    kFrame = (time + 6) % resCom_.seb[RESCOM_SEB_KIRAKIRA00].GetMaxFrame();
                    resCom_.seb[RESCOM_SEB_KIRAKIRA00].DrawFrame(g, x + 22 + 20, y + 12 - 4 + 5, resCom_.img, kFrame, -1);
                    g.SetRenderMode(0, 255, 0);
                }
                else if (data[0] == 16)
                {
                    // アイテムゲット時の動き 宝箱をゲットと、エフェクト

                    if (data[2] > 0) continue;

                    int step = data[1];
                    int idx = data[3];
                    // Type 16 moves an item from a start point (data[4], data[5]) to an end point
                    // (data[6], data[7]). data[3] selects which stageItemData_ entry is drawn.
                    int sx = camX + data[4];
                    int sy = camY + data[5];
                    int ex = camX + data[6];
                    int ey = camY + data[7];

                    int[] out_ = new int[2];
                    // Progress along the curve goes from 0 to 4096, the fixed-point range that
                    // Graph.Bezier takes as its rate.
                    int rate = Graph.Easing(0, 4096, 20, step, 24);

    				// The single control point is a third of the way along x and 100 px above the
    				// start. This makes the item arc upward before it drops to the end.
    				int mx = sx + (ex - sx) / 3;
    				int my = sy - 100;
                    // Graph.Bezier writes the curve point into out_, with x at index 0 and y at
                    // index 1.
                    Graph.Bezier(sx, sy, mx, my, ex, ey, rate, out_);

                    float x = out_[0];
                    float y = out_[1];
                    int opc = step - 20;
                    int alpha = 100;
                    // The fade is driven by step - 20, so it is tied to the late part of the
                    // movement.
                    int alpha2 = Graph.Easing(255, 10, 10, opc, 80);

                    g.SetRenderMode(1, alpha2, 255 - alpha2);
                    stageItemData_[idx].Draw(g, x, y, 100, true);
                    g.SetRenderMode(0, 255, 0);
                }
                // This restores the render mode saved before the loop. Entries skipped with
                // continue earlier in the loop did not change the mode.
                g.SetRenderMode(oldmode, srcRatio, dstRatio);
            }
        }

        /// <summary>
        /// Advances every effect whose type bit is set in flag by one step and removes entries that
        /// have gone past their type's lifetime.
        /// </summary>
        public void UpdateEffect(Vector<int[]> effects, int flag)
        {
            // The loop runs backwards so that RemoveElementAt(i) only shifts entries that have
            // already been visited.
            for (int i = effects.Size() - 1; i >= 0; i--)
            {
                int[] data = effects.ElementAt(i);

                if ((flag & (1 << data[0])) == 0)
                {
                    continue;
                }
                // While the delay is positive it is decremented and the step is not advanced. An
                // entry with data[2] = 3 therefore starts animating on the fourth update.
                if (data[2] > 0)
                {
                    data[2]--;
                    continue;
                }
                // Types without a case below live for 30 steps.
                int totalTime = 30;

                if (data[0] == 3)
                {
                    totalTime = 22;
                }
                if (data[0] == 14)
                {
                    totalTime = 8;
                }
                if (data[0] == 5)
                {
                    totalTime = 22;
                }

                if (data[0] == 4)
    				{
                    totalTime = 30;
    				} //アイテム獲得

                if (data[0] == 12)
                {
                    totalTime = 25;
                } //スタミナ増加

                if (data[0] == 13)
                {
                    // ！表示
                    totalTime = 40;
                }

                if (data[0] == 17)
                {
                    // starマーク
                    totalTime = 40;
                }

                // Types 6 and 7 take their lifetime from data[3] instead of a constant.
                if (data[0] == 6 || data[0] == 7)
                {
                    totalTime = data[3];
                }

                // The check happens after the increment. An entry is drawn with steps up to
                // totalTime and removed on the update that would take it to totalTime + 1.
                data[1]++;
                if (data[1] > totalTime)
                {
                    effects.RemoveElementAt(i);
                }
            }
        }

        /// <summary>
        /// 放物線でのｙ座標取得（0未満は0）
        /// </summary>
        /// <param name="DIS">距離</param>
        /// <param name="TIME">時間(frame)</param>
        /// <param name="nowCnt">今の時間</param>
        /// <returns></returns>
        public static float GetParabolaValue(float DIS, int TIME, int nowCnt)
        {
            // Same result as the four-argument overload, with negative heights clamped to 0.
            return GetParabolaValue(DIS, TIME, nowCnt, true);
        }

        /// <summary>
        /// 放物線でのｙ座標取得
        /// </summary>
        /// <param name="DIS">距離</param>
        /// <param name="TIME">時間(frame)</param>
        /// <param name="nowCnt">今の時間</param>
        /// <returns></returns>
        public static float GetParabolaValue(float DIS, int TIME, int nowCnt, bool limitPy)
        {
            // The arc is built from half the duration t = TIME / 2. With an initial speed of
            // 2*DIS/(t-1) and a step of -2*DIS/(t(t-1)), the height reaches DIS at nowCnt t-1 and
            // t, and returns to 0 at 2t-1.
            float sVStop = SetVStop(DIS, TIME / 2);
            float sAStop = SetAStop(DIS, TIME / 2);
            // This is a discrete sum of velocities. For DIS 48 and TIME 12 (t = 6): v = 19.2 and a
            // = -3.2. nowCnt 5 gives 96 - 48 = 48, and nowCnt 11 gives 211.2 - 211.2 = 0.
            float py = sVStop * nowCnt + sAStop * nowCnt * (nowCnt + 1) / 2;
            // Past the landing point the value goes negative, for example -19.2 at nowCnt 12
            // above. limitPy clamps that to the ground.
            if (limitPy && py < 0)
            {
                py = 0;
            }
            return py;
        }

        /// <summary>
        /// 放物線で初速度の計算.
        /// </summary>
        /// <param name="t"></param>
        /// <returns></returns>
        public static float SetVStop(float dis, int t)
        {
            // With t == 1 the formula would divide by zero, so the initial speed is 0.
            if (t == 1)
            {
                return 0.0f;
            }
            return 2.0f * dis / (t - 1);
        }

        /// <summary>
        /// 放物線での加速度計算.
        /// </summary>
        /// <param name="t">時間</param>
        /// <returns> 加速度</returns>
        public static float SetAStop(float dis, int t)
        {
            // Both t == 0 and t == 1 would make the divisor t(t-1) zero, so the acceleration is 0.
            if (t == 0 || t == 1)
            {
                return 0.0f;
            }
            return -2.0f * dis / (t * (t - 1));
        }

        /// <summary>
        /// Draws a white frame, a gray inner area, and a blue bar that fills the inner area from
        /// the bottom in proportion to value/max. max is used as a divisor, so it must be nonzero.
        /// </summary>
        public static void DrawVerticalGauge(Graphics g, int x, int y, int width, int height, int value, int max)
        {
            g.SetColor(Graphics.GetColorOfRGB(255, 255, 255));
            g.FillRect((int)x, (int)y, (int)width, (int)height);

            g.SetColor(Graphics.GetColorOfRGB(128, 128, 128));
            g.FillRect((int)x + 1, (int)y + 1, (int)width - 2, (int)height - 2);

            // Example: height 50, value 30, max 60 gives gauge = 30*48/60 = 24. The bar covers
            // y+25 to y+48, stopping 1 px above the bottom edge.
            int gauge = value * (height - 2) / max;
            if (gauge > 0)
            {
                g.SetColor(Graphics.GetColorOfRGB(0, 0, 255));
                g.FillRect((int)x + 1, (int)y + (height - 1 - gauge), (int)width - 2, (int)gauge);
            }
        }

    /// <summary>
    /// ベジェ計算
    /// </summary>
    /// <param name="f"></param>
    /// <param name="endFrame"></param>
    /// <returns></returns>
    public static int BezierY(long x1, long y1, long x2, long y2, long x3, long y3, int f, int endFrame)
    {

        // The division happens before the multiplication. endFrame 30 and f 15 give 4096/30 = 136,
        // then 136*15 = 2040.
        int rate = 4096 / endFrame * f;

        // The shared static _bezier_result buffer is passed as the output array, and the method
        // returns element 1 (the y coordinate) of the array Graph.Bezier returns.
        int[] ret = Graph.Bezier((int)x1, (int)y1, (int)x2, (int)y2, (int)x3, (int)y3, rate, _bezier_result);

        return ret[1];
    }
        /// <summary>
        /// SEBを繰り返して描画する
        /// </summary>
        /// <param name="width"></param>
        /// <param name="height"></param>
        /// <param name="g"></param>
        /// <param name="seb"></param>
        /// <param name="frame"></param>
        public void DrawSebRepeat(Graphics g, int x, int y, kairo.unity.ui.Seb seb, int frame, int width, int height)
    {

        // The bounding rect is used as {left, top, width, height}. The tile step is its width and
        // height, so both must be positive or the loops below never end.
        short[] brect = seb.GetBoundingRect(frame);

        // A width or height of -1 means one tile: the rect's offset plus its size.
        if (width == -1)
        {
            width = brect[2] + brect[0];
        }

        if (height == -1)
        {
            height = brect[3] + brect[1];
        }

        // Clipping starts at the tile's visible top-left, so the last row and column are cut at
        // x+width and y+height. Example: a rect of {2, 3, 16, 8} with width 40 clips from x+2 to
        // x+40 and draws tiles at x, x+16 and x+32.
        g.ClipRect(x + brect[0], y + brect[1], width - brect[0], height - brect[1], true);

        ResourceManager rm = seb.GetManager();

        for (int wi = x; wi < (x + width); wi += brect[2])
        {
            for (int hi = y; hi < (y + height); hi += brect[3])
            {
                seb.DrawFrame(g, wi, hi, rm.img, frame, -1);
            }
        }

        // This pops the clip pushed by ClipRect above. The two calls must stay paired.
        g.PopClip();
    }

        /// <summary>
        /// GameView表示の解像度に合わせております
        /// 描画前に呼ぶ
        /// </summary>
        /// <param name="g"></param>
    public Graphics BeginTempRender(Graphics g)
    {
        // When the game area is narrower than a 240 px layout plus the side margins, all following
        // drawing is scaled down to fit. Otherwise g is returned unchanged.
        surface.GameView view = surface.GameView.GetInstance();

        int softWidth = view.GetSideSoftWidth();
        if (view.GetGameWidth() >= 240 + softWidth * 2)
        {
            // 描画を調整する必要はない
            return g;
        }

        int x = view.GetSideSoftWidth();
        int y = view.GetGameHeight();

        // Example: a game width of 220 with side margins of 10 gives a scale of 200/240 ≈ 0.833.
        float scale = (view.GetGameWidth() - softWidth * 2) / (float)240;
        g.PushMatrix(Matrix.ScaleTemporary(scale, scale, 0, 0));

        // The matrix, local coordinates and origin pushed here are popped in reverse order by
        // EndTempRender. Both methods test the same view condition, so they stay balanced only if
        // the view size does not change between the two calls.
        g.BeginLocalCoordination(ref x, ref y);
        g.PushOrigin(-(int)(view.GetSideSoftWidth() * scale), -(int)(view.GetGameHeight() * scale), false);

        return g;
    }
        /// <summary>
        /// 描画後に呼ぶ
        /// </summary>
        /// <param name="g"></param>
        /// <param name="height"></param>
    public Graphics EndTempRender(Graphics g, int height)
    {
        surface.GameView view = surface.GameView.GetInstance();

        int softWidth = view.GetSideSoftWidth();
        // This repeats BeginTempRender's test, so nothing is popped when nothing was pushed.
        if (view.GetGameWidth() >= 240 + softWidth * 2)
        {
            return g;
        }

        // These undo BeginTempRender's three pushes in reverse order.
        g.PopOrigin();
        g.EndLocalCoordination();
        g.PopMatrix();

        return g;
    }

    /// <summary>
    /// Draws every sprite part of a frame. A width or height of -1 keeps each part's own size; any
    /// other value stretches every part to that same size.
    /// </summary>
    public void DrawSebScale(Graphics g, int x, int y, kairo.unity.ui.Seb seb, int frame, int width, int height)
    {

        ResourceManager rm = seb.GetManager();

        int[][] sprites = seb.GetSprites(frame);

        foreach (int[] sprite in sprites)
        {

            // A negative image index marks an empty part, which is skipped.
            if (sprite[1] < 0)
            {
                continue;
            }

            int w = width;
            int h = height;

            if (w == -1)
            {
                w = sprite[4];
            }

            if (h == -1)
            {
                h = sprite[5];
            }

            // Part layout as used here: [1] image index, [2],[3] source x and y, [4],[5] source
            // size, [6],[7] draw offset, [8] horizontal flip.
            kairo.unity.ui.Image img = rm.img[sprite[1]];

            // The flip mode is set only for a flipped part and reset right after it, so other
            // parts draw unflipped.
            if (sprite[8] != 0)
            {
                g.SetFlipMode(1);
            }

            g.DrawScaledImage(img, x + sprite[6], y + sprite[7], w, h, sprite[2], sprite[3], sprite[4], sprite[5]);

            if (sprite[8] != 0)
            {
                g.SetFlipMode(0);
            }
        }
    }

    /// <summary>
    /// Same as the overload above, but for the single part lay of the frame.
    /// </summary>
    public void DrawSebScale(Graphics g, int x, int y, kairo.unity.ui.Seb seb, int frame, int lay, int width, int height)
    {

        ResourceManager rm = seb.GetManager();

        int[] sprite = seb.GetSprite(frame, lay);
        if (sprite[1] < 0)
        {
            return;
        }

        int w = width;
        int h = height;

        if (w == -1)
        {
            w = sprite[4];
        }

        if (h == -1)
        {
            h = sprite[5];
        }

        kairo.unity.ui.Image img = rm.img[sprite[1]];

        if (sprite[8] != 0)
        {
            g.SetFlipMode(1);
        }

        g.DrawScaledImage(img, x + sprite[6], y + sprite[7], w, h, sprite[2], sprite[3], sprite[4], sprite[5]);

        if (sprite[8] != 0)
        {
            g.SetFlipMode(0);
        }
    }

    /// <summary>
    /// Each of the destination size and the source rectangle can be overridden. A -1 falls back to
    /// the part's own value, so the parts can be cropped or stretched independently.
    /// </summary>
    public void DrawSebScale(Graphics g, int x, int y, int width, int height, kairo.unity.ui.Seb seb, int frame, int sx, int sy, int swidth, int sheight)
    {

        ResourceManager rm = seb.GetManager();

        int[][] sprites = seb.GetSprites(frame);

        foreach (int[] sprite in sprites)
        {

            if (sprite[1] < 0)
            {
                continue;
            }

            int w = width == -1 ? sprite[4] : width;
            int h = height == -1 ? sprite[5] : height;

            int px = sx == -1 ? sprite[2] : sx;
            int py = sy == -1 ? sprite[3] : sy;
            int pw = swidth == -1 ? sprite[4] : swidth;
            int ph = sheight == -1 ? sprite[5] : sheight;

            kairo.unity.ui.Image img = rm.img[sprite[1]];

            if (sprite[8] != 0)
            {
                g.SetFlipMode(1);
            }

            g.DrawScaledImage(img, x + sprite[6], y + sprite[7], w, h, px, py, pw, ph);

            if (sprite[8] != 0)
            {
                g.SetFlipMode(0);
            }
        }
    }

    /// <summary>
    /// Float-position version for one part (line). The frame's full part list fetched first is not
    /// used in drawing.
    /// </summary>
    public void DrawSebScale(Graphics g, float x, float y, float width, float height, kairo.unity.ui.Seb seb, int frame, int line, int sx, int sy, int swidth, int sheight)
    {

        ResourceManager rm = seb.GetManager();

        int[][] sprites = seb.GetSprites(frame);

        int[] sprite = seb.GetSprite(frame, line);
        if (sprite[1] < 0)
        {
            return;
        }

        float w = width == -1 ? sprite[4] : width;
        float h = height == -1 ? sprite[5] : height;

        int px = sx == -1 ? sprite[2] : sx;
        int py = sy == -1 ? sprite[3] : sy;
        int pw = swidth == -1 ? sprite[4] : swidth;
        int ph = sheight == -1 ? sprite[5] : sheight;

        kairo.unity.ui.Image img = rm.img[sprite[1]];

        if (sprite[8] != 0)
        {
            g.SetFlipMode(1);
        }

        g.DrawScaledImage(img, x + sprite[6], y + sprite[7], w, h, px, py, pw, ph);

        if (sprite[8] != 0)
        {
            g.SetFlipMode(0);
        }
    }

    /// <summary>
    /// SEBの描画（拡大率指定）
    /// </summary>
    /// <param name="g"></param>
    /// <param name="x"></param>
    /// <param name="y"></param>
    /// <param name="seb"></param>
    /// <param name="frame"></param>
    /// <param name="scale">拡大率（100％）</param>
    /// <param name="matrixs"></param>
    /// <param name="clip"></param>
    public void DrawSebScale2(Graphics g, float x, float y, kairo.unity.ui.Seb seb, int frame, int scale, Vector<Matrix> matrixs = null, int[] clip = null)
    {

        // Draws every part of a frame at scale percent. There is a fast path for plain 100%
        // drawing, and a matrix path for scaling, extra matrices or clipping.
        ResourceManager rm = seb.GetManager();

        int[][] sprites = seb.GetSprites(frame);

        foreach (int[] sprite in sprites)
        {

            if (sprite[1] < 0)
            {
                continue;
            }

            int px = sprite[2];
            int py = sprite[3];
            int pw = sprite[4];
            int ph = sprite[5];

            kairo.unity.ui.Image img = rm.img[sprite[1]];

            // Only with no matrices, no clip and scale 100 is the part drawn directly. Here
            // scale/100 is 1, so dx and dy equal the raw offsets.
            if (matrixs == null && clip == null && scale == 100)
            {
                float dx = sprite[6] * scale / 100;
                float dy = sprite[7] * scale / 100;

                float dw = sprite[4] * scale / 100;
                float dh = sprite[5] * scale / 100;

                if (sprite[8] != 0)
                {
                    g.SetFlipMode(1);
                }

                g.DrawScaledImage(img, x + dx, y + dy, dw, dh, px, py, pw, ph);

                if (sprite[8] != 0)
                {
                    g.SetFlipMode(0);
                }
            }
            else
            {
                float px2 = 0;
                float py2 = 0;
                // With a clip rectangle {x, y, w, h} and no matrices, each part's source rectangle
                // is trimmed to the clip instead of using a graphics clip. Parts entirely outside
                // are skipped.
                if (matrixs == null && clip != null)
                {
                    // クリップの範囲内に入っているなら、描画する・入ってなかったら描画しない
                    int[] oldClip = g.GetClip();
                    float dx = sprite[6] * scale / 100;
                    float dy = sprite[7] * scale / 100;

                    if (x + dx > (clip[0] + clip[2]))
                    {
                        // クリップの範囲外＝＞描画しない
                        continue;
                    }
                    if (x + dx < clip[0])
                    {
                        // 左側の描画しない部分を調整
                        int offset = (int)((clip[0] - (x + dx)) * 100 / scale);
                        if (offset > 0)
                        {
                            // For an unflipped part the left screen edge is the left source edge,
                            // so px moves right. For a flipped part it is the right source edge,
                            // so only pw shrinks. px2 shifts the draw position by the trimmed
                            // amount in either case.
                            if (sprite[8] == 0)
                            {
                                px += offset;
                                pw -= offset;
                                px2 += offset;
                            }
                            else
                            {
                                pw -= offset;
                                px2 += offset;
                            }
                        }
                    }
                    // The right-side trim mirrors the left-side one. A flipped part loses source
                    // columns from its left, which is why px moves only in that case.
                    if (x + dx + sprite[4] * scale / 100 > (clip[0] + clip[2]))
                    {
                        // 右側の描画しない部分を調整
                        int offset = (int)(((x + dx + sprite[4] * scale / 100) - (clip[0] + clip[2])) * 100 / scale);
                        if (offset > 0)
                        {
                            if (sprite[8] == 0)
                            {
                                pw -= offset;
                            }
                            else
                            {
                                px += offset;
                                pw -= offset;
                            }
                        }
                    }
                    if (pw <= 0)
                    {
                        // 描画してよいスペースがない＝＞描画しない
                        continue;
                    }
                    // After trimming, a part whose end still lies left of the clip is skipped.
                    if ((x + dx + px2 * scale / 100 + pw * scale / 100) < clip[0])
                    {
                        continue;
                    }
                    if (y + dy > (clip[1] + clip[3]))
                    {
                        // クリップの範囲外＝＞描画しない
                        continue;
                    }
                    // Vertical trimming follows the same rules, with [9] as the vertical flip
                    // flag.
                    if (y + dy < clip[1])
                    {
                        // 上側の描画しない部分を調整
                        int offset = (int)((clip[1] - (y + dy)) * 100 / scale);
                        if (offset > 0)
                        {
                            if (sprite[9] == 0)
                            {
                                py += offset;
                                ph -= offset;
                                py2 += offset;
                            }
                            else
                            {
                                ph -= offset;
                                py2 += offset;
                            }
                        }
                    }
                    if (y + dy + sprite[5] * scale / 100 > (clip[1] + clip[3]))
                    {
                        // 下側の描画しない部分を調整
                        int offset = (int)(((y + dy + sprite[5] * scale / 100) - (clip[1] + clip[3])) * 100 / scale);
                        if (offset > 0)
                        {
                            if (sprite[9] == 0)
                            {
                                ph -= offset;
                            }
                            else
                            {
                                py += offset;
                                ph -= offset;
                            }
                        }
                    }
                    if (ph <= 0)
                    {
                        // 描画してよいスペースがない＝＞描画しない
                        continue;
                    }
                    if ((y + dy + py2 * scale / 100 + ph * scale / 100) < clip[1])
                    {
                        continue;
                    }
                }
                // Caller matrices are pushed first, so they wrap the translate, scale and flip
                // pushed after them.
                if (matrixs != null)
                {
                    foreach (Matrix mat in matrixs)
                    {
                        g.PushMatrix(mat);
                    }
                }

                if (x != 0 || y != 0)
                {
                    g.PushMatrix(Matrix.TranslateTemporary(x, y));
                }
                // The scale is pushed after the translation, so the part offsets and trims pushed
                // next are scaled but the position x, y is not.
                if (scale != 100)
                {
                    g.PushMatrix(Matrix.ScaleTemporary(scale / 100.0f, scale / 100.0f, 0, 0));
                }
                if (sprite[6] != 0 || sprite[7] != 0)
                {
                    g.PushMatrix(Matrix.TranslateTemporary(sprite[6] + px2, sprite[7] + py2));
                }
                // Flipping is a -1 scale around the centre of the source rectangle, so the part
                // stays in place. This path handles [9] vertical flips, which the fast path does
                // not.
                float mag_x = sprite[8] != 0 ? -1 : 1;
                float mag_y = sprite[9] != 0 ? -1 : 1;

                g.PushMatrix(Matrix.ScaleTemporary(mag_x, mag_y, pw / 2, ph / 2));
                g.DrawImage(img, 0, 0, px, py, pw, ph);
                // This clears every matrix pushed for the part, including the caller's, before the
                // next part pushes them again.
                g.ClearLocalMatrix();
            }
        }
    }

    /// <summary>
    /// SEBの描画（拡大率指定）
    /// </summary>
    /// <param name="g"></param>
    /// <param name="x"></param>
    /// <param name="y"></param>
    /// <param name="seb"></param>
    /// <param name="frame"></param>
    /// <param name="lay"></param>
    /// <param name="scale">拡大率（100％）</param>
    /// <param name="matrixs"></param>
    public void DrawSebScale2(Graphics g, float x, float y, kairo.unity.ui.Seb seb, int frame, int lay, int scale, Vector<Matrix> matrixs = null)
    {

        // Single-part version of DrawSebScale2 with the same fast path and matrix path, but
        // without clipping or trim offsets.
        ResourceManager rm = seb.GetManager();

        int[] sprite = seb.GetSprite(frame, lay);

        if (sprite[1] < 0)
        {
            return;
        }

        int px = sprite[2];
        int py = sprite[3];
        int pw = sprite[4];
        int ph = sprite[5];

        kairo.unity.ui.Image img = rm.img[sprite[1]];

        if (matrixs == null && scale == 100)
        {
            float dx = sprite[6] * scale / 100;
            float dy = sprite[7] * scale / 100;

            float dw = sprite[4] * scale / 100;
            float dh = sprite[5] * scale / 100;

            if (sprite[8] != 0)
            {
                g.SetFlipMode(1);
            }

            g.DrawScaledImage(img, x + dx, y + dy, dw, dh, px, py, pw, ph);

            if (sprite[8] != 0)
            {
                g.SetFlipMode(0);
            }
            return;
        }

        // Every matrix pushed below is removed by ClearLocalMatrix at the end.
        if (matrixs != null)
        {
            foreach (Matrix mat in matrixs)
            {
                g.PushMatrix(mat);
            }
        }

        if (x != 0 || y != 0)
        {
            g.PushMatrix(Matrix.TranslateTemporary(x, y));
        }
        if (scale != 100)
        {
            g.PushMatrix(Matrix.ScaleTemporary(scale / 100.0f, scale / 100.0f, 0, 0));
        }
        if (sprite[6] != 0 || sprite[7] != 0)
        {
            g.PushMatrix(Matrix.TranslateTemporary(sprite[6], sprite[7]));
        }
        float mag_x = sprite[8] != 0 ? -1 : 1;
        float mag_y = sprite[9] != 0 ? -1 : 1;

        g.PushMatrix(Matrix.ScaleTemporary(mag_x, mag_y, pw / 2, ph / 2));
        g.DrawImage(img, 0, 0, px, py, pw, ph);
        g.ClearLocalMatrix();
    }

    public void DrawLantern(Graphics g, int x, int y, int seb, int frame)
    {

        // frame/5 % 3 + 1 cycles through 1, 2 and 3, changing every 5 frames. This gives alpha
        // values of 212, 233 and 255, so the clamps do not change them.
        int alpha = 191 + 64 * Clamp(frame / 5 % 3 + 1, 0, 3) / 3;
        alpha = Clamp(alpha, 0, 255);

        g.SetRenderMode(1, alpha, 255);

        g.SetColor(Graphics.GetColorOfRGB(48, 48, 32));
        // Five filled circles are centered on x, y, drawn from the smallest radius (3) to the
        // largest (12). Each later one covers the earlier area under blend mode 1.
        g.FillArc(x - 3, y - 3, 6, 6, 0, 360);
        g.SetColor(Graphics.GetColorOfRGB(32, 32, 24));
        g.FillArc(x - 4, y - 4, 8, 8, 0, 360);

        g.SetColor(Graphics.GetColorOfRGB(24, 24, 18));
        g.FillArc(x - 6, y - 6, 12, 12, 0, 360);
        g.SetColor(Graphics.GetColorOfRGB(24, 24, 18));
        g.FillArc(x - 10, y - 10, 20, 20, 0, 360);
        g.SetColor(Graphics.GetColorOfRGB(12, 12, 8));
        g.FillArc(x - 12, y - 12, 24, 24, 0, 360);

        g.SetRenderMode(0, 255, 0);
    }

    /// <summary>
    /// Returns the first non-null entry of editResidents_, or null when every slot is empty.
    /// </summary>
    public Human GetLeader()
    {
        for (int i = 0; i < editResidents_.Length; i++)
        {
            if (editResidents_[i] != null)
            {
                return editResidents_[i];
            }
        }
        return null;
    }

    public static void DrawStringBold(kairo.unity.ui.Graphics g, string text, float x, float y, int color1, int color2, int anchor)
    {
        // Uses the current font size.
        DrawStringBold(g, text, x, y, color1, color2, anchor, g.GetFont(null).GetSize());
    }

    public static void DrawStringBold(kairo.unity.ui.Graphics g, string text, float x, float y, int color1, int color2, int anchor, int fontSize)
    {
        // When save data exists and its ints[7] is 0, the text is drawn with a shadow instead of
        // bold, with the two colors passed in swapped order.
        if (GetInstance().save_ != null && GetInstance().save_.ints[7] == 0)
        {
            DrawStringShadow(g, text, x, y, color2, color1, anchor, fontSize);
        }
        else
        {
            // The font size is pushed and popped around the draw, so the caller's font is kept.
            g.PushFont(fontSize);
            g.SetColor(color2);
            g.DrawStringBold(text, x, y, color1, anchor);
            g.PopFont();
        }
    }

    /// <summary>
    /// Converts the number to text with JString.ValueOf and draws it at the current font size.
    /// </summary>
    public static void DrawString(kairo.unity.ui.Graphics g, int val, float x, float y, int color, int anchor)
    {
        DrawString(g, JString.ValueOf(val), x, y, color, anchor, g.GetFont(null).GetSize());
    }

    public static void DrawString(kairo.unity.ui.Graphics g, int val, float x, float y, int color, int anchor, int fontSize)
    {
        DrawString(g, JString.ValueOf(val), x, y, color, anchor, fontSize);
    }

    /// <summary>
    /// Every DrawString overload ends here. The font is pushed for this one draw only.
    /// </summary>
    public static void DrawString(kairo.unity.ui.Graphics g, string text, float x, float y, int color, int anchor, int fontSize)
    {
        g.PushFont(fontSize);
        g.SetColor(color);
        g.DrawString(text, x, y, anchor);
        g.PopFont();
    }

    public static void DrawStringShadow(kairo.unity.ui.Graphics g, string text, float x, float y, int color0, int color1)
    {
        // Uses a fixed anchor of 17 and the current font size.
        DrawStringShadow(g, text, x, y, color0, color1, 17);
    }

    public static void DrawStringShadow(kairo.unity.ui.Graphics g, string text, float x, float y, int color0, int color1, int anchor)
    {
        // Takes the font size from the current font, then calls the overload that also takes a
        // font size.
        DrawStringShadow(g, text, x, y, color0, color1, anchor, g.GetFont(null).GetSize());
    }
    }

}
