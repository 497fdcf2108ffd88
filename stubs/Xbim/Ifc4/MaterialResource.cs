// Part of the stand-in for the Xbim IFC toolkit: IFC4 MaterialResource (materials, their properties, profile sets and their usage).
using System.Globalization;
using Xbim.Common;
using Xbim.Ifc4.MeasureResource;
using Xbim.Ifc4.ProfileResource;
using Xbim.Ifc4.PropertyResource;

namespace Xbim.Ifc4.MaterialResource
{
    /// <summary>Select: IfcMaterialDefinition, IfcMaterialList, IfcMaterialUsageDefinition.</summary>
    public interface IfcMaterialSelect { }

    /// <summary>The cardinal point of a profile (1 to 19), an integer.</summary>
    public readonly struct IfcCardinalPointReference : IExpressValueType
    {
        public long Value { get; }
        object IExpressValueType.Value => Value;
        /// <summary>
        /// Xbim's defined types convert implicitly to and from their underlying value; this stub
        /// has neither conversion, so build it with this constructor.
        /// </summary>
        public IfcCardinalPointReference(long value) { Value = value; }
        public override bool Equals(object o) => o is IfcCardinalPointReference v && v.Value == Value;
        public override int GetHashCode() => Value.GetHashCode();
        public override string ToString() => Value.ToString(CultureInfo.InvariantCulture);
    }

    /// <summary>
    /// Xbim exposes IFC4's inverse attributes here (AssociatedTo, HasExternalReferences,
    /// HasProperties); this stub has none.
    /// </summary>
    public abstract class IfcMaterialDefinition : PersistEntity, IfcMaterialSelect { }

    public class IfcMaterial : IfcMaterialDefinition
    {
        public IfcLabel Name { get; set; }
        public IfcText? Description { get; set; }
        public IfcLabel? Category { get; set; }
    }

    public class IfcMaterialProperties : IfcExtendedProperties
    {
        public IfcMaterialDefinition Material { get; set; }
    }

    public class IfcMaterialProfile : IfcMaterialDefinition
    {
        public IfcLabel? Name { get; set; }
        public IfcText? Description { get; set; }
        public IfcMaterial Material { get; set; }
        public IfcProfileDef Profile { get; set; }
        public IfcInteger? Priority { get; set; }
        public IfcLabel? Category { get; set; }
    }

    public class IfcMaterialProfileSet : IfcMaterialDefinition
    {
        public IfcLabel? Name { get; set; }
        public IfcText? Description { get; set; }
        public IItemSet<IfcMaterialProfile> MaterialProfiles { get; } = new ItemSet<IfcMaterialProfile>();
        public IfcCompositeProfileDef CompositeProfile { get; set; }
    }

    public abstract class IfcMaterialUsageDefinition : PersistEntity, IfcMaterialSelect { }

    public class IfcMaterialProfileSetUsage : IfcMaterialUsageDefinition
    {
        public IfcMaterialProfileSet ForProfileSet { get; set; }
        public IfcCardinalPointReference? CardinalPoint { get; set; }
        public IfcPositiveLengthMeasure? ReferenceExtent { get; set; }
    }
}
