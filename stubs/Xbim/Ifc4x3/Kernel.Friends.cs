// Part of the stand-in for the Xbim IFC toolkit: IFC4.3 Kernel, the classification associations of the Friends part (IFC to Uniclass).
using Xbim.Ifc4x3.ExternalReferenceResource;

namespace Xbim.Ifc4x3.Kernel
{
    public class IfcRelAssociatesClassification : IfcRelAssociates
    {
        public IfcClassificationSelect RelatingClassification { get; set; }
    }
}
