// Part of the stand-in for the Xbim IFC toolkit: IFC4 MeasureResource value types and value selects, and the units.
// Same pattern and the same string-comparison choice as Ifc4x3/MeasureResource.cs (see the comment there).
using System.Globalization;
using Xbim.Common;
using Xbim.Ifc4.Interfaces;
using Xbim.Ifc4.StructuralLoadResource;

namespace Xbim.Ifc4.MeasureResource
{
    public interface IfcValue : IExpressValueType { }
    public interface IfcSimpleValue : IfcValue { }
    public interface IfcMeasureValue : IfcValue { }
    public interface IfcDerivedMeasureValue : IfcValue { }

    public readonly struct IfcLabel : IfcSimpleValue
    {
        public string Value { get; }
        object IExpressValueType.Value => Value;
        public IfcLabel(string value) { Value = value; }
        public static implicit operator IfcLabel(string value) => new IfcLabel(value);
        public static implicit operator string(IfcLabel v) => v.Value;
        public static bool operator ==(IfcLabel a, IfcLabel b) => a.Value == b.Value;
        public static bool operator !=(IfcLabel a, IfcLabel b) => a.Value != b.Value;
        public override bool Equals(object o) => o is IfcLabel v ? v.Value == Value : o is string s && s == Value;
        public override int GetHashCode() => Value?.GetHashCode() ?? 0;
        public override string ToString() => Value ?? "";
    }

    /// <summary>
    /// Xbim's IfcText converts implicitly back to string and has == and !=; this stub has neither,
    /// so compare through Equals or Value.
    /// </summary>
    public readonly struct IfcText : IfcSimpleValue
    {
        public string Value { get; }
        object IExpressValueType.Value => Value;
        public IfcText(string value) { Value = value; }
        public static implicit operator IfcText(string value) => new IfcText(value);
        public override bool Equals(object o) => o is IfcText v ? v.Value == Value : o is string s && s == Value;
        public override int GetHashCode() => Value?.GetHashCode() ?? 0;
        public override string ToString() => Value ?? "";
    }

    public readonly struct IfcIdentifier : IfcSimpleValue
    {
        public string Value { get; }
        object IExpressValueType.Value => Value;
        public IfcIdentifier(string value) { Value = value; }
        public static implicit operator IfcIdentifier(string value) => new IfcIdentifier(value);
        public static implicit operator string(IfcIdentifier v) => v.Value;
        public static bool operator ==(IfcIdentifier a, IfcIdentifier b) => a.Value == b.Value;
        public static bool operator !=(IfcIdentifier a, IfcIdentifier b) => a.Value != b.Value;
        public override bool Equals(object o) => o is IfcIdentifier v ? v.Value == Value : o is string s && s == Value;
        public override int GetHashCode() => Value?.GetHashCode() ?? 0;
        public override string ToString() => Value ?? "";
    }

    /// <summary>
    /// Xbim's IfcReal also defines == and !=; here only Equals compares two values.
    /// </summary>
    public readonly struct IfcReal : IfcSimpleValue
    {
        public double Value { get; }
        object IExpressValueType.Value => Value;
        public IfcReal(double value) { Value = value; }
        public static implicit operator IfcReal(double value) => new IfcReal(value);
        public static implicit operator double(IfcReal v) => v.Value;
        public override bool Equals(object o) => o is IfcReal v && v.Value == Value;
        public override int GetHashCode() => Value.GetHashCode();
        public override string ToString() => Value.ToString(CultureInfo.InvariantCulture);
    }

    public readonly struct IfcLengthMeasure : IfcMeasureValue
    {
        public double Value { get; }
        object IExpressValueType.Value => Value;
        public IfcLengthMeasure(double value) { Value = value; }
        public static implicit operator IfcLengthMeasure(double value) => new IfcLengthMeasure(value);
        public static implicit operator double(IfcLengthMeasure v) => v.Value;
        public override bool Equals(object o) => o is IfcLengthMeasure v && v.Value == Value;
        public override int GetHashCode() => Value.GetHashCode();
        public override string ToString() => Value.ToString(CultureInfo.InvariantCulture);
    }

    public readonly struct IfcPositiveLengthMeasure : IfcMeasureValue
    {
        public double Value { get; }
        object IExpressValueType.Value => Value;
        public IfcPositiveLengthMeasure(double value) { Value = value; }
        public static implicit operator IfcPositiveLengthMeasure(double value) => new IfcPositiveLengthMeasure(value);
        public static implicit operator double(IfcPositiveLengthMeasure v) => v.Value;
        public override bool Equals(object o) => o is IfcPositiveLengthMeasure v && v.Value == Value;
        public override int GetHashCode() => Value.GetHashCode();
        public override string ToString() => Value.ToString(CultureInfo.InvariantCulture);
    }

    /// <summary>
    /// Xbim's measure types convert implicitly to and from double; this stub has neither
    /// conversion, so use the constructor and read Value.
    /// </summary>
    public readonly struct IfcPlaneAngleMeasure : IfcMeasureValue
    {
        public double Value { get; }
        object IExpressValueType.Value => Value;
        public IfcPlaneAngleMeasure(double value) { Value = value; }
        public override bool Equals(object o) => o is IfcPlaneAngleMeasure v && v.Value == Value;
        public override int GetHashCode() => Value.GetHashCode();
        public override string ToString() => Value.ToString(CultureInfo.InvariantCulture);
    }

    /// <summary>
    /// Only the conversion to double exists here; Xbim also turns a double into an IfcRatioMeasure
    /// implicitly.
    /// </summary>
    public readonly struct IfcRatioMeasure : IfcMeasureValue
    {
        public double Value { get; }
        object IExpressValueType.Value => Value;
        public IfcRatioMeasure(double value) { Value = value; }
        public static implicit operator double(IfcRatioMeasure v) => v.Value;
        public override bool Equals(object o) => o is IfcRatioMeasure v && v.Value == Value;
        public override int GetHashCode() => Value.GetHashCode();
        public override string ToString() => Value.ToString(CultureInfo.InvariantCulture);
    }

    /// <summary>
    /// Xbim's IfcInteger converts implicitly to and from long; this stub has no conversion, so use
    /// the constructor and Value.
    /// </summary>
    public readonly struct IfcInteger : IfcSimpleValue
    {
        public long Value { get; }
        object IExpressValueType.Value => Value;
        public IfcInteger(long value) { Value = value; }
        public override bool Equals(object o) => o is IfcInteger v && v.Value == Value;
        public override int GetHashCode() => Value.GetHashCode();
        public override string ToString() => Value.ToString(CultureInfo.InvariantCulture);
    }

    /// <summary>Not in a value select; used by IfcGeometricRepresentationContext.CoordinateSpaceDimension.</summary>
    public readonly struct IfcDimensionCount : IExpressValueType
    {
        public long Value { get; }
        object IExpressValueType.Value => Value;
        public IfcDimensionCount(long value) { Value = value; }
        /// <summary>
        /// Only long to IfcDimensionCount converts here; Xbim also converts it back to long.
        /// </summary>
        public static implicit operator IfcDimensionCount(long value) => new IfcDimensionCount(value);
        public override bool Equals(object o) => o is IfcDimensionCount v && v.Value == Value;
        public override int GetHashCode() => Value.GetHashCode();
        public override string ToString() => Value.ToString(CultureInfo.InvariantCulture);
    }

    public readonly struct IfcBoolean : IfcSimpleValue, IfcTranslationalStiffnessSelect, IfcRotationalStiffnessSelect
    {
        public bool Value { get; }
        object IExpressValueType.Value => Value;
        public IfcBoolean(bool value) { Value = value; }
        public static implicit operator IfcBoolean(bool value) => new IfcBoolean(value);
        public static implicit operator bool(IfcBoolean v) => v.Value;
        public override bool Equals(object o) => o is IfcBoolean v && v.Value == Value;
        public override int GetHashCode() => Value.GetHashCode();
        public override string ToString() => Value ? "true" : "false";
    }

    /// <summary>
    /// This type and the seven after it (down to IfcSectionModulusMeasure) have no implicit
    /// conversion to or from double, unlike Xbim's. A plain double assigned to such a property does
    /// not compile against this stub; wrap it with the constructor.
    /// </summary>
    public readonly struct IfcAreaMeasure : IfcMeasureValue
    {
        public double Value { get; }
        object IExpressValueType.Value => Value;
        public IfcAreaMeasure(double value) { Value = value; }
        public override bool Equals(object o) => o is IfcAreaMeasure v && v.Value == Value;
        public override int GetHashCode() => Value.GetHashCode();
        public override string ToString() => Value.ToString(CultureInfo.InvariantCulture);
    }

    public readonly struct IfcPositiveRatioMeasure : IfcMeasureValue
    {
        public double Value { get; }
        object IExpressValueType.Value => Value;
        public IfcPositiveRatioMeasure(double value) { Value = value; }
        public override bool Equals(object o) => o is IfcPositiveRatioMeasure v && v.Value == Value;
        public override int GetHashCode() => Value.GetHashCode();
        public override string ToString() => Value.ToString(CultureInfo.InvariantCulture);
    }

    public readonly struct IfcNonNegativeLengthMeasure : IfcMeasureValue
    {
        public double Value { get; }
        object IExpressValueType.Value => Value;
        public IfcNonNegativeLengthMeasure(double value) { Value = value; }
        public override bool Equals(object o) => o is IfcNonNegativeLengthMeasure v && v.Value == Value;
        public override int GetHashCode() => Value.GetHashCode();
        public override string ToString() => Value.ToString(CultureInfo.InvariantCulture);
    }

    public readonly struct IfcPressureMeasure : IfcDerivedMeasureValue
    {
        public double Value { get; }
        object IExpressValueType.Value => Value;
        public IfcPressureMeasure(double value) { Value = value; }
        public override bool Equals(object o) => o is IfcPressureMeasure v && v.Value == Value;
        public override int GetHashCode() => Value.GetHashCode();
        public override string ToString() => Value.ToString(CultureInfo.InvariantCulture);
    }

    public readonly struct IfcMassDensityMeasure : IfcDerivedMeasureValue
    {
        public double Value { get; }
        object IExpressValueType.Value => Value;
        public IfcMassDensityMeasure(double value) { Value = value; }
        public override bool Equals(object o) => o is IfcMassDensityMeasure v && v.Value == Value;
        public override int GetHashCode() => Value.GetHashCode();
        public override string ToString() => Value.ToString(CultureInfo.InvariantCulture);
    }

    public readonly struct IfcThermalExpansionCoefficientMeasure : IfcDerivedMeasureValue
    {
        public double Value { get; }
        object IExpressValueType.Value => Value;
        public IfcThermalExpansionCoefficientMeasure(double value) { Value = value; }
        public override bool Equals(object o) => o is IfcThermalExpansionCoefficientMeasure v && v.Value == Value;
        public override int GetHashCode() => Value.GetHashCode();
        public override string ToString() => Value.ToString(CultureInfo.InvariantCulture);
    }

    public readonly struct IfcMomentOfInertiaMeasure : IfcDerivedMeasureValue
    {
        public double Value { get; }
        object IExpressValueType.Value => Value;
        public IfcMomentOfInertiaMeasure(double value) { Value = value; }
        public override bool Equals(object o) => o is IfcMomentOfInertiaMeasure v && v.Value == Value;
        public override int GetHashCode() => Value.GetHashCode();
        public override string ToString() => Value.ToString(CultureInfo.InvariantCulture);
    }

    public readonly struct IfcSectionModulusMeasure : IfcDerivedMeasureValue
    {
        public double Value { get; }
        object IExpressValueType.Value => Value;
        public IfcSectionModulusMeasure(double value) { Value = value; }
        public override bool Equals(object o) => o is IfcSectionModulusMeasure v && v.Value == Value;
        public override int GetHashCode() => Value.GetHashCode();
        public override string ToString() => Value.ToString(CultureInfo.InvariantCulture);
    }

    /// <summary>
    /// The force and moment types from here to IfcLinearMomentMeasure convert both ways, as Xbim's
    /// do, but lack the == and != that Xbim defines.
    /// </summary>
    public readonly struct IfcForceMeasure : IfcDerivedMeasureValue
    {
        public double Value { get; }
        object IExpressValueType.Value => Value;
        public IfcForceMeasure(double value) { Value = value; }
        public static implicit operator IfcForceMeasure(double value) => new IfcForceMeasure(value);
        public static implicit operator double(IfcForceMeasure v) => v.Value;
        public override bool Equals(object o) => o is IfcForceMeasure v && v.Value == Value;
        public override int GetHashCode() => Value.GetHashCode();
        public override string ToString() => Value.ToString(CultureInfo.InvariantCulture);
    }

    public readonly struct IfcTorqueMeasure : IfcDerivedMeasureValue
    {
        public double Value { get; }
        object IExpressValueType.Value => Value;
        public IfcTorqueMeasure(double value) { Value = value; }
        public static implicit operator IfcTorqueMeasure(double value) => new IfcTorqueMeasure(value);
        public static implicit operator double(IfcTorqueMeasure v) => v.Value;
        public override bool Equals(object o) => o is IfcTorqueMeasure v && v.Value == Value;
        public override int GetHashCode() => Value.GetHashCode();
        public override string ToString() => Value.ToString(CultureInfo.InvariantCulture);
    }

    public readonly struct IfcPlanarForceMeasure : IfcDerivedMeasureValue
    {
        public double Value { get; }
        object IExpressValueType.Value => Value;
        public IfcPlanarForceMeasure(double value) { Value = value; }
        public static implicit operator IfcPlanarForceMeasure(double value) => new IfcPlanarForceMeasure(value);
        public static implicit operator double(IfcPlanarForceMeasure v) => v.Value;
        public override bool Equals(object o) => o is IfcPlanarForceMeasure v && v.Value == Value;
        public override int GetHashCode() => Value.GetHashCode();
        public override string ToString() => Value.ToString(CultureInfo.InvariantCulture);
    }

    public readonly struct IfcLinearForceMeasure : IfcDerivedMeasureValue
    {
        public double Value { get; }
        object IExpressValueType.Value => Value;
        public IfcLinearForceMeasure(double value) { Value = value; }
        public static implicit operator IfcLinearForceMeasure(double value) => new IfcLinearForceMeasure(value);
        public static implicit operator double(IfcLinearForceMeasure v) => v.Value;
        public override bool Equals(object o) => o is IfcLinearForceMeasure v && v.Value == Value;
        public override int GetHashCode() => Value.GetHashCode();
        public override string ToString() => Value.ToString(CultureInfo.InvariantCulture);
    }

    public readonly struct IfcLinearMomentMeasure : IfcDerivedMeasureValue
    {
        public double Value { get; }
        object IExpressValueType.Value => Value;
        public IfcLinearMomentMeasure(double value) { Value = value; }
        public static implicit operator IfcLinearMomentMeasure(double value) => new IfcLinearMomentMeasure(value);
        public static implicit operator double(IfcLinearMomentMeasure v) => v.Value;
        public override bool Equals(object o) => o is IfcLinearMomentMeasure v && v.Value == Value;
        public override int GetHashCode() => Value.GetHashCode();
        public override string ToString() => Value.ToString(CultureInfo.InvariantCulture);
    }

    /// <summary>
    /// Only the conversion to double exists here; Xbim also converts a double into this type
    /// implicitly.
    /// </summary>
    public readonly struct IfcLinearStiffnessMeasure : IfcDerivedMeasureValue, IfcTranslationalStiffnessSelect
    {
        public double Value { get; }
        object IExpressValueType.Value => Value;
        public IfcLinearStiffnessMeasure(double value) { Value = value; }
        public static implicit operator double(IfcLinearStiffnessMeasure v) => v.Value;
        public override bool Equals(object o) => o is IfcLinearStiffnessMeasure v && v.Value == Value;
        public override int GetHashCode() => Value.GetHashCode();
        public override string ToString() => Value.ToString(CultureInfo.InvariantCulture);
    }

    /// <summary>
    /// As with IfcLinearStiffnessMeasure, a double does not convert into this type here, unlike
    /// Xbim; use the constructor.
    /// </summary>
    public readonly struct IfcRotationalStiffnessMeasure : IfcDerivedMeasureValue, IfcRotationalStiffnessSelect
    {
        public double Value { get; }
        object IExpressValueType.Value => Value;
        public IfcRotationalStiffnessMeasure(double value) { Value = value; }
        public static implicit operator double(IfcRotationalStiffnessMeasure v) => v.Value;
        public override bool Equals(object o) => o is IfcRotationalStiffnessMeasure v && v.Value == Value;
        public override int GetHashCode() => Value.GetHashCode();
        public override string ToString() => Value.ToString(CultureInfo.InvariantCulture);
    }

    /// <summary>Select: IfcDerivedUnit, IfcMonetaryUnit, IfcNamedUnit.</summary>
    public interface IfcUnit { }

    public class IfcUnitAssignment : PersistEntity
    {
        public IItemSet<IfcUnit> Units { get; } = new ItemSet<IfcUnit>();
    }

    public abstract class IfcNamedUnit : PersistEntity, IfcUnit
    {
        public virtual IfcDimensionalExponents Dimensions { get; set; }
        public IfcUnitEnum UnitType { get; set; }
    }

    public class IfcSIUnit : IfcNamedUnit
    {
        public override IfcDimensionalExponents Dimensions => null; // DERIVED from Name; the exponents are not modelled
        public IfcSIPrefix? Prefix { get; set; }
        public IfcSIUnitName Name { get; set; }
    }

    /// <summary>Type of IfcNamedUnit.Dimensions; its attributes (the seven exponents) are not written yet: nobody sets them.</summary>
    public class IfcDimensionalExponents : PersistEntity { }

    public class IfcDerivedUnit : PersistEntity, IfcUnit
    {
        public IItemSet<IfcDerivedUnitElement> Elements { get; } = new ItemSet<IfcDerivedUnitElement>();
        public IfcDerivedUnitEnum UnitType { get; set; }
        public IfcLabel? UserDefinedType { get; set; }
    }

    public class IfcDerivedUnitElement : PersistEntity
    {
        public IfcNamedUnit Unit { get; set; }
        public long Exponent { get; set; }
    }
}
