// Part of the stand-in for the Xbim IFC toolkit: IFC4.3 RoadDomain (the road and its parts).
using Xbim.Ifc4x3.ProductExtension;

namespace Xbim.Ifc4x3.RoadDomain
{
    public enum IfcRoadTypeEnum { USERDEFINED, NOTDEFINED }

    public enum IfcRoadPartTypeEnum
    {
        BICYCLECROSSING, BUS_STOP, CARRIAGEWAY, CENTRALISLAND, CENTRALRESERVE, HARDSHOULDER, INTERSECTION, LAYBY, PARKINGBAY,
        PASSINGBAY, PEDESTRIAN_CROSSING, RAILWAYCROSSING, REFUGEISLAND, ROADSEGMENT, ROADSIDEPART, ROADWAYPLATEAU, ROUNDABOUT,
        SHOULDER, SIDEWALK, SOFTSHOULDER, TOLLPLAZA, TRAFFICISLAND, TRAFFICLANE, USERDEFINED, NOTDEFINED
    }

    public class IfcRoad : IfcFacility
    {
        public IfcRoadTypeEnum? PredefinedType { get; set; }
    }

    public class IfcRoadPart : IfcFacilityPart
    {
        public IfcRoadPartTypeEnum? PredefinedType { get; set; }
    }
}
