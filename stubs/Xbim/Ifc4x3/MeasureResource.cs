// Part of the stand-in for the Xbim IFC toolkit: IFC4.3 MeasureResource value types and value selects.
//
// VALUE-TYPE PATTERN (copy it for new defined types, here and in Xbim.Ifc4.MeasureResource):
//   readonly struct; a typed `Value` (the underlying string/double/long/bool) plus `object IExpressValueType.Value`;
//   ONE public constructor taking the underlying value (the STEP reader uses it); implicit conversions FROM and TO the
//   underlying type and == / != between two values, where the files use them; Equals/GetHashCode; ToString gives the value as text (invariant culture).
// STRING COMPARISONS: the files compare IfcLabel?/IfcIdentifier/IfcGloballyUniqueId with strings (`d.Name == "Bridge: " + b.Name`,
//   `a.ApplicationIdentifier == (IfcIdentifier)"MatchFEM"`, `d.GlobalId == (IfcGloballyUniqueId)s`), cast them `(string)n.Value`,
//   `(string)material.Name`, concatenate `"x" + IfcLabel?`, and add them to List<string>. Chosen: implicit conversions BOTH ways
//   with string plus only ==(T, T); this compiles for every one of these uses (checked), so no ==(T, string) is added.
//   `IfcLabel? == string` then binds to the lifted ==(T, T) with the string converted to T: value comparison, and a null
//   IfcLabel? equals no string; `(string)` or `"x" +` of a null IfcLabel? gives null / "x". Equals(object) also accepts a
//   string (004 calls gid.Equals((string)x)). The double-, long- and bool-based types likewise convert with their
//   underlying type where the files do (Math.Round(m, 2), (double)m, m = 0.5, Coordinates.Add(0) with an int literal).
using System.Globalization;
using Xbim.Common;

namespace Xbim.Ifc4x3.MeasureResource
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

    public readonly struct IfcParameterValue : IfcMeasureValue
    {
        public double Value { get; }
        object IExpressValueType.Value => Value;
        public IfcParameterValue(double value) { Value = value; }
        public static implicit operator IfcParameterValue(double value) => new IfcParameterValue(value);
        public static implicit operator double(IfcParameterValue v) => v.Value;
        public override bool Equals(object o) => o is IfcParameterValue v && v.Value == Value;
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
        public override bool Equals(object o) => o is IfcDimensionCount v && v.Value == Value;
        public override int GetHashCode() => Value.GetHashCode();
        public override string ToString() => Value.ToString(CultureInfo.InvariantCulture);
    }

    public readonly struct IfcBoolean : IfcSimpleValue
    {
        public bool Value { get; }
        object IExpressValueType.Value => Value;
        public IfcBoolean(bool value) { Value = value; }
        public static implicit operator IfcBoolean(bool value) => new IfcBoolean(value);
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
        public override bool Equals(object o) => o is IfcLogical v && v.Value == Value;
        public override int GetHashCode() => Value.GetHashCode();
        public override string ToString() => Value == null ? "unknown" : Value.Value ? "true" : "false";
    }
}
