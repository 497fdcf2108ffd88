// Part of the stand-in for RhinoCommon: areas, volumes and centroids computed from the faces (exact for planar faces, Gauss quadrature over curved ones).
using System;
using System.Collections.Generic;
using System.Linq;

namespace Rhino.Geometry
{
    public class AreaMassProperties
    {
        /// <summary>
        /// Only Area and Centroid are exposed here, while the RhinoCommon class also reports error
        /// estimates and moments of inertia.
        /// </summary>
        AreaMassProperties(Mass.Sums m) { Area = m.A; Centroid = Num.P(m.PA / m.A); }
        public double Area { get; }
        public Point3d Centroid { get; }

        /// <summary>Area and centroid of a surface; a brep face is taken inside its trimming loops.</summary>
        public static AreaMassProperties Compute(Surface surface)
        {
            if (surface == null) return null;
            var m = Mass.Of(new[] { surface });
            return m.A > 0 ? new AreaMassProperties(m) : null;
        }

        public static AreaMassProperties Compute(Brep brep)
        {
            if (brep == null) return null;
            var m = Mass.Of(brep.faces);
            return m.A > 0 ? new AreaMassProperties(m) : null;
        }
    }

    public class VolumeMassProperties
    {
        /// <summary>
        /// Only Volume and Centroid are exposed here, while the RhinoCommon class also reports
        /// error estimates and moments of inertia.
        /// </summary>
        VolumeMassProperties(Mass.Sums m) { Volume = m.V; Centroid = Num.P(m.PV / m.V); }
        public double Volume { get; }
        public Point3d Centroid { get; }

        /// <summary>Volume and centroid enclosed by the brep's faces (divergence theorem).</summary>
        public static VolumeMassProperties Compute(Brep brep) => brep == null ? null : Compute(new[] { brep });

        public static VolumeMassProperties Compute(IEnumerable<GeometryBase> geometry)
        {
            var faces = geometry?.OfType<Brep>().SelectMany(b => b.faces).ToList();
            if (faces == null || faces.Count == 0) return null;
            var m = Mass.Of(faces);
            return m.V != 0 ? new VolumeMassProperties(m) : null;
        }
    }

    internal static class Mass
    {
        /// <summary>A = ∫dA, PA = ∫P dA over the faces; V = ∫dV, PV = ∫P dV of the region they bound.</summary>
        internal struct Sums { public double A, V; public Vector3d PA, PV; }

        internal static Sums Of(IEnumerable<Surface> surfaces)
        {
            var m = new Sums();
            foreach (var s in surfaces)
            {
                var f = s as BrepFace;
                if (f != null && f.srf is PlaneSurface ps && f.loops.Count > 0) Planar(f, ps.pl, ref m);
                else Curved(f != null ? f.srf : s, ref m);
            }
            return m;
        }

        static void Curved(Surface s, ref Sums m)
        {
            double[] bu = s.Breaks(0), bv = s.Breaks(1);
            int n = Num.GX.Length;
            for (int a = 0; a + 1 < bu.Length; a++)
                for (int b = 0; b + 1 < bv.Length; b++)
                {
                    double hu = (bu[a + 1] - bu[a]) / 2, hv = (bv[b + 1] - bv[b]) / 2;
                    for (int i = 0; i < n; i++)
                        for (int j = 0; j < n; j++)
                        {
                            s.Eval(bu[a] + hu * (1 + Num.GX[i]), bv[b] + hv * (1 + Num.GX[j]), out var p, out var su, out var sv);
                            var nrm = Vector3d.CrossProduct(su, sv);
                            double w = Num.GW[i] * Num.GW[j] * hu * hv, da = nrm.Length * w;
                            m.A += da; m.PA += Num.V(p) * da;
                            m.V += (Num.V(p) * nrm) * w / 3;
                            m.PV += new Vector3d(p.X * p.X * nrm.X, p.Y * p.Y * nrm.Y, p.Z * p.Z * nrm.Z) * (w / 2);
                        }
                }
        }

        /// <summary>Planar face: moments of the trimmed region in plane coordinates by Green's theorem along the loops.</summary>
        static void Planar(BrepFace f, Plane pl, ref Sums m)
        {
            var tot = new double[6]; // A, ∫s, ∫t, ∫s², ∫t², ∫st
            foreach (var loop in f.loops)
            {
                var q = new double[6];
                foreach (var c in loop.trims.Select(t => t.Oriented()).Where(c => c != null))
                    foreach (var (a, b) in c.Pieces())
                    {
                        double h = (b - a) / 2;
                        for (int i = 0; i < Num.GX.Length; i++)
                        {
                            double tau = a + h * (1 + Num.GX[i]), w = Num.GW[i] * h;
                            Vector3d d = c.PointAt(tau) - pl.Origin, dd = c.Der(tau);
                            double s = d * pl.XAxis, t = d * pl.YAxis, ds = dd * pl.XAxis * w, dt = dd * pl.YAxis * w;
                            q[0] += s * dt; q[1] += s * s / 2 * dt; q[2] -= t * t / 2 * ds;
                            q[3] += s * s * s / 3 * dt; q[4] -= t * t * t / 3 * ds; q[5] += s * s * t / 2 * dt;
                        }
                    }
                double sign = (loop.LoopType == BrepLoopType.Inner ? -1 : 1) * Math.Sign(q[0]);
                for (int k = 0; k < 6; k++) tot[k] += sign * q[k];
            }
            Vector3d o = Num.V(pl.Origin), x = pl.XAxis, y = pl.YAxis, z = pl.ZAxis;
            double A = tot[0];
            m.A += A;
            m.PA += o * A + x * tot[1] + y * tot[2];
            m.V += (o * z) * A / 3;
            var pv = new Vector3d();
            for (int c = 0; c < 3; c++)
                pv[c] = z[c] / 2 * (o[c] * o[c] * A + 2 * o[c] * x[c] * tot[1] + 2 * o[c] * y[c] * tot[2]
                                   + x[c] * x[c] * tot[3] + y[c] * y[c] * tot[4] + 2 * x[c] * y[c] * tot[5]);
            m.PV += pv;
        }
    }
}
