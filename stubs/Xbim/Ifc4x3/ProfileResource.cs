// Part of the stand-in for the Xbim IFC toolkit: IFC4.3 ProfileResource (arbitrary profiles).
using Xbim.Common;
using Xbim.Ifc4x3.GeometryResource;
using Xbim.Ifc4x3.MeasureResource;

namespace Xbim.Ifc4x3.ProfileResource
{
    public enum IfcProfileTypeEnum { CURVE, AREA }

    public class IfcProfileDef : PersistEntity
    {
        public IfcProfileTypeEnum ProfileType { get; set; }
        public IfcLabel? ProfileName { get; set; }
    }

    public class IfcArbitraryClosedProfileDef : IfcProfileDef
    {
        public IfcCurve OuterCurve { get; set; }
    }

    public class IfcArbitraryProfileDefWithVoids : IfcArbitraryClosedProfileDef
    {
        public IItemSet<IfcCurve> InnerCurves { get; } = new ItemSet<IfcCurve>();
    }
}
