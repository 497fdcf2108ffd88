// Part of the stand-in for the Xbim IFC toolkit: IFC4 Kernel (the root of objects and relationships).
using System.Collections.Generic;
using Xbim.Common;
using Xbim.Ifc4.Interfaces;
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

    /// <summary>
    /// Xbim's IfcObjectDefinition exposes IFC4's inverse attributes, such as HasAssociations and
    /// Decomposes; this stub has none of them.
    /// </summary>
    public abstract class IfcObjectDefinition : IfcRoot, IfcDefinitionSelect { }

    public abstract class IfcObject : IfcObjectDefinition
    {
        public IfcLabel? ObjectType { get; set; }
    }

    public abstract class IfcContext : IfcObjectDefinition
    {
        public IfcLabel? ObjectType { get; set; }
        public IfcLabel? LongName { get; set; }
        public IfcLabel? Phase { get; set; }
        public IOptionalItemSet<IfcRepresentationContext> RepresentationContexts { get; } = new ItemSet<IfcRepresentationContext>();
        public IfcUnitAssignment UnitsInContext { get; set; }
    }

    public class IfcProject : IfcContext { }

    public class IfcGroup : IfcObject
    {
        /// <summary>Inverse: the group assignments whose RelatingGroup is this.</summary>
        public IEnumerable<IfcRelAssignsToGroup> IsGroupedBy => Model.Instances.Where<IfcRelAssignsToGroup>(r => r.RelatingGroup == this);
    }

    public abstract class IfcProduct : IfcObject
    {
        public IfcObjectPlacement ObjectPlacement { get; set; }
        public IfcProductRepresentation Representation { get; set; }
    }

    public abstract class IfcRelationship : IfcRoot { }

    public abstract class IfcRelAssigns : IfcRelationship
    {
        public IItemSet<IfcObjectDefinition> RelatedObjects { get; } = new ItemSet<IfcObjectDefinition>();
        public IfcObjectTypeEnum? RelatedObjectsType { get; set; }
    }

    public class IfcRelAssignsToGroup : IfcRelAssigns
    {
        public IfcGroup RelatingGroup { get; set; }
    }

    public class IfcRelDeclares : IfcRelationship
    {
        public IfcContext RelatingContext { get; set; }
        public IItemSet<IfcDefinitionSelect> RelatedDefinitions { get; } = new ItemSet<IfcDefinitionSelect>();
    }

    public abstract class IfcRelAssociates : IfcRelationship
    {
        public IItemSet<IfcDefinitionSelect> RelatedObjects { get; } = new ItemSet<IfcDefinitionSelect>();
    }

    public abstract class IfcRelConnects : IfcRelationship { }
}
