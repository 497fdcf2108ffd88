// Part of the stand-in for RhinoCommon: NURBS curves and surfaces (exact rational evaluation), planar surfaces, control points and their lists.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Rhino.Geometry.Collections;

namespace Rhino.Geometry
{
    public struct ControlPoint
    {
        internal ControlPoint(Point3d location, double weight) : this() { Location = location; Weight = weight; }
        /// <summary>
        /// Location and Weight are read-only in this stub, while RhinoCommon's ControlPoint lets
        /// both be set.
        /// </summary>
        public Point3d Location { get; }
        public double Weight { get; }
        public double X => Location.X;
        public double Y => Location.Y;
        public double Z => Location.Z;
    }

    public class NurbsCurve : Curve
    {
        internal int deg;
        internal Point3d[] P;
        internal double[] W, U; // U: full knot vector (count + degree + 1)

        /// <summary>knots as RhinoCommon counts them: count + degree - 1, without the two superfluous end knots.</summary>
        internal NurbsCurve(int degree, Point3d[] points, double[] weights, double[] knots)
        {
            deg = degree; P = points; W = weights;
            U = new[] { knots[0] }.Concat(knots).Concat(new[] { knots[knots.Length - 1] }).ToArray();
        }

        public int Degree => deg;
        public NurbsCurvePointList Points => new NurbsCurvePointList(this);
        public NurbsCurveKnotList Knots => new NurbsCurveKnotList(U.Skip(1).Take(U.Length - 2).ToArray());

        internal override Interval Dom => new Interval(U[deg], U[P.Length]);
        internal override double[] Breaks => Num.Breaks(U, P.Length, deg);

        void Eval(double t, out Point3d p, out Vector3d d)
        {
            int s = Num.Span(U, P.Length, deg, t);
            var N = new double[deg + 1]; var dN = new double[deg + 1];
            Num.Basis(U, deg, s, t, N, dN);
            Vector3d a = default(Vector3d), da = default(Vector3d);
            double w = 0, dw = 0;
            for (int j = 0; j <= deg; j++)
            {
                int i = s - deg + j;
                var h = Num.V(P[i]) * W[i];
                a += h * N[j]; da += h * dN[j]; w += W[i] * N[j]; dw += W[i] * dN[j];
            }
            p = Num.P(a / w);
            d = (da - Num.V(p) * dw) / w;
        }

        public override Point3d PointAt(double t) { Eval(t, out var p, out _); return p; }
        internal override Vector3d Der(double t) { Eval(t, out _, out var d); return d; }
        internal override Curve Dup() => new NurbsCurve(deg, (Point3d[])P.Clone(), (double[])W.Clone(), U.Skip(1).Take(U.Length - 2).ToArray());
        public override NurbsCurve ToNurbsCurve() => (NurbsCurve)Dup();

        public override bool Transform(Transform xform)
        {
            for (int i = 0; i < P.Length; i++) P[i] = xform.Apply(P[i]);
            return true;
        }

        /// <summary>Reverses the direction; the knots are mirrored so the domain stays the same.</summary>
        public override bool Reverse()
        {
            // Reversing keeps the domain [a,b] in this stub, unlike RhinoCommon, where reversing a
            // curve changes its domain from [a,b] to [-b,-a].
            Array.Reverse(P); Array.Reverse(W);
            double a = U[0] + U[U.Length - 1];
            U = U.Reverse().Select(k => a - k).ToArray();
            return true;
        }
    }

    public abstract class Surface : GeometryBase
    {
        internal abstract Interval Dom(int direction);
        internal abstract void Eval(double u, double v, out Point3d p, out Vector3d du, out Vector3d dv);
        internal virtual double[] Breaks(int direction) => new[] { Dom(direction).T0, Dom(direction).T1 };
        internal abstract Surface Dup();
        /// <summary>The same surface with its normal reversed.</summary>
        internal abstract Surface Flipped();
        public abstract bool IsPlanar(double tolerance);
        public abstract NurbsSurface ToNurbsSurface();
    }

    /// <summary>A rectangle of a plane; its Z axis is the outward normal of the face it carries.</summary>
    internal class PlaneSurface : Surface
    {
        internal Plane pl;
        internal Interval du, dv;
        internal PlaneSurface(Plane plane, Interval u, Interval v) { pl = plane; du = u; dv = v; }
        internal override Interval Dom(int direction) => direction == 0 ? du : dv;
        internal override void Eval(double u, double v, out Point3d p, out Vector3d su, out Vector3d sv) { p = pl.PointAt(u, v); su = pl.XAxis; sv = pl.YAxis; }
        internal override Surface Dup() => new PlaneSurface(pl, du, dv);
        internal override Surface Flipped() => new PlaneSurface(new Plane(pl.Origin, pl.XAxis, -pl.YAxis), du, new Interval(-dv.T1, -dv.T0));
        public override bool IsPlanar(double tolerance) => true;

        public override NurbsSurface ToNurbsSurface()
        {
            var s = new NurbsSurface(1, 1, 2, 2, new[] { du.T0, du.T0, du.T1, du.T1 }, new[] { dv.T0, dv.T0, dv.T1, dv.T1 });
            for (int i = 0; i < 2; i++) for (int j = 0; j < 2; j++) s.P[i, j] = pl.PointAt(i == 0 ? du.T0 : du.T1, j == 0 ? dv.T0 : dv.T1);
            return s;
        }

        /// <summary>Exact for similarities; the normal follows the images of the X and Y axes.</summary>
        public override bool Transform(Transform xform)
        {
            var o = xform.Apply(pl.Origin);
            Vector3d x = xform.Apply(pl.Origin + pl.XAxis) - o, y = xform.Apply(pl.Origin + pl.YAxis) - o;
            double sx = x.Length, sy = y.Length;
            if (!(sx > 0) || !(sy > 0) || !(Vector3d.CrossProduct(x, y).Length > 0)) return false;
            pl = new Plane(o, x, y);
            du = new Interval(du.T0 * sx, du.T1 * sx); dv = new Interval(dv.T0 * sy, dv.T1 * sy);
            return true;
        }
    }

    public class NurbsSurface : Surface
    {
        internal int degU, degV;
        internal Point3d[,] P;
        internal double[,] W;
        internal double[] U, V; // full knot vectors

        internal NurbsSurface(int degreeU, int degreeV, int countU, int countV, double[] fullKnotsU, double[] fullKnotsV)
        {
            degU = degreeU; degV = degreeV; U = fullKnotsU; V = fullKnotsV;
            P = new Point3d[countU, countV]; W = new double[countU, countV];
            for (int i = 0; i < countU; i++) for (int j = 0; j < countV; j++) W[i, j] = 1;
        }

        internal int CountU => P.GetLength(0);
        internal int CountV => P.GetLength(1);
        public int OrderU => degU + 1;
        public int OrderV => degV + 1;
        public NurbsSurfacePointList Points => new NurbsSurfacePointList(this);
        public NurbsSurfaceKnotList KnotsU => new NurbsSurfaceKnotList(U.Skip(1).Take(U.Length - 2).ToArray());
        public NurbsSurfaceKnotList KnotsV => new NurbsSurfaceKnotList(V.Skip(1).Take(V.Length - 2).ToArray());

        internal override Interval Dom(int direction) => direction == 0 ? new Interval(U[degU], U[CountU]) : new Interval(V[degV], V[CountV]);
        internal override double[] Breaks(int direction) => direction == 0 ? Num.Breaks(U, CountU, degU) : Num.Breaks(V, CountV, degV);

        internal override void Eval(double u, double v, out Point3d p, out Vector3d su, out Vector3d sv)
        {
            int a = Num.Span(U, CountU, degU, u), b = Num.Span(V, CountV, degV, v);
            double[] Nu = new double[degU + 1], dNu = new double[degU + 1], Nv = new double[degV + 1], dNv = new double[degV + 1];
            Num.Basis(U, degU, a, u, Nu, dNu); Num.Basis(V, degV, b, v, Nv, dNv);
            Vector3d h = default(Vector3d), hu = default(Vector3d), hv = default(Vector3d);
            double w = 0, wu = 0, wv = 0;
            for (int i = 0; i <= degU; i++)
                for (int j = 0; j <= degV; j++)
                {
                    int ii = a - degU + i, jj = b - degV + j;
                    double wt = W[ii, jj];
                    var q = Num.V(P[ii, jj]) * wt;
                    h += q * (Nu[i] * Nv[j]); hu += q * (dNu[i] * Nv[j]); hv += q * (Nu[i] * dNv[j]);
                    w += wt * Nu[i] * Nv[j]; wu += wt * dNu[i] * Nv[j]; wv += wt * Nu[i] * dNv[j];
                }
            p = Num.P(h / w);
            su = (hu - Num.V(p) * wu) / w;
            sv = (hv - Num.V(p) * wv) / w;
        }

        internal override Surface Dup()
        {
            var s = new NurbsSurface(degU, degV, CountU, CountV, (double[])U.Clone(), (double[])V.Clone());
            s.P = (Point3d[,])P.Clone(); s.W = (double[,])W.Clone();
            return s;
        }

        /// <summary>Reverses the u direction, which reverses the normal.</summary>
        internal override Surface Flipped()
        {
            double a = U[0] + U[U.Length - 1];
            var s = new NurbsSurface(degU, degV, CountU, CountV, U.Reverse().Select(k => a - k).ToArray(), (double[])V.Clone());
            for (int i = 0; i < CountU; i++) for (int j = 0; j < CountV; j++) { s.P[i, j] = P[CountU - 1 - i, j]; s.W[i, j] = W[CountU - 1 - i, j]; }
            return s;
        }

        /// <summary>Planar when every control point lies within tolerance of one plane.</summary>
        public override bool IsPlanar(double tolerance)
        {
            var pts = P.Cast<Point3d>().ToList();
            var c = Num.P(pts.Aggregate(default(Vector3d), (s, q) => s + Num.V(q)) / pts.Count);
            Vector3d n = default(Vector3d);
            foreach (var p in pts) foreach (var q in pts) { var x = Vector3d.CrossProduct(p - c, q - c); if (x.Length > n.Length) n = x; }
            if (!n.Unitize()) return true;
            return pts.All(p => Math.Abs((p - c) * n) <= tolerance);
        }

        public override NurbsSurface ToNurbsSurface() => (NurbsSurface)Dup();

        public override bool Transform(Transform xform)
        {
            for (int i = 0; i < CountU; i++) for (int j = 0; j < CountV; j++) P[i, j] = xform.Apply(P[i, j]);
            return true;
        }

        /// <summary>Control-point row at v index j (a curve in u) or column at u index i (a curve in v).</summary>
        internal NurbsCurve IsoRow(int j) => new NurbsCurve(degU, Enumerable.Range(0, CountU).Select(i => P[i, j]).ToArray(), Enumerable.Range(0, CountU).Select(i => W[i, j]).ToArray(), U.Skip(1).Take(U.Length - 2).ToArray());
        internal NurbsCurve IsoCol(int i) => new NurbsCurve(degV, Enumerable.Range(0, CountV).Select(j => P[i, j]).ToArray(), Enumerable.Range(0, CountV).Select(j => W[i, j]).ToArray(), V.Skip(1).Take(V.Length - 2).ToArray());

        /// <summary>The boundary as one counter-clockwise loop (south, east, north, west); a collapsed side is null.</summary>
        internal List<Curve> BoundaryLoop()
        {
            var sides = new[] { IsoRow(0), IsoCol(CountU - 1), IsoRow(CountV - 1), IsoCol(0) };
            sides[2].Reverse(); sides[3].Reverse();
            return sides.Select(c => c.P.All(q => q.DistanceTo(c.P[0]) < 1e-12) ? null : (Curve)c).ToList();
        }
    }
}

namespace Rhino.Geometry.Collections
{
    public class NurbsCurvePointList
    {
        readonly NurbsCurve c;
        internal NurbsCurvePointList(NurbsCurve curve) { c = curve; }
        public int Count => c.P.Length;
        /// <summary>
        /// The indexer only gets in this stub, while RhinoCommon's curve point list also sets a
        /// control point through it.
        /// </summary>
        public ControlPoint this[int index] => new ControlPoint(c.P[index], c.W[index]);
        public double GetWeight(int index) => c.W[index];
    }

    public class NurbsCurveKnotList : IEnumerable<double>
    {
        readonly double[] k;
        internal NurbsCurveKnotList(double[] knots) { k = knots; }
        /// <summary>
        /// Knots are read here only by enumeration, while RhinoCommon's knot list also has an
        /// indexer that gets and sets a knot.
        /// </summary>
        public int Count => k.Length;
        /// <summary>How many knots in the list are equal to the knot at index.</summary>
        public int KnotMultiplicity(int index) => k.Count(x => x == k[index]);
        public IEnumerator<double> GetEnumerator() => ((IEnumerable<double>)k).GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    public class NurbsSurfacePointList
    {
        readonly NurbsSurface s;
        internal NurbsSurfacePointList(NurbsSurface surface) { s = surface; }
        public int CountU => s.CountU;
        public int CountV => s.CountV;
        /// <summary>
        /// Points can only be read in this stub, while RhinoCommon's surface point list also has
        /// SetControlPoint.
        /// </summary>
        public ControlPoint GetControlPoint(int u, int v) => new ControlPoint(s.P[u, v], s.W[u, v]);
    }

    public class NurbsSurfaceKnotList
    {
        readonly double[] k;
        internal NurbsSurfaceKnotList(double[] knots) { k = knots; }
        public int Count => k.Length;
        /// <summary>
        /// The indexer only gets in this stub, while RhinoCommon's surface knot list also sets a
        /// knot through it.
        /// </summary>
        public double this[int index] => k[index];
        /// <summary>How many knots in the list are equal to the knot at index.</summary>
        public int KnotMultiplicity(int index) => k.Count(x => x == k[index]);
    }
}
