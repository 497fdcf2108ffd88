// Part of the stand-in for the Xbim IFC toolkit: IFC4 PropertyResource (extended properties, single-value properties).
using Xbim.Common;
using Xbim.Ifc4.MeasureResource;

namespace Xbim.Ifc4.PropertyResource
{
    public abstract class IfcPropertyAbstraction : PersistEntity { }

    public abstract class IfcExtendedProperties : IfcPropertyAbstraction
    {
        public IfcIdentifier? Name { get; set; }
        public IfcText? Description { get; set; }
        public IItemSet<IfcProperty> Properties { get; } = new ItemSet<IfcProperty>();
    }

    /// <summary>
    /// The IFC4 inverse attributes, such as PartOfPset, are absent from this stub, unlike Xbim,
    /// which exposes them.
    /// </summary>
    public abstract class IfcProperty : IfcPropertyAbstraction
    {
        public IfcIdentifier Name { get; set; }
        public IfcText? Description { get; set; }
    }

    public abstract class IfcSimpleProperty : IfcProperty { }

    public class IfcPropertySingleValue : IfcSimpleProperty
    {
        public IfcValue NominalValue { get; set; }
        public IfcUnit Unit { get; set; }
    }
}
