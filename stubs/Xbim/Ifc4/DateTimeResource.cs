// Part of the stand-in for the Xbim IFC toolkit: IFC4 DateTimeResource value types.
using System.Globalization;
using Xbim.Common;
using Xbim.Ifc4.MeasureResource;

namespace Xbim.Ifc4.DateTimeResource
{
    /// <summary>Seconds since 1970-01-01 UTC.</summary>
    public readonly struct IfcTimeStamp : IfcSimpleValue
    {
        public long Value { get; }
        object IExpressValueType.Value => Value;
        /// <summary>
        /// Unlike Xbim, there is no implicit conversion from or to long.
        /// </summary>
        public IfcTimeStamp(long value) { Value = value; }
        public override bool Equals(object o) => o is IfcTimeStamp v && v.Value == Value;
        public override int GetHashCode() => Value.GetHashCode();
        public override string ToString() => Value.ToString(CultureInfo.InvariantCulture);
    }
}
