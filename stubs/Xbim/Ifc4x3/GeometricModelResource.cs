// Part of the stand-in for the Xbim IFC toolkit: IFC4.3 GeometricModelResource (point lists, swept and B-rep solids).
using Xbim.Common;
using Xbim.Ifc4x3.GeometryResource;
using Xbim.Ifc4x3.MeasureResource;
using Xbim.Ifc4x3.ProfileResource;
using Xbim.Ifc4x3.TopologyResource;

namespace Xbim.Ifc4x3.GeometricModelResource
{
    public abstract class IfcCartesianPointList : IfcGeometricRepresentationItem { }

    public class IfcCartesianPointList2D : IfcCartesianPointList
    {
        public IItemSet<IItemSet<IfcLengthMeasure>> CoordList { get; } = new ItemSet<IItemSet<IfcLengthMeasure>>();
        public IOptionalItemSet<IfcLabel> TagList { get; } = new ItemSet<IfcLabel>();
    }

    public class IfcCartesianPointList3D : IfcCartesianPointList
    {
        public IItemSet<IItemSet<IfcLengthMeasure>> CoordList { get; } = new ItemSet<IItemSet<IfcLengthMeasure>>();
        public IOptionalItemSet<IfcLabel> TagList { get; } = new ItemSet<IfcLabel>();
    }

    public abstract class IfcSolidModel : IfcGeometricRepresentationItem { }

    public abstract class IfcSweptAreaSolid : IfcSolidModel
    {
        public IfcProfileDef SweptArea { get; set; }
        public IfcAxis2Placement3D Position { get; set; }
    }

    public class IfcExtrudedAreaSolid : IfcSweptAreaSolid
    {
        public IfcDirection ExtrudedDirection { get; set; }
        public IfcPositiveLengthMeasure Depth { get; set; }
    }

    public abstract class IfcManifoldSolidBrep : IfcSolidModel
    {
        public IfcClosedShell Outer { get; set; }
    }

    public class IfcFacetedBrep : IfcManifoldSolidBrep { }
}
