// Part of the stand-in for the Xbim IFC toolkit: IFC4.3 RepresentationResource, the sub-context and the styled material
// representation the Models components make.
using Xbim.Ifc4x3.GeometryResource;
using Xbim.Ifc4x3.MaterialResource;
using Xbim.Ifc4x3.MeasureResource;

namespace Xbim.Ifc4x3.RepresentationResource
{
    public enum IfcGeometricProjectionEnum
    {
        GRAPH_VIEW, SKETCH_VIEW, MODEL_VIEW, PLAN_VIEW, REFLECTED_PLAN_VIEW, SECTION_VIEW, ELEVATION_VIEW, USERDEFINED, NOTDEFINED
    }

    /// <summary>The inherited context attributes are DERIVED here from the parent context.</summary>
    public class IfcGeometricRepresentationSubContext : IfcGeometricRepresentationContext
    {
        public override IfcDimensionCount CoordinateSpaceDimension => ParentContext?.CoordinateSpaceDimension ?? default;
        public override IfcReal? Precision => ParentContext?.Precision;
        public override IfcAxis2Placement WorldCoordinateSystem => ParentContext?.WorldCoordinateSystem;
        public override IfcDirection TrueNorth => ParentContext?.TrueNorth;
        public IfcGeometricRepresentationContext ParentContext { get; set; }
        public IfcPositiveRatioMeasure? TargetScale { get; set; }
        public IfcGeometricProjectionEnum TargetView { get; set; }
        public IfcLabel? UserDefinedTargetView { get; set; }
    }

    public abstract class IfcStyleModel : IfcRepresentation { }

    public class IfcStyledRepresentation : IfcStyleModel { }

    public class IfcMaterialDefinitionRepresentation : IfcProductRepresentation
    {
        public IfcMaterial RepresentedMaterial { get; set; }
    }
}
