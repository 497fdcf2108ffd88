// Part of the stand-in for the Xbim IFC toolkit: IFC4.3 ProductExtension (spatial structure: site, facilities and their parts,
// storeys; elements; containment and material association).
using System.Collections.Generic;
using Xbim.Common;
using Xbim.Ifc4x3.ActorResource;
using Xbim.Ifc4x3.Kernel;
using Xbim.Ifc4x3.MaterialResource;
using Xbim.Ifc4x3.MeasureResource;

namespace Xbim.Ifc4x3.ProductExtension
{
    public enum IfcElementCompositionEnum { COMPLEX, ELEMENT, PARTIAL }

    public enum IfcFacilityUsageEnum { LATERAL, REGION, STOREY, VERTICAL, USERDEFINED, NOTDEFINED }

    public enum IfcBridgeTypeEnum { ARCHED, CABLE_STAYED, CANTILEVER, CULVERT, FRAMEWORK, GIRDER, SUSPENSION, TRUSS, USERDEFINED, NOTDEFINED }

    public enum IfcBridgePartTypeEnum
    {
        ABUTMENT, DECK, DECK_SEGMENT, FOUNDATION, PIER, PIER_SEGMENT, PYLON, SUBSTRUCTURE, SUPERSTRUCTURE, SURFACESTRUCTURE,
        USERDEFINED, NOTDEFINED
    }

    public abstract class IfcSpatialElement : IfcProduct
    {
        /// <summary>
        /// This stub has no ContainsElements inverse, which Xbim offers on spatial elements; reach
        /// contained products from each element's ContainedInStructure instead.
        /// </summary>
        public IfcLabel? LongName { get; set; }
    }

    public abstract class IfcSpatialStructureElement : IfcSpatialElement
    {
        public IfcElementCompositionEnum? CompositionType { get; set; }
    }

    public class IfcSite : IfcSpatialStructureElement
    {
        public IfcCompoundPlaneAngleMeasure? RefLatitude { get; set; }
        public IfcCompoundPlaneAngleMeasure? RefLongitude { get; set; }
        public IfcLengthMeasure? RefElevation { get; set; }
        public IfcLabel? LandTitleNumber { get; set; }
        public IfcPostalAddress SiteAddress { get; set; }
    }

    public class IfcFacility : IfcSpatialStructureElement { }

    public class IfcBridge : IfcFacility
    {
        public IfcBridgeTypeEnum? PredefinedType { get; set; }
    }

    public class IfcBuilding : IfcFacility
    {
        public IfcLengthMeasure? ElevationOfRefHeight { get; set; }
        public IfcLengthMeasure? ElevationOfTerrain { get; set; }
        public IfcPostalAddress BuildingAddress { get; set; }
    }

    public class IfcFacilityPart : IfcFacility
    {
        public IfcFacilityUsageEnum UsageType { get; set; }
    }

    public class IfcBridgePart : IfcFacilityPart
    {
        public IfcBridgePartTypeEnum? PredefinedType { get; set; }
    }

    public class IfcBuildingStorey : IfcSpatialStructureElement
    {
        public IfcLengthMeasure? Elevation { get; set; }
    }

    public abstract partial class IfcElement : IfcProduct
    {
        public IfcIdentifier? Tag { get; set; }
        /// <summary>
        /// ContainedInStructure is the only inverse kept; Xbim's IfcElement also offers inverses
        /// such as HasOpenings and FillsVoids, which this stub lacks.
        /// </summary>
        public IEnumerable<IfcRelContainedInSpatialStructure> ContainedInStructure => Model.Instances.Where<IfcRelContainedInSpatialStructure>(r => r.RelatedElements.Contains(this));
    }

    public class IfcRelContainedInSpatialStructure : IfcRelConnects
    {
        public IItemSet<IfcProduct> RelatedElements { get; } = new ItemSet<IfcProduct>();
        public IfcSpatialElement RelatingStructure { get; set; }
    }

    public class IfcRelAssociatesMaterial : IfcRelAssociates
    {
        public IfcMaterialSelect RelatingMaterial { get; set; }
    }
}

namespace Xbim.Ifc4x3.ActorResource
{
    /// <summary>Type of the site's and the building's address; its attributes are not written yet: nobody sets them.</summary>
    public class IfcPostalAddress : IfcAddress { }
}
