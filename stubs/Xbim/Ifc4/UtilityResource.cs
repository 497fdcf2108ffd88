// Part of the stand-in for the Xbim IFC toolkit: IFC4 UtilityResource (GlobalId, owner history, application).
using Xbim.Common;
using Xbim.Ifc4.Interfaces;
using Xbim.Ifc4.ActorResource;
using Xbim.Ifc4.DateTimeResource;
using Xbim.Ifc4.MeasureResource;

namespace Xbim.Ifc4.UtilityResource
{
    /// <summary>22 characters of the IFC base-64 alphabet; the store gives new IfcRoot entities a fresh one.</summary>
    public readonly struct IfcGloballyUniqueId : IExpressValueType
    {
        public string Value { get; }
        object IExpressValueType.Value => Value;
        /// <summary>
        /// In this stub a string becomes an IfcGloballyUniqueId only through this constructor,
        /// unlike Xbim, which also converts strings implicitly.
        /// </summary>
        public IfcGloballyUniqueId(string value) { Value = value; }
        public static implicit operator string(IfcGloballyUniqueId v) => v.Value;
        public static bool operator ==(IfcGloballyUniqueId a, IfcGloballyUniqueId b) => a.Value == b.Value;
        public static bool operator !=(IfcGloballyUniqueId a, IfcGloballyUniqueId b) => a.Value != b.Value;
        public override bool Equals(object o) => o is IfcGloballyUniqueId v ? v.Value == Value : o is string s && s == Value;
        public override int GetHashCode() => Value?.GetHashCode() ?? 0;
        public override string ToString() => Value ?? "";
    }

    public class IfcOwnerHistory : PersistEntity, IIfcOwnerHistory
    {
        public IfcPersonAndOrganization OwningUser { get; set; }
        public IfcApplication OwningApplication { get; set; }
        public IfcStateEnum? State { get; set; }
        public IfcChangeActionEnum? ChangeAction { get; set; }
        public IfcTimeStamp? LastModifiedDate { get; set; }
        public IfcPersonAndOrganization LastModifyingUser { get; set; }
        public IfcApplication LastModifyingApplication { get; set; }
        public IfcTimeStamp CreationDate { get; set; }
    }

    public class IfcApplication : PersistEntity
    {
        public IfcOrganization ApplicationDeveloper { get; set; }
        public IfcLabel Version { get; set; }
        public IfcLabel ApplicationFullName { get; set; }
        public IfcIdentifier ApplicationIdentifier { get; set; }
    }
}
