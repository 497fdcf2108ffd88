// Part of the stand-in for the Xbim IFC toolkit: IFC4 ProfileResource (parameterized profiles and their properties).
using Xbim.Common;
using Xbim.Ifc4.GeometryResource;
using Xbim.Ifc4.Interfaces;
using Xbim.Ifc4.MeasureResource;
using Xbim.Ifc4.PropertyResource;

namespace Xbim.Ifc4.ProfileResource
{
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

    public class IfcProfileProperties : IfcExtendedProperties
    {
        public IfcProfileDef ProfileDefinition { get; set; }
    }
}
