// Part of the stand-in for RhinoCommon: points, vectors, intervals, planes and 4x4 transforms.
using System;
using System.Collections.Generic;
using System.Globalization;

namespace Rhino.Geometry
{
    public struct Point3d
    {
        public Point3d(double x, double y, double z) : this() { X = x; Y = y; Z = z; }
        public double X { get; set; }
        public double Y { get; set; }
        public double Z { get; set; }
        public double DistanceTo(Point3d other) => (this - other).Length;
        public static Vector3d operator -(Point3d a, Point3d b) => new Vector3d(a.X - b.X, a.Y - b.Y, a.Z - b.Z);
        public static Point3d operator +(Point3d p, Vector3d v) => new Point3d(p.X + v.X, p.Y + v.Y, p.Z + v.Z);
        public static Point3d operator -(Point3d p, Vector3d v) => new Point3d(p.X - v.X, p.Y - v.Y, p.Z - v.Z);

        /// <summary>Keeps the first of every group of points closer than tolerance to one already kept.</summary>
        public static Point3d[] CullDuplicates(IEnumerable<Point3d> points, double tolerance)
        {
            var kept = new List<Point3d>();
            foreach (var p in points)
                if (!kept.Exists(q => q.DistanceTo(p) <= tolerance)) kept.Add(p);
            return kept.ToArray();
        }

        public override string ToString() => string.Format(CultureInfo.InvariantCulture, "{0},{1},{2}", X, Y, Z);
    }

    public struct Vector3d
    {
        public Vector3d(double x, double y, double z) : this() { X = x; Y = y; Z = z; }
        public double X { get; set; }
        public double Y { get; set; }
        public double Z { get; set; }

        public double this[int index]
        {
            get { switch (index) { case 0: return X; case 1: return Y; case 2: return Z; default: throw new IndexOutOfRangeException(); } }
            set { switch (index) { case 0: X = value; break; case 1: Y = value; break; case 2: Z = value; break; default: throw new IndexOutOfRangeException(); } }
        }

        public double Length => Math.Sqrt(X * X + Y * Y + Z * Z);
        public static Vector3d XAxis => new Vector3d(1, 0, 0);
        public static Vector3d YAxis => new Vector3d(0, 1, 0);
        public static Vector3d ZAxis => new Vector3d(0, 0, 1);

        public bool Unitize()
        {
            double l = Length;
            if (!(l > 0) || double.IsInfinity(l)) return false;
            X /= l; Y /= l; Z /= l;
            return true;
        }

        public bool Reverse() { X = -X; Y = -Y; Z = -Z; return true; }

        public static Vector3d CrossProduct(Vector3d a, Vector3d b) =>
            new Vector3d(a.Y * b.Z - a.Z * b.Y, a.Z * b.X - a.X * b.Z, a.X * b.Y - a.Y * b.X);

        /// <summary>Angle between the vectors in radians (0..π); NaN when one of them has no length.</summary>
        public static double VectorAngle(Vector3d a, Vector3d b)
        {
            // In this stub a vector with no length gives NaN. RhinoCommon returns
            // RhinoMath.UnsetValue in that case.
            if (!(a.Length > 0) || !(b.Length > 0)) return double.NaN;
            return Math.Atan2(CrossProduct(a, b).Length, a * b);
        }

        public static Vector3d operator -(Vector3d v) => new Vector3d(-v.X, -v.Y, -v.Z);
        public static Vector3d operator +(Vector3d a, Vector3d b) => new Vector3d(a.X + b.X, a.Y + b.Y, a.Z + b.Z);
        public static Vector3d operator -(Vector3d a, Vector3d b) => new Vector3d(a.X - b.X, a.Y - b.Y, a.Z - b.Z);
        public static double operator *(Vector3d a, Vector3d b) => a.X * b.X + a.Y * b.Y + a.Z * b.Z;
        public static Vector3d operator *(Vector3d v, double f) => new Vector3d(v.X * f, v.Y * f, v.Z * f);
        public static Vector3d operator *(double f, Vector3d v) => v * f;
        public static Vector3d operator /(Vector3d v, double f) => new Vector3d(v.X / f, v.Y / f, v.Z / f);

        public override string ToString() => string.Format(CultureInfo.InvariantCulture, "{0},{1},{2}", X, Y, Z);
    }

    public struct Interval
    {
        public Interval(double t0, double t1) : this() { T0 = t0; T1 = t1; }
        public double T0 { get; set; }
        public double T1 { get; set; }
        public double Length => T1 - T0;
        internal double ParameterAt(double f) => T0 + f * (T1 - T0);
    }

    public struct Plane
    {
        /// <summary>Plane through origin with the given normal; the X axis is a perpendicular chosen from the normal's components.</summary>
        public Plane(Point3d origin, Vector3d normal) : this()
        {
            var z = Num.Unit(normal);
            var x = Num.Unit(Num.Perp(z));
            Origin = origin; XAxis = x; YAxis = Vector3d.CrossProduct(z, x); ZAxis = z;
        }

        public Plane(Point3d origin, Vector3d xDirection, Vector3d yDirection) : this()
        {
            var x = Num.Unit(xDirection);
            var z = Num.Unit(Vector3d.CrossProduct(x, yDirection));
            Origin = origin; XAxis = x; YAxis = Vector3d.CrossProduct(z, x); ZAxis = z;
        }

        /// <summary>Plane a·x + b·y + c·z + d = 0; the origin is its point closest to the world origin.</summary>
        public Plane(double a, double b, double c, double d)
            : this(Num.P(new Vector3d(a, b, c) * (-d / (a * a + b * b + c * c))), new Vector3d(a, b, c)) { }

        public Plane(Plane other) : this() { this = other; }

        public Point3d Origin { get; set; }
        public double OriginX { get => Origin.X; set => Origin = new Point3d(value, Origin.Y, Origin.Z); }
        public double OriginY { get => Origin.Y; set => Origin = new Point3d(Origin.X, value, Origin.Z); }
        public double OriginZ { get => Origin.Z; set => Origin = new Point3d(Origin.X, Origin.Y, value); }
        public Vector3d XAxis { get; set; }
        public Vector3d YAxis { get; set; }
        public Vector3d ZAxis { get; set; }

        public static Plane WorldYZ => new Plane { XAxis = Vector3d.YAxis, YAxis = Vector3d.ZAxis, ZAxis = Vector3d.XAxis };

        /// <summary>Rotates the axes about an axis through the origin.</summary>
        public bool Rotate(double angle, Vector3d axis)
        {
            if (!axis.Unitize()) return false;
            XAxis = Num.Rotate(XAxis, axis, angle); YAxis = Num.Rotate(YAxis, axis, angle); ZAxis = Num.Rotate(ZAxis, axis, angle);
            return true;
        }

        internal Point3d PointAt(double u, double v, double w = 0) => Origin + XAxis * u + YAxis * v + ZAxis * w;
    }

    public struct Transform
    {
        double m00, m01, m02, m03, m10, m11, m12, m13, m20, m21, m22, m23, m30, m31, m32, m33;

        public double this[int row, int column]
        {
            get
            {
                switch (row * 4 + column)
                {
                    case 0: return m00; case 1: return m01; case 2: return m02; case 3: return m03;
                    case 4: return m10; case 5: return m11; case 6: return m12; case 7: return m13;
                    case 8: return m20; case 9: return m21; case 10: return m22; case 11: return m23;
                    case 12: return m30; case 13: return m31; case 14: return m32; case 15: return m33;
                    default: throw new IndexOutOfRangeException();
                }
            }
            set
            {
                switch (row * 4 + column)
                {
                    case 0: m00 = value; break; case 1: m01 = value; break; case 2: m02 = value; break; case 3: m03 = value; break;
                    case 4: m10 = value; break; case 5: m11 = value; break; case 6: m12 = value; break; case 7: m13 = value; break;
                    case 8: m20 = value; break; case 9: m21 = value; break; case 10: m22 = value; break; case 11: m23 = value; break;
                    case 12: m30 = value; break; case 13: m31 = value; break; case 14: m32 = value; break; case 15: m33 = value; break;
                    default: throw new IndexOutOfRangeException();
                }
            }
        }

        public static Transform Identity => new Transform { m00 = 1, m11 = 1, m22 = 1, m33 = 1 };

        public static Transform Translation(Vector3d motion)
        {
            var t = Identity;
            t.m03 = motion.X; t.m13 = motion.Y; t.m23 = motion.Z;
            return t;
        }

        /// <summary>Maps the origin and axes of plane0 onto those of plane1.</summary>
        public static Transform PlaneToPlane(Plane plane0, Plane plane1)
        {
            var t = Identity;
            Vector3d[] a = { plane0.XAxis, plane0.YAxis, plane0.ZAxis }, b = { plane1.XAxis, plane1.YAxis, plane1.ZAxis };
            for (int r = 0; r < 3; r++)
                for (int c = 0; c < 3; c++)
                    t[r, c] = b[0][r] * a[0][c] + b[1][r] * a[1][c] + b[2][r] * a[2][c];
            var o = plane0.Origin;
            for (int r = 0; r < 3; r++)
                t[r, 3] = Num.V(plane1.Origin)[r] - (t[r, 0] * o.X + t[r, 1] * o.Y + t[r, 2] * o.Z);
            return t;
        }

        /// <summary>Applies the matrix to a point; a homogeneous w of 0 is taken as 1.</summary>
        internal Point3d Apply(Point3d p)
        {
            double x = m00 * p.X + m01 * p.Y + m02 * p.Z + m03;
            double y = m10 * p.X + m11 * p.Y + m12 * p.Z + m13;
            double z = m20 * p.X + m21 * p.Y + m22 * p.Z + m23;
            double w = m30 * p.X + m31 * p.Y + m32 * p.Z + m33;
            if (w == 0) w = 1;
            return new Point3d(x / w, y / w, z / w);
        }
    }
}
