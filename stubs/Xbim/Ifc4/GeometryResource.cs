// Part of the stand-in for the Xbim IFC toolkit: IFC4 GeometryResource (so far only the base of representation items).
using Xbim.Common;

namespace Xbim.Ifc4.GeometryResource
{
    public abstract class IfcRepresentationItem : PersistEntity { }
}
