// Part of the stand-in for the Xbim IFC toolkit: IFC4.3 SharedInfrastructureElements (pavements).
using Xbim.Ifc4x3.ProductExtension;

namespace Xbim.Ifc4x3.SharedInfrastructureElements
{
    public enum IfcPavementTypeEnum { FLEXIBLE, RIGID, USERDEFINED, NOTDEFINED }

    public class IfcPavement : IfcBuiltElement
    {
        public IfcPavementTypeEnum? PredefinedType { get; set; }
    }
}
