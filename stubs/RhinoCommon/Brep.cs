// Part of the stand-in for RhinoCommon: boundary representations (faces, loops, trims, shared edges) and the makers the plug-in calls.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Rhino.Geometry.Collections;

namespace Rhino.Geometry
{
    public enum BrepLoopType { Unknown = 0, Outer = 1, Inner = 2 }
    public enum PipeCapMode { None = 0, Flat = 1 }

    public class Brep : GeometryBase
    {
        internal readonly List<BrepFace> faces = new List<BrepFace>();
        internal readonly List<BrepEdge> edges = new List<BrepEdge>();

        public Brep() { }
        public BrepFaceList Faces => new BrepFaceList(faces);
        /// <summary>Closed: every edge is shared by exactly two trims.</summary>
        public bool IsSolid => faces.Count > 0 && edges.All(e => e.uses == 2);

        public override bool Transform(Transform xform)
        {
            bool ok = true;
            foreach (var e in edges) ok &= e.c.Transform(xform);
            foreach (var f in faces) ok &= f.srf.Transform(xform);
            return ok;
        }

        // ---- building: loops are lists of curves in loop order (null = collapsed side); edges are shared by matching geometry ----

        internal BrepFace AddFace(Surface srf, List<List<Curve>> loops)
        {
            var face = new BrepFace(this, srf);
            foreach (var lc in loops)
            {
                var loop = new BrepLoop(face, face.loops.Count == 0 ? BrepLoopType.Outer : BrepLoopType.Inner);
                foreach (var c in lc) loop.trims.Add(c == null ? new BrepTrim(null, false) : Match(c));
                face.loops.Add(loop);
            }
            faces.Add(face);
            return face;
        }

        BrepTrim Match(Curve c)
        {
            foreach (var e in edges)
                if (Same(e.c, c, out bool rev)) { e.uses++; return new BrepTrim(e, rev); }
            var edge = new BrepEdge(c.Dup());
            edges.Add(edge);
            return new BrepTrim(edge, false);
        }

        static bool Same(Curve a, Curve b, out bool reversed)
        {
            var pa = Enumerable.Range(0, 5).Select(k => a.PointAt(a.Dom.ParameterAt(k / 4.0))).ToArray();
            var pb = Enumerable.Range(0, 5).Select(k => b.PointAt(b.Dom.ParameterAt(k / 4.0))).ToArray();
            double tol = 1e-9 * (1 + Math.Abs(pa[0].X) + Math.Abs(pa[0].Y) + Math.Abs(pa[0].Z) + a.GetLength());
            bool fwd = true, bwd = true;
            for (int k = 0; k < 5; k++) { fwd &= pa[k].DistanceTo(pb[k]) <= tol; bwd &= pa[k].DistanceTo(pb[4 - k]) <= tol; }
            reversed = !fwd && bwd;
            return fwd || bwd;
        }

        internal BrepFace AddNurbsFace(NurbsSurface s) => AddFace(s, new List<List<Curve>> { s.BoundaryLoop() });

        /// <summary>A planar face whose plane Z axis is its outward normal, trimmed by the loops (first one outer).</summary>
        internal BrepFace AddPlanarFace(Plane pl, List<List<Curve>> loops)
        {
            double s0 = double.MaxValue, s1 = double.MinValue, t0 = double.MaxValue, t1 = double.MinValue;
            foreach (var c in loops.SelectMany(l => l).Where(c => c != null))
                foreach (var (a, b) in c.Pieces())
                    for (int k = 0; k <= 8; k++)
                    {
                        var d = c.PointAt(a + (b - a) * k / 8) - pl.Origin;
                        double s = d * pl.XAxis, t = d * pl.YAxis;
                        s0 = Math.Min(s0, s); s1 = Math.Max(s1, s); t0 = Math.Min(t0, t); t1 = Math.Max(t1, t);
                    }
            if (s0 > s1) { s0 = t0 = 0; s1 = t1 = 1; }
            return AddFace(new PlaneSurface(pl, new Interval(s0, s1), new Interval(t0, t1)), loops);
        }

        /// <summary>Face p0-p1-p2-p3 (normal by the right-hand rule): planar within tol, else a bilinear NURBS patch.</summary>
        internal BrepFace AddQuad(Point3d p0, Point3d p1, Point3d p2, Point3d p3, double tol)
        {
            var n = Vector3d.CrossProduct(p2 - p0, p3 - p1);
            if (!n.Unitize()) return null;
            var pts = new[] { p0, p1, p2, p3 };
            if (pts.All(p => Math.Abs((p - p0) * n) <= tol))
            {
                var x = Num.Unit(p1 - p0);
                var loop = Enumerable.Range(0, 4).Where(i => pts[i].DistanceTo(pts[(i + 1) % 4]) > 0).Select(i => (Curve)new LineCurve(pts[i], pts[(i + 1) % 4])).ToList();
                return AddPlanarFace(new Plane(p0, x, Vector3d.CrossProduct(n, x)), new List<List<Curve>> { loop });
            }
            var s = new NurbsSurface(1, 1, 2, 2, new[] { 0.0, 0, 1, 1 }, new[] { 0.0, 0, 1, 1 });
            s.P[0, 0] = p0; s.P[1, 0] = p1; s.P[1, 1] = p2; s.P[0, 1] = p3;
            return AddNurbsFace(s);
        }

        /// <summary>Copies a face (its surface and loops), optionally reversed, without holes, or with extra inner loops.</summary>
        internal void AddCopy(BrepFace f, bool flip, bool dropHoles = false, List<List<Curve>> extraHoles = null)
        {
            var loops = new List<List<Curve>>();
            foreach (var l in f.loops)
            {
                if (dropHoles && l.LoopType == BrepLoopType.Inner) continue;
                var cs = l.trims.Select(t => t.Oriented()).ToList();
                if (flip) { cs.Reverse(); foreach (var c in cs) c?.Reverse(); }
                loops.Add(cs);
            }
            if (extraHoles != null) loops.AddRange(extraHoles);
            AddFace(flip ? f.srf.Flipped() : f.srf.Dup(), loops);
        }

        /// <summary>Turns a closed brep whose faces point inwards (negative volume) inside out.</summary>
        internal static Brep Oriented(Brep b)
        {
            if (!b.IsSolid || Mass.Of(b.faces).V >= 0) return b;
            var r = new Brep();
            foreach (var f in b.faces) r.AddCopy(f, true);
            return r;
        }

        internal void BoundingBox(out Point3d lo, out Point3d hi)
        {
            var pts = edges.SelectMany(e => e.c.Pieces().SelectMany(p => Enumerable.Range(0, 9).Select(k => e.c.PointAt(p.a + (p.b - p.a) * k / 8))))
                .Concat(faces.Select(f => f.srf).OfType<NurbsSurface>().SelectMany(s => s.P.Cast<Point3d>())).ToList();
            lo = new Point3d(pts.Min(p => p.X), pts.Min(p => p.Y), pts.Min(p => p.Z));
            hi = new Point3d(pts.Max(p => p.X), pts.Max(p => p.Y), pts.Max(p => p.Z));
        }

        // ---- makers ----

        public static Brep CreateFromBox(Box box) => CreateFromBox(box.Corners());

        /// <summary>Box from 8 corners: bottom four counter-clockwise, then the four above them. Faces: four sides, bottom, top.</summary>
        public static Brep CreateFromBox(IEnumerable<Point3d> corners)
        {
            var c = corners?.ToArray();
            if (c == null || c.Length != 8) return null;
            var b = new Brep();
            int[][] quads = { new[] { 0, 1, 5, 4 }, new[] { 1, 2, 6, 5 }, new[] { 2, 3, 7, 6 }, new[] { 3, 0, 4, 7 }, new[] { 0, 3, 2, 1 }, new[] { 4, 5, 6, 7 } };
            foreach (var q in quads) b.AddQuad(c[q[0]], c[q[1]], c[q[2]], c[q[3]], RhinoDoc.ActiveDoc.ModelAbsoluteTolerance);
            return b.faces.Count == 6 ? Oriented(b) : null;
        }

        public static Brep CreateFromCornerPoints(Point3d corner1, Point3d corner2, Point3d corner3, Point3d corner4, double tolerance)
        {
            var b = new Brep();
            return b.AddQuad(corner1, corner2, corner3, corner4, tolerance) == null ? null : b;
        }

        public static Brep CreateFromCone(Cone cone, bool capBottom) => cone.ToBrep(capBottom);

        /// <summary>A circle of the given radius swept along the rail's lines and arcs, mitred at kinks; flat caps on open rails when asked.</summary>
        public static Brep[] CreatePipe(Curve rail, double radius, bool localBlending, PipeCapMode cap, bool fitRail, double absoluteTolerance, double angleToleranceRadians)
        {
            if (rail == null || !(radius > 0)) return new Brep[0];
            // In this stub, localBlending, fitRail and angleToleranceRadians are ignored, and the
            // rail is cut into lines and arcs. RhinoCommon's pipe takes those settings into
            // account when it sweeps.
            var segs = rail.LinesAndArcs(absoluteTolerance > 0 ? absoluteTolerance : RhinoDoc.ActiveDoc.ModelAbsoluteTolerance).Where(c => c.GetLength() > 1e-12).ToList();
            if (segs.Count == 0) return new Brep[0];
            var t = segs[0].TangentAtStart;
            return new[] { Pipe(segs, radius, rail.IsClosed, Num.Perp(t), cap == PipeCapMode.Flat, cap == PipeCapMode.Flat) };
        }

        internal static Brep Pipe(List<Curve> segs, double r, bool closed, Vector3d n0, bool capStart, bool capEnd)
        {
            segs = ShortEndsAtKinks(segs, r, closed);
            int n = segs.Count;
            var S = new NurbsSurface[n];
            var T0 = segs[0].TangentAtStart;
            var N = n0 - T0 * (n0 * T0);
            if (!N.Unitize()) N = Num.Unit(Num.Perp(T0));
            for (int i = 0; i < n; i++)
            {
                var c = segs[i];
                var T = c.TangentAtStart;
                if (i > 0) N = Num.Unit(Num.MinRotate(N, segs[i - 1].TangentAtEnd, T));
                var circ = new Arc(new Plane(c.PointAtStart, N, Vector3d.CrossProduct(T, N)), r, 2 * Math.PI).ToNurbs();
                int m = circ.P.Length;
                if (c is ArcCurve ac)
                {
                    // surface of revolution: the section circle turned about the arc's axis
                    var a = ac.arc; var an = a.ToNurbs();
                    Point3d o = a.Plane.Origin; Vector3d z = Num.Unit(a.Plane.ZAxis), x = Num.Unit(a.Plane.XAxis);
                    var s = new NurbsSurface(2, 2, m, an.P.Length, circ.U, an.U);
                    for (int j = 0; j < m; j++)
                        for (int k = 0; k < an.P.Length; k++)
                        {
                            var q = circ.P[j] - o;
                            s.P[j, k] = o + (an.P[k] - o) * ((q * x) / a.Radius) + z * (q * z);
                            s.W[j, k] = circ.W[j] * an.W[k];
                        }
                    N = Num.Rotate(N, z, a.Angle);
                    S[i] = s;
                }
                else
                {
                    var d = c.PointAtEnd - c.PointAtStart;
                    var s = new NurbsSurface(2, 1, m, 2, circ.U, new[] { 0.0, 0, 1, 1 });
                    for (int j = 0; j < m; j++) { s.P[j, 0] = circ.P[j]; s.P[j, 1] = circ.P[j] + d; s.W[j, 0] = s.W[j, 1] = circ.W[j]; }
                    S[i] = s;
                }
            }
            for (int i = 0; i < (closed ? n : n - 1); i++)
            {
                int j = (i + 1) % n;
                Vector3d ta = segs[i].TangentAtEnd, tb = segs[j].TangentAtStart, mn = ta + tb;
                if (!mn.Unitize()) continue;
                var J = segs[j].PointAtStart;
                Miter(S[i], S[i].CountV - 1, ta, J, mn);
                Miter(S[j], 0, tb, J, mn);
            }
            if (closed)
                for (int j = 0; j < S[0].CountU; j++) { S[n - 1].P[j, S[n - 1].CountV - 1] = S[0].P[j, 0]; S[n - 1].W[j, S[n - 1].CountV - 1] = S[0].W[j, 0]; }
            var b = new Brep();
            foreach (var s in S) b.AddNurbsFace(s);
            if (!closed && capStart)
            {
                var c0 = S[0].IsoRow(0);
                c0.Reverse();
                b.AddPlanarFace(new Plane(segs[0].PointAtStart, -segs[0].TangentAtStart), new List<List<Curve>> { new List<Curve> { c0 } });
            }
            if (!closed && capEnd)
                b.AddPlanarFace(new Plane(segs[n - 1].PointAtEnd, segs[n - 1].TangentAtEnd), new List<List<Curve>> { new List<Curve> { S[n - 1].IsoRow(S[n - 1].CountV - 1) } });
            return b;
        }

        /// <summary>Splits a short piece off arc ends that meet a kink, so that mitring there only bends that piece.</summary>
        static List<Curve> ShortEndsAtKinks(List<Curve> segs, double r, bool closed)
        {
            int n = segs.Count;
            var res = new List<Curve>();
            for (int i = 0; i < n; i++)
            {
                if (!(segs[i] is ArcCurve ac)) { res.Add(segs[i]); continue; }
                double kin = i > 0 || closed ? Vector3d.VectorAngle(segs[(i + n - 1) % n].TangentAtEnd, ac.TangentAtStart) : 0;
                double kout = i < n - 1 || closed ? Vector3d.VectorAngle(ac.TangentAtEnd, segs[(i + 1) % n].TangentAtStart) : 0;
                double len = ac.GetLength();
                double f0 = kin > 1e-9 ? Math.Min(1 / 3.0, r * (1 + 2 * Math.Tan(kin / 2)) / len) : 0;
                double f1 = kout > 1e-9 ? Math.Min(1 / 3.0, r * (1 + 2 * Math.Tan(kout / 2)) / len) : 0;
                if (f0 > 0) res.Add(ac.Sub(0, f0));
                res.Add(ac.Sub(f0, 1 - f1));
                if (f1 > 0) res.Add(ac.Sub(1 - f1, 1));
            }
            return res;
        }

        /// <summary>Moves a row of control points along dir onto the plane through J with normal mn.</summary>
        static void Miter(NurbsSurface s, int row, Vector3d dir, Point3d J, Vector3d mn)
        {
            for (int j = 0; j < s.CountU; j++)
            {
                var x = s.P[j, row];
                s.P[j, row] = x + dir * (((J - x) * mn) / (dir * mn));
            }
        }

        /// <summary>
        /// Plain difference: right when the breps taken away lie inside the first. The result keeps the faces of both, those taken away
        /// reversed; a taken-away planar face lying on a face of the first becomes a hole in it. Breps that only partly overlap give no result.
        /// </summary>
        public static Brep[] CreateBooleanDifference(IEnumerable<Brep> firstSet, IEnumerable<Brep> secondSet, double tolerance)
        {
            // Unlike RhinoCommon, nothing in this stub intersects surfaces. Faces are only copied,
            // copied reversed, or turned into holes in a coplanar face of the first brep.
            var A = firstSet?.Where(x => x != null).ToList();
            var B = secondSet?.Where(x => x != null).ToList();
            if (A == null || B == null || A.Count == 0) return new Brep[0];
            var result = new List<Brep>();
            foreach (var a in A)
            {
                // One first-set brep that is not closed makes the whole call return an empty
                // array, including the results already gathered for earlier breps.
                if (!a.IsSolid) return new Brep[0];
                a.BoundingBox(out var alo, out var ahi);
                var holes = a.faces.ToDictionary(f => f, f => new List<List<Curve>>());
                var kept = new List<BrepFace>();
                foreach (var b in B)
                {
                    b.BoundingBox(out var blo, out var bhi);
                    bool disjoint = blo.X > ahi.X + tolerance || blo.Y > ahi.Y + tolerance || blo.Z > ahi.Z + tolerance || bhi.X < alo.X - tolerance || bhi.Y < alo.Y - tolerance || bhi.Z < alo.Z - tolerance;
                    if (disjoint) continue;
                    bool inside = blo.X >= alo.X - tolerance && blo.Y >= alo.Y - tolerance && blo.Z >= alo.Z - tolerance && bhi.X <= ahi.X + tolerance && bhi.Y <= ahi.Y + tolerance && bhi.Z <= ahi.Z + tolerance;
                    if (!inside || !b.IsSolid) return new Brep[0];
                    foreach (var fb in b.faces)
                    {
                        var host = a.faces.FirstOrDefault(fa => HoleOf(fa, fb, tolerance));
                        if (host == null) { kept.Add(fb); continue; }
                        var cs = fb.OuterLoop.trims.Select(t => t.Oriented()).Where(c => c != null).Reverse().ToList();
                        foreach (var c in cs) c.Reverse();
                        holes[host].Add(cs);
                    }
                }
                var res = new Brep();
                foreach (var fa in a.faces) res.AddCopy(fa, false, false, holes[fa]);
                foreach (var fb in kept) res.AddCopy(fb, true);
                result.Add(res);
            }
            return result.ToArray();
        }

        static bool HoleOf(BrepFace fa, BrepFace fb, double tol)
        {
            if (!(fa.srf is PlaneSurface pa) || !(fb.srf is PlaneSurface pb)) return false;
            if (pa.pl.ZAxis * pb.pl.ZAxis < 1 - 1e-9 || Math.Abs((pb.pl.Origin - pa.pl.Origin) * pa.pl.ZAxis) > tol) return false;
            var poly = Outline(fa.OuterLoop, pa.pl);
            return Outline(fb.OuterLoop, pa.pl).All(p => Inside(poly, p));
        }

        static List<(double s, double t)> Outline(BrepLoop loop, Plane pl)
        {
            var r = new List<(double, double)>();
            foreach (var c in loop.trims.Select(t => t.Oriented()).Where(c => c != null))
                foreach (var (a, b) in c.Pieces())
                    for (int k = 0; k < 8; k++) { var d = c.PointAt(a + (b - a) * k / 8) - pl.Origin; r.Add((d * pl.XAxis, d * pl.YAxis)); }
            return r;
        }

        static bool Inside(List<(double s, double t)> poly, (double s, double t) p)
        {
            bool inside = false;
            for (int i = 0, j = poly.Count - 1; i < poly.Count; j = i++)
                if ((poly[i].t > p.t) != (poly[j].t > p.t) && p.s < (poly[j].s - poly[i].s) * (p.t - poly[i].t) / (poly[j].t - poly[i].t) + poly[i].s)
                    inside = !inside;
            return inside;
        }
    }

    public class BrepFace : Surface
    {
        internal readonly Brep brep;
        internal Surface srf;
        internal readonly List<BrepLoop> loops = new List<BrepLoop>();
        internal BrepFace(Brep owner, Surface surface) { brep = owner; srf = surface; }

        public IReadOnlyList<BrepLoop> Loops => loops;
        public BrepLoop OuterLoop => loops.FirstOrDefault(l => l.LoopType == BrepLoopType.Outer);

        /// <summary>A one-face brep copying this face; the holes of a planar face are kept only when dupPlanarHoles is true.</summary>
        public Brep DuplicateFace(bool dupPlanarHoles)
        {
            var b = new Brep();
            b.AddCopy(this, false, !dupPlanarHoles && srf is PlaneSurface);
            return b;
        }

        public override bool IsPlanar(double tolerance) => srf.IsPlanar(tolerance);
        public override NurbsSurface ToNurbsSurface() => srf.ToNurbsSurface();
        internal override Interval Dom(int direction) => srf.Dom(direction);
        internal override double[] Breaks(int direction) => srf.Breaks(direction);
        internal override void Eval(double u, double v, out Point3d p, out Vector3d du, out Vector3d dv) => srf.Eval(u, v, out p, out du, out dv);
        internal override Surface Dup() => srf.Dup();
        internal override Surface Flipped() => srf.Flipped();
        /// <summary>A face moves with its brep only (Brep.Transform).</summary>
        public override bool Transform(Transform xform) => false;
    }

    public class BrepLoop
    {
        internal readonly BrepFace face;
        internal readonly List<BrepTrim> trims = new List<BrepTrim>();
        internal BrepLoop(BrepFace owner, BrepLoopType type) { face = owner; LoopType = type; }
        public BrepLoopType LoopType { get; }
        public IReadOnlyList<BrepTrim> Trims => trims;

        /// <summary>The loop's edges joined in loop order, each in the loop's direction.</summary>
        public Curve To3dCurve()
        {
            var cs = trims.Select(t => t.Oriented()).Where(c => c != null).ToList();
            if (cs.Count == 0) return null;
            if (cs.Count == 1) return cs[0];
            var pc = new PolyCurve();
            pc.segs.AddRange(cs);
            return pc;
        }
    }

    public class BrepTrim
    {
        readonly bool rev;
        internal BrepTrim(BrepEdge edge, bool reversed) { Edge = edge; rev = reversed; }
        /// <summary>The edge under this trim; null where a side of the surface collapses to a point.</summary>
        public BrepEdge Edge { get; }
        public bool IsReversed() => rev;
        internal Curve Oriented()
        {
            if (Edge == null) return null;
            var c = Edge.c.Dup();
            if (rev) c.Reverse();
            return c;
        }
    }

    public class BrepEdge : Curve
    {
        internal readonly Curve c;
        internal int uses = 1;
        internal BrepEdge(Curve curve) { c = curve; }
        internal override Interval Dom => c.Dom;
        public override Point3d PointAt(double t) => c.PointAt(t);
        internal override Vector3d Der(double t) => c.Der(t);
        internal override double[] Breaks => c.Breaks;
        internal override Curve Dup() => c.Dup();
        public override double GetLength() => c.GetLength();
        internal override double ParamAtLength(double s) => c.ParamAtLength(s);
        public override bool TryGetArc(out Arc arc) => c.TryGetArc(out arc);
        internal override IEnumerable<Curve> LinesAndArcs(double tol) => c.LinesAndArcs(tol);
        public override NurbsCurve ToNurbsCurve() => c.ToNurbsCurve();
        /// <summary>An edge moves and turns with its brep only.</summary>
        public override bool Transform(Transform xform) => false;
        public override bool Reverse() => false;
    }

    public struct Box
    {
        readonly Plane pl;
        readonly Interval x, y, z;
        public Box(Plane basePlane, Interval xSize, Interval ySize, Interval zSize) : this() { pl = basePlane; x = xSize; y = ySize; z = zSize; }
        public Brep ToBrep() => Brep.CreateFromBox(this);
        internal Point3d[] Corners()
        {
            var r = new Point3d[8];
            for (int k = 0; k < 2; k++)
            {
                double h = k == 0 ? z.T0 : z.T1;
                r[4 * k] = pl.PointAt(x.T0, y.T0, h); r[4 * k + 1] = pl.PointAt(x.T1, y.T0, h);
                r[4 * k + 2] = pl.PointAt(x.T1, y.T1, h); r[4 * k + 3] = pl.PointAt(x.T0, y.T1, h);
            }
            return r;
        }
    }

    public struct Cylinder
    {
        readonly Circle circle;
        readonly double height;
        public Cylinder(Circle baseCircle, double height) : this() { circle = baseCircle; this.height = height; }

        /// <summary>A NURBS side face (seam on the circle plane's X axis) and planar caps bounded by the circles.</summary>
        public Brep ToBrep(bool capBottom, bool capTop)
        {
            var pl = circle.Plane;
            if (!(circle.Radius > 0) || height == 0) return null;
            var c0 = pl.Origin;
            var line = new LineCurve(c0, c0 + Num.Unit(pl.ZAxis) * height);
            return Brep.Pipe(new List<Curve> { line }, circle.Radius, false, pl.XAxis, capBottom, capTop);
        }
    }

    public struct Cone
    {
        public Cone(Plane plane, double height, double radius) : this() { Plane = plane; Height = height; Radius = radius; }
        /// <summary>The apex is at the plane's origin, the base circle at origin + Height·ZAxis.</summary>
        public Plane Plane { get; set; }
        public double Height { get; set; }
        public double Radius { get; set; }

        public Brep ToBrep(bool capBottom)
        {
            if (!(Radius > 0) || Height == 0) return null;
            var z = Num.Unit(Plane.ZAxis) * Math.Sign(Height);
            var x = Plane.XAxis - z * (Plane.XAxis * z);
            if (!x.Unitize()) x = Num.Unit(Num.Perp(z));
            var apex = Plane.Origin;
            var bc = apex + z * Math.Abs(Height);
            var circ = new Arc(new Plane(bc, x, Vector3d.CrossProduct(z, x)), Radius, 2 * Math.PI).ToNurbs();
            var s = new NurbsSurface(2, 1, circ.P.Length, 2, circ.U, new[] { 0.0, 0, 1, 1 });
            for (int j = 0; j < circ.P.Length; j++) { s.P[j, 0] = apex; s.P[j, 1] = circ.P[j]; s.W[j, 0] = s.W[j, 1] = circ.W[j]; }
            var b = new Brep();
            b.AddNurbsFace(s);
            if (capBottom) b.AddPlanarFace(new Plane(bc, z), new List<List<Curve>> { new List<Curve> { circ } });
            return b;
        }
    }
}

namespace Rhino.Geometry.Collections
{
    public class BrepFaceList : IEnumerable<BrepFace>
    {
        readonly List<BrepFace> l;
        internal BrepFaceList(List<BrepFace> faces) { l = faces; }
        public int Count => l.Count;
        public BrepFace this[int index] => l[index];
        public IEnumerator<BrepFace> GetEnumerator() => l.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }
}
