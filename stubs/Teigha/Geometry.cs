// Stand-in for Teigha .NET (a commercial CAD SDK that no registry here serves): Teigha.Geometry.
// Only what CADView calls, for plain top views: a matrix is a scale on each axis and a translation.
using System;

namespace Teigha.Geometry
{
	public struct Point3d
	{
		public static readonly Point3d Origin = new Point3d(0, 0, 0);

		public Point3d(double x, double y, double z) : this() { X = x; Y = y; Z = z; }
		public double X { get; private set; }
		public double Y { get; private set; }
		public double Z { get; private set; }

		public Point3d TransformBy(Matrix3d m)
		{
			return new Point3d(m.Sx * X + m.Tx, m.Sy * Y + m.Ty, m.Sz * Z + m.Tz);
		}
	}

	public struct Vector3d
	{
		public Vector3d(double x, double y, double z) : this() { X = x; Y = y; Z = z; }
		public double X { get; private set; }
		public double Y { get; private set; }
		public double Z { get; private set; }

		public Vector3d TransformBy(Matrix3d m)
		{
			return new Vector3d(m.Sx * X, m.Sy * Y, m.Sz * Z);
		}
	}

	public struct Matrix3d
	{
		internal readonly double Sx, Sy, Sz, Tx, Ty, Tz;

		internal Matrix3d(double sx, double sy, double sz, double tx, double ty, double tz)
		{
			Sx = sx; Sy = sy; Sz = sz; Tx = tx; Ty = ty; Tz = tz;
		}

		// a * b applies b first.
		public static Matrix3d operator *(Matrix3d a, Matrix3d b)
		{
			return new Matrix3d(a.Sx * b.Sx, a.Sy * b.Sy, a.Sz * b.Sz,
				a.Sx * b.Tx + a.Tx, a.Sy * b.Ty + a.Ty, a.Sz * b.Tz + a.Tz);
		}

		public Matrix3d Inverse()
		{
			return new Matrix3d(1 / Sx, 1 / Sy, 1 / Sz, -Tx / Sx, -Ty / Sy, -Tz / Sz);
		}
	}

	public class BoundBlock3d
	{
		Point3d min, max;

		public void Set(Point3d a, Point3d b)
		{
			min = new Point3d(Math.Min(a.X, b.X), Math.Min(a.Y, b.Y), Math.Min(a.Z, b.Z));
			max = new Point3d(Math.Max(a.X, b.X), Math.Max(a.Y, b.Y), Math.Max(a.Z, b.Z));
		}

		public Point3d GetMinimumPoint() { return min; }
		public Point3d GetMaximumPoint() { return max; }

		public void TransformBy(Matrix3d m) { Set(min.TransformBy(m), max.TransformBy(m)); }
	}
}
