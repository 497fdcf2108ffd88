// Part of the stand-in for RhinoCommon: curves (line, polyline, arc, circle, poly and their curve objects) with evaluation, length and division.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Rhino.Geometry
{
    public abstract class GeometryBase
    {
        public abstract bool Transform(Transform xform);
    }

    public abstract class Curve : GeometryBase
    {
        internal abstract Interval Dom { get; }
        public abstract Point3d PointAt(double t);
        internal abstract Vector3d Der(double t);
        internal abstract Curve Dup();
        /// <summary>Parameters where the curve may lose smoothness (domain ends included).</summary>
        internal virtual double[] Breaks => new[] { Dom.T0, Dom.T1 };

        public Point3d PointAtStart => PointAt(Dom.T0);
        public Point3d PointAtEnd => PointAt(Dom.T1);
        public Vector3d TangentAtStart => Num.Unit(Der(Dom.T0));
        public Vector3d TangentAtEnd => Num.Unit(Der(Dom.T1));
        internal bool IsClosed => PointAtStart.DistanceTo(PointAtEnd) <= 1e-9 * (1 + GetLength());

        internal IEnumerable<(double a, double b)> Pieces()
        {
            var br = Breaks;
            for (int i = 0; i + 1 < br.Length; i++) if (br[i + 1] > br[i]) yield return (br[i], br[i + 1]);
        }

        internal double LengthOf(double a, double b)
        {
            double s = 0;
            foreach (var (p, q) in Pieces())
            {
                double lo = Math.Max(a, p), hi = Math.Min(b, q);
                for (int k = 0; k < 4 && hi > lo; k++)
                    s += Num.Gauss(lo + (hi - lo) * k / 4, lo + (hi - lo) * (k + 1) / 4, t => Der(t).Length);
            }
            return s;
        }

        public virtual double GetLength() => LengthOf(Dom.T0, Dom.T1);

        /// <summary>Parameter at arc length s from the start.</summary>
        internal virtual double ParamAtLength(double s)
        {
            double lo = Dom.T0, hi = Dom.T1;
            for (int i = 0; i < 60; i++) { double m = (lo + hi) / 2; if (LengthOf(Dom.T0, m) < s) lo = m; else hi = m; }
            return (lo + hi) / 2;
        }

        /// <summary>Parameters splitting the curve into segmentCount pieces of equal length (a closed curve's end is its start).</summary>
        public double[] DivideByCount(int segmentCount, bool includeEnds)
        {
            if (segmentCount < 1) return null;
            double len = GetLength();
            bool closed = IsClosed;
            var r = new List<double>();
            int last = closed ? segmentCount - 1 : (includeEnds ? segmentCount : segmentCount - 1);
            for (int i = includeEnds ? 0 : 1; i <= last; i++)
                r.Add(i == 0 ? Dom.T0 : i == segmentCount ? Dom.T1 : ParamAtLength(len * i / segmentCount));
            return r.ToArray();
        }

        internal bool PieceLinear(double a, double b)
        {
            Point3d p = PointAt(a), q = PointAt(b);
            double tol = 1e-9 * (1 + p.DistanceTo(q));
            for (int k = 1; k < 8; k++) if (Num.DistToSegment(PointAt(a + (b - a) * k / 8), p, q) > tol) return false;
            return true;
        }

        /// <summary>True when every smooth piece is straight; the polyline runs through the piece ends.</summary>
        public bool TryGetPolyline(out Polyline polyline)
        {
            polyline = null;
            var pl = new Polyline();
            foreach (var (a, b) in Pieces())
            {
                if (!PieceLinear(a, b)) return false;
                if (pl.Count == 0) pl.Add(PointAt(a));
                pl.Add(PointAt(b));
            }
            if (pl.Count < 2) return false;
            polyline = pl;
            return true;
        }

        /// <summary>True when the curve runs along the straight line from its start to its end.</summary>
        public bool IsLinear()
        {
            Point3d p = PointAtStart, q = PointAtEnd;
            double len = p.DistanceTo(q), tol = 1e-9 * (1 + len);
            if (len <= tol) return false;
            var d = (q - p) / len;
            foreach (var (a, b) in Pieces())
                for (int k = 0; k <= 8; k++)
                {
                    var v = PointAt(a + (b - a) * k / 8) - p;
                    if ((v - d * (v * d)).Length > tol) return false;
                }
            return true;
        }

        /// <summary>True when all of the curve lies on one circle, run through in one sense.</summary>
        public virtual bool TryGetArc(out Arc arc)
        {
            arc = default(Arc);
            var pts = new List<Point3d>();
            foreach (var (a, b) in Pieces()) for (int k = 0; k < 8; k++) pts.Add(PointAt(a + (b - a) * k / 8));
            pts.Add(PointAtEnd);
            int n = pts.Count;
            if (n < 4 || !Num.Circle3(pts[0], pts[n / 3], pts[2 * n / 3], out var c, out var z, out var r)) return false;
            double tol = 1e-8 * (1 + r), total = 0;
            for (int i = 0; i < n; i++)
            {
                if (Math.Abs(pts[i].DistanceTo(c) - r) > tol || Math.Abs((pts[i] - c) * z) > tol) return false;
                if (i == 0) continue;
                Vector3d v1 = pts[i - 1] - c, v2 = pts[i] - c;
                double step = Math.Atan2(Vector3d.CrossProduct(v1, v2) * z, v1 * v2);
                if (!(step > 0)) return false;
                total += step;
            }
            if (total > 2 * Math.PI + 1e-6) return false;
            var x = Num.Unit(pts[0] - c);
            arc = new Arc(new Plane(c, x, Vector3d.CrossProduct(z, x)), r, IsClosed ? 2 * Math.PI : total);
            return true;
        }

        /// <summary>The curve as lines and arcs: arcs of at most 90°, pieces no longer than maximumLength; null when nothing results.</summary>
        public PolyCurve ToArcsAndLines(double tolerance, double angleTolerance, double minimumLength, double maximumLength)
        {
            // The angleTolerance and minimumLength arguments are ignored in this stub: only
            // tolerance and maximumLength shape the result. RhinoCommon uses the angle and minimum
            // length when it builds the pieces.
            var pc = new PolyCurve();
            foreach (var c in LinesAndArcs(tolerance > 0 ? tolerance : RhinoDoc.ActiveDoc.ModelAbsoluteTolerance))
            {
                int n = maximumLength > 0 ? (int)Math.Ceiling(c.GetLength() / maximumLength - 1e-9) : 1;
                if (c is ArcCurve ac) n = Math.Max(n, (int)Math.Ceiling(ac.arc.Angle / (Math.PI / 2) - 1e-9));
                n = Math.Max(n, 1);
                for (int k = 0; k < n; k++)
                {
                    double f0 = (double)k / n, f1 = (double)(k + 1) / n;
                    if (c is ArcCurve a) pc.segs.Add(a.Sub(f0, f1));
                    else pc.segs.Add(new LineCurve(c.PointAt(c.Dom.ParameterAt(f0)), c.PointAt(c.Dom.ParameterAt(f1))));
                }
            }
            return pc.segs.Count > 0 ? pc : null;
        }

        /// <summary>Whole lines and arcs making up the curve; other pieces are flattened into lines within tol.</summary>
        internal virtual IEnumerable<Curve> LinesAndArcs(double tol)
        {
            if (TryGetPolyline(out var pl)) return pl.GetSegments().Where(l => l.Length > 0).Select(l => (Curve)new LineCurve(l)).ToList();
            if (TryGetArc(out var arc)) return new Curve[] { new ArcCurve(arc) };
            var r = new List<Curve>();
            foreach (var (a, b) in Pieces()) Flatten(a, b, tol, r, 0);
            return r;
        }

        void Flatten(double a, double b, double tol, List<Curve> r, int depth)
        {
            Point3d p = PointAt(a), q = PointAt(b);
            bool ok = true;
            for (int k = 1; k < 5 && depth < 24; k++) if (Num.DistToSegment(PointAt(a + (b - a) * k / 5), p, q) > tol) { ok = false; break; }
            if (ok) { if (p.DistanceTo(q) > 0) r.Add(new LineCurve(p, q)); return; }
            Flatten(a, (a + b) / 2, tol, r, depth + 1);
            Flatten((a + b) / 2, b, tol, r, depth + 1);
        }

        public abstract NurbsCurve ToNurbsCurve();
        public abstract bool Reverse();
    }

    public struct Line
    {
        public Line(Point3d from, Point3d to) : this() { From = from; To = to; }
        public Point3d From { get; set; }
        public Point3d To { get; set; }
        public double Length => From.DistanceTo(To);
        public Point3d PointAt(double t) => From + (To - From) * t;
        public Point3d PointAtLength(double distance) => Length > 0 ? PointAt(distance / Length) : From;
        public NurbsCurve ToNurbsCurve() => new LineCurve(this).ToNurbsCurve();
    }

    public class Polyline : Rhino.Collections.Point3dList
    {
        public Polyline() { }
        public Line[] GetSegments()
        {
            var r = new Line[Math.Max(0, Count - 1)];
            for (int i = 0; i < r.Length; i++) r[i] = new Line(this[i], this[i + 1]);
            return r;
        }
    }

    public class LineCurve : Curve
    {
        internal Point3d a, b;
        public LineCurve(Line line) { a = line.From; b = line.To; }
        public LineCurve(Point3d from, Point3d to) { a = from; b = to; }
        /// <summary>
        /// In this stub the domain is always 0 to 1. RhinoCommon's LineCurve constructors set it
        /// from 0 to the line's length.
        /// </summary>
        internal override Interval Dom => new Interval(0, 1);
        public override Point3d PointAt(double t) => a + (b - a) * t;
        internal override Vector3d Der(double t) => b - a;
        internal override Curve Dup() => new LineCurve(a, b);
        public override double GetLength() => a.DistanceTo(b);
        internal override double ParamAtLength(double s) => GetLength() > 0 ? s / GetLength() : 0;
        internal override IEnumerable<Curve> LinesAndArcs(double tol) => new[] { Dup() };
        public override bool Transform(Transform xform) { a = xform.Apply(a); b = xform.Apply(b); return true; }
        public override bool Reverse() { var t = a; a = b; b = t; return true; }
        public override NurbsCurve ToNurbsCurve() => new NurbsCurve(1, new[] { a, b }, new[] { 1.0, 1.0 }, new[] { 0.0, 1 });
    }

    public struct Arc
    {
        public Arc(Plane plane, double radius, double angleRadians) : this() { Plane = plane; Radius = radius; Angle = angleRadians; }

        internal Plane Plane { get; set; }
        internal double Radius { get; set; }
        public double Angle { get; set; }
        public Point3d StartPoint => PointAt(0);
        public Point3d MidPoint => PointAt(Angle / 2);
        public Point3d EndPoint => PointAt(Angle);
        internal Point3d PointAt(double t) => Plane.Origin + (Plane.XAxis * Math.Cos(t) + Plane.YAxis * Math.Sin(t)) * Radius;

        /// <summary>Rational quadratic form: one span per 90° (or less), knots at the span angles.</summary>
        internal NurbsCurve ToNurbs()
        {
            int n = Math.Max(1, (int)Math.Ceiling(Angle / (Math.PI / 2) - 1e-9));
            double da = Angle / n, wm = Math.Cos(da / 2);
            var P = new Point3d[2 * n + 1]; var W = new double[2 * n + 1]; var K = new double[2 * n + 2];
            for (int k = 0; k <= n; k++) { P[2 * k] = PointAt(k * da); W[2 * k] = 1; K[2 * k] = K[2 * k + 1] = k * da; }
            for (int k = 0; k < n; k++)
            {
                double t = (k + 0.5) * da;
                P[2 * k + 1] = Plane.Origin + (Plane.XAxis * Math.Cos(t) + Plane.YAxis * Math.Sin(t)) * (Radius / wm);
                W[2 * k + 1] = wm;
            }
            return new NurbsCurve(2, P, W, K);
        }
    }

    public class ArcCurve : Curve
    {
        internal Arc arc;
        public ArcCurve(Arc arc) { this.arc = arc; }
        internal override Interval Dom => new Interval(0, arc.Angle);
        public override Point3d PointAt(double t) => arc.PointAt(t);
        internal override Vector3d Der(double t) => (arc.Plane.YAxis * Math.Cos(t) - arc.Plane.XAxis * Math.Sin(t)) * arc.Radius;
        internal override double[] Breaks
        {
            get { int n = Math.Max(1, (int)Math.Ceiling(arc.Angle / (Math.PI / 4))); return Enumerable.Range(0, n + 1).Select(i => arc.Angle * i / n).ToArray(); }
        }
        internal override Curve Dup() => new ArcCurve(arc);

        /// <summary>The part of the arc between fractions f0 and f1 of its angle.</summary>
        internal ArcCurve Sub(double f0, double f1)
        {
            var pl = arc.Plane;
            pl.Rotate(f0 * arc.Angle, pl.ZAxis);
            return new ArcCurve(new Arc(pl, arc.Radius, (f1 - f0) * arc.Angle));
        }

        public override double GetLength() => arc.Radius * arc.Angle;
        internal override double ParamAtLength(double s) => s / arc.Radius;
        public override bool TryGetArc(out Arc arc) { arc = this.arc; return true; }
        internal override IEnumerable<Curve> LinesAndArcs(double tol) => new[] { Dup() };

        /// <summary>Exact for similarities (reflections included); other transforms cannot keep an arc and return false.</summary>
        public override bool Transform(Transform xform)
        {
            var pl = arc.Plane;
            var o = xform.Apply(pl.Origin);
            Vector3d x = xform.Apply(pl.Origin + pl.XAxis) - o, y = xform.Apply(pl.Origin + pl.YAxis) - o;
            double lx = x.Length, ly = y.Length;
            if (!(lx > 0) || Math.Abs(lx - ly) > 1e-9 * lx || Math.Abs(x * y) > 1e-9 * lx * ly) return false;
            arc = new Arc(new Plane(o, x, y), arc.Radius * lx, arc.Angle);
            return true;
        }

        public override bool Reverse()
        {
            var pl = arc.Plane;
            var x = Num.Unit(arc.EndPoint - pl.Origin);
            arc = new Arc(new Plane(pl.Origin, x, Vector3d.CrossProduct(-pl.ZAxis, x)), arc.Radius, arc.Angle);
            return true;
        }

        public override NurbsCurve ToNurbsCurve() => arc.ToNurbs();
    }

    public struct Circle
    {
        public Plane Plane { get; set; }
        public double Radius { get; set; }
        public NurbsCurve ToNurbsCurve() => new Arc(Plane, Radius, 2 * Math.PI).ToNurbs();
    }

    public class PolyCurve : Curve
    {
        internal readonly List<Curve> segs = new List<Curve>();
        public PolyCurve() { }

        /// <summary>
        /// This stub copies any curve that is not null. It does not move the new curve's start to
        /// the current end, and it does not refuse a closed polycurve or a closed segment.
        /// RhinoCommon's Append matches the start to the end and fails in those closed cases.
        /// </summary>
        public bool Append(Curve curve)
        {
            if (curve == null) return false;
            segs.Add(curve.Dup());
            return true;
        }

        /// <summary>
        /// This stub also explodes nested polycurves into their own segments. RhinoCommon's Explode
        /// leaves nested polycurves whole unless RemoveNesting is called first.
        /// </summary>
        public Curve[] Explode()
        {
            var r = new List<Curve>();
            foreach (var s in segs) if (s is PolyCurve p) r.AddRange(p.Explode()); else r.Add(s.Dup());
            return r.ToArray();
        }

        public Curve[] DuplicateSegments() => Explode();

        internal override Interval Dom => new Interval(0, segs.Sum(s => s.Dom.Length));

        void Locate(double t, out Curve seg, out double local)
        {
            double start = 0;
            for (int i = 0; ; i++)
            {
                double l = segs[i].Dom.Length;
                if (t < start + l || i == segs.Count - 1) { seg = segs[i]; local = segs[i].Dom.T0 + (t - start); return; }
                start += l;
            }
        }

        public override Point3d PointAt(double t) { Locate(t, out var s, out var u); return s.PointAt(u); }
        internal override Vector3d Der(double t) { Locate(t, out var s, out var u); return s.Der(u); }

        internal override double[] Breaks
        {
            get
            {
                var r = new List<double> { 0 };
                double start = 0;
                foreach (var s in segs) { r.AddRange(s.Breaks.Skip(1).Select(b => start + b - s.Dom.T0)); start += s.Dom.Length; }
                return r.ToArray();
            }
        }

        public override double GetLength() => segs.Sum(s => s.GetLength());

        internal override double ParamAtLength(double s)
        {
            double start = 0;
            for (int i = 0; i < segs.Count; i++)
            {
                double l = segs[i].GetLength();
                if (s <= l || i == segs.Count - 1) return start + segs[i].ParamAtLength(s) - segs[i].Dom.T0;
                s -= l; start += segs[i].Dom.Length;
            }
            return 0;
        }

        internal override IEnumerable<Curve> LinesAndArcs(double tol) => segs.SelectMany(s => s.LinesAndArcs(tol)).ToList();

        internal override Curve Dup()
        {
            var p = new PolyCurve();
            p.segs.AddRange(segs.Select(s => s.Dup()));
            return p;
        }

        public override bool Transform(Transform xform) => segs.Aggregate(true, (ok, s) => s.Transform(xform) && ok);

        public override bool Reverse()
        {
            segs.Reverse();
            foreach (var s in segs) s.Reverse();
            return true;
        }

        /// <summary>Joins the segments' NURBS forms; lines are raised to the common degree. Null when degrees cannot be matched.</summary>
        public override NurbsCurve ToNurbsCurve()
        {
            var parts = Explode().Select(s => s.ToNurbsCurve()).ToList();
            if (parts.Count == 0 || parts.Any(p => p == null)) return null;
            int deg = parts.Max(p => p.deg);
            var pieces = new List<NurbsCurve>();
            foreach (var p in parts)
            {
                if (p.deg == deg) { pieces.Add(p); continue; }
                // In this stub a segment whose degree is neither the highest one nor 1 makes the
                // whole result null. RhinoCommon raises the degree of such segments so that they
                // can be joined.
                if (p.deg != 1) return null;
                for (int i = 0; i + 1 < p.P.Length; i++)
                {
                    var P = Enumerable.Range(0, deg + 1).Select(k => p.P[i] + (p.P[i + 1] - p.P[i]) * ((double)k / deg)).ToArray();
                    double t0 = p.U[i + 1], t1 = p.U[i + 2];
                    var K = Enumerable.Repeat(t0, deg).Concat(Enumerable.Repeat(t1, deg)).ToArray();
                    if (t1 > t0) pieces.Add(new NurbsCurve(deg, P, P.Select(_ => 1.0).ToArray(), K));
                }
            }
            var pts = new List<Point3d>(); var w = new List<double>(); var knots = new List<double>();
            double offset = 0;
            foreach (var p in pieces)
            {
                var K = p.U.Skip(1).Take(p.U.Length - 2).ToArray();
                double shift = offset - K[0], scale = w.Count > 0 ? w[w.Count - 1] / p.W[0] : 1;
                int skipP = pts.Count > 0 ? 1 : 0;
                pts.AddRange(p.P.Skip(skipP)); w.AddRange(p.W.Skip(skipP).Select(x => x * scale));
                knots.AddRange(K.Skip(knots.Count > 0 ? deg : 0).Select(k => k + shift));
                offset = K[K.Length - 1] + shift;
            }
            return new NurbsCurve(deg, pts.ToArray(), w.ToArray(), knots.ToArray());
        }
    }
}
