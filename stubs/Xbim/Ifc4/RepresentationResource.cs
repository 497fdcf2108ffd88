// Part of the stand-in for the Xbim IFC toolkit: IFC4 RepresentationResource (contexts, product and topology representations).
using Xbim.Common;
using Xbim.Ifc4.GeometryResource;
using Xbim.Ifc4.Interfaces;
using Xbim.Ifc4.MeasureResource;

namespace Xbim.Ifc4.RepresentationResource
{
    /// <summary>
    /// This stub has no inverse RepresentationsInContext, unlike Xbim's class.
    /// </summary>
    public abstract class IfcRepresentationContext : PersistEntity
    {
        public IfcLabel? ContextIdentifier { get; set; }
        public IfcLabel? ContextType { get; set; }
    }

    public class IfcGeometricRepresentationContext : IfcRepresentationContext
    {
        public virtual IfcDimensionCount CoordinateSpaceDimension { get; set; }
        public virtual IfcReal? Precision { get; set; }
        public virtual IfcAxis2Placement WorldCoordinateSystem { get; set; }
        public virtual IfcDirection TrueNorth { get; set; }
    }

    /// <summary>IFC4 derives the four inherited context attributes here from the parent context.</summary>
    public class IfcGeometricRepresentationSubContext : IfcGeometricRepresentationContext
    {
        public override IfcDimensionCount CoordinateSpaceDimension => ParentContext?.CoordinateSpaceDimension ?? default;
        public override IfcReal? Precision => ParentContext?.Precision;
        public override IfcAxis2Placement WorldCoordinateSystem => ParentContext?.WorldCoordinateSystem;
        public override IfcDirection TrueNorth => ParentContext?.TrueNorth;
        public IfcGeometricRepresentationContext ParentContext { get; set; }
        public IfcPositiveRatioMeasure? TargetScale { get; set; }
        public IfcGeometricProjectionEnum TargetView { get; set; }
        public IfcLabel? UserDefinedTargetView { get; set; }
    }

    /// <summary>
    /// Xbim also exposes the inverses RepresentationMap, LayerAssignments and
    /// OfProductRepresentation here, but this stub has none of them.
    /// </summary>
    public abstract class IfcRepresentation : PersistEntity
    {
        public IfcRepresentationContext ContextOfItems { get; set; }
        public IfcLabel? RepresentationIdentifier { get; set; }
        public IfcLabel? RepresentationType { get; set; }
        public IItemSet<IfcRepresentationItem> Items { get; } = new ItemSet<IfcRepresentationItem>();
    }

    public abstract class IfcShapeModel : IfcRepresentation { }

    public class IfcTopologyRepresentation : IfcShapeModel { }

    public abstract class IfcProductRepresentation : PersistEntity
    {
        public IfcLabel? Name { get; set; }
        public IfcText? Description { get; set; }
        public IItemSet<IfcRepresentation> Representations { get; } = new ItemSet<IfcRepresentation>();
    }

    /// <summary>
    /// ShapeOfProduct and HasShapeAspects, which are inverses in Xbim, are absent from this stub.
    /// </summary>
    public class IfcProductDefinitionShape : IfcProductRepresentation { }
}
