// Part of the stand-in for the Xbim IFC toolkit: IFC4.3 Kernel, controls, processes and the relationships that declare,
// and assign to, them (the Planning components make them).
using Xbim.Common;
using Xbim.Ifc4x3.MeasureResource;

namespace Xbim.Ifc4x3.Kernel
{
    /// <summary>Select: IfcProcess (and IfcTypeProcess, not written yet: nobody makes one).</summary>
    public interface IfcProcessSelect { }

    public abstract class IfcControl : IfcObject
    {
        public IfcIdentifier? Identification { get; set; }
    }

    public abstract class IfcProcess : IfcObject, IfcProcessSelect
    {
        public IfcIdentifier? Identification { get; set; }
        public IfcText? LongDescription { get; set; }
    }

    /// <summary>Type of IfcRelAssigns.RelatedObjectsType (deprecated in IFC4.3).</summary>
    public readonly struct IfcStrippedOptional : IExpressValueType
    {
        public bool Value { get; }
        object IExpressValueType.Value => Value;
        public IfcStrippedOptional(bool value) { Value = value; }
        public override bool Equals(object o) => o is IfcStrippedOptional v && v.Value == Value;
        public override int GetHashCode() => Value.GetHashCode();
        public override string ToString() => Value ? "true" : "false";
    }

    public class IfcRelDeclares : IfcRelationship
    {
        public IfcContext RelatingContext { get; set; }
        public IItemSet<IfcDefinitionSelect> RelatedDefinitions { get; } = new ItemSet<IfcDefinitionSelect>();
    }

    public abstract class IfcRelAssigns : IfcRelationship
    {
        public IItemSet<IfcObjectDefinition> RelatedObjects { get; } = new ItemSet<IfcObjectDefinition>();
        public IfcStrippedOptional? RelatedObjectsType { get; set; }
    }

    public class IfcRelAssignsToControl : IfcRelAssigns
    {
        public IfcControl RelatingControl { get; set; }
    }

    public class IfcRelAssignsToProcess : IfcRelAssigns
    {
        public IfcProcessSelect RelatingProcess { get; set; }
        public IfcMeasureWithUnit QuantityInProcess { get; set; }
    }
}
