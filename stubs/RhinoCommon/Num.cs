// Part of the stand-in for RhinoCommon: shared numeric helpers (Gauss quadrature, vector utilities, NURBS basis functions).
using System;

namespace Rhino.Geometry
{
    internal static class Num
    {
        internal static readonly double[] GX = new double[10], GW = new double[10];

        static Num()
        {
            int n = GX.Length;
            for (int i = 0; i < n; i++)
            {
                double x = Math.Cos(Math.PI * (i + 0.75) / (n + 0.5)), dp = 1;
                for (int it = 0; it < 100; it++)
                {
                    double p0 = 1, p1 = x;
                    for (int k = 2; k <= n; k++) { double p2 = ((2 * k - 1) * x * p1 - (k - 1) * p0) / k; p0 = p1; p1 = p2; }
                    dp = n * (x * p1 - p0) / (x * x - 1);
                    double dx = p1 / dp;
                    x -= dx;
                    if (Math.Abs(dx) < 1e-16) break;
                }
                GX[i] = x; GW[i] = 2 / ((1 - x * x) * dp * dp);
            }
        }

        /// <summary>Integral of f over [a, b] by 10-point Gauss-Legendre quadrature.</summary>
        internal static double Gauss(double a, double b, Func<double, double> f)
        {
            double h = (b - a) / 2, m = (a + b) / 2, s = 0;
            for (int i = 0; i < GX.Length; i++) s += GW[i] * f(m + h * GX[i]);
            return s * h;
        }

        internal static Vector3d V(Point3d p) => new Vector3d(p.X, p.Y, p.Z);
        internal static Point3d P(Vector3d v) => new Point3d(v.X, v.Y, v.Z);
        internal static Vector3d Unit(Vector3d v) { v.Unitize(); return v; }

        /// <summary>A vector perpendicular to v: its largest component and the next one swapped, one negated.</summary>
        internal static Vector3d Perp(Vector3d v)
        {
            int i = 0;
            for (int k = 1; k < 3; k++) if (Math.Abs(v[k]) > Math.Abs(v[i])) i = k;
            int j = (i + 1) % 3;
            var r = new Vector3d();
            r[i] = -v[j]; r[j] = v[i];
            return r;
        }

        /// <summary>Rotates v about a unit axis by angle (right-hand rule).</summary>
        internal static Vector3d Rotate(Vector3d v, Vector3d axis, double angle)
        {
            double c = Math.Cos(angle), s = Math.Sin(angle);
            return v * c + Vector3d.CrossProduct(axis, v) * s + axis * ((axis * v) * (1 - c));
        }

        /// <summary>Applies to v the smallest rotation that takes direction a to direction b.</summary>
        internal static Vector3d MinRotate(Vector3d v, Vector3d a, Vector3d b)
        {
            var k = Vector3d.CrossProduct(Unit(a), Unit(b));
            double s = k.Length, c = Unit(a) * Unit(b);
            return s < 1e-14 ? v : Rotate(v, k / s, Math.Atan2(s, c));
        }

        /// <summary>Circle through three points: centre, unit normal (points run counter-clockwise about it) and radius.</summary>
        internal static bool Circle3(Point3d p0, Point3d p1, Point3d p2, out Point3d center, out Vector3d normal, out double radius)
        {
            Vector3d a = p1 - p0, b = p2 - p0, n = Vector3d.CrossProduct(a, b);
            double nn = n * n;
            center = p0; normal = n; radius = 0;
            if (!(nn > 1e-18 * (a * a) * (b * b))) return false;
            center = p0 + (Vector3d.CrossProduct(b, n) * (a * a) + Vector3d.CrossProduct(n, a) * (b * b)) / (2 * nn);
            normal = n / Math.Sqrt(nn);
            radius = center.DistanceTo(p0);
            return true;
        }

        internal static double DistToSegment(Point3d p, Point3d a, Point3d b)
        {
            Vector3d d = b - a;
            double l2 = d * d, t = l2 > 0 ? Math.Max(0, Math.Min(1, ((p - a) * d) / l2)) : 0;
            return p.DistanceTo(a + d * t);
        }

        // ---- B-spline basis (full knot vectors U of length n + p + 1) ----

        internal static int Span(double[] U, int n, int p, double t)
        {
            if (t >= U[n]) { int s = n - 1; while (s > p && U[s] >= U[n]) s--; return s; }
            int k = p;
            while (k < n - 1 && U[k + 1] <= t) k++;
            return k;
        }

        /// <summary>Non-zero basis functions N[0..p] of degree p on span s at t, and their first derivatives dN.</summary>
        internal static void Basis(double[] U, int p, int s, double t, double[] N, double[] dN)
        {
            var left = new double[p + 1]; var right = new double[p + 1]; var ndu = new double[p + 1, p + 1];
            ndu[0, 0] = 1;
            for (int j = 1; j <= p; j++)
            {
                left[j] = t - U[s + 1 - j]; right[j] = U[s + j] - t;
                double saved = 0;
                for (int r = 0; r < j; r++)
                {
                    ndu[j, r] = right[r + 1] + left[j - r];
                    double temp = ndu[r, j - 1] / ndu[j, r];
                    ndu[r, j] = saved + right[r + 1] * temp;
                    saved = left[j - r] * temp;
                }
                ndu[j, j] = saved;
            }
            for (int r = 0; r <= p; r++)
            {
                N[r] = ndu[r, p];
                double d = 0;
                if (p > 0 && r >= 1) d += ndu[r - 1, p - 1] / ndu[p, r - 1];
                if (p > 0 && r <= p - 1) d -= ndu[r, p - 1] / ndu[p, r];
                dN[r] = p * d;
            }
        }

        /// <summary>Distinct knot values inside the domain [U[p], U[n]].</summary>
        internal static double[] Breaks(double[] U, int n, int p)
        {
            var r = new System.Collections.Generic.List<double> { U[p] };
            for (int i = p + 1; i <= n; i++) if (U[i] > r[r.Count - 1]) r.Add(U[i]);
            return r.ToArray();
        }
    }
}
