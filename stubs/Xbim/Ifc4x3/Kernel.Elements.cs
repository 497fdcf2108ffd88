// Part of the stand-in for the Xbim IFC toolkit: IFC4.3 Kernel, the quantity sets of the Elements components.
namespace Xbim.Ifc4x3.Kernel
{
    public abstract class IfcQuantitySet : IfcPropertySetDefinition { }
}
