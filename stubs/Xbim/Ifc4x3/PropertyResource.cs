// Part of the stand-in for the Xbim IFC toolkit: IFC4.3 PropertyResource (properties with single values).
using Xbim.Common;
using Xbim.Ifc4x3.MeasureResource;

namespace Xbim.Ifc4x3.PropertyResource
{
    public abstract class IfcPropertyAbstraction : PersistEntity { }

    public abstract class IfcExtendedProperties : IfcPropertyAbstraction
    {
        public IfcIdentifier? Name { get; set; }
        public IfcText? Description { get; set; }
        public IItemSet<IfcProperty> Properties { get; } = new ItemSet<IfcProperty>();
    }

    /// <summary>In IFC4.3 the property's Description is named Specification.</summary>
    public abstract class IfcProperty : IfcPropertyAbstraction
    {
        public IfcIdentifier Name { get; set; }
        public IfcText? Specification { get; set; }
    }

    public abstract class IfcSimpleProperty : IfcProperty { }

    public class IfcPropertySingleValue : IfcSimpleProperty
    {
        public IfcValue NominalValue { get; set; }
        public IfcUnit Unit { get; set; }
    }
}
