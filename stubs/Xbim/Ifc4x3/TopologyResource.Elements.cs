// Part of the stand-in for the Xbim IFC toolkit: IFC4.3 TopologyResource, the vertices, edges, edge loops and advanced faces
// of advanced B-rep bodies.
using Xbim.Common;
using Xbim.Ifc4x3.GeometryResource;
using Xbim.Ifc4x3.MeasureResource;

namespace Xbim.Ifc4x3.TopologyResource
{
    public class IfcVertex : IfcTopologicalRepresentationItem { }

    public class IfcVertexPoint : IfcVertex
    {
        public IfcPoint VertexGeometry { get; set; }
    }

    public class IfcEdge : IfcTopologicalRepresentationItem
    {
        public virtual IfcVertex EdgeStart { get; set; }
        public virtual IfcVertex EdgeEnd { get; set; }
    }

    public class IfcEdgeCurve : IfcEdge
    {
        public IfcCurve EdgeGeometry { get; set; }
        public IfcBoolean SameSense { get; set; }
    }

    /// <summary>The inherited EdgeStart and EdgeEnd are DERIVED here (from EdgeElement and Orientation).</summary>
    public class IfcOrientedEdge : IfcEdge
    {
        public override IfcVertex EdgeStart => Orientation.Value ? EdgeElement?.EdgeStart : EdgeElement?.EdgeEnd;
        public override IfcVertex EdgeEnd => Orientation.Value ? EdgeElement?.EdgeEnd : EdgeElement?.EdgeStart;
        public IfcEdge EdgeElement { get; set; }
        public IfcBoolean Orientation { get; set; }
    }

    public class IfcEdgeLoop : IfcLoop
    {
        public IItemSet<IfcOrientedEdge> EdgeList { get; } = new ItemSet<IfcOrientedEdge>();
    }

    public class IfcFaceSurface : IfcFace
    {
        public IfcSurface FaceSurface { get; set; }
        public IfcBoolean SameSense { get; set; }
    }

    public class IfcAdvancedFace : IfcFaceSurface { }
}
