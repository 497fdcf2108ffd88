// Part of the stand-in for the Xbim IFC toolkit: IFC4 GeometricConstraintResource (so far only the base IfcProduct names).
using Xbim.Common;

namespace Xbim.Ifc4.GeometricConstraintResource
{
    /// <summary>No explicit attributes in IFC4 (PlacementRelTo belongs to IfcLocalPlacement there).</summary>
    public abstract class IfcObjectPlacement : PersistEntity { }
}
