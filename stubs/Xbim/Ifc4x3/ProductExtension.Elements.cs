// Part of the stand-in for the Xbim IFC toolkit: IFC4.3 ProductExtension, the built elements, element components and the
// element quantities the Elements components make.
using Xbim.Common;
using Xbim.Ifc4x3.Kernel;
using Xbim.Ifc4x3.MeasureResource;
using Xbim.Ifc4x3.QuantityResource;

namespace Xbim.Ifc4x3.ProductExtension
{
    public class IfcBuiltElement : IfcElement { }

    public abstract class IfcElementComponent : IfcElement { }

    public class IfcElementQuantity : IfcQuantitySet
    {
        public IfcLabel? MethodOfMeasurement { get; set; }
        public IItemSet<IfcPhysicalQuantity> Quantities { get; } = new ItemSet<IfcPhysicalQuantity>();
    }
}
