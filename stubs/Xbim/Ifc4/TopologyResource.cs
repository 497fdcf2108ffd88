// Part of the stand-in for the Xbim IFC toolkit: IFC4 TopologyResource (vertices, edges, loops, faces).
using Xbim.Common;
using Xbim.Ifc4.GeometryResource;
using Xbim.Ifc4.MeasureResource;

namespace Xbim.Ifc4.TopologyResource
{
    public abstract class IfcTopologicalRepresentationItem : IfcRepresentationItem { }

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

    /// <summary>IFC4 derives EdgeStart and EdgeEnd here from EdgeElement and Orientation.</summary>
    public class IfcOrientedEdge : IfcEdge
    {
        /// <summary>
        /// Setting EdgeStart or EdgeEnd on an oriented edge stores a value through the inherited
        /// setter that these getters never read, in this stub, unlike Xbim, which throws on setting
        /// these derived attributes.
        /// </summary>
        public override IfcVertex EdgeStart => Orientation.Value ? EdgeElement?.EdgeStart : EdgeElement?.EdgeEnd;
        public override IfcVertex EdgeEnd => Orientation.Value ? EdgeElement?.EdgeEnd : EdgeElement?.EdgeStart;
        public IfcEdge EdgeElement { get; set; }
        public IfcBoolean Orientation { get; set; }
    }

    public class IfcLoop : IfcTopologicalRepresentationItem { }

    public class IfcEdgeLoop : IfcLoop
    {
        public IItemSet<IfcOrientedEdge> EdgeList { get; } = new ItemSet<IfcOrientedEdge>();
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

    public class IfcFaceSurface : IfcFace
    {
        public IfcSurface FaceSurface { get; set; }
        public IfcBoolean SameSense { get; set; }
    }
}
