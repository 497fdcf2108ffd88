// Part of the stand-in for the Xbim IFC toolkit: IFC4.3 Kernel, the project, property sets and the relationships the Models components make.
using Xbim.Common;
using Xbim.Ifc4x3.MeasureResource;
using Xbim.Ifc4x3.PropertyResource;
using Xbim.Ifc4x3.RepresentationResource;

namespace Xbim.Ifc4x3.Kernel
{
    public abstract class IfcContext : IfcObjectDefinition
    {
        public IfcLabel? ObjectType { get; set; }
        public IfcLabel? LongName { get; set; }
        public IfcLabel? Phase { get; set; }
        public IOptionalItemSet<IfcRepresentationContext> RepresentationContexts { get; } = new ItemSet<IfcRepresentationContext>();
        public IfcUnitAssignment UnitsInContext { get; set; }
    }

    public class IfcProject : IfcContext { }

    /// <summary>Select: IfcPropertySetDefinition and IfcPropertySetDefinitionSet (the latter is not written yet: nobody makes one).</summary>
    public interface IfcPropertySetDefinitionSelect { }

    public abstract class IfcPropertyDefinition : IfcRoot, IfcDefinitionSelect { }

    public abstract class IfcPropertySetDefinition : IfcPropertyDefinition, IfcPropertySetDefinitionSelect { }

    public class IfcPropertySet : IfcPropertySetDefinition
    {
        public IItemSet<IfcProperty> HasProperties { get; } = new ItemSet<IfcProperty>();
    }

    public abstract class IfcRelDefines : IfcRelationship { }

    public class IfcRelDefinesByProperties : IfcRelDefines
    {
        public IItemSet<IfcObjectDefinition> RelatedObjects { get; } = new ItemSet<IfcObjectDefinition>();
        public IfcPropertySetDefinitionSelect RelatingPropertyDefinition { get; set; }
    }

    public abstract class IfcRelAssociates : IfcRelationship
    {
        public IItemSet<IfcDefinitionSelect> RelatedObjects { get; } = new ItemSet<IfcDefinitionSelect>();
    }

    public abstract class IfcRelConnects : IfcRelationship { }
}
