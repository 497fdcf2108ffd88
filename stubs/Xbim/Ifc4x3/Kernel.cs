// Part of the stand-in for the Xbim IFC toolkit: IFC4.3 Kernel (the root of objects and relationships).
using System.Collections.Generic;
using Xbim.Common;
using Xbim.Ifc4x3.GeometricConstraintResource;
using Xbim.Ifc4x3.MeasureResource;
using Xbim.Ifc4x3.RepresentationResource;
using Xbim.Ifc4x3.UtilityResource;

namespace Xbim.Ifc4x3.Kernel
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

    /// <summary>
    /// Of the inverse attributes, only HasAssociations is here; Xbim's class also offers
    /// IsDecomposedBy, Decomposes and HasAssignments, which this stub lacks.
    /// </summary>
    public abstract class IfcObjectDefinition : IfcRoot, IfcDefinitionSelect
    {
        public IEnumerable<IfcRelAssociates> HasAssociations => Model.Instances.Where<IfcRelAssociates>(r => r.RelatedObjects.Contains(this));
        /// <summary>Not an IFC attribute (Xbim's helper): the material of the first material association, or null.</summary>
        public MaterialResource.IfcMaterialSelect Material => System.Linq.Enumerable.FirstOrDefault(System.Linq.Enumerable.OfType<ProductExtension.IfcRelAssociatesMaterial>(HasAssociations))?.RelatingMaterial;
    }

    public abstract class IfcObject : IfcObjectDefinition
    {
        public IfcLabel? ObjectType { get; set; }
        public IEnumerable<IfcRelDefinesByProperties> IsDefinedBy => Model.Instances.Where<IfcRelDefinesByProperties>(r => r.RelatedObjects.Contains(this));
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
