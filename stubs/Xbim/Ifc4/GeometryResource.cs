// Part of the stand-in for the Xbim IFC toolkit: IFC4 GeometryResource (points, directions, placements, planes, indexed poly curves).
using Xbim.Common;
using Xbim.Ifc4.GeometricModelResource;
using Xbim.Ifc4.MeasureResource;

namespace Xbim.Ifc4.GeometryResource
{
    /// <summary>Select: IfcAxis2Placement2D, IfcAxis2Placement3D.</summary>
    public interface IfcAxis2Placement { }

    public abstract class IfcRepresentationItem : PersistEntity { }

    public abstract class IfcGeometricRepresentationItem : IfcRepresentationItem { }

    public abstract class IfcPoint : IfcGeometricRepresentationItem { }

    /// <summary>
    /// IFC4 derives Dim from the length of Coordinates, and Xbim exposes it as a get-only property;
    /// this stub has no Dim.
    /// </summary>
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

    /// <summary>In IFC4 Location is an IfcCartesianPoint (IFC4.3 widens it to IfcPoint).</summary>
    public abstract class IfcPlacement : IfcGeometricRepresentationItem
    {
        public IfcCartesianPoint Location { get; set; }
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

    public abstract class IfcSurface : IfcGeometricRepresentationItem { }

    public abstract class IfcElementarySurface : IfcSurface
    {
        public IfcAxis2Placement3D Position { get; set; }
    }

    public class IfcPlane : IfcElementarySurface { }

    /// <summary>Select of IfcIndexedPolyCurve.Segments: IfcLineIndex, IfcArcIndex; its members are not written yet: nobody sets them.</summary>
    public interface IfcSegmentIndexSelect : IExpressValueType { }

    public abstract class IfcCurve : IfcGeometricRepresentationItem { }

    public abstract class IfcBoundedCurve : IfcCurve { }

    public class IfcIndexedPolyCurve : IfcBoundedCurve
    {
        public IfcCartesianPointList Points { get; set; }
        public IOptionalItemSet<IfcSegmentIndexSelect> Segments { get; } = new ItemSet<IfcSegmentIndexSelect>();
        public IfcBoolean? SelfIntersect { get; set; }
    }
}
