// Part of the stand-in for RhinoCommon: the active document and its model tolerance.
namespace Rhino
{
    public class RhinoDoc
    {
        public static RhinoDoc ActiveDoc { get; } = new RhinoDoc();
        public double ModelAbsoluteTolerance { get; set; } = 0.001;
    }
}

namespace Rhino.Collections
{
    using System.Collections.Generic;
    using Rhino.Geometry;

    public class Point3dList : List<Point3d>
    {
        public Point3dList() { }
    }
}
