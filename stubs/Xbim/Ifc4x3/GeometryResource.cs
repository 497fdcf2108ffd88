// Part of the stand-in for the Xbim IFC toolkit: IFC4.3 GeometryResource (points, directions, placements, curves, surfaces).
using System.Collections.Generic;
using Xbim.Common;
using Xbim.Ifc4x3.GeometricModelResource;
using Xbim.Ifc4x3.MeasureResource;

namespace Xbim.Ifc4x3.GeometryResource
{
    /// <summary>Select: IfcAxis2Placement2D, IfcAxis2Placement3D.</summary>
    public interface IfcAxis2Placement { }

    /// <summary>Select of IfcIndexedPolyCurve.Segments: IfcLineIndex, IfcArcIndex.</summary>
    public interface IfcSegmentIndexSelect : IExpressValueType { }

    /// <summary>Indices (1-based) of the two points of a line segment.</summary>
    public readonly struct IfcLineIndex : IfcSegmentIndexSelect
    {
        public List<IfcPositiveInteger> Value { get; }
        object IExpressValueType.Value => Value;
        /// <summary>
        /// In this stub a list becomes an IfcLineIndex only through this constructor, unlike Xbim,
        /// which also converts the list implicitly.
        /// </summary>
        public IfcLineIndex(List<IfcPositiveInteger> value) { Value = value; }
        public override string ToString() => string.Join(",", Value ?? new List<IfcPositiveInteger>());
    }

    /// <summary>Indices (1-based) of the start, middle and end points of an arc segment.</summary>
    public readonly struct IfcArcIndex : IfcSegmentIndexSelect
    {
        public List<IfcPositiveInteger> Value { get; }
        object IExpressValueType.Value => Value;
        /// <summary>
        /// In this stub a list becomes an IfcArcIndex only through this constructor, unlike Xbim,
        /// which also converts the list implicitly.
        /// </summary>
        public IfcArcIndex(List<IfcPositiveInteger> value) { Value = value; }
        public override string ToString() => string.Join(",", Value ?? new List<IfcPositiveInteger>());
    }

    public abstract class IfcRepresentationItem : PersistEntity { }

    public abstract class IfcGeometricRepresentationItem : IfcRepresentationItem { }

    public abstract class IfcPoint : IfcGeometricRepresentationItem { }

    public class IfcCartesianPoint : IfcPoint
    {
        public IItemSet<IfcLengthMeasure> Coordinates { get; } = new ItemSet<IfcLengthMeasure>();
        public double X => Coordinates.Count > 0 ? Coordinates[0] : double.NaN;
        public double Y => Coordinates.Count > 1 ? Coordinates[1] : double.NaN;
        public double Z => Coordinates.Count > 2 ? Coordinates[2] : double.NaN;
        public void SetXYZ(double x, double y, double z) { Coordinates.Clear(); Coordinates.AddRange(new IfcLengthMeasure[] { x, y, z }); }
        public void SetXY(double x, double y) { Coordinates.Clear(); Coordinates.AddRange(new IfcLengthMeasure[] { x, y }); }
    }

    public class IfcDirection : IfcGeometricRepresentationItem
    {
        public IItemSet<IfcReal> DirectionRatios { get; } = new ItemSet<IfcReal>();
        public double X => DirectionRatios.Count > 0 ? DirectionRatios[0] : double.NaN;
        public double Y => DirectionRatios.Count > 1 ? DirectionRatios[1] : double.NaN;
        public double Z => DirectionRatios.Count > 2 ? DirectionRatios[2] : double.NaN;
        public void SetXYZ(double x, double y, double z) { DirectionRatios.Clear(); DirectionRatios.AddRange(new IfcReal[] { x, y, z }); }
        public void SetXY(double x, double y) { DirectionRatios.Clear(); DirectionRatios.AddRange(new IfcReal[] { x, y }); }
    }

    public abstract class IfcPlacement : IfcGeometricRepresentationItem
    {
        public IfcPoint Location { get; set; }
    }

    public class IfcAxis2Placement3D : IfcPlacement, IfcAxis2Placement
    {
        public IfcDirection Axis { get; set; }
        public IfcDirection RefDirection { get; set; }
    }

    public class IfcAxis2Placement2D : IfcPlacement, IfcAxis2Placement
    {
        public IfcDirection RefDirection { get; set; }
    }

    public abstract class IfcCurve : IfcGeometricRepresentationItem { }

    public abstract class IfcBoundedCurve : IfcCurve { }

    public class IfcIndexedPolyCurve : IfcBoundedCurve
    {
        public IfcCartesianPointList Points { get; set; }
        public IOptionalItemSet<IfcSegmentIndexSelect> Segments { get; } = new ItemSet<IfcSegmentIndexSelect>();
        public IfcBoolean? SelfIntersect { get; set; }
    }

    public abstract class IfcSurface : IfcGeometricRepresentationItem { }
}
