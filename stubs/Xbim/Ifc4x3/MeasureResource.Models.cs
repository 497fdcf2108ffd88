// Part of the stand-in for the Xbim IFC toolkit: IFC4.3 MeasureResource, the units and the measure types the Models components use.
// Value types follow the pattern at the top of MeasureResource.cs. The unit enums hold the members the files name.
using System.Collections.Generic;
using System.Globalization;
using Xbim.Common;

namespace Xbim.Ifc4x3.MeasureResource
{
    public enum IfcUnitEnum { AREAUNIT, FORCEUNIT, LENGTHUNIT, MASSUNIT, PLANEANGLEUNIT, PRESSUREUNIT, THERMODYNAMICTEMPERATUREUNIT, VOLUMEUNIT, USERDEFINED }

    public enum IfcSIUnitName { CUBIC_METRE, DEGREE_CELSIUS, GRAM, METRE, NEWTON, PASCAL, RADIAN, SQUARE_METRE }

    /// <summary>
    /// This enum holds two of the schema's sixteen prefixes, and the schema lists MEGA before KILO,
    /// so the numeric values of these members differ from the schema's order.
    /// </summary>
    public enum IfcSIPrefix { KILO, MEGA }

    public enum IfcDerivedUnitEnum
    {
        LINEARFORCEUNIT, LINEARMOMENTUNIT, LINEARSTIFFNESSUNIT, MASSDENSITYUNIT, MOMENTOFINERTIAUNIT, PLANARFORCEUNIT,
        ROTATIONALSTIFFNESSUNIT, SECTIONMODULUSUNIT, THERMALEXPANSIONCOEFFICIENTUNIT, USERDEFINED
    }

    /// <summary>Select: IfcNamedUnit, IfcDerivedUnit (and IfcMonetaryUnit, not written yet: nobody makes one).</summary>
    public interface IfcUnit { }

    /// <summary>Type of IfcNamedUnit.Dimensions; its attributes are not written yet: nobody sets them (IfcSIUnit derives them).</summary>
    public class IfcDimensionalExponents : PersistEntity { }

    public abstract class IfcNamedUnit : PersistEntity, IfcUnit
    {
        public virtual IfcDimensionalExponents Dimensions { get; set; }
        public IfcUnitEnum UnitType { get; set; }
    }

    public class IfcSIUnit : IfcNamedUnit
    {
        /// <summary>
        /// This stub always returns null, and a value stored through the inherited setter is never
        /// read back through this override, whereas the schema derives the exponents from Name:
        /// METRE gives a length exponent of 1 and all others 0.
        /// </summary>
        public override IfcDimensionalExponents Dimensions => null; // DERIVED from Name; the exponents are not modelled
        public IfcSIPrefix? Prefix { get; set; }
        public IfcSIUnitName Name { get; set; }
    }

    public class IfcDerivedUnitElement : PersistEntity
    {
        public IfcNamedUnit Unit { get; set; }
        public long Exponent { get; set; }
    }

    public class IfcDerivedUnit : PersistEntity, IfcUnit
    {
        public IItemSet<IfcDerivedUnitElement> Elements { get; } = new ItemSet<IfcDerivedUnitElement>();
        public IfcDerivedUnitEnum UnitType { get; set; }
        public IfcLabel? UserDefinedType { get; set; }
        public IfcLabel? Name { get; set; }
    }

    public class IfcMeasureWithUnit : PersistEntity
    {
        public IfcValue ValueComponent { get; set; }
        public IfcUnit UnitComponent { get; set; }
    }

    public class IfcUnitAssignment : PersistEntity
    {
        public IItemSet<IfcUnit> Units { get; } = new ItemSet<IfcUnit>();
    }

    /// <summary>
    /// Unlike IfcVolumeMeasure here and unlike Xbim's measure types, this struct has no implicit
    /// conversion from or to double, and neither does any other measure in this file without such
    /// operators, so IfcAreaMeasure a = 2.0 does not compile against the stub.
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

    public readonly struct IfcVolumeMeasure : IfcMeasureValue
    {
        public double Value { get; }
        object IExpressValueType.Value => Value;
        public IfcVolumeMeasure(double value) { Value = value; }
        public static implicit operator IfcVolumeMeasure(double value) => new IfcVolumeMeasure(value);
        public static implicit operator double(IfcVolumeMeasure v) => v.Value;
        public override bool Equals(object o) => o is IfcVolumeMeasure v && v.Value == Value;
        public override int GetHashCode() => Value.GetHashCode();
        public override string ToString() => Value.ToString(CultureInfo.InvariantCulture);
    }

    public readonly struct IfcMassMeasure : IfcMeasureValue
    {
        public double Value { get; }
        object IExpressValueType.Value => Value;
        public IfcMassMeasure(double value) { Value = value; }
        public override bool Equals(object o) => o is IfcMassMeasure v && v.Value == Value;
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

    public readonly struct IfcNormalisedRatioMeasure : IfcMeasureValue
    {
        public double Value { get; }
        object IExpressValueType.Value => Value;
        public IfcNormalisedRatioMeasure(double value) { Value = value; }
        public static implicit operator IfcNormalisedRatioMeasure(double value) => new IfcNormalisedRatioMeasure(value);
        public static implicit operator double(IfcNormalisedRatioMeasure v) => v.Value;
        public override bool Equals(object o) => o is IfcNormalisedRatioMeasure v && v.Value == Value;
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

    /// <summary>Degrees, minutes, seconds and millionths of a second, all with the sign of the angle.</summary>
    public readonly struct IfcCompoundPlaneAngleMeasure : IfcDerivedMeasureValue
    {
        public List<long> Value { get; }
        object IExpressValueType.Value => Value;
        public IfcCompoundPlaneAngleMeasure(List<long> value) { Value = value; }
        public override string ToString() => string.Join(",", Value ?? new List<long>());
    }
}
