// Stand-in for UnityEngine.Quaternion (Unity engine): Euler angles to a real rotation quaternion (Unity's Z, then X, then Y order) and back.
using System;
using System.Globalization;

namespace UnityEngine
{
	public struct Quaternion
	{
		public float x, y, z, w;

		public Quaternion(float x, float y, float z, float w) { this.x = x; this.y = y; this.z = z; this.w = w; }

		public static Quaternion identity { get { return new Quaternion(0, 0, 0, 1); } }

		public static Quaternion Euler(float x, float y, float z)
		{
			double h = Math.PI / 360.0;
			double sx = Math.Sin(x * h), cx = Math.Cos(x * h), sy = Math.Sin(y * h), cy = Math.Cos(y * h), sz = Math.Sin(z * h), cz = Math.Cos(z * h);
			return new Quaternion((float)(cy * sx * cz + sy * cx * sz), (float)(sy * cx * cz - cy * sx * sz),
				(float)(cy * cx * sz - sy * sx * cz), (float)(cy * cx * cz + sy * sx * sz));
		}

		public static Quaternion Euler(Vector3 e) { return Euler(e.x, e.y, e.z); }

		public Vector3 eulerAngles
		{
			get
			{
				double s = Math.Clamp(2.0 * (w * x - y * z), -1.0, 1.0);
				double ex = Math.Asin(s), ey = Math.Atan2(2.0 * (w * y + x * z), 1.0 - 2.0 * (x * x + y * y));
				double ez = Math.Atan2(2.0 * (w * z + x * y), 1.0 - 2.0 * (x * x + z * z));
				return new Vector3(Deg(ex), Deg(ey), Deg(ez));
			}
			set { this = Euler(value.x, value.y, value.z); }
		}

		static float Deg(double r)
		{
			double d = r * 180.0 / Math.PI % 360.0;
			return (float)(d < 0 ? d + 360.0 : d);
		}

		public override string ToString() { return string.Format(CultureInfo.InvariantCulture, "({0:F1}, {1:F1}, {2:F1}, {3:F1})", x, y, z, w); }
	}
}
