// Part of the stand-in for the Xbim IFC toolkit: IFC4.3 TopologyResource (loops, faces, shells).
using Xbim.Common;
using Xbim.Ifc4x3.GeometryResource;
using Xbim.Ifc4x3.MeasureResource;

namespace Xbim.Ifc4x3.TopologyResource
{
    public abstract class IfcTopologicalRepresentationItem : IfcRepresentationItem { }

    public class IfcLoop : IfcTopologicalRepresentationItem { }

    public class IfcPolyLoop : IfcLoop
    {
        public IItemSet<IfcCartesianPoint> Polygon { get; } = new ItemSet<IfcCartesianPoint>();
    }

    public class IfcFaceBound : IfcTopologicalRepresentationItem
    {
        public IfcLoop Bound { get; set; }
        public IfcBoolean Orientation { get; set; }
    }

    public class IfcFaceOuterBound : IfcFaceBound { }

    public class IfcFace : IfcTopologicalRepresentationItem
    {
        public IItemSet<IfcFaceBound> Bounds { get; } = new ItemSet<IfcFaceBound>();
    }

    public class IfcConnectedFaceSet : IfcTopologicalRepresentationItem
    {
        public IItemSet<IfcFace> CfsFaces { get; } = new ItemSet<IfcFace>();
    }

    public class IfcClosedShell : IfcConnectedFaceSet { }
}
