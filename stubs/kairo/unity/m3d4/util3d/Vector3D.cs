// Stand-in for the kairo framework's Vector3D: a 3D float vector.
namespace kairo.unity.m3d4.util3d
{
	public class Vector3D
	{
		public float x_, y_, z_;

		public Vector3D()
		{
		}

		public Vector3D(float x, float y, float z)
		{
			Set(x, y, z);
		}

		public void Set(float x, float y, float z)
		{
			x_ = x; y_ = y; z_ = z;
		}

		public void SetX(float x) { x_ = x; }
		public void SetZ(float z) { z_ = z; }
		public float GetX() { return x_; }
		public float GetY() { return y_; }
		public float GetZ() { return z_; }

		public void Add(Vector3D v)
		{
			Add(v.x_, v.y_, v.z_);
		}

		public void Add(float x, float y, float z)
		{
			x_ += x; y_ += y; z_ += z;
		}

		// Makes the length 1 (a zero vector stays zero).
		public void Normalize()
		{
			float len = FastMath.Sqrt(x_ * x_ + y_ * y_ + z_ * z_);
			if (len > 0) Set(x_ / len, y_ / len, z_ / len);
		}
	}
}
