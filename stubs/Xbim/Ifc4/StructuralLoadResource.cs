// Part of the stand-in for the Xbim IFC toolkit: IFC4 StructuralLoadResource (loads, boundary conditions, stiffness selects).
using Xbim.Common;
using Xbim.Ifc4.MeasureResource;

namespace Xbim.Ifc4.StructuralLoadResource
{
    /// <summary>Select: IfcBoolean (rigid or free), IfcLinearStiffnessMeasure (a spring).</summary>
    public interface IfcTranslationalStiffnessSelect : IExpressValueType { }

    /// <summary>Select: IfcBoolean (rigid or free), IfcRotationalStiffnessMeasure (a spring).</summary>
    public interface IfcRotationalStiffnessSelect : IExpressValueType { }

    public abstract class IfcStructuralLoad : PersistEntity
    {
        public IfcLabel? Name { get; set; }
    }

    public abstract class IfcStructuralLoadOrResult : IfcStructuralLoad { }

    public abstract class IfcStructuralLoadStatic : IfcStructuralLoadOrResult { }

    public class IfcStructuralLoadSingleForce : IfcStructuralLoadStatic
    {
        public IfcForceMeasure? ForceX { get; set; }
        public IfcForceMeasure? ForceY { get; set; }
        public IfcForceMeasure? ForceZ { get; set; }
        public IfcTorqueMeasure? MomentX { get; set; }
        public IfcTorqueMeasure? MomentY { get; set; }
        public IfcTorqueMeasure? MomentZ { get; set; }
    }

    public class IfcStructuralLoadLinearForce : IfcStructuralLoadStatic
    {
        public IfcLinearForceMeasure? LinearForceX { get; set; }
        public IfcLinearForceMeasure? LinearForceY { get; set; }
        public IfcLinearForceMeasure? LinearForceZ { get; set; }
        public IfcLinearMomentMeasure? LinearMomentX { get; set; }
        public IfcLinearMomentMeasure? LinearMomentY { get; set; }
        public IfcLinearMomentMeasure? LinearMomentZ { get; set; }
    }

    public class IfcStructuralLoadPlanarForce : IfcStructuralLoadStatic
    {
        public IfcPlanarForceMeasure? PlanarForceX { get; set; }
        public IfcPlanarForceMeasure? PlanarForceY { get; set; }
        public IfcPlanarForceMeasure? PlanarForceZ { get; set; }
    }

    /// <summary>Loads (Values) at positions along a member (Locations: a list of one length each for a curve action).</summary>
    public class IfcStructuralLoadConfiguration : IfcStructuralLoad
    {
        public IItemSet<IfcStructuralLoadOrResult> Values { get; } = new ItemSet<IfcStructuralLoadOrResult>();
        public IOptionalItemSet<IItemSet<IfcLengthMeasure>> Locations { get; } = new ItemSet<IItemSet<IfcLengthMeasure>>();
    }

    public abstract class IfcBoundaryCondition : PersistEntity
    {
        public IfcLabel? Name { get; set; }
    }

    public class IfcBoundaryNodeCondition : IfcBoundaryCondition
    {
        public IfcTranslationalStiffnessSelect TranslationalStiffnessX { get; set; }
        public IfcTranslationalStiffnessSelect TranslationalStiffnessY { get; set; }
        public IfcTranslationalStiffnessSelect TranslationalStiffnessZ { get; set; }
        public IfcRotationalStiffnessSelect RotationalStiffnessX { get; set; }
        public IfcRotationalStiffnessSelect RotationalStiffnessY { get; set; }
        public IfcRotationalStiffnessSelect RotationalStiffnessZ { get; set; }
    }

    /// <summary>Type of IfcRelConnectsStructuralMember.AdditionalConditions; its attributes and subtypes are not written yet: nobody sets them.</summary>
    public abstract class IfcStructuralConnectionCondition : PersistEntity { }
}
