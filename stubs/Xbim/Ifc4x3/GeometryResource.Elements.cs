// Part of the stand-in for the Xbim IFC toolkit: IFC4.3 GeometryResource, the B-spline curves and surfaces with knots of
// advanced B-rep bodies. The form and knot enums hold the member the files name.
using Xbim.Common;
using Xbim.Ifc4x3.MeasureResource;

namespace Xbim.Ifc4x3.GeometryResource
{
    /// <summary>
    /// This stub's enum holds only UNSPECIFIED, while the IFC enum also has POLYLINE_FORM,
    /// CIRCULAR_ARC and the other arc forms.
    /// </summary>
    public enum IfcBSplineCurveForm { UNSPECIFIED }

    public enum IfcBSplineSurfaceForm { UNSPECIFIED }

    /// <summary>
    /// The IFC enum also has UNIFORM_KNOTS, QUASI_UNIFORM_KNOTS and PIECEWISE_BEZIER_KNOTS.
    /// </summary>
    public enum IfcKnotType { UNSPECIFIED }

    public abstract class IfcBSplineCurve : IfcBoundedCurve
    {
        public IfcInteger Degree { get; set; }
        public IItemSet<IfcCartesianPoint> ControlPointsList { get; } = new ItemSet<IfcCartesianPoint>();
        public IfcBSplineCurveForm CurveForm { get; set; }
        public IfcLogical ClosedCurve { get; set; }
        public IfcLogical SelfIntersect { get; set; }
    }

    public class IfcBSplineCurveWithKnots : IfcBSplineCurve
    {
        public IItemSet<IfcInteger> KnotMultiplicities { get; } = new ItemSet<IfcInteger>();
        public IItemSet<IfcParameterValue> Knots { get; } = new ItemSet<IfcParameterValue>();
        public IfcKnotType KnotSpec { get; set; }
    }

    public abstract class IfcBoundedSurface : IfcSurface { }

    /// <summary>ControlPointsList holds one list of control points per U index, each running along V.</summary>
    public abstract class IfcBSplineSurface : IfcBoundedSurface
    {
        public IfcInteger UDegree { get; set; }
        public IfcInteger VDegree { get; set; }
        public IItemSet<IItemSet<IfcCartesianPoint>> ControlPointsList { get; } = new ItemSet<IItemSet<IfcCartesianPoint>>();
        public IfcBSplineSurfaceForm SurfaceForm { get; set; }
        public IfcLogical UClosed { get; set; }
        public IfcLogical VClosed { get; set; }
        public IfcLogical SelfIntersect { get; set; }
    }

    public class IfcBSplineSurfaceWithKnots : IfcBSplineSurface
    {
        public IItemSet<IfcInteger> UMultiplicities { get; } = new ItemSet<IfcInteger>();
        public IItemSet<IfcInteger> VMultiplicities { get; } = new ItemSet<IfcInteger>();
        public IItemSet<IfcParameterValue> UKnots { get; } = new ItemSet<IfcParameterValue>();
        public IItemSet<IfcParameterValue> VKnots { get; } = new ItemSet<IfcParameterValue>();
        public IfcKnotType KnotSpec { get; set; }
    }
}
