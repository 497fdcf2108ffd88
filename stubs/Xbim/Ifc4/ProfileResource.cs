// Part of the stand-in for the Xbim IFC toolkit: IFC4 ProfileResource (parameterized and arbitrary profiles and their properties).
using Xbim.Common;
using Xbim.Ifc4.GeometryResource;
using Xbim.Ifc4.Interfaces;
using Xbim.Ifc4.MeasureResource;
using Xbim.Ifc4.PropertyResource;

namespace Xbim.Ifc4.ProfileResource
{
    /// <summary>
    /// Unlike Xbim, whose IfcProfileDef exposes the schema inverses HasProperties and
    /// HasExternalReference, this stub has neither, so an IfcProfileProperties that names a profile
    /// in ProfileDefinition cannot be reached from the profile itself.
    /// </summary>
    public class IfcProfileDef : PersistEntity
    {
        public IfcProfileTypeEnum ProfileType { get; set; }
        public IfcLabel? ProfileName { get; set; }
    }

    /// <summary>Type of IfcMaterialProfileSet.CompositeProfile.</summary>
    public class IfcCompositeProfileDef : IfcProfileDef
    {
        public IItemSet<IfcProfileDef> Profiles { get; } = new ItemSet<IfcProfileDef>();
        public IfcLabel? Label { get; set; }
    }

    public abstract class IfcParameterizedProfileDef : IfcProfileDef
    {
        public IfcAxis2Placement2D Position { get; set; }
    }

    public class IfcRectangleProfileDef : IfcParameterizedProfileDef
    {
        public IfcPositiveLengthMeasure XDim { get; set; }
        public IfcPositiveLengthMeasure YDim { get; set; }
    }

    public class IfcRectangleHollowProfileDef : IfcRectangleProfileDef
    {
        public IfcPositiveLengthMeasure WallThickness { get; set; }
        public IfcNonNegativeLengthMeasure? InnerFilletRadius { get; set; }
        public IfcNonNegativeLengthMeasure? OuterFilletRadius { get; set; }
    }

    public class IfcIShapeProfileDef : IfcParameterizedProfileDef
    {
        public IfcPositiveLengthMeasure OverallWidth { get; set; }
        public IfcPositiveLengthMeasure OverallDepth { get; set; }
        public IfcPositiveLengthMeasure WebThickness { get; set; }
        public IfcPositiveLengthMeasure FlangeThickness { get; set; }
        public IfcNonNegativeLengthMeasure? FilletRadius { get; set; }
        public IfcNonNegativeLengthMeasure? FlangeEdgeRadius { get; set; }
        public IfcPlaneAngleMeasure? FlangeSlope { get; set; }
    }

    public class IfcLShapeProfileDef : IfcParameterizedProfileDef
    {
        public IfcPositiveLengthMeasure Depth { get; set; }
        public IfcPositiveLengthMeasure? Width { get; set; }
        public IfcPositiveLengthMeasure Thickness { get; set; }
        public IfcNonNegativeLengthMeasure? FilletRadius { get; set; }
        public IfcNonNegativeLengthMeasure? EdgeRadius { get; set; }
        public IfcPlaneAngleMeasure? LegSlope { get; set; }
    }

    public class IfcCircleProfileDef : IfcParameterizedProfileDef
    {
        public IfcPositiveLengthMeasure Radius { get; set; }
    }

    public class IfcCircleHollowProfileDef : IfcCircleProfileDef
    {
        public IfcPositiveLengthMeasure WallThickness { get; set; }
    }

    /// <summary>In IFC4 a sibling of IfcIShapeProfileDef, not a subtype.</summary>
    public class IfcAsymmetricIShapeProfileDef : IfcParameterizedProfileDef
    {
        public IfcPositiveLengthMeasure BottomFlangeWidth { get; set; }
        public IfcPositiveLengthMeasure OverallDepth { get; set; }
        public IfcPositiveLengthMeasure WebThickness { get; set; }
        public IfcPositiveLengthMeasure BottomFlangeThickness { get; set; }
        public IfcNonNegativeLengthMeasure? BottomFlangeFilletRadius { get; set; }
        public IfcPositiveLengthMeasure TopFlangeWidth { get; set; }
        public IfcPositiveLengthMeasure? TopFlangeThickness { get; set; }
        public IfcNonNegativeLengthMeasure? TopFlangeFilletRadius { get; set; }
        public IfcNonNegativeLengthMeasure? BottomFlangeEdgeRadius { get; set; }
        public IfcPlaneAngleMeasure? BottomFlangeSlope { get; set; }
        public IfcNonNegativeLengthMeasure? TopFlangeEdgeRadius { get; set; }
        public IfcPlaneAngleMeasure? TopFlangeSlope { get; set; }
    }

    public class IfcArbitraryClosedProfileDef : IfcProfileDef
    {
        public IfcCurve OuterCurve { get; set; }
    }

    public class IfcArbitraryProfileDefWithVoids : IfcArbitraryClosedProfileDef
    {
        public IItemSet<IfcCurve> InnerCurves { get; } = new ItemSet<IfcCurve>();
    }

    public class IfcProfileProperties : IfcExtendedProperties
    {
        public IfcProfileDef ProfileDefinition { get; set; }
    }
}
