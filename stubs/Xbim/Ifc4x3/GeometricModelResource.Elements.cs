// Part of the stand-in for the Xbim IFC toolkit: IFC4.3 GeometricModelResource, the advanced B-rep and swept disk solids
// of the Elements components' bodies.
using Xbim.Ifc4x3.GeometryResource;
using Xbim.Ifc4x3.MeasureResource;

namespace Xbim.Ifc4x3.GeometricModelResource
{
    public class IfcAdvancedBrep : IfcManifoldSolidBrep { }

    public class IfcSweptDiskSolid : IfcSolidModel
    {
        public IfcCurve Directrix { get; set; }
        public IfcPositiveLengthMeasure Radius { get; set; }
        public IfcPositiveLengthMeasure? InnerRadius { get; set; }
        public IfcParameterValue? StartParam { get; set; }
        public IfcParameterValue? EndParam { get; set; }
    }
}
