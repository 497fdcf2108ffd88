// Part of the stand-in for the Xbim IFC toolkit: IFC4.3 ExternalReferenceResource (classifications and their references).
using System.Globalization;
using Xbim.Common;
using Xbim.Ifc4x3.DateTimeResource;
using Xbim.Ifc4x3.MeasureResource;

namespace Xbim.Ifc4x3.ExternalReferenceResource
{
    /// <summary>Select: IfcClassification, IfcClassificationReference.</summary>
    public interface IfcClassificationReferenceSelect { }

    /// <summary>Select: IfcClassification, IfcClassificationReference.</summary>
    public interface IfcClassificationSelect { }

    /// <summary>A URI (a string).</summary>
    public readonly struct IfcURIReference : IfcSimpleValue
    {
        public string Value { get; }
        object IExpressValueType.Value => Value;
        /// <summary>
        /// In this stub a string becomes an IfcURIReference only through this constructor, unlike
        /// Xbim, which also converts strings implicitly.
        /// </summary>
        public IfcURIReference(string value) { Value = value; }
        public override bool Equals(object o) => o is IfcURIReference v ? v.Value == Value : o is string s && s == Value;
        public override int GetHashCode() => Value?.GetHashCode() ?? 0;
        public override string ToString() => Value ?? "";
    }

    public abstract class IfcExternalInformation : PersistEntity { }

    public class IfcClassification : IfcExternalInformation, IfcClassificationReferenceSelect, IfcClassificationSelect
    {
        public IfcLabel? Source { get; set; }
        public IfcLabel? Edition { get; set; }
        public IfcDate? EditionDate { get; set; }
        public IfcLabel Name { get; set; }
        public IfcText? Description { get; set; }
        public IfcURIReference? Specification { get; set; }
        public IOptionalItemSet<IfcIdentifier> ReferenceTokens { get; } = new ItemSet<IfcIdentifier>();
    }

    public abstract class IfcExternalReference : PersistEntity
    {
        public IfcURIReference? Location { get; set; }
        public IfcIdentifier? Identification { get; set; }
        public IfcLabel? Name { get; set; }
    }

    public class IfcClassificationReference : IfcExternalReference, IfcClassificationReferenceSelect, IfcClassificationSelect
    {
        public IfcClassificationReferenceSelect ReferencedSource { get; set; }
        public IfcText? Description { get; set; }
        public IfcIdentifier? Sort { get; set; }
    }
}
