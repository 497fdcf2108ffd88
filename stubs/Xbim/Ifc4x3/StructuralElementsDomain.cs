// Part of the stand-in for the Xbim IFC toolkit: IFC4.3 StructuralElementsDomain (footings).
using Xbim.Ifc4x3.ProductExtension;

namespace Xbim.Ifc4x3.StructuralElementsDomain
{
    public enum IfcFootingTypeEnum { CAISSON_FOUNDATION, FOOTING_BEAM, PAD_FOOTING, PILE_CAP, STRIP_FOOTING, USERDEFINED, NOTDEFINED }

    public class IfcFooting : IfcBuiltElement
    {
        public IfcFootingTypeEnum? PredefinedType { get; set; }
    }
}
