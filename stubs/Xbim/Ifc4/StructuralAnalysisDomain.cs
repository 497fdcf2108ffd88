// Part of the stand-in for the Xbim IFC toolkit: IFC4 StructuralAnalysisDomain (analysis model, members, connections, actions, load groups).
using Xbim.Common;
using Xbim.Ifc4.GeometricConstraintResource;
using Xbim.Ifc4.GeometryResource;
using Xbim.Ifc4.Interfaces;
using Xbim.Ifc4.Kernel;
using Xbim.Ifc4.MeasureResource;
using Xbim.Ifc4.ProductExtension;
using Xbim.Ifc4.StructuralLoadResource;

namespace Xbim.Ifc4.StructuralAnalysisDomain
{
    /// <summary>Select: IfcElement, IfcStructuralItem.</summary>
    public interface IfcStructuralActivityAssignmentSelect { }

    public class IfcStructuralAnalysisModel : IfcSystem
    {
        public IfcAnalysisModelTypeEnum PredefinedType { get; set; }
        public IfcAxis2Placement3D OrientationOf2DPlane { get; set; }
        public IOptionalItemSet<IfcStructuralLoadGroup> LoadedBy { get; } = new ItemSet<IfcStructuralLoadGroup>();
        public IOptionalItemSet<IfcStructuralResultGroup> HasResults { get; } = new ItemSet<IfcStructuralResultGroup>();
        public IfcObjectPlacement SharedPlacement { get; set; }
    }

    /// <summary>Element type of IfcStructuralAnalysisModel.HasResults; its attributes are not written yet: nobody sets them.</summary>
    public class IfcStructuralResultGroup : IfcGroup { }

    public abstract class IfcStructuralItem : IfcProduct, IfcStructuralActivityAssignmentSelect { }

    public abstract class IfcStructuralMember : IfcStructuralItem { }

    public class IfcStructuralCurveMember : IfcStructuralMember
    {
        public IfcStructuralCurveMemberTypeEnum PredefinedType { get; set; }
        public IfcDirection Axis { get; set; }
    }

    public class IfcStructuralSurfaceMember : IfcStructuralMember
    {
        public IfcStructuralSurfaceMemberTypeEnum PredefinedType { get; set; }
        public IfcPositiveLengthMeasure? Thickness { get; set; }
    }

    public abstract class IfcStructuralConnection : IfcStructuralItem
    {
        public IfcBoundaryCondition AppliedCondition { get; set; }
    }

    public class IfcStructuralPointConnection : IfcStructuralConnection
    {
        public IfcAxis2Placement3D ConditionCoordinateSystem { get; set; }
    }

    public class IfcRelConnectsStructuralMember : IfcRelConnects
    {
        public IfcStructuralMember RelatingStructuralMember { get; set; }
        public IfcStructuralConnection RelatedStructuralConnection { get; set; }
        public IfcBoundaryCondition AppliedCondition { get; set; }
        public IfcStructuralConnectionCondition AdditionalConditions { get; set; }
        public IfcLengthMeasure? SupportedLength { get; set; }
        public IfcAxis2Placement3D ConditionCoordinateSystem { get; set; }
    }

    public abstract class IfcStructuralActivity : IfcProduct
    {
        public IfcStructuralLoad AppliedLoad { get; set; }
        public IfcGlobalOrLocalEnum GlobalOrLocal { get; set; }
    }

    public abstract class IfcStructuralAction : IfcStructuralActivity
    {
        public IfcBoolean? DestabilizingLoad { get; set; }
    }

    public class IfcStructuralPointAction : IfcStructuralAction { }

    public class IfcStructuralCurveAction : IfcStructuralAction
    {
        public IfcProjectedOrTrueLengthEnum? ProjectedOrTrue { get; set; }
        public IfcStructuralCurveActivityTypeEnum PredefinedType { get; set; }
    }

    public class IfcStructuralLinearAction : IfcStructuralCurveAction { }

    public class IfcStructuralSurfaceAction : IfcStructuralAction
    {
        public IfcProjectedOrTrueLengthEnum? ProjectedOrTrue { get; set; }
        public IfcStructuralSurfaceActivityTypeEnum PredefinedType { get; set; }
    }

    public class IfcStructuralPlanarAction : IfcStructuralSurfaceAction { }

    public class IfcRelConnectsStructuralActivity : IfcRelConnects
    {
        public IfcStructuralActivityAssignmentSelect RelatingElement { get; set; }
        public IfcStructuralActivity RelatedStructuralActivity { get; set; }
    }

    public class IfcStructuralLoadGroup : IfcGroup
    {
        public IfcLoadGroupTypeEnum PredefinedType { get; set; }
        public IfcActionTypeEnum ActionType { get; set; }
        public IfcActionSourceTypeEnum ActionSource { get; set; }
        public IfcRatioMeasure? Coefficient { get; set; }
        public IfcLabel? Purpose { get; set; }
    }

    public class IfcStructuralLoadCase : IfcStructuralLoadGroup
    {
        public IOptionalItemSet<IfcRatioMeasure> SelfWeightCoefficients { get; } = new ItemSet<IfcRatioMeasure>();
    }
}
