// Part of the stand-in for the Xbim IFC toolkit: IFC4.3 sensors (BuildingControlsDomain), the distribution elements they
// derive from and the connection between elements, as the Sensors component makes them.
using System.Linq;
using Xbim.Ifc4x3.GeometricConstraintResource;
using Xbim.Ifc4x3.Kernel;

namespace Xbim.Ifc4x3.ProductExtension
{
    public class IfcDistributionElement : IfcElement { }

    public class IfcDistributionControlElement : IfcDistributionElement { }

    public partial class IfcElement
    {
        /// <summary>The spatial element whose containment relation holds this element.</summary>
        public IfcSpatialElement IsContainedIn => ContainedInStructure.Select(r => r.RelatingStructure).FirstOrDefault();
    }

    public class IfcRelConnectsElements : IfcRelConnects
    {
        public IfcConnectionGeometry ConnectionGeometry { get; set; }
        public IfcElement RelatingElement { get; set; }
        public IfcElement RelatedElement { get; set; }
    }
}

namespace Xbim.Ifc4x3.GeometricConstraintResource
{
    public abstract class IfcConnectionGeometry : Xbim.Common.PersistEntity { }
}

namespace Xbim.Ifc4x3.BuildingControlsDomain
{
    public class IfcSensor : Xbim.Ifc4x3.ProductExtension.IfcDistributionControlElement
    {
        public IfcSensorTypeEnum? PredefinedType { get; set; }
    }

    public enum IfcSensorTypeEnum
    {
        CO2SENSOR, CONDUCTANCESENSOR, CONTACTSENSOR, COSENSOR, EARTHQUAKESENSOR, FIRESENSOR, FLOWSENSOR, FOREIGNOBJECTDETECTIONSENSOR,
        FROSTSENSOR, GASSENSOR, HEATSENSOR, HUMIDITYSENSOR, IDENTIFIERSENSOR, IONCONCENTRATIONSENSOR, LEVELSENSOR, LIGHTSENSOR,
        MOISTURESENSOR, MOVEMENTSENSOR, OBSTACLESENSOR, PHSENSOR, PRESSURESENSOR, RADIATIONSENSOR, RADIOACTIVITYSENSOR, RAINSENSOR,
        SMOKESENSOR, SNOWDEPTHSENSOR, SOUNDSENSOR, TEMPERATURESENSOR, TRAINSENSOR, TURNOUTCLOSURESENSOR, WHEELSENSOR, WINDSENSOR,
        USERDEFINED, NOTDEFINED
    }
}
