// Part of the stand-in for the Xbim IFC toolkit: IFC4 ProductExtension (systems and material associations).
using Xbim.Ifc4.Kernel;
using Xbim.Ifc4.MaterialResource;

namespace Xbim.Ifc4.ProductExtension
{
    public class IfcSystem : IfcGroup { }

    public class IfcRelAssociatesMaterial : IfcRelAssociates
    {
        public IfcMaterialSelect RelatingMaterial { get; set; }
    }
}
