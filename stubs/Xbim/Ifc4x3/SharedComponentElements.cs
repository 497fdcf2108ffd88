// Part of the stand-in for the Xbim IFC toolkit: IFC4.3 SharedComponentElements (mechanical fasteners).
using Xbim.Ifc4x3.MeasureResource;
using Xbim.Ifc4x3.ProductExtension;

namespace Xbim.Ifc4x3.SharedComponentElements
{
    public enum IfcMechanicalFastenerTypeEnum
    {
        ANCHORBOLT, BOLT, CHAIN, COUPLER, DOWEL, NAIL, NAILPLATE, RAILFASTENING, RAILJOINT, RIVET, SCREW, SHEARCONNECTOR, STAPLE,
        STUDSHEARCONNECTOR, USERDEFINED, NOTDEFINED
    }

    public class IfcMechanicalFastener : IfcElementComponent
    {
        public IfcPositiveLengthMeasure? NominalDiameter { get; set; }
        public IfcPositiveLengthMeasure? NominalLength { get; set; }
        public IfcMechanicalFastenerTypeEnum? PredefinedType { get; set; }
    }
}
