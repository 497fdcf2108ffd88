// Part of the stand-in for the Xbim IFC toolkit: IFC4.3 MaterialResource (materials and their properties).
using Xbim.Ifc4x3.MeasureResource;
using Xbim.Ifc4x3.PropertyResource;

namespace Xbim.Ifc4x3.MaterialResource
{
    /// <summary>Select: IfcMaterialDefinition (and material usages, not written yet: nobody makes one).</summary>
    public interface IfcMaterialSelect { }

    public abstract class IfcMaterialDefinition : Xbim.Common.PersistEntity, IfcMaterialSelect { }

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
}
