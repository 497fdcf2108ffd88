using System;
using System.Drawing;
using Newtonsoft.Json.Linq;
using Rhino.Geometry;

namespace MatchFEM.Example
{
    /// <summary>Geometry as a user would draw it in Rhino, from a definition's { "kind": data }.</summary>
    public static class Geometry
    {
        public static object Make(string kind, JToken data)
        {
            switch (kind)
            {
                case "point": return new Point3d((double)data[0], (double)data[1], (double)data[2]); // [x, y, z]
                case "colour": return Color.FromArgb((int)data[3], (int)data[0], (int)data[1], (int)data[2]); // [r, g, b, alpha]
            }
            throw new ArgumentException($"Unknown value kind: {kind}");
        }
    }
}
