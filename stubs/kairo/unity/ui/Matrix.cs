// Stand-in for the kairo framework's Matrix: a 2D affine transform (x' = m00*x + m01*y + m02, y' = m10*x + m11*y + m12).
namespace kairo.unity.ui
{
	public class Matrix
	{
		public float m00_ = 1, m01_, m02_, m10_, m11_ = 1, m12_;

		private static readonly Matrix temp_ = new Matrix();

		// Scales about (px, py) after the current transform.
		public void PostScale(float sx, float sy, int px, int py)
		{
			m00_ *= sx; m01_ *= sx; m02_ = (m02_ - px) * sx + px;
			m10_ *= sy; m11_ *= sy; m12_ = (m12_ - py) * sy + py;
		}

		public void PostTranslate(float dx, float dy)
		{
			m02_ += dx;
			m12_ += dy;
		}

		// A shared matrix set to the scale; valid until the next *Temporary call.
		public static Matrix ScaleTemporary(float sx, float sy, int px, int py)
		{
			temp_.Reset();
			temp_.PostScale(sx, sy, px, py);
			return temp_;
		}

		public static Matrix TranslateTemporary(float dx, float dy)
		{
			temp_.Reset();
			temp_.PostTranslate(dx, dy);
			return temp_;
		}

		private void Reset()
		{
			m00_ = 1; m01_ = 0; m02_ = 0;
			m10_ = 0; m11_ = 1; m12_ = 0;
		}
	}
}
