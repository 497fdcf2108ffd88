// Part of the stand-in for the Xbim IFC toolkit: IFC4 GeometricConstraintResource (object placements).
using Xbim.Common;
using Xbim.Ifc4.GeometryResource;

namespace Xbim.Ifc4.GeometricConstraintResource
{
    /// <summary>No explicit attributes in IFC4 (PlacementRelTo belongs to IfcLocalPlacement there).</summary>
    public abstract class IfcObjectPlacement : PersistEntity { }

    public class IfcLocalPlacement : IfcObjectPlacement
    {
        public IfcObjectPlacement PlacementRelTo { get; set; }
        public IfcAxis2Placement RelativePlacement { get; set; }
    }
}
