/*
 * Runs short animated touch feedback, such as flashes, glows, growing outlines and flying icons,
 * drawn additively over surfaces. TouchEffectManager keeps the live list and a reuse pool. Callers
 * create effects through AddEffect, which takes a free pooled TouchEffect, runs Init and appends
 * it. Each tick, the manager's Frame advances every effect and drops those whose Frame returns
 * true, and its Draw paints the remaining ones in insertion order. Both methods on TouchEffect
 * work out their animation step from wall-clock time since Init, at 50 ms per step, so timing does
 * not depend on how often they are called.
 */
using kairo.unity.surface;
using kairo.unity.ui;
using game;
using java.lang;
using kairo.unity.graph;
using main;
using kairo.unity.util;
using kairo.common.cfg;
using form;

namespace surface
{
    /// <summary>
    /// One touch animation. id_ selects both the lifetime rule in Frame and the drawing branch in
    /// Draw, and arg_ must hold the payload type that branch casts to. An id that matches no
    /// constant still lives 8 steps in Frame, but Draw paints nothing for it.
    /// </summary>
    public class TouchEffect
    {
        public const int ID_BUTTON = 0;
        public const int ID_HUMAN = 1;
        public const int ID_HUMAN2 = 2;
        public const int ID_ITEM_HUMAN = 3;
        public const int ID_REWARD = 5;
        public const int ID_DRAG_HUMAN = 6;
        public const int ID_RES_SCALE = 8;
        public const int ID_ELEMENT = 9;
        public const int ID_HEART = 10;
        public const int ID_GRADATION_BOX = 11;
        public const int ID_SOFTKEY = 12;
        public const int ID_BOX_CAPTION = 13;
        public const int ID_ARC = 14;

        /// <summary>
        /// Surface the effect belongs to. Draw takes the screen origin and scale ratio from it, and
        /// the manager's RemoveSurface and RemoveComponent methods match against this reference.
        /// </summary>
        public SurfaceBase surface_;

        /// <summary>
        /// Position in unscaled surface units. Draw uses x_ and y_ only for ID_BUTTON and
        /// ID_RES_SCALE, where they are multiplied by the surface scale ratio.
        /// </summary>
        public float x_;
        public float y_;
        /// <summary>
        /// Velocity in units per second, integrated by Frame. Init zeroes vx_, vy_, ax_ and ay_, so
        /// motion starts only if the caller sets these fields after Init.
        /// </summary>
        public float vx_;
        public float vy_;
        public float ax_;
        public float ay_;
        /// <summary>
        /// Wall-clock start time in milliseconds. Every step number is (now - time_) / 50.
        /// </summary>
        public long time_;
        /// <summary>
        /// Key of the originating TouchComponent, or 0 when there is none. RemoveComponentKey and
        /// RemoveComponentId match on it.
        /// </summary>
        public long key_;
        public int id_;
        public object arg_;

        /// <summary>
        /// Time of the previous motion update, so Frame integrates over the real gap between calls
        /// rather than a fixed step.
        /// </summary>
        internal long lastFrameTime_;

        public TouchEffect()
        {
        }

        public void Init(SurfaceBase surface, int id, float x, float y, TouchComponent component)
        {
            Init(surface, id, x, y, component, null);
        }

        /// <summary>
        /// Resets every field, including the motion values, because AddEffect reuses pooled
        /// objects. Without the reset, a recycled effect would keep the old velocity, key or
        /// payload.
        /// </summary>
        public void Init(SurfaceBase surface, int id, float x, float y, TouchComponent component, object arg)
        {
            this.surface_ = surface;
            this.id_ = id;
            this.x_ = x;
            this.y_ = y;
            this.time_ = JSystem.CurrentTimeMillis();
            // Starting lastFrameTime_ at time_ makes the first motion interval the time since
            // Init.
            this.lastFrameTime_ = this.time_;
            this.arg_ = arg;
            this.key_ = 0;

            if (component != null)
            {
                this.key_ = component.GetKey();
            }
            vx_ = vy_ = 0;
            ax_ = ay_ = 0;
        }

        /// <summary>
        /// Returns true once the effect has finished. The manager then removes it from the live
        /// list, which also makes the object free for reuse by AddEffect.
        /// </summary>
        public bool Frame()
        {
            // Item and drag glows never finish here. They stay on screen until a RemoveEffect,
            // RemoveId, RemoveSurface or Clear call drops them.
            if (id_ == ID_ITEM_HUMAN)
            {
                return false;
            }
            if (id_ == ID_DRAG_HUMAN)
            {
                return false;
            }
            // The reward icon finishes when both eased coordinates land exactly on the end point
            // (rect[2], rect[3]). Draw uses the same Easing arguments, so the drawn icon and this
            // check follow one path. Only an exact match ends the effect.
            if (id_ == ID_REWARD)
            {
                long curTime = JSystem.CurrentTimeMillis();
                // The int cast applies to the elapsed milliseconds before the division. For
                // example, 730 ms gives step 14.
                int s = (int)(curTime - time_) / 50;
                object[] o = (object[])arg_;
                int[] rect = (int[])o[0];
                int x = Graph.Easing(rect[0], rect[2], 20, s, 80);
                int y = Graph.Easing(rect[1], rect[3], 20, s, 80);
                if (x == rect[2] && y == rect[3])
                {
                    return true;
                }
                return false;
            }
            // Lifetime in 50 ms steps: 8 by default, 10 for element and heart, 5 for ID_HUMAN2.
            // For example, ID_HUMAN2 at 260 ms gives step 5, which reaches 5, so it ends.
            int numFrame = 8;
            if (id_ == ID_ELEMENT || id_ == ID_HEART)
            {
                numFrame = 10;
            }
            if (id_ == ID_HUMAN2)
            {
                numFrame = 5;
            }
            int nextFrameNo = (int)(JSystem.CurrentTimeMillis() - time_) / 50;
            if (nextFrameNo >= numFrame)
            {
                return true;
            }

            // The old velocities are kept so a sign change caused by acceleration can be spotted
            // below.
            double oldVx = vx_;
            double oldVy = vy_;

            // Position moves with the velocity from before this update, and velocity then changes
            // by acceleration over the same interval.
            double intervalTimeSec = (JSystem.CurrentTimeMillis() - lastFrameTime_) / 1000.0;
            x_ += (float)(vx_ * intervalTimeSec);
            y_ += (float)(vy_ * intervalTimeSec);
            vx_ += (float)(ax_ * intervalTimeSec);
            vy_ += (float)(ay_ * intervalTimeSec);
            // When acceleration flips the sign of a velocity, the velocity is clamped to 0, so
            // acceleration can only slow a moving effect to a stop, never reverse it. For example,
            // vx 100, ax -400 and a 0.3 s gap give x += 30 and vx = -20, which is clamped to 0.
            // From vx 0, a negative ax is zeroed each time, while a positive ax lets vx grow.
            if ((oldVx >= 0 && vx_ < 0) || (vx_ >= 0 && oldVx < 0))
            {
                vx_ = 0;
            }
            if ((oldVy >= 0 && vy_ < 0) || (vy_ >= 0 && oldVy < 0))
            {
                vy_ = 0;
            }
            lastFrameTime_ = JSystem.CurrentTimeMillis();
            return false;
        }

        public void Draw(Graphics g)
        {
            // The surface scale ratio is a percentage, so 100 means 1.0. Positions in arg_ and x_,
            // y_ are unscaled units and get multiplied by this value.
            float scaleRatio = surface_.GetScaleRatio() / 100.0f;
            long curTime = JSystem.CurrentTimeMillis();
            // 50ms==1frame
            int nowFrameNo = (int)(curTime - time_) / 50;
            // Button flash. arg_ is {Image, float[]}. ic[0] and ic[1] give the unscaled draw size,
            // and ic[2] through ic[5] are rounded by adding 0.5 and truncating.
            if (id_ == ID_BUTTON)
            {
                object[] o = (object[])arg_;
                Image img = (Image)o[0];
                float[] ic = (float[])o[1];
                // Alpha fades 18 per step: 160 at step 0, 16 at step 8 and -2 at step 9, which
                // draws nothing. The early return covers a Draw that comes before Frame has
                // removed the effect.
                int a = 160 - 18 * nowFrameNo;
                if (a <= 0)
                {
                    return;
                }
                // The image grows by expand pixels in width and height while its corner shifts
                // back by half of that, so the growth stays centred. For example, step 4 at ratio
                // 1.0 gives 10 px bigger and 5 px up and left.
                float expand = 2.5f * nowFrameNo * scaleRatio;
                float x = surface_.GetX() + x_ * scaleRatio - expand / 2;
                float y = surface_.GetY() + y_ * scaleRatio - expand / 2;
                float w = ic[0] * scaleRatio;
                float h = ic[1] * scaleRatio;
                // INNER_ADD blends with weights a and 255 - a. The mode is set back to plain IMAGE
                // right after, so drawing outside the effect is unaffected.
                g.SetRenderMode(Graphics.INNER_ADD, a, 255 - a);
                g.DrawScaledImage(img, x, y, w + expand, h + expand, (int)(ic[2] + 0.5f), (int)(ic[3] + 0.5f), (int)(ic[4] + 0.5f), (int)(ic[5] + 0.5f));
                g.SetRenderMode(Graphics.IMAGE, 255, 0);
            }
            else if (id_ == ID_HUMAN)
            {
                // Character glow. arg_ is a Human. It draws only while the human is visible, is in
                // battleHumans_, and has a paint entry whose first value is 1. The first such
                // entry supplies the draw arguments.
                AppData appData = AppData.GetInstance();
                Human human = (Human)arg_;
                if (!human.Visible() || appData.battleHumans_.IndexOf(human) == -1 || human.paintNum_ <= 0)
                {
                    return;
                }
                int[] paintInfo = null;
                for (int i = 0; i < human.paintNum_; ++i)
                {
                    if (human.paintInfo_[i][0] == 1)
                    {
                        paintInfo = human.paintInfo_[i];
                        break;
                    }
                }
                if (paintInfo == null)
                {
                    return;
                }
                // Alpha fades 15 per step from 192. Within the 8-step lifetime the lowest value is
                // 87 at step 7.
                int a = 192 - 15 * nowFrameNo;
                if (a <= 0)
                {
                    return;
                }
                // The current matrix and filter flag are saved here and restored in finally, even
                // if drawing throws, because Draw reshapes the shared Graphics transform.
                Matrix matrix = g.GetMatrix(null);
                bool linearFilter = g.IsLinearFilter();
                try
                {
                    // Scale about the character grows 0.1 per step from 1.25 and caps at 1.75 by
                    // step 5. A character scale of 200 or more uses 2.25 capped at 2.75 instead.
                    float expand = 1.25f + nowFrameNo * 0.1f;
                    if (expand >= 1.75f)
                    {
                        expand = 1.75f;
                    }
                    if (human.GetCharacter().GetScale() >= 200)
                    {
                        expand = 2.25f + nowFrameNo * 0.1f;
                        if (expand >= 2.75f)
                        {
                            expand = 2.75f;
                        }
                    }
                    float viewScale = appData.frmStage_.scale_ / 100.0f;
                    Matrix tempMatrix = new Matrix();
                    // The paint point is moved into view space by subtracting the stage camera
                    // offset. Height z_ lifts the point, and VIEW_Y moves it down to the stage
                    // view.
                    int paintX = paintInfo[5] - appData.frmStage_.GetCamX();
                    int paintY = (int)(paintInfo[6] - human.z_) - appData.frmStage_.GetCamY() + StageForm.VIEW_Y;
                    // Transform steps in order: scale by the surface ratio, move to the surface
                    // origin, scale by expand about the scaled paint point, scale by the stage
                    // zoom about the surface origin, then shift down by VIEW_Y times (1 - zoom).
                    // At zoom 1.0 the last shift is 0.
                    tempMatrix.PostScale(scaleRatio, scaleRatio, 0, 0);
                    tempMatrix.PostTranslate(surface_.GetX(), surface_.GetY());
                    tempMatrix.PostScale(expand, expand, surface_.GetX() + (int)(paintX * scaleRatio), surface_.GetY() + (int)(paintY * scaleRatio));
                    tempMatrix.PostScale(viewScale, viewScale, surface_.GetX(), surface_.GetY());
                    tempMatrix.PostTranslate(0, StageForm.VIEW_Y * (1f - viewScale) * scaleRatio);
                    g.SetMatrix(tempMatrix);
                    g.SetRenderMode(Graphics.INNER_ADD, a, 255 - a);
                    g.LinearFilter(true);
                    human.DrawHuman(g, paintX, paintY, paintInfo[3], paintInfo[4], 100, false);
                    g.SetRenderMode(Graphics.IMAGE, 255, 0);
                }
                finally
                {
                    g.LinearFilter(linearFilter);
                    g.SetMatrix(matrix);
                }
            }
            else if (id_ == ID_HUMAN2)
            {
                AppData appData = AppData.GetInstance();
                Human human = (Human)arg_;
                if (!human.Visible() || appData.battleHumans_.IndexOf(human) == -1 || human.paintNum_ <= 0)
                {
                    return;
                }
                int[] paintInfo = null;
                for (int i = 0; i < human.paintNum_; ++i)
                {
                    if (human.paintInfo_[i][0] == 1)
                    {
                        paintInfo = human.paintInfo_[i];
                        break;
                    }
                }
                if (paintInfo == null)
                {
                    return;
                }
                int a = 192 - 15 * nowFrameNo;
                if (a <= 0)
                {
                    return;
                }
                Matrix matrix = g.GetMatrix(null);
                bool linearFilter = g.IsLinearFilter();
                try
                {
                    float expand = 1.25f + nowFrameNo * 0.2f;
                    if (expand >= 1.5f)
                    {
                        expand = 1.5f;
                    }
                    if (human.GetCharacter().GetScale() >= 200)
                    {
                        expand = 2.25f + nowFrameNo * 0.2f;
                        if (expand >= 2.5f)
                        {
                            expand = 2.5f;
                        }
                    }
                    float viewScale = appData.frmStage_.scale_ / 100.0f;
                    Matrix tempMatrix = new Matrix();
                    tempMatrix.PostScale(scaleRatio, scaleRatio, 0, 0);
                    tempMatrix.PostTranslate(surface_.GetX(), surface_.GetY());
                    tempMatrix.PostScale(expand, expand, surface_.GetX() + (int)(paintInfo[5] * scaleRatio), surface_.GetY() + (int)((paintInfo[6] - human.z_) * scaleRatio));
                    tempMatrix.PostScale(viewScale, viewScale, surface_.GetX(), surface_.GetY());
                    tempMatrix.PostTranslate(0, StageForm.VIEW_Y * (1f - viewScale) * scaleRatio);
                    g.SetMatrix(tempMatrix);
                    g.SetRenderMode(Graphics.INNER_ADD, a, 255 - a);
                    g.LinearFilter(true);
                    human.DrawHuman(g, paintInfo[5], (int)(paintInfo[6] - human.z_), paintInfo[3], paintInfo[4], 100, false);
                    g.SetRenderMode(Graphics.IMAGE, 255, 0);
                }
                finally
                {
                    g.LinearFilter(linearFilter);
                    g.SetMatrix(matrix);
                }
            }
            else if (id_ == ID_ITEM_HUMAN)
            {
                AppData appData = AppData.GetInstance();
                Human human = (Human)arg_;
                if (!human.Visible() || appData.battleHumans_.IndexOf(human) == -1 || human.paintNum_ <= 0)
                {
                    return;
                }
                int[] paintInfo = null;
                for (int i = 0; i < human.paintNum_; ++i)
                {
                    if (human.paintInfo_[i][0] == 1)
                    {
                        paintInfo = human.paintInfo_[i];
                        break;
                    }
                }
                if (paintInfo == null)
                {
                    return;
                }
                // Alpha falls 15 per step from 255 and is floored at 92. At step 11 the raw value
                // is 90, so it stays at 92.
                int a = 255 - 15 * nowFrameNo;
                if (a < 92)
                {
                    a = 92;
                }
                // Without a bounding rect there is no pivot height, so nothing is drawn.
                int[] br = human.GetBoundingRect();
                if (br == null)
                {
                    return;
                }
                Matrix matrix = g.GetMatrix(null);
                bool linearFilter = g.IsLinearFilter();
                try
                {
                    // Scale grows 0.3 per step from 2.0 and caps at 3 by step 4, since 3.2 is
                    // clipped.
                    float expand = 2f + nowFrameNo * 0.3f;
                    if (expand > 3)
                    {
                        expand = 3;
                    }
                    float viewScale = appData.frmStage_.scale_ / 100.0f;
                    Matrix tempMatrix = new Matrix();
                    tempMatrix.PostScale(scaleRatio, scaleRatio, 0, 0);
                    tempMatrix.PostTranslate(surface_.GetX(), surface_.GetY());
                    // The pivot sits a third of the bounding height above the paint point, using
                    // integer division on br[3].
                    tempMatrix.PostScale(expand, expand, surface_.GetX() + (int)(paintInfo[5] * scaleRatio), surface_.GetY() + (int)((paintInfo[6] - br[3] / 3) * scaleRatio));
                    tempMatrix.PostScale(viewScale, viewScale, surface_.GetX(), surface_.GetY());
                    tempMatrix.PostTranslate(0, StageForm.VIEW_Y * (1f - viewScale) * scaleRatio);
                    g.SetMatrix(tempMatrix);
                    g.SetRenderMode(Graphics.INNER_ADD, a, 255 - a);
                    g.LinearFilter(true);
                    human.Draw(g, paintInfo[5], paintInfo[6], paintInfo[3], paintInfo[4]);
                    g.SetRenderMode(Graphics.IMAGE, 255, 0);
                }
                finally
                {
                    g.LinearFilter(linearFilter);
                    g.SetMatrix(matrix);
                }
            }
            else if (id_ == ID_DRAG_HUMAN)
            {
                AppData appData = AppData.GetInstance();
                Human human = (Human)arg_;
                int a = 255 - 15 * nowFrameNo;
                if (a < 92)
                {
                    a = 92;
                }
                int[] br = human.GetBoundingRect();
                if (br == null)
                {
                    return;
                }
                Matrix matrix = g.GetMatrix(null);
                bool linearFilter = g.IsLinearFilter();
                try
                {
                    // Scale grows 0.3 per step from 1.0 and caps at 1.5 from step 2.
                    float expand = 1f + nowFrameNo * 0.3f;
                    if (expand > 1.5f)
                    {
                        expand = 1.5f;
                    }
                    Matrix tempMatrix = new Matrix();
                    tempMatrix.PostScale(scaleRatio, scaleRatio, 0, 0);
                    tempMatrix.PostTranslate(surface_.GetX(), surface_.GetY());
                    tempMatrix.PostScale(expand, expand, surface_.GetX() + (int)(appData.frmStage_.dragX_ * scaleRatio), surface_.GetY() + (int)((appData.frmStage_.dragY_ - br[3] / 3) * scaleRatio));
                    // With a fixed view scale of 1, this scale and the following translate by 0
                    // leave the matrix unchanged, so the stage zoom is not applied to the dragged
                    // character.
                    tempMatrix.PostScale(1, 1, surface_.GetX(), surface_.GetY());
                    tempMatrix.PostTranslate(0, StageForm.VIEW_Y * (1f - 1) * scaleRatio);
                    g.SetMatrix(tempMatrix);
                    g.SetRenderMode(Graphics.INNER_ADD, a, 255 - a);
                    g.LinearFilter(true);
                    human.GetCharacter().Draw(g, appData.frmStage_.dragX_, appData.frmStage_.dragY_, 0, 34, 0);
                    g.SetRenderMode(Graphics.IMAGE, 255, 0);
                }
                finally
                {
                    g.LinearFilter(linearFilter);
                    g.SetMatrix(matrix);
                }
            }
            else if (id_ == ID_REWARD)
            {
                AppData appData = AppData.GetInstance();
                object[] o = (object[])arg_;
                int[] rect = (int[])o[0];
                Seb seb = (Seb)o[1];
                JInteger hand = (JInteger)o[2];
                int alpha = AppData.ClampMin(255 - 15 * nowFrameNo, 92);
                bool linearFilter = g.IsLinearFilter();
                try
                {
                    // These are the same Easing arguments Frame uses to decide when the icon has
                    // arrived.
                    float x = Graph.Easing(rect[0], rect[2], 20, nowFrameNo, 80);
                    float y = Graph.Easing(rect[1], rect[3], 20, nowFrameNo, 80);
                    short[] bounds = seb.GetBoundingRect(hand.IntValue());
                    // The bounds offset times (scaleRatio - 1) shifts the icon to match its scaled
                    // size. At ratio 1.0 the term is 0.
                    x = surface_.GetX() + x * scaleRatio + bounds[0] * (scaleRatio - 1);
                    y = surface_.GetY() + y * scaleRatio + bounds[1] * (scaleRatio - 1);
                    g.SetRenderMode(Graphics.INNER_ADD, alpha, 255 - alpha);
                    g.LinearFilter(true);
                    float w = bounds[2] * scaleRatio;
                    float h = bounds[3] * scaleRatio;
                    AppData.GetInstance().DrawSebScale(g, (int)x, (int)y, seb, hand.IntValue(), (int)(w), (int)(h));
                    g.SetRenderMode(Graphics.IMAGE, 255, 0);
                }
                finally
                {
                    g.LinearFilter(linearFilter);
                }
            }
            else if (id_ == ID_ELEMENT)
            {
                AppData appData = AppData.GetInstance();
                int[] data = ((int[])arg_);
                int alpha = AppData.ClampMin(255 - 15 * nowFrameNo, 92);
                short[] boundElement = appData.resCom_.seb[102].GetBoundingRect(data[4]);
                Matrix matrix = g.GetMatrix(null);
                bool linearFilter = g.IsLinearFilter();
                try
                {
                    float expand = 1;
                    float viewScale = appData.frmStage_.scale_ / 100.0f;
                    Matrix tempMatrix = new Matrix();
                    int[] p = new int[2];
                    // Progress runs on a 0 to 0x1000 scale and is passed as the curve parameter.
                    int progress = Graph.Easing(0, 0x1000, 10, nowFrameNo, 90);
                    // The control point sits 100 above the higher of the two ends and is kept at y
                    // 20 or more. Its x is a third of the way along. For example, a start of (40,
                    // 300) and an end of (340, 200) give a control point of (140, 100).
                    int qy = (data[1] < data[3] ? data[1] : data[3]) - 100;
                    if (qy < 20)
                    {
                        qy = 20;
                    }
                    Graph.Bezier(data[0], data[1], data[0] + (data[2] - data[0]) / 3, qy, data[2], data[3], progress, p);
                    float posX = p[0];
                    float posY = p[1];
                    tempMatrix.PostScale(scaleRatio, scaleRatio, 0, 0);
                    tempMatrix.PostTranslate(surface_.GetX(), surface_.GetY());
                    // With expand fixed at 1 this scale is an identity. The pivot is half the
                    // frame height above the curve point.
                    tempMatrix.PostScale(expand, expand, surface_.GetX() + (int)(posX * scaleRatio), surface_.GetY() + (int)((posY - boundElement[3] / 2) * scaleRatio));
                    tempMatrix.PostScale(viewScale, viewScale, surface_.GetX(), surface_.GetY());
                    tempMatrix.PostTranslate(0, StageForm.VIEW_Y * (1f - viewScale) * scaleRatio);
                    g.SetMatrix(tempMatrix);
                    g.SetRenderMode(Graphics.INNER_ADD, alpha, 255 - alpha);
                    g.LinearFilter(true);
                    appData.resCom_.seb[102].DrawFrame(g, posX, posY, appData.resCom_.img, data[4], -1);
                    g.SetRenderMode(Graphics.IMAGE, 255, 0);
                }
                finally
                {
                    g.LinearFilter(linearFilter);
                    g.SetMatrix(matrix);
                }
            }
            else if (id_ == ID_HEART)
            {
                AppData appData = AppData.GetInstance();
                int[] data = ((int[])arg_);
                int alpha = AppData.ClampMin(255 - 15 * nowFrameNo, 92);
                short[] boundElement = appData.resGame_.seb[21].GetBoundingRect(0);
                Matrix matrix = g.GetMatrix(null);
                bool linearFilter = g.IsLinearFilter();
                try
                {
                    float expand = 1;
                    float viewScale = appData.frmStage_.scale_ / 100.0f;
                    Matrix tempMatrix = new Matrix();
                    int[] p = new int[2];
                    int progress = Graph.Easing(0, 0x1000, 10, nowFrameNo, 90);
                    // The control point is pushed 100 sideways, away from the direction of travel,
                    // and floored at x 20. Its y is a third of the way. For example, (50, 200) to
                    // (300, 100) gives qx = -50, which is raised to 20.
                    int qx = (data[0] < data[2] ? data[0] - 100 : data[0] + 100);
                    if (qx < 20)
                    {
                        qx = 20;
                    }
                    Graph.Bezier(data[0], data[1], qx, data[1] + (data[3] - data[1]) / 3, data[2], data[3], progress, p);
                    float posX = p[0];
                    float posY = p[1];
                    tempMatrix.PostScale(scaleRatio, scaleRatio, 0, 0);
                    tempMatrix.PostTranslate(surface_.GetX(), surface_.GetY());
                    tempMatrix.PostScale(expand, expand, surface_.GetX() + (int)(posX * scaleRatio), surface_.GetY() + (int)((posY - boundElement[3] / 2) * scaleRatio));
                    tempMatrix.PostScale(viewScale, viewScale, surface_.GetX(), surface_.GetY());
                    tempMatrix.PostTranslate(0, StageForm.VIEW_Y * (1f - viewScale) * scaleRatio);
                    g.SetMatrix(tempMatrix);
                    g.SetRenderMode(Graphics.INNER_ADD, alpha, 255 - alpha);
                    g.LinearFilter(true);
                    appData.resGame_.seb[21].DrawFrame(g, posX, posY, appData.resGame_.img, 0, -1);
                    g.SetRenderMode(Graphics.IMAGE, 255, 0);
                }
                finally
                {
                    g.LinearFilter(linearFilter);
                    g.SetMatrix(matrix);
                }

            }
            else if (id_ == ID_RES_SCALE)
            {
                object[] o = (object[])arg_;
                Seb seb = (Seb)o[0];
                JInteger frame = (JInteger)o[1];
                short[] boundElement = seb.GetBoundingRect(frame.IntValue());
                int a = 160 - 18 * nowFrameNo;
                if (a <= 0)
                {
                    return;
                }
                float expand = 2.5f * nowFrameNo * scaleRatio;
                float x = surface_.GetX() + (x_ + boundElement[0] + 5) * scaleRatio - expand / 2;
                float y = surface_.GetY() + (y_ + boundElement[1] + 5) * scaleRatio - expand / 2;
                // The bounds offset is scaled and then subtracted unscaled, with 5 added before
                // scaling. At ratio 1.0 this reduces to surface origin + x_ + 5 - expand / 2.
                x = surface_.GetX() + (x_ + boundElement[0] + 5) * scaleRatio - (boundElement[0]) - expand / 2;
                y = surface_.GetY() + (y_ + boundElement[1] + 5) * scaleRatio - (boundElement[1]) - expand / 2;
                float w = boundElement[2] * scaleRatio;
                float h = boundElement[3] * scaleRatio;
                bool linearFilter = g.IsLinearFilter();
                try
                {
                    g.SetRenderMode(Graphics.INNER_ADD, a, 255 - a);
                    g.LinearFilter(true);
                    AppData.GetInstance().DrawSebScale(g, (int)x, (int)y, seb, frame.IntValue(), (int)(w + expand), (int)(h + expand));
                    g.SetRenderMode(Graphics.IMAGE, 255, 0);
                }
                finally
                {
                    g.LinearFilter(linearFilter);
                }
            }
            else if (id_ == ID_GRADATION_BOX)
            {
                int[] rect = (int[])arg_;
                int a = 160 - 18 * nowFrameNo;
                if (a <= 0)
                {
                    return;
                }
                Matrix matrix = g.GetMatrix(null);
                bool linearFilter = g.IsLinearFilter();
                try
                {
                    float expand = 1 + nowFrameNo * 0.025f;
                    float viewScale = 1;
                    Matrix tempMatrix = new Matrix();
                    tempMatrix.PostScale(scaleRatio, scaleRatio, 0, 0);
                    tempMatrix.PostTranslate(surface_.GetX(), surface_.GetY());
                    // rect[2] / 2 and rect[3] / 2 use integer division, so an odd size puts the
                    // pivot half a unit off centre.
                    tempMatrix.PostScale(expand, expand, surface_.GetX() + (int)(rect[0] * scaleRatio + rect[2] / 2 * scaleRatio), surface_.GetY() + (int)(rect[1] * scaleRatio + rect[3] / 2 * scaleRatio));
                    // A view scale of 1 and a translate by 0 leave the matrix unchanged, so these
                    // boxes ignore the stage zoom.
                    tempMatrix.PostScale(viewScale, viewScale, surface_.GetX(), surface_.GetY());
                    tempMatrix.PostTranslate(0, (int)(0 * (1f - viewScale) * scaleRatio));
                    g.SetMatrix(tempMatrix);
                    g.SetRenderMode(Graphics.INNER_ADD, a, 255 - a);
                    g.LinearFilter(true);
                    AppData.FillRect3(g, rect[0], rect[1], rect[2], rect[3], Graphics.GetColorOfRGB(188, 146, 119), Graphics.GetColorOfRGB(255, 255, 255), Graphics.GetColorOfRGB(220, 255, 91));
                    g.SetRenderMode(Graphics.IMAGE, 255, 0);
                }
                finally
                {
                    g.LinearFilter(linearFilter);
                    g.SetMatrix(matrix);
                }
                g.SetRenderMode(Graphics.IMAGE, 255, 0);
            }
            else if (id_ == ID_BOX_CAPTION)
            {
                int[] rect = (int[])arg_;
                int a = 160 - 18 * nowFrameNo;
                if (a <= 0)
                {
                    return;
                }
                Matrix matrix = g.GetMatrix(null);
                bool linearFilter = g.IsLinearFilter();
                try
                {
                    float expand = 1 + nowFrameNo * 0.025f;
                    float viewScale = 1;
                    Matrix tempMatrix = new Matrix();
                    tempMatrix.PostScale(scaleRatio, scaleRatio, 0, 0);
                    tempMatrix.PostTranslate(surface_.GetX(), surface_.GetY());
                    tempMatrix.PostScale(expand, expand, surface_.GetX() + (int)(rect[0] * scaleRatio + rect[2] / 2 * scaleRatio), surface_.GetY() + (int)(rect[1] * scaleRatio + rect[3] / 2 * scaleRatio));
                    tempMatrix.PostScale(viewScale, viewScale, surface_.GetX(), surface_.GetY());
                    tempMatrix.PostTranslate(0, (int)(0 * (1f - viewScale) * scaleRatio));
                    g.SetMatrix(tempMatrix);
                    g.SetRenderMode(Graphics.INNER_ADD, a, 255 - a);
                    g.LinearFilter(true);
                    AppData.GetInstance().DrawBoxCaption(g, rect[0], rect[1], rect[2], rect[3], Graphics.GetColorOfRGB(220, 255, 91));
                    g.SetRenderMode(Graphics.IMAGE, 255, 0);
                }
                finally
                {
                    g.LinearFilter(linearFilter);
                    g.SetMatrix(matrix);
                }
                g.SetRenderMode(Graphics.IMAGE, 255, 0);
            }
            else if (id_ == ID_ARC)
            {
                int[] rect = (int[])arg_;
                int a = 160 - 18 * nowFrameNo;
                if (a <= 0)
                {
                    return;
                }
                Matrix matrix = g.GetMatrix(null);
                bool linearFilter = g.IsLinearFilter();
                try
                {
                    float expand = 1 + nowFrameNo * 0.04f;
                    float viewScale = 1;
                    Matrix tempMatrix = new Matrix();
                    tempMatrix.PostScale(scaleRatio, scaleRatio, 0, 0);
                    tempMatrix.PostTranslate(surface_.GetX(), surface_.GetY());
                    tempMatrix.PostScale(expand, expand, surface_.GetX() + (int)(rect[0] * scaleRatio + rect[2] / 2 * scaleRatio), surface_.GetY() + (int)(rect[1] * scaleRatio + rect[3] / 2 * scaleRatio));
                    tempMatrix.PostScale(viewScale, viewScale, surface_.GetX(), surface_.GetY());
                    tempMatrix.PostTranslate(0, (int)(0 * (1f - viewScale) * scaleRatio));
                    g.SetMatrix(tempMatrix);
                    g.SetRenderMode(Graphics.INNER_ADD, a, 255 - a);
                    g.LinearFilter(true);
                    g.SetColor(220, 255, 91);
                    g.FillArc(rect[0], rect[1], rect[2], rect[3], 0, 360);
                    g.SetRenderMode(Graphics.IMAGE, 255, 0);
                }
                finally
                {
                    g.LinearFilter(linearFilter);
                    g.SetMatrix(matrix);
                }
                g.SetRenderMode(Graphics.IMAGE, 255, 0);
            }
            else if (id_ == ID_SOFTKEY)
            {
                int[] rect = (int[])arg_;
                int a = 160 - 18 * nowFrameNo;
                if (a <= 0)
                {
                    return;
                }
                Matrix matrix = g.GetMatrix(null);
                bool linearFilter = g.IsLinearFilter();
                try
                {
                    float expand = 1 + nowFrameNo * 0.025f;
                    float viewScale = 1;
                    Matrix tempMatrix = new Matrix();
                    tempMatrix.PostScale(scaleRatio, scaleRatio, 0, 0);
                    tempMatrix.PostTranslate(surface_.GetX(), surface_.GetY());
                    tempMatrix.PostScale(expand, expand, surface_.GetX() + (int)(rect[0] * scaleRatio + rect[2] / 2 * scaleRatio), surface_.GetY() + (int)(rect[1] * scaleRatio + rect[3] / 2 * scaleRatio));
                    tempMatrix.PostScale(viewScale, viewScale, surface_.GetX(), surface_.GetY());
                    tempMatrix.PostTranslate(0, (int)(0 * (1f - viewScale) * scaleRatio));
                    g.SetMatrix(tempMatrix);
                    g.SetRenderMode(Graphics.INNER_ADD, a, 255 - a);
                    g.LinearFilter(true);
                    g.SetColor(AppData.COLOR_LIGHT_YELLOW);
                    g.FillArc(rect[0] + 1, rect[1] + 1, rect[2] - 2, rect[3] - 2, 0, 360);
                    g.SetColor(AppData.COLOR_BLACK);
                    g.DrawArc2(rect[0], rect[1], rect[2], rect[3], 0, 360);
                    g.SetRenderMode(Graphics.IMAGE, 255, 0);
                }
                finally
                {
                    g.LinearFilter(linearFilter);
                    g.SetMatrix(matrix);
                }
                g.SetRenderMode(Graphics.IMAGE, 255, 0);
            }
        }
    }

    /// <summary>
    /// Process-wide owner of the live effects. Effects added with AddEffect come from a pool that
    /// only grows, so a finished effect's object is later reinitialised for a new one. Callers
    /// should drop their references once an effect ends.
    /// </summary>
    public class TouchEffectManager
    {
        internal static TouchEffectManager instance_;

        /// <summary>
        /// Live effects in draw order. Frame and the Remove methods take entries out of this list.
        /// </summary>
        public FastVector<TouchEffect> effects = new FastVector<TouchEffect>();
        /// <summary>
        /// Every TouchEffect created by AddEffect. An entry is free when it is not in effects.
        /// Effects passed straight to Add never join this pool.
        /// </summary>
        private FastVector<TouchEffect> effectsBuffer_ = new FastVector<TouchEffect>();

        private TouchEffectManager()
        {
        }

        /// <summary>
        /// Creates the instance on first use and returns the same one after that.
        /// </summary>
        public static TouchEffectManager GetInstance()
        {
            if (instance_ != null)
            {
                return instance_;
            }
            instance_ = new TouchEffectManager();
            return instance_;
        }

        public void Add(TouchEffect effect)
        {
            effects.Add(effect);
        }

        public void Frame()
        {
            // Iterates from the end so removing index i does not shift entries not yet visited.
            for (int i = effects.Size() - 1; i >= 0; --i)
            {
                bool frameEnd = effects.ElementAt(i).Frame();
                if (frameEnd)
                {
                    effects.RemoveElementAt(i);
                }
            }
        }

        public void Draw(Graphics g)
        {
            // Forward order paints older effects first. Each effect's failure is caught and logged
            // only when Config.PRINT is set, so one bad payload does not stop the rest from
            // drawing.
            for (int i = 0; i < effects.Size(); ++i)
            {
                try
                {
                    effects.ElementAt(i).Draw(g);
                }
                catch (System.Exception e)
                {
                    if (Config.PRINT) { Log.Info(e); }
                }
            }
        }

        public void Clear()
        {
            // Removes entries from the end one by one, then calls RemoveAllElementsKeep on the
            // list.
            for (int i = effects.Size() - 1; i >= 0; --i)
            {
                RemoveEffect(i);
            }
            effects.RemoveAllElementsKeep();
        }

        public void RemoveEffect(TouchEffect effect)
        {
            effects.RemoveElement(effect);
        }

        public void RemoveEffect(int index)
        {
            effects.RemoveElementAt(index);
        }

        /// <summary>
        /// With removeEffect false the call does nothing. Otherwise it drops every effect whose
        /// surface_ is this exact object, scanning backwards.
        /// </summary>
        public void RemoveSurface(SurfaceBase surface, bool removeEffect)
        {
            if (!removeEffect)
            {
                return;
            }
            for (int i = effects.Size() - 1; i >= 0; --i)
            {
                if (effects.ElementAt(i).surface_ == surface)
                {
                    RemoveEffect(i);
                }
            }
        }

        public void RemoveSurface(SurfaceBase surface)
        {
            RemoveSurface(surface, true);
        }

        /// <summary>
        /// Drops every live effect of the given kind, for example all ID_ITEM_HUMAN glows, which
        /// Frame never ends by itself.
        /// </summary>
        public void RemoveId(int id)
        {
            for (int i = effects.Size() - 1; i >= 0; --i)
            {
                if (effects.ElementAt(i).id_ == id)
                {
                    RemoveEffect(i);
                }
            }
        }

        /// <summary>
        /// Matches the surface by reference and the component id through TouchComponent.GetId on
        /// the stored key, so it removes effects from any key that carries that id.
        /// </summary>
        public void RemoveComponentId(SurfaceBase surface, int componentId)
        {
            for (int i = effects.Size() - 1; i >= 0; --i)
            {
                TouchEffect effect = effects.ElementAt(i);
                if (effect.surface_ == surface && TouchComponent.GetId(effect.key_) == componentId)
                {
                    RemoveEffect(i);
                }
            }
        }

        /// <summary>
        /// Matches the exact component key captured in Init, on the same surface object.
        /// </summary>
        public void RemoveComponentKey(SurfaceBase surface, long componentKey)
        {
            for (int i = effects.Size() - 1; i >= 0; --i)
            {
                TouchEffect effect = effects.ElementAt(i);
                if (effect.surface_ == surface && effect.key_ == componentKey)
                {
                    RemoveEffect(i);
                }
            }
        }

        public TouchEffect AddEffect(SurfaceBase surface, int id, float x, float y, TouchComponent component)
        {
            return AddEffect(surface, id, x, y, component, null);
        }

        /// <summary>
        /// A linear scan finds the first pooled effect not currently live, and Contains makes each
        /// check a scan of effects. If all pooled effects are live, a new one is created and added
        /// to the pool. For example, with 3 pooled and 2 live, the third is reused.
        /// </summary>
        public TouchEffect AddEffect(SurfaceBase surface, int id, float x, float y, TouchComponent component, object arg)
        {
            TouchEffect effect = null;
            for (int i = 0; i < effectsBuffer_.Size(); ++i)
            {
                TouchEffect e = effectsBuffer_.ElementAt(i);
                if (effects.Contains(e))
                {
                    continue;
                }
                effect = e;
                break;
            }
            if (effect == null)
            {
                effectsBuffer_.Add(effect = new TouchEffect());
            }
            // Init must run before Add so that Frame and Draw never see stale timing or payload.
            effect.Init(surface, id, x, y, component, arg);
            Add(effect);
            return effect;
        }
    }
}
