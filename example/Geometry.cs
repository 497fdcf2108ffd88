using System;
using Newtonsoft.Json.Linq;
using Rhino.Geometry;

namespace MatchFEM.Example
{
    /// <summary>
    /// Geometry as a user would draw it in Rhino, from a definition's { "kind": data }. Points are [x, y, z].
    /// "line": [start, end]; "surface": [four corners], a one-face brep (planar when the corners are on one plane).
    /// </summary>
    public static class Geometry
    {
        public static object Make(string kind, JToken data)
        {
            switch (kind)
            {
                case "line": return new Line(Point(data[0]), Point(data[1]));
                case "surface": return Brep.CreateFromCornerPoints(Point(data[0]), Point(data[1]), Point(data[2]), Point(data[3]), 0.001);
            }
            throw new ArgumentException($"Unknown value kind: {kind}");
        }

        private static Point3d Point(JToken p) => new Point3d((double)p[0], (double)p[1], (double)p[2]);
    }
}
