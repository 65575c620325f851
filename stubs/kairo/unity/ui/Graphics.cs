// Stand-in for the kairo framework's Graphics (renderer): draws nothing, keeps the strings drawn in the current frame for the host.
using System.Collections.Generic;
using kairo.unity.graphics;

namespace kairo.unity.ui
{
	public class Graphics
	{
		public const int MODE_NORMAL = 0;
		public const int MODE_ALPHA = 1;
		public const int BLEND_ADD = 2;
		public const int INNER_ADD = 3;
		public const int IMAGE = 4;
		public const int TRANS_NONE = 0;
		public const int TCENTER = 2;
		public const int VCENTER = 32;

		private static readonly Graphics instance_ = new Graphics();
		private static List<string> strings_ = new List<string>();

		private int color_;
		private int originX_, originY_;
		private float scale_ = 100;
		private int mode_, src_ = 255, dst_;
		private bool linear_;
		private Font font_ = new Font(12);
		private Matrix matrix_;
		private int[] renderRect_ = new int[4];
		private readonly Stack<Font> fonts_ = new Stack<Font>();
		private readonly Stack<int[]> origins_ = new Stack<int[]>();
		private readonly Stack<int[]> modes_ = new Stack<int[]>();
		private readonly Stack<Matrix> matrices_ = new Stack<Matrix>();
		private readonly MeshManager meshManager_ = new MeshManager();

		// The strings drawn in the last frame, in drawing order (markup tags removed).
		public static IList<string> GetDrawnStrings()
		{
			return strings_;
		}

		// Starts a frame: a fresh record and a reset context.
		internal static Graphics BeginFrame()
		{
			strings_ = new List<string>();
			Graphics g = instance_;
			g.color_ = 0; g.originX_ = g.originY_ = 0; g.scale_ = 100; g.mode_ = 0; g.src_ = 255; g.dst_ = 0;
			g.font_ = new Font(12); g.matrix_ = null;
			g.fonts_.Clear(); g.origins_.Clear(); g.modes_.Clear(); g.matrices_.Clear();
			return g;
		}

		internal static void Record(string text)
		{
			if (string.IsNullOrEmpty(text)) return;
			text = System.Text.RegularExpressions.Regex.Replace(text.Replace("<br>", "\n"), "<[^>]*>", "");
			if (text.Trim().Length > 0) strings_.Add(text);
		}

		public static int GetColorOfRGB(int r, int g, int b)
		{
			return unchecked((int)0xFF000000) | ((r & 255) << 16) | ((g & 255) << 8) | (b & 255);
		}

		// Top-left corner of a w*h box anchored at (x, y): horizontal 2 = center, 4 = right; vertical 32 = center, 64 = bottom.
		public static int[] GetAnchorPosition(int x, int y, int w, int h, int anchor)
		{
			float[] p = GetAnchorPositionF(x, y, w, h, anchor);
			return new int[] { (int)p[0], (int)p[1] };
		}

		public static float[] GetAnchorPositionF(float x, float y, float w, int h, int anchor)
		{
			if ((anchor & 2) != 0) x -= w / 2; else if ((anchor & 4) != 0) x -= w;
			if ((anchor & 32) != 0) y -= h / 2; else if ((anchor & 64) != 0) y -= h;
			return new float[] { x, y };
		}

		public void DrawString(object text, float x, float y) { Record("" + text); }
		public void DrawString(object text, float x, float y, int anchor) { Record("" + text); }
		public void DrawString(TextFormat format, string text, float x, float y) { Record(text); }
		public void DrawString2(string text, int x, int y, int anchor) { Record(text); }
		public void DrawStringBold(string text, float x, float y, int color, int anchor) { Record(text); }

		public void DrawImage(Image img, float x, float y, int u, int v, int w, int h) { }
		public void DrawScaledImage(Image img, float x, float y, float w, float h, int u, int v, int uw, int vh) { }
		public void DrawLine(float x1, float y1, float x2, float y2, float width = 1) { }
		public void DrawRect(float x, float y, float w, float h) { }
		public void DrawRect2(int x, int y, int w, int h) { }
		public void FillRect(float x, float y, float w, float h) { }
		public void DrawArc2(int x, int y, int w, int h, int start, int angle) { }
		public void FillArc(int x, int y, int w, int h, int start, int angle) { }

		public void SetColor(int color) { color_ = color; }
		public void SetColor(int r, int g, int b) { color_ = GetColorOfRGB(r, g, b); }
		public int GetColor() { return color_; }

		public void SetOrigin(int x, int y) { originX_ = x; originY_ = y; }
		public int GetOriginX() { return originX_; }
		public int GetOriginY() { return originY_; }
		public void PushOrigin(int x, int y, bool add) { origins_.Push(new int[] { originX_, originY_ }); if (add) { x += originX_; y += originY_; } SetOrigin(x, y); }
		public void PopOrigin() { int[] o = origins_.Pop(); SetOrigin(o[0], o[1]); }
		public void BeginLocalCoordination(ref int x, ref int y) { }
		public void EndLocalCoordination() { }

		public void Scale(float scale) { scale_ = scale; }
		public float GetScale() { return scale_; }
		public void SetRenderRect(int x, int y, int w, int h) { renderRect_ = new int[] { x, y, w, h }; }
		public int[] GetRenderRect() { return renderRect_; }
		public void ClearRenderRect() { renderRect_ = new int[4]; }

		public void SetFont(Font font) { font_ = font; }
		public Font GetFont() { return font_; }
		public Font GetFont(object unused) { return font_; }
		public void PushFont(int size) { fonts_.Push(font_); font_ = new Font(size); }
		public void PopFont() { font_ = fonts_.Pop(); }

		public void SetRenderMode() { SetRenderMode(MODE_NORMAL, 255, 0); }
		public void SetRenderMode(int mode) { SetRenderMode(mode, 255, 0); }
		public void SetRenderMode(int mode, int src, int dst) { mode_ = mode; src_ = src; dst_ = dst; }
		public int GetRenderModeOperator() { return mode_; }
		public int GetRenderModeSrcRatio() { return src_; }
		public int GetRenderModeDstRatio() { return dst_; }
		public void PushRenderMode(int mode, int src, int dst) { modes_.Push(new int[] { mode_, src_, dst_ }); SetRenderMode(mode, src, dst); }
		public void PopRenderMode() { int[] m = modes_.Pop(); SetRenderMode(m[0], m[1], m[2]); }

		public Matrix GetMatrix(object unused) { return matrix_; }
		public void SetMatrix(Matrix m) { matrix_ = m; }
		public void PushMatrix(Matrix m) { matrices_.Push(matrix_); matrix_ = m; }
		public void PopMatrix() { matrix_ = matrices_.Pop(); }
		public void ClearLocalMatrix() { matrix_ = null; matrices_.Clear(); }

		public void LinearFilter(bool on) { linear_ = on; }
		public bool IsLinearFilter() { return linear_; }
		public MeshManager GetMeshManager() { return meshManager_; }

		public void ClipRect(float x, float y, float w, float h, bool push = false) { }
		public void SetClip(int x, int y, int w, int h) { }
		public int[] GetClip() { return new int[] { 0, 0, 240, 280 }; }
		public void ClearClip() { }
		public void PopClip() { }
		public void PushImageClip(int x, int y, int w, int h) { }
		public void PopImageClip() { }
		public void SetFigureClipBegin(bool on) { }
		public void SetFigureClipEnd() { }
		public void ClearFigureClip() { }
		public void SetFlipMode(int mode) { }
		public void SetCameraDepth(int depth) { }
		public void SetSharpnessEnable(bool on) { }
		public void BeginGLRender(bool clear) { }
		public void EndGLRender(bool flush) { }
	}
}
