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

    public readonly struct IfcText : IfcSimpleValue
    {
        public string Value { get; }
        object IExpressValueType.Value => Value;
        public IfcText(string value) { Value = value; }
        public static implicit operator IfcText(string value) => new IfcText(value);
        public static implicit operator string(IfcText v) => v.Value;
        public static bool operator ==(IfcText a, IfcText b) => a.Value == b.Value;
        public static bool operator !=(IfcText a, IfcText b) => a.Value != b.Value;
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

    public readonly struct IfcReal : IfcSimpleValue
    {
        public double Value { get; }
        object IExpressValueType.Value => Value;
        public IfcReal(double value) { Value = value; }
        public static implicit operator IfcReal(double value) => new IfcReal(value);
        public static implicit operator double(IfcReal v) => v.Value;
        public static bool operator ==(IfcReal a, IfcReal b) => a.Value == b.Value;
        public static bool operator !=(IfcReal a, IfcReal b) => a.Value != b.Value;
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
        public static bool operator ==(IfcLengthMeasure a, IfcLengthMeasure b) => a.Value == b.Value;
        public static bool operator !=(IfcLengthMeasure a, IfcLengthMeasure b) => a.Value != b.Value;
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
        public static bool operator ==(IfcPositiveLengthMeasure a, IfcPositiveLengthMeasure b) => a.Value == b.Value;
        public static bool operator !=(IfcPositiveLengthMeasure a, IfcPositiveLengthMeasure b) => a.Value != b.Value;
        public override bool Equals(object o) => o is IfcPositiveLengthMeasure v && v.Value == Value;
        public override int GetHashCode() => Value.GetHashCode();
        public override string ToString() => Value.ToString(CultureInfo.InvariantCulture);
    }

    public readonly struct IfcParameterValue : IfcMeasureValue
    {
        public double Value { get; }
        object IExpressValueType.Value => Value;
        public IfcParameterValue(double value) { Value = value; }
        public static implicit operator IfcParameterValue(double value) => new IfcParameterValue(value);
        public static implicit operator double(IfcParameterValue v) => v.Value;
        public static bool operator ==(IfcParameterValue a, IfcParameterValue b) => a.Value == b.Value;
        public static bool operator !=(IfcParameterValue a, IfcParameterValue b) => a.Value != b.Value;
        public override bool Equals(object o) => o is IfcParameterValue v && v.Value == Value;
        public override int GetHashCode() => Value.GetHashCode();
        public override string ToString() => Value.ToString(CultureInfo.InvariantCulture);
    }

    public readonly struct IfcPlaneAngleMeasure : IfcMeasureValue
    {
        public double Value { get; }
        object IExpressValueType.Value => Value;
        public IfcPlaneAngleMeasure(double value) { Value = value; }
        public static implicit operator IfcPlaneAngleMeasure(double value) => new IfcPlaneAngleMeasure(value);
        public static implicit operator double(IfcPlaneAngleMeasure v) => v.Value;
        public static bool operator ==(IfcPlaneAngleMeasure a, IfcPlaneAngleMeasure b) => a.Value == b.Value;
        public static bool operator !=(IfcPlaneAngleMeasure a, IfcPlaneAngleMeasure b) => a.Value != b.Value;
        public override bool Equals(object o) => o is IfcPlaneAngleMeasure v && v.Value == Value;
        public override int GetHashCode() => Value.GetHashCode();
        public override string ToString() => Value.ToString(CultureInfo.InvariantCulture);
    }

    public readonly struct IfcRatioMeasure : IfcMeasureValue
    {
        public double Value { get; }
        object IExpressValueType.Value => Value;
        public IfcRatioMeasure(double value) { Value = value; }
        public static implicit operator IfcRatioMeasure(double value) => new IfcRatioMeasure(value);
        public static implicit operator double(IfcRatioMeasure v) => v.Value;
        public static bool operator ==(IfcRatioMeasure a, IfcRatioMeasure b) => a.Value == b.Value;
        public static bool operator !=(IfcRatioMeasure a, IfcRatioMeasure b) => a.Value != b.Value;
        public override bool Equals(object o) => o is IfcRatioMeasure v && v.Value == Value;
        public override int GetHashCode() => Value.GetHashCode();
        public override string ToString() => Value.ToString(CultureInfo.InvariantCulture);
    }

    public readonly struct IfcInteger : IfcSimpleValue
    {
        public long Value { get; }
        object IExpressValueType.Value => Value;
        public IfcInteger(long value) { Value = value; }
        public static implicit operator IfcInteger(long value) => new IfcInteger(value);
        public static implicit operator long(IfcInteger v) => v.Value;
        public static bool operator ==(IfcInteger a, IfcInteger b) => a.Value == b.Value;
        public static bool operator !=(IfcInteger a, IfcInteger b) => a.Value != b.Value;
        public override bool Equals(object o) => o is IfcInteger v && v.Value == Value;
        public override int GetHashCode() => Value.GetHashCode();
        public override string ToString() => Value.ToString(CultureInfo.InvariantCulture);
    }

    public readonly struct IfcPositiveInteger : IfcSimpleValue
    {
        public long Value { get; }
        object IExpressValueType.Value => Value;
        public IfcPositiveInteger(long value) { Value = value; }
        public static implicit operator IfcPositiveInteger(long value) => new IfcPositiveInteger(value);
        public static implicit operator long(IfcPositiveInteger v) => v.Value;
        public static bool operator ==(IfcPositiveInteger a, IfcPositiveInteger b) => a.Value == b.Value;
        public static bool operator !=(IfcPositiveInteger a, IfcPositiveInteger b) => a.Value != b.Value;
        public override bool Equals(object o) => o is IfcPositiveInteger v && v.Value == Value;
        public override int GetHashCode() => Value.GetHashCode();
        public override string ToString() => Value.ToString(CultureInfo.InvariantCulture);
    }

    /// <summary>Not in a value select; used by IfcGeometricRepresentationContext.CoordinateSpaceDimension.</summary>
    public readonly struct IfcDimensionCount : IExpressValueType
    {
        public long Value { get; }
        object IExpressValueType.Value => Value;
        public IfcDimensionCount(long value) { Value = value; }
        public static implicit operator IfcDimensionCount(long value) => new IfcDimensionCount(value);
        public static implicit operator long(IfcDimensionCount v) => v.Value;
        public static bool operator ==(IfcDimensionCount a, IfcDimensionCount b) => a.Value == b.Value;
        public static bool operator !=(IfcDimensionCount a, IfcDimensionCount b) => a.Value != b.Value;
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
        public static bool operator ==(IfcBoolean a, IfcBoolean b) => a.Value == b.Value;
        public static bool operator !=(IfcBoolean a, IfcBoolean b) => a.Value != b.Value;
        public override bool Equals(object o) => o is IfcBoolean v && v.Value == Value;
        public override int GetHashCode() => Value.GetHashCode();
        public override string ToString() => Value ? "true" : "false";
    }

    /// <summary>TRUE, FALSE or UNKNOWN (null; written .U.).</summary>
    public readonly struct IfcLogical : IfcSimpleValue
    {
        public bool? Value { get; }
        object IExpressValueType.Value => Value;
        public IfcLogical(bool? value) { Value = value; }
        public static implicit operator IfcLogical(bool? value) => new IfcLogical(value);
        public static implicit operator bool?(IfcLogical v) => v.Value;
        public static bool operator ==(IfcLogical a, IfcLogical b) => a.Value == b.Value;
        public static bool operator !=(IfcLogical a, IfcLogical b) => a.Value != b.Value;
        public override bool Equals(object o) => o is IfcLogical v && v.Value == Value;
        public override int GetHashCode() => Value.GetHashCode();
        public override string ToString() => Value == null ? "unknown" : Value.Value ? "true" : "false";
    }

    public readonly struct IfcAreaMeasure : IfcMeasureValue
    {
        public double Value { get; }
        object IExpressValueType.Value => Value;
        public IfcAreaMeasure(double value) { Value = value; }
        public static implicit operator IfcAreaMeasure(double value) => new IfcAreaMeasure(value);
        public static implicit operator double(IfcAreaMeasure v) => v.Value;
        public static bool operator ==(IfcAreaMeasure a, IfcAreaMeasure b) => a.Value == b.Value;
        public static bool operator !=(IfcAreaMeasure a, IfcAreaMeasure b) => a.Value != b.Value;
        public override bool Equals(object o) => o is IfcAreaMeasure v && v.Value == Value;
        public override int GetHashCode() => Value.GetHashCode();
        public override string ToString() => Value.ToString(CultureInfo.InvariantCulture);
    }

    public readonly struct IfcPositiveRatioMeasure : IfcMeasureValue
    {
        public double Value { get; }
        object IExpressValueType.Value => Value;
        public IfcPositiveRatioMeasure(double value) { Value = value; }
        public static implicit operator IfcPositiveRatioMeasure(double value) => new IfcPositiveRatioMeasure(value);
        public static implicit operator double(IfcPositiveRatioMeasure v) => v.Value;
        public static bool operator ==(IfcPositiveRatioMeasure a, IfcPositiveRatioMeasure b) => a.Value == b.Value;
        public static bool operator !=(IfcPositiveRatioMeasure a, IfcPositiveRatioMeasure b) => a.Value != b.Value;
        public override bool Equals(object o) => o is IfcPositiveRatioMeasure v && v.Value == Value;
        public override int GetHashCode() => Value.GetHashCode();
        public override string ToString() => Value.ToString(CultureInfo.InvariantCulture);
    }

    public readonly struct IfcNonNegativeLengthMeasure : IfcMeasureValue
    {
        public double Value { get; }
        object IExpressValueType.Value => Value;
        public IfcNonNegativeLengthMeasure(double value) { Value = value; }
        public static implicit operator IfcNonNegativeLengthMeasure(double value) => new IfcNonNegativeLengthMeasure(value);
        public static implicit operator double(IfcNonNegativeLengthMeasure v) => v.Value;
        public static bool operator ==(IfcNonNegativeLengthMeasure a, IfcNonNegativeLengthMeasure b) => a.Value == b.Value;
        public static bool operator !=(IfcNonNegativeLengthMeasure a, IfcNonNegativeLengthMeasure b) => a.Value != b.Value;
        public override bool Equals(object o) => o is IfcNonNegativeLengthMeasure v && v.Value == Value;
        public override int GetHashCode() => Value.GetHashCode();
        public override string ToString() => Value.ToString(CultureInfo.InvariantCulture);
    }

    public readonly struct IfcPressureMeasure : IfcDerivedMeasureValue
    {
        public double Value { get; }
        object IExpressValueType.Value => Value;
        public IfcPressureMeasure(double value) { Value = value; }
        public static implicit operator IfcPressureMeasure(double value) => new IfcPressureMeasure(value);
        public static implicit operator double(IfcPressureMeasure v) => v.Value;
        public static bool operator ==(IfcPressureMeasure a, IfcPressureMeasure b) => a.Value == b.Value;
        public static bool operator !=(IfcPressureMeasure a, IfcPressureMeasure b) => a.Value != b.Value;
        public override bool Equals(object o) => o is IfcPressureMeasure v && v.Value == Value;
        public override int GetHashCode() => Value.GetHashCode();
        public override string ToString() => Value.ToString(CultureInfo.InvariantCulture);
    }

    public readonly struct IfcMassDensityMeasure : IfcDerivedMeasureValue
    {
        public double Value { get; }
        object IExpressValueType.Value => Value;
        public IfcMassDensityMeasure(double value) { Value = value; }
        public static implicit operator IfcMassDensityMeasure(double value) => new IfcMassDensityMeasure(value);
        public static implicit operator double(IfcMassDensityMeasure v) => v.Value;
        public static bool operator ==(IfcMassDensityMeasure a, IfcMassDensityMeasure b) => a.Value == b.Value;
        public static bool operator !=(IfcMassDensityMeasure a, IfcMassDensityMeasure b) => a.Value != b.Value;
        public override bool Equals(object o) => o is IfcMassDensityMeasure v && v.Value == Value;
        public override int GetHashCode() => Value.GetHashCode();
        public override string ToString() => Value.ToString(CultureInfo.InvariantCulture);
    }

    public readonly struct IfcThermalExpansionCoefficientMeasure : IfcDerivedMeasureValue
    {
        public double Value { get; }
        object IExpressValueType.Value => Value;
        public IfcThermalExpansionCoefficientMeasure(double value) { Value = value; }
        public static implicit operator IfcThermalExpansionCoefficientMeasure(double value) => new IfcThermalExpansionCoefficientMeasure(value);
        public static implicit operator double(IfcThermalExpansionCoefficientMeasure v) => v.Value;
        public static bool operator ==(IfcThermalExpansionCoefficientMeasure a, IfcThermalExpansionCoefficientMeasure b) => a.Value == b.Value;
        public static bool operator !=(IfcThermalExpansionCoefficientMeasure a, IfcThermalExpansionCoefficientMeasure b) => a.Value != b.Value;
        public override bool Equals(object o) => o is IfcThermalExpansionCoefficientMeasure v && v.Value == Value;
        public override int GetHashCode() => Value.GetHashCode();
        public override string ToString() => Value.ToString(CultureInfo.InvariantCulture);
    }

    public readonly struct IfcMomentOfInertiaMeasure : IfcDerivedMeasureValue
    {
        public double Value { get; }
        object IExpressValueType.Value => Value;
        public IfcMomentOfInertiaMeasure(double value) { Value = value; }
        public static implicit operator IfcMomentOfInertiaMeasure(double value) => new IfcMomentOfInertiaMeasure(value);
        public static implicit operator double(IfcMomentOfInertiaMeasure v) => v.Value;
        public static bool operator ==(IfcMomentOfInertiaMeasure a, IfcMomentOfInertiaMeasure b) => a.Value == b.Value;
        public static bool operator !=(IfcMomentOfInertiaMeasure a, IfcMomentOfInertiaMeasure b) => a.Value != b.Value;
        public override bool Equals(object o) => o is IfcMomentOfInertiaMeasure v && v.Value == Value;
        public override int GetHashCode() => Value.GetHashCode();
        public override string ToString() => Value.ToString(CultureInfo.InvariantCulture);
    }

    public readonly struct IfcSectionModulusMeasure : IfcDerivedMeasureValue
    {
        public double Value { get; }
        object IExpressValueType.Value => Value;
        public IfcSectionModulusMeasure(double value) { Value = value; }
        public static implicit operator IfcSectionModulusMeasure(double value) => new IfcSectionModulusMeasure(value);
        public static implicit operator double(IfcSectionModulusMeasure v) => v.Value;
        public static bool operator ==(IfcSectionModulusMeasure a, IfcSectionModulusMeasure b) => a.Value == b.Value;
        public static bool operator !=(IfcSectionModulusMeasure a, IfcSectionModulusMeasure b) => a.Value != b.Value;
        public override bool Equals(object o) => o is IfcSectionModulusMeasure v && v.Value == Value;
        public override int GetHashCode() => Value.GetHashCode();
        public override string ToString() => Value.ToString(CultureInfo.InvariantCulture);
    }

    public readonly struct IfcForceMeasure : IfcDerivedMeasureValue
    {
        public double Value { get; }
        object IExpressValueType.Value => Value;
        public IfcForceMeasure(double value) { Value = value; }
        public static implicit operator IfcForceMeasure(double value) => new IfcForceMeasure(value);
        public static implicit operator double(IfcForceMeasure v) => v.Value;
        public static bool operator ==(IfcForceMeasure a, IfcForceMeasure b) => a.Value == b.Value;
        public static bool operator !=(IfcForceMeasure a, IfcForceMeasure b) => a.Value != b.Value;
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
        public static bool operator ==(IfcTorqueMeasure a, IfcTorqueMeasure b) => a.Value == b.Value;
        public static bool operator !=(IfcTorqueMeasure a, IfcTorqueMeasure b) => a.Value != b.Value;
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
        public static bool operator ==(IfcPlanarForceMeasure a, IfcPlanarForceMeasure b) => a.Value == b.Value;
        public static bool operator !=(IfcPlanarForceMeasure a, IfcPlanarForceMeasure b) => a.Value != b.Value;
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
        public static bool operator ==(IfcLinearForceMeasure a, IfcLinearForceMeasure b) => a.Value == b.Value;
        public static bool operator !=(IfcLinearForceMeasure a, IfcLinearForceMeasure b) => a.Value != b.Value;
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
        public static bool operator ==(IfcLinearMomentMeasure a, IfcLinearMomentMeasure b) => a.Value == b.Value;
        public static bool operator !=(IfcLinearMomentMeasure a, IfcLinearMomentMeasure b) => a.Value != b.Value;
        public override bool Equals(object o) => o is IfcLinearMomentMeasure v && v.Value == Value;
        public override int GetHashCode() => Value.GetHashCode();
        public override string ToString() => Value.ToString(CultureInfo.InvariantCulture);
    }

    public readonly struct IfcLinearStiffnessMeasure : IfcDerivedMeasureValue, IfcTranslationalStiffnessSelect
    {
        public double Value { get; }
        object IExpressValueType.Value => Value;
        public IfcLinearStiffnessMeasure(double value) { Value = value; }
        public static implicit operator IfcLinearStiffnessMeasure(double value) => new IfcLinearStiffnessMeasure(value);
        public static implicit operator double(IfcLinearStiffnessMeasure v) => v.Value;
        public static bool operator ==(IfcLinearStiffnessMeasure a, IfcLinearStiffnessMeasure b) => a.Value == b.Value;
        public static bool operator !=(IfcLinearStiffnessMeasure a, IfcLinearStiffnessMeasure b) => a.Value != b.Value;
        public override bool Equals(object o) => o is IfcLinearStiffnessMeasure v && v.Value == Value;
        public override int GetHashCode() => Value.GetHashCode();
        public override string ToString() => Value.ToString(CultureInfo.InvariantCulture);
    }

    public readonly struct IfcRotationalStiffnessMeasure : IfcDerivedMeasureValue, IfcRotationalStiffnessSelect
    {
        public double Value { get; }
        object IExpressValueType.Value => Value;
        public IfcRotationalStiffnessMeasure(double value) { Value = value; }
        public static implicit operator IfcRotationalStiffnessMeasure(double value) => new IfcRotationalStiffnessMeasure(value);
        public static implicit operator double(IfcRotationalStiffnessMeasure v) => v.Value;
        public static bool operator ==(IfcRotationalStiffnessMeasure a, IfcRotationalStiffnessMeasure b) => a.Value == b.Value;
        public static bool operator !=(IfcRotationalStiffnessMeasure a, IfcRotationalStiffnessMeasure b) => a.Value != b.Value;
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
        /// <summary>Derived for IfcSIUnit (written as the inherited value, unset).</summary>
        public IfcDimensionalExponents Dimensions { get; set; }
        public IfcUnitEnum UnitType { get; set; }
    }

    public class IfcSIUnit : IfcNamedUnit
    {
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
