// Part of the stand-in for the Xbim IFC toolkit: IFC4.3 GeometricConstraintResource (object placements).
using Xbim.Common;
using Xbim.Ifc4x3.GeometryResource;

namespace Xbim.Ifc4x3.GeometricConstraintResource
{
    /// <summary>In IFC4.3 PlacementRelTo is an attribute of IfcObjectPlacement (in IFC4 of IfcLocalPlacement).</summary>
    public abstract class IfcObjectPlacement : PersistEntity
    {
        public IfcObjectPlacement PlacementRelTo { get; set; }
    }

    public class IfcLocalPlacement : IfcObjectPlacement
    {
        public IfcAxis2Placement RelativePlacement { get; set; }
    }
}
