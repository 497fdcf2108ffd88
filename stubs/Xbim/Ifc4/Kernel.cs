// Part of the stand-in for the Xbim IFC toolkit: IFC4 Kernel (the root of objects and relationships).
using Xbim.Common;
using Xbim.Ifc4.GeometricConstraintResource;
using Xbim.Ifc4.MeasureResource;
using Xbim.Ifc4.RepresentationResource;
using Xbim.Ifc4.UtilityResource;

namespace Xbim.Ifc4.Kernel
{
    /// <summary>Select: IfcObjectDefinition and IfcPropertyDefinition.</summary>
    public interface IfcDefinitionSelect { }

    public abstract class IfcRoot : PersistEntity
    {
        public IfcGloballyUniqueId GlobalId { get; set; }
        public IfcOwnerHistory OwnerHistory { get; set; }
        public IfcLabel? Name { get; set; }
        public IfcText? Description { get; set; }
    }

    public abstract class IfcObjectDefinition : IfcRoot, IfcDefinitionSelect { }

    public abstract class IfcObject : IfcObjectDefinition
    {
        public IfcLabel? ObjectType { get; set; }
    }

    public abstract class IfcProduct : IfcObject
    {
        public IfcObjectPlacement ObjectPlacement { get; set; }
        public IfcProductRepresentation Representation { get; set; }
    }

    public abstract class IfcRelationship : IfcRoot { }

    public abstract class IfcRelDecomposes : IfcRelationship { }

    public class IfcRelAggregates : IfcRelDecomposes
    {
        public IfcObjectDefinition RelatingObject { get; set; }
        public IItemSet<IfcObjectDefinition> RelatedObjects { get; } = new ItemSet<IfcObjectDefinition>();
    }
}
