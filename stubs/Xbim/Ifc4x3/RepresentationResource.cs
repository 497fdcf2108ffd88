// Part of the stand-in for the Xbim IFC toolkit: IFC4.3 RepresentationResource (contexts, shape representations).
using Xbim.Common;
using Xbim.Ifc4x3.GeometryResource;
using Xbim.Ifc4x3.MeasureResource;

namespace Xbim.Ifc4x3.RepresentationResource
{
    public abstract class IfcRepresentationContext : PersistEntity
    {
        public IfcLabel? ContextIdentifier { get; set; }
        public IfcLabel? ContextType { get; set; }
    }

    /// <summary>
    /// Xbim also offers the inverse HasSubContexts here, which this stub lacks; reach sub-contexts
    /// through their ParentContext instead.
    /// </summary>
    public class IfcGeometricRepresentationContext : IfcRepresentationContext
    {
        public virtual IfcDimensionCount CoordinateSpaceDimension { get; set; }
        public virtual IfcReal? Precision { get; set; }
        public virtual IfcAxis2Placement WorldCoordinateSystem { get; set; }
        public virtual IfcDirection TrueNorth { get; set; }
    }

    public abstract class IfcRepresentation : PersistEntity
    {
        public IfcRepresentationContext ContextOfItems { get; set; }
        public IfcLabel? RepresentationIdentifier { get; set; }
        public IfcLabel? RepresentationType { get; set; }
        public IItemSet<IfcRepresentationItem> Items { get; } = new ItemSet<IfcRepresentationItem>();
    }

    public abstract class IfcShapeModel : IfcRepresentation { }

    public class IfcShapeRepresentation : IfcShapeModel { }

    public abstract class IfcProductRepresentation : PersistEntity
    {
        public IfcLabel? Name { get; set; }
        public IfcText? Description { get; set; }
        public IItemSet<IfcRepresentation> Representations { get; } = new ItemSet<IfcRepresentation>();
    }

    public class IfcProductDefinitionShape : IfcProductRepresentation { }
}
