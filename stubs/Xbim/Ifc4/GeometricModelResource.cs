// Part of the stand-in for the Xbim IFC toolkit: IFC4 GeometricModelResource (point lists).
using Xbim.Common;
using Xbim.Ifc4.GeometryResource;
using Xbim.Ifc4.MeasureResource;

namespace Xbim.Ifc4.GeometricModelResource
{
    public abstract class IfcCartesianPointList : IfcGeometricRepresentationItem { }

    public class IfcCartesianPointList2D : IfcCartesianPointList
    {
        public IItemSet<IItemSet<IfcLengthMeasure>> CoordList { get; } = new ItemSet<IItemSet<IfcLengthMeasure>>();
    }
}
