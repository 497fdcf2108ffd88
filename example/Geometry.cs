using System;
using System.Drawing;
using System.Linq;
using Newtonsoft.Json.Linq;
using Rhino.Geometry;

namespace MatchFEM.Example
{
    /// <summary>
    /// Geometry as a user would draw it in Rhino, from a definition's { "kind": data }. Points are [x, y, z].
    /// It is made with the RhinoCommon members the plug-in calls, and Brep.CreateFromBox and Cylinder.ToBrep.
    /// <list type="bullet">
    /// <item>"point": [x, y, z]; "line": [start, end];</item>
    /// <item>"polyline": [p0, p1, ...], its straight segments joined into one curve; "arc": [start, point on the arc, end];</item>
    /// <item>"box": [corner, opposite corner], a closed brep along the world axes; its faces are the sides at the first
    /// corner's y, the second corner's x, the second corner's y, the first corner's x, then the bottom and the top;
    /// or [8 corners], the bottom four counter-clockwise seen from above, then the four above them (faces in the same order;
    /// a side whose corners are not on one plane is a twisted, bilinear face);</item>
    /// <item>"cylinder": { "center": p, "normal": [x, y, z] (default [0, 0, 1]), "radius": r, "height": h }, a closed brep
    /// (side, bottom, top) along the normal;</item>
    /// <item>"surface": [four corners], a one-face brep (planar when the corners are on one plane);</item>
    /// <item>"colour": [r, g, b] or [r, g, b, a];</item>
    /// <item>"polycurve": [ { "line": ... }, { "arc": ... }, { "polyline": ... }, ... ], the parts joined into one curve.</item>
    /// </list>
    /// </summary>
    public static class Geometry
    {
        public static object Make(string kind, JToken data)
        {
            switch (kind)
            {
                case "point": return Point(data);
                case "line": return new Line(Point(data[0]), Point(data[1]));
                case "polyline": return PolylineFrom(data);
                case "arc": return ArcFrom(Point(data[0]), Point(data[1]), Point(data[2]));
                case "box": return data.Count() == 8 ? Brep.CreateFromBox(data.Select(Point)) : BoxFrom(Point(data[0]), Point(data[1]));
                case "cylinder": return new Cylinder(CircleFrom(data), (double)data["height"]).ToBrep(true, true);
                case "colour": return Color.FromArgb(data.Count() > 3 ? (int)data[3] : 255, (int)data[0], (int)data[1], (int)data[2]);
                case "polycurve":
                    var curve = new PolyCurve();
                    foreach (JObject part in data)
                    {
                        JProperty p = part.Properties().Single();
                        object made = Make(p.Name, p.Value);
                        curve.Append(made is Line line ? new LineCurve(line) : (Curve)made);
                    }
                    return curve;
                case "surface": return Brep.CreateFromCornerPoints(Point(data[0]), Point(data[1]), Point(data[2]), Point(data[3]), 0.001);
            }
            throw new ArgumentException($"Unknown value kind: {kind}");
        }

        private static Point3d Point(JToken p) => new Point3d((double)p[0], (double)p[1], (double)p[2]);

        private static PolyCurve PolylineFrom(JToken points)
        {
            var curve = new PolyCurve();
            for (int i = 1; i < points.Count(); i++) curve.Append(new LineCurve(Point(points[i - 1]), Point(points[i])));
            return curve;
        }

        private static Circle CircleFrom(JToken data)
        {
            JToken n = data["normal"] ?? new JArray(0, 0, 1);
            return new Circle { Plane = new Plane(Point(data["center"]), new Vector3d((double)n[0], (double)n[1], (double)n[2])), Radius = (double)data["radius"] };
        }

        /// <summary>The arc from a through b to c: the circle through the three points, from a round to c.</summary>
        private static ArcCurve ArcFrom(Point3d a, Point3d b, Point3d c)
        {
            double[] u = { b.X - a.X, b.Y - a.Y, b.Z - a.Z }, v = { c.X - a.X, c.Y - a.Y, c.Z - a.Z };
            double[] n = Cross(u, v), nu = Cross(n, u), vn = Cross(v, n);
            double uu = Dot(u, u), vv = Dot(v, v), nn = Dot(n, n);
            if (nn == 0) throw new ArgumentException("The three points of an arc are on one line.");
            double[] o = Enumerable.Range(0, 3).Select(i => (vn[i] * uu + nu[i] * vv) / (2 * nn)).ToArray(); // centre, from a
            double r = Math.Sqrt(Dot(o, o));
            double[] x = o.Select(k => -k / r).ToArray(), y = Cross(n, x).Select(k => k / Math.Sqrt(nn)).ToArray();
            double[] e = { v[0] - o[0], v[1] - o[1], v[2] - o[2] };
            double angle = Math.Atan2(Dot(e, y), Dot(e, x));
            if (angle <= 0) angle += 2 * Math.PI;
            var plane = new Plane(new Point3d(a.X + o[0], a.Y + o[1], a.Z + o[2]), new Vector3d(x[0], x[1], x[2]), new Vector3d(y[0], y[1], y[2]));
            return new ArcCurve(new Arc(plane, r, angle));
        }

        private static double[] Cross(double[] a, double[] b) => new[] { a[1] * b[2] - a[2] * b[1], a[2] * b[0] - a[0] * b[2], a[0] * b[1] - a[1] * b[0] };
        private static double Dot(double[] a, double[] b) => a[0] * b[0] + a[1] * b[1] + a[2] * b[2];

        private static Brep BoxFrom(Point3d p, Point3d q)
        {
            double[] xs = { p.X, q.X, q.X, p.X };
            double[] ys = { p.Y, p.Y, q.Y, q.Y };
            return Brep.CreateFromBox(new[] { p.Z, q.Z }.SelectMany(z => Enumerable.Range(0, 4).Select(i => new Point3d(xs[i], ys[i], z))));
        }
    }
}
