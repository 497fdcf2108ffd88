// Part of the stand-in for the Xbim IFC toolkit: IFC4.3 QuantityResource (volume quantities).
using Xbim.Common;
using Xbim.Ifc4x3.MeasureResource;

namespace Xbim.Ifc4x3.QuantityResource
{
    public abstract class IfcPhysicalQuantity : PersistEntity
    {
        public IfcLabel Name { get; set; }
        public IfcText? Description { get; set; }
    }

    public abstract class IfcPhysicalSimpleQuantity : IfcPhysicalQuantity
    {
        public IfcNamedUnit Unit { get; set; }
    }

    public class IfcQuantityVolume : IfcPhysicalSimpleQuantity
    {
        public IfcVolumeMeasure VolumeValue { get; set; }
        public IfcLabel? Formula { get; set; }
    }
}
